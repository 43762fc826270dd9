using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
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
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        public async Task<IActionResult> Update(int id, string urlReferrer = null)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Update(int id, CategoryViewModel viewModel, string returnUrl)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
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
            return Json(new { Success = true, Data = Array.Empty<CategoryViewModel>(), ErrorMessage = String.Empty, HasLogicalErrors = false });
        }

        [HttpPost]
        public async Task<IActionResult> ListInlineUpdate([FromBody] string modelString)
        {
            return Json(new { Success = true, Data = Array.Empty<CategoryViewModel>(), ErrorMessage = String.Empty, HasLogicalErrors = false });
        }

        public async Task<IActionResult> ListForeach(string sidx, string sord, int? page)
        {
            return PartialView("~/Views/Category/_DisplayCategoriesForEach.cshtml");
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
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        [HttpPost]
        public async Task<IActionResult> DeleteMultiple(string ids)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        public async Task<IActionResult> GridData(string sidx, string sord, int page, int rows)
        {
            String jsonData = "{}";
            return StringResult(jsonData);
        }

        public async Task<IActionResult> GridDataWithFilters(string _search, string nd, int rows, int page, string sidx, string sord, string filters = "")
        {
            String jsonData = "{}";
            return StringResult(jsonData);
        }

        private async Task<IActionResult> BulkCrudOperation(CategoryViewModel viewModel, CrudOperation operation, bool isForListInlineOrListCrud = false)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        private async Task<IActionResult> Update(CrudOperation operation, CategoryViewModel categoryViewModel, string returnUrl, int? id)
        {
            return RedirectToAction(nameof(ListCrudRedirect));
        }

        private async Task DeleteRow(int categoryID)
        {

        }

        private async Task<List<Category>> GetListOfCategories(int? categoryID, string categoryName, string sidx, string sord, int rows, int startRowIndex, string sortExpression)
        {
            List<Category> viewModelList = new List<Category>().Favor(categoryID, categoryName).Page(sidx, sord, rows, startRowIndex).OrderByColumn(sortExpression).ToList();

            return viewModelList;
        }
    }
}
