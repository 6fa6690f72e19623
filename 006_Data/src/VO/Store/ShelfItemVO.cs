using Data.Mapping;

namespace Data.VO.Store;

/// <summary>An item's quantity on a shelf; one row a shelf and item.</summary>
public class ShelfItemVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual StoreVO Shelf { get; set; }
}

public class ShelfItemMap : EntityWithIdMapping<ShelfItemVO>
{
    public ShelfItemMap()
    {
        Map(e => e.Quantity);
        References(e => e.Item, "Item").Not.Nullable().Cascade.None();
        References(e => e.Shelf, "Shelf").Not.Nullable().Cascade.None();
    }
}
