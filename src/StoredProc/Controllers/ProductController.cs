/*
 * Serves the product pages and the JSON feeds behind the product grids, turning form posts, query
 * strings and JSON bodies into stored procedure calls and mapping the results back into view
 * models or rows of string cells. The form actions copy fields between ProductViewModel and
 * Product in both directions, pass the entity to AddEditListDeleteCall with a CrudOperation, and
 * report the outcome through TempData. The grid actions share BuildSortOrder, work out a row
 * offset from page and rows, call _stpProvider, and reshape the list into total, page, records and
 * rows. A caught failure answers with a null JSON body and puts an error message in TempData.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using StoredProcApi.Models;
using System.Linq.Expressions;
using StoredProcApi.Domain;
using System.Text.Json;
using System.Collections.Generic;
using System.Dynamic;
using StoredProcApi.ViewModels;

namespace StoredProc.Controllers
{
    public partial class ProductController:Controller
    {
        #region Actions

        #region CRUD

        public IActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Shows the add form with a new, empty view model and passes urlReferrer on to AddForm
        /// with CrudOperation.Add. The ListCrud post also calls this overload directly, giving its
        /// own URL as the referrer.
        /// </summary>
        public async Task<IActionResult> Add(string urlReferrer = null)
        {

            return await AddForm(CrudOperation.Add, new ProductViewModel(), urlReferrer);

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(ProductViewModel viewModel, string returnUrl)
        {
            //Check if input is valid
            if (!ModelState.IsValid)
            { 
                // Invalid input shows the same form again with the posted values and the errors
                // that ModelState collected, and nothing is sent to the database.
                return View(viewModel);
            }
  
            // A missing ProductID becomes 0, so a new product reaches the add call with ID 0.
            // Every other field is copied one to one from the view model, in the same order used
            // by the edit post.
            var success = await AddEditListDeleteCall(new Product() {
                ProductID = viewModel.ProductID ?? 0,
                ProductName = viewModel.ProductName,
                SupplierID = viewModel.SupplierID,
                CategoryID = viewModel.CategoryID,
                QuantityPerUnit = viewModel.QuantityPerUnit,
                UnitPrice = viewModel.UnitPrice,
                UnitsInStock = viewModel.UnitsInStock,
                UnitsOnOrder = viewModel.UnitsOnOrder,
                ReorderLevel = viewModel.ReorderLevel,
                Discontinued = viewModel.Discontinued
 
            }, CrudOperation.Add); 

            if (success)
            {
                TempData["SuccessMsg"] = "Product added to Database.";
                // The returnUrl is followed only when it is non-empty and Url.IsLocalUrl accepts
                // it. An empty or external value falls back to Index, so this redirect stays on
                // the current site.
                return !string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl) ? Redirect(returnUrl) : RedirectToAction("Index");
            }
            else
            {
                TempData["ErrorMsg"] = "An Error occurred while trying to add Product to Database.";
                // On failure the form is shown again with the user's input kept, and the error
                // text in TempData explains why.
                return View(viewModel);
            }

        }

        public async Task<IActionResult> Update(int id, string urlReferrer = null)
        {


            // A null result means no product matched the id. The user is then sent back to
            // urlReferrer if it is a non-empty local URL, otherwise to Index, with the error in
            // TempData.
            var model = await GetAsync(id);

            if (model == null)
            { 
                TempData["ErrorMsg"] = "Record with specified ID was NOT found in database.";
                return Redirect(!string.IsNullOrEmpty(urlReferrer) && Url.IsLocalUrl(urlReferrer) ? urlReferrer : Url.Action("Index"));
            }


            // Copies the stored entity into the view model field by field. Details repeats this
            // mapping, and both post actions map the other way, so a new column has to be added in
            // all four places.
            var viewModel = new ProductViewModel
            {
                ProductID = model.ProductID,
                ProductName = model.ProductName,
                SupplierID = model.SupplierID,
                CategoryID = model.CategoryID,
                QuantityPerUnit = model.QuantityPerUnit,
                UnitPrice = model.UnitPrice,
                UnitsInStock = model.UnitsInStock,
                UnitsOnOrder = model.UnitsOnOrder,
                ReorderLevel = model.ReorderLevel,
                Discontinued = model.Discontinued
            };

            // Opens the same form that Add uses, but in edit mode and pre-filled with the loaded
            // values.
            return await AddForm(CrudOperation.Edit, viewModel, urlReferrer);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Update(int id, ProductViewModel viewModel, string returnUrl)
        {
            //Check if input is valid
            if (!ModelState.IsValid)
            {
                return View(viewModel);
            }

            // Builds the entity from the posted fields exactly as the add post does, but sends it
            // with CrudOperation.Edit. The ID comes from the view model, with null mapped to 0.
            var success = await AddEditListDeleteCall(new Product() {
                ProductID = viewModel.ProductID ?? 0,
                ProductName = viewModel.ProductName,
                SupplierID = viewModel.SupplierID,
                CategoryID = viewModel.CategoryID,
                QuantityPerUnit = viewModel.QuantityPerUnit,
                UnitPrice = viewModel.UnitPrice,
                UnitsInStock = viewModel.UnitsInStock,
                UnitsOnOrder = viewModel.UnitsOnOrder,
                ReorderLevel = viewModel.ReorderLevel,
                Discontinued = viewModel.Discontinued
 
            }, CrudOperation.Edit);

            if (success)
            {
                TempData["SuccessMsg"] = "Product edited.";
                // Success returns to a local, non-empty returnUrl. Otherwise it goes to the fixed
                // /Product path instead of a named action, unlike the add post, which falls back
                // to RedirectToAction("Index").
                return Redirect(!string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl) ? returnUrl : "/Product");
            }
            else
            {
                TempData["ErrorMsg"] = "Error occured while trying to edit Product.";
                return View(viewModel);
            }
        }
        public async Task<IActionResult> Details(int id, string urlReferrer)
        {
 
            // Details uses the same lookup and not-found redirect as the Update GET, but only
            // displays the record.
            var item = await GetAsync(id);
            if (item == null)
            {
                TempData["ErrorMsg"] = "Record with specified ID was NOT found in database.";
                return Redirect(!string.IsNullOrEmpty(urlReferrer) && Url.IsLocalUrl(urlReferrer) ? urlReferrer : Url.Action("Index"));
            }


            var viewModel = new ProductViewModel
            {
                ProductID = item.ProductID,
                ProductName = item.ProductName,
                SupplierID = item.SupplierID,
                CategoryID = item.CategoryID,
                QuantityPerUnit = item.QuantityPerUnit,
                UnitPrice = item.UnitPrice,
                UnitsInStock = item.UnitsInStock,
                UnitsOnOrder = item.UnitsOnOrder,
                ReorderLevel = item.ReorderLevel,
                Discontinued = item.Discontinued
            };
            // The view is named explicitly, so this action always renders Details, whatever route
            // reached it.
            return View("Details", viewModel);
        }


        #endregion

        #region List

        public IActionResult ListCrudRedirect()
        {
            // The redirect target is a relative path, so the browser resolves ListCrud against the
            // URL it is currently on.
            return Redirect("ListCrud");
        }


        public IActionResult ListReadOnly()
        {
            return View();
        }

        public async Task<IActionResult> ListCrud()
        {
            // Only the total row count is loaded here. The view reads it from ViewBag.TotalRows.
            ViewBag.TotalRows = await GetGridTotalRows();
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> ListCrud(string inputSubmit, string serializedData)
        {
            // The value of the pressed button chooses the branch. "Add" shows the add form with
            // ListCrud as the referrer, so the user comes back to this list afterwards.
            if (inputSubmit == "Add")
            {
                return await Add(Url.Action("ListCrud"));
            }
            if (inputSubmit == "Delete")
            {
                // Takes the second &-separated segment and drops its first four characters. For
                // example, "sort=x&ids=4,9" gives "ids=4,9" and then "4,9", which DeleteMultiple
                // splits on commas. serializedData must hold at least two segments, and the second
                // must be at least four characters long.
                return await DeleteMultiple(serializedData.Split('&')[1].Remove(0, 4));
            }
            // Any other button value is used as the target action name. For example, "Update" or
            // "Details" receives the id taken from serializedData in the same way as for delete.
            return RedirectToAction(inputSubmit, new { id = serializedData.Split('&')[1].Remove(0, 4) });
        }

        public IActionResult ListTotals()
        {
            return View();
        }


        public async Task<IActionResult> ListSearch()
        {
            // ListSearch, ListInline and ListForeach all render the ListCrud view with an empty
            // view model. They differ only in the panel class and other values placed in ViewBag.
            ViewBag.ColorClass = "panel-success";
            return View("ListCrud", new ProductViewModel());
        }

        public IActionResult ListScrollLoad()
        {
            return View("ListCrud", new ProductViewModel());
        }

        public async Task<IActionResult> ListInline()
        {
            ViewBag.ColorClass = "panel-info";
            return View("ListCrud", new ProductViewModel());
        }
        [HttpPost]
        public async Task<IActionResult> ListInlineAdd([FromBody]string modelString)
        {
            // The body is one JSON string holding a product. Add and update both go through
            // AddEditInline and differ only in the CrudOperation passed.
            return await AddEditInline(modelString, CrudOperation.Add);
        }

        [HttpPost]
        public async Task<IActionResult> ListInlineUpdate([FromBody]string modelString)
        {
            return await AddEditInline(modelString, CrudOperation.Edit);
        }


        public async Task<IActionResult> ListForeach(string sidx, string sord, int? page)
        {
            // The sort string is empty unless sidx names a known column, so unknown column names
            // never reach the view.
            var sortOrder = BuildSortOrder(sidx, sord);
            // A missing page defaults to 1, and the page size is fixed at 5. With 23 rows the view
            // has pages 1 to 5.
            int p = page.HasValue ? (int)page : 1;
            int pageSize = 5;
            ViewBag.SortString = sortOrder;
            ViewBag.PageSize = pageSize;
            ViewBag.PageNumber = p;
            ViewBag.TotalRows = await GetGridTotalRows();
            ViewBag.ColorClass = "panel-warning";
            return View("ListCrud", new ProductViewModel());
        }

        public IActionResult ListMasterDetailGridBySupplierID()
        {
            return View();
        }

        public IActionResult ListMasterDetailGridByCategoryID()
        {
            return View();
        }

        public IActionResult ListMasterDetailSubGridBySupplierID()
        {
            return View();
        }

        public IActionResult ListMasterDetailSubGridByCategoryID()
        {
            return View();
        }

        public IActionResult ListMultipleDelete()
        {
            return View();
        }

        public IActionResult ListGroupedBySupplierID()
        {
            return View();
        }

        public IActionResult ListGroupedByCategoryID()
        {
            return View();
        }

        public IActionResult ListTotalsGroupedBySupplierID()
        {
            return View();
        }

        public IActionResult ListTotalsGroupedByCategoryID()
        {
            return View();
        }

        public async Task<IActionResult> ListBySupplierID()
        {
            // The total is counted through the supplier-specific overload so that the view can
            // size its grid.
            ViewBag.TotalRows = await GetGridTotalRowsBySupplierID();
            return View();
        }
        public async Task<IActionResult> ListByCategoryID()
        {
            // Same as ListBySupplierID, but the count comes from the category overload.
            ViewBag.TotalRows = await GetGridTotalRowsByCategoryID();
            return View();
        }

        #endregion

        #region Bound / UnBound
        public async Task<IActionResult> Unbound()
        {
            // The message is set before the form is shown, so it appears on the first display.
            TempData["SuccessMsg"] = "Unbound form has no controller actions to go to.";
            // The dropdown lists are filled from ddlProvider before the view renders, because the
            // form needs both supplier and category options.
            var viewModel = new ProductViewModel()
            {

                SupplierDdl = await ddlProvider.FillSupplierDdlAsync(),
                CategoryDdl = await ddlProvider.FillCategoryDdlAsync()
            };
            return View(viewModel);
        }
        [ValidateAntiForgeryToken]
        [HttpPost]
        public async Task<IActionResult> Unbound(ProductViewModel viewModel, string returnUrl)
        {
            //Check if input is valid
            if (!ModelState.IsValid)
            {
                // On invalid input both dropdown lists are filled again before the form is
                // redisplayed, so the view still has options to render next to the validation
                // errors.
                TempData["ErrorMsg"] = "Unbound form has no actionresult, but has validation.";
                viewModel.SupplierDdl = await ddlProvider.FillSupplierDdlAsync();
                viewModel.CategoryDdl = await ddlProvider.FillCategoryDdlAsync();
                return View(viewModel);
            }

            TempData["SuccessMsg"] = "Unbound form worked.";
            // Redirects to the GET action instead of rendering, so refreshing the page does not
            // post the form again.
            return RedirectToAction("Unbound", "Product");
        }

        #endregion

        #region Delete
        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {

            bool success;
            // The id is passed as a single positional parameter to sp_DeleteProduct.
            var parameters = new object[] { id };
            try
            {
                success = await _stpProvider.DeleteAsync("sp_DeleteProduct", parameters);
            }
            catch (Exception ex)
            {

                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                // A thrown error answers with a null JSON body, so callers receive null rather
                // than an object with success and msg.
                return Json(null);
            }
            // The JSON always carries success together with a matching message, for example
            // {success: true, msg: "Product deleted."}.
            var result = new {
                success,
                msg = success ? "Product deleted." : "Error occured: could not delete Product."
            };
            return Json(result);
        }

        [HttpPost]
        public async Task<IActionResult> DeleteMultiple(string ids)
        {
            // idsArray is used only to count the requested rows. The whole comma-separated string
            // goes to the procedure as one named parameter, ids.
            var idsArray = ids.Split(',');
            int numberOfDeletedRows;
            try
            {
                numberOfDeletedRows = await _stpProvider.DeleteAsync("sp_DeleteMultipleProduct", new { ids });
            }
            catch (Exception ex)
            {

                TempData["ErrorMsg"] = "Error occured: Could not connect to database.";
                return Json(null);
            }
            // Success requires the deleted count to equal the number of ids. For example, with
            // "3,8,12" and 2 rows deleted, the result is success false. A count of 1 gives the
            // singular message. An empty ids string still splits into one element, so it counts as
            // one.
            var result = numberOfDeletedRows == idsArray.Length ? new
            {
                success = true,
                msg = numberOfDeletedRows == 1 ? "Product deleted." : "Products deleted."
            } : new
            {
                success = false,
                msg = "Error occured: Could not delete Product(s)."
            };
            return Json(result);
        }
        #endregion

        #region Get Data
        public async Task<IActionResult> GridData(string sidx, string sord, int page, int rows)
        {
            var sortOrder = BuildSortOrder(sidx, sord);
            var pageSize = rows;
            var pageNumber = page;
            // Starts as an empty result. A caught error returns null JSON before this value is
            // read.
            var gridData = new TrirandGridData {TotalRows = 0, Data= new List<Product>() };
            try
            {
                // The offset is (page - 1) times the page size: page 3 with 10 rows per page skips
                // 20 rows. The predicate keeps products whose ProductID is not 0.
                gridData = await GetGridDataAsync(x => x.ProductID != 0, pageSize, (pageNumber - 1) * pageSize, sortOrder);
                
            }
            catch (Exception ex)
            {

                TempData["ErrorMsg"] = "Error occured: could not get data.";
                return Json(null);
            }
            var list = gridData.Data;
            var totalRows = gridData.TotalRows;
            // Rounds up so that a partial last page counts. For example, 23 records at 10 per page
            // gives Ceiling(2.3) = 3 pages.
            var totalPages = (int)Math.Ceiling((decimal)totalRows / (decimal)pageSize);
            // Each product becomes a cell array of strings with no property names. Only the
            // position of each value identifies its column, so all grid actions here keep the same
            // ten-field order.
            var result = new
            {
                total = totalPages,
                page = pageNumber,
                records = totalRows,
                rows = list.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
        }

        public async Task<IActionResult> GridDataWithFilters(string _search, string nd, int rows, int page, string sidx, string sord, string filters = "")
        {
            var sortOrder = BuildSortOrder(sidx, sord);
            var pageSize = rows;
            var pageNumber = page;
            List<Product> productList;
            int totalrecords = 0;
            int totalPages = 0;
            
            try
            {
                    // Each filter stays null unless its search box value is present in the query
                    // string.
                    int? productID = null;
                    string productName = null;
                    int? supplierID = null;
                    int? categoryID = null;
                    string quantityPerUnit = null;
                    decimal? unitPrice = null;
                    short? unitsInStock = null;
                    short? unitsOnOrder = null;
                    short? reorderLevel = null;
                    var discontinued = false;
                    var isFilterDiscontinued = false;
                // Filters are read only when _search is exactly the string "true". Otherwise every
                // filter stays at its default.
                if (_search == "true")
                {
                    //get search parameters from table header text boxes
                    if (!string.IsNullOrEmpty(Request.Query["titleSer"]))
                    {
                        // The query key names do not match the field names (titleSer feeds
                        // productID). A value that cannot be parsed throws inside the try, so the
                        // caller receives null JSON and the database error message.
                        productID = int.Parse(Request.Query["titleSer"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentnameSer"]))
                    {
                        productName = Request.Query["contentnameSer"];
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentSupplierID"]))
                    {
                        supplierID = int.Parse(Request.Query["contentSupplierID"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentCategoryID"]))
                    {
                        categoryID = int.Parse(Request.Query["contentCategoryID"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentquantityPerUnitSer"]))
                    {
                        quantityPerUnit = Request.Query["contentquantityPerUnitSer"];
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentunitPriceSer"]))
                    {
                        unitPrice = decimal.Parse(Request.Query["contentunitPriceSer"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentUnitsInStockSer"]))
                    {
                        unitsInStock = short.Parse(Request.Query["contentUnitsInStockSer"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["contentUnitsOnOrderSer"]))
                    {
                        unitsOnOrder = short.Parse(Request.Query["contentUnitsOnOrderSer"]);
                    }
                    if (!string.IsNullOrEmpty(Request.Query["reorderLevelSer"]))
                    {
                        reorderLevel = short.Parse(Request.Query["reorderLevelSer"]);
                    }

                    // A bool cannot express "not filtered", so isFilterDiscontinued records
                    // whether the box was filled. discontinued holds the parsed value, which must
                    // be "true" or "false" in any letter case.
                    if (!string.IsNullOrEmpty(Request.Query["contentDiscontinued"]))
                    {
                        isFilterDiscontinued = true;
                        discontinued = bool.Parse(Request.Query["contentDiscontinued"]);
                    }
                }
                // Math.Abs keeps the offset non-negative. Page 0 with 10 rows gives (0 - 1) * 10 =
                // -10, which becomes 10.
                var offsetValue = Math.Abs((pageNumber - 1) * pageSize);
                // The property names of the anonymous object become the procedure's parameter
                // names. discontinued is sent as null unless the filter was set.
                var gridData = await _stpProvider.GetGridDataAsync("sp_GetProductsGridWithFilters", pageSize, offsetValue, sortOrder,
                    new { productID, productName, supplierID, categoryID, quantityPerUnit, unitPrice, unitsInStock, unitsOnOrder, reorderLevel, discontinued = isFilterDiscontinued ? discontinued : (bool?)null });
                totalrecords = gridData.TotalRows;
                productList = gridData.Data;
                
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            // Same page count as in GridData: total records divided by the page size, rounded up.
            totalPages = (int)Math.Ceiling((decimal)totalrecords / (decimal)pageSize);
            var result = new
            {
                total = totalPages,
                page = pageNumber,
                records = totalrecords,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                      x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
        }



    public async Task<IActionResult> GridDataWithTotals(string sidx, string sord, int page, int rows)
        {
            var sortOrder = BuildSortOrder(sidx, sord);
            var pageSize = rows;
            var pageNumber = page;
            List<Product> productList = null;
            int totalrecords = 0;
            int totalPages = 0;
            try
            {
                var offsetValue = Math.Abs((pageNumber - 1) * pageSize);
                // Paging and sorting match GridData, but a different procedure is called and no
                // filter object is passed.
                var gridData = await _stpProvider.GetGridDataAsync("sp_GetProductsGridWithTotals", pageSize, offsetValue, sortOrder);
                totalrecords = gridData.TotalRows;
                productList = gridData.Data;

            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            totalPages = (int)Math.Ceiling((decimal)totalrecords / (decimal)pageSize);
            var result = new
            {
                total = totalPages,
                page = pageNumber,
                records = totalrecords,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
            }

        public async Task<IActionResult> GridDataGroupedBySupplierID(string sidx, string sord, int page, int rows)
        {
            var pageNumber = page;
            List<Product> productList = null;

            try
            {
                // The whole grouped result is fetched in one call. sidx, sord and rows are
                // ignored, so no paging or sorting is applied here.
                var gridData = await _stpProvider.GetAllAsync<Product>("sp_GetProductsGroupedBySupplierIdGrid");
                productList = gridData.ToList();

            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            // total is always 0 and records is the number of rows returned, because everything is
            // sent in a single response.
            var result = new
            {
                total = 0,
                page = pageNumber,
                records = productList.Count,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
            }

        public async Task<IActionResult> GridDataGroupedByCategoryID(string sidx, string sord, int page, int rows)
        {
            var pageNumber = page;
            List<Product> productList = null;

            try
            {
                // Same as the supplier grouping, but reads the procedure that groups by category.
                var gridData = await _stpProvider.GetAllAsync<Product>("sp_GetProductsGroupedByCategoryIdGrid");
                productList = gridData.ToList();

            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            var result = new
            {
                total = 0,
                page = pageNumber,
                records = productList.Count,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
        }

        public async Task<IActionResult> GridDataTotalsGroupedBySupplierID(string sidx, string sord, int page, int rows)
        {
            var pageSize = rows;
            var pageNumber = page;
            List<Product> productList = null;
            int totalrecords = 0;
            int totalPages = 0;

            try
            {
                // Only the procedure name is passed, with no page size, offset or sort. The page
                // count below still divides the returned total by the rows argument.
                var gridData = await _stpProvider.GetGridDataAsync("sp_GetProductsSummedBySupplierIdGrid");
                totalrecords = gridData.TotalRows;
                productList = gridData.Data;

            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            totalPages = (int)Math.Ceiling((decimal)totalrecords / (decimal)pageSize);
            var result = new
            {
                total = totalPages,
                page = pageNumber,
                records = totalrecords,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
        }

        public async Task<IActionResult> GridDataTotalsGroupedByCategoryID(string sidx, string sord, int page, int rows)
        {
            var pageSize = rows;
            var pageNumber = page;
            List<Product> productList = null;
            int totalrecords = 0;
            int totalPages = 0;

            try
            {
                // Same as the supplier totals, but reads the procedure that sums by category.
                var gridData = await _stpProvider.GetGridDataAsync("sp_GetProductsSummedByCategoryIdGrid");
                totalrecords = gridData.TotalRows;
                productList = gridData.Data;

            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
                return Json(null);
            }
            totalPages = (int)Math.Ceiling((decimal)totalrecords / (decimal)pageSize);
            var result = new
            {
                total = totalPages,
                page = pageNumber,
                records = totalrecords,
                rows = productList.ConvertAll(x => new
                {
                    cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                })
            };
            return Json(result);
        }

        public async Task<IActionResult> GridDataBySupplierID(string sidx, string sord,
           int page, int rows, int? supplierID)
        {
            // Builds the sort string inline: empty when either part is missing, otherwise sidx
            // followed by asc when sord contains an "a", else desc. For example, "unitprice" and
            // "DESC" give "unitprice desc".
            var sortOrder = string.IsNullOrEmpty(sidx) || string.IsNullOrEmpty(sord) ? "" : sidx + " " + (sord.ToLower().Contains("a") ? "asc" : "desc");
            var pageSize = rows;
            var pageNumber = page;
            try
            {
                
                // The cast needs a supplierID value. A request without one throws here and ends in
                // the catch, which falls through to the null JSON at the end.
                var totalRows = await GetGridTotalRowsBySupplierID((int)supplierID);
                // Reuses the filtered grid procedure with only supplierID set. The row total comes
                // from the separate count call above, not from this result.
                var list = (await _stpProvider.GetGridDataAsync("sp_GetProductsGridWithFilters", pageSize, (pageNumber - 1) * pageSize, sortOrder, new { supplierID })).Data;
                var totalPages = (int)Math.Ceiling((decimal)totalRows / (decimal)pageSize);
                var result = new
                {
                    total = totalPages,
                    page = pageNumber,
                    records = totalRows,
                    rows = list.ConvertAll(x => new
                    {
                        cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                    })
                };
                return Json(result);
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
            }
           // Reached only after a caught error, because the success path returns from inside the
           // try.
           return Json(null);
          }
        public async Task<IActionResult> GridDataByCategoryID(string sidx, string sord,
        int page, int rows, int? categoryID)
        {
            var sortOrder = string.IsNullOrEmpty(sidx) || string.IsNullOrEmpty(sord) ? "" : sidx + " " + (sord.ToLower().Contains("a") ? "asc" : "desc");
            var pageSize = rows;
            var pageNumber = page;
            try
            {
                // As in the supplier version, a missing categoryID throws on the cast and ends in
                // the null JSON response.
                var totalRows = await GetGridTotalRowsByCategoryID((int)categoryID);
                //sidx parameter validation against sql injection
                List<string> item = new List<string> { "productid", "productname", "supplierid", "categoryid",
                     "quantityperunit", "unitprice","unitsinstock","unitsonorder","reorderlevel","discontinued" };
                // sidx is checked, lower-cased, against the known column names only after the
                // total has been counted. A mismatch is logged, stored in TempData under
                // ErrorMessage rather than ErrorMsg, and answered with null JSON.
                if (!string.IsNullOrEmpty(sidx) && !item.Contains(sidx.ToLower()))
                {
                    //possible Sql Injection attack
                    string msg = ("Possible sql injection code attack - invalid sidx: " + sidx);
                    _logger.LogError(msg);
                    TempData["ErrorMessage"] = msg;
                    return Json(null);
                }
                // Reuses the filtered grid procedure with only categoryID set, after the sidx
                // check has passed.
                var list = (await _stpProvider.GetGridDataAsync("sp_GetProductsGridWithFilters", pageSize, (pageNumber - 1) * pageSize, sortOrder, new { categoryID })).Data;
                var totalPages = (int)Math.Ceiling((decimal)totalRows / (decimal)pageSize);
                var result = new
                {
                    total = totalPages,
                    page = pageNumber,
                    records = totalRows,
                    rows = list.ConvertAll(x => new
                    {
                        cell = new[]{
                        x.ProductID.ToString(),
                        x.ProductName.ToString(),
                        x.SupplierID.ToString(),
                        x.CategoryID.ToString(),
                        x.QuantityPerUnit,
                        x.UnitPrice.ToString(),
                        x.UnitsInStock.ToString(),
                        x.UnitsOnOrder.ToString(),
                        x.ReorderLevel.ToString(),
                        x.Discontinued.ToString(),

                }
                    })
                };
                return Json(result);
            }
            catch (Exception ex)
            {
                TempData["ErrorMsg"] = "Error occured: could not connect to database.";
            }
            return Json(null);
        }




        #endregion

        #endregion


        #region Methods

        /// <summary>
        /// Returns an empty string unless sidx, lower-cased, is one of the product columns and both
        /// values are present. The returned sidx keeps its original case. For example, "UnitPrice"
        /// and "asc" give "UnitPrice asc", "x" gives "", and any sord without an "a", such as
        /// "desc", gives desc.
        /// </summary>
        private static string BuildSortOrder(string sidx, string sord)
        {
            var columns = new[] { "productid", "productname", "supplierid", "categoryid",
                "quantityperunit", "unitprice", "unitsinstock", "unitsonorder", "reorderlevel", "discontinued" };
            if (string.IsNullOrEmpty(sidx) || string.IsNullOrEmpty(sord) || !columns.Contains(sidx.ToLower()))
            {
                return "";
            }
            return sidx + " " + (sord.ToLower().Contains("a") ? "asc" : "desc");
        }

        private async Task<IActionResult> AddEditInline(string modelString, CrudOperation operation)
        {
            try
            {
                // The body arrives as a JSON string that is deserialized into a Product here.
                // Malformed JSON throws and ends in the catch below.
                var product = JsonSerializer.Deserialize<Product>(modelString);

                //Check if input is valid
                if (!TryValidateModel(product))
                {
                    // Validation runs on the deserialized entity. On failure nothing is saved, and
                    // the errors collected in ModelState go to CrudOperationStatusInfo with
                    // success false.
                    return Json(CrudOperationStatusInfo(false, operation, ModelState.GetAllErrors()));
                }
                var success = await AddEditListDeleteCall(product, operation);
                // The same status helper reports the outcome for both add and edit, chosen by the
                // operation passed in.
                return Json(CrudOperationStatusInfo(success, operation));
            }
            catch (Exception ex)
            {
                // Every exception, including bad JSON, gets the same database message and a null
                // JSON body.
                TempData["ErrorMsg"] = "Error occured: Could not connect to database.";
                return Json(null);
            }
        }

        #endregion

    }
}
