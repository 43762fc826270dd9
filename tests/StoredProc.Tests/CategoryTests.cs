/*
 * Drives the category pages over HTTP and checks the database through App.Sql, creating its own
 * test- categories so that only those rows change.
 */
using System.Text.Json;
using Xunit;
using static StoredProc.Tests.App;

namespace StoredProc.Tests;

[Collection("App")]
public class CategoryTests(App app)
{
    private readonly HttpClient client = app.Client();

    /// <summary>
    /// Null when no category has that id, which the delete checks rely on.
    /// </summary>
    private string CategoryName(int id) => app.Sql<string>("SELECT CategoryName FROM Categories WHERE CategoryID = @id", new { id });

    [Fact]
    public async Task GridDataGivesThePageSortedWithTheTotal()
    {
        // Page 1 of 2 rows sorted by CategoryName descending; needs at least two categories.
        var grid = await GetJson(client, "/Category/GridData?sidx=CategoryName&sord=desc&page=1&rows=2");

        Assert.Equal(app.Sql<int>("SELECT COUNT(*) FROM Categories"), grid.GetProperty("records").GetInt32());
        Assert.Equal(2, grid.GetProperty("rows").GetArrayLength());
        // The first row holds the largest name, in the order the database sorts them.
        Assert.Equal(app.Sql<string>("SELECT CategoryName FROM Categories ORDER BY CategoryName DESC LIMIT 1"), grid.GetProperty("rows")[0].GetProperty("CategoryName").GetString());
    }

    [Fact]
    public async Task AddUpdateAndListCrudSaveAndRefuseAnEmptyName()
    {
        var name = Unique();

        // The add posts CategoryID 0 with the new name; a saved add redirects to ListCrudRedirect.
        AssertRedirect(await PostForm(client, "/Category/ListCrud", "/Category/Add", new() { ["CategoryID"] = "0", ["CategoryName"] = name }), "/Category/ListCrudRedirect");
        // The unique name finds the id that the add produced.
        var id = app.Sql<int>("SELECT CategoryID FROM Categories WHERE CategoryName = @name", new { name });
        // The update names the key id, not CategoryID.
        await PostForm(client, "/Category/ListCrud", "/Category/Update", new() { ["id"] = id.ToString(), ["CategoryName"] = name + "x" });
        Assert.Equal(name + "x", CategoryName(id));
        // ListCrud takes the row as JSON in serializedData, even with the id as a string; an empty
        // name is refused.
        await Post(client, "/Category/ListCrud", new() { ["inputSubmit"] = "update", ["serializedData"] = $"{{\"CategoryID\":\"{id}\",\"CategoryName\":\"\"}}" });
        // The refusal shows on the next GET of ListCrud, so the message outlives the post.
        Assert.Contains("The CategoryName field is required.", await client.GetStringAsync("/Category/ListCrud"));
        await Post(client, "/Category/ListCrud", new() { ["inputSubmit"] = "delete", ["serializedData"] = $"{{\"CategoryID\":\"{id}\"}}" });
        Assert.Null(CategoryName(id));
    }

    [Fact]
    public async Task DeleteAndDeleteMultipleRemoveTheCategories()
    {
        int one = app.NewCategory(Unique()), two = app.NewCategory(Unique()), three = app.NewCategory(Unique());

        // Delete takes the id in the route and DeleteMultiple takes a comma-separated list;
        // neither sends a token.
        await client.PostAsync($"/Category/Delete/{one}", null);
        await Post(client, "/Category/DeleteMultiple", new() { ["ids"] = $"{two},{three}" });

        Assert.Equal(0, app.Sql<int>("SELECT COUNT(*) FROM Categories WHERE CategoryID IN (@one, @two, @three)", new { one, two, three }));
    }

    [Fact]
    public async Task ReadOnlyAndScrollLoadPagesShowTheGrid()
    {
        Assert.Contains("grid('#grid', 'Category')", await client.GetStringAsync("/Category/ListReadOnly"));
        Assert.Contains("scroll: 1", await client.GetStringAsync("/Category/ListScrollLoad"));
    }

    [Fact]
    public async Task GridDataWithFiltersGivesOnlyTheMatchingCategories()
    {
        var name = Unique();
        var id = app.NewCategory(name);
        // A jqGrid filter with one contains rule (op cn) on the name without its test- prefix,
        // such as ab12cd34 for test-ab12cd34, URL-escaped for the query.
        var filters = Uri.EscapeDataString(JsonSerializer.Serialize(new { groupOp = "AND", rules = new[] { new { field = "CategoryName", op = "cn", data = name[5..] } } }));

        var grid = await GetJson(client, $"/Category/GridDataWithFilters?_search=true&page=1&rows=10&sidx=CategoryID&sord=asc&filters={filters}");

        // The hex part is unique, so only the new category matches.
        Assert.Equal([id], grid.GetProperty("rows").EnumerateArray().Select(row => row.GetProperty("CategoryID").GetInt32()));
    }

    [Fact]
    public async Task ListInlineSavesAValidRowAndReportsALogicalError()
    {
        var name = Unique();

        // The results use Data, Success and HasLogicalErrors as declared, since Program sets no
        // naming policy.
        var added = await PostJsonString(client, "/Category/ListInlineAdd", new { CategoryName = name });
        // The added row comes back in Data with its new id.
        var id = added.GetProperty("Data")[0].GetProperty("CategoryID").GetInt32();
        var updated = await PostJsonString(client, "/Category/ListInlineUpdate", new { CategoryID = id, CategoryName = name + "x" });
        // An empty name is refused as a logical error, not an exception.
        var refused = await PostJsonString(client, "/Category/ListInlineUpdate", new { CategoryID = id, CategoryName = "" });

        Assert.True(added.GetProperty("Success").GetBoolean());
        Assert.True(updated.GetProperty("Success").GetBoolean());
        Assert.Equal(name + "x", CategoryName(id));
        Assert.True(refused.GetProperty("HasLogicalErrors").GetBoolean());
        Assert.False(refused.GetProperty("Success").GetBoolean());
    }

    [Fact]
    public async Task ListForeachListsThatPage()
    {
        // ListForeach renders the rows itself, five per page.
        var html = await client.GetStringAsync("/Category/ListForeach?sidx=CategoryID&sord=asc&page=1");

        // Relies on the seeded Beverages category being among the first five by CategoryID.
        Assert.Contains("<td>Beverages</td>", html);
        // Each table row begins with <tr><td>, so the split gives one piece more than there are
        // rows; the count is at most five, or fewer when the table is smaller.
        Assert.Equal(Math.Min(5, app.Sql<int>("SELECT COUNT(*) FROM Categories")), html.Split("<tr><td>").Length - 1);
    }

    [Fact]
    public async Task UnboundShowsTheFormAgain()
    {
        // Unbound answers a post with the form again, not a redirect.
        var response = await PostForm(client, "/Category/Unbound", "/Category/Unbound", new() { ["CategoryID"] = "0", ["CategoryName"] = "x" });

        Assert.Contains("name=\"CategoryName\"", await response.Content.ReadAsStringAsync());
    }
}
