using DTO.Models.Accounts;

namespace DTO.Models.Accounts
{
    /// <summary>
    /// Edit input like the add model, but inheriting BaseDTO so the edited item can be identified.
    /// </summary>
    public class VoucherItemEdit : BaseDTO
    {
		public virtual string? Note { get; set; }
		public virtual decimal InputDebit { get; set; }
		public virtual decimal InputCredit { get; set; }
		public virtual string? CustomerSupplierCode { get; set; }
		public virtual long AccountNumber { get; set; }

	}
}
