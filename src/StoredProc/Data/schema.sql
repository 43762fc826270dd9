-- Tables, seed rows and stored procedures of StoredProc, for MariaDB. Safe to run again.
-- Inside a procedure a parameter hides a column of the same name, so columns are written with their table's alias.

CREATE TABLE IF NOT EXISTS Categories (
    CategoryID INT AUTO_INCREMENT PRIMARY KEY,
    CategoryName VARCHAR(15) NOT NULL,
    Description TEXT NULL
);

CREATE TABLE IF NOT EXISTS Suppliers (
    SupplierID INT AUTO_INCREMENT PRIMARY KEY,
    CompanyName VARCHAR(40) NOT NULL,
    ContactName VARCHAR(30) NULL,
    ContactTitle VARCHAR(30) NULL,
    Address VARCHAR(60) NULL,
    City VARCHAR(15) NULL,
    Region VARCHAR(15) NULL,
    PostalCode VARCHAR(10) NULL,
    Country VARCHAR(15) NULL,
    Phone VARCHAR(24) NULL
);

CREATE TABLE IF NOT EXISTS Products (
    ProductID INT AUTO_INCREMENT PRIMARY KEY,
    ProductName VARCHAR(40) NOT NULL,
    SupplierID INT NULL,
    CategoryID INT NULL,
    QuantityPerUnit VARCHAR(20) NULL,
    UnitPrice DECIMAL(19, 4) NULL DEFAULT 0,
    UnitsInStock SMALLINT NULL DEFAULT 0,
    UnitsOnOrder SMALLINT NULL DEFAULT 0,
    ReorderLevel SMALLINT NULL DEFAULT 0,
    Discontinued BOOLEAN NOT NULL DEFAULT FALSE
);

INSERT IGNORE INTO Categories VALUES
    (1, 'Beverages', 'Soft drinks, coffees, teas, beers, and ales'),
    (2, 'Condiments', 'Sweet and savory sauces, relishes, spreads, and seasonings'),
    (3, 'Confections', 'Desserts, candies, and sweet breads');

INSERT IGNORE INTO Suppliers VALUES
    (1, 'Exotic Liquids', 'Charlotte Cooper', 'Purchasing Manager', '49 Gilbert St.', 'London', NULL, 'EC1 4SD', 'UK', '(171) 555-2222'),
    (2, 'New Orleans Cajun Delights', 'Shelley Burke', 'Order Administrator', 'P.O. Box 78934', 'New Orleans', 'LA', '70117', 'USA', '(100) 555-4822'),
    (3, 'Grandma Kelly''s Homestead', 'Regina Murphy', 'Sales Representative', '707 Oxford Rd.', 'Ann Arbor', 'MI', '48104', 'USA', '(313) 555-5735');

INSERT IGNORE INTO Products VALUES
    (1, 'Chai', 1, 1, '10 boxes x 20 bags', 18, 39, 0, 10, FALSE),
    (2, 'Chang', 1, 1, '24 - 12 oz bottles', 19, 17, 40, 25, FALSE),
    (3, 'Aniseed Syrup', 1, 2, '12 - 550 ml bottles', 10, 13, 70, 25, FALSE),
    (4, 'Chef Anton''s Cajun Seasoning', 2, 2, '48 - 6 oz jars', 22, 53, 0, 0, FALSE),
    (5, 'Chef Anton''s Gumbo Mix', 2, 2, '36 boxes', 21.35, 0, 0, 0, TRUE),
    (6, 'Grandma''s Boysenberry Spread', 3, 2, '12 - 8 oz jars', 25, 120, 0, 25, FALSE),
    (7, 'Uncle Bob''s Organic Dried Pears', 3, 3, '12 - 1 lb pkgs.', 30, 15, 0, 10, FALSE),
    (8, 'Northwoods Cranberry Sauce', 3, 2, '12 - 12 oz jars', 40, 6, 0, 0, FALSE);

