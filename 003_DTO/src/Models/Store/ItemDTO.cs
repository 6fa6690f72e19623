/*
 * Item output model. ItemGroup is a nested StoreDTO, and TotalBalance starts at zero when nothing
 * sets it.
 */
namespace DTO.Models.Store
{
    public class ItemDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public string Number { get; set; }
        public decimal SalePrice { get; set; }


        public string Description { get; set; }

        public virtual decimal TotalBalance { get; set; } = 0;

        public StoreDTO ItemGroup { get; set; }


    }
}
