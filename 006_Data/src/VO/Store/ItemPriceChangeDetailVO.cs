/*
 * Holds one item's line in a price change, with its old and new sale price and a status taken from
 * the price change's own status enum. A row must point to both its item and its price change, and
 * neither is saved through it.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>One item of a scheduled price change: its old and new sale price.</summary>
public class ItemPriceChangeDetailVO : AppBaseEntity
{
    public virtual int ItemSequence { get; set; }
    public virtual decimal OldSalePrice { get; set; }
    public virtual decimal NewSalePrice { get; set; }
    public virtual ItemPriceChangeVO.Statuses Status { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemPriceChangeVO ItemPriceChange { get; set; }
}

public class ItemPriceChangeDetailMap : EntityWithIdMapping<ItemPriceChangeDetailVO>
{
    public ItemPriceChangeDetailMap()
    {
        Map(e => e.ItemSequence);
        Map(e => e.OldSalePrice);
        Map(e => e.NewSalePrice);
        Map(e => e.Status);
        // Both references are required, and Cascade.None leaves the item and the price change to
        // be saved on their own before this row.
        References(e => e.Item, "Item").Not.Nullable().Cascade.None();
        References(e => e.ItemPriceChange, "ItemPriceChange").Not.Nullable().Cascade.None();
    }
}
