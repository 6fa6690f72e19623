using System;
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.VO.Store;

namespace Data.Services.Inventory
{
    /// <summary>
    /// Model cho lệnh thêm mới nguyên vật liệu vào kho.
    /// </summary>
    public class InventoryRequestInsertItem 
    {
        /// <summary>
        /// ItemList starts as an empty list, so callers can add to it or enumerate it without a
        /// null check.
        /// </summary>
        public IList<ItemVO> ItemList { get; set; } = new List<ItemVO>();

        public object Model { get; set; }

        /// <summary>
        /// Vị trí nhập hiện thời.
        /// </summary>
        public int RowIndex { get; set; }
        /// <summary>
        /// Mã vật tư hàng hóa (Có thể mã vạch, mã nhanh hay mã chính).
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Hàng hóa được chuyển từ đơn hàng qua.
        /// </summary>
        public bool IsConvertFromOrder { get; set; }

        public decimal ItemPrice { get; set; }

        public decimal ItemQuantity { get; set; }
        public InventoryVO.Kinds Kind { get; set; }
        public StoreVO MainStore { get; set; }
        public ItemAttributeVO SecondaryUnit { get; set; }

        public TaxVO TaxDefault { get; set; }
        public bool IsTaxable { get; set; }

        /// <summary>
        ///  được lưu trữ khi nhập liệu.
        /// </summary>
        public int RowHandle { get; set; }
        /// <summary>
        /// Messages raised here go back to the screen, with this request as the sender.
        /// </summary>
        public event EventHandler<string> OnMessage;
        public void Notify(string message)
        {
            // With no subscriber, Notify does nothing instead of throwing.
            OnMessage?.Invoke(this, message);
        }
    }
}
