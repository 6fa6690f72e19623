/*
 * Manages attendance machines and turns their logs into employee timesheets, creating a new
 * AttendanceMachineDAO, AttendanceMachineBE or TimeSheetEmployeeBE for each call. Lookups by code
 * or id go to the DAO. New machines, saving, deleting and timesheet generation go to
 * AttendanceMachineBE. Saving a list of timesheet rows goes to TimeSheetEmployeeBE.
 */
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;
using Data.VO.HR;
using Data.CommonMethods;
using Business.HR.Attendance;

namespace FDM.HR.Attendance;

/// <summary>
/// Attendance machine
/// </summary>
public class AttendanceMachineFDM : FDMBase
{

    #region Search

    /// <summary>
    /// Inherits the date range and other shared fields from BaseFromToSearch; the fields declared
    /// here add user ids, a code range and a note.
    /// </summary>
    public class Search : BaseFromToSearch
    {
        public List<Guid> UserIds { get; set; } = new List<Guid>();
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public string Note { get; set; }
    }

    /// <summary>
    /// Takes the whole search but sends only search.Code to the DAO; UserIds, FromCode, ToCode,
    /// Note and the date range are not used here.
    /// </summary>
    public async System.Threading.Tasks.Task<IList<AttendanceMachineVO>> GetAttendanceMachines(AttendanceMachineFDM.Search search)
        => await new AttendanceMachineDAO().GetAttendanceMachines(search.Code);


    #endregion Search
    /// <summary>
    /// Asks AttendanceMachineBE for a fresh machine record rather than constructing the VO here.
    /// </summary>
    public async System.Threading.Tasks.Task<AttendanceMachineVO> GetNewAttendanceMachine()
        => await new AttendanceMachineBE().GetNewAttendanceMachine();

    /// <summary>
    /// Get Attendance Machine
    /// </summary>
    /// <param name="attendanceMachineId"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task< AttendanceMachineVO> GetAttendanceMachine(Guid attendanceMachineId)
        => await new AttendanceMachineDAO().GetAttendanceMachine(attendanceMachineId);

    /// <summary>
    /// Delete Attendance Machine 
    /// </summary>
    /// <param name="attendanceMachine"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<string>Delete(AttendanceMachineVO attendanceMachine)
        => await new AttendanceMachineBE().Delete(attendanceMachine);

    /// <summary>
    /// Persist Attendance Machine
    /// </summary>
    /// <param name="attendanceMachine"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task<string>Persist(AttendanceMachineVO attendanceMachine)
        => await new AttendanceMachineBE().Persist(attendanceMachine);

    /// <summary>
    /// Generate Shift Price, TimeSheet Price
    /// TimeSheetEmployee, AttendanceMachine
    /// </summary>
    /// <param name="timeSheetEmployees"></param>
    /// <param name="logs"></param>
    /// <param name="attendanceMachie"></param>
    /// <param name="fromDate"></param>
    /// <param name="toDate"></param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task GenerateTimesheetFromMachine(IList<TimeSheetEmployeeVO> timeSheetEmployees, ICollection<AttendanceMachineVO> logs,
        AttendanceMachineVO attendanceMachie, DateTime fromDate, DateTime toDate)
        => await new AttendanceMachineBE().GenerateTimesheetFromMachine(timeSheetEmployees, logs, attendanceMachie, fromDate, toDate);

    /// <summary>
    /// Makes the same call that TimeSheetEmployeeFDM.Persist makes for a list, so timesheet rows
    /// can also be saved from this facade; the result string comes from TimeSheetEmployeeBE.
    /// </summary>
    public async System.Threading.Tasks.Task<string> Persist(IList<TimeSheetEmployeeVO> timeSheetEmployees)
        => await new TimeSheetEmployeeBE().Persist(timeSheetEmployees);
}
