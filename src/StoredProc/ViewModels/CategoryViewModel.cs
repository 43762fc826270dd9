/*
 * Category form model: [Key, HiddenInput] keeps CategoryID as a hidden field, and [Required] gives
 * the empty-name message that the tests look for.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;

namespace StoredProcApi.ViewModels;

public class CategoryViewModel
{
    [Key, HiddenInput]
    public int CategoryID { get; set; }
    [Required]
    public string CategoryName { get; set; }
    public string Description { get; set; }
}
