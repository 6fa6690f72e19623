using DTO.Models.Accounts;
using DTO.Models.Base;

namespace DTO.Models.Accounts
{
    /// <summary>
    /// Edit input like the add model, but inheriting DTOBase so the edited item can be identified.
    /// </summary>
    public class VoucherItemEdit : DTOBase
    {
		public virtual string? Note { get; set; }
		public virtual decimal InputDebit { get; set; }
		public virtual decimal InputCredit { get; set; }
		public virtual string? CustomerSupplierCode { get; set; }
		public virtual long AccountNumber { get; set; }

	}
}
