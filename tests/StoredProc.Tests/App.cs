/*
 * Test host that runs the real Program in memory and reaches the same MySQL database directly
 * through Dapper for setup and checks. The helpers insert rows named by Unique, post forms with or
 * without an antiforgery token, post grid-style JSON and read JSON back. DisposeAsync deletes
 * every test- row before the host goes away, and one App is shared by all test classes in the App
 * collection.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Dapper;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using Xunit;

namespace StoredProc.Tests;

// The real Program over the database that the README prepares; each test makes the rows it changes.
public class App : WebApplicationFactory<Program>
{
    /// <summary>
    /// Redirects are not followed, so AssertRedirect can see the 302 and its Location.
    /// </summary>
    public HttpClient Client() => CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    public T Sql<T>(string sql, object parameters = null)
    {
        // Reads the connection string from the host's own configuration, so the tests and the site
        // use the same database.
        using var connection = new MySqlConnection(Services.GetRequiredService<IConfiguration>().GetConnectionString("StoredProc"));
        // ExecuteScalar gives the first column of the first row, which is how the inserts below
        // return LAST_INSERT_ID() and how a missing row reads as null.
        return connection.ExecuteScalar<T>(sql, parameters);
    }

    /// <summary>
    /// Supplier 1, category 1 and a unit price of 10 are the defaults.
    /// </summary>
    public int NewProduct(string name, int supplierID = 1, int categoryID = 1)
        => Sql<int>("INSERT INTO Products (ProductName, SupplierID, CategoryID, UnitPrice) VALUES (@name, @supplierID, @categoryID, 10); SELECT LAST_INSERT_ID()", new { name, supplierID, categoryID });

    public int NewSupplier(string name)
        => Sql<int>("INSERT INTO Suppliers (CompanyName) VALUES (@name); SELECT LAST_INSERT_ID()", new { name });

    public int NewCategory(string name)
        => Sql<int>("INSERT INTO Categories (CategoryName) VALUES (@name); SELECT LAST_INSERT_ID()", new { name });

    // A name for a test's row; the rows so named are deleted when the tests end.
    public static string Unique() => "test-" + Guid.NewGuid().ToString("N")[..8];

    public override async ValueTask DisposeAsync()
    {
        // Runs before base.DisposeAsync because Sql reads the configuration from Services, which
        // the base call disposes. Products go first, ahead of the suppliers and categories they
        // may refer to.
        Sql<int>("DELETE FROM Products WHERE ProductName LIKE 'test-%'; DELETE FROM Suppliers WHERE CompanyName LIKE 'test-%'; "
            + "DELETE FROM Categories WHERE CategoryName LIKE 'test-%'");
        await base.DisposeAsync();
    }

    // Posts fields with the antiforgery token of the form on page.
    public static async Task<HttpResponseMessage> PostForm(HttpClient client, string page, string url, Dictionary<string, string> fields)
    {
        // The GET also leaves the antiforgery cookie in the client, which sends it with the POST,
        // so the token must come from the same client.
        var html = await client.GetStringAsync(page);
        // The regex expects name, type and value in that order; the caller's dictionary gains the
        // token field.
        fields["__RequestVerificationToken"] = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        return await client.PostAsync(url, new FormUrlEncodedContent(fields));
    }

    /// <summary>
    /// Sends no token; the tests use it for actions that take posts without one.
    /// </summary>
    public static Task<HttpResponseMessage> Post(HttpClient client, string url, Dictionary<string, string> fields)
        => client.PostAsync(url, new FormUrlEncodedContent(fields));

    // Posts model as the grids do: a JSON string holding the model's JSON.
    public static async Task<JsonElement> PostJsonString(HttpClient client, string url, object model)
    {
        // Serialized twice, so { CategoryName = "x" } is sent as the JSON string
        // "{\"CategoryName\":\"x\"}".
        var body = JsonSerializer.Serialize(JsonSerializer.Serialize(model));
        var response = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"));
        // The body is parsed whatever the status code is.
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// GetStringAsync throws on a non-success status, which fails the test.
    /// </summary>
    public static async Task<JsonElement> GetJson(HttpClient client, string url)
        => JsonDocument.Parse(await client.GetStringAsync(url)).RootElement;

    public static void AssertRedirect(HttpResponseMessage response, string location)
    {
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        // OriginalString keeps the relative Location as sent, such as /Product.
        Assert.Equal(location, response.Headers.Location?.OriginalString);
    }
}

/// <summary>
/// xUnit builds one App for every class in this collection, runs their tests one at a time and
/// disposes it after the last one.
/// </summary>
[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<App> { }
