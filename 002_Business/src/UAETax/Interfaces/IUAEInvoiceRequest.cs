/*
 * A complete invoice to send: identity, issue date and time as text, type and currency codes, both
 * parties, lines, totals and tax summary.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEInvoiceRequest
{
    string InvoiceId { get; set; }
    string IssueDate { get; set; }
    string IssueTime { get; set; }
    string InvoiceTypeCode { get; set; }
    string CurrencyCode { get; set; }

    IUAEParty Supplier { get; set; }
    IUAEParty Customer { get; set; }

    List<IUAEInvoiceLine> Lines { get; set; }
    IUAEMonetaryAmounts Totals { get; set; }
    IUAETaxSummary Tax { get; set; }
}
