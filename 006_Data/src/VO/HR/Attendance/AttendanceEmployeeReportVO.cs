/*
 * Flat read model for attendance reports: one log-in/log-out pair with its date, day kind,
 * employee and department, with no logic of its own.
 */
using System;

namespace Data.VO.HR.Attendance
{
    public class AttendanceEmployeeReportVO : AppBaseEntity
    {
        #region Constructors

        public AttendanceEmployeeReportVO()
        {
        }

        #endregion
        public virtual DateTime LogIn { get; set; }
        public virtual DateTime LogOut { get; set; }
        public virtual DateTime AttendanceEmployeeDate { get; set; }
        public virtual AttendanceDayVO.Kinds Kind { get; set; }
        public virtual EmployeeVO Employee{ get; set; }
        public virtual HRDictionaryVO Department { get; set; }


    }
}
