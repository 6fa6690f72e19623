namespace Business.UAETax.Interfaces;
/// <summary>
/// Result of an invoice status lookup.
/// </summary>
public interface IUAEInvoiceStatusResponse
{
    bool Success { get; set; }
}
