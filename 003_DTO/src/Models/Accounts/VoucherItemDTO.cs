
/*
 * Read model for a voucher line: note and debit/credit amounts, with the customer/supplier and
 * account carried as nested DTOs.
 */
namespace DTO.Models.Accounts
{
    public class VoucherItemDTO : BaseDTO
    {
		public virtual string? Note { get; set; }
		public virtual decimal InputDebit { get; set; }
		public virtual decimal InputCredit { get; set; }

		public virtual CustomerSupplierDTO CustomerSupplier { get; set; }
        public virtual AccountDTO Account { get; set; }
	}
}
