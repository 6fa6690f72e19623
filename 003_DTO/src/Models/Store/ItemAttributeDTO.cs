/*
 * Item attribute output model: the base's names plus an integer Code.
 */
namespace DTO.Models.Store
{
    public class ItemAttributeDTO : DTOBaseWithName
    {
        public virtual int Code { get; set; }
    }

}
