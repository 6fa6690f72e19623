/*
 * Maps one log-in/log-out entry with its note, log type and calculated flag; every entry must
 * belong to an attendance day, while the salary once-off link is optional.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR.Attendance;
using Data.VO.HR.Salary;
using FluentNHibernate.Mapping;
using System;

namespace Data.VO.HR.Attendance
{
    public class AttendanceEmployeeTimeMap : EntityWithIdMapping<AttendanceEmployeeTimeVO>
    {
        #region Constructors
        public AttendanceEmployeeTimeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.LogIn);
            Map(e => e.LogOut);
            Map(e => e.Note);
            Map(e => e.LogType);
            Map(e => e.IsCalculated);

            References(x => x.AttendanceEmployeeDay, "AttendanceEmployeeDay")
                .Not.Nullable()
                .Cascade.None()
                .Index("AttendanceEmployeeDay_Time");

            // Only merge cascades: merging a time entry also merges its SalaryOnceOff, while saves
            // and deletes do not reach it.
            References(x => x.SalaryOnceOff, "SalaryOnceOff").Cascade.Merge();
            
        }

        #endregion
    }
}
