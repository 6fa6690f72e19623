/*
 * Builds, checks, stores and reshapes employee attendance-year records, and turns raw time-sheet
 * logs into per-day shift rows. A new record comes from GetNewAttendanceEmployeeYear and is filled
 * with employees and with days copied from the attendance year's day templates. Persist then runs
 * validate, which also rewrites log dates in place, before merging through the shared DAO.
 * SetEmployeeListAttendanceDays reloads each employee's year, overwrites the days in a date range
 * from weekday templates and saves it. For reporting, GetAttendanceShiftEmployeeBy reads flat log
 * rows and ConvertTimeSheetToShift groups them by employee and day and pairs them;
 * AdjustShiftTimesToRange then pushes times past the shift end onto the following day's row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data;
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Business.Tools;

namespace Business.HR.Attendance {
    public class AttendanceEmployeeBE {


        /// <summary>
        /// Shared DAO used by Delete, validate, Persist and GetNewAttendanceEmployeeYear; the other
        /// loading methods create their own DAO instance per call.
        /// </summary>
        private Data.DAO.HR.Attendance.AttendanceEmployeeDAO _dao = new Data.DAO.HR.Attendance.AttendanceEmployeeDAO();

        /// <summary>
        /// Only the Id of the argument is used: the stored record is reloaded, that loaded instance
        /// is what gets deleted, and the DAO's result string is returned as is.
        /// </summary>
        public async Task<string> Delete(AttendanceEmployeeYearVO attendanceEmployeeYear) {
           attendanceEmployeeYear = await _dao.GetAttendanceEmployeeYear(attendanceEmployeeYear.Id);
            return await _dao.DeleteAsync(attendanceEmployeeYear);
        }
        /// <summary>
        /// Checks run in order and the first failure throws a BEException, so later checks rely on
        /// earlier ones having passed (for example, the employee list is non-empty and every entry
        /// has an Employee). AttendanceEmployeeDays must be non-null. Besides checking, this method
        /// changes the record: it fills missing AttendanceDay links and moves log times onto their
        /// day's date, and Persist saves those changes.
        /// </summary>
        private async Task validate(AttendanceEmployeeYearVO attendanceEmployeeYear) {
            if (await _dao.IsCodeExist(attendanceEmployeeYear.GetType(),attendanceEmployeeYear.Id, attendanceEmployeeYear.Code)) {
                throw new BEException(attendanceEmployeeYear.Code, BEException.MessageNumber.CodeExist);
            }

            // An empty employee list is rejected as well as a null one.
            if (attendanceEmployeeYear.AttendanceEmployees == null || attendanceEmployeeYear.AttendanceEmployees.Count == 0) {
                throw new BEException(attendanceEmployeeYear.Code, BEException.MessageNumber.AddClient);
            }
            if (attendanceEmployeeYear.AttendanceEmployees.Any(o => o.Employee == null)) {
                throw new BEException(attendanceEmployeeYear.Code, BEException.MessageNumber.NoEmployee);
            }
            
            foreach (AttendanceEmployeeVO attendaceEmployee in attendanceEmployeeYear.AttendanceEmployees) {
                // The year is reached through each child's back reference, so every child must
                // have AttendanceEmployeeYear set, as addEmployeeTOAttendance does.
                if (attendaceEmployee.AttendanceEmployeeYear.AttendanceYear == null) {
                    throw new BEException("Attendance Year", BEException.MessageNumber.FieldIsNull);
                }
                // Any count above zero from the DAO for an entry aborts the save with the
                // OneEmpolyeeOnly message before any day is checked.
                if (await _dao.AttendanceEmployeeCount(attendaceEmployee) > 0) {
                    throw new BEException(attendanceEmployeeYear.Code, BEException.MessageNumber.OneEmpolyeeOnly);
                }
            }
            foreach (AttendanceEmployeeDayVO attendanceEmployeeDay in attendanceEmployeeYear.AttendanceEmployeeDays) {
                // Each day may hold at most one AutoLogin time and at most one AutoLogOut time;
                // other log types are not limited.
                if (attendanceEmployeeDay.AttendanceEmployeeTimes.Count(_=> _.LogType == AttendanceEmployeeTimeVO.LogTypes.AutoLogin)>1) {
                    throw new BEException("Auto Login", BEException.MessageNumber.OnlyOneIsDefault);
                }
                if (attendanceEmployeeDay.AttendanceEmployeeTimes.Count(_=> _.LogType == AttendanceEmployeeTimeVO.LogTypes.AutoLogOut)>1) {
                    throw new BEException("Auto Logout", BEException.MessageNumber.OnlyOneIsDefault);
                }
                // Relinks a day to the year's template day with the same calendar date. The link
                // stays null when no template matches, and SingleOrDefault throws if two template
                // days share that date. AttendanceYear and its AttendanceDays must be loaded
                // whenever any link is missing.
                if (attendanceEmployeeDay.AttendanceDay == null) {
                    attendanceEmployeeDay.AttendanceDay = attendanceEmployeeYear.AttendanceYear.AttendanceDays.SingleOrDefault(_=>_.AttendanceDate.Date == attendanceEmployeeDay.AttendanceEmployeeDate.Date);
                }

                //setting LogTime to the selected date to calculate
                foreach (AttendanceEmployeeTimeVO attendanceEmployeeTime in attendanceEmployeeDay.AttendanceEmployeeTimes) {
                    //setting LogIn date to selected date
                    if (attendanceEmployeeTime.LogIn.Date != attendanceEmployeeDay.AttendanceEmployeeDate.Date) {
                        // Keeps hour, minute and second but takes year, month and day from the
                        // day's date, so a login held on another date at 08:30:15 becomes the
                        // day's date at 08:30:15. Fractional seconds are dropped when a time is
                        // rewritten; times already on the right date are left untouched.
                        attendanceEmployeeTime.LogIn = new DateTime(attendanceEmployeeDay.AttendanceEmployeeDate.Year,attendanceEmployeeDay.AttendanceEmployeeDate.Month,attendanceEmployeeDay.AttendanceEmployeeDate.Day, attendanceEmployeeTime.LogIn.Hour, attendanceEmployeeTime.LogIn.Minute, attendanceEmployeeTime.LogIn.Second);
                    }
                    //setting LogOut date to selected date
                    if (attendanceEmployeeTime.LogOut.Date != attendanceEmployeeDay.AttendanceEmployeeDate.Date) {
                        attendanceEmployeeTime.LogOut = new DateTime(attendanceEmployeeDay.AttendanceEmployeeDate.Year, attendanceEmployeeDay.AttendanceEmployeeDate.Month, attendanceEmployeeDay.AttendanceEmployeeDate.Day, attendanceEmployeeTime.LogOut.Hour, attendanceEmployeeTime.LogOut.Minute, attendanceEmployeeTime.LogOut.Second);
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites the kind and times of each employee day whose date falls within
        /// fromDate..toDate (inclusive, compared by date only) with the template for its weekday.
        /// The weekday comes from the day's linked AttendanceDay, not from its own date, so that
        /// link must be set for days in range. attendanceDays must hold a template for every
        /// weekday that occurs, because First throws otherwise. Days outside the range are left as
        /// they are.
        /// </summary>
        public void SetEmployeeAttendanceDays(ref AttendanceEmployeeYearVO attendanceYear, IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime toDate) {
            AttendanceEmployeeDayVO attendanceEmployeeDay = null;
            AttendanceDayVO attendanceDay = null;
            for (int index = 0; index < attendanceYear.AttendanceEmployeeDays.Count; index++) {
                attendanceEmployeeDay = attendanceYear.AttendanceEmployeeDays[index];
                if (attendanceEmployeeDay.AttendanceEmployeeDate.Date >= fromDate.Date && attendanceEmployeeDay.AttendanceEmployeeDate.Date <= toDate.Date) {
                    switch (attendanceYear.AttendanceEmployeeDays[index].AttendanceDay.DayOfWeek) {
                        case DayOfWeek.Saturday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Saturday);
                            break;
                        case DayOfWeek.Sunday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Sunday);
                            break;
                        case DayOfWeek.Monday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Monday);
                            break;
                        case DayOfWeek.Tuesday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Tuesday);
                            break;
                        case DayOfWeek.Wednesday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Wednesday);
                            break;
                        case DayOfWeek.Thursday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Thursday);
                            break;
                        case DayOfWeek.Friday:
                            attendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Friday);
                            break;
                    }
                }
                // attendanceDay is reset to null after each use, so a day outside the range never
                // reuses the previous day's template.
                if (attendanceDay != null) {
                    // The ref call swaps the local variable for a newly built day. The list
                    // element itself keeps its date and AttendanceDay link and only receives that
                    // day's Kind and fresh copies of its times below.
                    ConvertAttendanceDayAttendanceEmployeeDay(attendanceDay, ref attendanceEmployeeDay);
                    attendanceDay = null;
                    attendanceYear.AttendanceEmployeeDays[index].AttendanceEmployeeTimes = new List<AttendanceEmployeeTimeVO>();
                    attendanceYear.AttendanceEmployeeDays[index].Kind = attendanceEmployeeDay.Kind;
                    foreach (var log in attendanceEmployeeDay.AttendanceEmployeeTimes) {
                        var time = new AttendanceEmployeeTimeVO();
                        // Each copied time points back to the list element rather than to the
                        // temporary day, so the temporary day and its time objects are discarded
                        // after this loop.
                        time.AttendanceEmployeeDay = attendanceYear.AttendanceEmployeeDays[index];
                        time.LogIn = log.LogIn;
                        time.LogOut = log.LogOut;
                        time.LogType = log.LogType;
                        attendanceYear.AttendanceEmployeeDays[index].AttendanceEmployeeTimes.Add(time);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a standalone employee day from a template day with the same date and kind and a
        /// copy of each template time. The result has no AttendanceEmployeeYear set and replaces
        /// the caller's variable through ref.
        /// </summary>
        void ConvertAttendanceDayAttendanceEmployeeDay(AttendanceDayVO attendanceDay, ref AttendanceEmployeeDayVO currentAttendanceEmployeeDay) {
            currentAttendanceEmployeeDay = new AttendanceEmployeeDayVO();
            currentAttendanceEmployeeDay.AttendanceDay = attendanceDay;
            currentAttendanceEmployeeDay.AttendanceEmployeeDate = attendanceDay.AttendanceDate;
            currentAttendanceEmployeeDay.Kind = attendanceDay.Kind;
            currentAttendanceEmployeeDay.AttendanceEmployeeTimes = new List<AttendanceEmployeeTimeVO>();
            //Copy Timings
            foreach (AttendanceTimeVO attendanceTime in attendanceDay.AttendanceTimes) {
                var time = new AttendanceEmployeeTimeVO();
                time.AttendanceEmployeeDay = currentAttendanceEmployeeDay;
                time.LogIn = attendanceTime.LogIn;
                time.LogOut = attendanceTime.LogOut;
                time.LogType = attendanceTime.LogType;
                currentAttendanceEmployeeDay.AttendanceEmployeeTimes.Add(time);
            }
        }
        public async Task<AttendanceEmployeeYearVO> GetAttendanceEmployeeYear(Guid attendanceEmployeeYearId) {
            return await new Data.DAO.HR.Attendance.AttendanceEmployeeDAO().GetAttendanceEmployeeYear(attendanceEmployeeYearId);
        }
        /// <summary>
        /// validate runs first and may throw, in which case nothing is merged; the record passed in
        /// is changed by validate before MergeAsync sees it.
        /// </summary>
        public async Task<string> Persist(AttendanceEmployeeYearVO attendanceEmployeeYear, bool isMulti) {
            await validate(attendanceEmployeeYear);
            return await _dao.MergeAsync(attendanceEmployeeYear);
        }
        /// <summary>
        /// Adds a child entry for each employee whose Id is not yet in the list. Because the check
        /// also sees entries added earlier in the same loop, duplicate Ids in the input are added
        /// once. AttendanceEmployees must be non-null and every existing entry must have an
        /// Employee.
        /// </summary>
        public void addEmployeeTOAttendance(ref AttendanceEmployeeYearVO attendanceEmployeeYear, IList<EmployeeVO> employees) {
            foreach (var employee in employees) {
                if (!attendanceEmployeeYear.AttendanceEmployees.Any(o => o.Employee.Id == employee.Id)) {
                    var child = new AttendanceEmployeeVO();
                    child.AttendanceEmployeeYear = attendanceEmployeeYear;
                    child.Employee = employee;
                    attendanceEmployeeYear.AttendanceEmployees.Add(child);
                }
            }
        }

        /// <summary>
        /// Discards any existing employee days and rebuilds one per day of the attendance year.
        /// AttendanceYear is first replaced with a freshly loaded copy, with its days, looked up by
        /// the current AttendanceYear's Id, which must therefore be set.
        /// </summary>
        public async Task CreateAttendanceEmployeeDay(AttendanceEmployeeYearVO attendanceEmployeeYear) {
            attendanceEmployeeYear.AttendanceEmployeeDays = new List<AttendanceEmployeeDayVO>();
            attendanceEmployeeYear.AttendanceYear = await new Data.DAO.HR.Attendance.AttendanceYearDAO().GetAttendanceDaysBy(attendanceEmployeeYear.AttendanceYear.Id);
            AttendanceEmployeeDayVO attendanceEmployeeDay = null;
            foreach (AttendanceDayVO attendanceDay in attendanceEmployeeYear.AttendanceYear.AttendanceDays) {
                attendanceEmployeeDay = new AttendanceEmployeeDayVO();
                attendanceEmployeeDay.AttendanceDay = attendanceDay;
                attendanceEmployeeDay.Kind = attendanceDay.Kind;
                attendanceEmployeeDay.AttendanceEmployeeYear = attendanceEmployeeYear;
                attendanceEmployeeDay.AttendanceEmployeeDate = attendanceDay.AttendanceDate;
                attendanceEmployeeDay.AttendanceEmployeeTimes = new List<AttendanceEmployeeTimeVO>();
                CreateAttendanceEmployeeTime(ref attendanceEmployeeDay, attendanceDay);
                attendanceEmployeeYear.AttendanceEmployeeDays.Add(attendanceEmployeeDay);
            }
        }
        /// <summary>
        /// Copies every template time onto the given day and links each copy back to it; the ref
        /// parameter is not reassigned, so the caller's day object is filled in place.
        /// </summary>
        private void CreateAttendanceEmployeeTime(ref AttendanceEmployeeDayVO attendanceEmployeeDay, AttendanceDayVO attendanceDay) {
            AttendanceEmployeeTimeVO attendanceEmployeeTime = null;
            foreach (AttendanceTimeVO attendanceTime in attendanceDay.AttendanceTimes) {
                attendanceEmployeeTime = new AttendanceEmployeeTimeVO();
                attendanceEmployeeTime.LogIn = attendanceTime.LogIn;
                attendanceEmployeeTime.LogOut = attendanceTime.LogOut;
                attendanceEmployeeTime.LogType = attendanceTime.LogType;
                attendanceEmployeeTime.AttendanceEmployeeDay = attendanceEmployeeDay;
                attendanceEmployeeDay.AttendanceEmployeeTimes.Add(attendanceEmployeeTime);
            }
        }
        /// <summary>
        /// Returns an unsaved record prefilled with the DAO's number and with a code derived from
        /// the DAO's last code through StringLib.GetLastDigit.
        /// </summary>
        public async Task<AttendanceEmployeeYearVO> GetNewAttendanceEmployeeYear() {
            var attendanceEmployeeYear = new AttendanceEmployeeYearVO();
            attendanceEmployeeYear.Number = await _dao.GetLastNumber(attendanceEmployeeYear.GetType());
            attendanceEmployeeYear.Code = await _dao.GetLastCode(attendanceEmployeeYear.GetType());
            attendanceEmployeeYear.Code = StringLib.GetLastDigit(attendanceEmployeeYear.Code);
            return attendanceEmployeeYear;
        }
        /// <summary>
        /// Employees are handled one after another, each loaded, updated and saved on its own, so a
        /// validation failure stops the loop with earlier employees already saved. Only the last
        /// Persist result is returned, or an empty string for an empty list.
        /// </summary>
        public async Task<string> SetEmployeeListAttendanceDays(IList<EmployeeVO> employeeList, IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime toDate) {
            var result = string.Empty;
            Data.DAO.HR.Attendance.AttendanceEmployeeDAO attendanceEmployeeDAO = new Data.DAO.HR.Attendance.AttendanceEmployeeDAO();
            foreach (EmployeeVO employee in employeeList) {
                AttendanceEmployeeYearVO attendanceEmployeeYear = await attendanceEmployeeDAO.GetAttendanceEmployeeYearByEmployeeId(employee.Id);
                SetEmployeeAttendanceDays(ref attendanceEmployeeYear, attendanceDays, fromDate, toDate);
                result = await Persist(attendanceEmployeeYear, false);
            }
            return result;
        }
        /// <summary>
        /// Each row is read by position: log Id, login, logout, calculated flag, time-sheet
        /// employee Id, then employee Id, code, local name, English name and EmployeeID, so this
        /// order must match the DAO's query. The shift's FromTime, ToTimePlusOverTime and ToTime
        /// are passed as shift start, shift end and ShiftEnd. A null shift passes nulls, which
        /// makes each day a whole calendar day.
        /// </summary>
        public async Task<IList<AttendanceShiftEmployeeVO>> GetAttendanceShiftEmployeeBy(ShiftVO shift,DateTime from, DateTime to
            ,List<Guid> employeeIdList,BranchVO branch,CommonVO.ToggleOption showAbsentDays) {
            IList queryList = await new Data.DAO.HR.Attendance.AttendanceEmployeeDAO().GetAttendanceShiftEmployeeBy(from,to, employeeIdList,branch);
            int index = 0;
            IList<TimeSheetEmployeeLogVO> logs = new List<TimeSheetEmployeeLogVO>();
            foreach (object[] row in queryList) {
                index = 0;
                TimeSheetEmployeeLogVO log = new TimeSheetEmployeeLogVO();
                log.Id = (Guid)row[index++];
                log.LogIn = (DateTime?)row[index++];
                log.LogOut = (DateTime?)row[index++];
                log.IsCalculated = Convert.ToBoolean(row[index++]);
                log.TimeSheetEmployee = new TimeSheetEmployeeVO();
                log.TimeSheetEmployee.Id = (Guid)row[index++];
                log.TimeSheetEmployee.Employee = new EmployeeVO();
                log.TimeSheetEmployee.Employee.Id = (Guid)row[index++];
                log.TimeSheetEmployee.Employee.Code = Convert.ToString(row[index++]);
                log.TimeSheetEmployee.Employee.LocalName = Convert.ToString(row[index++]);
                log.TimeSheetEmployee.Employee.EnglishName = Convert.ToString(row[index++]);
                log.TimeSheetEmployee.Employee.EmployeeID = Convert.ToString(row[index++]);
                logs.Add(log);
            }
            return ConvertTimeSheetToShift(from,to,logs,shift?.FromTime,shift?.ToTimePlusOverTime,shift?.ToTime,showAbsentDays);
        }

        /// <summary>
        /// Produces one row per employee per day, from `from` up to but not including `to`, each
        /// holding the employee's log times that fall in that day's window, paired as in and out.
        /// Only employees that appear in logs get rows, and days without logs are kept only when
        /// showAbsentDays is Show.
        /// </summary>
        public IList<AttendanceShiftEmployeeVO> ConvertTimeSheetToShift(DateTime from,DateTime to, IList<TimeSheetEmployeeLogVO> logs,DateTime? shiftFromTime, DateTime? shiftToTime,DateTime? ShiftEnd, CommonVO.ToggleOption showAbsentDays) {
            DateTime FromDate;
            DateTime ToDate;
            TimeSpan shiftFromTimeInTimeSpan;
            TimeSpan shiftToTimeInTimeSpan;
            // With either bound missing, the window runs from midnight to the last tick of the
            // day, so each day then covers exactly its own calendar date.
            if (!shiftFromTime.HasValue || !shiftToTime.HasValue) {
                shiftFromTimeInTimeSpan = DateTime.Now.Date.TimeOfDay;
                shiftToTimeInTimeSpan = DateTime.Now.Date.AddDays(1).AddTicks(-1).TimeOfDay;
            }
            else {
                shiftFromTimeInTimeSpan = shiftFromTime.Value.TimeOfDay;
                shiftToTimeInTimeSpan = shiftToTime.Value.TimeOfDay;
            }
            var attendanceShiftEmployees = new List<AttendanceShiftEmployeeVO>();
            foreach (var group in logs.GroupBy(log => log.TimeSheetEmployee.Employee.Id).ToList()) {
                for (DateTime date = from; date < to; date = date.AddDays(1)) {
                    var firstLog = group.First();
                    var attendanceShiftEmployee = new AttendanceShiftEmployeeVO() { Employee = firstLog.TimeSheetEmployee.Employee, Date = date.Date, ShiftFromTime = shiftFromTime, ShiftToTime = shiftToTime, ShiftEnd = ShiftEnd, ShiftList = new List<AttendanceShiftVO>() };
                    // Windows are anchored on the shift end time; each excludes its start and
                    // includes its end. A day shift 08:00–17:00 on day D covers after D-1 17:00 up
                    // to D 17:00. The else branch handles overnight shifts, so 22:00–06:00 on D
                    // covers after D 06:00 up to D+1 06:00.
                    if (shiftFromTimeInTimeSpan < shiftToTimeInTimeSpan) {
                        FromDate = (attendanceShiftEmployee.Date.Value.Date.AddDays(-1) + shiftToTimeInTimeSpan);
                        ToDate =  attendanceShiftEmployee.Date.Value.Date + shiftToTimeInTimeSpan;

                    }
                    else {
                        FromDate = attendanceShiftEmployee.Date.Value.Date + shiftToTimeInTimeSpan;
                        ToDate = attendanceShiftEmployee.Date.Value.Date.AddDays(1) + shiftToTimeInTimeSpan;
                    }
                     // The row takes the time-sheet employee Id of the first log, in input order,
                     // that has a login or logout inside the window; it stays Guid.Empty when none
                     // does.
                     attendanceShiftEmployee.Id = logs.Where(x => x.TimeSheetEmployee.Employee.Id == attendanceShiftEmployee.Employee.Id)
                        .Where(log => (log.LogIn.HasValue && log.LogIn.Value > FromDate && log.LogIn.Value <= ToDate)
                                    || (log.LogOut.HasValue && log.LogOut.Value > FromDate && log.LogOut.Value <= ToDate))
                        .Select(log => log.TimeSheetEmployee.Id).FirstOrDefault();
                    // Logins and logouts are merged into one ascending list of times, so the
                    // pairing below ignores which field a time came from.
                    var shiftLogs = logs.Where(x => x.TimeSheetEmployee.Employee.Id == attendanceShiftEmployee.Employee.Id)
                        .SelectMany(log => new[] { log.LogIn, log.LogOut })
                        .Where(date => date.HasValue && date.Value > FromDate && date.Value <= ToDate)
                        .Select(date => date.Value)
                        .OrderBy(date => date)
                        .ToList();

                    if (shiftLogs.Count == 0) {
                        if (showAbsentDays == CommonVO.ToggleOption.Show) {
                             attendanceShiftEmployee.ShiftList.Clear();
                            attendanceShiftEmployees.Add(attendanceShiftEmployee);
                        }
                    }
                    else {
                         attendanceShiftEmployee.ShiftList.Clear();
                        // Consecutive times form pairs: 08:00, 12:00, 13:00 give 08:00–12:00 and
                        // 13:00 with no logout. Only the time of day is kept.
                        for (int i = 0; i < shiftLogs.Count;) {
                            AttendanceShiftVO attendanceShift = new AttendanceShiftVO();
                            attendanceShift.ShiftLogIn = shiftLogs[i++].TimeOfDay;
                            if (i < shiftLogs.Count) {
                                attendanceShift.ShiftLogOut = (shiftLogs[i++].TimeOfDay);
                            }
                             attendanceShiftEmployee.ShiftList.Add(attendanceShift);
                        }
                        attendanceShiftEmployees.Add(attendanceShiftEmployee);
                    }
                  
                }
            }
            return attendanceShiftEmployees;
        }

        /// <summary>
        /// For each dated row, moves any login or logout that lands after the shift end (overtime
        /// included) onto the same employee's row for the next day, creating that row when missing,
        /// then drops pairs left empty. Rows are inserted into the list while it is walked, so the
        /// list must support Insert. A newly inserted row is visited next, but all its entries are
        /// flagged as moved and are skipped. A null Shift leaves everything unchanged.
        /// </summary>
        public static void AdjustShiftTimesToRange(ref IList<AttendanceShiftEmployeeVO> attendanceRecords,ShiftVO Shift) {
            for (int recordIndex = 0; recordIndex < attendanceRecords.Count; recordIndex++) {
                var record = attendanceRecords[recordIndex];
                if (Shift != null && record.Date.HasValue) {
                    var ShiftfromDate = record.Date.Value.Date + Shift.FromTime.TimeOfDay;
                    var ShiftToDate = record.Date.Value.Date + Shift.ToTimePlusOverTime.TimeOfDay;
                    // An end earlier than the start marks an overnight shift, so the end moves to
                    // the next day: 22:00 to 07:00 on D becomes D 22:00 to D+1 07:00.
                    if (ShiftToDate < ShiftfromDate) {
                        ShiftToDate = ShiftToDate.AddDays(1);
                    }
                    // Index of the same employee's row for the next date, or -1 when there is none
                    // yet; it is set once per row and updated after the first insertion.
                    int tempIndex = attendanceRecords.Select((@as, index) => new { @as, index })
                              .FirstOrDefault(x => x.@as.Employee.Id == record.Employee.Id && x.@as.Date.HasValue && x.@as.Date.Value.Date == record.Date.Value.Date.AddDays(1))?.index ?? -1;    
                    
                    for (int logIndex = 0; logIndex < record.ShiftList.Count; logIndex++) {
                        AttendanceShiftVO log = record.ShiftList[logIndex];
                        // Entries already moved in from the previous day stay where they are, so
                        // no time is moved twice.
                        if (log.IsRecrdMoveFromPreviosDay == false) {
                            AttendanceShiftVO next = new AttendanceShiftVO() { IsRecrdMoveFromPreviosDay = true };
                            DateTime? newDate = null;
                            bool isMovedShift = false;
                            if (log.ShiftLogIn.HasValue) {
                                newDate = record.Date.Value.Date + log.ShiftLogIn.Value;
                                // When the shift ends on the record's own date, a later time was
                                // stamped on the previous evening and already belongs to this record.
                                if (ShiftToDate.Date == record.Date.Value.Date && newDate > ShiftToDate) {
                                    newDate = newDate.Value.AddDays(-1);
                                }
                                // With the 22:00–07:00 window on D, a login at 22:05 gives D
                                // 22:05, which is not past the end, so it stays. Only a time past
                                // the end is copied to the next-day entry and cleared here.
                                if (newDate > ShiftToDate) {
                                    next.ShiftLogIn = newDate.Value.TimeOfDay;
                                attendanceRecords[recordIndex].ShiftList[logIndex].ShiftLogIn = null;
                                    isMovedShift = true;
                                }
                            }

                            if (log.ShiftLogOut.HasValue) {
                                // The logout is placed relative to the login computed above, even
                                // if that login was just moved. With login D 22:05, a logout at
                                // 07:40 first gives D 07:40. It precedes the login, so it is
                                // pushed to D+1 07:40, and being past D+1 07:00 it moves to the
                                // next day as a logout without a login.
                                var gretterValue = record.Date.Value.Date + log.ShiftLogOut.Value;
                                if (ShiftToDate.Date == record.Date.Value.Date && gretterValue > ShiftToDate) {
                                    gretterValue = gretterValue.AddDays(-1);
                                }
                                if (newDate.HasValue && gretterValue < newDate) {
                                    gretterValue = gretterValue.AddDays(1);
                                }
                                if (gretterValue > ShiftToDate) {
                                    next.ShiftLogOut = log.ShiftLogOut.Value;
                                attendanceRecords[recordIndex].ShiftList[logIndex].ShiftLogOut = null;
                                    isMovedShift = true;
                                }
                            }
                           
                            if (isMovedShift) {
                                // The new next-day row copies Id and Employee and sits right after
                                // the current row; shift times are not set on it.
                                if (tempIndex == -1) {
                                    AttendanceShiftEmployeeVO currentShift = new AttendanceShiftEmployeeVO();
                                currentShift.Id = record.Id;
                                    currentShift.Date = record.Date.Value.AddDays(1);
                                    currentShift.Employee = record.Employee;
                                    currentShift.ShiftList = new List<AttendanceShiftVO>();
                                    tempIndex = recordIndex + 1;
                                    attendanceRecords.Insert(tempIndex, currentShift);
                                }
                                // Moved entries go to the front of the next day's list, or
                                // directly after the first entry already flagged as moved.
                                var nextTempIndex = attendanceRecords[tempIndex].ShiftList.Select((dr, index) => new { dr, index }).FirstOrDefault(x => x.dr.IsRecrdMoveFromPreviosDay)?.index + 1 ?? 0;
                                attendanceRecords[tempIndex].ShiftList.Insert(nextTempIndex, next);
                            }
                        }
                    }
                    // Pairs whose login and logout were both moved are removed; a pair with only
                    // one side moved stays, with that side null.
                    attendanceRecords[recordIndex].ShiftList=attendanceRecords[recordIndex].ShiftList.Where(x => x.ShiftLogIn.HasValue || x.ShiftLogOut.HasValue).ToList();
                }
            }
        }
    }
}
