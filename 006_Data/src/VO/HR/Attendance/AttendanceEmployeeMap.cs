/*
 * Maps the row linking an employee to an employee-year record; both foreign keys are required and
 * indexed and never cascade, so saving or deleting this row leaves the employee and the year
 * untouched.
 */
using Data.Mapping;
using Data.VO;
using Data.VO.HR.Attendance;
using FluentNHibernate.Mapping;
using System;

namespace Data.VO.HR.Attendance
{
    public class AttendanceEmployeeMap : EntityWithIdMapping<AttendanceEmployeeVO>
    {
        #region Constructors
        public AttendanceEmployeeMap()
        {
            Cache.NonStrictReadWrite();

            References(x => x.AttendanceEmployeeYear, "AttendanceEmployeeYear")
                .Not.Nullable()
                .Cascade.None()
                .Index("AttendanceEmployeeYear");

            References(x => x.Employee, "Employee")
                .Not.Nullable()
                .Cascade.None()
                .Index("Employee");
        }

        #endregion
    }
}
