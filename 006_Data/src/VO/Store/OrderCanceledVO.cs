/*
 * Defines a cancellation record for an order, together with its mapping. A new record starts with
 * the current time, the Canceled status and the Sale type, and each record must point to one
 * parent order.
 */
using Data.Mapping;

namespace Data.VO.Store;

public class OrderCanceledVO : AppBaseEntity
{
    public virtual DateTime Date { get; set; } = DateTime.Now;
    public virtual OrderVO.Statuses Status { get; set; } = OrderVO.Statuses.Canceled;
    public virtual string Code { get; set; }
    public virtual int Number { get; set; }
    public virtual string Reason { get; set; }
    public virtual OrderVO.OrderTypes Type { get; set; } = OrderVO.OrderTypes.Sale;
    public virtual OrderVO.Kinds Kind { get; set; }
    public virtual OrderVO OrderParent { get; set; }
}

public class OrderCanceledMap : EntityWithUserEditedCreatedDateMapping<OrderCanceledVO>
{
    public OrderCanceledMap()
        : base()
    {
        Map(e => e.Code);
        Map(e => e.Number);
        Map(e => e.Reason);
        Map(e => e.Date);
        Map(e => e.Status);
        Map(e => e.Kind);
        Map(e => e.Type);
        // Unique plus Not.Nullable makes OrderParent a required one-to-one link, so the generated
        // schema allows at most one cancellation row per order. Merge cascades merge operations
        // from this record to the parent order.
        References(x => x.OrderParent, "OrderParent").Not.LazyLoad().Cascade.Merge().Unique().Not.Nullable();
    }
}
