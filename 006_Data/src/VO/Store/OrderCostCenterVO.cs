/*
 * Links an order to one cost center as an Envers-audited row. Neither reference cascades, so the
 * order and the cost center must be saved on their own, and only the cost center loads eagerly.
 */
using Data.Mapping;
using Data.VO.Accounts;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

[Audited]
public class OrderCostCenterVO : AppBaseEntity
{
    public virtual OrderVO OrderParent { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
}

public class OrderCostCenterMap : EntityWithIdMapping<OrderCostCenterVO>
{
    public OrderCostCenterMap()
        : base()
    {
        References(e => e.OrderParent, "OrderParent").Cascade.None();
        References(e => e.CostCenter, "CostCenter").Not.LazyLoad().Cascade.None();
    }
}
