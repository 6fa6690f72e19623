using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.RealEstate
{
    /// <summary>Links a lease to one of its vouchers, as LeaseInvoiceVO does for invoices.</summary>
    public class LeaseVoucherVO : AppBaseEntity
    {
        public virtual LeaseVO LeaseParent { get; set; }
        public virtual VoucherVO Voucher { get; set; }
    }

    public class LeaseVoucherMap : EntityWithIdMapping<LeaseVoucherVO>
    {
        public LeaseVoucherMap()
        {
            References(x => x.LeaseParent, "LeaseParent").Cascade.None().Not.Nullable().Index("LeaseVoucher_LeaseParent");
            References(x => x.Voucher, "Voucher").Cascade.None().Not.LazyLoad().Not.Nullable();
        }
    }
}
