/*
 * Client identifiers and secret sent to obtain a token.
 */
namespace Business.UAETax.Interfaces;



public interface IUAEInvoicingTokenRequest
{
    string clientId { get; set; }
    string clientSecret { get; set; }
    string clientUUID { get; set; }
}
