namespace Data.VO.Store;

/// <summary>Not stored: an invoice as a preparation screen shows it, with its rows.</summary>
public class InvoiceDisplayVO
{
    public Guid Id { get; set; }
    public string Code { get; set; }
    public DateTime InvoiceTime { get; set; }
    public InvoiceVO.Statuses Status { get; set; }
    public IList<InvoiceItemDisplayVO> InvoiceItemDisplayList { get; set; } = new List<InvoiceItemDisplayVO>();
}

/// <summary>Not stored: one row of a displayed invoice.</summary>
public class InvoiceItemDisplayVO
{
    public Guid Id { get; set; }
    public ItemVO Item { get; set; }
    public StoreVO.ServiceOptions ServiceOption { get; set; }
    public decimal Quantity { get; set; }
    public string Note { get; set; }
    public InvoiceDisplayVO InvoiceDisplay { get; set; }
}

/// <summary>Not stored: a table's status as last changed, with its open order when occupied.</summary>
public class FloorPlanStatusSnapshot
{
    public Guid FloorPlanId { get; set; }
    public FloorPlanVO.Statuses Status { get; set; }
    public DateTime? LastUpdated { get; set; }
    public string RepresentativeName { get; set; }
    public DateTime? OrderDate { get; set; }
    public int NumberOfPeople { get; set; }
}
