/*
 * Maps the default rows that an invoice property holds, each with an item, unit, store, cost
 * center and account plus quantity, price, discount text, note and reference.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>A row that an invoice property puts in every new invoice.</summary>
public class InvoiceDefaultValueVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual string Discount { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual AccountVO ItemAccount { get; set; }
    public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
}

public class InvoiceDefaultValueMap : EntityWithIdMapping<InvoiceDefaultValueVO>
{
    public InvoiceDefaultValueMap()
    {
        Map(e => e.Quantity);
        Map(e => e.ItemPrice);
        Map(e => e.Discount);
        Map(e => e.Note);
        Map(e => e.Reference);
        // These five references load eagerly with the default row, so reading them needs no later
        // database trip; the invoice property reference stays lazy.
        References(e => e.Item, "Item").Not.LazyLoad();
        References(e => e.Unit, "Unit").Not.LazyLoad();
        References(e => e.Store, "Store").Not.LazyLoad();
        References(e => e.CostCenter, "CostCenter").Not.LazyLoad();
        References(e => e.ItemAccount, "ItemAccount").Not.LazyLoad();
        // A default row cannot be saved without its invoice property, since the column is not
        // nullable.
        References(e => e.InvoiceProperty, "InvoiceProperty").Not.Nullable();
    }
}
