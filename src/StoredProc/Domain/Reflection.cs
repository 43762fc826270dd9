using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace StoredProcApi.Domain;

public static class Reflection
{
    public static void ClearModelStateMetaData(ViewDataDictionary viewData)
        => viewData.ModelState.Clear();

    // The layout shows TempData["ErrorMessage"] on the page that the redirect leads to.
    public static void TempDataErrorMessageForRedirect(ITempDataDictionary tempData, string message)
        => tempData["ErrorMessage"] = message;

    // An error left in TempData before a redirect becomes an error of the form on the page it leads to.
    public static void ModelStateReuseTempData(ViewDataDictionary viewData, ITempDataDictionary tempData)
    {
        if (tempData["ErrorMessage"] is string message)
            viewData.ModelState.AddModelError("", message);
    }

    // Trims the model's texts and shows a dash for those that are empty.
    public static void FormatDataForDisplay(object model)
    {
        foreach (var property in model.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite))
        {
            var value = (string)property.GetValue(model);
            property.SetValue(model, string.IsNullOrWhiteSpace(value) ? "-" : value.Trim());
        }
    }

    // The value that the filter's rule for field searches for, or default when there is none.
    public static T GetFilterValue<T>(Filter filter, string field)
    {
        var data = filter?.Rules?.FirstOrDefault(rule => rule.Field == field)?.Data;
        if (string.IsNullOrEmpty(data))
            return default;
        return (T)Convert.ChangeType(data, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
    }

    // The names and values of the model's [Key] properties.
    public static Dictionary<string, string> GetKeysFromModel(object viewModel)
        => viewModel.GetType().GetProperties()
            .Where(property => Attribute.IsDefined(property, typeof(KeyAttribute)))
            .ToDictionary(property => property.Name, property => property.GetValue(viewModel)?.ToString());
}

public static class ModelStateExtensions
{
    public static List<string> GetAllErrors(this ModelStateDictionary modelState)
        => modelState.Values.SelectMany(entry => entry.Errors).Select(error => error.ErrorMessage).ToList();
}
