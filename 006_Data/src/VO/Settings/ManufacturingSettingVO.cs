using Data.Mapping;

namespace Data.VO.Settings
{
    public class ManufacturingSettingVO : AppBaseEntity
    {
    }

    public class ManufacturingSettingMap : EntityWithNameMapping<ManufacturingSettingVO>
    {
        public ManufacturingSettingMap()
        {
        }
    }
}