DELIMITER //

-- Products

CREATE OR REPLACE PROCEDURE sp_GetProduct(productID INT)
    SELECT * FROM Products p WHERE p.ProductID = productID //

CREATE OR REPLACE PROCEDURE sp_InsertProduct(ProductName VARCHAR(40), SupplierID INT, CategoryID INT,
    QuantityPerUnit VARCHAR(20), UnitPrice DECIMAL(19, 4), UnitsInStock SMALLINT, UnitsOnOrder SMALLINT,
    ReorderLevel SMALLINT, Discontinued BOOLEAN)
BEGIN
    INSERT INTO Products (ProductName, SupplierID, CategoryID, QuantityPerUnit, UnitPrice, UnitsInStock,
        UnitsOnOrder, ReorderLevel, Discontinued)
    VALUES (ProductName, SupplierID, CategoryID, QuantityPerUnit, UnitPrice, UnitsInStock,
        UnitsOnOrder, ReorderLevel, Discontinued);
    SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE sp_UpdateProduct(ProductID INT, ProductName VARCHAR(40), SupplierID INT, CategoryID INT,
    QuantityPerUnit VARCHAR(20), UnitPrice DECIMAL(19, 4), UnitsInStock SMALLINT, UnitsOnOrder SMALLINT,
    ReorderLevel SMALLINT, Discontinued BOOLEAN)
BEGIN
    UPDATE Products p SET p.ProductName = ProductName, p.SupplierID = SupplierID, p.CategoryID = CategoryID,
        p.QuantityPerUnit = QuantityPerUnit, p.UnitPrice = UnitPrice, p.UnitsInStock = UnitsInStock,
        p.UnitsOnOrder = UnitsOnOrder, p.ReorderLevel = ReorderLevel, p.Discontinued = Discontinued
    WHERE p.ProductID = ProductID;
    SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE sp_DeleteProduct(productID INT)
BEGIN
    DELETE p FROM Products p WHERE p.ProductID = productID;
    SELECT ROW_COUNT();
END //

-- ids: product ids separated by commas
CREATE OR REPLACE PROCEDURE sp_DeleteMultipleProduct(ids TEXT)
BEGIN
    DELETE p FROM Products p WHERE FIND_IN_SET(p.ProductID, REPLACE(ids, ' ', ''));
    SELECT ROW_COUNT();
END //

-- One page of the products that match every filter given (NULL: no filter), sorted by sortOrder
-- ("Column asc|desc"), then the number of matching products.
CREATE OR REPLACE PROCEDURE sp_GetProductsGridWithFilters(pageSize INT, rowOffset INT, sortOrder VARCHAR(40),
    productID INT, productName VARCHAR(40), supplierID INT, categoryID INT, quantityPerUnit VARCHAR(20),
    unitPrice DECIMAL(19, 4), unitsInStock SMALLINT, unitsOnOrder SMALLINT, reorderLevel SMALLINT, discontinued BOOLEAN)
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE FilteredProducts AS
        SELECT * FROM Products p
        WHERE (productID IS NULL OR p.ProductID = productID)
            AND (productName IS NULL OR p.ProductName LIKE CONCAT('%', productName, '%'))
            AND (supplierID IS NULL OR p.SupplierID = supplierID)
            AND (categoryID IS NULL OR p.CategoryID = categoryID)
            AND (quantityPerUnit IS NULL OR p.QuantityPerUnit LIKE CONCAT('%', quantityPerUnit, '%'))
            AND (unitPrice IS NULL OR p.UnitPrice = unitPrice)
            AND (unitsInStock IS NULL OR p.UnitsInStock = unitsInStock)
            AND (unitsOnOrder IS NULL OR p.UnitsOnOrder = unitsOnOrder)
            AND (reorderLevel IS NULL OR p.ReorderLevel = reorderLevel)
            AND (discontinued IS NULL OR p.Discontinued = discontinued);
    IF IFNULL(sortOrder, '') NOT REGEXP '^[A-Za-z]+ (asc|desc)$' THEN
        SET sortOrder = 'ProductID asc';
    END IF;
    PREPARE page FROM CONCAT('SELECT * FROM FilteredProducts ORDER BY ', sortOrder, ', ProductID LIMIT ? OFFSET ?');
    EXECUTE page USING pageSize, rowOffset;
    DEALLOCATE PREPARE page;
    SELECT COUNT(*) FROM FilteredProducts;
