using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR.Attendance
{
    /// <summary>
    /// Employee attendance plans (years, days and times) and the reports that compare them with
    /// the time sheets.
    /// </summary>
    public class AttendanceEmployeeDAO : RepositoryBase
    {
        /// <summary>
        /// Plans whose code or department name contains the text; all plans for empty text.
        /// </summary>
        public async Task<IList<AttendanceEmployeeYearVO>> GetAttendanceEmployeeYears(string code)
        {
            return await Session.CreateQuery(@"
                SELECT attendanceEmployeeYear
                FROM AttendanceEmployeeYearVO as attendanceEmployeeYear
                LEFT JOIN attendanceEmployeeYear.Department as department
                WHERE attendanceEmployeeYear.Code LIKE :code
                    OR department.LocalName LIKE :code
                    OR department.EnglishName LIKE :code
                ORDER BY attendanceEmployeeYear.Number")
                .SetParameter("code", "%" + code + "%")
                .ListAsync<AttendanceEmployeeYearVO>();
        }

        public async Task<AttendanceEmployeeYearVO> GetAttendanceEmployeeYear(Guid attendanceEmployeeYearId)
        {
            return await Session.GetAsync<AttendanceEmployeeYearVO>(attendanceEmployeeYearId);
        }

        /// <summary>
        /// The plan that holds the employee, or null when the employee is in none.
        /// </summary>
        public async Task<AttendanceEmployeeYearVO> GetAttendanceEmployeeYearByEmployeeId(Guid employeeId)
        {
            return await Session.CreateQuery(@"
                SELECT attendanceEmployee.AttendanceEmployeeYear
                FROM AttendanceEmployeeVO as attendanceEmployee
                WHERE attendanceEmployee.Employee.Id = :employeeId")
                .SetParameter("employeeId", employeeId)
                .SetMaxResults(1)
                .UniqueResultAsync<AttendanceEmployeeYearVO>();
        }

        /// <summary>
        /// How many other plans already hold the link's employee.
        /// </summary>
        public async Task<long> AttendanceEmployeeCount(AttendanceEmployeeVO attendanceEmployee)
        {
            return await Session.CreateQuery(@"
                SELECT COUNT(attendanceEmployee.Id)
                FROM AttendanceEmployeeVO as attendanceEmployee
                WHERE attendanceEmployee.Employee.Id = :employeeId
                    AND attendanceEmployee.AttendanceEmployeeYear.Id <> :attendanceEmployeeYearId")
                .SetParameter("employeeId", attendanceEmployee.Employee.Id)
                .SetParameter("attendanceEmployeeYearId", attendanceEmployee.AttendanceEmployeeYear?.Id ?? Guid.Empty)
                .UniqueResultAsync<long>();
        }

        public async Task<AttendanceEmployeeTimeVO> GetAttendanceEmployeeTimeBy(Guid attendanceEmployeeTimeId)
        {
            return await Session.GetAsync<AttendanceEmployeeTimeVO>(attendanceEmployeeTimeId);
        }

        /// <summary>
        /// Null when no time is linked to the once-off.
        /// </summary>
        public async Task<AttendanceEmployeeTimeVO> GetAttendanceEmployeeTimeBySalaryOnceOff(Guid salaryOnceOffId)
        {
            return await Session.CreateQuery(@"
                FROM AttendanceEmployeeTimeVO as attendanceEmployeeTime
                WHERE attendanceEmployeeTime.SalaryOnceOff.Id = :salaryOnceOffId")
                .SetParameter("salaryOnceOffId", salaryOnceOffId)
                .SetMaxResults(1)
                .UniqueResultAsync<AttendanceEmployeeTimeVO>();
        }

        /// <summary>
        /// Guid.Empty when the time has no once-off.
        /// </summary>
        public async Task<Guid> GetOnceOffIdByAttendanceEmployeeId(Guid attendanceEmployeeTimeId)
        {
            return await Session.CreateQuery(@"
                SELECT salaryOnceOff.Id
                FROM AttendanceEmployeeTimeVO as attendanceEmployeeTime
                JOIN attendanceEmployeeTime.SalaryOnceOff as salaryOnceOff
                WHERE attendanceEmployeeTime.Id = :attendanceEmployeeTimeId")
                .SetParameter("attendanceEmployeeTimeId", attendanceEmployeeTimeId)
                .SetMaxResults(1)
                .UniqueResultAsync<Guid>();
        }

        /// <summary>
        /// The employee's planned automatic log-in (its LogIn) or log-out (its LogOut) time on the
        /// record's date, on that date; 1900-01-01 when the plan has none.
        /// </summary>
        public async Task<DateTime> GetEmployeeAutoLogin(Guid employeeId, DateTime dateTimeRecord, AttendanceEmployeeTimeVO.LogTypes logType)
        {
            var time = await Session.CreateQuery(@"
                SELECT time
                FROM AttendanceEmployeeTimeVO as time
                JOIN time.AttendanceEmployeeDay as day
                JOIN day.AttendanceEmployeeYear as year
                JOIN year.AttendanceEmployees as attendanceEmployee
                WHERE attendanceEmployee.Employee.Id = :employeeId
                    AND day.AttendanceEmployeeDate = :attendanceDate
                    AND time.LogType = :logType")
                .SetParameter("employeeId", employeeId)
                .SetParameter("attendanceDate", dateTimeRecord.Date)
                .SetParameter("logType", logType)
                .SetMaxResults(1)
                .UniqueResultAsync<AttendanceEmployeeTimeVO>();
            if (time == null)
                return new DateTime(1900, 1, 1);
            return dateTimeRecord.Date + (logType == AttendanceEmployeeTimeVO.LogTypes.AutoLogin ? time.LogIn : time.LogOut).TimeOfDay;
        }

        /// <summary>
        /// Time-sheet entries touching the range, a day either side so night shifts are whole.
        /// Rows: log id, in, out, calculated flag, time sheet id, employee id, code, local name,
        /// English name, EmployeeID.
        /// </summary>
        public async Task<IList> GetAttendanceShiftEmployeeBy(DateTime fromDate, DateTime toDate, List<Guid> employeeIds, BranchVO branch)
        {
            return await Session.CreateQuery(@"
                SELECT log.Id, log.LogIn, log.LogOut, log.IsCalculated, timeSheetEmployee.Id,
                    employee.Id, employee.Code, employee.LocalName, employee.EnglishName, employee.EmployeeID
                FROM TimeSheetEmployeeLogVO as log
                JOIN log.TimeSheetEmployee as timeSheetEmployee
                JOIN timeSheetEmployee.Employee as employee
                LEFT JOIN employee.Branch as branch
                WHERE timeSheetEmployee.AttendanceDate BETWEEN :fromDate AND :toDate
                    AND (employee.Id IN (:employeeIds) OR 1 = :AllEmployeeIds)
                    AND (branch.Id = :branch OR 1 = :AllBranch)
                ORDER BY employee.Id, log.LogIn")
                .SetParameter("fromDate", fromDate.Date.AddDays(-1))
                .SetParameter("toDate", toDate.Date.AddDays(1))
                .SetEmployeesAndBranch(employeeIds, branch)
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Compares each planned time of the employees' working plans in the range with the
        /// time-sheet entries of that day. A day's entries go to the planned time whose log-in is
        /// nearest. One row per planned time with its first log-in and last log-out, or with
        /// showDetails one row per entry (a planned time with no entry still gives one row).
        /// </summary>
        public async Task<IList<AttendanceEmployeeSummaryVO>> GetAttendanceEmployeeTimSummaryeBy(DateTime fromDate, DateTime toDate, List<Guid> employeeIds, BranchVO branch, bool showDetails)
        {
            var times = await Session.CreateQuery(@"
                SELECT time.Id, time.LogIn, time.LogOut, time.IsCalculated, day.AttendanceEmployeeDate, day.Kind,
                    year.AttendanceYear.Id, employee
                FROM AttendanceEmployeeTimeVO as time
                JOIN time.AttendanceEmployeeDay as day
                JOIN day.AttendanceEmployeeYear as year
                JOIN year.AttendanceEmployees as attendanceEmployee
                JOIN attendanceEmployee.Employee as employee
                LEFT JOIN employee.Branch as branch
                WHERE day.AttendanceEmployeeDate BETWEEN :fromDate AND :toDate
                    AND (employee.Id IN (:employeeIds) OR 1 = :AllEmployeeIds)
                    AND (branch.Id = :branch OR 1 = :AllBranch)
                ORDER BY employee.Number, day.AttendanceEmployeeDate, time.LogIn")
                .SetParameter("fromDate", fromDate.Date)
                .SetParameter("toDate", toDate.Date)
                .SetEmployeesAndBranch(employeeIds, branch)
                .ListAsync<object[]>();

            var logs = (await Session.CreateQuery(@"
                SELECT log.Id, log.LogIn, log.LogOut, log.IsCalculated, timeSheetEmployee.AttendanceDate, employee.Id
                FROM TimeSheetEmployeeLogVO as log
                JOIN log.TimeSheetEmployee as timeSheetEmployee
                JOIN timeSheetEmployee.Employee as employee
                LEFT JOIN employee.Branch as branch
                WHERE timeSheetEmployee.AttendanceDate BETWEEN :fromDate AND :toDate
                    AND log.LogIn IS NOT NULL
                    AND (employee.Id IN (:employeeIds) OR 1 = :AllEmployeeIds)
                    AND (branch.Id = :branch OR 1 = :AllBranch)
                ORDER BY log.LogIn")
                .SetParameter("fromDate", fromDate.Date)
                .SetParameter("toDate", toDate.Date)
                .SetEmployeesAndBranch(employeeIds, branch)
                .SetReadOnly(true)
                .ListAsync<object[]>())
                .ToLookup(o => ((Guid)o[5], ((DateTime)o[4]).Date));

            var summaries = new List<AttendanceEmployeeSummaryVO>();
            foreach (var day in times.GroupBy(o => (((EmployeeVO)o[7]).Id, ((DateTime)o[4]).Date)))
            {
                var dayTimes = day.ToList();
                // Each entry goes to the planned time whose log-in is nearest to its own.
                var timeLogs = logs[day.Key].ToLookup(log => dayTimes.OrderBy(time =>
                    Math.Abs((((DateTime)time[1]).TimeOfDay - ((DateTime)log[1]).TimeOfDay).Ticks)).First()[0]);
                foreach (var time in dayTimes)
                {
                    var ownLogs = timeLogs[time[0]].ToList();
                    if (showDetails && ownLogs.Count > 1)
                        summaries.AddRange(ownLogs.Select(log => summaryOf(time, new List<object[]> { log })));
                    else
                        summaries.Add(summaryOf(time, ownLogs));
                }
            }
            return summaries;
        }

        static AttendanceEmployeeSummaryVO summaryOf(object[] time, List<object[]> logs)
        {
            var logIn = (DateTime)time[1];
            var logOut = (DateTime)time[2];
            var summary = new AttendanceEmployeeSummaryVO
            {
                AttendanceEmployeeTimeId = (Guid)time[0],
                DeductionIsCalculated = (bool)time[3],
                Kind = (AttendanceDayVO.Kinds)time[5],
                AttendanceYearId = (Guid)time[6],
                Employee = (EmployeeVO)time[7],
                AttendanceLogInDate = logIn,
                // A planned log-out at or before the log-in is on the next day.
                AttendanceLogOutDate = logOut <= logIn ? logOut.AddDays(1) : logOut,
                LogsCount = logs.Count,
                Breaks = Math.Max(logs.Count - 1, 0),
            };
            if (logs.Count == 0)
                return summary;
            summary.TimeSheetEmployeeLogId = (Guid)logs[0][0];
            summary.AllowanceIsCalculated = (bool)logs[0][3];
            summary.ActualLogInDate = (DateTime?)logs[0][1];
            summary.ActualLogOutDate = (DateTime?)logs[^1][2];
            // A break is the gap between an entry's log-out and the next entry's log-in.
            summary.TotalBreakHours = logs.Zip(logs.Skip(1), (before, after) => (DateTime?)after[1] - (DateTime?)before[2])
                .Aggregate(TimeSpan.Zero, (total, gap) => total + (gap ?? TimeSpan.Zero));
            return summary;
        }
    }

    static class AttendanceQueryExtension
    {
        /// <summary>
        /// Binds :employeeIds/:AllEmployeeIds (no ids means all employees) and :branch/:AllBranch
        /// (no branch means all branches).
        /// </summary>
        public static IQuery SetEmployeesAndBranch(this IQuery query, List<Guid> employeeIds, BranchVO branch)
        {
            return query
                .SetParameterList("employeeIds", employeeIds == null || employeeIds.Count == 0 ? new List<Guid> { Guid.Empty } : employeeIds)
                .SetParameter("AllEmployeeIds", employeeIds == null || employeeIds.Count == 0 ? 1 : 0)
                .SetParameter("branch", branch?.Id ?? Guid.Empty)
                .SetParameter("AllBranch", branch == null ? 1 : 0);
        }
    }
}
