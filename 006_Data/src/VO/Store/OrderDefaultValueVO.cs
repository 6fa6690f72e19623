/*
 * Holds default values for one order property: a quantity and a price, plus the item, unit, store
 * and cost center to use. Every reference in the mapping is eager, so loading one default row also
 * loads each entity it points to.
 */
using Data.Mapping;
using Data.VO.Accounts;
using NHibernate.Envers.Configuration.Attributes;
using NHibernate.MultiTenancy;

namespace Data.VO.Store;

public class OrderDefaultValueVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual decimal ItemPrice { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual ItemAttributeVO Unit { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual CostCenterVO CostCenter { get; set; }
    public virtual OrderPropertiesVO OrderProperty { get; set; }
}

public class OrderDefaultValueMap : EntityWithIdMapping<OrderDefaultValueVO>
{
    public OrderDefaultValueMap()
        : base()
    {
        Map(e => e.Quantity);
        Map(e => e.ItemPrice);
        References(e => e.Item, "Item").Not.LazyLoad();
        References(e => e.Unit, "Unit").Not.LazyLoad();
        References(x => x.Store, "Store").Not.LazyLoad();
        References(x => x.CostCenter, "CostCenter").Not.LazyLoad();
        References(x => x.OrderProperty, "OrderProperty").Not.LazyLoad();
    }
}
