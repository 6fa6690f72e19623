using Data.Mapping;

namespace Data.VO.Store;

/// <summary>
/// How much of an item's balance in a store is allocated to each shelf of that store.
/// </summary>
public class ShelfQuantityVO : AppBaseEntityWithCode
{
    public virtual ItemVO Item { get; set; }
    public virtual StoreVO Store { get; set; }
    /// <summary>Not stored: the item's balance in the store, filled when the record is opened.</summary>
    public virtual decimal Balance { get; set; }
    public virtual IList<ShelfQuantityItemVO> ShelfQuantityItemList { get; set; } = new List<ShelfQuantityItemVO>();
}

public class ShelfQuantityMap : EntityWithUserEditedCreatedDateMapping<ShelfQuantityVO>
{
    public ShelfQuantityMap()
    {
        Map(e => e.Code).Index("ShelfQuantityVO_Code");
        Map(e => e.Number);
        References(e => e.Item, "Item").Not.Nullable().Cascade.None();
        References(e => e.Store, "Store").Not.Nullable().Cascade.None();
        HasMany(e => e.ShelfQuantityItemList).KeyColumn("ShelfQuantity").Cascade.AllDeleteOrphan().Inverse().Not.LazyLoad();
    }
}
