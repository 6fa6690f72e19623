/*
 * Outcome of a call: a success flag, a message and details.
 */
namespace Business.UAETax.Interfaces;
public interface IUAEError
{
    bool Success { get; set; }
    string Message { get; set; }
    string Details { get; set; }
}
