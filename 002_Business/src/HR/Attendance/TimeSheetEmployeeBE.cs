/*
 * Imports punch-clock rows from a spreadsheet table into per-employee time sheets, and creates,
 * loads, saves and deletes single time sheets through TimeSheetEmployeeDAO. Every save goes
 * through Persist, which runs validate, getLastCodeNumber and hoursCalculation in that order
 * before merging, so imported and hand-entered sheets obey the same rules. The import groups rows
 * by employee number and sorts each group by time. It then treats each punch as alternately
 * opening and closing a log, and saves the sheet after every row. Rows that cannot be used are
 * copied into a separate table that is written to an Excel file.
 */
using ClosedXML.Excel;
using Data;
using Data.CommonMethods;
using Data.DAO.HR.Attendance;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Linq = System.Linq.Enumerable;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Business.Commons;
using static Data.VO.HR.Attendance.TimeSheetEmployeeLogVO;
using Business.Tools;
using Data.DAO.Commons;

namespace Business.HR.Attendance
{
    public class TimeSheetEmployeeBE
    {
        /// <summary>
        /// One DAO instance is shared by every method except GetWorkingDaysByDates, which creates
        /// its own.
        /// </summary>
        private TimeSheetEmployeeDAO _dao = new TimeSheetEmployeeDAO();
        /// <summary>
        /// Prepares an unsaved sheet with the next number, a code derived from it and exactly one
        /// log whose LogIn is the current time, unless createTimeSheetEmployeeLogs is false, in
        /// which case the log list stays empty.
        /// </summary>
        public async Task GetNewTimeSheetEmployee(TimeSheetEmployeeVO timeSheetEmployee, bool createTimeSheetEmployeeLogs = true)
        {
            timeSheetEmployee.Number = await _dao.GetLastNumber(timeSheetEmployee.GetType());
            timeSheetEmployee.Code = StringLib.GetLastDigit(timeSheetEmployee.Number.ToString());
            timeSheetEmployee.TimeSheetEmployeeLogs = new List<TimeSheetEmployeeLogVO>();
            // Kept null, so CreateTimeSheetEmployeeLogs always takes its single-log branch from
            // here.
            IList<AttendanceEmployeeTimeVO> attendanceEmployeeTimes = null;
            if (createTimeSheetEmployeeLogs)
            {
                CreateTimeSheetEmployeeLogs(ref timeSheetEmployee, attendanceEmployeeTimes);
            }
        }

        public async Task<TimeSheetEmployeeVO> GetTimeSheetEmployee(Guid timeSheetEmployeeId)
        {
            TimeSheetEmployeeVO timeSheetEmployee = new TimeSheetEmployeeVO();
            timeSheetEmployee = await _dao.GetTimeSheetEmployee(timeSheetEmployeeId);
            return timeSheetEmployee;
        }

