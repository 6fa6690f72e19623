/*
 * Places a user in an order property's approval chain. SequenceOrder sets each approver's
 * position.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>An approver in the approval chain of an order property, in SequenceOrder.</summary>
public class OrderPropertyFollowupVO : AppBaseEntity
{
    /// <summary>
    /// Approvers are taken in the order of this number, lowest first.
    /// </summary>
    public virtual int SequenceOrder { get; set; }
    public virtual UserVO Approver { get; set; }
    public virtual OrderPropertiesVO OrderProperty { get; set; }
}

public class OrderPropertyFollowupMap : EntityWithIdMapping<OrderPropertyFollowupVO>
{
    public OrderPropertyFollowupMap()
    {
        Map(e => e.SequenceOrder);
        // The approver is fetched with the row.
        References(e => e.Approver, "Approver").Not.LazyLoad().Cascade.None();
        References(e => e.OrderProperty, "OrderProperty").Not.Nullable();
    }
}
