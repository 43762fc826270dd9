using StoredProcApi.Data;
using StoredProcApi.ViewModels;

namespace StoredProcApi.Domain;

public static class SupplierDomain
{
    // Set by Program at start.
    public static StoredProcedures Procedures { get; set; }

    // One page of the suppliers that match every filter given, sorted by sidx and sord.
    public static List<SupplierViewModel> SuppliersPull(int? supplierID, string companyName, string contactName,
        string contactTitle, string address, string city, string region, string postalCode, string country,
        string phone, int rows, int page, string sidx, string sord)
        => Procedures.GetAll<SupplierViewModel>("sp_GetSuppliersGrid", new
        {
            supplierID, companyName, contactName, contactTitle, address, city, region, postalCode, country, phone,
            pageSize = rows, rowOffset = (page - 1) * rows, sortOrder = sidx + " " + sord
        }).ToList();
}
