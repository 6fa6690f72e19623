/*
 * Token returned by authentication, with its lifetime, type and success flag.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEInvoicingTokenResult
{
    bool Success { get; set; }
    string Token { get; set; }
    int ExpiresIn { get; set; }
    string TokenType { get; set; } // Bearer
}
