/*
 * Maps the subscription dates and subscriber of an invoice row; both dates and both references may
 * be left empty.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>The subscription period and subscriber that a subscription item's invoice row sells.</summary>
public class InvoiceItemSubscriptionVO : AppBaseEntity
{
    public virtual DateTime? SubscriptionFromDate { get; set; }
    public virtual DateTime? SubscriptionToDate { get; set; }
    public virtual CustomerSupplierVO Subscriber { get; set; }
    public virtual InvoiceItemVO InvoiceItem { get; set; }
}

public class InvoiceItemSubscriptionMap : EntityWithIdMapping<InvoiceItemSubscriptionVO>
{
    public InvoiceItemSubscriptionMap()
    {
        Map(e => e.SubscriptionFromDate);
        Map(e => e.SubscriptionToDate);
        References(e => e.Subscriber, "Subscriber").Cascade.None();
        // No cascade is set here, but the invoice row cascades all operations to this record, so
        // it is saved and deleted with that row.
        References(e => e.InvoiceItem, "InvoiceItem").Cascade.None();
    }
}
