using Data.Mapping;

namespace Data.VO.IIS
{
    public class AppSettingsVO : AppBaseEntity
    {
    }

    public class AppSettingsMap : EntityWithNameMapping<AppSettingsVO>
    {
        public AppSettingsMap()
        {
        }
    }
}
