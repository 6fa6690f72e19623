using Data.Mapping;

namespace Data.VO.Settings
{
    public class HijriYearVO : AppBaseEntity
    {
    }

    public class HijriYearMap : EntityWithNameMapping<HijriYearVO>
    {
        public HijriYearMap()
        {
        }
    }
}
