/*
 * Handles supplier create, read, update and delete requests for form pages, list pages and grid
 * data endpoints. Single-row reads and writes go through ExecStoredProc, which returns a success
 * flag, the resulting entity and an error message. Form posts redisplay the view with that
 * message, while actions that end in a redirect carry messages across it in TempData. Grid and
 * list endpoints call SuppliersPull with one filter argument per supplier column, followed by
 * rows, page, sort column and sort direction.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using StoredProcApi.Models;
using StoredProcApi.Domain;
using StoredProcApi.ViewModels;
using StoredProcApi.Data;
using static StoredProcApi.Domain.SupplierDomain;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using ValidationMessage = System.String;

namespace StoredProc.Controllers;
public partial class SupplierController : Controller
{
	public IActionResult Index()
	{
		return View();
	}
	
	public IActionResult Add(
		string urlReferrer = null
	)
	{
		// Model-state metadata held in ViewData is cleared before the empty form is shown.
		Reflection.ClearModelStateMetaData(ViewData);
		return View(new SupplierViewModel());
	}
	
	[HttpPost, ValidateAntiForgeryToken()]
	public async Task<IActionResult> Add(
		SupplierViewModel viewModel,
		string returnUrl
	)
	{
		if (!ModelState.IsValid) 
			return View(viewModel);
		
		// Validation runs first, so the stored procedure is only called with a model that passed
		// binding checks.
		var (success, entity, errorMessage) = await ExecStoredProc(viewModel, CrudOperation.Create);
		
		if (!success)
		{
			// The empty key attaches the error to the model as a whole rather than to any single
			// field.
			ModelState.AddModelError("", errorMessage);
			return View(viewModel);	
		}
		
		// Url.IsLocalUrl limits this redirect to paths on this site; any other returnUrl falls
		// through to the Update page.
		if (!string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl))
			return Redirect(returnUrl);
		
		// The route values are built from the entity returned by the create, not from the posted
		// form.
		return RedirectToAction(
			nameof(SupplierController.Update),
			CategoryDomain.SetPropsToRouteParams(entity)
		);
	}
	
	public async Task<IActionResult> Update(int id, string urlReferrer = null)
	{
		// The row is looked up by SupplierID alone; a failed read stores its message in TempData
		// and sends the browser to the shared error page.
		var (success, entity, errorMessage) = await ExecStoredProc(
			new SupplierViewModel { SupplierID = id },
			CrudOperation.ReadSingle
		);

		if (!success)
		{
			Reflection.TempDataErrorMessageForRedirect(TempData, errorMessage);
			return Redirect("/Error");
		}
		
		Reflection.ClearModelStateMetaData(ViewData);
		Reflection.ModelStateReuseTempData(ViewData, TempData);

		var model = (SupplierViewModel) entity;
		
		// UrlReferrer is only placed in ViewData when a value was passed, so the view sees no
		// entry otherwise.
		if (!string.IsNullOrEmpty(urlReferrer))
			ViewData["UrlReferrer"] = urlReferrer;

		return View(model);
	}
	
	[HttpPost, ValidateAntiForgeryToken()]
	public async Task<IActionResult> Update(
		int id,
		SupplierViewModel viewModel,
		string returnUrl
	)
	{
		if (!ModelState.IsValid) 
			return View(viewModel);

		var (success, entity, errorMessage) = await ExecStoredProc(viewModel, CrudOperation.Update);
		
		if (!success)
		{
			ModelState.AddModelError("", errorMessage);
			return View(viewModel);	
		}
		
		// Keys are taken from the posted model so the redirect below can reopen the same record.
		Dictionary<string, string> keys = Reflection.GetKeysFromModel(viewModel);
		if (!string.IsNullOrEmpty(returnUrl) && Url.IsLocalUrl(returnUrl))
			return Redirect(returnUrl);
		
		TempData["SuccessMessage"] = "The record has been saved.";
		// Redirecting back to the current path plus the serialized keys makes the GET Update
		// reload the saved row and show the success message from TempData.
		return Redirect(Request.Path + CategoryDomain.GetSerializedKeys(keys));
	}
	
	public async Task<IActionResult> Details(int id, string urlReferrer)
	{
		var (success, entity, errorMessage) = await ExecStoredProc(
			new SupplierViewModel { SupplierID = id },
			CrudOperation.ReadSingle
		);
		
		if (!success)
		{
			Reflection.TempDataErrorMessageForRedirect(TempData, errorMessage);
			return Redirect("/Error");
		}

		var model = (SupplierViewModel) entity;
		// Unlike Update, Details passes the model through Reflection.FormatDataForDisplay and
		// leaves model-state data alone.
		Reflection.FormatDataForDisplay(model);
		
		if (!string.IsNullOrEmpty(urlReferrer))
			ViewData["UrlReferrer"] = urlReferrer;

		return View(model);
	}

	public IActionResult ListCrudRedirect()
	{
		return Redirect(Url.Action(nameof(ListCrud)));
	}
	
	public IActionResult ListReadOnly()
	{
		return View();
	}
	
	public IActionResult ListCrud()
	{
		return View();
	}
	
	[HttpPost()]
	public async Task<IActionResult> ListCrud(
		string inputSubmit, string serializedData
	)
	{
		CrudOperation operation;
		// Both "force" and "update" map to Update; any other value, including null, redirects back
		// before the data is deserialized.
		switch (inputSubmit)
		{
			case "create":
				operation = CrudOperation.Create;
				break;
			case "force":
				operation = CrudOperation.Update;
				break;
			case "update":
				operation = CrudOperation.Update;
				break;
			case "delete":
				operation = CrudOperation.Delete;
				break;
			default:
				return Redirect(Url.Action(nameof(ListCrud)));
		}
		
		// On this path the posted JSON is deserialized directly, so no ModelState validation is
		// applied.
		SupplierViewModel viewModel = (
			JsonConvert.DeserializeObject<SupplierViewModel>(serializedData)
		);

		var (success, entity, errorMessage) = await ExecStoredProc(
			viewModel,
			operation,
			isForListInlineOrListCrud: true
		);
		
		// The outcome is carried in TempData because the response is always a redirect back to the
		// list page.
		if (success)
			TempData["SuccessMessage"] = "The record has been saved.";
		else
			Reflection.TempDataErrorMessageForRedirect(TempData, errorMessage);
		return Redirect(Url.Action(nameof(ListCrud)));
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
	
	[HttpPost()]
	public async Task<IActionResult> ListInlineAdd([FromBody]string modelString)
	{
		// The body arrives as a JSON string that is deserialized a second time into the view
		// model.
		var (success, entity, errorMessage) = await ExecStoredProc(
			JsonConvert.DeserializeObject<SupplierViewModel>(modelString),
			CrudOperation.Create,
			isForListInlineOrListCrud: true
		);		
		
		// The message field carries only the success flag; the error text is not returned.
		return Json(new { message = success, path = "asd" });
	}
	
	[HttpPost]
	public async Task<IActionResult> ListInlineUpdate([FromBody]string modelString)
	{
		var (success, entity, errorMessage) = await ExecStoredProc(
			JsonConvert.DeserializeObject<SupplierViewModel>(modelString),
			CrudOperation.Update,
			isForListInlineOrListCrud: true
		);		
		
		return Json(new { message = success, path = "asd" });
	}
	
	public async Task<IActionResult> ListForeach(string sidx, string sord, int? page) 
	{
		// Reads page 1 with 25 rows sorted by SupplierID ascending, passes null for every column
		// filter, and projects each row to its ten columns.
		return Json(new
		{
			page = new { name = "welvirex"},
			rows = SuppliersPull(null, null, null, null, null, null, null, null, null, null, 25, 1, "SupplierID", "asc").Select(vm => new
			{
				vm.SupplierID, vm.CompanyName, vm.ContactName, vm.ContactTitle, vm.Address, vm.City, vm.Region, vm.PostalCode, vm.Country, vm.Phone
			})
		});
	}


	public IActionResult ListMultipleDelete() 
		=> Redirect("Index");
	
	public IActionResult Unbound()
	{
		return View();
	}
	
	[HttpPost, ValidateAntiForgeryToken()]
	public IActionResult Unbound(
		SupplierViewModel viewModel,
		string returnUrl
	)
	{
		if (!ModelState.IsValid) 
			return View(viewModel);
		
		return View(viewModel);
	}
	
	[HttpPost()]
	public async Task<IActionResult> Delete(int id) 
	{
		// Only SupplierID is set, since the delete needs nothing but the key.
		var rowBasedOnId = new SupplierViewModel { SupplierID = id };

		var (success, entity, errorMessage) = await ExecStoredProc(
			rowBasedOnId,
			CrudOperation.Delete,
			isForListInlineOrListCrud: true
		);
		
		return Json(new { message = success, path = "asd" });
	}
	
	[HttpPost()]
	public async Task<IActionResult> DeleteMultiple(string ids) 
	{
		Console.WriteLine(ids);
		// Ids are expected as ", "-separated text, for example "3, 7, 9". Each one is deleted
		// separately, and only the successes are returned, so "3, 9" comes back if 7 fails. A
		// non-numeric piece makes int.Parse throw, after earlier deletions have already run.
		string[] arr = ids.Split(", ");
		var deletedIds = new List<string>();
		for (int i = 0; i < arr.Count(); i++)
		{
			var rowBasedOnId = new SupplierViewModel { SupplierID = int.Parse(arr[i]) };
			var (success, entity, errorMessage) = await ExecStoredProc(
				rowBasedOnId,
				CrudOperation.Delete
			); 
			if (success)
				deletedIds.Add(arr[i]);
		}
		
        return Json(string.Join(", ", deletedIds));
	}
	
	
	public async Task<IActionResult> GridData(string sidx, string sord, int page, int rows)
	{
		// The client's paging and sort values pass straight through with every column filter null.
		var suppliers = SuppliersPull(null, null, null, null, null, null, null, null, null, null, rows, page, sidx, sord);
		return Ok(suppliers);
	}
	
	
	public async Task<IActionResult> GridDataWithFilters(
		string _search, string nd, int rows, int page, string sidx, string sord, string filters = ""
	) {
		// TempData is cleared, so any pending success or error message is dropped rather than
		// shown on a later page.
		TempData.Clear();
		
		var json = JsonConvert.DeserializeObject<Filter>(filters);
		
		// Reflection.GetFilterValue reads each column's filter by name from the deserialized
		// Filter, typed int? for SupplierID and string for the other columns.
		var suppliers = SuppliersPull(
			Reflection.GetFilterValue<int?>(json, "SupplierID"),
			Reflection.GetFilterValue<string>(json, "CompanyName"),
			Reflection.GetFilterValue<string>(json, "ContactName"),
			Reflection.GetFilterValue<string>(json, "ContactTitle"),
			Reflection.GetFilterValue<string>(json, "Address"),
			Reflection.GetFilterValue<string>(json, "City"),
			Reflection.GetFilterValue<string>(json, "Region"),
			Reflection.GetFilterValue<string>(json, "PostalCode"),
			Reflection.GetFilterValue<string>(json, "Country"),
			Reflection.GetFilterValue<string>(json, "Phone"),
			rows, page, sidx, sord
		);
	
		return Ok(suppliers);
	}
}
