/*
 * Represents one order line and its mapping. Totals, tax and remaining quantities are worked out
 * in getters from Quantity, ItemPrice, DiscountedMoney, PercentageTax and ItemCost. The parent
 * OrderVO decides the tax basis, the header cost centers, the conditions and the completion rule.
 * Reading TaxAmount also recomputes TaxedPrice, and Total, TotalNet and ItemPriceIncludingTax each
 * read TaxAmount. Setting Unit fills in a barcode and conversion rate from the item, so Item must
 * be set first for that copy to happen.
 */
using Data.CommonMethods;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Resources;
using Data.VO.UserAccess;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

[Audited]
public class OrderItemVO : AppBaseEntity
{
    #region Properties

    public virtual int ItemSequence { get; set; }
    public virtual string InputCode { get; set; }
    public virtual int RowUpdatedCounter { get; set; }
    public virtual decimal Quantity { get; set; }
    public virtual decimal QuantityDelivered { get; set; }
    /// <summary>
    /// The getter always returns Quantity minus QuantityDelivered, whatever value was last
    /// assigned. For example, 10 ordered with 4 delivered gives 6.
    /// </summary>
    public virtual decimal QuantityLeft { get { return Quantity - QuantityDelivered; } set { _quantityLeft = value; } }
    public virtual decimal MainQuantity { get; set; }
    public virtual decimal MainQuantityDelivered { get; set; }
    /// <summary>
    /// Follows the same rule in main-unit terms: MainQuantity minus MainQuantityDelivered.
    /// </summary>
    public virtual decimal MainQuantityLeft { get { return MainQuantity - MainQuantityDelivered; } set { _mainQuantityLeft = value; } }
    public virtual decimal TotalNetDelivered { get; set; }
    /// <summary>
    /// The remaining value is TotalNet minus TotalNetDelivered, so it changes whenever the price,
    /// quantity, tax or discount changes.
    /// </summary>
    public virtual decimal TotalNetLeft { get { return TotalNet - TotalNetDelivered; } set { _totalNetLeft = value; } }
    public virtual decimal ItemPrice { get { return _itemPrice; } set { _itemPrice = value; } }
    public virtual decimal TaxedPrice { get { return _taxedPrice; } set { _taxedPrice = value; } }

