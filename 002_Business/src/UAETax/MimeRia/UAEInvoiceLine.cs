/*
 * Holds one invoice line's item, quantity, unit price, net amount, discount and tax figures as
 * plain settable values; nothing here computes one figure from the others or checks that they
 * agree.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEInvoiceLine : IUAEInvoiceLine
    {
        public string Id { get; set; }
        public string ItemName { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal NetAmount { get; set; }

        // Tax
        public decimal TaxAmount { get; set; }
        public decimal TaxPercent { get; set; }
        public string TaxCategory { get; set; } = "S";
        public decimal DiscountAmount { get; set; }
    }

}
