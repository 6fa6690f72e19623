/*
 * Audited per-employee attendance day that reuses the day kinds of AttendanceDayVO, points at the
 * shared attendance day and at an employee year, and holds that employee's time entries.
 */
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.HR.Attendance
{
    [Audited]
    public class AttendanceEmployeeDayVO : AppBaseEntity
    {
        /// <summary>
        /// Defaults to today's date with the time stripped.
        /// </summary>
        public virtual DateTime AttendanceEmployeeDate { get; set; } = DateTime.Now.Date;
        public virtual AttendanceDayVO.Kinds Kind { get; set; }
        
        public virtual AttendanceDayVO AttendanceDay { get; set; }

        public virtual AttendanceEmployeeYearVO AttendanceEmployeeYear { get; set; }

        public virtual IList<AttendanceEmployeeTimeVO> AttendanceEmployeeTimes { get; set; }
    }
}
