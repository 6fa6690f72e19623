/*
 * Tax for one category: taxable amount, tax amount and percent.
 */
namespace Business.UAETax.Interfaces;

public interface IUAETaxLine
{
    decimal TaxableAmount { get; set; }
    decimal TaxAmount { get; set; }
    decimal TaxPercent { get; set; }
    string TaxCategory { get; set; } // Standard, Zero Rated, Exempt
}
