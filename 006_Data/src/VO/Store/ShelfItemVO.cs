namespace Data.VO.Store;

/// <summary>Not stored: one row of a shelf-quantity list, an item's quantity on a shelf.</summary>
public class ShelfItemVO : AppBaseEntity
{
    public virtual decimal Quantity { get; set; }
    public virtual ItemVO Item { get; set; }
    public virtual StoreVO Shelf { get; set; }
}
