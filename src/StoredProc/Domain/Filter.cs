namespace StoredProcApi.Domain;

// jqGrid's search filter: {"groupOp": "AND", "rules": [{"field": "...", "op": "...", "data": "..."}]}
public class Filter
{
    public string GroupOp { get; set; }
    public List<Rule> Rules { get; set; }

    public class Rule
    {
        public string Field { get; set; }
        public string Op { get; set; }
        public string Data { get; set; }
    }
}
