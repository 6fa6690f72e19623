/*
 * Result of invoice validation: a validated flag and error text.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEValidateResponse
{
    bool Validated { get; set; }
    string Error { get; set; }
}
