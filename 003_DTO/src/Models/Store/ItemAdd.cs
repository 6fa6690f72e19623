/*
 * Input for creating an item: names from the base plus code, number, group code, sale price and
 * description.
 */
namespace DTO.Models.Store
{
    public class ItemAdd: AddBaseWithName
    {

        public string Code { get; set; }
        public string Number { get; set; }
        public string ItemGroupCode { get; set; }
        public decimal SalePrice { get; set; }


        public string Description { get; set; }


    }
}
