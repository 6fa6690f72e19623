using Data.Mapping;

namespace Data.VO.Store;

/// <summary>A bank note or coin an invoice property's cash screen offers, with its picture.</summary>
public class CurrencyNoteVO : AppBaseEntity
{
    public virtual decimal Amount { get; set; }
    public virtual byte[] Photo { get; set; }
    public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
}

public class CurrencyNoteMap : EntityWithNameMapping<CurrencyNoteVO>
{
    public CurrencyNoteMap()
    {
        Map(e => e.Amount);
        Map(e => e.Photo).Length(int.MaxValue);
        References(e => e.InvoiceProperty, "InvoiceProperty").Not.Nullable();
    }
}
