/*
 * Helpers of the product pages: they render the Add or Update form with its drop-down lists, run
 * the insert or update procedure, read one product, and ask sp_GetProductsGridWithFilters for
 * pages or counts through StoredProcedures.GetGridDataAsync. The logger, the shared
 * StoredProcedures and the DdlProvider come from the container through the constructor.
 * CrudOperationStatusInfo shapes the JSON that reports a save.
 */
using Microsoft.AspNetCore.Mvc;
using StoredProcApi.Data;
using StoredProcApi.Domain;
using StoredProcApi.Models;
using StoredProcApi.ViewModels;

namespace StoredProc.Controllers
{
    public partial class ProductController
    {
        private const string GridProcedure = "sp_GetProductsGridWithFilters";

        private readonly ILogger<ProductController> _logger;
        private readonly StoredProcedures _stpProvider;
        private readonly DdlProvider ddlProvider;

        public ProductController(ILogger<ProductController> logger, StoredProcedures storedProcedures, DdlProvider ddlProvider)
        {
            _logger = logger;
            _stpProvider = storedProcedures;
            this.ddlProvider = ddlProvider;
        }

        // The Add or Update form, its drop-down lists filled.
        private async Task<IActionResult> AddForm(CrudOperation operation, ProductViewModel viewModel, string urlReferrer)
        {
            // Both lists are filled on every call, since a posted form brings back only the chosen
            // ids, not the items.
            viewModel.SupplierDdl = await ddlProvider.FillSupplierDdlAsync();
            viewModel.CategoryDdl = await ddlProvider.FillCategoryDdlAsync();
            ViewBag.UrlReferrer = urlReferrer;
            // Only Add picks the Add view; every other operation renders Update.
            return View(operation == CrudOperation.Add ? "Add" : "Update", viewModel);
        }

        /// <summary>
        /// Add runs sp_InsertProduct and every other operation runs sp_UpdateProduct, with the
        /// product's properties as parameters; a scalar above zero counts as saved.
        /// </summary>
        private async Task<bool> AddEditListDeleteCall(Product product, CrudOperation operation)
            => await _stpProvider.ExecuteScalarAsync<int>(operation == CrudOperation.Add ? "sp_InsertProduct" : "sp_UpdateProduct", product) > 0;

        /// <summary>
        /// Null when sp_GetProduct returns no row.
        /// </summary>
        private async Task<Product> GetAsync(int id)
            => (await _stpProvider.GetAllAsync<Product>("sp_GetProduct", new { productID = id })).FirstOrDefault();

        /// <summary>
        /// A page size of 0 still adds the paging parameters, so the count is the procedure's
        /// second result set when it gives one, otherwise the number of rows returned.
        /// </summary>
        private async Task<int> GetGridTotalRows()
            => (await _stpProvider.GetGridDataAsync(GridProcedure, 0, 0, "")).TotalRows;

        /// <summary>
        /// A null supplierID is passed as NULL, the same value WithDefaults would give a parameter
        /// left out.
        /// </summary>
        private async Task<int> GetGridTotalRowsBySupplierID(int? supplierID = null)
            => (await _stpProvider.GetGridDataAsync(GridProcedure, 0, 0, "", new { supplierID })).TotalRows;

        private async Task<int> GetGridTotalRowsByCategoryID(int? categoryID = null)
            => (await _stpProvider.GetGridDataAsync(GridProcedure, 0, 0, "", new { categoryID })).TotalRows;

        // That page of products, of which only those that match predicate are kept.
        private async Task<TrirandGridData> GetGridDataAsync(Func<Product, bool> predicate, int pageSize, int offset, string sortOrder)
        {
            // The predicate runs after the procedure has paged, so the page can hold fewer than
            // pageSize rows while TotalRows still counts the unfiltered ones.
            var gridData = await _stpProvider.GetGridDataAsync(GridProcedure, pageSize, offset, sortOrder);
            gridData.Data = gridData.Data.Where(predicate).ToList();
            return gridData;
        }

        /// <summary>
        /// The lower-case names go into the JSON as written. A failure gives one message for both
        /// operations, and errors is null when it is left out.
        /// </summary>
        private static object CrudOperationStatusInfo(bool success, CrudOperation operation, List<string> errors = null)
            => new
            {
                success,
                msg = success ? (operation == CrudOperation.Add ? "Product added." : "Product edited.") : "Error occured: could not save Product.",
                errors
            };
    }
}