        /// <summary>
        /// Saves each sheet on its own, so one failure does not stop the rest; the outcome is
        /// recorded on the sheet through IsSaved and Note. The returned string joins every Note
        /// with no separator.
        /// </summary>
        public async Task<string> Persist(IList<TimeSheetEmployeeVO> timeSheetEmployees)
        {
            StringBuilder result = new StringBuilder();
            foreach (TimeSheetEmployeeVO timeSheetEmployee in timeSheetEmployees)
            {
                try
                {
                    await Persist(timeSheetEmployee);
                    timeSheetEmployee.IsSaved = true;
                    timeSheetEmployee.Note = ($"timeSheet for {timeSheetEmployee.Employee.Name}, {timeSheetEmployee.Code}, have been saves");
                    Console.WriteLine(timeSheetEmployee.Note + " has been saved into database");;
                    result.Append(timeSheetEmployee.Note);
                }
                catch (Exception e)
                {
                    timeSheetEmployee.IsSaved = false;
                    timeSheetEmployee.Note = (e.Message ?? "");
                    Console.WriteLine("Error: " + timeSheetEmployee.Note);
                    result.Append(timeSheetEmployee.Note);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// excelRecordMessages.CurrentRow is advanced once for each row that reaches the inner
        /// loop; rows of a group rejected for a bad date are not counted.
        /// </summary>
        public async Task ImportTimeSheetEmployeesFromFile(DataTable dataTable, DataTable unProcessRecords,
            string unProcessRecordsExcelFileName, ExcelRecordMessages excelRecordMessages)
        {

            // Drops rows whose every cell is DBNull; CopyToDataTable throws when no rows remain.
            dataTable = dataTable.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull)).CopyToDataTable();
            // Rows with an empty Employee Number are skipped silently; a non-numeric value makes
            // Convert.ToInt32 throw and stops the whole import.
            var dtGroup = dataTable.AsEnumerable().Where(r => !string.IsNullOrEmpty(r["Employee Number"].ToString())).GroupBy(r => new { Col1 = Convert.ToInt32(r["Employee Number"]) }).ToList();
            IList<int> codeList = dtGroup.Select(o => o.Key.Col1).ToList();
            // Loads every employee of the file in one call, so each row is matched in memory
            // instead of querying once per row.
            IList<EmployeeVO> employees = await new EmployeeBE().GetEmployeesByNumber(codeList);
            EmployeeVO employee = null;
            var attendanceMachineBe = new AttendanceMachineBE();

            foreach (IGrouping<dynamic, DataRow> dr in dtGroup)
            {
                IList drList = null;
                try
                {
                    // Sorting here makes the punches alternate in time order; a single unreadable
                    // date fails the sort, and the whole employee group goes to the unprocessed
                    // table.
                    drList = ((from o in dr orderby Convert.ToDateTime(o["Attendance DateTime"]) select o).ToList());
                }
                catch (Exception)
                {
                    unProcessRecords.AddToNewRecordToExcel(dr, $"At least one record for Employee Number '{dr.Key.Col1}' has a missing, empty, or incorrectly formatted 'Attendance DateTime' field.");
                    continue;
                }
                foreach (DataRow row in drList)
                {
                    excelRecordMessages.CurrentRow++;
                    employee = employees.FirstOrDefault(o => o.Number.Equals(Convert.ToInt32(row["Employee Number"])));
                    if (employee == null)
                    {
                        unProcessRecords.addToNewRecordToExcel(row, "Employee code doesn't excist ");
                        continue;
                    }
                    DateTime attendanceTime = Convert.ToDateTime(row["Attendance DateTime"]);
                    // An existing sheet is looked up by employee and punch time; when the DAO
                    // returns none, a new sheet is built from this row.
                    var timeSheetEmployee = await _dao.GetTimeSheetEmployee(employee.Id, attendanceTime);
                    if (timeSheetEmployee == null)
                    {
                        timeSheetEmployee = await timeSheetEmployeeImportNew(timeSheetEmployee, row, employees);
                    }
                    // A punch is a duplicate when it matches an existing LogIn or LogOut to the
                    // minute, ignoring seconds; for example 08:00:40 matches a LogIn of 08:00:05.
                    if (timeSheetEmployee.TimeSheetEmployeeLogs.Any(x =>
                            (attendanceTime.Date == x.LogIn.Value.Date && attendanceTime.Hour == x.LogIn.Value.Hour && attendanceTime.Minute == x.LogIn.Value.Minute) ||
                            ((x.LogOut != null) && (attendanceTime.Date == x.LogOut.Value.Date && attendanceTime.Hour == x.LogOut.Value.Hour && attendanceTime.Minute == x.LogOut.Value.Minute)
                             )
                            ))
                    {
                        unProcessRecords.addToNewRecordToExcel(row, "the record already excist ");
                        continue;
                    }
                    // Punches alternate: with an open log the punch closes it, otherwise it opens
                    // a new log. For example punches at 08:00, 12:00, 13:00 and 17:00 give logs
                    // 08:00–12:00 and 13:00–17:00.
                    if (timeSheetEmployee.TimeSheetEmployeeLogs.Any(o => o.LogOut == null))
                    {
                        // The predicate only accepts an open log whose LogIn falls on the same
                        // date as this punch.
                        TypeExtenions.ModifyFirst(timeSheetEmployee.TimeSheetEmployeeLogs,
                            o => o.LogOut == null && o.LogIn.Value.Date == attendanceTime.Date,
                            x =>
                            {
                                x.LogOut = attendanceTime;
                                x.EntryType = EntryTypes.Uknown;
                            });
                    }
                    else
                    {
                        timeSheetEmployee.TimeSheetEmployeeLogs.Add(new TimeSheetEmployeeLogVO { LogIn = attendanceTime, EntryType = EntryTypes.Uknown });
                    }
                    // Passed by ref so RearrangeTimeSheetLogs can replace the sheet instance
                    // itself.
                    attendanceMachineBe.RearrangeTimeSheetLogs(ref timeSheetEmployee);
                    // Logs without LogIn are dropped and the rest are sorted by LogIn before the
                    // save.
                    timeSheetEmployee.TimeSheetEmployeeLogs = timeSheetEmployee.TimeSheetEmployeeLogs.Where(o => o.LogIn.HasValue).OrderBy(o => o.LogIn).ToList();
                    if (timeSheetEmployee.TimeSheetEmployeeLogs.Count == 0)
                    {
                        unProcessRecords.addToNewRecordToExcel(row, "saving logout with out log in");
                        continue;
                    }
                    // The sheet is saved after every punch. Exceptions from Persist are not caught
                    // here, so a rejected sheet ends the import with that exception.
                    await Persist(timeSheetEmployee);
                }
            }
            if (unProcessRecords.Rows.Count > 0)
            {
                // The date and time parts are joined without zero padding.
                unProcessRecordsExcelFileName = $"UnSaved_Time_Sheet_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                unProcessRecords.SaveDataTableToExcel(unProcessRecordsExcelFileName);
            }
        }

        /// <summary>
        /// The incoming timeSheetEmployee argument is ignored and a new sheet is built. First
        /// cannot fail here because the caller already matched the employee. AttendanceDate keeps
        /// the full punch time until validate cuts it to the date.
        /// </summary>
        private async Task<TimeSheetEmployeeVO> timeSheetEmployeeImportNew(TimeSheetEmployeeVO timeSheetEmployee, DataRow row, IList<EmployeeVO> employees)
        {
            timeSheetEmployee = new TimeSheetEmployeeVO();
            timeSheetEmployee.Employee = employees.First(o => o.Number.Equals(Convert.ToInt32(row["Employee Number"])));
            timeSheetEmployee.CapturingDate = DateTime.Now;
            timeSheetEmployee.AttendanceDate = Convert.ToDateTime(row["Attendance DateTime"]);
            timeSheetEmployee.Number = await _dao.GetLastNumber(timeSheetEmployee.GetType());
            timeSheetEmployee.Code = StringLib.GetLastDigit(timeSheetEmployee.Number.ToString());
            timeSheetEmployee.TimeSheetEmployeeLogs = new List<TimeSheetEmployeeLogVO>();
            return timeSheetEmployee;
        }

        /// <summary>
        /// With entries, each entry gives one log whose LogIn is the current time and whose LogOut
        /// is the entry's LogOut; with none, a single open log stamped with the current time is
        /// added.
        /// </summary>
        private void CreateTimeSheetEmployeeLogs(ref TimeSheetEmployeeVO timeSheetEmployee, IList<AttendanceEmployeeTimeVO> attendanceEmployeeTimes)
        {
            TimeSheetEmployeeLogVO timeSheetEmployeeLog = null;
            if (attendanceEmployeeTimes != null && attendanceEmployeeTimes.Count > 0)
            {
                foreach (AttendanceEmployeeTimeVO attendanceEmployeeTime in attendanceEmployeeTimes)
                {
                    timeSheetEmployeeLog = new TimeSheetEmployeeLogVO();
                    timeSheetEmployeeLog.TimeSheetEmployee = timeSheetEmployee;
                    timeSheetEmployeeLog.LogIn = DateTime.Now;
                    timeSheetEmployeeLog.LogOut = attendanceEmployeeTime.LogOut;
                    timeSheetEmployee.TimeSheetEmployeeLogs.Add(timeSheetEmployeeLog);
                }
            }
            else
            {
                for (int i = 0; i < 1; i++)
                {
                    timeSheetEmployeeLog = new TimeSheetEmployeeLogVO();
                    timeSheetEmployeeLog.TimeSheetEmployee = timeSheetEmployee;
                    timeSheetEmployeeLog.LogIn = DateTime.Now;
                    timeSheetEmployee.TimeSheetEmployeeLogs.Add(timeSheetEmployeeLog);
                }
            }
        }
        /// <summary>
        /// Reloads the sheet by Id so the DAO deletes its own loaded instance rather than the
        /// caller's object.
        /// </summary>
        public async Task<string> Delete(TimeSheetEmployeeVO timeSheetEmployee)
        {
            timeSheetEmployee = await _dao.GetTimeSheetEmployee(timeSheetEmployee.Id);
            return await _dao.DeleteAsync(timeSheetEmployee);
        }
        /// <summary>
        /// The order matters: validate filters the logs and rebuilds their LogIn and LogOut before
        /// hoursCalculation sums them, and the code is settled before the merge.
        /// </summary>
        public async Task<string> Persist(TimeSheetEmployeeVO timeSheetEmployee)
        {
            await validate(timeSheetEmployee);
            await getLastCodeNumber(timeSheetEmployee);
            hoursCalculation(timeSheetEmployee);
            return await _dao.MergeAsync(timeSheetEmployee);
        }
        /// <summary>
        /// Sums only logs whose Hours is set, for example 4:00 plus 3:30 gives 7:30, while
        /// RowsCount counts every log, including those without Hours.
        /// </summary>
        private void hoursCalculation(TimeSheetEmployeeVO timeSheetEmployee)
        {
            timeSheetEmployee.Hours = TimeSpan.Zero;
            foreach (TimeSheetEmployeeLogVO timeSheetEmployeeLog in timeSheetEmployee.TimeSheetEmployeeLogs)
            {
                if (timeSheetEmployeeLog.Hours != null)
                {
                    timeSheetEmployee.Hours = timeSheetEmployee.Hours + (TimeSpan)timeSheetEmployeeLog.Hours;
                }
            }
            timeSheetEmployee.RowsCount = timeSheetEmployee.TimeSheetEmployeeLogs.Count;
        }
        private async Task getLastCodeNumber(TimeSheetEmployeeVO timeSheetEmployee)
        {
            // Only a new sheet, with an empty Id, gets a fresh Number; a saved one keeps its own.
            if (timeSheetEmployee.Id == Guid.Empty)
                timeSheetEmployee.Number = await _dao.GetLastNumber(timeSheetEmployee.GetType());
            // Keeps passing Code through StringLib.GetLastDigit until the DAO reports it unused by
            // any other record of this type; an empty Code skips the check.
            while (!string.IsNullOrEmpty(timeSheetEmployee.Code) && await _dao.IsCodeExist(timeSheetEmployee.GetType(), timeSheetEmployee.Id, timeSheetEmployee.Code))
            {
                timeSheetEmployee.Code = StringLib.GetLastDigit(timeSheetEmployee.Code);
            }
        }
        /// <summary>
        /// Throws BEException on the first broken rule and otherwise rewrites the sheet in place:
        /// the date is cut to midnight, logs without TimeLogIn are removed, the rest are sorted,
        /// and LogIn and LogOut are rebuilt from the date plus each time of day.
        /// </summary>
        private async Task validate(TimeSheetEmployeeVO timeSheetEmployee)
        {
            timeSheetEmployee.AttendanceDate = timeSheetEmployee.AttendanceDate.Date;
            //validation 1 // Employee is null
            if (timeSheetEmployee.Employee == null)
                throw new BEException(timeSheetEmployee.Code, BEException.MessageNumber.NoEmployee);
            //validation 2 // Duplicate AttendanceDate for the same employee
            if (await _dao.AttendanceDateHasBeenCaptured(timeSheetEmployee))
                throw new BEException(timeSheetEmployee.Employee.Name + ", " + timeSheetEmployee.CapturingDate.ToShortDateString(), BEException.MessageNumber.NoDuplicate);
            //validation 3 //Incomplete ledger IN & OUT has nulls
            timeSheetEmployee.TimeSheetEmployeeLogs = timeSheetEmployee.TimeSheetEmployeeLogs.Where(o => o.TimeLogIn != null).OrderBy(o => o.LogIn).ToList();
            // A sheet left with no timed log is rejected.
            if (timeSheetEmployee.TimeSheetEmployeeLogs.Count == 0)
                throw new BEException(timeSheetEmployee.Code, BEException.MessageNumber.TimeInOutClashes);
            //validation 4
            //Clashes in Time Logs
            //3.3.2.2. I, O, I, O,
            //Invalid 3.3.2.3.	I, O, I,
            //Invalid 3.3.2.4.	O, I, O
            //Invalid 3.3.2.5.	O, I, I, O
            //Invalid 3.3.2.6.	1 second interval I/O Invalid
            if (timeSheetEmployee.TimeSheetEmployeeLogs.Count(o => o.TimeLogOut == null) > 1)
                throw new BEException(timeSheetEmployee.Code, BEException.MessageNumber.NoLogOut);
            // Each closed log must end at least 0.9 minutes after it starts. For example an entry
            // at 08:00:00 and exit at 08:00:30 gives 0.5 and is rejected. An exit after midnight
            // such as 22:00 to 02:00 gives −1200 and is rejected too, because only time of day is
            // compared.
            double differenceInMinutes = 0;
            foreach (TimeSheetEmployeeLogVO item in timeSheetEmployee.TimeSheetEmployeeLogs)
            {
                if (item.TimeLogOut != null && item.TimeLogIn != null)
                    differenceInMinutes = (((TimeSpan)item.TimeLogOut) - ((TimeSpan)item.TimeLogIn)).TotalMinutes;
                if (item.TimeLogOut != null && differenceInMinutes < 0.9)
                    throw new BEException(item.TimeLogOut.Value.ToString(), BEException.MessageNumber.TimeInOutClashes);
                item.TimeSheetEmployee = timeSheetEmployee;
                item.LogIn = item.TimeSheetEmployee.AttendanceDate.Date + item.TimeLogIn;
                // A null TimeLogOut yields a null LogOut, so the one allowed open log stays open.
                item.LogOut = item.TimeSheetEmployee.AttendanceDate.Date + item.TimeLogOut;
            }
        }
        //Extract Pro rata
        public async Task<IList<AttendanceEmployeeTimeVO>> GetWorkingDaysByDates(EmployeeVO employee, DateTime fromDate, DateTime toDate)
        {
            // Each row is an object array read by position: LogIn, LogOut, day date, day kind and
            // day of week. The kind and day of week are cast directly, so the boxed values must
            // already be of those enum types.
            IList attendanceEmployeeTimeList = await new TimeSheetEmployeeDAO().GetWorkingDaysByDates(employee, fromDate, toDate);
            IList<AttendanceEmployeeTimeVO> attendanceEmployeeTimes = new List<AttendanceEmployeeTimeVO>();
            foreach (object[] field in attendanceEmployeeTimeList)
            {
                int count = 0;
                AttendanceEmployeeTimeVO attendanceEmployeeTime = new AttendanceEmployeeTimeVO();
                attendanceEmployeeTime.LogIn = Convert.ToDateTime(field[count++]);
                attendanceEmployeeTime.LogOut = Convert.ToDateTime(field[count++]);
                attendanceEmployeeTime.AttendanceEmployeeDay = new AttendanceEmployeeDayVO();
                attendanceEmployeeTime.AttendanceEmployeeDay.AttendanceEmployeeDate = Convert.ToDateTime(field[count++]);
                attendanceEmployeeTime.AttendanceEmployeeDay.Kind = (AttendanceDayVO.Kinds)field[count++];
                attendanceEmployeeTime.AttendanceEmployeeDay.AttendanceDay = new AttendanceDayVO();
                attendanceEmployeeTime.AttendanceEmployeeDay.AttendanceDay.DayOfWeek = (DayOfWeek)field[count++];
                attendanceEmployeeTimes.Add(attendanceEmployeeTime);
            }
            return attendanceEmployeeTimes;
        }


        /// <summary>
        /// Each row holds fifteen values in a fixed order: employee Id, Code and two names, project
        /// Id, Code and two names, expense account Id, Code and two names, then year, month and day
        /// count. The direct casts require exactly those types, such as long for the account Code.
        /// An empty result gives an empty list.
        /// </summary>
        internal async Task<IList<EmployeeTimeSheetProject>> GetEmployeeTimeSheetProject(Guid employeeId, DateTime salaryMonth, Data.VO.Commons.BranchVO branch, Data.VO.HR.HRDictionaryVO department)
        {
            IList list = await _dao.GetEmployeeTimeSheetProject(employeeId, salaryMonth, branch, department);

            IList<EmployeeTimeSheetProject> employeeTimeSheetProjects = new List<EmployeeTimeSheetProject>();
            if (list.Count > 0)
            {
                EmployeeTimeSheetProject employeeTimeSheetProject = new EmployeeTimeSheetProject();
                foreach (object[] field in list)
                {
                    int count = 0;
                    employeeTimeSheetProject = new EmployeeTimeSheetProject();
                    employeeTimeSheetProject.Employee = new EmployeeVO();
                    employeeTimeSheetProject.Employee.Id = (Guid)field[count++];
                    employeeTimeSheetProject.Employee.Code = (string)field[count++];
                    employeeTimeSheetProject.Employee.LocalName = (string)field[count++];
                    employeeTimeSheetProject.Employee.EnglishName = (string)field[count++];
                    employeeTimeSheetProject.Project = new Data.VO.Construction.ProjectVO();
                    employeeTimeSheetProject.Project.Id = (Guid)field[count++];
                    employeeTimeSheetProject.Project.Code = (string)field[count++];
                    employeeTimeSheetProject.Project.LocalName = (string)field[count++];
                    employeeTimeSheetProject.Project.EnglishName = (string)field[count++];
                    employeeTimeSheetProject.Project.ProjectExpenses = new Data.VO.Accounts.AccountVO();
                    employeeTimeSheetProject.Project.ProjectExpenses.Id = (Guid)field[count++];
                    employeeTimeSheetProject.Project.ProjectExpenses.Code = (long)field[count++];
                    employeeTimeSheetProject.Project.ProjectExpenses.LocalName = (string)field[count++];
                    employeeTimeSheetProject.Project.ProjectExpenses.EnglishName = (string)field[count++];
                    employeeTimeSheetProject.TimesheetYear = Convert.ToInt32(field[count++]);
                    employeeTimeSheetProject.TimesheetMonth = Convert.ToInt32(field[count++]);
                    employeeTimeSheetProject.ProjectDays = Convert.ToInt32(field[count++]);
                    employeeTimeSheetProjects.Add(employeeTimeSheetProject);
                }
            }
            return employeeTimeSheetProjects;
        }
    }
}
