using Data.Mapping;

namespace Data.VO.Settings
{
    public class RealEstateSettingVO : AppBaseEntity
    {
    }

    public class RealEstateSettingMap : EntityWithNameMapping<RealEstateSettingVO>
    {
        public RealEstateSettingMap()
        {
        }
    }
}
