using Data.VO.Store;

namespace Data.Search.Store;

/// <summary>The invoices a preparation screen shows: of the period, in the given statuses (all when none).</summary>
public class InvoiceDisplaySH
{
    public DateTime From { get; set; } = DateTime.Today;
    public DateTime To { get; set; } = DateTime.Today.AddDays(1);
    public IList<InvoiceVO.Statuses> StatusList { get; set; } = new List<InvoiceVO.Statuses>();
}

/// <summary>The costing-sheet links of the period, for the items given (all when none), of the branch given (all when none).</summary>
public class InvoiceItemCostingSheetSH
{
    public DateTime From { get; set; } = DateTime.Today;
    public DateTime To { get; set; } = DateTime.Today.AddDays(1);
    public IList<Guid> ItemIds { get; set; } = new List<Guid>();
    public VO.Commons.BranchVO Branch { get; set; }
}
