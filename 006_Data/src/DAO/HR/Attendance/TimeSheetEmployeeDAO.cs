/*
 * Reads employee attendance time-sheet data through the Session inherited from RepositoryBase,
 * mostly using HQL. The two list methods filter by date range, optional employee ids, an optional
 * branch and a substring code. They turn each object[] row into VO objects by reading columns in
 * select-list order, so the select list and the index walk must always change together. Other
 * methods fetch single records by id, by employee and date, or by salary once-off, count duplicate
 * captures for a date, and return raw scalar rows for working days and per-project day counts.
 */
using Data;
using System;
using Data.VO.HR.Attendance;
using System.Collections.Generic;
using NHibernate.Transform;
using NHibernate.Linq;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using Data.VO.HR;
using System.Collections;

namespace Data.DAO.HR.Attendance
{
    public class TimeSheetEmployeeDAO : RepositoryBase
    {
        /// <summary>
        /// Builds lightweight VOs holding only the selected time-sheet fields and a partial
        /// Employee, one per matching row.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TimeSheetEmployeeVO>> GetTimeSheetEmployees(string code,
            DateTime fromDate, DateTime toDate, List<Guid> employeeIds, VO.Commons.BranchVO branch)
        {
            // Optional filters use a flag, where "1 = :flag" makes the condition true when the
            // flag is 1. For example, an empty employeeIds gives "IN (Guid.Empty) OR 1 = 1". The
            // single Guid.Empty keeps the IN list non-empty, because an empty IN is invalid SQL.
            // Branch works the same way with Guid.Empty and AllBranch. The code is wrapped in % to
            // match anywhere, so a null code gives "%%", which matches any non-null value.
            var ITimeSheetEmployees =  await Session.CreateQuery(@"
			SELECT timeSheetEmployee.Id,timeSheetEmployee.Code,timeSheetEmployee.Number,timeSheetEmployee.CapturingDate,timeSheetEmployee.AttendanceDate
            ,timeSheetEmployee.Hours,timeSheetEmployee.RowsCount,timeSheetEmployee.Note,
            employee.Id,employee.EmployeeID,employee.Number,employee.LocalName,employee.EnglishName

            FROM TimeSheetEmployeeVO as timeSheetEmployee
            LEFT JOIN timeSheetEmployee.Employee as employee
            LEFT OUTER JOIN  employee.Branch branch
			WHERE
            (timeSheetEmployee.AttendanceDate BETWEEN :fromDate AND :toDate)
			AND ( employee.Id IN (:employeeIds) OR 1= :AllEmployeeIds)
            AND (  branch.Id = :branch OR 1= :AllBranch)
			AND
			(
				employee.EmployeeID LIKE :code
				OR employee.Number LIKE :code
				OR employee.LocalName LIKE :code
				OR employee.EnglishName LIKE :code
			)
			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameterList("employeeIds", employeeIds.Count == 0 ? (new List<Guid>() { Guid.Empty }) : employeeIds)
            .SetParameter("AllEmployeeIds", employeeIds.Count == 0 ? 1 : 0)
            .SetParameter("code", "%" + code + "%")
            .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
            .SetParameter("AllBranch", branch == null ? 1 : 0)
            .SetReadOnly(true)
            .ListAsync();
            IList<TimeSheetEmployeeVO> listOfTimeSheetEmployees = new List<TimeSheetEmployeeVO>();
            int i = 0;

            // Columns by position: 0–7 are the time-sheet Id, Code, Number, CapturingDate,
            // AttendanceDate, Hours, RowsCount and Note, and 8–12 are the employee Id, EmployeeID,
            // Number, LocalName and EnglishName.
            foreach (object[] result in ITimeSheetEmployees)
            {
                // The cursor restarts at column 0 for each row.
                i = 0;


                TimeSheetEmployeeVO aTimeSheetEmployeeVO = new TimeSheetEmployeeVO();
                aTimeSheetEmployeeVO.Id = (Guid)result[i++];
                aTimeSheetEmployeeVO.Code = Convert.ToString(result[i++]);
                // Convert.ToInt32 turns a null into 0, and Convert.ToDateTime turns a null into
                // DateTime.MinValue, so a missing value becomes a default rather than an error.
                aTimeSheetEmployeeVO.Number = Convert.ToInt32(result[i++]);
                aTimeSheetEmployeeVO.CapturingDate = Convert.ToDateTime(result[i++]);
                aTimeSheetEmployeeVO.AttendanceDate = Convert.ToDateTime(result[i++]);

                // Hours and RowsCount can be null. The index still moves past a null column so
                // later columns stay aligned, and the property is left as constructed.
                if (result[i] == null)
                {
                    i++;
                }
                else
                {
                    // A direct cast, so the mapped column must come back as a TimeSpan.
                    aTimeSheetEmployeeVO.Hours = (TimeSpan)result[i++];
                }
                if (result[i] == null)
                {
                    i++;
                }
                else
                {
                    aTimeSheetEmployeeVO.RowsCount = Convert.ToInt32(result[i++]);
                }
                // Convert.ToString turns a null Note into an empty string.
                aTimeSheetEmployeeVO.Note = Convert.ToString(result[i++]);

                aTimeSheetEmployeeVO.Employee = new EmployeeVO();
                // The code filter compares employee columns with LIKE, and a missing employee
                // makes those comparisons unknown, so every returned row has an employee id to
                // unbox.
                aTimeSheetEmployeeVO.Employee.Id = (Guid)result[i++];
                aTimeSheetEmployeeVO.Employee.EmployeeID = Convert.ToString(result[i++]);
                aTimeSheetEmployeeVO.Employee.Number = Convert.ToInt32(result[i++]);
                aTimeSheetEmployeeVO.Employee.LocalName = Convert.ToString(result[i++]);
                aTimeSheetEmployeeVO.Employee.EnglishName = Convert.ToString(result[i++]);
                listOfTimeSheetEmployees.Add(aTimeSheetEmployeeVO);
            }
            return listOfTimeSheetEmployees;
        }

        /// <summary>
        /// Returns the id of the salary once-off linked to a log of the given time sheet. The
        /// unique-result call expects at most one such log to carry a once-off.
        /// </summary>
        public async System.Threading.Tasks.Task<Guid> GetOnceOffIdByTimeSheetEmployeeId(Guid timeSheetEmployeeId) 
        {
            return await Session.CreateQuery(@"
			SELECT salaryOnceOff.Id

            FROM TimeSheetEmployeeLogVO as timeSheetEmployeeLog
            LEFT JOIN timeSheetEmployeeLog.SalaryOnceOff as salaryOnceOff
            LEFT JOIN timeSheetEmployeeLog.TimeSheetEmployee as timeSheetEmployee
			WHERE
			timeSheetEmployee.Id =:timeSheetEmployeeId
            AND salaryOnceOff IS NOT NULL
			")
            .SetParameter("timeSheetEmployeeId", timeSheetEmployeeId)
            .UniqueResultAsync<Guid>();
			
		}


        /// <summary>
        /// Uses the same filters and flag parameters as GetTimeSheetEmployees, but returns one VO
        /// per log row and fills in the parent time sheet, its employee and the branch names. This
        /// query is not marked read-only.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TimeSheetEmployeeLogVO>> GetTimeSheetEmployeeLogList(string code,
            DateTime fromDate, DateTime toDate, List<Guid> employeeIds, VO.Commons.BranchVO branch, string note)
        {
            var ITimeSheetEmployees = await Session.CreateQuery(@"
			SELECT timeSheetEmployeeLog.Id ,timeSheetEmployeeLog.Number ,timeSheetEmployeeLog.LogIn ,timeSheetEmployeeLog.LogOut ,timeSheetEmployeeLog.Note
            ,timeSheetEmployee.Id,timeSheetEmployee.Code,timeSheetEmployee.Number,timeSheetEmployee.CapturingDate,timeSheetEmployee.AttendanceDate,timeSheetEmployee.Note
            ,employee.Id,employee.Code,employee.EmployeeID,employee.Number,employee.LocalName,employee.EnglishName
            ,branch.LocalName,branch.EnglishName

            FROM TimeSheetEmployeeLogVO as timeSheetEmployeeLog
            LEFT JOIN timeSheetEmployeeLog.TimeSheetEmployee as timeSheetEmployee
            LEFT JOIN timeSheetEmployee.Employee as employee
            LEFT OUTER JOIN  employee.Branch branch
			WHERE
            (timeSheetEmployee.AttendanceDate BETWEEN :fromDate AND :toDate)
			AND ( employee.Id IN (:employeeIds) OR 1= :AllEmployeeIds)
            AND (  branch.Id = :branch OR 1= :AllBranch)
			AND
			(
				employee.EmployeeID LIKE :code
				OR employee.Number LIKE :code
				OR employee.LocalName LIKE :code
				OR employee.EnglishName LIKE :code
			)
			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameterList("employeeIds", employeeIds.Count == 0 ? (new List<Guid>() { Guid.Empty }) : employeeIds)
            .SetParameter("AllEmployeeIds", employeeIds.Count == 0 ? 1 : 0)
            .SetParameter("code", "%" + code + "%")
            .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
            .SetParameter("AllBranch", branch == null ? 1 : 0)
            .ListAsync();
            IList<TimeSheetEmployeeLogVO> listOfTimeSheetEmployees = new List<TimeSheetEmployeeLogVO>();
            TimeSheetEmployeeLogVO aTimeSheetEmployeeLogVO;
            int i = 0;

            // Columns by position: 0–4 are the log Id, Number, LogIn, LogOut and Note; 5–10 are
            // the time-sheet Id, Code, Number, CapturingDate, AttendanceDate and Note; 11–16 are
            // the employee Id, Code, EmployeeID, Number, LocalName and EnglishName; 17–18 are the
            // branch local and English names.
            foreach (object[] result in ITimeSheetEmployees)
            {
                i = 0;
                aTimeSheetEmployeeLogVO = new TimeSheetEmployeeLogVO();
                aTimeSheetEmployeeLogVO.Id = (Guid)result[i++];
                aTimeSheetEmployeeLogVO.Number = Convert.ToInt32(result[i++]);
                aTimeSheetEmployeeLogVO.LogIn = Convert.ToDateTime(result[i++]);
                // A null LogOut becomes DateTime.MinValue through Convert.ToDateTime.
                aTimeSheetEmployeeLogVO.LogOut = Convert.ToDateTime(result[i++]);
                aTimeSheetEmployeeLogVO.Note = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee = new TimeSheetEmployeeVO();
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Id = (Guid)result[i++];
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Code = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Number = Convert.ToInt32(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.CapturingDate = Convert.ToDateTime(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.AttendanceDate = Convert.ToDateTime(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Note = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee = new EmployeeVO();
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Id = (Guid)result[i++];
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Code = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.EmployeeID = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Number = Convert.ToInt32(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.LocalName = Convert.ToString(result[i++]);
                aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.EnglishName = Convert.ToString(result[i++]);

                // A Branch is created only when the local name at index 17 is present. If that
                // name is null, Branch stays unset even when an English name exists.
                if (result[i] != null)
                {
                    aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Branch = new VO.Commons.BranchVO();
                    aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Branch.LocalName = Convert.ToString(result[i++]);
                    aTimeSheetEmployeeLogVO.TimeSheetEmployee.Employee.Branch.EnglishName = Convert.ToString(result[i++]);
                }
                listOfTimeSheetEmployees.Add(aTimeSheetEmployeeLogVO);
            }

            return listOfTimeSheetEmployees;
        }
        /// <summary>
        /// Loads the whole log entity with the given id, or returns null when there is none.
        /// </summary>
        public async Task<TimeSheetEmployeeLogVO> GetTimeSheetEmployeeLogBy(Guid timeSheetEmployeeLogId,bool isCalculated)
        {
            return await Session.CreateQuery(@"
            FROM TimeSheetEmployeeLogVO as timeSheetEmployeeLog

			WHERE
			timeSheetEmployeeLog.Id =:timeSheetEmployeeLogId
			")
            .SetParameter("timeSheetEmployeeLogId", timeSheetEmployeeLogId)
            .UniqueResultAsync<TimeSheetEmployeeLogVO>();
        }

        /// <summary>
        /// FutureValue defers the query until GetValueAsync runs it, which then returns the single
        /// matching log or null.
        /// </summary>
        public async Task<TimeSheetEmployeeLogVO> GetTimeSheetEmployeeLogBySalaryOnceOff(Guid SalaryOnceOffId)
        {
            return await Session.QueryOver<TimeSheetEmployeeLogVO>()
              .Where(o => o.SalaryOnceOff != null && o.SalaryOnceOff.Id == SalaryOnceOffId)
              .FutureValue()
              .GetValueAsync();
        }
        /// <summary>
        /// Compares only the date parts, so the time of day in attendanceDate or in the stored
        /// value does not prevent a match.
        /// </summary>
        public async Task<TimeSheetEmployeeVO> GetTimeSheetEmployee(Guid employeeId, DateTime attendanceDate)
        {
            return await Session.QueryOver<TimeSheetEmployeeVO>()
              .Where(o => o.Employee.Id == employeeId && o.AttendanceDate.Date == attendanceDate.Date)
              .FutureValue()
              .GetValueAsync();
        }

        /// <summary>
        /// Unlike the Guid overload, this compares AttendanceDate exactly, so an argument whose
        /// time part differs from the stored value finds nothing. The employee is fetched in the
        /// same query, and the result is read-only.
        /// </summary>
        public async Task<TimeSheetEmployeeVO> GetTimeSheetEmployee(int number, DateTime attendanceDate)
        {
            return await Session.CreateQuery(@"
			FROM TimeSheetEmployeeVO as timeSheetEmployee
            LEFT JOIN FETCH timeSheetEmployee.Employee as employee
            WHERE
            timeSheetEmployee.AttendanceDate =:attendanceDate
            AND employee.Number =:number
			")
            .SetParameter("number", number)
            .SetParameter("attendanceDate", attendanceDate)
            .SetReadOnly(true)
            .UniqueResultAsync<TimeSheetEmployeeVO>();
        }

        /// <summary>
        /// Reports whether another time sheet exists for the same employee on the same date.
        /// Excluding the record's own Id means an already saved record does not count itself, so a
        /// count of 1 or more returns true. The parameter is truncated with .Date, while the column
        /// is compared as stored.
        /// </summary>
        public async Task<bool> AttendanceDateHasBeenCaptured(TimeSheetEmployeeVO timeSheetEmployee)
        {
            long Count = await Session.CreateQuery(@"
            SELECT COUNT (Id)
			FROM TimeSheetEmployeeVO as timeSheetEmployee
            WHERE
            timeSheetEmployee.AttendanceDate =:attendanceDate
            AND timeSheetEmployee.Employee.Id =:employeeId
            AND timeSheetEmployee.Id <>:timeSheetEmployeeId
			")
            .SetParameter("employeeId", timeSheetEmployee.Employee.Id)
            .SetParameter("attendanceDate", timeSheetEmployee.AttendanceDate.Date)
            .SetParameter("timeSheetEmployeeId", timeSheetEmployee.Id)
            .UniqueResultAsync<long>();

            return (Count == 0 ? false : true);
        }

        /// <summary>
        /// FutureValue plus GetValueAsync runs the query at once and yields the time sheet or null.
        /// </summary>
        public async Task<TimeSheetEmployeeVO> GetTimeSheetEmployee(Guid timeSheetEmployeeId)
        {
            return await Session.QueryOver<TimeSheetEmployeeVO>()
              .Where(o => o.Id == timeSheetEmployeeId)
              .FutureValue()
              .GetValueAsync();
        }
        /// <summary>
        /// Returns untyped rows with LogIn, LogOut, day date, day kind and week day, in that order,
        /// covering only WorkingDay days of the employee in the range. Rows must be read by
        /// position.
        /// </summary>
        public async Task<IList> GetWorkingDaysByDates(EmployeeVO employee, DateTime fromDate, DateTime toDate)
        {
            return await Session.CreateQuery(@"
                SELECT 
                     time.LogIn
                    ,time.LogOut
                    ,day.AttendanceEmployeeDate
                    ,day.Kind
                    ,attDay.DayOfWeek
                FROM 
                    AttendanceEmployeeTimeVO as time
                    LEFT JOIN time.AttendanceEmployeeDay as day
                    LEFT JOIN day.AttendanceEmployeeYear as year
                    LEFT JOIN year.AttendanceEmployees as attEmployee
                    LEFT JOIN day.AttendanceDay as attDay

                WHERE
                    day.AttendanceEmployeeDate BETWEEN :fromDate AND :toDate
                    AND 
                    day.Kind = :Kind
                    AND 
                    attEmployee.Employee.Id = :EmployeeID
			")
                   .SetParameter("fromDate", fromDate)
                   .SetParameter("toDate", toDate)
                   .SetParameter("Kind", VO.HR.Attendance.AttendanceDayVO.Kinds.WorkingDay)
                   .SetParameter("EmployeeID", employee.Id)
                   .ListAsync();

        }

        /// <summary>
        /// Selects the employee's time sheets without deleting them: those in the date range whose
        /// employee number is in the list and that came from the given attendance machine. The
        /// returned entities are attached to the session. attendanceMachine must not be null,
        /// because its Id is read before the query runs.
        /// </summary>
        public async Task<IList<TimeSheetEmployeeVO>> DeleteTimeSheetEmployeeByNumber(List<int> employeeNumberList, DateTime fromDate, DateTime toDate, AttendanceMachineVO attendanceMachine)
        {
            return await Session.CreateQuery(@"
            FROM TimeSheetEmployeeVO as timeSheetEmployee
            
			WHERE
                timeSheetEmployee.AttendanceDate BETWEEN :fromDate AND :toDate
			    AND timeSheetEmployee.Employee.Number IN (:NumberList) 
                AND (timeSheetEmployee.AttendanceMachine IS NOT NULL AND timeSheetEmployee.AttendanceMachine.Id = :attendanceMachineID)
			")
                   .SetParameter("fromDate", fromDate)
                   .SetParameter("toDate", toDate)
                   .SetParameter("attendanceMachineID", attendanceMachine.Id)
                   .SetParameterList("NumberList", employeeNumberList)
                   .ListAsync<TimeSheetEmployeeVO>();

        }

        /// <summary>
        /// Counts time-sheet days per project and project expense for one employee, grouped by year
        /// and month. It returns raw rows: employee columns 0–3, project 4–7, expense 8–11, year
        /// 12, month 13 and the count at 14.
        /// </summary>
        public async Task<IList> GetEmployeeTimeSheetProject(Guid employeeId, DateTime salaryMonth, VO.Commons.BranchVO branch, HRDictionaryVO department)
        {
            // Assumes salaryMonth falls on the first of a month. The 1st gives the last day of
            // that same month as the end, while the 15th would give the 14th of the next month.
            var salaryMonthMonthEnd = salaryMonth.AddMonths(1).AddDays(-1);
            // These clauses are added only when a value is given, and the matching parameters are
            // set further down under the same null checks. NHibernate rejects both unset and
            // unknown named parameters, so the two checks must stay in step.
            string strBranch = branch == null ? string.Empty : "AND (employeeBranch.Id = :branchId)";
            string strDepartment = department == null ? string.Empty : "AND (employeeDepartment.Id = :departmentId)";

            var query = Session.CreateQuery(@"
            select employee.Id, employee.Code, employee.LocalName, employee.EnglishName,
            project.Id, project.Code, project.LocalName, project.EnglishName, 
            projectExpenses.Id, projectExpenses.Code, projectExpenses.LocalName, projectExpenses.EnglishName, 
             year(te.AttendanceDate), 
             month(te.AttendanceDate), 
             count(te)

            from TimeSheetEmployeeVO te
LEFT JOIN te.Employee as employee
LEFT JOIN te.Project as project
LEFT OUTER JOIN project.ProjectExpenses as projectExpenses
LEFT OUTER JOIN te.Employee.Branch as employeeBranch
LEFT OUTER JOIN te.Employee.Department as employeeDepartment

            WHERE employee.Id = :employeeId
AND ( te.AttendanceDate BETWEEN :salaryMonth AND :salaryMonthMonthEnd)
" + strBranch + @"
" + strDepartment + @"

            group by employee.Id, employee.Code, employee.LocalName, employee.EnglishName,
            project.Id, project.Code, project.LocalName, project.EnglishName, 
            projectExpenses.Id, projectExpenses.Code, projectExpenses.LocalName, projectExpenses.EnglishName, 
            year(te.AttendanceDate), month(te.AttendanceDate)
            ")
                .SetParameter("employeeId", employeeId)
                .SetParameter("salaryMonth", salaryMonth)
                .SetParameter("salaryMonthMonthEnd", salaryMonthMonthEnd);

            if (branch != null)
                query.SetParameter("branchId", branch.Id);

            if (department != null)
                query.SetParameter("departmentId", department.Id);

            return await query.ListAsync();
        }
    }
}
