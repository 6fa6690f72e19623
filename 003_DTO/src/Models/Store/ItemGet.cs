/*
 * Request for a single item; it adds nothing to GetBase.
 */
namespace DTO.Models.Store
{
    public class ItemGet : GetBase
    {

    }
}
