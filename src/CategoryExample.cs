/*
 * Declares a sealed class of private async methods whose names and parameter lists match the
 * supplier controller's inline add, update and delete, list CRUD and grid data actions, while
 * their bodies do nothing.
 */
using System;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq.Expressions;

using StoredProcApi.Models;
using StoredProcApi.Domain;
using StoredProcApi.ViewModels;
using StoredProcApi.Data;
using static StoredProcApi.Domain.CategoryDomain;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using ValidationMessage = System.String;
public sealed class CategoryExample
{
    private async void AddInline() {}
	private async void UpdateInline() {}
	private async void ListInlineAdd() {}
	private async void ListInlineUpdate() {}
	private async void ListInlineDel() {}
    /// <summary>
    /// Takes the same inputSubmit and serializedData pair that the supplier controller's list CRUD
    /// post maps to a create, update or delete.
    /// </summary>
    private async void ListCrud(
        string inputSubmit, string serializedData
    ) {}
            
	[HttpPost()]
	private async void GridForeach(string sidx, string sord, int? page) {}
    private async void GridData(string sidx, string sord, int page, int rows) {}
	private async void GridDataWithFilters(
        string _search, string nd, int rows, int page, string sidx, string sord, string filters = ""
    ) {}
}
