namespace Data.VO.Store.StockTransfer;

public class StockTransferPropertyVO : AppBaseEntity
{
}
