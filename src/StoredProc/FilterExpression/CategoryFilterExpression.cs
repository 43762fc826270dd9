using StoredProcApi.Models;

namespace StoredProc.FilterExpression;

public static class CategoryFilterExpression
{
    // The categories with that id and whose name contains categoryName; a null filter keeps all.
    public static IEnumerable<Category> Filter(this IEnumerable<Category> categories, int? categoryID, string categoryName)
        => categories.Where(category => (categoryID == null || category.CategoryID == categoryID)
            && (string.IsNullOrEmpty(categoryName) || category.CategoryName.Contains(categoryName, StringComparison.OrdinalIgnoreCase)));

    // The rows from startRowIndex on, sorted by the column sidx in the order sord.
    public static IEnumerable<T> Page<T>(this IEnumerable<T> list, string sidx, string sord, int rows, int startRowIndex)
        => list.OrderByColumn(sidx + " " + sord).Skip(startRowIndex).Take(rows);

    // Sorts by a sortExpression such as "CategoryName desc"; an unknown column keeps the order.
    public static IEnumerable<T> OrderByColumn<T>(this IEnumerable<T> list, string sortExpression)
    {
        var parts = (sortExpression ?? "").Split(' ');
        var property = typeof(T).GetProperty(parts[0], System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
        if (property == null)
            return list;
        return parts.Length > 1 && parts[1] == "desc" ? list.OrderByDescending(row => property.GetValue(row)) : list.OrderBy(row => property.GetValue(row));
    }
}
