/*
 * Holds one item's stock movement line, with dated in and out quantities plus balance quantity and
 * total. It also holds two searches: one unpaged by item and store, and one paged over many item
 * codes with before and after balance flags.
 */
namespace DTO.Models.Store
{
    public class InvoiceItemMovementDTO : BaseDTO
    {
        public DateTime MovementDate { get; set; }
        public ItemDTO Item { get; set; }
        public decimal MainQuantityIn { get; set; }
        public decimal MainQuantityOut { get; set; }
        public decimal MainQuantityBalance { get; set; }
        public decimal BalanceTotal { get; set; }
    }

    public class InvoiceItemMovementSearch : SearchBaseWithDate
    {
        public string ItemCode { get; set; }
        public string StoreCode { get; set; }
    }

    public class InvoiceGeneralInventorySearch : SearchPagedBaseWithDate
    {
        public IList<string> ItemCodeList { get; set; } = new List<string>();
        public string StoreCode { get; set; }
        public bool BalanceBefore { get; set; }
        public bool BalanceAfter { get; set; }
    }
}
