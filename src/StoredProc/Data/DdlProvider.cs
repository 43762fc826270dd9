/*
 * Builds SelectListItem lists for the supplier and category drop-downs from two procedures run
 * through StoredProcedures.GetAllAsync; each item's text is the name and its value is the id as a
 * string.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using StoredProcApi.Models;
using StoredProcApi.ViewModels;

namespace StoredProcApi.Data;

// The items of the supplier and category drop-down lists.
public class DdlProvider(StoredProcedures storedProcedures)
{
    /// <summary>
    /// Reuses the grid procedure with int.MaxValue rows from offset 0, so every supplier comes back
    /// sorted by company name.
    /// </summary>
    public async Task<List<SelectListItem>> FillSupplierDdlAsync()
        => (await storedProcedures.GetAllAsync<SupplierViewModel>("sp_GetSuppliersGrid", new { pageSize = int.MaxValue, rowOffset = 0, sortOrder = "CompanyName asc" }))
            .Select(supplier => new SelectListItem(supplier.CompanyName, supplier.SupplierID.ToString())).ToList();

    public async Task<List<SelectListItem>> FillCategoryDdlAsync()
        => (await storedProcedures.GetAllAsync<Category>("sp_GetCategories"))
            .Select(category => new SelectListItem(category.CategoryName, category.CategoryID.ToString())).ToList();
}
