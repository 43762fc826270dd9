/*
 * Checks that the home page links to the product, supplier and category pages and loads jqGrid
 * from /lib, which Program maps to node_modules.
 */
using Xunit;

namespace StoredProc.Tests;

[Collection("App")]
public class HomeTests(App app)
{
    [Fact]
    public async Task HomePageLinksToThePagesAndLoadsJqGrid()
    {
        var html = await app.Client().GetStringAsync("/");

        Assert.Contains("href=\"/Product/ListCrud\"", html);
        Assert.Contains("href=\"/Supplier/Index\"", html);
        Assert.Contains("href=\"/Category/ListCrud\"", html);
        Assert.Contains("/lib/free-jqgrid/dist/jquery.jqgrid.min.js", html);
    }
}
