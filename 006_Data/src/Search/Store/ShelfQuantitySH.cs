namespace Data.Search.Store;

/// <summary>The filter of the shelf quantity list: items, shelves and stores, each empty for all.</summary>
public class ShelfQuantitySH
{
    public List<Guid> ItemIdList { get; set; } = new List<Guid>();
    public List<Guid> ShelfIdList { get; set; } = new List<Guid>();
    public List<Guid> StoreIdList { get; set; } = new List<Guid>();
}
