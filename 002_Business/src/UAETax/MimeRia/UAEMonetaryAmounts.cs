/*
 * Holds an invoice's document totals: the amounts excluding and including tax, total allowances
 * and the payable amount.
 */
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia
{
    public class UAEMonetaryAmounts : IUAEMonetaryAmounts
    {
        public decimal TaxExclusiveAmount { get; set; }
        public decimal TaxInclusiveAmount { get; set; }
        public decimal AllowanceTotal { get; set; }
        public decimal PayableAmount { get; set; }
    }
}
