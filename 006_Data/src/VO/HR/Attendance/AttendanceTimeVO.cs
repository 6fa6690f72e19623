/*
 * Stores one default log-in and log-out pair of an attendance day, with its log type, and maps it
 * to its table with non-strict read-write second-level caching.
 */
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// A default log-in and log-out pair of one day of an attendance year; audited.
    /// </summary>
    [Audited]
    public class AttendanceTimeVO : AppBaseEntity
    {
        public virtual DateTime LogIn { get; set; }
        public virtual DateTime LogOut { get; set; }
        public virtual AttendanceEmployeeTimeVO.LogTypes LogType { get; set; }
        public virtual AttendanceDayVO AttendanceDay { get; set; }
    }

    public class AttendanceTimeMap : Data.Mapping.EntityWithIdMapping<AttendanceTimeVO>
    {
        public AttendanceTimeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.LogIn);
            Map(e => e.LogOut);
            Map(e => e.LogType);
            // Every pair must name its day. The key is indexed for lookups by day, and saving a
            // pair never saves the day.
            References(x => x.AttendanceDay, "AttendanceDay").Not.Nullable().Cascade.None().Index("AttendanceDay_AttendanceTime");
        }
    }
}
