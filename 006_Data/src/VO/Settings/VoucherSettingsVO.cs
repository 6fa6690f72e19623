using Data.Mapping;

namespace Data.VO.Settings
{
    public class VoucherSettingsVO : AppBaseEntity
    {
    }

    public class VoucherSettingsMap : EntityWithNameMapping<VoucherSettingsVO>
    {
        public VoucherSettingsMap()
        {
        }
    }
}
