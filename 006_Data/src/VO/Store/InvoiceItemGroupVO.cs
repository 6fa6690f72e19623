using Data.Mapping;

namespace Data.VO.Store;

/// <summary>An item group that an invoice property offers in its item lists.</summary>
public class InvoiceItemGroupVO : AppBaseEntity
{
    public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
    public virtual StoreVO ItemGroup { get; set; }
}

public class InvoiceItemGroupMap : EntityWithIdMapping<InvoiceItemGroupVO>
{
    public InvoiceItemGroupMap()
    {
        References(e => e.InvoiceProperty, "InvoiceProperty").Not.Nullable().Cascade.None();
        References(e => e.ItemGroup, "ItemGroup").Not.Nullable().Not.LazyLoad().Cascade.None();
    }
}
