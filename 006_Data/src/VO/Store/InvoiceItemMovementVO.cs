/*
 * Maps stock movements to a table indexed on date, item and store. Each row carries an item's in
 * and out quantities in a store, in the main unit and a secondary unit, and points to the invoice
 * row or stock transfer row that produced it. The invoice row mapping cascades all operations to
 * its movement, so a movement is saved and deleted with that row.
 */
using Data.Mapping;
using Data.VO.Store.StockTransfer;

namespace Data.VO.Store;

/// <summary>
/// A stock movement of an item in a store, in main and secondary units, made by an invoice row or
/// a stock transfer row. The balance, price and display members are not stored: the movement
/// reports fill them.
/// </summary>
public class InvoiceItemMovementVO : AppBaseEntity
{
    /// <summary>
    /// A newly built movement takes the local clock time; a loaded one gets the stored date.
    /// </summary>
    public virtual DateTime MovementDate { get; set; } = DateTime.Now;
    public virtual decimal MainQuantityIn { get; set; }
    public virtual decimal MainQuantityOut { get; set; }
    public virtual decimal SecondaryQuantityIn { get; set; }
    public virtual decimal SecondaryQuantityOut { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual ItemAttributeVO SecondaryUnit { get; set; }
    public virtual InvoiceItemVO InvoiceItem { get; set; }
    public virtual StockTransferItemVO StockTransferItem { get; set; }

    /// <summary>
    /// No member from here down is mapped, so values set on them are gone once the movement is
    /// reloaded.
    /// </summary>
    public virtual decimal MainQuantityBalance { get; set; }
    public virtual decimal BalanceAfter { get; set; }
    public virtual decimal BalanceTotal { get; set; }
    public virtual decimal? ActualItemBalance { get; set; }
    public virtual decimal totalQuantity { get; set; }
    public virtual decimal ConversionRate { get; set; }
    public virtual decimal SalePrice { get; set; }
    public virtual decimal PurchasePrice { get; set; }
    public virtual decimal Price3 { get; set; }
    public virtual string MovementProperty { get; set; }
    public virtual int SequenceNo { get; set; }
    public virtual int TotalRecords { get; set; }
}

public class InvoiceItemMovementMap : EntityWithIdMapping<InvoiceItemMovementVO>
{
    public InvoiceItemMovementMap()
    {
        Map(e => e.MovementDate).Index("InvoiceItemMovement_Date");
        Map(e => e.MainQuantityIn);
        Map(e => e.MainQuantityOut);
        Map(e => e.SecondaryQuantityIn);
        Map(e => e.SecondaryQuantityOut);
        // Item is the only required reference, and none cascade: a movement never saves or deletes
        // its item, store, units or source rows.
        References(e => e.Item, "Item").Index("InvoiceItemMovement_Item").Not.Nullable().Cascade.None();
        References(e => e.Store, "Store").Index("InvoiceItemMovement_Store").Cascade.None();
        References(e => e.Unit, "Unit").Cascade.None();
        References(e => e.SecondaryUnit, "SecondaryUnit").Cascade.None();
        References(e => e.InvoiceItem, "InvoiceItem").Cascade.None();
        References(e => e.StockTransferItem, "StockTransferItem").Cascade.None();
    }
}
