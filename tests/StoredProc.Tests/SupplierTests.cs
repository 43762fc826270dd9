/*
 * Integration tests that drive the Supplier HTTP endpoints through the shared App collection
 * fixture, then check both the responses and the database rows with direct SQL. Records made here
 * get names from Unique(), and those names are then used to find the new rows again. Because every
 * test shares one database, counts are compared against live SQL queries rather than fixed
 * numbers.
 */
using System.Text.Json;
using Xunit;
using static StoredProc.Tests.App;

namespace StoredProc.Tests;

[Collection("App")]
public class SupplierTests(App app)
{
    /// <summary>
    /// xUnit builds this class once per test, so app.Client() is called for each test.
    /// </summary>
    private readonly HttpClient client = app.Client();

    /// <summary>
    /// Test 79 relies on this giving null once the supplier row has been deleted.
    /// </summary>
    private string CompanyName(int id) => app.Sql<string>("SELECT CompanyName FROM Suppliers WHERE SupplierID = @id", new { id });

    /// <summary>
    /// Builds one AND group holding a single "cn" rule and percent-encodes it for the query string,
    /// e.g. ("Region", "Kanto") gives
    /// {"groupOp":"AND","rules":[{"field":"Region","op":"cn","data":"Kanto"}]}, escaped.
    /// </summary>
    private static string Filters(string field, string data)
        => Uri.EscapeDataString(JsonSerializer.Serialize(new { groupOp = "AND", rules = new[] { new { field, op = "cn", data } } }));

