/*
 * Defines the order header and its mapping. The header holds numbering, client and date fields,
 * kind, type and status, and totals. Rows, cost centers, follow-ups, conditions and files are
 * owned by the order and saved with it. Net, gross and tax totals come from the loaded rows when
 * there are any, else from the stored columns. Envers keeps an audit history of each change.
 * Version-based optimistic locking stops two sessions from overwriting each other's edits.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

/// <summary>
/// A sales or purchase order (or request): the header of the order rows, delivered later by
/// invoices.
/// </summary>
[Audited]
public class OrderVO : AppBaseEntity
{
    /// <summary>
    /// These enums are mapped as columns, so reordering or inserting members changes what existing
    /// rows mean.
    /// </summary>
    public enum Kinds { Order = 0, Request, Normal, Individual, Store, Sales, Sale, Purchase, Maintenance }
    public enum OrderTypes { Sale = 0, Purchase, Input, Sales, Purchase_Invoice, Sales_Invoice, SaleItem, Demand, Item, Installment_Included, Installment_Excluded }
    public enum Statuses { None = 0, New, Printed, Executed, Delivered, Completed, Closed, Canceled, Cancelled, Deleted }
    public enum CostCenterReadKinds { Header = 0, Grid }

    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual string SpecialNumber { get; set; }
    public virtual string BookNumber { get; set; }
    public virtual string Document { get; set; }
    public virtual string Note { get; set; }
    public virtual string ClientName { get; set; }
    public virtual string ClientPhone { get; set; }
    /// <summary>
    /// OrderDate starts at today's midnight, while OrderTime and DueDate start at the current
    /// moment.
    /// </summary>
    public virtual DateTime OrderDate { get; set; } = DateTime.Now.Date;
    public virtual DateTime OrderTime { get; set; } = DateTime.Now;
    public virtual DateTime DueDate { get; set; } = DateTime.Now;
    public virtual DateTime? CompleteDateTime { get; set; }
    public virtual int NumberOfPeople { get; set; }
    public virtual decimal CurrencyEquivalent { get; set; }
    /// <summary>
    /// OrderTotal is a plain stored value and is not summed from the rows.
    /// </summary>
    public virtual decimal OrderTotal { get; set; }
    /// <summary>
    /// The net, gross and tax totals are the sums of the rows where they are loaded, and the stored values where
    /// they are not (a list reads the stored columns into an order without rows), so saving the order stores them.
    /// </summary>
    public virtual decimal OrderTotalNet { get => OrderItems?.Count > 0 ? OrderItems.Sum(o => o.TotalNet) : _orderTotalNet; set => _orderTotalNet = value; }
    public virtual decimal DiscountedMoney { get; set; }
    public virtual decimal TotalGross { get => OrderItems?.Count > 0 ? OrderItems.Sum(o => o.TotalGross) : _totalGross; set => _totalGross = value; }
    public virtual decimal TotalNetExcludingTax { get; set; }
    public virtual decimal TaxAmountTotal { get => OrderItems?.Count > 0 ? OrderItems.Sum(o => o.TaxAmount) : _taxAmountTotal; set => _taxAmountTotal = value; }
    /// <summary>
    /// The setters always write these fields, but the getters ignore them while rows exist: setting
    /// 100 on an order whose rows sum to 25 still reads back 25.
    /// </summary>
    private decimal _orderTotalNet, _totalGross, _taxAmountTotal;
    public virtual int TotalRecords { get; set; }
    public virtual bool IsDeleted { get; set; }
    public virtual string DeletedReason { get; set; }
    public virtual Kinds Kind { get; set; }
    public virtual OrderTypes OrderType { get; set; }
    public virtual Statuses Status { get; set; } = Statuses.New;
    /// <summary>
    /// Not mapped; it is the enum member's name, such as "New".
    /// </summary>
    public virtual string StatusDescrption { get { return Status.ToString(); } }
    public virtual InvoiceVO.Categories Category { get; set; } = InvoiceVO.Categories.None;

    public virtual OrderPropertiesVO OrderProperty { get; set; }
    public virtual BranchVO Branch { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual CurrencyVO Currency { get; set; }
    public virtual CustomerSupplierVO CustomerSupplier { get; set; }
    public virtual AccountVO AccountClient { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual RepresentativeVO Representative { get; set; }
    public virtual ContactVO ShippingAddress { get; set; }
    public virtual FloorPlanVO FloorPlan { get; set; }
    public virtual IList<OrderItemVO> OrderItems { get; set; } = new List<OrderItemVO>();
    public virtual IList<OrderCostCenterVO> OrderCostCenters { get; set; } = new List<OrderCostCenterVO>();
    public virtual IList<FollowupVO> OrderFollowups { get; set; } = new List<FollowupVO>();
    public virtual IList<ConditionVO> Conditions { get; set; }
    public virtual IList<FileVO> Files { get; set; }
}

public class OrderMap : EntityWithNameAndUserEditedCreatedDateMapping<OrderVO>
{
    public OrderMap()
    {
        Cache.NonStrictReadWrite();
        // A version column makes a save from a stale copy fail instead of overwriting a newer one.
        // DynamicUpdate writes only the columns that changed.
        OptimisticLock.Version().DynamicUpdate();
        Map(e => e.Code).Index("OrderVO_Code");
        Map(e => e.Number);
        Map(e => e.SpecialNumber);
        Map(e => e.BookNumber);
        Map(e => e.Document);
        // Notes are capped at 1500 characters in the column.
        Map(e => e.Note).Length(1500);
        Map(e => e.ClientName);
        Map(e => e.ClientPhone);
        // The index serves date-range queries on orders.
        Map(e => e.OrderDate).Index("OrderVO_OrderDate");
        Map(e => e.OrderTime);
        Map(e => e.DueDate);
        Map(e => e.CompleteDateTime);
        Map(e => e.NumberOfPeople);
        Map(e => e.CurrencyEquivalent);
        Map(e => e.OrderTotal);
        // The mapping reads the computed getter on save, so the stored total follows the rows when
        // they are loaded.
        Map(e => e.OrderTotalNet);
        Map(e => e.DiscountedMoney);
        Map(e => e.TotalGross);
        Map(e => e.TotalNetExcludingTax);
        Map(e => e.TaxAmountTotal);
        Map(e => e.IsDeleted);
        Map(e => e.DeletedReason);
        Map(e => e.Kind);
        Map(e => e.OrderType);
        Map(e => e.Status);
        Map(e => e.Category);
        Map(e => e.IsOnHold);
        // An order must have a property, and that property is fetched with the order.
        References(e => e.OrderProperty, "OrderProperty").Not.Nullable().Not.LazyLoad().Cascade.None();
        References(e => e.Branch, "Branch").Cascade.None();
        References(e => e.Store, "Store").Cascade.None();
        References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
        References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
        References(e => e.AccountClient, "AccountClient").Cascade.None();
        References(e => e.CostCenter, "CostCenter").Cascade.None();
        References(e => e.Representative, "Representative").Cascade.None();
        // Cascade.All saves the shipping contact with the order and deletes it with the order.
        References(e => e.ShippingAddress, "ShippingAddress").Cascade.All();
        References(e => e.FloorPlan, "FloorPlan").Cascade.None();
        // Rows are inverse, so each row's OrderParent sets the key. BatchSize loads the rows of up
        // to 256 orders in one query when several orders are read.
        HasMany(e => e.OrderItems).KeyColumn("OrderParent").Cascade.AllDeleteOrphan().Inverse().BatchSize(256);
        HasMany(e => e.OrderCostCenters).KeyColumn("OrderParent").Cascade.AllDeleteOrphan().Inverse();
        // Follow-ups join on the OrderVO column, not on OrderParent.
        HasMany(e => e.OrderFollowups).KeyColumn("OrderVO").Cascade.AllDeleteOrphan().Inverse();
        // Conditions and files are not inverse, so NHibernate writes their key from the order.
        // These lists start null on a new order, unlike the other collections.
        HasMany(e => e.Conditions).KeyColumn("OrderParent").Cascade.AllDeleteOrphan();
        HasMany(e => e.Files).KeyColumn("OrderParent").Cascade.AllDeleteOrphan();
    }
}
