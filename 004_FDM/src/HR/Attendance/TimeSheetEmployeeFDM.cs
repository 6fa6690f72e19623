/*
 * Handles employee timesheet rows and their logs, including bulk saves, imports from a DataTable
 * and working-day lookups. Each call creates a new TimeSheetEmployeeBE, TimeSheetEmployeeDAO or
 * AttendanceMachineDAO. Writes, single loads, new rows, imports and working-day calculation go
 * through TimeSheetEmployeeBE. The two list queries read TimeSheetEmployeeDAO directly, using
 * fields of the nested Search. No state is kept between calls.
 */
using Business.HR.Attendance;
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;
using Data.VO.HR;
using System.Data;
using Data.CommonMethods;

namespace FDM.HR.Attendance;

/// <summary>
/// Time Sheet Employee
/// </summary>
public class TimeSheetEmployeeFDM : FDMBase
{
    #region Search

    /// <summary>
    /// Extends BaseFromToSearchWithEmployee; both list queries here filter by EmployeeIds, the
    /// list, rather than the single EmployeeId.
    /// </summary>
    public class Search : BaseFromToSearchWithEmployee
    {
        public List<Guid> UserIds { get; set; } = new List<Guid>();
        /// <summary>
        /// Starts empty, so the DAO receives a list even when no employee is chosen, unless a
        /// caller sets this to null.
        /// </summary>
        public List<Guid> EmployeeIds { get; set; } = new List<Guid>();
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// A single id kept alongside EmployeeIds; the queries in this class read only the list.
        /// </summary>
        public Guid EmployeeId { get; set; }
    }

    #endregion Search
    #region Persist

    /// <summary>
    /// Persist TimeSheetEmployee
    /// </summary>
    /// <param name="timeSheetEmployee"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<string> Persist(TimeSheetEmployeeVO timeSheetEmployee)
        => await new TimeSheetEmployeeBE().Persist(timeSheetEmployee);

    /// <summary>
    /// Batch overload; the whole list goes to TimeSheetEmployeeBE in one call, and
    /// AttendanceMachineFDM exposes the same operation.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Persist(IList<TimeSheetEmployeeVO> timeSheetEmployee)
        => await new TimeSheetEmployeeBE().Persist(timeSheetEmployee);

    #endregion Persist

    #region Delete

    /// <summary>
    /// Delete TimeSheetEmployee
    /// </summary>
    /// <param name="timeSheetEmployee"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<string> Delete(TimeSheetEmployeeVO timeSheetEmployee)
        => await new TimeSheetEmployeeBE().Delete(timeSheetEmployee);

    #endregion Delete

    #region Get

    /// <summary>
    /// Get TimeSheetEmployee
    /// </summary>
    /// <param name="timeSheetEmployeeId"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<TimeSheetEmployeeVO> GetTimeSheetEmployee(Guid timeSheetEmployeeId)
        => await new TimeSheetEmployeeBE().GetTimeSheetEmployee(timeSheetEmployeeId);

    /// <summary>
    /// Get New TimeSheetEmployee
    /// </summary>
    /// <param name="timeSheetEmployee"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task GetNewTimeSheetEmployee(TimeSheetEmployeeVO timeSheetEmployee)
        => await new TimeSheetEmployeeBE().GetNewTimeSheetEmployee(timeSheetEmployee, true);

    /// <summary>
    /// Passes Code, the From and To dates, EmployeeIds and Branch. Note and UserIds are not sent
    /// here, while the log query below also sends Note.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<TimeSheetEmployeeVO>> GetTimeSheetEmployeeList(TimeSheetEmployeeFDM.Search search)
        => await new TimeSheetEmployeeDAO().GetTimeSheetEmployees(search.Code, search.From, search.To, search.EmployeeIds, search.Branch);

    /// <summary>
    /// Returns no value; the source table, the table for unprocessed rows, their output file name
    /// and the message collector all go to ImportTimeSheetEmployeesFromFile unchanged.
    /// </summary>
    public async System.Threading.Tasks.Task ImportTimeSheetEmployees(DataTable dataTable, DataTable unProcessRecords, 
        string unProcessRecordsExcelFileName, ExcelRecordMessages excelRecordMessages)
        => await new TimeSheetEmployeeBE().ImportTimeSheetEmployeesFromFile(dataTable, unProcessRecords, unProcessRecordsExcelFileName, excelRecordMessages);


    /// <summary>
    /// Get TimeSheetEmployeeLog List
    /// </summary>
    /// <param name="search"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<IList<TimeSheetEmployeeLogVO>> GetTimeSheetEmployeeLogList(TimeSheetEmployeeFDM.Search search)
        => await new TimeSheetEmployeeDAO().GetTimeSheetEmployeeLogList(search.Code,
            search.From, search.To, search.EmployeeIds, search.Branch, search.Note);
    #endregion Get

    /// <summary>
    /// Get Working Days By Dates
    /// </summary>
    /// <param name="employee"></param>
    /// <param name="fromDate"></param>
    /// <param name="toDate"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<IList<AttendanceEmployeeTimeVO>> GetWorkingDaysByDates(EmployeeVO employee,
        DateTime fromDate, DateTime toDate)
        => await new TimeSheetEmployeeBE().GetWorkingDaysByDates(employee, fromDate, toDate);

    /// <summary>
    /// Get Attendance Machine List
    /// </summary>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<IList<AttendanceMachineVO>> GetAttendanceMachineList()
        => await new AttendanceMachineDAO().GetAttendanceMachines(string.Empty);
}
