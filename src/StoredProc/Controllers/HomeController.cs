/*
 * Serves the home page and the shared error page that other controllers send the browser to after
 * a failed read.
 */
using System;
using System.Threading.Tasks;
using System.Data.SqlClient;

using StoredProcApi.Models;
using StoredProcApi.Domain;
using StoredProcApi.ViewModels;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using X.PagedList;
using X.PagedList.Mvc;
using X.PagedList.Mvc.Core;

using ValidationMessage = System.String;

namespace StoredProc.Controllers;
public class HomeController : Controller
{
    // Homepage
	public async Task<IActionResult> Index() 
		=> View();

	// Shows the message that a controller left in TempData["ErrorMessage"] before redirecting here.
	[Route("Error")]
	public IActionResult Error()
		=> View();
}
