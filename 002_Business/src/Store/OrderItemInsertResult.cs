/*
 * Reports the outcome of an order-item insertion: success flag, next row handle, count, last item,
 * warning and resulting rows.
 */
using System.Collections.Generic;
using Data.VO.Store;

namespace Business.Store
{
    public sealed class OrderItemInsertResult
    {
        public bool Success { get; set; } = true;
        public int NextRowHandle { get; set; }
        public int InsertedItemsCount { get; set; }
        public ItemVO LastInsertedItem { get; set; }
        public ItemAttributeVO SecondaryUnit { get; set; }
        public string Warning { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public IList<OrderItemVO> OrderItems { get; set; } = new List<OrderItemVO>();
    }
}
