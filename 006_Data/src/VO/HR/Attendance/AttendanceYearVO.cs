using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// A calendar year of attendance days, each with its kind and default times; audited.
    /// </summary>
    [Audited]
    public class AttendanceYearVO : AppBaseEntityWithCode
    {
        public virtual int Year { get; set; }

        public virtual IList<AttendanceDayVO> AttendanceDays { get; set; }
    }

    public class AttendanceYearMap : Data.Mapping.EntityWithNameMapping<AttendanceYearVO>
    {
        public AttendanceYearMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Year);
            // The days are owned by the year and load with it in date order.
            HasMany(e => e.AttendanceDays).KeyColumn("AttendanceYear").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(366).OrderBy("AttendanceDate");
        }
    }
}
