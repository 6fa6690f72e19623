/*
 * Input for editing an item. It has the same item fields as ItemAdd but inherits from the edit
 * base.
 */
namespace DTO.Models.Store
{
    public class ItemEdit : EditBaseWithName
    {
        public string Code { get; set; }
        public string Number { get; set; }
        public string ItemGroupCode { get; set; }
        public decimal SalePrice { get; set; }


        public string Description { get; set; }
    }
}
