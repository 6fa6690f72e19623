using Business.HR.Attendance;
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;
using Data.VO.HR;
using Data.CommonMethods;

namespace FDM.HR.Attendance;

/// <summary>
/// Attendance year
/// </summary>
public class AttendanceYearFDM : FDMBase
{
    #region Delete

    /// <summary>
    /// Delete AttendanceYear
    /// </summary>
    /// <param name="attendanceYear"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<string> Delete(AttendanceYearVO attendanceYear)
        => await new AttendanceYearBE().Delete(attendanceYear);

    #endregion Delete

    #region Get

    /// <summary>
    /// Get AttendanceYear
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <AttendanceYearVO>GetAttendanceYear(Guid id)
        => await new AttendanceYearDAO().GetAttendanceYear(id);

    /// <summary>
    /// Get New AttendanceYear
    /// </summary>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <AttendanceYearVO>GetNewAttendanceYear()
        => await new AttendanceYearBE().GetNewAttendanceYear();

    #endregion Get

    #region Persist

    /// <summary>
    /// Persist AttendanceYear
    /// </summary>
    /// <param name="attendanceYear"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <string>Persist(AttendanceYearVO attendanceYear)
        => await new AttendanceYearBE().Persist(attendanceYear);

    #endregion Persist

    #region Createe Year Days

    /// <summary>
    /// Get AttendanceYear Days related TimeSheetDays
    /// </summary>
    /// <param name="attendanceYear"></param>
    public void GetAttendanceYearDays(ref AttendanceYearVO attendanceYear)
        => new AttendanceYearBE().CreateYearDays(ref attendanceYear);
    /// <summary>
    /// The list is passed by ref, so the business layer may replace the caller's list instance, not
    /// only change its items.
    /// </summary>
    public void GetAttendanceDaysForOptions(ref IList<AttendanceDayVO> AttendanceDays)
        => new AttendanceYearBE().GetAttendanceDaysForOptions(ref AttendanceDays);
    #endregion Createe Year Days

    #region Set AttendanceDays

    /// <summary>
    /// Set AttendanceDays
    /// </summary>
    /// <param name="attendanceYear"></param>
    /// <param name="attendanceDays"></param>
    /// <param name="fromDate"></param>
    /// <param name="toDate"></param>
    public void SetAttendanceDays(ref AttendanceYearVO attendanceYear,
        IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime toDate)
        => new AttendanceYearBE().SetAttendanceDays(ref attendanceYear, attendanceDays, fromDate, toDate);

    /// <summary>
    /// Set Employee List Attendance Days
    /// </summary>
    /// <param name="employeeList"></param>
    /// <param name="attendanceDays"></param>
    /// <param name="fromDate"></param>
    /// <param name="toDate"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task <string>SetEmployeeListAttendanceDays(IList<EmployeeVO> employeeList,
        IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime toDate)
        => await new AttendanceEmployeeBE().SetEmployeeListAttendanceDays(employeeList, attendanceDays, fromDate, toDate);

    #endregion Set AttendanceDays
}
