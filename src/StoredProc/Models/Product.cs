/*
 * A product row that the grid and product procedures return, and that the insert and update
 * procedures take whole as parameters; the nullable members stand for columns that may be NULL.
 */
using System.ComponentModel.DataAnnotations;

namespace StoredProcApi.Models;

public class Product
{
    public int ProductID { get; set; }
    /// <summary>
    /// Model validation refuses a null or empty ProductName.
    /// </summary>
    [Required]
    public string ProductName { get; set; }
    public int? SupplierID { get; set; }
    public int? CategoryID { get; set; }
    public string QuantityPerUnit { get; set; }
    public decimal? UnitPrice { get; set; }
    public short? UnitsInStock { get; set; }
    public short? UnitsOnOrder { get; set; }
    public short? ReorderLevel { get; set; }
    public bool Discontinued { get; set; }
}
