/*
 * Holds an authentication outcome: a success flag, the token with its lifetime value, type and
 * scope, the raw response text and any error message.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEInvoicingTokenResult : IUAEInvoicingTokenResult
    {
        public bool Success { get; set; }
        public string Token { get; set; }
        public int ExpiresIn { get; set; }
        public string TokenType { get; set; }
        public string Scope { get; set; }
        public string RawResponse { get; set; }
        public string Error { get; set; }
    }

}
