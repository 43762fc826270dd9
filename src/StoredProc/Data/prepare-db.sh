#!/usr/bin/env bash
# Installs and starts MariaDB where it is missing, creates the database storedproc and its user,
# and loads schema.sql (tables, seed rows, stored procedures). Run as root; safe to run again.
set -euo pipefail
if ! command -v mariadbd >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null
fi
mysqladmin ping --silent 2>/dev/null || service mariadb start
mysql -e "CREATE DATABASE IF NOT EXISTS storedproc;
    CREATE USER IF NOT EXISTS storedproc@localhost IDENTIFIED BY 'storedproc';
    GRANT ALL ON storedproc.* TO storedproc@localhost;"
mysql storedproc < "$(dirname "$0")/schema.sql"
