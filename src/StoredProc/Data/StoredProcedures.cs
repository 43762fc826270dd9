/*
 * Runs MySQL stored procedures by name through Dapper, opening a new MySqlConnection from the one
 * connection string for every call and disposing it when the call ends. GetAllAsync and
 * GetGridDataAsync first read the procedure's declared parameters, so any that the caller leaves
 * out are sent as NULL. GetAll, ExecuteScalarAsync and the delete methods send only what the
 * caller gives. GetGridDataAsync maps the first result set onto Product and reads a row count from
 * a second one.
 */
using System.Data;
using Dapper;
using MySqlConnector;
using StoredProcApi.Models;

namespace StoredProcApi.Data;

// Calls the stored procedures of Data/schema.sql.
public class StoredProcedures(string connectionString)
{
    public IEnumerable<T> GetAll<T>(string name, object parameters = null)
    {
        using var connection = new MySqlConnection(connectionString);
        // Dapper buffers the rows by default, so they are all read before the connection is
        // disposed; Dapper opens the closed connection itself.
        return connection.Query<T>(name, parameters, commandType: CommandType.StoredProcedure);
    }

    public async Task<IEnumerable<T>> GetAllAsync<T>(string name, object parameters = null)
    {
        await using var connection = new MySqlConnection(connectionString);
        // Opened before WithDefaults, which reads the procedure's parameter list over this
        // connection.
        await connection.OpenAsync();
        return await connection.QueryAsync<T>(name, WithDefaults(connection, name, parameters), commandType: CommandType.StoredProcedure);
    }

    public async Task<T> ExecuteScalarAsync<T>(string name, object parameters)
    {
        await using var connection = new MySqlConnection(connectionString);
        return await connection.ExecuteScalarAsync<T>(name, parameters, commandType: CommandType.StoredProcedure);
    }

    // Whether the procedure, given its parameters in order, deleted anything.
    public async Task<bool> DeleteAsync(string name, object[] parameters)
    {
        var arguments = new DynamicParameters();
        // Each element is added under p and its index, and the CALL text lists those names as @p0,
        // @p1 and so on, so the procedure takes them by position; an empty array gives CALL
        // name().
        for (var i = 0; i < parameters.Length; i++)
            arguments.Add("p" + i, parameters[i]);
        await using var connection = new MySqlConnection(connectionString);
        var call = $"CALL {name}({string.Join(", ", arguments.ParameterNames.Select(parameter => "@" + parameter))})";
        // This is a plain text command rather than CommandType.StoredProcedure because the
        // arguments are bound into the CALL text; a scalar above zero means something was deleted.
        return await connection.ExecuteScalarAsync<int>(call, arguments) > 0;
    }

    // The number of rows that the procedure deleted.
    public Task<int> DeleteAsync(string name, object parameters)
        => ExecuteScalarAsync<int>(name, parameters);

    // The procedure's products and, where it gives one, the count of all its pages' rows.
    public async Task<TrirandGridData> GetGridDataAsync(string name, int? pageSize = null, int? offset = null, string sortOrder = null, object filters = null)
    {
        await using var connection = new MySqlConnection(connectionString);
        await connection.OpenAsync();
        // The filters are passed with every other declared parameter set to NULL, the paging ones
        // included.
        var arguments = WithDefaults(connection, name, filters);
        // The paging values are set only when pageSize is given, and Dapper's Add replaces the
        // NULL that WithDefaults stored under the same name. A given pageSize with a null offset
        // still sends rowOffset as NULL.
        if (pageSize != null)
        {
            arguments.Add("pageSize", pageSize);
            arguments.Add("rowOffset", offset);
            arguments.Add("sortOrder", sortOrder);
        }
        using var results = await connection.QueryMultipleAsync(name, arguments, commandType: CommandType.StoredProcedure);
        var data = (await results.ReadAsync<Product>()).ToList();
        // If the reader is consumed after the first read, the procedure gave a single result set
        // and TotalRows is that set's count. Otherwise the second set must hold exactly one
        // integer: for 10 page rows and a second set of 77, TotalRows is 77.
        return new TrirandGridData { Data = data, TotalRows = results.IsConsumed ? data.Count : await results.ReadSingleAsync<int>() };
    }

    // Like SQL Server's parameter defaults, a parameter that the caller leaves out is passed as NULL.
    private static DynamicParameters WithDefaults(MySqlConnection connection, string name, object parameters)
    {
        var command = new MySqlCommand(name, connection) { CommandType = CommandType.StoredProcedure };
        // Reads the procedure's declared parameters over the connection, which is why callers open
        // it first.
        MySqlCommandBuilder.DeriveParameters(command);
        var arguments = new DynamicParameters(parameters);
        // Collects the names of the caller's public properties; a null parameters object gives an
        // empty list, so every declared parameter becomes NULL.
        var given = parameters?.GetType().GetProperties().Select(property => property.Name).ToList() ?? [];
        // Names are compared without the leading @ and ignoring case, so a given supplierID
        // matches a declared SupplierID; only the missing ones are added, as NULL.
        foreach (MySqlParameter parameter in command.Parameters)
            if (!given.Contains(parameter.ParameterName.TrimStart('@'), StringComparer.OrdinalIgnoreCase))
                arguments.Add(parameter.ParameterName.TrimStart('@'), null);
        return arguments;
    }
}
