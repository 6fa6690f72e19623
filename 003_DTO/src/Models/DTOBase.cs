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

    /// <summary>
    /// Reply of an add, edit or delete: the business layer's message and the record as it stands.
    /// </summary>
    public class ResponseDTO
    {
        public string Message { get; set; }
        public object Model { get; set; }
    }
    public class AddBase
    {
    }
    public class AddBaseWithName : AddBase
    {
        public string LocalName { get; set; }
        public string EnglishName { get; set; }
    }
    public class UserLoginDTO
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
    public class UserBasicDTO : DTOBaseWithName
    {
        public string UserName { get; set; }
        public string Message { get; set; }
        public int Fraction { get; set; }
    }
}
