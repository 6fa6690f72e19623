namespace Data.Search.Store;

public class ShelfQuantitySH
{
}
