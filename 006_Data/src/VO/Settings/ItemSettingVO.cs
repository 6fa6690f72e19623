using Data.Mapping;

namespace Data.VO.Settings
{
    public class ItemSettingVO : AppBaseEntity
    {
    }

    public class ItemSettingMap : EntityWithNameMapping<ItemSettingVO>
    {
        public ItemSettingMap()
        {
        }
    }
}
