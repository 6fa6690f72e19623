using Data.Mapping;

namespace Data.VO.Settings
{
    /// <summary>
    /// A Hijri year record, found by its year number.
    /// </summary>
    public class HijriYearVO : AppBaseEntity
    {
        public virtual int HijriYear { get; set; }
    }

    public class HijriYearMap : EntityWithNameMapping<HijriYearVO>
    {
        public HijriYearMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.HijriYear).Unique();
        }
    }
}
