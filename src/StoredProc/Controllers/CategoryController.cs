using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using StoredProc.FilterExpression;
using StoredProcApi.Domain;
using StoredProcApi.Models;
using StoredProcApi.ViewModels;

namespace StoredProc.Controllers
{
    public partial class CategoryController : Controller
    {
        public IActionResult Index()
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        public IActionResult Add(string urlReferrer = null)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Add(CategoryViewModel viewModel, string returnUrl)
        {
            return await Update(CrudOperation.Create, viewModel, returnUrl, null);
        }

        public async Task<IActionResult> Update(int id, string urlReferrer = null)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Update(int id, CategoryViewModel viewModel, string returnUrl)
        {
            return await Update(CrudOperation.Update, viewModel, returnUrl, id);
        }

        public async Task<IActionResult> Details(int id, string urlReferrer)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        public IActionResult ListCrudRedirect()
        {
            return RedirectToAction(nameof(ListCrud));
        }

        public IActionResult ListReadOnly()
        {
            return View();
        }

        public IActionResult ListCrud()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> ListCrud(string inputSubmit, string serializedData)
        {
            var viewModel = JsonConvert.DeserializeObject<CategoryViewModel>(serializedData);
            switch (inputSubmit)
            {
                case "create":
                    return await Update(CrudOperation.Create, viewModel, null, null);
                case "update":
                    return await Update(CrudOperation.Update, viewModel, null, null);
                case "delete":
                    return await BulkCrudOperation(viewModel, CrudOperation.Delete);
            }
            return RedirectToAction(nameof(ListCrud));
        }

        public IActionResult ListSearch()
        {
            return View();
        }

        public IActionResult ListScrollLoad()
        {
            return View();
        }

        public IActionResult ListInline()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> ListInlineAdd([FromBody] string modelString)
        {
            return await BulkCrudOperation(JsonConvert.DeserializeObject<CategoryViewModel>(modelString), CrudOperation.Create, true);
        }

        [HttpPost]
        public async Task<IActionResult> ListInlineUpdate([FromBody] string modelString)
        {
            return await BulkCrudOperation(JsonConvert.DeserializeObject<CategoryViewModel>(modelString), CrudOperation.Update, true);
        }

        public async Task<IActionResult> ListForeach(string sidx, string sord, int? page)
        {
            const int pageSize = 5;
            var categories = await GetListOfCategories(null, null, sidx, sord, pageSize, ((page ?? 1) - 1) * pageSize, null);
            return PartialView("~/Views/Category/_DisplayCategoriesForEach.cshtml", categories);
        }

        public IActionResult ListMultipleDelete()
        {
            return View();
        }

        public IActionResult Unbound()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Unbound(CategoryViewModel viewModel, string returnUrl)
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Delete(int id)
        {
            await DeleteRow(id);
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        [HttpPost]
        public async Task<IActionResult> DeleteMultiple(string ids)
        {
            foreach (var id in ids.Split(','))
                await DeleteRow(int.Parse(id));
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        public async Task<IActionResult> GridData(string sidx, string sord, int page, int rows)
        {
            String jsonData = await GridJson(null, null, sidx, sord, page, rows);
            return StringResult(jsonData);
        }

        public async Task<IActionResult> GridDataWithFilters(string _search, string nd, int rows, int page, string sidx, string sord, string filters = "")
        {
            var filter = JsonConvert.DeserializeObject<Filter>(filters);
            String jsonData = await GridJson(Reflection.GetFilterValue<int?>(filter, "CategoryID"), Reflection.GetFilterValue<string>(filter, "CategoryName"), sidx, sord, page, rows);
            return StringResult(jsonData);
        }

        private async Task<IActionResult> BulkCrudOperation(CategoryViewModel viewModel, CrudOperation operation, bool isForListInlineOrListCrud = false)
        {
            string errorMessage = null;
            // A model from the grids comes as JSON, unchecked by model binding.
            var hasLogicalErrors = isForListInlineOrListCrud && !TryValidateModel(viewModel);
            if (hasLogicalErrors)
                errorMessage = String.Join(" ", ModelState.GetAllErrors());
            else
                try
                {
                    switch (operation)
                    {
                        case CrudOperation.Create:
                            viewModel.CategoryID = await _procedures.ExecuteScalarAsync<int>("sp_InsertCategory", viewModel);
                            break;
                        case CrudOperation.Update:
                            if (await _procedures.ExecuteScalarAsync<int>("sp_UpdateCategory", viewModel) == 0)
                                errorMessage = $"Category {viewModel.CategoryID} was not found.";
                            break;
                        case CrudOperation.Delete:
                            await DeleteRow(viewModel.CategoryID);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            if (isForListInlineOrListCrud)
                return Json(new { Success = errorMessage == null, Data = new[] { viewModel }, ErrorMessage = errorMessage ?? String.Empty, HasLogicalErrors = hasLogicalErrors });
            TempData[errorMessage == null ? "SuccessMessage" : "ErrorMessage"] = errorMessage ?? "The record has been saved.";
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        private async Task<IActionResult> Update(CrudOperation operation, CategoryViewModel categoryViewModel, string returnUrl, int? id)
        {
            if (!ModelState.IsValid || !TryValidateModel(categoryViewModel))
            {
                TempData["ErrorMessage"] = String.Join(" ", ModelState.GetAllErrors());
                return RedirectToAction(nameof(ListCrudRedirect));
            }
            categoryViewModel.CategoryID = id ?? categoryViewModel.CategoryID;
            var result = await BulkCrudOperation(categoryViewModel, operation);
            return !string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl) ? Redirect(returnUrl) : result;
        }

        private async Task DeleteRow(int categoryID)
        {
            await _procedures.ExecuteScalarAsync<int>("sp_DeleteCategory", new { categoryID });
        }

        private async Task<List<Category>> GetListOfCategories(int? categoryID, string categoryName, string sidx, string sord, int rows, int startRowIndex, string sortExpression)
        {
            return (await _procedures.GetAllAsync<Category>("sp_GetCategories")).Filter(categoryID, categoryName).Page(sidx, sord, rows, startRowIndex).OrderByColumn(sortExpression).ToList();
        }
    }
}
