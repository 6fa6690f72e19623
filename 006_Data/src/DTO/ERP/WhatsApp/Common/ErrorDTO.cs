/*
 * Describes an error with a numeric code, message and details.
 */
namespace Data.DTO.ERP.WhatsApp.Common
{
    public class ErrorDTO
    {
        public int ErrorCode { get; set; }
        public string Message { get; set; }
        public string Details { get; set; }
    }
}
