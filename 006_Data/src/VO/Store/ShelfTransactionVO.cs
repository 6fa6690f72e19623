using Data.Mapping;

namespace Data.VO.Store;

/// <summary>
/// The shelves an invoice row's quantity is taken from or put on, spread over the shelves that
/// hold the item in the store.
/// </summary>
public class ShelfTransactionVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual decimal UnallocatedQuantity { get; set; }
    /// <summary>Not stored: the item's balance in the store when the transaction was set up.</summary>
    public virtual decimal Balance { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual StoreVO Store { get; set; }
    public virtual IList<ShelfTransactionItemVO> ShelfTransactionItemList { get; set; } = new List<ShelfTransactionItemVO>();
}

/// <summary>The part of a shelf transaction that falls on one shelf.</summary>
public class ShelfTransactionItemVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual decimal AvailableQuantity { get; set; }
    public virtual StoreVO Shelf { get; set; }
    public virtual ShelfTransactionVO ShelfTransaction { get; set; }
}

public class ShelfTransactionMap : EntityWithIdMapping<ShelfTransactionVO>
{
    public ShelfTransactionMap()
    {
        Map(e => e.Quantity);
        Map(e => e.UnallocatedQuantity);
        References(e => e.Item, "Item").Cascade.None();
        References(e => e.Store, "Store").Cascade.None();
        HasMany(e => e.ShelfTransactionItemList).KeyColumn("ShelfTransaction").Cascade.AllDeleteOrphan().Not.LazyLoad();
    }
}

public class ShelfTransactionItemMap : EntityWithIdMapping<ShelfTransactionItemVO>
{
    public ShelfTransactionItemMap()
    {
        Map(e => e.Quantity);
        Map(e => e.AvailableQuantity);
        References(e => e.Shelf, "Shelf").Not.Nullable().Cascade.None();
    }
}
