using Data.VO.Construction;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// Result row, not stored: the number of time-sheet days an employee spent on a project in one
    /// month.
    /// </summary>
    public class EmployeeTimeSheetProject
    {
        public virtual EmployeeVO Employee { get; set; }
        public virtual ProjectVO Project { get; set; }
        public virtual int TimesheetYear { get; set; }
        public virtual int TimesheetMonth { get; set; }
        public virtual int ProjectDays { get; set; }
    }
}
