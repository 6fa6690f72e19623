/*
 * Maps add-on rows, each tying an item to the parent item it is sold with, and carrying its
 * quantity, unit, position in the list and price without and with tax.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>An add-on item sold with its parent item, at its own price and quantity.</summary>
public class AddOnsVO : AppBaseEntity
{
    public enum Kinds { AddOn = 0 }

    public virtual decimal Quantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual decimal ItemPriceIncludeTax { get; set; }
    public virtual int ItemSequence { get; set; }
    public virtual Kinds Kind { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemVO ItemParent { get; set; }
    public virtual ItemAttributeVO ItemUnit { get; set; }
}

public class AddOnsMap : EntityWithIdMapping<AddOnsVO>
{
    public AddOnsMap()
    {
        Map(e => e.Quantity);
        Map(e => e.ItemPrice);
        Map(e => e.ItemPriceIncludeTax);
        Map(e => e.ItemSequence);
        Map(e => e.Kind);
        References(e => e.Item, "Item").Cascade.None();
        // Only the parent item is required, and none of the three references cascade, so saving or
        // deleting an add-on leaves the items and unit untouched.
        References(e => e.ItemParent, "ItemParent").Not.Nullable().Cascade.None();
        References(e => e.ItemUnit, "ItemUnit").Cascade.None();
    }
}
