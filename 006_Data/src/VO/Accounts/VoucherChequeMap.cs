using Data.Mapping;

namespace Data.VO.Accounts
{
    public class VoucherChequeMap : EntityWithNameAndUserEditedCreatedDateMapping<VoucherChequeVO>
    {
        public VoucherChequeMap()
        {
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.BankName);
            Map(e => e.ChequeNumber);
            Map(e => e.ChequeDate);
            Map(e => e.LocalAmount);
            Map(e => e.MainAmount);
            Map(e => e.OtherAmount);
            Map(e => e.AmountPaid);
            Map(e => e.AmountLeft);
            Map(e => e.Discount);
            Map(e => e.ItemOrder);
            Map(e => e.LastVoucherDate);
            Map(e => e.chequeStatus);
            Map(e => e.IsDeleted);
            References(e => e.Bank, "Bank").Cascade.None();
            References(e => e.Classification, "Classification").Cascade.None();
            References(e => e.VoucherMain, "VoucherMain").Index("VoucherChequeVO_VoucherMain").Cascade.None();
            // The vouchers that collect the cheque refer to it through their Cheque column; they
            // are saved with the cheque (the voucher save leaves cheque vouchers to it).
            HasMany(e => e.Vouchers).KeyColumn("Cheque").Inverse().Cascade.All().OrderBy("VoucherDate");
        }
    }
}
