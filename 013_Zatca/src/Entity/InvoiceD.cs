namespace Zatca.Entity
{
    /// <summary>
    /// One line of the e-invoice; the numbers are held as text, as ZATCAInvoiceMap writes them.
    /// </summary>
    public class InvoiceD
    {
        public string ItemName { get; set; }
        public string Quantity { get; set; }
        public string ItemPrice { get; set; }
        public string TaxAmount { get; set; }
        public string TotalNet { get; set; }
        public string PercentageTax { get; set; }
        /// <summary>Empty means standard rated ("S").</summary>
        public string TaxCategory { get; set; }
        public string DiscountedMoney { get; set; }
    }
}
