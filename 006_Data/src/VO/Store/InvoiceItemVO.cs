/*
 * Maps invoice rows, audited through NHibernate Envers so each change to a row is kept as a
 * revision. A row links to its invoice, item, units, attributes, store, cost center, project,
 * account, party and tax, and through cascades owns its movement, subscription, return, expiry,
 * shelf, source, purchase-link and received serial-number records. Many members are unmapped
 * working values, such as OriginalQuantity, QuantityReturned, IsSelected, the sales-price fields,
 * LinkedQuantity and the computed totals, and they do not survive a reload. The costing-sheet
 * links pair purchase rows with sale rows; RemainingQuantity and RefreshCostingSheetStatus read
 * them, and CostingSheetStatus keeps whatever was last computed until that method runs again.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Construction;
using Data.VO.School;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

/// <summary>
/// One row of an invoice: the item, its unit, quantity, price, discount and tax, with the
/// movement, serial numbers, expiry dates and sources that the row carries.
/// </summary>
[Audited]
public class InvoiceItemVO : AppBaseEntity
{
    public enum RowStatuses { Active = 0, Edited, Removed, Canceled, ConfirmDeleted, NotString }
    public enum RowRefKinds { None = 0, Order, Invoice }
    public enum CostingSheetStatuses { NotCostingSheet = 0, PartiallyCostingSheet, FullyCostingSheet }
    public enum ItemAnalysisKinds { Quantity = 0, Total }
    public enum ItemCostPriceKinds { CostPrice = 0, LastPurchasePrice }

    public virtual string Code { get; set; }
    public virtual string InputCode { get; set; }
    public virtual int ItemSequence { get; set; }
    public virtual int PurchaseItemRow { get; set; }
    public virtual int RowUpdatedCounter { get; set; }
    public virtual decimal Quantity { get; set; }
    public virtual decimal OriginalQuantity { get; set; }
    public virtual decimal QuantityReturned { get; set; }
    public virtual bool IsSelected { get; set; }
    public virtual decimal QuantityLeft { get; set; }
    public virtual decimal MainQuantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual decimal Count { get; set; }
    /// <summary>
    /// Discount and DiscountPercentage are kept as text; DiscountedMoney is the amount, and
    /// TotalForAveragePrice subtracts it. Example: price 5, quantity 4 and DiscountedMoney 2 give
    /// 18.
    /// </summary>
    public virtual string Discount { get; set; }
    public virtual decimal DiscountedMoney { get; set; }
    public virtual string DiscountPercentage { get; set; }
    public virtual decimal CostPrice { get; set; }
    public virtual decimal CommissionPrice { get; set; }
    public virtual decimal Total { get; set; }
    public virtual decimal TaxedPrice { get; set; }
    public virtual decimal TotalNet { get; set; }
    public virtual decimal TotalGross { get; set; }
    public virtual decimal TotalCost { get; set; }
    public virtual decimal ItemProfit { get; set; }
    public virtual decimal ItemProfitMargin { get; set; }
    public virtual decimal ItemCost { get; set; }
    public virtual decimal ProfitCalculation { get; set; }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual decimal PercentageTax { get; set; }
    public virtual decimal TaxAmount { get; set; }
    public virtual decimal TotalNetExcludingTax { get; set; }
    public virtual decimal ItemPriceIncludingTax { get; set; }
    /// <summary>The row's value for the average price: price times quantity less discount, in the invoice currency.</summary>
    public virtual decimal TotalForAveragePrice { get { return ItemPrice * Quantity - DiscountedMoney; } }
    /// <summary>Not stored: set by the movement reports while they fill Total.</summary>
    public virtual bool GetTotal { get; set; }
    /// <summary>Price times quantity, before discount and tax.</summary>
    public virtual decimal TotalExcludeTax { get { return ItemPrice * Quantity; } }
    /// <summary>
    /// ExpiryDate is stored, while ExpiryDateIn is not mapped.
    /// </summary>
    public virtual DateTime? ExpiryDate { get; set; }
    public virtual DateTime? ExpiryDateIn { get; set; }
    public virtual RowStatuses RowStatus { get; set; }
    public virtual RowRefKinds RowRefKind { get; set; }
    public virtual bool isInInvoice { get; set; }
    public virtual bool HideSpecialOfferInInvoice { get; set; }
    public virtual int ItemGiftParentRow { get; set; }
    public virtual decimal CurrentSalesPrice { get; set; }
    public virtual decimal NewSalesPriceToBESaved { get; set; }
    public virtual decimal NewSalesPrice { get; set; }
    public virtual string Markup { get; set; }
    public virtual bool IsMixMatchApplied { get; set; }
    public virtual string MixMatchName { get; set; }
    public virtual string MixMatchOriginalDiscount { get; set; }
    public virtual decimal LinkedQuantity { get; set; }
    public virtual CostingSheetStatuses CostingSheetStatus { get; set; }
    /// <summary>
    /// Read from the item on each call and not stored; null when no item is set.
    /// </summary>
    public virtual string ItemName { get { return Item?.Name; } }

    public virtual InvoiceVO Invoice { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemVO itemSpecialOfferParent { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual ItemAttributeVO MainUnit { get; set; }
    public virtual ItemAttributeVO ItemColor { get; set; }
    public virtual ItemAttributeVO ItemSize { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual ProjectVO Project { get; set; }
    public virtual AccountVO ItemAccount { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public virtual TaxVO Tax { get; set; }
    public virtual InvoiceItemMovementVO InvoiceItemMovement { get; set; }
    public virtual InvoiceItemSubscriptionVO InvoiceItemSubscription { get; set; }
    public virtual InvoiceItemReturnVO InvoiceItemReturn { get; set; }
    public virtual ItemExpiryDateInVO ItemExpiryDateIn { get; set; }
    public virtual ItemExpiryDateOutVO ItemExpiryDateOut { get; set; }
    public virtual OrderItemVO OrderItemSource { get; set; }
    public virtual ItemBalanceVO ItemBalance { get; set; }
    public virtual ShelfTransactionVO ShelfTransaction { get; set; }
    /// <summary>
    /// These lists start empty on a new row, so entries can be added before the first save;
    /// InvoiceItemSourcesList, OrderItemSourceList and PricePlans are not mapped.
    /// </summary>
    public virtual IList<ItemSerialNumberVO> ItemSerialNumbersIn { get; set; } = new List<ItemSerialNumberVO>();
    public virtual IList<ItemSerialNumberVO> ItemSerialNumbersOut { get; set; } = new List<ItemSerialNumberVO>();
    public virtual IList<InvoiceItemSourceVO> InvoiceItemSources { get; set; } = new List<InvoiceItemSourceVO>();
    public virtual List<InvoiceItemSourceVO> InvoiceItemSourcesList { get; set; } = new List<InvoiceItemSourceVO>();
    public virtual IList<InvoiceItemCostingSheetLinkVO> CostingSheetPurchaseLinks { get; set; } = new List<InvoiceItemCostingSheetLinkVO>();
    public virtual IList<InvoiceItemCostingSheetLinkVO> CostingSheetSaleLinks { get; set; } = new List<InvoiceItemCostingSheetLinkVO>();
    public virtual IList<OrderItemVO> OrderItemSourceList { get; set; } = new List<OrderItemVO>();
    public virtual IList<GradeFeeItemVO> PricePlans { get; set; } = new List<GradeFeeItemVO>();
    /// <summary>
    /// Unlike the lists above, this one has no initial value and stays null until set.
    /// </summary>
    public virtual List<Guid> ItemExpiryDateInIds { get; set; }

    /// <summary>The purchase quantity not yet linked to sale rows of a costing sheet.</summary>
    public virtual decimal RemainingQuantity
    {
        // Links with no sale row are skipped, and a null collection counts as zero. Example:
        // Quantity 10 with sale links of 3 and 4 leaves 3; a linked total above Quantity gives a
        // negative result.
        get { return Quantity - (CostingSheetSaleLinks?.Where(x => x?.SaleInvoiceItem != null).Sum(x => x.LinkedQuantity) ?? 0); }
    }

    /// <summary>
    /// Sets CostingSheetStatus from the links of this row: a purchase row from its sale links, a
    /// sale row from its purchase links, compared with the row quantity.
    /// </summary>
    public virtual void RefreshCostingSheetStatus()
    {
        // The sale links are used whenever that collection holds any entry; otherwise the purchase
        // links are taken, even when they too are empty or null.
        var links = CostingSheetSaleLinks != null && CostingSheetSaleLinks.Count > 0 ? CostingSheetSaleLinks : CostingSheetPurchaseLinks;
        // Null links are skipped and a null collection sums to zero; unlike RemainingQuantity,
        // links without a sale row still count here.
        decimal linked = links?.Where(x => x != null).Sum(x => x.LinkedQuantity) ?? 0;
        // Example with Quantity 10: a linked total of 0 gives NotCostingSheet, 6 gives
        // PartiallyCostingSheet, and 10 or 12 give FullyCostingSheet. CostingSheetStatus is
        // mapped, so the result reaches the database only when the row is saved after this call.
        CostingSheetStatus = linked <= 0 ? CostingSheetStatuses.NotCostingSheet
            : linked < Quantity ? CostingSheetStatuses.PartiallyCostingSheet : CostingSheetStatuses.FullyCostingSheet;
    }
}

public class InvoiceItemMap : EntityWithIdMapping<InvoiceItemVO>
{
    public InvoiceItemMap()
    {
        // Loaded rows sit in the second-level cache without locking, so a change may briefly go
        // unseen by other sessions.
        Cache.NonStrictReadWrite();
        Map(e => e.Code);
        Map(e => e.InputCode);
        Map(e => e.ItemSequence).Index("InvoiceItemVO_ItemSequence");
        Map(e => e.PurchaseItemRow);
        Map(e => e.RowUpdatedCounter);
        Map(e => e.Quantity);
        Map(e => e.QuantityLeft);
        Map(e => e.MainQuantity);
        Map(e => e.ItemPrice);
        Map(e => e.Count);
        Map(e => e.Discount);
        Map(e => e.DiscountedMoney);
        Map(e => e.DiscountPercentage);
        Map(e => e.CostPrice);
        Map(e => e.CommissionPrice);
        Map(e => e.Total);
        Map(e => e.TaxedPrice);
        Map(e => e.TotalNet);
        Map(e => e.TotalGross);
        Map(e => e.TotalCost);
        Map(e => e.ItemProfit);
        Map(e => e.ItemProfitMargin);
        Map(e => e.ItemCost);
        Map(e => e.ProfitCalculation);
        Map(e => e.Note).Length(1500);
        Map(e => e.Reference).Length(1500);
        Map(e => e.PercentageTax);
        Map(e => e.TaxAmount);
        Map(e => e.TotalNetExcludingTax);
        Map(e => e.ItemPriceIncludingTax);
        Map(e => e.ExpiryDate);
        Map(e => e.RowStatus);
        Map(e => e.RowRefKind);
        Map(e => e.ItemGiftParentRow);
        Map(e => e.HideSpecialOfferInInvoice);
        Map(e => e.Markup);
        Map(e => e.IsMixMatchApplied);
        Map(e => e.MixMatchName);
        Map(e => e.MixMatchOriginalDiscount);
        Map(e => e.CostingSheetStatus);

        // Every row needs its invoice, and the column is indexed for loading an invoice's rows;
        // with no cascade set, saving a row does not save the invoice.
        References(e => e.Invoice, "Invoice").Index("InvoiceItem_Invoice").Not.Nullable();
        // Item is required and loaded eagerly with the row, as are colour, size and tax below, so
        // ItemName can be read without a further query.
        References(e => e.Item, "Item").Not.LazyLoad().Not.Nullable().Cascade.None();
        // The special-offer parent item loads lazily, only when first read.
        References(e => e.itemSpecialOfferParent, "itemSpecialOfferParent").LazyLoad().Cascade.None();
        References(e => e.Unit, "Unit").Cascade.None();
        References(e => e.MainUnit, "MainUnit").Cascade.None();
        References(e => e.ItemColor, "ItemColor").Cascade.None().Not.LazyLoad();
        References(e => e.ItemSize, "ItemSize").Cascade.None().Not.LazyLoad();
        References(e => e.Store, "Store").Cascade.None();
        References(e => e.CostCenter, "CostCenter").Cascade.None();
        References(e => e.Project, "Project").Cascade.None();
        References(e => e.ItemAccount, "ItemAccount").Cascade.None();
        References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
        References(e => e.Tax, "Tax").Cascade.None().Not.LazyLoad();
        // Only merge cascades: merging a row merges its order row, while save and delete leave
        // that order row alone.
        References(e => e.OrderItemSource, "OrderItemSource").Cascade.Merge();
        // Each row owns its movement, subscription, return, expiry and shelf records: they are
        // saved and deleted with the row.
        References(e => e.InvoiceItemMovement, "InvoiceItemMovement").Cascade.All();
        References(e => e.InvoiceItemSubscription, "InvoiceItemSubscription").Cascade.All();
        References(e => e.InvoiceItemReturn, "InvoiceItemReturn").Cascade.All();
        // The expiry records hold the key to this row.
        HasOne(e => e.ItemExpiryDateIn).PropertyRef(x => x.InvoiceItem).Cascade.All();
        HasOne(e => e.ItemExpiryDateOut).PropertyRef(x => x.InvoiceItem).Cascade.All();
        References(e => e.ShelfTransaction, "ShelfTransaction").Cascade.All();
        // The balance record is only referenced: the row never saves or deletes it.
        References(e => e.ItemBalance, "ItemBalance").Cascade.None();

        // Inverse means each source's own InvoiceItem sets the key, so a source must point to this
        // row before saving. A source dropped from the list is deleted as an orphan.
        HasMany(e => e.InvoiceItemSources).KeyColumn("InvoiceItem").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        // This row is the sale side of these links and owns them, including orphan deletion.
        HasMany(e => e.CostingSheetPurchaseLinks).KeyColumn("SaleInvoiceItem").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        // Here the row is the purchase side; with no cascade, links made by sale rows are saved
        // and deleted only through those sale rows.
        HasMany(e => e.CostingSheetSaleLinks).KeyColumn("PurchaseInvoiceItem").Cascade.None().Inverse().LazyLoad();
        // Serial numbers received by this row are owned by it; those issued by the row, keyed by
        // InvoiceItemOut, are only read.
        HasMany(e => e.ItemSerialNumbersIn).KeyColumn("InvoiceItemIn").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        HasMany(e => e.ItemSerialNumbersOut).KeyColumn("InvoiceItemOut").Cascade.None().Inverse().LazyLoad();
    }
}

/// <summary>
/// A costing-sheet link: part of a purchase row's quantity that a sale row uses.
/// </summary>
public class InvoiceItemCostingSheetLinkVO : AppBaseEntity
{
    public virtual decimal LinkedQuantity { get; set; }
    public virtual InvoiceItemVO SaleInvoiceItem { get; set; }
    public virtual InvoiceItemVO PurchaseInvoiceItem { get; set; }
}

public class InvoiceItemCostingSheetLinkMap : EntityWithIdMapping<InvoiceItemCostingSheetLinkVO>
{
    public InvoiceItemCostingSheetLinkMap()
    {
        Map(e => e.LinkedQuantity);
        // Both rows must be set before a link is saved; neither reference cascades, so a link
        // never saves or deletes an invoice row.
        References(e => e.SaleInvoiceItem, "SaleInvoiceItem").Not.Nullable();
        References(e => e.PurchaseInvoiceItem, "PurchaseInvoiceItem").Not.Nullable();
    }
}
