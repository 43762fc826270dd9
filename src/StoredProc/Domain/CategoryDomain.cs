using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace StoredProcApi.Domain;

public static class CategoryDomain
{
    // The route values of the record's Update page: its key as id.
    public static RouteValueDictionary SetPropsToRouteParams(object entity)
        => new() { ["id"] = Reflection.GetKeysFromModel(entity).Values.Single() };

    // The keys as a query string, such as "?SupplierID=5".
    public static string GetSerializedKeys(Dictionary<string, string> keys)
        => QueryString.Create(keys).ToString();
}
