using Data.Mapping;

namespace Data.VO.Store;

/// <summary>The purchase row (source) a sale row's quantity was taken from, first in first out.</summary>
public class InvoiceItemSourceVO : AppBaseEntity
{
    public virtual decimal QuantitySold { get; set; }
    public virtual InvoiceItemVO InvoiceItem { get; set; }
    public virtual InvoiceItemVO InvoiceItemSource { get; set; }
}

public class InvoiceItemSourceMap : EntityWithIdMapping<InvoiceItemSourceVO>
{
    public InvoiceItemSourceMap()
    {
        Map(e => e.QuantitySold);
        References(e => e.InvoiceItem, "InvoiceItem").Not.Nullable().Cascade.None();
        References(e => e.InvoiceItemSource, "InvoiceItemSource").Not.Nullable().Cascade.None();
    }
}
