/*
 * Carries one validation failure: property name, message and numeric code.
 */
namespace Data.VO.Commons
{
    public class ValidationError
    {
        public string PropertyName { get; set; }

        public string ErrorMessage { get; set; }

        public int ErrorCode { get; set; }

    }
}
