/*
 * Drives the product pages and JSON grid endpoints over HTTP and checks the results against the
 * database through App.Sql. Each test that changes rows makes its own test- products. The
 * read-only grid tests compare against counts and orders queried live, so they hold for whatever
 * the seed data is. Grid rows are read as jqGrid cell arrays, and the tests rely on the positions
 * of the cells.
 */
using System.Text.Json;
using Xunit;
using static StoredProc.Tests.App;

namespace StoredProc.Tests;

[Collection("App")]
public class ProductTests(App app)
{
    private readonly HttpClient client = app.Client();

    /// <summary>
    /// Takes the first cell of each row, which in these grids holds the ProductID as a string.
    /// </summary>
    private static string[] Cells(JsonElement grid) => grid.GetProperty("rows").EnumerateArray().Select(row => row.GetProperty("cell")[0].GetString()).ToArray();

    [Fact]
    public async Task AddSavesTheProductAndRefusesAnEmptyName()
    {
        var name = Unique();
        // Posts an absolute returnUrl to another host to see where the save leads.
        var saved = await PostForm(client, "/Product/Add", "/Product/Add", new() { ["ProductName"] = name, ["SupplierID"] = "2", ["UnitPrice"] = "3.5", ["returnUrl"] = "http://example.com/" });
        // An empty name fails validation.
        var refused = await PostForm(client, "/Product/Add", "/Product/Add", new() { ["ProductName"] = "" });

        // The save still redirects to /Product, not to the posted returnUrl.
        AssertRedirect(saved, "/Product");
        Assert.Equal(2, app.Sql<int>("SELECT SupplierID FROM Products WHERE ProductName = @name", new { name }));
        // The refused post renders the form again with the validation message.
        Assert.Contains("The ProductName field is required.", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UpdateSavesTheFormAndSendsAMissingIdToIndex()
    {
        var id = app.NewProduct(Unique());
        var name = Unique();

        // The GET renders the current name as an input value.
        Assert.Contains("value=\"" + app.Sql<string>("SELECT ProductName FROM Products WHERE ProductID = @id", new { id }) + "\"", await client.GetStringAsync($"/Product/Update/{id}"));
        var saved = await PostForm(client, $"/Product/Update/{id}", $"/Product/Update/{id}", new() { ["ProductID"] = id.ToString(), ["ProductName"] = name, ["returnUrl"] = "http://example.com/" });

        AssertRedirect(saved, "/Product");
        Assert.Equal(name, app.Sql<string>("SELECT ProductName FROM Products WHERE ProductID = @id", new { id }));
        // An id with no product, even with an outside urlReferrer, also redirects to /Product;
        // 999999 is assumed to be unused.
        AssertRedirect(await client.GetAsync("/Product/Update/999999?urlReferrer=http://example.com/"), "/Product");
    }

    [Fact]
    public async Task DetailsShowsTheProduct()
    {
        var name = Unique();
        var html = await client.GetStringAsync($"/Product/Details/{app.NewProduct(name)}");

        Assert.Contains(name, html);
        // A missing product on the details page behaves the same way.
        AssertRedirect(await client.GetAsync("/Product/Details/999999?urlReferrer=http://example.com/"), "/Product");
    }

    [Fact]
    public async Task DeleteAndDeleteMultipleRemoveTheRows()
    {
        int one = app.NewProduct(Unique()), two = app.NewProduct(Unique()), three = app.NewProduct(Unique());

        // The JSON is read with lower-case success and msg.
        var single = JsonDocument.Parse(await (await client.PostAsync($"/Product/Delete/{one}", null)).Content.ReadAsStringAsync()).RootElement;
        var multiple = JsonDocument.Parse(await (await Post(client, "/Product/DeleteMultiple", new() { ["ids"] = $"{two},{three}" })).Content.ReadAsStringAsync()).RootElement;
        // Ids that match no product report success as false.
        var missing = JsonDocument.Parse(await (await Post(client, "/Product/DeleteMultiple", new() { ["ids"] = "999998,999999" })).Content.ReadAsStringAsync()).RootElement;

        Assert.True(single.GetProperty("success").GetBoolean());
        Assert.Equal("Products deleted.", multiple.GetProperty("msg").GetString());
        Assert.False(missing.GetProperty("success").GetBoolean());
        Assert.Equal(0, app.Sql<int>("SELECT COUNT(*) FROM Products WHERE ProductID IN (@one, @two, @three)", new { one, two, three }));
    }

    [Fact]
    public async Task GridDataGivesThePageSortedWithTheTotal()
    {
        // Page 2 of 2 rows skips (2 - 1) * 2 = 2 rows, so its first row is the third by price.
        var grid = await GetJson(client, "/Product/GridData?sidx=UnitPrice&sord=desc&page=2&rows=2");
        // Ties in UnitPrice are broken by ProductID, the order the grid is expected to use.
        var expected = app.Sql<int>("SELECT ProductID FROM Products ORDER BY UnitPrice DESC, ProductID LIMIT 1 OFFSET 2");

        // records counts every product, not just the page.
        Assert.Equal(app.Sql<int>("SELECT COUNT(*) FROM Products"), grid.GetProperty("records").GetInt32());
        Assert.Equal(expected.ToString(), Cells(grid)[0]);
        Assert.Equal(2, Cells(grid).Length);
    }

    [Fact]
    public async Task ListCrudButtonsOpenThePagesAndDeleteTheSelectedRows()
    {
        int one = app.NewProduct(Unique()), two = app.NewProduct(Unique());

        // serializedData is itself a urlencoded string whose ids field holds the selected ids;
        // Update with one id redirects to that product's Update page.
        var update = await Post(client, "/Product/ListCrud", new() { ["inputSubmit"] = "Update", ["serializedData"] = $"serializedData=&ids={one}" });
        // Add with no ids renders the Add form in the response rather than redirecting.
        var add = await Post(client, "/Product/ListCrud", new() { ["inputSubmit"] = "Add", ["serializedData"] = "serializedData=&ids=" });
        // Delete removes every listed id.
        await Post(client, "/Product/ListCrud", new() { ["inputSubmit"] = "Delete", ["serializedData"] = $"serializedData=&ids={one},{two}" });

        AssertRedirect(update, $"/Product/Update/{one}");
        Assert.Contains("action=\"/Product/Add\"", await add.Content.ReadAsStringAsync());
        Assert.Equal(0, app.Sql<int>("SELECT COUNT(*) FROM Products WHERE ProductID IN (@one, @two)", new { one, two }));
    }

    [Fact]
    public async Task GridDataWithFiltersGivesOnlyTheMatchingProducts()
    {
        var name = Unique();
        var id = app.NewProduct(name, supplierID: 3);

        // contentnameSer filters by name and contentSupplierID by supplier, and a row must match
        // both.
        var grid = await GetJson(client, $"/Product/GridDataWithFilters?_search=true&page=1&rows=10&sidx=ProductID&sord=asc&contentnameSer={name}&contentSupplierID=3");
        // The same name under supplier 2 gives no rows.
        var none = await GetJson(client, $"/Product/GridDataWithFilters?_search=true&page=1&rows=10&sidx=ProductID&sord=asc&contentnameSer={name}&contentSupplierID=2");

        Assert.Equal([id.ToString()], Cells(grid));
        Assert.Empty(Cells(none));
    }

    [Fact]
    public async Task ListInlineAddAndUpdateSaveTheRow()
    {
        var name = Unique();

        // Discontinued = true lets the query below pick out this row.
        var added = await PostJsonString(client, "/Product/ListInlineAdd", new { ProductName = name, SupplierID = 2, UnitPrice = 4.5m, Discontinued = true });
        var id = app.Sql<int>("SELECT ProductID FROM Products WHERE ProductName = @name AND Discontinued", new { name });
        // The update sends only the id and a new name.
        var updated = await PostJsonString(client, "/Product/ListInlineUpdate", new { ProductID = id, ProductName = name + "x" });

        // These results use lower-case success, unlike the category ones.
        Assert.True(added.GetProperty("success").GetBoolean());
        Assert.True(updated.GetProperty("success").GetBoolean());
        Assert.Equal(name + "x", app.Sql<string>("SELECT ProductName FROM Products WHERE ProductID = @id", new { id }));
    }

    [Fact]
    public async Task ListForeachStartsTheGridAtThatPageAndOrder()
    {
        // ListForeach here renders the grid's options rather than its rows.
        var html = await client.GetStringAsync("/Product/ListForeach?sidx=ProductName&sord=desc&page=2");

        Assert.Contains("page: 2", html);
        // The page size is five, although the query gives no rows value.
        Assert.Contains("rowNum: 5", html);
        Assert.Contains("sortname: 'ProductName'", html);
        Assert.Contains("sortorder: 'desc'", html);
    }

    [Fact]
    public async Task GridDataWithTotalsGivesThePage()
    {
        // Three rows from the first page, with records the count of all products.
        var grid = await GetJson(client, "/Product/GridDataWithTotals?sidx=ProductID&sord=asc&page=1&rows=3");

        Assert.Equal(app.Sql<int>("SELECT COUNT(*) FROM Products"), grid.GetProperty("records").GetInt32());
        Assert.Equal(3, Cells(grid).Length);
    }

    [Fact]
    public async Task GroupedGridsGiveEveryProductAndTheSumsOfEachSupplier()
    {
        // Grouped by category, records still counts every product.
        var grouped = await GetJson(client, "/Product/GridDataGroupedByCategoryID?page=1&rows=10");
        var sums = await GetJson(client, "/Product/GridDataTotalsGroupedBySupplierID?page=1&rows=10");
        // Picks the row whose cell[2] is supplier 1; its cell[1] holds the company name and
        // cell[6] the sum of UnitsInStock.
        var supplierOne = sums.GetProperty("rows").EnumerateArray().Select(row => row.GetProperty("cell")).Single(cell => cell[2].GetString() == "1");

        Assert.Equal(app.Sql<int>("SELECT COUNT(*) FROM Products"), grouped.GetProperty("records").GetInt32());
        Assert.Equal(app.Sql<int>("SELECT SUM(UnitsInStock) FROM Products WHERE SupplierID = 1").ToString(), supplierOne[6].GetString());
        // Expects the company name that the seed data gives supplier 1.
        Assert.Equal("Exotic Liquids", supplierOne[1].GetString());
    }

    [Fact]
    public async Task GridDataBySupplierAndCategoryGiveTheirProducts()
    {
        // Assumes 100 rows are enough to hold every product of one supplier.
        var bySupplier = await GetJson(client, "/Product/GridDataBySupplierID?sidx=ProductName&sord=asc&page=1&rows=100&supplierID=2");
        var byCategory = await GetJson(client, "/Product/GridDataByCategoryID?sidx=ProductName&sord=asc&page=1&rows=100&categoryID=3");

        Assert.Equal(app.Sql<int>("SELECT COUNT(*) FROM Products WHERE SupplierID = 2"), Cells(bySupplier).Length);
        // cell[2] is the SupplierID and, in the next check, cell[3] is the CategoryID.
        Assert.All(bySupplier.GetProperty("rows").EnumerateArray(), row => Assert.Equal("2", row.GetProperty("cell")[2].GetString()));
        Assert.All(byCategory.GetProperty("rows").EnumerateArray(), row => Assert.Equal("3", row.GetProperty("cell")[3].GetString()));
        // ListBySupplierID prints the count of all products.
        Assert.Contains($"Products in all: {app.Sql<int>("SELECT COUNT(*) FROM Products")}", await client.GetStringAsync("/Product/ListBySupplierID"));
    }

    [Fact]
    public async Task ASortThatIsNoColumnFallsBackToProductID()
    {
        // sidx is not a plain column name here, yet the call succeeds.
        var grid = await GetJson(client, "/Product/GridDataBySupplierID?sidx=ProductName,SLEEP(1)&sord=desc&page=1&rows=100&supplierID=1");

        // The rows come back in ascending ProductID order, regardless of both the sidx and sord
        // desc.
        Assert.Equal(app.Sql<string>("SELECT GROUP_CONCAT(ProductID ORDER BY ProductID) FROM Products WHERE SupplierID = 1"), string.Join(",", Cells(grid)));
    }

    [Fact]
    public async Task UnboundChecksTheFormAndComesBack()
    {
        // A valid post redirects back to Unbound; an empty name re-renders the form with the
        // message.
        var valid = await PostForm(client, "/Product/Unbound", "/Product/Unbound", new() { ["ProductName"] = "x" });
        var invalid = await PostForm(client, "/Product/Unbound", "/Product/Unbound", new() { ["ProductName"] = "" });

        AssertRedirect(valid, "/Product/Unbound");
        Assert.Contains("The ProductName field is required.", await invalid.Content.ReadAsStringAsync());
    }
}
