namespace StoredProcApi.Models;

// One page of a jqGrid (Trirand's grid) and the number of rows of all its pages.
public class TrirandGridData
{
    public int TotalRows { get; set; }
    public List<Product> Data { get; set; }
}
