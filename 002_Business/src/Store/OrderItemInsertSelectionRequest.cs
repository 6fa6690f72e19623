/*
 * Carries the order, its rows, current item, typed code and item filter passed to an insert
 * request's selection callbacks.
 */
using System.Collections.Generic;
using Data.VO.Store;

namespace Business.Store
{
    public sealed class OrderItemInsertSelectionRequest
    {
        public OrderVO Order { get; set; }
        public IList<OrderItemVO> OrderItems { get; set; }
        public ItemVO CurrentItem { get; set; }
        public string Code { get; set; }
        public ItemVO.Filters Filter { get; set; }
    }
}
