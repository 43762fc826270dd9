/*
 * Builds the JSON that a jqGrid asks for when it pages the categories. It makes two calls to
 * GetListOfCategories with the same filters: an unpaged one to count the matches and one for the
 * page itself. The result is serialized with Newtonsoft.Json. The StoredProcedures instance comes
 * in through the constructor from the singleton that Program registers.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using StoredProcApi.Data;

namespace StoredProc.Controllers;

public partial class CategoryController
{
    private readonly StoredProcedures _procedures;

    public CategoryController(StoredProcedures procedures) => _procedures = procedures;

    private ContentResult StringResult(string json) => Content(json, "application/json");

    // jqGrid's JSON of that page of the categories that match the filters, sorted, with their count.
    private async Task<string> GridJson(int? categoryID, string categoryName, string sidx, string sord, int page, int rows)
    {
        // Asks for int.MaxValue rows from offset 0 with no sort, so the count covers every
        // matching category.
        var records = (await GetListOfCategories(categoryID, categoryName, sidx, sord, int.MaxValue, 0, null)).Count;
        // Page 3 of 10 rows skips (3 - 1) * 10 = 20 rows; the sort order is sidx and sord joined
        // by a space, such as "CategoryName desc".
        var categories = await GetListOfCategories(categoryID, categoryName, sidx, sord, rows, (page - 1) * rows, sidx + " " + sord);
        // total is the page count rounded up: 7 records at 2 rows give ceil(3.5) = 4. rows must be
        // above zero, since decimal division by zero throws.
        return JsonConvert.SerializeObject(new { total = (int)Math.Ceiling((decimal)records / rows), page, records, rows = categories });
    }
}