    /// <summary>
    /// Works out the per-unit price after discount and tax and stores it in _taxedPrice, reading
    /// _taxAmount directly. Example: ItemPrice 20, DiscountedMoney 2, Quantity 4 and tax 8 give 20
    /// - 2 + 8/4 = 20.
    /// </summary>
    protected virtual void OnTaxablePriceChanged(decimal newValue)
    {
        // A zero quantity yields a zero taxed price, and the early return also avoids dividing by
        // zero in the per-unit tax share below.
        if (Quantity == 0)
        {
            _taxedPrice = 0;
            return;
        }

        // Without tax, the taxed price is the price less the discount. With tax, the line's tax is
        // spread evenly over the quantity.
        if (_taxAmount == 0)
        {
            _taxedPrice = ItemPrice - DiscountedMoney;
        }
        else
        {
            _taxedPrice = ItemPrice - DiscountedMoney + (_taxAmount / Quantity);
        }
    }
    public virtual string Discount { get; set; }
    public virtual decimal DiscountedMoney { get; set; }
    /// <summary>
    /// This is the gross line value before tax and discount. For example, price 20 times quantity 4
    /// gives 80.
    /// </summary>
    public virtual decimal TotalExcludeTax { get { return ItemPrice * Quantity; } }
    /// <summary>
    /// Reading Total runs the TaxAmount getter, which also refreshes TaxedPrice. With price 20,
    /// quantity 4 and tax 8, it gives 88.
    /// </summary>
    public virtual decimal Total { get { return ItemPrice * Quantity + TaxAmount; } set { _total = value; } }
    /// <summary>
    /// The net line value is gross plus tax minus the money discount, for example 80 + 8 - 2 = 86.
    /// </summary>
    public virtual decimal TotalNet { get { return ItemPrice * Quantity + TaxAmount - DiscountedMoney; } set { } }
    public virtual decimal TotalGross { get { return ItemPrice * Quantity; } set { } }
    /// <summary>
    /// Gives this line's share of the parent order's gross total as a fraction, not a percent. A
    /// line of 80 in an order of 400 gives 0.2. With no parent, or a parent total of zero, it gives
    /// 0.
    /// </summary>
    public virtual decimal TotalCost { get { return OrderParent == null || OrderParent.TotalGross == 0 ? 0 : TotalGross / OrderParent.TotalGross; } set { _totalCost = value; } }
    public virtual string Note { get; set; }
    public virtual string Reference { get; set; }
    public virtual int ItemGiftParentRow { get; set; }
    public virtual decimal ProfitCalculation { get; set; }
    public virtual decimal ItemCost { get; set; }
    public virtual TaxVO Tax { get; set; }
    /// <summary>
    /// The line value after discount but before tax, for example 80 - 2 = 78. It is also the base
    /// used by the default tax formula.
    /// </summary>
    public virtual decimal TotalNetExcludingTax { get { return (ItemPrice * Quantity) - DiscountedMoney; } }
    /// <summary>
    /// Adds the whole line's TaxAmount to the single-unit price. For example, a line of four at 20
    /// with tax 8 gives 28.
    /// </summary>
    public virtual decimal ItemPriceIncludingTax { get { return ItemPrice + TaxAmount; } set { _itemPriceIncludingTax = value; } }
    public virtual decimal PercentageTax { get; set; }
    public virtual decimal TaxAmount
    {
        get
        {
            // Tax is recomputed only while an item with a non-empty id is attached. Otherwise the
            // stored or loaded _taxAmount is returned as it is.
            if (Item != null && Item.Id != Guid.Empty)
            {
                // Item is replaced by the result of Unproxy before its tax flags are read, so
                // reading TaxAmount can change the Item reference.
                Item = Item.Unproxy();
                // A purchase order uses the item's purchase flag and a sale order uses its sale
                // flag, to choose between taxing only the profit margin and taxing the discounted
                // line value. Any other order type, or no parent at all, taxes the discounted line
                // value. Example with 10 percent tax, price 20, cost 15, quantity 4 and discount
                // 2: on the margin basis, (5*4 - 2)*10/100 = 1.8; on the line basis, (80 -
                // 2)*10/100 = 7.8.
                if (OrderParent != null && OrderParent.OrderType == OrderVO.OrderTypes.Purchase)
                {
                    if (Item.TaxOnProfitPurchase)
                        _taxAmount = (TotalGrossForTaxOnProfit * PercentageTax) / 100;
                    else
                        _taxAmount = ((ItemPrice * Quantity - DiscountedMoney) * PercentageTax) / 100;
                }
                else if (OrderParent != null && OrderParent.OrderType == OrderVO.OrderTypes.Sale)
                {
                    if (Item.TaxOnProfitSale)
                        _taxAmount = (TotalGrossForTaxOnProfit * PercentageTax) / 100;
                    else
                        _taxAmount = ((ItemPrice * Quantity - DiscountedMoney) * PercentageTax) / 100;
                }
                else
                    _taxAmount = ((ItemPrice * Quantity - DiscountedMoney) * PercentageTax) / 100;
            }
            // Every read refreshes TaxedPrice from the current _taxAmount, even when no item is
            // attached.
            OnTaxablePriceChanged(_taxAmount);
            return _taxAmount;
        }
        set
        {
            // An assigned value lasts only while no item with an id is attached. Once one is
            // attached, the next read overwrites it.
            _taxAmount = value;
        }
    }
    public virtual decimal TotalGrossForTaxOnProfit
    {
        get
        {
            // The profit-margin basis is price minus cost, times quantity, less the money
            // discount. For example, (20 - 15)*4 - 2 = 18.
            return ((ItemPrice - ItemCost) * Quantity) - DiscountedMoney;
        }
    }
    public virtual bool isInInvoice { get; set; }
    public virtual bool HideSpecialOfferInInvoice { get; set; }
    public virtual ItemVO itemSpecialOfferParent { get; set; }
    public virtual UserVO AuthorisedUser { get; set; }
    public virtual ItemVO Item { get; set; }
    /// <summary>
    /// Returns an empty string rather than null when no item is attached.
    /// </summary>
    public virtual string ItemName { get { return Item != null ? Item.Name : ""; } }
    public virtual ItemAttributeVO Unit
    {
        get { return _unit; }
        set
        {
            _unit = value;
            // The copy happens only for a unit with no barcode, and only when the item is set, has
            // an id and has units. The unit object passed in is changed in place, so every holder
            // of that same instance sees the new barcode and rate.
            if (_unit != null && _unit.BarCode == null && Item != null && Item.Id != Guid.Empty && Item.Units != null && Item.Units.Count > 0)
            {
                // Matches by unit id. If the item lists the same unit more than once, the first
                // match wins.
                var conv = Item.Units.FirstOrDefault(o => o.Unit.Id == _unit.Id);
                // Both fields are copied only when the matching item unit has a barcode. A match
                // without one leaves the unit as given.
                if (conv != null && conv.BarCode != null)
                {
                    _unit.BarCode = conv.BarCode;
                    _unit.ConversionRate = conv.ConversionRate;
                }
            }
        }
    }
    public virtual ItemAttributeVO MainUnit { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual OrderVO OrderParent { get; set; }
    public virtual ItemAttributeVO ItemColor { get; set; }
    public virtual ItemAttributeVO ItemSize { get; set; }
    public virtual OrderItemVO RequestItemSource { get; set; }
    private decimal _quantityLeft;
    private decimal _mainQuantityLeft;
    private decimal _totalNetLeft;
    private decimal _itemPrice;
    private decimal _taxedPrice;
    private decimal _total;
    private decimal _totalCost;
    private decimal _itemPriceIncludingTax;
    private decimal _taxAmount;
    private ItemAttributeVO _unit;
    public virtual IList<CostCenterVO> OrderHeaderCostCenters
    {
        get
        {
            // Only the row with ItemSequence 0 exposes the order header's cost centers, skipping
            // links that have no cost center. Every other row, and any row without a parent, gets
            // null.
            if (ItemSequence == 0 && OrderParent != null)
                return OrderParent.OrderCostCenters.Where(o => o.CostCenter != null).Select(o => o.CostCenter).ToList();
            else
                return null;
        }
    }
    public virtual IList<ConditionVO> Conditions
    {
        get
        {
            // Conditions are returned only on the row whose ItemSequence equals the highest in the
            // parent's items, so they show once, on the last row. If several rows share that
            // highest sequence, each of them returns the conditions.
            if (OrderParent != null && OrderParent.Conditions != null && OrderParent.OrderItems.Count > 0)
                if (ItemSequence == OrderParent.OrderItems.Max(o => o.ItemSequence))
                    return OrderParent.Conditions;
            return null;
        }
    }
    public virtual IList<ItemUnitVO> ItemUnits { get { return Item != null ? Item.Units : null; } }
    public virtual ItemUnitVO ItemUnit
    {
        get
        {
            // Returns the first item unit whose unit id matches the selected Unit. It returns null
            // when the item, the unit or the item's unit list is missing.
            return Item != null && Unit != null && Item.Units != null ? Item.Units.Where(o => o.Unit.Id == Unit.Id).FirstOrDefault() : null;
        }
    }
    public virtual ItemUnitVO ItemMainUnit
    {
        get
        {
            // Picks the item unit with conversion rate 1 as the main unit. It still returns null
            // while Unit is unset.
            return Item != null && Unit != null && Item.Units != null ? Item.Units.Where(o => o.ConversionRate == 1).FirstOrDefault() : null;
        }
    }
    public virtual InvoiceItemVO.RowStatuses RowStatus { get; set; }
    public virtual OrderRowStatuses OrderRowStatus
    {
        get
        {
            // When the order property's complete type is Quantity, progress compares the delivered
            // quantity with the ordered quantity. For Amount, or when the parent or its property
            // is missing, it compares TotalNetDelivered with TotalNet. Example with Quantity 10:
            // delivered 0 gives None, 4 gives InProgress, and 10 or 12 gives Completed.
            if (OrderParent != null && OrderParent.OrderProperty != null && OrderParent.OrderProperty.CompleteType == OrderPropertiesVO.CompleteTypes.Quantity)
            {
                if (QuantityDelivered == 0)
                    return OrderRowStatuses.None;
                else if (QuantityDelivered < Quantity)
                    return OrderRowStatuses.InProgress;
                else if (QuantityDelivered >= Quantity)
                    return OrderRowStatuses.Completed;
                else
                    return OrderRowStatuses.None;
            }
            else
            {
                if (TotalNetDelivered == 0)
                    return OrderRowStatuses.None;
                else if (TotalNetDelivered < TotalNet)
                    return OrderRowStatuses.InProgress;
                else if (TotalNetDelivered >= TotalNet)
                    return OrderRowStatuses.Completed;
                else
                    return OrderRowStatuses.None;
            }
        }
        // The assigned status goes to a separate field. The getter always recomputes the status
        // from delivery progress.
        set { _orderRowStatus = value; }
    }
    private OrderRowStatuses _orderRowStatus;

    /// <summary>
    /// New rows start selected.
    /// </summary>
    public virtual bool IsSelected { get; set; } = true;

    #region Enums
    public enum ReportModes
    {
        OrderItemStatus,
        OrderItem,
        Invocie
    }
    /// <summary>
    /// Each value's description is looked up in LocalResources under the key given in its
    /// attribute.
    /// </summary>
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum OrderRowStatuses
    {
        [DescriptionResourceKey("OrderVO_Statuses_None")]
        None = 0,
        [DescriptionResourceKey("VoucherFollowupVO_Statuses_InProgress")]
        InProgress = 1,
        [DescriptionResourceKey("VoucherFollowupVO_Statuses_Completed")]
        Completed = 2,
    }
    #endregion
    #endregion
}

public class OrderItemMap : EntityWithIdMapping<OrderItemVO>
{
    public OrderItemMap()
    {
        // Rows use NHibernate's second-level cache in non-strict read-write mode, which does not
        // lock cache entries when they are updated.
        Cache.NonStrictReadWrite();
        Map(e => e.ItemSequence).Index("OrderItemVO_ItemSequence");
        Map(e => e.Quantity);
        // Computed properties such as QuantityLeft, MainQuantityLeft, TotalNetLeft, Total and
        // ItemPriceIncludingTax are mapped like stored fields. Their column values therefore come
        // from their getters.
        Map(e => e.QuantityLeft);
        Map(e => e.QuantityDelivered);
        Map(e => e.MainQuantity);
        Map(e => e.MainQuantityDelivered);
        Map(e => e.MainQuantityLeft);
        Map(e => e.TotalNetDelivered);
        Map(e => e.TotalNetLeft);
        Map(e => e.ItemPrice);
        Map(e => e.TaxedPrice);
        Map(e => e.Discount);
        Map(e => e.DiscountedMoney);
        Map(e => e.Total);
        Map(e => e.Note).Length(1500);
        Map(e => e.Reference).Length(1500);
        Map(e => e.ProfitCalculation);
        Map(e => e.ItemCost);
        Map(e => e.ItemPriceIncludingTax);
        Map(e => e.PercentageTax);
        // Persisting TaxAmount reads its getter, which recomputes the tax and TaxedPrice from the
        // current item and parent order.
        Map(e => e.TaxAmount);
        Map(e => e.RowStatus);
        Map(e => e.ItemGiftParentRow);
        // The persisted status is the one derived in the getter from delivery progress.
        Map(e => e.OrderRowStatus);
        Map(e => e.RowUpdatedCounter);
        Map(e => e.InputCode);

        References(x => x.Tax, "Tax").Cascade.None().Not.LazyLoad();
        // Item is required and eager, and it is stored in a column named ItemVO rather than after
        // the property.
        References(e => e.Item, "ItemVO").Not.LazyLoad().Not.Nullable().Cascade.None();
        References(e => e.Unit, "Unit").Cascade.None();
        References(x => x.Store, "Store").Not.Nullable().Cascade.None();
        References(x => x.CostCenter, "CostCenter").Cascade.None();
        References(x => x.OrderParent, "OrderParent").Not.LazyLoad();
        References(x => x.MainUnit, "MainUnit").Not.Nullable().Cascade.None();
        References(x => x.ItemColor, "ItemColor").Cascade.None().Not.LazyLoad();
        References(x => x.ItemSize, "ItemSize").Cascade.None().Not.LazyLoad();
        References(e => e.itemSpecialOfferParent, "itemSpecialOfferParent").LazyLoad().Cascade.None().Fetch.Join();

        // Merge cascades to the source request row, so merging this line also merges the request
        // item it came from.
        References(x => x.RequestItemSource, "RequestItemSource").Not.LazyLoad().Cascade.Merge();
        References(x => x.AuthorisedUser, "AuthorisedUser").Not.LazyLoad().Cascade.None();
    }
}
