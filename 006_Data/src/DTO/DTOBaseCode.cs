/*
 * Contract for internal DTOs that carry a readable, writable string Code.
 */
namespace Data.DTO
{
    internal interface DTOBaseCode
    {
        string Code { get; set; }

    }
}
