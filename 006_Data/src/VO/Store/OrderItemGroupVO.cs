/*
 * Joins an order property to one store record held as ItemGroup. Both references are required and
 * eager, and the OrderProperty column is indexed so all groups of one property can be found
 * quickly.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store;

public class OrderItemGroupVO : AppBaseEntity
{
    public virtual OrderPropertiesVO OrderProperty { get; set; }
    public virtual StoreVO ItemGroup { get; set; }
}

public class OrderItemGroupMap : EntityWithIdMapping<OrderItemGroupVO>
{
    public OrderItemGroupMap()
        : base()
    {
        References(x => x.OrderProperty, "OrderProperty").Not.LazyLoad().Not.Nullable().Index("OrderPropertyIndex");
        References(x => x.ItemGroup, "ItemGroup").Not.LazyLoad().Not.Nullable();
    }
}
