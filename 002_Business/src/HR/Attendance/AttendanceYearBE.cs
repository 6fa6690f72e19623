/*
 * Builds, checks and stores attendance years: a year holds one AttendanceDayVO per calendar day,
 * and each day holds AttendanceTimeVO login/logout slots. GetNewAttendanceYear assigns a number
 * and code, then fills the current year through CreateYearDays, which gives each day one default
 * slot from CreateTimesForDay. SetAttendanceDays copies weekday settings onto the year's days from
 * a seven-day template, such as the one GetAttendanceDaysForOptions builds. Persist runs validate,
 * assigns a code only when Id is Guid.Empty, then merges through the DAO.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Commons;
using Business.Tools;
using Data;
using Data.DAO.Commons;
using Data.DAO.HR.Attendance;
using Data.VO.HR.Attendance;
namespace Business.HR.Attendance
{
    public class AttendanceYearBE
    {
        /// <summary>
        /// Used by every method here except GetAttendanceYears, which creates its own
        /// AttendanceYearDAO.
        /// </summary>
        private AttendanceYearDAO _dao = new AttendanceYearDAO();


        public async Task<string> Delete(AttendanceYearVO attendanceYear)
        {
            return await _dao.DeleteAsync(attendanceYear);
        }

        /// <summary>
        /// Number and code are assigned before Year is set, so code lookup does not depend on the
        /// year; the day list is then built for the current calendar year.
        /// </summary>
        public async Task<AttendanceYearVO> GetNewAttendanceYear()
        {
            var attendanceYear = new AttendanceYearVO();
            await getLastCodeNumber(attendanceYear);
            attendanceYear.Year = DateTime.Now.Year;
            CreateYearDays(ref attendanceYear);
            return attendanceYear;
        }
        /// <summary>
        /// Replaces AttendanceDays with a fresh list holding every date of attendanceYear.Year in
        /// order, so a leap year yields 366 entries including 29 February. Each day points back to
        /// the year.
        /// </summary>
        public void CreateYearDays(ref AttendanceYearVO attendanceYear)
        {
            var endDate = new DateTime(attendanceYear.Year, 12, 31);
            AttendanceDayVO attendanceDay = null;
            attendanceYear.AttendanceDays = new List<AttendanceDayVO>();
            // endDate is always 31 December, so this runs months 1 through 12.
            for (int i = 1; i <= endDate.Month; i++)
            {
                var MonthStartDate = new DateTime(attendanceYear.Year, i, 1);
                var MonthEndDate = DateTime.DaysInMonth(attendanceYear.Year, i);
                for (int r = 1; r <= MonthEndDate; r++)
                {
                    attendanceDay = new AttendanceDayVO();
                    attendanceDay.AttendanceYear = attendanceYear;
                    attendanceDay.MonthNumber = i;
                    attendanceDay.AttendanceDate = new DateTime(attendanceYear.Year, i, r);
                    attendanceDay.LocalName = Commons.CommonBE.DayOfWeekArabic(attendanceDay.AttendanceDate.DayOfWeek);
                    attendanceDay.EnglishName = attendanceDay.AttendanceDate.DayOfWeek.ToString();
                    attendanceDay.DayOfWeek = attendanceDay.AttendanceDate.DayOfWeek;
                    // The new day has no slots yet, so it always receives the default 08:00–17:00
                    // slot.
                    CreateTimesForDay(ref attendanceDay);
                    attendanceYear.AttendanceDays.Add(attendanceDay);
                }
            }
        }

        /// <summary>
        /// For each day of the year inside the range, takes Kind and slot times from the template
        /// day with the same DayOfWeek. Days outside the range keep their existing values.
        /// </summary>
        public void SetAttendanceDays(ref AttendanceYearVO attendanceYear
            , IList<AttendanceDayVO> attendanceDays, DateTime fromDate, DateTime toDate)
        {
            AttendanceDayVO currentAttendanceDay = null;
            for (int i = 0; i < attendanceYear.AttendanceDays.Count; i++)
            {
                currentAttendanceDay = attendanceYear.AttendanceDays[i];
                // The predicate tests only the year's day against fromDate and toDate, not the
                // template item. The result is non-null whenever that day is in range and
                // attendanceDays is not empty.
                var currentAttendanceDay2 = attendanceDays.FirstOrDefault(o => currentAttendanceDay.AttendanceDate.Date >= fromDate.Date && currentAttendanceDay.AttendanceDate.Date <= toDate.Date);
                if (currentAttendanceDay2 != null)
                {
                    DayOfWeek dayOfWeek = attendanceYear.AttendanceDays[i].DayOfWeek;
                    // Each case calls First, which throws if the template lacks that weekday; a
                    // template from GetAttendanceDaysForOptions holds all seven.
                    switch (dayOfWeek)
                    {
                        case DayOfWeek.Friday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Friday);
                            break;
                        case DayOfWeek.Saturday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Saturday);
                            break;
                        case DayOfWeek.Sunday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Sunday);
                            break;
                        case DayOfWeek.Monday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Monday);
                            break;
                        case DayOfWeek.Tuesday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Tuesday);
                            break;
                        case DayOfWeek.Wednesday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Wednesday);
                            break;
                        case DayOfWeek.Thursday:
                            currentAttendanceDay = attendanceDays.First(o => o.DayOfWeek == DayOfWeek.Thursday);
                            break;
                    }
                    // The year day gets new slot objects pointing back to it, so it never shares
                    // AttendanceTimeVO instances with the template. Only the slots' clock values
                    // come from the template; their dates are later moved onto the day's own date
                    // by validate.
                    attendanceYear.AttendanceDays[i].AttendanceTimes = new List<AttendanceTimeVO>();
                    attendanceYear.AttendanceDays[i].Kind = currentAttendanceDay.Kind;
                    foreach (var attT in currentAttendanceDay.AttendanceTimes)
                    {
                        var attendanceTimeVO = new AttendanceTimeVO();
                        attendanceTimeVO.AttendanceDay = attendanceYear.AttendanceDays[i];
                        attendanceTimeVO.LogIn = attT.LogIn;
                        attendanceTimeVO.LogOut = attT.LogOut;
                        attendanceTimeVO.LogType = attT.LogType;
                        attendanceYear.AttendanceDays[i].AttendanceTimes.Add(attendanceTimeVO);
                    }
                }
            }
        }

        /// <summary>
        /// Returns seven template days whose slots default to 08:00–17:00 through
        /// CreateTimesForDay. It replaces whatever list the caller passed in.
        /// </summary>
        public void GetAttendanceDaysForOptions(ref IList<AttendanceDayVO> attendanceDays)
        {
            attendanceDays = new List<AttendanceDayVO>();
            AttendanceDayVO attendanceDay = new AttendanceDayVO();
            // Days 1 to 7 of the current month cover each weekday exactly once, whatever weekday
            // the month starts on.
            for (int i = 1; i < 8; i++)
            {
                attendanceDay = new AttendanceDayVO();
                attendanceDay.MonthNumber = DateTime.Now.Month;
                attendanceDay.AttendanceDate = new DateTime(DateTime.Now.Year, attendanceDay.MonthNumber, i);
                attendanceDay.LocalName = Commons.CommonBE.DayOfWeekArabic(attendanceDay.AttendanceDate.DayOfWeek);
                attendanceDay.EnglishName = attendanceDay.AttendanceDate.DayOfWeek.ToString();
                attendanceDay.DayOfWeek = attendanceDay.AttendanceDate.DayOfWeek;
                CreateTimesForDay(ref attendanceDay);
                attendanceDays.Add(attendanceDay);
            }
        }

        /// <summary>
        /// Runs only when the day has no slots, so existing slots are never overwritten. It then
        /// adds timeCount slots, each 08:00 to 17:00 on the day's date. Callers here use the
        /// default of one.
        /// </summary>
        private void CreateTimesForDay(ref AttendanceDayVO attendanceDay, int timeCount = 1)
        {
            if (attendanceDay.AttendanceTimes == null || attendanceDay.AttendanceTimes.Count == 0)
            {
                attendanceDay.AttendanceTimes = new List<AttendanceTimeVO>();
                AttendanceTimeVO attendanceTime = new AttendanceTimeVO();
                for (int i = 0; i < timeCount; i++)
                {
                    attendanceTime = new AttendanceTimeVO();
                    attendanceTime.AttendanceDay = attendanceDay;
                    attendanceTime.LogIn = new DateTime(attendanceDay.AttendanceDate.Year, attendanceDay.AttendanceDate.Month, attendanceDay.AttendanceDate.Day, 8, 00, 00);
                    attendanceTime.LogOut = new DateTime(attendanceDay.AttendanceDate.Year, attendanceDay.AttendanceDate.Month, attendanceDay.AttendanceDate.Day, 17, 00, 00);
                    attendanceDay.AttendanceTimes.Add(attendanceTime);
                }
            }
        }

        /// <summary>
        /// Validation runs before a code is assigned to a new year, so the duplicate-code check
        /// sees the code the year carried in.
        /// </summary>
        public async Task<string> Persist(AttendanceYearVO attendanceYear)
        {
            await validate(attendanceYear);
            if (attendanceYear.Id == Guid.Empty)
            {
                await getLastCodeNumber(attendanceYear);
            }
            return await _dao.MergeAsync(attendanceYear);
        }

        /// <summary>
        /// Reads the last stored number and code for this type. It passes the code through
        /// StringLib.GetLastDigit, then repeats that step until IsCodeExist reports the code free
        /// for this Id, so the loop ends only on an unused code.
        /// </summary>
        async Task getLastCodeNumber(AttendanceYearVO attendanceYear)
        {
            attendanceYear.Number = await _dao.GetLastNumber(attendanceYear.GetType());
            attendanceYear.Code = await _dao.GetLastCode(attendanceYear.GetType());
            attendanceYear.Code = Tools.StringLib.GetLastDigit(attendanceYear.Code);
            while (await _dao.IsCodeExist(attendanceYear.GetType(), attendanceYear.Id, attendanceYear.Code))
            {
                attendanceYear.Code = Tools.StringLib.GetLastDigit(attendanceYear.Code);
            }
        }

        /// <summary>
        /// Besides checking for a duplicate name or code, this mutates the year: slots are
        /// re-sorted, moved onto their day's date and linked back to the day.
        /// </summary>
        async Task validate(AttendanceYearVO attendanceYear)
        {
            if (await _dao.IsNameExist(attendanceYear))
            {
                throw new BEException(attendanceYear.NameDisplay, BEException.MessageNumber.NameIsExist);
            }

            if (await _dao.IsCodeExist(attendanceYear.GetType(), attendanceYear.Id, attendanceYear.Code))
            {
                throw new BEException(attendanceYear.Code, BEException.MessageNumber.CodeExist);
            }

            int i = 0;
            foreach (var attendanceDay in attendanceYear.AttendanceDays)
            {
                i = 0;
                // Sorting by LogIn sets the order in which slots are checked against the i > 0
                // test below.
                attendanceDay.AttendanceTimes = attendanceDay.AttendanceTimes.OrderBy(o => o.LogIn).ToList();
                foreach (var attendanceTime in attendanceDay.AttendanceTimes)
                {
                    // Only the clock time of LogIn and LogOut is kept, moved onto the day's date.
                    attendanceTime.LogIn = new DateTime(attendanceDay.AttendanceDate.Year, attendanceDay.AttendanceDate.Month, attendanceDay.AttendanceDate.Day, attendanceTime.LogIn.Hour, attendanceTime.LogIn.Minute, attendanceTime.LogIn.Second);
                    attendanceTime.LogOut = new DateTime(attendanceDay.AttendanceDate.Year, attendanceDay.AttendanceDate.Month, attendanceDay.AttendanceDate.Day, attendanceTime.LogOut.Hour, attendanceTime.LogOut.Minute, attendanceTime.LogOut.Second);

                    // Because both ends share one date, a slot that crosses midnight (for example
                    // 22:00 to 02:00) becomes LogOut before LogIn and is rejected here.
                    if (attendanceTime.LogOut <= attendanceTime.LogIn)
                    {
                        throw new BEException(attendanceYear.Code, BEException.MessageNumber.TimeInOutClashes);
                    }

                    // The count includes the slot itself, so it exceeds one only when another slot
                    // shares its LogIn or its LogOut.
                    if (attendanceDay.AttendanceTimes.Where(o => o.LogIn == attendanceTime.LogIn || o.LogOut == attendanceTime.LogOut).ToList().Count > 1)
                    {
                        throw new BEException(attendanceYear.Code, BEException.MessageNumber.TimeInOutClashes);
                    }

                    if (i > 0)
                    {
                        // For every slot after the first, this looks at every other slot and
                        // throws if one starts before this slot's end and ends after this slot's
                        // start.
                        if (attendanceDay.AttendanceTimes.Any(o => !ReferenceEquals(o, attendanceTime)
                                    && o.LogIn < attendanceTime.LogOut && attendanceTime.LogIn < o.LogOut))
                        {
                            throw new BEException(attendanceYear.Code, BEException.MessageNumber.TimeInOutClashes);
                        }
                    }
                    attendanceTime.AttendanceDay = attendanceDay;
                    i++;
                }
            }

        }

        public async Task<IList<AttendanceYearVO>> GetAttendanceYears(string search)
        {
            IList results = await new AttendanceYearDAO().GetAttendanceYears(search);
            var attendanceYears = new List<AttendanceYearVO>();
            int i = 0;
            // Each row is expected as Id, Code, LocalName, EnglishName in that order. The Guid
            // cast throws if the first column holds another type.
            foreach (object[] item in results)
            {
                i = 0;
                var attendanceYear = new AttendanceYearVO();
                attendanceYear.Id = (Guid)item[i++];
                attendanceYear.Code = Convert.ToString(item[i++]);
                attendanceYear.LocalName = Convert.ToString(item[i++]);
                attendanceYear.EnglishName = Convert.ToString(item[i++]);
                attendanceYears.Add(attendanceYear);
            }
            return attendanceYears;
        }
    }
}
