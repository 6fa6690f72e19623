/*
 * Audited employee-year record that groups attendance days and employee links under an attendance
 * year and department, and builds a comma-joined list of employee names.
 */
using NHibernate.Envers.Configuration.Attributes;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace Data.VO.HR.Attendance
{

    [Audited]
    public class AttendanceEmployeeYearVO : AppBaseEntity
    {
        #region  Constructors
        public AttendanceEmployeeYearVO()
        {
        }
        #endregion

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }

        public virtual AttendanceYearVO AttendanceYear { get; set; }
        public virtual HRDictionaryVO Department { get; set; }

        public virtual IList<AttendanceEmployeeVO> AttendanceEmployees { get; set; }
        public virtual IList<AttendanceEmployeeDayVO> AttendanceEmployeeDays { get; set; }

        public virtual string EmployeesName
        {
            get
            {
                StringBuilder s = new StringBuilder();

                // Returns an empty string when the list is null or empty; otherwise each name is
                // followed by ", ", so two employees give "A, B, ". Every entry needs a loaded
                // Employee, which is dereferenced directly.
                if (AttendanceEmployees != null && AttendanceEmployees.Count > 0)
                {
                    for (int i = 0; i < AttendanceEmployees.Count; i++)
                    {
                        s.Append($"{AttendanceEmployees[i].Employee.Name}, ");
                    }
                }
                return s.ToString();
            }
        }

    }
}
