/*
 * Manages attendance-machine settings and turns raw punch logs from a machine into per-employee,
 * per-day timesheet records. The create, delete and persist paths share the `_dao` field;
 * `Persist` runs `validate` first, and `validate` also rewrites the IP address before the merge.
 * `GenerateTimesheetFromMachine` reloads the machine settings and sorts the logs. It then resolves
 * employees, optionally deletes stored timesheets, and loads or creates one timesheet per employee
 * and day. Each punch becomes a login/logout pair through `setAutoLogin` or `setAutoLogout`, as
 * chosen by `LogMode`. `RearrangeTimeSheetLogs` re-pairs every time in order before hours are
 * totalled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Business.Commons;
using Business.Tools;
using Data;
using Data.DAO;
using Data.DAO.Commons;
using Data.DAO.HR.Attendance;
using Data.VO;
using Data.VO.HR;
using Data.VO.HR.Attendance;

namespace Business.HR.Attendance
{
    public class AttendanceMachineBE
    {
        /// <summary>
        /// Used by the settings methods only; the timesheet and lookup paths create their own DAO
        /// instances.
        /// </summary>
        private AttendanceMachineDAO _dao = new();
        /// <summary>
        /// Returns an unsaved machine whose `Number` and `Code` come from the DAO's last stored
        /// values; the code is passed through `StringLib.GetLastDigit` before being returned.
        /// </summary>
        public async Task<AttendanceMachineVO> GetNewAttendanceMachine()
        {
            AttendanceMachineVO attendanceMachine = new();
            attendanceMachine.Number = await _dao.GetLastNumber(attendanceMachine.GetType(), "", "");
            attendanceMachine.Code = await _dao.GetLastCode(attendanceMachine.GetType(), "", "", "", "Code");
            attendanceMachine.Code = StringLib.GetLastDigit(attendanceMachine.Code);
            return attendanceMachine;
        }
        public async Task<string> Delete(AttendanceMachineVO attendanceMachine)
        {
            return await _dao.DeleteAsync(attendanceMachine);
        }
        public async Task<string> Persist(AttendanceMachineVO attendanceMachine)
        {
            // `validate` throws `BEException` on the first failed rule, so nothing is merged on
            // failure; it also mutates the object, so the merge stores the normalized IP address.
            await validate(attendanceMachine);
            return await _dao.MergeAsync(attendanceMachine);
        }
        private async Task validate(AttendanceMachineVO attendanceMachine)
        {
            // Uniqueness is checked against other rows, with the machine's own `Id` passed so that
            // editing an existing record does not collide with itself.
            if (await _dao.IsCodeExist(attendanceMachine.GetType(), attendanceMachine.Id, attendanceMachine.Code, "Code"))
            {
                throw new BEException(attendanceMachine.Name, BEException.MessageNumber.CodeExist);
            }
            // `Number` is compared as text against the "Number" column, reusing the same existence
            // check as the code.
            if (await _dao.IsCodeExist(attendanceMachine.GetType(), attendanceMachine.Id, attendanceMachine.Number.ToString(), "Number"))
            {
                throw new BEException(attendanceMachine.Name, BEException.MessageNumber.NumerExist);
            }
            if (await _dao.IsNameExist(attendanceMachine))
            {
                throw new BEException(attendanceMachine.NameDisplay, BEException.MessageNumber.NameIsExist);
            }
            // `Port` and `IpAddress` must be non-empty; whitespace-only values pass here.
            if (string.IsNullOrEmpty(attendanceMachine.Port))
            {
                throw new BEException("Port", BEException.MessageNumber.FieldIsNull);
            }
            if (string.IsNullOrEmpty(attendanceMachine.IpAddress))
            {
                throw new BEException("IpAddress", BEException.MessageNumber.FieldIsNull);
            }
            // `StartFromDays` of zero or less is rejected.
            if (attendanceMachine.StartFromDays <= 0)
            {
                throw new BEException("StartFromDays", BEException.MessageNumber.MustBeGreaterThanZero);
            }
            attendanceMachine.IpAddress = attendanceMachine.IpAddress.Replace(" ", "");
            attendanceMachine.IpAddress = attendanceMachine.IpAddress.Replace(",", ".");
        }
        /// <summary>
        /// Appends the built timesheets to `timeSheetEmployees`; `logs` holds raw punches, each
        /// with the employee number in `IndRegID` and the punch time in `DateTimeRecord`.
        /// </summary>
        public async Task GenerateTimesheetFromMachine(
            IList<TimeSheetEmployeeVO> timeSheetEmployees,
            ICollection<AttendanceMachineVO> logs,
            AttendanceMachineVO machineSettings,
            DateTime fromDate, DateTime toDate
            )
        {
            // Only the `Id` of the passed settings is used; every other setting is reloaded from
            // the database.
            machineSettings = await new AttendanceMachineDAO().GetAttendanceMachine(machineSettings.Id);
            if (machineSettings == null)
                throw new BEException("Machine settings not found", BEException.MessageNumber.FieldIsNull);
            if (logs == null)
                throw new BEException("Logs are null", BEException.MessageNumber.FieldIsNull);

            // Orders punches by employee, then time, before export and grouping.
            logs = logs.OrderBy(o => o.IndRegID).ThenBy(o => o.DateTimeRecord).ToList();

            // The spreadsheet export swallows its own errors, so a failed export never stops
            // timesheet generation.
            exportLogsToExcel(logs);

            // Employees are looked up by number; punches whose number matches no employee still
            // get a timesheet object, but it is skipped at the `Employee != null` check.
            IList<int> empNumbers = logs.Select(o => o.IndRegID).Distinct().ToList();
            IList<EmployeeVO> employees = await new EmployeeBE().GetEmployeesByNumber(empNumbers);
            if (employees == null || employees.Count == 0)
                throw new BEException($"Logs: {logs.Count}", BEException.MessageNumber.NoEmployee);
            List<IGrouping<int, AttendanceMachineVO>> logGroupsByEmployee = logs.GroupBy(o => o.IndRegID).ToList();
            // In Delete mode, the rows returned by `DeleteTimeSheetEmployeeByNumber` for these
            // employee numbers and the date range are passed to `DeleteListAsync` before new data
            // is built.
            if (machineSettings.DeleteExistingData == AttendanceMachineVO.DeleteExistingDataTypes.Delete)
            {
                TimeSheetEmployeeDAO timeSheetEmployeeDAO = new();
                IList<TimeSheetEmployeeVO> currentTimeSheetEmployees = await new TimeSheetEmployeeDAO().DeleteTimeSheetEmployeeByNumber(logs.Select(o => o.IndRegID).Distinct().ToList(),
                   fromDate, toDate, machineSettings);
                await timeSheetEmployeeDAO.DeleteListAsync(currentTimeSheetEmployees);
            }
            foreach (IGrouping<int, AttendanceMachineVO> logGroupByEmployee in logGroupsByEmployee)
            {
                IList<AttendanceMachineVO> currentTimeSheetEmployeeList = logs.Where(o => o.IndRegID == logGroupByEmployee.Key).OrderBy(o => o.DateTimeRecord).ToList();
                var logGroupsBydate = currentTimeSheetEmployeeList.GroupBy(o => o.DateTimeRecord.Date).ToList();
                foreach (var logGroupBydate in logGroupsBydate)
                {
                    IList<AttendanceMachineVO> currentTimeSheetEmployeeList_ByDate = currentTimeSheetEmployeeList.Where(o => o.DateTimeRecord.Date == logGroupBydate.Key).ToList();
                    // Loads any stored timesheet for this employee and day, so re-importing merges
                    // with existing logs instead of creating a second record.
                    TimeSheetEmployeeVO timeSheetEmployee = await new TimeSheetEmployeeDAO().GetTimeSheetEmployee(logGroupByEmployee.Key, logGroupBydate.Key);
                    if (timeSheetEmployee == null)
                    {
                        timeSheetEmployee = new();
                        await new TimeSheetEmployeeBE().GetNewTimeSheetEmployee(timeSheetEmployee, false);
                        // `SingleOrDefault` throws if two employees share the same number.
                        timeSheetEmployee.Employee = employees.SingleOrDefault(o => o.Number == logGroupByEmployee.Key);
                        if (timeSheetEmployee.TimeSheetEmployeeLogs == null)
                            timeSheetEmployee.TimeSheetEmployeeLogs = new List<TimeSheetEmployeeLogVO>();
                    }
                    else
                    {
                        // Keeps only stored logs that have both times and whose login and logout
                        // both fail to match any incoming punch of the day to the minute.
                        // Incomplete logs and matched logs are dropped, and the incoming punches
                        // rebuild them.
                        timeSheetEmployee.TimeSheetEmployeeLogs = timeSheetEmployee.TimeSheetEmployeeLogs.Where(currentLog =>
                        {
                            if (currentLog.LogIn != null && currentLog.LogOut != null && currentLog.LogIn.HasValue && currentLog.LogOut.HasValue && currentTimeSheetEmployeeList_ByDate.Any(current => ((current.DateTimeRecord.Date == currentLog.LogIn.Value.Date && current.DateTimeRecord.Hour == currentLog.LogIn.Value.Hour && current.DateTimeRecord.Minute == currentLog.LogIn.Value.Minute) || (current.DateTimeRecord.Date == currentLog.LogOut.Value.Date && current.DateTimeRecord.Hour == currentLog.LogOut.Value.Hour && current.DateTimeRecord.Minute == currentLog.LogOut.Value.Minute))) == false)
                                return true;
                            else
                                return false;
                        }).ToList();
                    }
                    timeSheetEmployee.AttendanceMachine = machineSettings;
                    if (timeSheetEmployee.Employee != null)
                    {
                        timeSheetEmployee.AttendanceDate = logGroupBydate.Key;
                        foreach (AttendanceMachineVO attendanceMachine in currentTimeSheetEmployeeList_ByDate)
                        {

                            // Punches too close to the last log are ignored. For example, with
                            // `IgnoreIntervalTime` 5 and the last log open at 08:00, a punch at
                            // 08:03 is skipped (08:05 > 08:03) while 08:06 is kept. If the last
                            // log is closed, the interval counts from its logout.
                            if (machineSettings.IgnoreIntervalTime > 0 && timeSheetEmployee.TimeSheetEmployeeLogs.Count > 0 && timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1].LogIn != null)
                            {
                                var lastLog = timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1];
                                if (lastLog.LogOut != null && lastLog.LogOut.HasValue && lastLog.LogOut.Value.AddMinutes(machineSettings.IgnoreIntervalTime) > attendanceMachine.DateTimeRecord)
                                {
                                    continue;
                                }
                                else if (!lastLog.LogOut.HasValue && lastLog.LogIn.Value.AddMinutes(machineSettings.IgnoreIntervalTime) > attendanceMachine.DateTimeRecord)
                                {
                                    continue;
                                }
                            }

                            TimeSheetEmployeeLogVO timeSheetEmployeeLog = new();
                            timeSheetEmployeeLog.AttendanceMachine = machineSettings;
                            #region check attendance time and shift
                            if (machineSettings.LogMode == AttendanceMachineVO.LogModes.DeviceMode)
                            {
                                // In DeviceMode the machine's in/out flag decides the direction.
                                // Any value other than 0 or 1 leaves both times of the new log
                                // unset.
                                if (attendanceMachine.dwInOutMode == 0)//Log In
                                {
                                    await setAutoLogin(timeSheetEmployeeLog, timeSheetEmployee.Employee.Id, attendanceMachine.DateTimeRecord, timeSheetEmployee);
                                }
                                else if (attendanceMachine.dwInOutMode == 1)//Log Out
                                {
                                    // `addToList` is false here, so a logout punch never closes
                                    // the previous log directly; it lands in a new log and is
                                    // re-paired by `RearrangeTimeSheetLogs`.
                                    await setAutoLogout(timeSheetEmployeeLog, attendanceMachine.DateTimeRecord, timeSheetEmployee, false);
                                }
                            }
                            else if (machineSettings.LogMode == AttendanceMachineVO.LogModes.RecordSequence)
                            {
                                #region Log In
                                // In RecordSequence mode a punch opens a new log when there are no
                                // logs yet or the last log is complete. Otherwise it is treated as
                                // the logout of the last log.
                                if (timeSheetEmployee.TimeSheetEmployeeLogs.Count == 0
                                    || (timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1].LogIn.HasValue
                                        && timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1].LogOut.HasValue))
                                {
                                    // A punch whose exact time already appears as any login or
                                    // logout is skipped, which keeps re-imports from duplicating
                                    // stored pairs.
                                    if ((timeSheetEmployee.TimeSheetEmployeeLogs.Count > 0 && timeSheetEmployee.TimeSheetEmployeeLogs.Count(o => o.LogIn == attendanceMachine.DateTimeRecord) > 0)
                                        || (timeSheetEmployee.TimeSheetEmployeeLogs.Count > 0 && timeSheetEmployee.TimeSheetEmployeeLogs.Count(o => o.LogOut == attendanceMachine.DateTimeRecord) > 0))
                                    {
                                        continue;
                                    }
                                    await setAutoLogin(timeSheetEmployeeLog, timeSheetEmployee.Employee.Id, attendanceMachine.DateTimeRecord, timeSheetEmployee);
                                }
                                #endregion Log In
                                #region Log Out
                                else
                                {
                                    // True when the last log is still open; `setAutoLogout` then
                                    // writes the punch onto that log and returns true, so no new
                                    // log is added.
                                    bool addToList = !timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1].LogOut.HasValue;
                                    if (await setAutoLogout(timeSheetEmployeeLog, attendanceMachine.DateTimeRecord, timeSheetEmployee, addToList))
                                    {
                                        continue;
                                    }
                                }
                                #endregion Log Out
                            }
                            #endregion check attendance time and shift
                            // Every new log is tagged `LogIn` regardless of direction;
                            // `setAutoLogin` and `setAutoLogout` look for this tag when searching
                            // existing logs.
                            timeSheetEmployeeLog.EntryType = TimeSheetEmployeeLogVO.EntryTypes.LogIn;
                            timeSheetEmployeeLog.TimeSheetEmployee = timeSheetEmployee;
                            // A new log is added only if no existing log shares its login or its
                            // logout time.
                            if (timeSheetEmployee.TimeSheetEmployeeLogs.Count(o => ((o.LogIn.HasValue && o.LogIn == timeSheetEmployeeLog.LogIn) || (o.LogOut.HasValue && o.LogOut == timeSheetEmployeeLog.LogOut))) == 0)
                            {
                                timeSheetEmployee.TimeSheetEmployeeLogs.Add(timeSheetEmployeeLog);
                            }
                        }
                        // Re-pairs all collected times chronologically before the row count and
                        // hours are computed.
                        RearrangeTimeSheetLogs(ref timeSheetEmployee);
                        timeSheetEmployees.Add(timeSheetEmployee);
                        timeSheetEmployee.RowsCount = timeSheetEmployee.TimeSheetEmployeeLogs.Count;
                        // Total hours sum the per-log `Hours` of logs that have both times and a
                        // value for `Hours`.
                        timeSheetEmployee.Hours = new TimeSpan(timeSheetEmployee.TimeSheetEmployeeLogs.Where(o => o.LogIn.HasValue && o.LogOut.HasValue && o.Hours.HasValue).Sum(o => o.Hours.Value.Ticks));
                    }
                }
            }
        }
        /// <summary>
        /// Writes the sorted punches to a two-column spreadsheet in the working directory, and any
        /// exception is discarded.
        /// </summary>
        private void exportLogsToExcel(ICollection<AttendanceMachineVO> logs)
        {
            try
            {


                DataTable dt = new DataTable();
                dt.Columns.Add("IndRegID");
                dt.Columns.Add("DateTimeRecord");
                foreach (AttendanceMachineVO log in logs)
                {
                    dt.Rows.Add(log.IndRegID, log.DateTimeRecord);
                }
                // Date and time parts are concatenated without zero padding, so different moments
                // can give the same name: day 1 of month 12 and day 11 of month 2 both produce
                // "112".
                string path = $"AttendanceMachineLogs_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                dt.SaveDataTableToExcel(path);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Flattens every non-null login and logout into one sorted list and deals the times back
        /// out in pairs over the existing logs. For example, logs (08:00, 12:00) and (09:00, none)
        /// give sorted times 08:00, 09:00, 12:00, which become (08:00, 09:00) and (12:00, none).
        /// The number of logs never changes; surplus logs get null times.
        /// </summary>
        public void RearrangeTimeSheetLogs(ref TimeSheetEmployeeVO timeSheetEmployee)
        {
            List<DateTime?> logs = new();
            foreach (TimeSheetEmployeeLogVO log in timeSheetEmployee.TimeSheetEmployeeLogs)
            {
                if (log.LogIn != null)
                    logs.Add(log.LogIn.Value);
                if (log.LogOut != null)
                    logs.Add(log.LogOut.Value);
            }
            logs.Sort();
            int logIndex = 0;
            foreach (TimeSheetEmployeeLogVO log in timeSheetEmployee.TimeSheetEmployeeLogs)
            {
                if (logIndex < logs.Count)
                    log.LogIn = logs[logIndex++];
                else
                    log.LogIn = null;
                if (logIndex < logs.Count)
                    log.LogOut = logs[logIndex++];
                else
                    log.LogOut = null;
            }
        }

        /// <summary>
        /// Fills a log for a logout punch and returns true only when the punch was written onto the
        /// last existing log instead of into `timeSheetEmployeeLog`.
        /// </summary>
        private async Task<bool> setAutoLogout(TimeSheetEmployeeLogVO timeSheetEmployeeLog, DateTime dateTimeRecord, TimeSheetEmployeeVO timeSheetEmployee, bool addtoList)
        {

            // 1 January 1900 marks "no automatic time"; only a result with a year above 1999
            // counts as a real time.
            DateTime autoLogin = new DateTime(1900, 1, 1);
            // `FirstOrDefault` picks the earliest matching log in list order. If any
            // `LogIn`-tagged log already has a logout, the automatic-logout lookup is skipped.
            TimeSheetEmployeeLogVO lastlog = timeSheetEmployee.TimeSheetEmployeeLogs.FirstOrDefault(o => o.EntryType == TimeSheetEmployeeLogVO.EntryTypes.LogIn && o.LogOut != null);
            if (lastlog != null)
            {
                // Whether or not the minute matches, `autoLogin` stays at the 1900 marker in this
                // branch.
                if (lastlog.LogOut.Value.Day == dateTimeRecord.Day && lastlog.LogOut.Value.Month == dateTimeRecord.Month && lastlog.LogOut.Value.Year == dateTimeRecord.Year && lastlog.LogOut.Value.Minute == dateTimeRecord.Minute && lastlog.LogOut.Value.Hour == dateTimeRecord.Hour)//Check if log process from local db(has been worked before and exists in timeSheet) 
                {
                    autoLogin = new DateTime(1900, 1, 1);
                }
            }
            else
            {
                // Asks the employee's attendance settings for an automatic logout time for the
                // punch's date.
                autoLogin = await new AttendanceEmployeeDAO().GetEmployeeAutoLogin(timeSheetEmployee.Employee.Id, dateTimeRecord, AttendanceEmployeeTimeVO.LogTypes.AutoLogOut);
            }
            if (autoLogin.Year > 1999)
            {
                // With an automatic logout, the punch itself becomes the login and the automatic
                // time closes the pair.
                timeSheetEmployeeLog.LogIn = dateTimeRecord;
                timeSheetEmployeeLog.LogOut = autoLogin;
            }
            else
            {
                if (addtoList == false)
                {
                    // Without an automatic time, the punch becomes the logout of the new log,
                    // leaving its login empty until re-pairing.
                    timeSheetEmployeeLog.LogOut = dateTimeRecord;
                }
                else if (addtoList)
                {
                    timeSheetEmployee.TimeSheetEmployeeLogs[timeSheetEmployee.TimeSheetEmployeeLogs.Count - 1].LogOut = dateTimeRecord;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Fills a log for a login punch, using an automatic login from the employee's attendance
        /// settings only when no `LogIn`-tagged log with a login time exists yet.
        /// </summary>
        private async Task setAutoLogin(TimeSheetEmployeeLogVO timeSheetEmployeeLog, Guid employeeId, DateTime dateTimeRecord, TimeSheetEmployeeVO timeSheetEmployee)
        {

            DateTime autoLogin = new DateTime(1900, 1, 1);
            TimeSheetEmployeeLogVO lastlog = timeSheetEmployee.TimeSheetEmployeeLogs.FirstOrDefault(o => o.EntryType == TimeSheetEmployeeLogVO.EntryTypes.LogIn && o.LogIn.HasValue);
            if (lastlog != null)
            {
                if (lastlog.LogIn.Value.Day == dateTimeRecord.Day && lastlog.LogIn.Value.Month == dateTimeRecord.Month && lastlog.LogIn.Value.Year == dateTimeRecord.Year && lastlog.LogIn.Value.Hour == dateTimeRecord.Hour && lastlog.LogIn.Value.Minute == dateTimeRecord.Minute)//Check if log process from local db(has been worked before and exists in timeSheet)
                {
                    autoLogin = new DateTime(1900, 1, 1);
                }
            }
            else
            {
                autoLogin = await new AttendanceEmployeeDAO().GetEmployeeAutoLogin(employeeId, dateTimeRecord, AttendanceEmployeeTimeVO.LogTypes.AutoLogin);
            }
            if (autoLogin.Year > 1999)
            {
                // With an automatic login, that time opens the pair and the punch closes it.
                timeSheetEmployeeLog.LogIn = autoLogin;
                timeSheetEmployeeLog.LogOut = dateTimeRecord;
            }
            else
            {
                timeSheetEmployeeLog.LogIn = dateTimeRecord;
                // This automatic-logout lookup runs even when an existing log caused the
                // automatic-login lookup to be skipped.
                var autoLogOut = await new AttendanceEmployeeDAO().GetEmployeeAutoLogin(timeSheetEmployee.Employee.Id, dateTimeRecord, AttendanceEmployeeTimeVO.LogTypes.AutoLogOut);
                if (autoLogOut.Year > 1999)
                {
                    timeSheetEmployeeLog.LogOut = autoLogOut;
                }
            }
        }

        /// <summary>
        /// Resolves a machine's `Id` from its IP address and port, throwing `BEException` when no
        /// row matches and returning the first `Id` when several do.
        /// </summary>
        public async Task<Guid> GetIdBy(string ipAddress, string port)
        {
            IList list = await new AttendanceMachineDAO().GetIdBy(ipAddress, port);
            if (list.Count == 0)
                throw new BEException("Machine settings not found", BEException.MessageNumber.FieldIsNull);
            return (Guid)list[0];
        }
    }
}
