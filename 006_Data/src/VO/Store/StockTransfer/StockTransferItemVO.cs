/*
 * Maps one row of a stock transfer: an item's quantity and price moved from one store to another.
 * The row also keeps the quantity in the item's main unit and an optional link to the request row
 * it fulfils. The row owns its item movements, which are saved and deleted with it. Color, size
 * and Total are only held in memory and are not mapped.
 */
using Data.Mapping;

namespace Data.VO.Store.StockTransfer;

/// <summary>A row of a stock transfer: an item moved from one store to another.</summary>
public class StockTransferItemVO : AppBaseEntity
{
    public virtual int ItemSequence { get; set; }
    public virtual decimal Quantity { get; set; }
    /// <summary>
    /// Kept beside Quantity as the amount in MainUnit, while Quantity is in Unit.
    /// </summary>
    public virtual decimal MainQuantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual ItemAttributeVO MainUnit { get; set; }
    public virtual StoreVO StoreFrom { get; set; }
    public virtual StoreVO StoreTo { get; set; }
    public virtual StockTransferVO StockTransfer { get; set; }
    /// <summary>
    /// The requested order row this transfer row fulfils.
    /// </summary>
    public virtual OrderItemVO RequestItemSource { get; set; }
    public virtual IList<InvoiceItemMovementVO> InvoiceItemMovements { get; set; } = new List<InvoiceItemMovementVO>();
    /// <summary>Not stored: filled by the movement reports.</summary>
    public virtual ItemAttributeVO ItemColor { get; set; }
    /// <summary>
    /// Not stored either, like ItemColor.
    /// </summary>
    public virtual ItemAttributeVO ItemSize { get; set; }
    /// <summary>
    /// Not mapped, worked out on each read: ItemPrice 3 times Quantity 2.5 gives 7.5.
    /// </summary>
    public virtual decimal Total { get { return ItemPrice * Quantity; } }
}

public class StockTransferItemMap : EntityWithIdMapping<StockTransferItemVO>
{
    public StockTransferItemMap()
    {
        Map(e => e.ItemSequence);
        Map(e => e.Quantity);
        Map(e => e.MainQuantity);
        Map(e => e.ItemPrice);
        Map(e => e.Note).Length(1500);
        Map(e => e.Reference).Length(1500);
        // The item is required and fetched with the row.
        References(e => e.Item, "Item").Not.Nullable().Not.LazyLoad().Cascade.None();
        References(e => e.Unit, "Unit").Cascade.None();
        References(e => e.MainUnit, "MainUnit").Cascade.None();
        References(e => e.StoreFrom, "StoreFrom").Cascade.None();
        References(e => e.StoreTo, "StoreTo").Cascade.None();
        // A row must belong to a transfer; no cascade is set on this reference.
        References(e => e.StockTransfer, "StockTransfer").Not.Nullable();
        // Cascade.Merge carries changes of the linked request row along when the transfer row is
        // merged, but a plain save does not write the request row.
        References(e => e.RequestItemSource, "RequestItemSource").Cascade.Merge();
        // The two movements of a row (out of one store, into the other) are saved with it.
        HasMany(e => e.InvoiceItemMovements).KeyColumn("StockTransferItem").Cascade.AllDeleteOrphan().Inverse();
    }
}
