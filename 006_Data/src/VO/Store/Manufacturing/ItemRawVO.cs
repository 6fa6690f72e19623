/*
 * Describes one raw material line of a manufactured item. ItemParent is the product and Item is
 * the material used, with its quantity and unit price for the chosen price policy, plus optional
 * unit, color, size, store and stage. The parent item's ItemRaws list reads these rows through
 * ItemParent.
 */
using Data.Mapping;

namespace Data.VO.Store.Manufacturing;

/// <summary>A raw material of a manufactured item: the quantity and price one unit of it uses.</summary>
public class ItemRawVO : AppBaseEntity
{
    /// <summary>
    /// ItemPrice is value 0, so a new row starts on that policy.
    /// </summary>
    public enum PricePolicies { ItemPrice = 0, CostPrice, SalePrice }

    public virtual int ItemSequence { get; set; }
    public virtual decimal Quantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    /// <summary>
    /// Not mapped, worked out on each read: Quantity 2.5 at ItemPrice 4 gives 10.
    /// </summary>
    public virtual decimal Total { get { return Quantity * ItemPrice; } }
    public virtual string Note { get; set; }
    public virtual PricePolicies PricePolicy { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemVO ItemParent { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual ItemAttributeVO ItemColor { get; set; }
    public virtual ItemAttributeVO ItemSize { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual ManufacturingStageVO Stage { get; set; }
}

public class ItemRawMap : EntityWithIdMapping<ItemRawVO>
{
    public ItemRawMap()
    {
        Map(e => e.ItemSequence);
        Map(e => e.Quantity);
        Map(e => e.ItemPrice);
        Map(e => e.Note);
        Map(e => e.PricePolicy);
        // Item is the material consumed and must be set.
        References(e => e.Item, "Item").Not.Nullable().Cascade.None();
        // ItemParent is the key column ItemMap's inverse ItemRaws collection uses, so it must be
        // set before the parent item is saved.
        References(e => e.ItemParent, "ItemParent").Not.Nullable().Cascade.None();
        References(e => e.Unit, "Unit").Cascade.None();
        References(e => e.ItemColor, "ItemColor").Cascade.None();
        References(e => e.ItemSize, "ItemSize").Cascade.None();
        References(e => e.Store, "Store").Cascade.None();
        References(e => e.Stage, "Stage").Cascade.None();
    }
}
