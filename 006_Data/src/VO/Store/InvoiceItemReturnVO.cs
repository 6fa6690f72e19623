using Data.Mapping;

namespace Data.VO.Store;

/// <summary>Links a return row to the invoice row it returns, with the quantity returned.</summary>
public class InvoiceItemReturnVO : AppBaseEntity
{
    public virtual decimal QuantityReturned { get; set; }
    public virtual InvoiceItemVO InvoiceItem { get; set; }
    public virtual InvoiceItemVO InvoiceItemSource { get; set; }
}

public class InvoiceItemReturnMap : EntityWithIdMapping<InvoiceItemReturnVO>
{
    public InvoiceItemReturnMap()
    {
        Map(e => e.QuantityReturned);
        References(e => e.InvoiceItem, "InvoiceItem").Cascade.None();
        References(e => e.InvoiceItemSource, "InvoiceItemSource").Not.Nullable().Cascade.None();
    }
}
