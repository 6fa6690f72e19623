/*
 * Reports an invoicing call's outcome: a success flag, reference and status, the raw response
 * text, and an error code with its message.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEInvoicingResult : IUAEInvoicingResult
    {
        public bool Success { get; set; }
        public string ReferenceId { get; set; }
        public string Status { get; set; }
        public string RawResponse { get; set; }
        public string ErrorCode { get; set; }
        public string Error { get; set; }
    }

}