END //

CREATE OR REPLACE PROCEDURE sp_GetProductsGridWithTotals(pageSize INT, rowOffset INT, sortOrder VARCHAR(40))
    CALL sp_GetProductsGridWithFilters(pageSize, rowOffset, sortOrder, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL) //

CREATE OR REPLACE PROCEDURE sp_GetProductsGroupedBySupplierIdGrid()
    SELECT * FROM Products p ORDER BY p.SupplierID, p.ProductID //

CREATE OR REPLACE PROCEDURE sp_GetProductsGroupedByCategoryIdGrid()
    SELECT * FROM Products p ORDER BY p.CategoryID, p.ProductID //

-- For each supplier / category: its name as ProductName and the sums of the numeric columns.
CREATE OR REPLACE PROCEDURE sp_GetProductsSummedBySupplierIdGrid()
    SELECT p.SupplierID, IFNULL(s.CompanyName, '(none)') AS ProductName, SUM(p.UnitPrice) AS UnitPrice,
        SUM(p.UnitsInStock) AS UnitsInStock, SUM(p.UnitsOnOrder) AS UnitsOnOrder, SUM(p.ReorderLevel) AS ReorderLevel
    FROM Products p LEFT JOIN Suppliers s ON s.SupplierID = p.SupplierID
    GROUP BY p.SupplierID, s.CompanyName ORDER BY p.SupplierID //

CREATE OR REPLACE PROCEDURE sp_GetProductsSummedByCategoryIdGrid()
    SELECT p.CategoryID, IFNULL(c.CategoryName, '(none)') AS ProductName, SUM(p.UnitPrice) AS UnitPrice,
        SUM(p.UnitsInStock) AS UnitsInStock, SUM(p.UnitsOnOrder) AS UnitsOnOrder, SUM(p.ReorderLevel) AS ReorderLevel
    FROM Products p LEFT JOIN Categories c ON c.CategoryID = p.CategoryID
    GROUP BY p.CategoryID, c.CategoryName ORDER BY p.CategoryID //

-- Suppliers

CREATE OR REPLACE PROCEDURE sp_GetSupplier(SupplierID INT)
    SELECT s.SupplierID, s.CompanyName, s.ContactName, s.ContactTitle, s.Address, s.City, s.Region,
        s.PostalCode, s.Country, s.Phone
    FROM Suppliers s WHERE s.SupplierID = SupplierID //

-- One page of the suppliers whose columns contain every filter given (NULL: no filter), sorted by sortOrder.
CREATE OR REPLACE PROCEDURE sp_GetSuppliersGrid(supplierID INT, companyName VARCHAR(40), contactName VARCHAR(30),
    contactTitle VARCHAR(30), address VARCHAR(60), city VARCHAR(15), region VARCHAR(15), postalCode VARCHAR(10),
    country VARCHAR(15), phone VARCHAR(24), pageSize INT, rowOffset INT, sortOrder VARCHAR(40))
