/*
 * Envers-audited link between an employee and an employee-year record, so each change to it is
 * kept as a revision.
 */
using NHibernate.Envers.Configuration.Attributes;
using System.ComponentModel.DataAnnotations;

namespace Data.VO.HR.Attendance
{

    [AuditedAttribute]
    public class AttendanceEmployeeVO : AppBaseEntity
    {
        #region Constructors

        public AttendanceEmployeeVO()
        {
        }

        #endregion
        public virtual EmployeeVO Employee { get; set; }
        public virtual AttendanceEmployeeYearVO AttendanceEmployeeYear { get; set; }

    }
}
