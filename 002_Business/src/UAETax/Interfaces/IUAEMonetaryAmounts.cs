/*
 * Invoice totals before and after tax, allowances and the payable amount.
 */
namespace Business.UAETax.Interfaces;

public interface IUAEMonetaryAmounts
{
    decimal TaxExclusiveAmount { get; set; }
    decimal TaxInclusiveAmount { get; set; }
    decimal AllowanceTotal { get; set; }
    decimal PayableAmount { get; set; }
}
