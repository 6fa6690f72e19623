/*
 * Bundles what an order-item insertion needs: the target order and its current rows, the quantity,
 * price and row handle to use, store, tax and invoice settings, and caller-supplied callbacks for
 * choosing items or a parent row, notifying and playing a sound. It holds no logic of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;

namespace Business.Store
{
    public sealed class OrderItemInsertRequest
    {
        public OrderVO Order { get; set; }
        public IList<OrderItemVO> OrderItems { get; set; }
        /// <summary>
        /// Quantity starts at one when the caller leaves it unset.
        /// </summary>
        public decimal ItemQuantity { get; set; } = decimal.One;
        public decimal ItemPrice { get; set; }
        public int RowHandle { get; set; }
        public ItemAttributeVO SecondaryUnit { get; set; }
        public StoreVO MainStore { get; set; }
        public TaxVO TaxDefault { get; set; }
        public bool IsTaxable { get; set; }
        public string Code { get; set; }
        public InvoiceSettingsVO InvoiceSettings { get; set; }

        public ItemVO Item { get; set; }
        public Func<OrderItemInsertSelectionRequest, Task<IList<ItemVO>>> SelectItemsAsync { get; set; }
        public Func<OrderItemInsertSelectionRequest, Task<OrderItemVO>> SelectParentOrderItemAsync { get; set; }
        public Func<string, Task> NotifyAsync { get; set; }
        public Action PlaySoundItemInsert { get; set; }

    }
}
