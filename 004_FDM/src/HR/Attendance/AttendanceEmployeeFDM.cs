/*
 * Gives the attendance screens one entry point over the attendance business and data layers. Every
 * method creates a fresh AttendanceEmployeeBE, AttendanceEmployeeDAO, EmployeeDAO,
 * TimeSheetEmployeeDAO or SalaryOnceOffBE and forwards its arguments, so the class keeps no state
 * between calls. The nested Search holds filter values that the two search methods unpack into
 * positional arguments. The time-summary search returns summaries of the same type that
 * OnceOffCalculate accepts, which is how attendance feeds once-off salary entries.
 */
using Business.HR.Attendance;
using Data;
using Data.DAO.HR;
using Data.DAO.HR.Attendance;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.Attendance
{
    public class AttendanceEmployeeFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public UserVO User { get; set; }

            public ShiftVO shift { get; set; }

            public string Note { get; set; }
            public List<Guid> UserIds { get; set; } = new List<Guid>();

            public virtual DateTime AttendanceDate { get; set; }
            /// <summary>
            /// Starts as an empty list rather than null, so callers can add ids directly and an
            /// unfiltered search still passes a list object.
            /// </summary>
            public List<Guid> EmployeeIds { get; set; } = new List<Guid>();
            /// <summary>
            /// Only GetAttendanceShiftEmployeeBy forwards this; the time-summary search uses
            /// ShowDetails instead.
            /// </summary>
            public virtual Data.VO.Commons.CommonVO.ToggleOption ShowAbsentDays { get; set; }

            public bool ShowDetails { get; set; }
            
        }

        public async Task<IList<AttendanceEmployeeYearVO>> GetAttendanceEmployeeYears(string code) => await new AttendanceEmployeeDAO().GetAttendanceEmployeeYears(code);
        
        public async Task<string> Delete(AttendanceEmployeeYearVO attendanceEmployeeYear) => await new AttendanceEmployeeBE().Delete(attendanceEmployeeYear);

        /// <summary>
        /// isMulti defaults to false and goes to the business layer unchanged.
        /// </summary>
        public async Task<string> Persist(AttendanceEmployeeYearVO attendanceEmployeeYear, bool isMulti = false) => await new AttendanceEmployeeBE().Persist(attendanceEmployeeYear, isMulti);
        
        public async Task<AttendanceEmployeeYearVO> GetAttendanceEmployeeYear(Guid attendanceEmployeeYearId) => await new AttendanceEmployeeBE().GetAttendanceEmployeeYear(attendanceEmployeeYearId);

        public async Task<AttendanceEmployeeYearVO> GetNewAttendanceEmployeeYear() => await new AttendanceEmployeeBE().GetNewAttendanceEmployeeYear();

        public async Task<IList<EmployeeVO>> GetEmployeeByDepartment(Guid departmentId) => await new EmployeeDAO().GetEmployeeDepartmentBy(departmentId);

        /// <summary>
        /// The parameter is forwarded as ref, so if the business method assigns a new object to it,
        /// the caller's variable ends up pointing at that object.
        /// </summary>
        public void addEmployeeTOAttendance(ref AttendanceEmployeeYearVO attendanceEmployeeYear, IList<EmployeeVO> employees) => new AttendanceEmployeeBE().addEmployeeTOAttendance(ref attendanceEmployeeYear, employees);

        public async Task CreateAttendanceEmployeeDay(AttendanceEmployeeYearVO attendanceEmployeeYear) => await new AttendanceEmployeeBE().CreateAttendanceEmployeeDay(attendanceEmployeeYear);

        public async Task<IList<AttendanceEmployeeSummaryVO>> GetAttendanceEmployeeTimSummaryeBy(Search search) => await new AttendanceEmployeeDAO().GetAttendanceEmployeeTimSummaryeBy(search.From, search.To, search.EmployeeIds, search.Branch, search.ShowDetails);

        /// <summary>
        /// Uses the same ref forwarding as addEmployeeTOAttendance; the day list and both dates go
        /// to the business method as given.
        /// </summary>
        public void SetEmployeeAttendanceDays(ref AttendanceEmployeeYearVO attendanceEmployeeYear, IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime  toDate) => new AttendanceEmployeeBE().SetEmployeeAttendanceDays(ref attendanceEmployeeYear, attendanceDays, fromDate, toDate);

        /// <summary>
        /// Hands the summaries and toDate to the salary module's SalaryOnceOffBE and returns its
        /// string result.
        /// </summary>
        public async Task<string> OnceOffCalculate(IList<AttendanceEmployeeSummaryVO> attendanceEmployeeSummaryList,DateTime toDate) => await new Business.HR.Salary.SalaryOnceOffBE().OnceOffCalculate(attendanceEmployeeSummaryList, toDate);

        public async Task<Guid> GetOnceOffIdByTimeSheetEmployeeId(Guid timeSheetEmployeeId) => await new TimeSheetEmployeeDAO().GetOnceOffIdByTimeSheetEmployeeId(timeSheetEmployeeId);

        public async Task<Guid> GetOnceOffIdByAttendanceEmployeeId(Guid attendanceEmployeeTimeId) => await new AttendanceEmployeeDAO().GetOnceOffIdByAttendanceEmployeeId(attendanceEmployeeTimeId);

        /// <summary>
        /// Unpacks shift, the inherited From, To and Branch, EmployeeIds and ShowAbsentDays, in
        /// that order.
        /// </summary>
        public async Task<IList<AttendanceShiftEmployeeVO>> GetAttendanceShiftEmployeeBy(Search search) => await new AttendanceEmployeeBE().GetAttendanceShiftEmployeeBy(search.shift, search.From, search.To, search.EmployeeIds, search.Branch, search.ShowAbsentDays);
    }
}
