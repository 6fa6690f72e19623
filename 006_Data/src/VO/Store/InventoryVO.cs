namespace Data.VO.Store;

/// <summary>The kinds of an inventory request: an opening stock, an entry or a goods receipt.</summary>
public class InventoryVO
{
    public enum Kinds { Start = 0, Entry, GRN }
}
