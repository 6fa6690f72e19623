namespace DTO.Models
{
    /// <summary>
    /// Shape for DTOs that carry only a Code.
    /// </summary>
    interface DTOBaseCode
    {
        string Code { get; set; }
    }

    /// <summary>
    /// Shape for DTOs that carry a Code plus a Number.
    /// </summary>
    interface DTOBaseCodeNumber
    {
        string Code { get; set; }
        int Number { get; set; }
    }

}
