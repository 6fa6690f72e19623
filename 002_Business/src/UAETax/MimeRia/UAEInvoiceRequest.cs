/*
 * Gathers the data for one invoice: its identifiers, the issue date and time as text, type and
 * currency codes with defaults, supplier and customer parties, the lines, totals and tax summary;
 * Lines starts as an empty list, not null.
 */
using Business.UAETax.Interfaces;
using System.Collections.Generic;

namespace Business.UAETax.MimeRia
{
    public class UAEInvoiceRequest : IUAEInvoiceRequest
    {
        public string InvoiceId { get; set; }
        public string IssueDate { get; set; }
        public string IssueTime { get; set; }
        public string InvoiceTypeCode { get; set; } = "380"; // Standard tax invoice
        public string CurrencyCode { get; set; } = "AED";

        public IUAEParty Supplier { get; set; }
        public IUAEParty Customer { get; set; }

        public List<IUAEInvoiceLine> Lines { get; set; } = new();

        public IUAEMonetaryAmounts Totals { get; set; }
        public IUAETaxSummary Tax { get; set; }
    }

}
