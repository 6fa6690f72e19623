using Data.Mapping;

namespace Data.VO.Settings
{
    /// <summary>Voucher settings, kept as a single row.</summary>
    public class VoucherSettingsVO : AppBaseEntity
    {
        /// <summary>Whether vouchers are posted when they are saved.</summary>
        public virtual bool IsPost { get; set; }
        /// <summary>Whether a voucher whose code is taken gets the next free code instead of being refused.</summary>
        public virtual bool NewGlNumberIfDoublicated { get; set; }
    }

    public class VoucherSettingsMap : EntityWithIdMapping<VoucherSettingsVO>
    {
        public VoucherSettingsMap()
        {
            Map(e => e.IsPost);
            Map(e => e.NewGlNumberIfDoublicated);
        }
    }
}
