namespace Data.VO.Store.StockTransfer;

/// <summary>
/// Not stored: one row of request tracking, a requested row with the order row or the stock
/// transfer row that fulfils it.
/// </summary>
public class RequestTrackingVO
{
    public OrderItemVO RequestItemSource { get; set; }
    public OrderItemVO OrderItem { get; set; }
    public StockTransferItemVO StockTransferItem { get; set; }
}
