/*
 * Holds only an item group code and has no base class.
 */
namespace DTO.Models.Store
{
    public class ItemNew
    {


        public string ItemGroupCode { get; set; }
    }
}
