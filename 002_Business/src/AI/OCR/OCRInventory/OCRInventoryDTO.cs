/*
 * Shapes of the OCR results for invoices and orders, each deriving from OCRDTOBase, with nullable
 * fields for values the OCR may not find. Each header DTO carries a list of line DTOs.
 */
namespace Business.AI.OCR.OCRInventory
{
    internal class OCRInvoiceDTO : OCRDTOBase
    {
        public string InvoiceNumber { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public string SupplierName { get; set; }
        public string SupplierTaxCode { get; set; }
        public string CurrencyCode { get; set; }
        public decimal? Total { get; set; }
        public decimal? Subtotal { get; set; }
        public decimal? TaxTotal { get; set; }
        public string InvoiceNote { get; set; }
        /// <summary>
        /// BindInvoice reads only the date, the note and each line's code, quantity, price and raw
        /// text.
        /// </summary>
        public IList<OCRInvoiceItemDTO> InvoiceItemList { get; set; }
    }

    internal class OCRInvoiceItemDTO : OCRDTOBase
    {
        /// <summary>
        /// Becomes the invoice row's Note.
        /// </summary>
        public string RawLineText { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? ItemPrice { get; set; }
        public decimal? LineTotal { get; set; }
        public decimal? LineTax { get; set; }
        public double? Confidence { get; set; }
    }

    internal class OCROrderDTO : OCRDTOBase
    {
        public DateTime? OrderDate { get; set; }
        public string OrderNote { get; set; }
        /// <summary>
        /// BindOrder iterates this list and uses each line's RawLineText, not Note, as the row's
        /// note.
        /// </summary>
        public IList<OCROrderItemDTO> OrderItemList { get; set; }
    }

    internal class OCROrderItemDTO : OCRDTOBase
    {
        public string RawLineText { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? ItemPrice { get; set; }
        public string Note { get; set; }
    }
}
