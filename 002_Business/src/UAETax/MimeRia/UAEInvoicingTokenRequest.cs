/*
 * Holds the three client credentials for a token request: an id, a secret and a UUID.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEInvoicingTokenRequest : IUAEInvoicingTokenRequest
    {
        public string  clientId { get; set; }
        public string  clientSecret { get; set; }
        public string  clientUUID { get; set; }
    }

}