    [Fact]
    public async Task AddCreatesTheSupplierAndOpensItsUpdatePage()
    {
        var name = Unique();
        var saved = await PostForm(client, "/Supplier/Add", "/Supplier/Add", new() { ["CompanyName"] = name, ["Region"] = "North" });
        // An empty CompanyName must be refused, so this response is expected to carry the
        // validation message instead of a redirect.
        var refused = await PostForm(client, "/Supplier/Add", "/Supplier/Add", new() { ["CompanyName"] = "" });

        // Matching on both name and Region also proves that the Region value was saved.
        var id = app.Sql<int>("SELECT SupplierID FROM Suppliers WHERE CompanyName = @name AND Region = 'North'", new { name });
        AssertRedirect(saved, $"/Supplier/Update/{id}");
        Assert.Contains("The CompanyName field is required.", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateSavesAndComesBackToTheRecord()
    {
        var id = app.NewSupplier(Unique());
        var name = Unique();

        var saved = await PostForm(client, $"/Supplier/Update/{id}", $"/Supplier/Update/{id}", new() { ["SupplierID"] = id.ToString(), ["CompanyName"] = name });

        AssertRedirect(saved, $"/Supplier/Update/{id}?SupplierID={id}");
        // Following the redirect's Location is what shows the saved confirmation.
        Assert.Contains("The record has been saved.", await client.GetStringAsync(saved.Headers.Location!.OriginalString));
        Assert.Equal(name, CompanyName(id));
        // Uses an id assumed to be absent. The message is read by a separate GET of /Error, so it
        // has to survive the redirect.
        var missing = await client.GetAsync("/Supplier/Update/999999");
        AssertRedirect(missing, "/Error");
        Assert.Contains("Supplier 999999 was not found.", await client.GetStringAsync("/Error"));
    }

    [Fact]
    public async Task DetailsShowsTheSupplierWithDashesForEmptyValues()
    {
        var name = Unique();
        var html = await client.GetStringAsync($"/Supplier/Details/{app.NewSupplier(name)}");

        Assert.Contains(name, html);
        // At least one field of the new supplier is expected to be empty and to render as a single
        // dash.
        Assert.Contains("<div class=\"display-field\">-</div>", html);
    }

    [Fact]
    public async Task GridDataGivesThePageSorted()
    {
        var rows = (await GetJson(client, "/Supplier/GridData?sidx=CompanyName&sord=desc&page=1&rows=2")).EnumerateArray().ToArray();

        Assert.Equal(2, rows.Length);
        // SupplierID breaks ties between equal names, so the query's first row should match page
        // 1's first row when sorted descending.
        Assert.Equal(app.Sql<string>("SELECT CompanyName FROM Suppliers ORDER BY CompanyName DESC, SupplierID LIMIT 1"), rows[0].GetProperty("CompanyName").GetString());
    }

    [Fact]
    public async Task ListCrudCreatesUpdatesAndDeletes()
    {
        var name = Unique();

        // The refused create shows up on the next GET of the page, which must show the error and
        // must not say saved.
        await Post(client, "/Supplier/ListCrud", new() { ["inputSubmit"] = "create", ["serializedData"] = "{\"CompanyName\":\"\"}" });
        var page = await client.GetStringAsync("/Supplier/ListCrud");
        Assert.Contains("The CompanyName field is required.", page);
        Assert.DoesNotContain("saved", page);
        AssertRedirect(await Post(client, "/Supplier/ListCrud", new() { ["inputSubmit"] = "create", ["serializedData"] = $"{{\"CompanyName\":\"{name}\"}}" }), "/Supplier/ListCrud");
        var id = app.Sql<int>("SELECT SupplierID FROM Suppliers WHERE CompanyName = @name", new { name });
        // SupplierID is sent as a JSON string here, not as a number.
        await Post(client, "/Supplier/ListCrud", new() { ["inputSubmit"] = "update", ["serializedData"] = $"{{\"SupplierID\":\"{id}\",\"CompanyName\":\"{name}x\"}}" });
        Assert.Equal(name + "x", CompanyName(id));
        await Post(client, "/Supplier/ListCrud", new() { ["inputSubmit"] = "delete", ["serializedData"] = $"{{\"SupplierID\":\"{id}\"}}" });
        Assert.Null(CompanyName(id));
    }

    [Fact]
    public async Task GridDataWithFiltersGivesOnlyTheMatchingSuppliers()
    {
        var name = Unique();
        var id = app.NewSupplier(name);
        // Sql<int> is used just to run the UPDATE, so the Region filter below has at least one row
        // to match.
        app.Sql<int>("UPDATE Suppliers SET Region = 'Kanto' WHERE SupplierID = @id", new { id });

        var rows = await GetJson(client, $"/Supplier/GridDataWithFilters?_search=true&page=1&rows=10&sidx=SupplierID&sord=asc&filters={Filters("CompanyName", name)}");
        var byRegion = await GetJson(client, $"/Supplier/GridDataWithFilters?_search=true&page=1&rows=100&sidx=SupplierID&sord=asc&filters={Filters("Region", "Kanto")}");
        var unfiltered = await GetJson(client, "/Supplier/GridDataWithFilters?page=1&rows=100&sidx=SupplierID&sord=asc");

        // The unique name should match exactly one supplier, so the result must be just [id].
        Assert.Equal([id], rows.EnumerateArray().Select(row => row.GetProperty("SupplierID").GetInt32()));
        Assert.All(byRegion.EnumerateArray(), row => Assert.Equal("Kanto", row.GetProperty("Region").GetString()));
        // Without _search the filters are not applied, so the row count is only capped by
        // rows=100.
        Assert.Equal(Math.Min(100, app.Sql<int>("SELECT COUNT(*) FROM Suppliers")), unfiltered.GetArrayLength());
    }

    [Fact]
    public async Task ListInlineSavesAValidRowAndRefusesOneWithoutName()
    {
        var name = Unique();

        var added = await PostJsonString(client, "/Supplier/ListInlineAdd", new { CompanyName = name, City = "Oslo" });
        var id = app.Sql<int>("SELECT SupplierID FROM Suppliers WHERE CompanyName = @name", new { name });
        var updated = await PostJsonString(client, "/Supplier/ListInlineUpdate", new { SupplierID = id, CompanyName = name + "x" });
        var refused = await PostJsonString(client, "/Supplier/ListInlineAdd", new { City = "Oslo" });

        // A true "message" means the row was saved, and false means it was refused.
        Assert.True(added.GetProperty("message").GetBoolean());
        Assert.True(updated.GetProperty("message").GetBoolean());
        Assert.Equal(name + "x", CompanyName(id));
        Assert.False(refused.GetProperty("message").GetBoolean());
    }

    [Fact]
    public async Task DeleteAndDeleteMultipleRemoveTheSuppliers()
    {
        int one = app.NewSupplier(Unique()), two = app.NewSupplier(Unique()), three = app.NewSupplier(Unique());

        // Removing one first shows that DeleteMultiple reports only the ids it actually deleted.
        await client.PostAsync($"/Supplier/Delete/{one}", null);
        var deleted = await Post(client, "/Supplier/DeleteMultiple", new() { ["ids"] = $"{one}, {two}, {three}" });

        Assert.Equal(0, app.Sql<int>("SELECT COUNT(*) FROM Suppliers WHERE SupplierID IN (@one, @two, @three)", new { one, two, three }));
        // The body is a JSON string of the ids that were removed, e.g. ids "5, 6, 7" with 5
        // already gone give "\"6, 7\"".
        Assert.Equal($"\"{two}, {three}\"", await deleted.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task ListForeachGivesTheFirstSuppliersWithTheirValues()
    {
        var rows = (await GetJson(client, "/Supplier/ListForeach")).GetProperty("rows");

        // Relies on the seed data having this supplier first.
        Assert.Equal("Exotic Liquids", rows[0].GetProperty("CompanyName").GetString());
        Assert.Equal(Math.Min(25, app.Sql<int>("SELECT COUNT(*) FROM Suppliers")), rows.GetArrayLength());
    }

    [Fact]
    public async Task UnboundShowsTheCheckedFormAgain()
    {
        // Posting an empty name must bring back the checked form together with its validation
        // error.
        var response = await PostForm(client, "/Supplier/Unbound", "/Supplier/Unbound", new() { ["CompanyName"] = "" });

        Assert.Contains("The CompanyName field is required.", await response.Content.ReadAsStringAsync());
    }
}
