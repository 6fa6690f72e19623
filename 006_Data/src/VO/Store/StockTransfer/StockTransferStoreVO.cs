
/*
 * Links a stock transfer property to one pair of source and destination stores.
 */
namespace Data.VO.Store.StockTransfer;

public class StockTransferStoreVO : AppBaseEntity
{
    public virtual StockTransferPropertyVO StockTransferProperty { get; set; }

    public virtual StoreVO StoreFrom { get; set; }
    public virtual StoreVO StoreTo { get; set; }
}
