/*
 * Contract for internal DTOs holding both a string Code and an integer Number.
 */
namespace Data.DTO
{
    internal interface DTOBaseCodeNumber
    {
        string Code { get; set; }
        int Number { get; set; }
    }
}
