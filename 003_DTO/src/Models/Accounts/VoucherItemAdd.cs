/*
 * Input for creating a voucher line, pointing to its account by number and its customer/supplier
 * by code.
 */
namespace DTO.Models.Accounts
{
    public class VoucherItemAdd
    {
		public virtual string? Note { get; set; }
		public virtual decimal InputDebit { get; set; }
		public virtual decimal InputCredit { get; set; }
		public virtual string? CustomerSupplierCode { get; set; }
		public virtual long AccountNumber { get; set; }

	}
}
