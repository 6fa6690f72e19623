/*
 * Maps the per-day attendance entity with Fluent NHibernate: a date and kind column, an optional
 * link to an attendance day, a required link to the employee-year it belongs to, and an eagerly
 * loaded, log-in-ordered list of time entries that the day owns.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR.Attendance;
using FluentNHibernate.Mapping;
using System;

namespace Data.VO.HR.Attendance
{
    public class AttendanceEmployeeDayMap : EntityWithIdMapping<AttendanceEmployeeDayVO>
    {
        #region Constructors
        public AttendanceEmployeeDayMap()
        {
            Cache.NonStrictReadWrite();


            Map(e => e.AttendanceEmployeeDate);
            Map(e => e.Kind);

            References(x => x.AttendanceDay, "AttendanceDay")
                         .Cascade.None()
                         .Index("AttendanceEmployeeDay_AttendanceDay");

            References(x => x.AttendanceEmployeeYear, "AttendanceEmployeeYear")
                        .Not.Nullable()
                        .Cascade.None()
                        .Index("AttendanceEmployeeDay_AttendanceDay");


            // Inverse with a non-nullable, non-updatable key means each time entry's own
            // AttendanceEmployeeDay reference writes the foreign key; AllDeleteOrphan deletes time
            // rows removed from this list, and all of them when the day is deleted.
            HasMany(e => e.AttendanceEmployeeTimes).KeyColumn("AttendanceEmployeeDay")
                                                   .Not.LazyLoad()
                                                   .Inverse()
                                                   .Not.KeyNullable()
                                                   .Not.KeyUpdate()
                                                   .Cascade.AllDeleteOrphan()
                                                   .BatchSize(1095)
                                                   .OrderBy("LogIn")
                                                   ;
        }

        #endregion
    }
}
