/*
 * Defines an audited attendance day that records a date, the month number, the weekday and a day
 * kind, belongs to an attendance year and owns a list of time entries, together with its Fluent
 * NHibernate mapping. The mapping stores the scalar fields, requires the year reference and loads
 * a day's times eagerly, ordered by their LogIn column.
 */
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Data.DAO.Commons;
using Data.Mapping;
using Data.VO.Resources;


namespace Data.VO.HR.Attendance
{
    [Audited]
    public class AttendanceDayVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("WorkingDay")]
            WorkingDay,
            [DescriptionResourceKey("Weekend")]
            Weekend,
            [DescriptionResourceKey("Holiday")]
            Holiday,
            [DescriptionResourceKey("DayOff")]
            DayOff,
            [DescriptionResourceKey("VacationDay")]
            VacationDay
        }
        /// <summary>
        /// Defaults to the date part of the local clock when the object is built, so a new day
        /// starts at midnight of today.
        /// </summary>
        public virtual DateTime AttendanceDate { get; set; } = DateTime.Now.Date;
        public virtual int MonthNumber { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual DayOfWeek DayOfWeek { get; set; }

        public virtual AttendanceYearVO AttendanceYear { get; set; }

        public virtual IList<AttendanceTimeVO> AttendanceTimes { get; set; }
    }
    public class AttendanceDayMap : Data.Mapping.EntityWithNameMapping<AttendanceDayVO>
    {
        public AttendanceDayMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.AttendanceDate);
            Map(e => e.Kind);
            Map(e => e.MonthNumber);
            Map(e => e.DayOfWeek);
            // The year must be set before saving, and with no cascade, saving a day never inserts
            // or updates its year.
            References(x => x.AttendanceYear, "AttendanceYear").Not.Nullable().Cascade.None().Index("AttendanceYear_AttendanceDay");
            // Inverse makes each time entry own the AttendanceDay key; AllDeleteOrphan deletes
            // times removed from this list or belonging to a deleted day.
            HasMany(e => e.AttendanceTimes).KeyColumn("AttendanceDay").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(1095).OrderBy("LogIn");
        }
    }
}
