namespace Data.VO.Store.StockTransfer;

public class StockTransferItemVO : AppBaseEntity
{
}
