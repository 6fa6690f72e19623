namespace Data.VO.Store;

/// <summary>Not stored: a shopping list scanned from photos, turned into an invoice.</summary>
public class ShoppingListVO
{
    public IList<ShoppingListItemVO> Items { get; set; } = new List<ShoppingListItemVO>();
}

/// <summary>One scanned line of a shopping list and the item it is linked to, if any.</summary>
public class ShoppingListItemVO
{
    public string ScannedBarcode { get; set; }
    public string ItemName { get; set; }
    public decimal UnitPrice { get; set; }
    public decimal Quantity { get; set; }
    public ItemVO LinkedItem { get; set; }
}
