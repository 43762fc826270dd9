/*
 * Supplier model for forms, grids and procedures. ExecStoredProc reads it from sp_GetSupplier and
 * passes it whole to the insert, update and delete procedures. The [Required] CompanyName is what
 * TryValidateModel checks for grid posts.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;

namespace StoredProcApi.ViewModels;

public class SupplierViewModel
{
    [Key, HiddenInput]
    public int SupplierID { get; set; }
    [Required]
    public string CompanyName { get; set; }
    public string ContactName { get; set; }
    public string ContactTitle { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string Region { get; set; }
    public string PostalCode { get; set; }
    public string Country { get; set; }
    public string Phone { get; set; }
}
