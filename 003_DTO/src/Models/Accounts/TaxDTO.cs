/*
 * Carries a tax to the API: its code, kind and percentage on top of DTOBaseWithName's members.
 */
using Data.VO.Accounts;

namespace DTO.Models.Accounts
{
    public class TaxDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public TaxVO.TaxKinds TaxKind { get; set; }
        public decimal PercentageTax { get; set; }
    }
}
