/*
 * Maps a CrudOperation onto one supplier procedure through the shared StoredProcedures and reports
 * the outcome as a tuple instead of throwing. Callers get success, the entity to send back (the
 * supplier that was read, or the posted model) and an error text that is null on success.
 */
using Microsoft.AspNetCore.Mvc;
using StoredProcApi.Data;
using StoredProcApi.Domain;
using StoredProcApi.ViewModels;

namespace StoredProc.Controllers;

public partial class SupplierController
{
    private readonly StoredProcedures _procedures;

    public SupplierController(StoredProcedures procedures) => _procedures = procedures;

    // Runs the operation on the supplier. A model from the grids comes as JSON, unchecked by
    // model binding, so it is validated here before it is saved.
    private async Task<(bool success, object entity, string errorMessage)> ExecStoredProc(
        SupplierViewModel viewModel, CrudOperation operation, bool isForListInlineOrListCrud = false)
    {
        // Delete skips validation; failed validation returns the joined messages before any
        // procedure runs.
        if (isForListInlineOrListCrud && operation != CrudOperation.Delete && !TryValidateModel(viewModel))
            return (false, null, string.Join(" ", ModelState.GetAllErrors()));
        try
        {
            switch (operation)
            {
                case CrudOperation.ReadSingle:
                    var supplier = (await _procedures.GetAllAsync<SupplierViewModel>("sp_GetSupplier", new { viewModel.SupplierID })).FirstOrDefault();
                    return (supplier != null, supplier, supplier == null ? $"Supplier {viewModel.SupplierID} was not found." : null);
                case CrudOperation.Create:
                    // The insert procedure's scalar is the new id, which is written back into the
                    // model that is returned.
                    viewModel.SupplierID = await _procedures.ExecuteScalarAsync<int>("sp_InsertSupplier", viewModel);
                    return (true, viewModel, null);
                default:
                    // Update runs the update procedure and each remaining operation runs the
                    // delete one; a scalar above zero is taken as the row having been found.
                    var name = operation == CrudOperation.Update ? "sp_UpdateSupplier" : "sp_DeleteSupplier";
                    var found = await _procedures.ExecuteScalarAsync<int>(name, viewModel) > 0;
                    return (found, viewModel, found ? null : $"Supplier {viewModel.SupplierID} was not found.");
            }
        }
        catch (Exception ex)
        {
            // Any failure of a procedure call becomes a false result with the exception's message
            // and no entity.
            return (false, null, ex.Message);
        }
    }
}
