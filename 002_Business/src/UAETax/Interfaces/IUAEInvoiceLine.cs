/*
 * One invoice line: item, quantity, unit price, net, discount and tax amounts, with the tax
 * percent and category.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEInvoiceLine
{
    string Id { get; set; }
    string ItemName { get; set; }
    decimal Quantity { get; set; }
    decimal UnitPrice { get; set; }
    decimal NetAmount { get; set; }
    decimal TaxAmount { get; set; }
    decimal TaxPercent { get; set; }
    string TaxCategory { get; set; }
    decimal DiscountAmount { get; set; }
}
