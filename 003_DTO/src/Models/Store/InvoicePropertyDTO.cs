/*
 * Invoice property output model: the base's names plus a string Code.
 */
namespace DTO.Models.Store
{
    public class InvoicePropertyDTO : DTOBaseWithName, DTOBaseCode
    {
        public string Code { get; set; }
    }

}
