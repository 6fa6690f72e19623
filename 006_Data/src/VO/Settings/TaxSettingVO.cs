using Data.Mapping;

namespace Data.VO.Settings
{
    public class TaxSettingVO : AppBaseEntity
    {
    }

    public class TaxSettingMap : EntityWithNameMapping<TaxSettingVO>
    {
        public TaxSettingMap()
        {
        }
    }
}
