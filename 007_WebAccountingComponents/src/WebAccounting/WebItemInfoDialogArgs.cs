/*
 * Holds an item and a quantity that only this assembly can set.
 */
namespace WebAccounting
{
    public class WebItemInfoDialogArgs
    {
        public Data.VO.Store.ItemVO Item { get; internal set; }
        public decimal Quantity { get; internal set; }

    }

}
