/*
 * Operations the helpers branch on; the shown code tests Add, Create, Update, Delete and
 * ReadSingle and sends any other value to a default branch.
 */
namespace StoredProcApi.Domain;

public enum CrudOperation
{
    Add,
    Edit,
    Create,
    Update,
    Delete,
    ReadSingle
}
