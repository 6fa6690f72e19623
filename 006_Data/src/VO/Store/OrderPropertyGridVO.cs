/*
 * Holds one column setting of an order property's rows grid: the field it shows, whether it is
 * shown or read-only, its width and its position.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>A column of the order rows grid as an order property shows it.</summary>
public class OrderPropertyGridVO : AppBaseEntity
{
    /// <summary>
    /// FieldId names the grid field this setting applies to.
    /// </summary>
    public virtual string FieldId { get; set; }
    public virtual bool IsShow { get; set; }
    public virtual bool IsReadOnly { get; set; }
    public virtual int FieldWidth { get; set; }
    public virtual int SequenceOrder { get; set; }
    public virtual OrderPropertiesVO OrderProperty { get; set; }
}

public class OrderPropertyGridMap : EntityWithNameMapping<OrderPropertyGridVO>
{
    public OrderPropertyGridMap()
    {
        // Column settings are cached without locking, like their property.
        Cache.NonStrictReadWrite();
        Map(e => e.FieldId);
        Map(e => e.IsShow);
        Map(e => e.FieldWidth);
        Map(e => e.SequenceOrder);
        Map(e => e.IsReadOnly);
        // Unlike the cost center and follow-up rows, this reference is lazy and not marked
        // required.
        References(e => e.OrderProperty, "OrderProperty").LazyLoad();
    }
}
