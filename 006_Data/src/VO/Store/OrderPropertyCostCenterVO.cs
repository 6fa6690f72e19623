/*
 * Links an order property to a cost center its orders use. The link must belong to a property and
 * is written through that property's owned collection.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Store;

/// <summary>A cost center an order property puts in its orders.</summary>
public class OrderPropertyCostCenterVO : AppBaseEntity
{
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual OrderPropertiesVO OrderProperty { get; set; }
}

public class OrderPropertyCostCenterMap : EntityWithIdMapping<OrderPropertyCostCenterVO>
{
    public OrderPropertyCostCenterMap()
    {
        // The cost center is fetched with the row, so its name can be shown without another query.
        References(e => e.CostCenter, "CostCenter").Not.LazyLoad().Cascade.None();
        // Required, because the property's collection is inverse and relies on this column for its
        // key.
        References(e => e.OrderProperty, "OrderProperty").Not.Nullable();
    }
}