BEGIN
    CREATE OR REPLACE TEMPORARY TABLE FilteredSuppliers AS
        SELECT s.SupplierID, s.CompanyName, s.ContactName, s.ContactTitle, s.Address, s.City, s.Region,
            s.PostalCode, s.Country, s.Phone
        FROM Suppliers s
        WHERE (supplierID IS NULL OR s.SupplierID = supplierID)
            AND (companyName IS NULL OR s.CompanyName LIKE CONCAT('%', companyName, '%'))
            AND (contactName IS NULL OR s.ContactName LIKE CONCAT('%', contactName, '%'))
            AND (contactTitle IS NULL OR s.ContactTitle LIKE CONCAT('%', contactTitle, '%'))
            AND (address IS NULL OR s.Address LIKE CONCAT('%', address, '%'))
            AND (city IS NULL OR s.City LIKE CONCAT('%', city, '%'))
            AND (region IS NULL OR s.Region LIKE CONCAT('%', region, '%'))
            AND (postalCode IS NULL OR s.PostalCode LIKE CONCAT('%', postalCode, '%'))
            AND (country IS NULL OR s.Country LIKE CONCAT('%', country, '%'))
            AND (phone IS NULL OR s.Phone LIKE CONCAT('%', phone, '%'));
    IF IFNULL(sortOrder, '') NOT REGEXP '^[A-Za-z0-9]+ (asc|desc)$' THEN
        SET sortOrder = 'SupplierID asc';
    END IF;
    PREPARE page FROM CONCAT('SELECT * FROM FilteredSuppliers ORDER BY ', sortOrder, ', SupplierID LIMIT ? OFFSET ?');
    EXECUTE page USING pageSize, rowOffset;
    DEALLOCATE PREPARE page;
END //

CREATE OR REPLACE PROCEDURE sp_InsertSupplier(CompanyName VARCHAR(40), ContactName VARCHAR(30), ContactTitle VARCHAR(30),
    Address VARCHAR(60), City VARCHAR(15), Region VARCHAR(15), PostalCode VARCHAR(10), Country VARCHAR(15), Phone VARCHAR(24))
BEGIN
    INSERT INTO Suppliers (CompanyName, ContactName, ContactTitle, Address, City, Region, PostalCode, Country, Phone)
    VALUES (CompanyName, ContactName, ContactTitle, Address, City, Region, PostalCode, Country, Phone);
    SELECT LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE sp_UpdateSupplier(SupplierID INT, CompanyName VARCHAR(40), ContactName VARCHAR(30),
    ContactTitle VARCHAR(30), Address VARCHAR(60), City VARCHAR(15), Region VARCHAR(15), PostalCode VARCHAR(10),
    Country VARCHAR(15), Phone VARCHAR(24))
BEGIN
    UPDATE Suppliers s SET s.CompanyName = CompanyName, s.ContactName = ContactName, s.ContactTitle = ContactTitle,
        s.Address = Address, s.City = City, s.Region = Region, s.PostalCode = PostalCode, s.Country = Country,
        s.Phone = Phone
    WHERE s.SupplierID = SupplierID;
    SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE sp_DeleteSupplier(SupplierID INT)
BEGIN
    DELETE s FROM Suppliers s WHERE s.SupplierID = SupplierID;
    SELECT ROW_COUNT();
END //

-- Categories

CREATE OR REPLACE PROCEDURE sp_GetCategories()
    SELECT * FROM Categories c ORDER BY c.CategoryID //

CREATE OR REPLACE PROCEDURE sp_InsertCategory(CategoryName VARCHAR(15), Description TEXT)
BEGIN
    INSERT INTO Categories (CategoryName, Description) VALUES (CategoryName, Description);
    SELECT LAST_INSERT_ID();
END //

CREATE OR REPLACE PROCEDURE sp_UpdateCategory(CategoryID INT, CategoryName VARCHAR(15), Description TEXT)
BEGIN
    UPDATE Categories c SET c.CategoryName = CategoryName, c.Description = Description WHERE c.CategoryID = CategoryID;
    SELECT ROW_COUNT();
END //

CREATE OR REPLACE PROCEDURE sp_DeleteCategory(CategoryID INT)
BEGIN
    DELETE c FROM Categories c WHERE c.CategoryID = CategoryID;
    SELECT ROW_COUNT();
END //

DELIMITER ;
