using Data.VO.Store;

namespace Data.Services.Inventory
{
    /// <summary>
    /// Carries a code-based item lookup.
    /// </summary>
    public class InventoryRequestItem
    {
        /// <summary>
        /// Mã vật tư hàng hóa (Có thể mã vạch, mã nhanh hay mã chính).
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Item has no initializer, so it stays null until set.
        /// </summary>
        public ItemVO Item { get; set; }
        public ItemAttributeVO SecondaryUnit { get; set; }
        public StoreVO MainStore { get; set; }
        public InventoryVO.Kinds Kind { get; set; }
        public ItemVO.Filters Filter { get; set; }
    }
}
