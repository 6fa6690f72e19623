/*
 * Result of an invoicing call: success flag, reference, status, raw response text, error code and
 * error text.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEInvoicingResult
{
    bool Success { get; set; }
    string ReferenceId { get; set; }
    string Status { get; set; }
    string RawResponse { get; set; }
    string ErrorCode { get; set; }
    string Error { get; set; }
}
