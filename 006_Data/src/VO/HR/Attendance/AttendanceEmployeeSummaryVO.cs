/*
 * Holds one employee's attendance summary row and derives durations and a status from two pairs of
 * times, the scheduled log-in/log-out and the actual punches. Each TimeSpan time property returns
 * the time of day of its matching DateTime unless a value was set directly, the hour totals are
 * recomputed on each read, and the decimal properties render those totals as hours.minutes
 * numbers. IsGroup turns most of this off: group rows return only what was assigned, so their
 * totals must be set by the caller. HoursDifference feeds HoursDiff, and Status compares the two
 * pairs of times.
 */
using Data.DAO.Commons;
using Data.VO.HR.Salary;
using Data.VO.Resources;
using System;
using System.Globalization;

namespace Data.VO.HR.Attendance
{

    public class AttendanceEmployeeSummaryVO : AppBaseEntity
    {

        #region  Constructors
        public AttendanceEmployeeSummaryVO()
        {
        }
        #endregion
        /// <summary>
        /// Backing value for AttendanceLogIn; while it is null the getter derives the time from
        /// AttendanceLogInDate.
        /// </summary>
        private TimeSpan? _attendanceLogIn = null;
        public virtual DateTime? AttendanceLogInDate { get; set; }
        public virtual TimeSpan? AttendanceLogIn
        {
            get
            {
                // A set value wins; otherwise the time of day comes from AttendanceLogInDate, for
                // non-group rows only, so a group row with nothing set returns null. A date at
                // 08:30 yields 08:30:00.
                if (_attendanceLogIn == null)
                {
                    if (AttendanceLogInDate != null)
                    {
                        if (!IsGroup)
                        {
                            return AttendanceLogInDate.Value.TimeOfDay;
                        }
                    }
                }
                return _attendanceLogIn;
            }
            set
            {
                _attendanceLogIn = value;
            }
        }
        private TimeSpan? _attendanceLogOut = null;
        public virtual DateTime? AttendanceLogOutDate { get; set; }
        public virtual TimeSpan? AttendanceLogOut
        {
            get
            {
                // Same rule as AttendanceLogIn: a set value, else the time of day of
                // AttendanceLogOutDate for non-group rows, else null.
                if (_attendanceLogOut == null)
                {
                    if (AttendanceLogOutDate != null)
                    {
                        if (!IsGroup)
                        {
                            return AttendanceLogOutDate.Value.TimeOfDay;
                        }
                    }
                }
                return _attendanceLogOut;
            }
            set
            {
                _attendanceLogOut = value;
            }
        }

        public virtual DateTime? AttendanceFromTime { get; set; }
        public virtual DateTime? AttendanceToTime { get; set; }
        public virtual Guid TimeSheetEmployeeLogId { get; set; }
        public virtual Guid AttendanceEmployeeTimeId { get; set; }
        public virtual Guid AttendanceYearId { get; set; }

        private TimeSpan? _actualLogIn = null;
        public virtual DateTime? ActualLogInDate { get; set; }
        public virtual TimeSpan? ActualLogIn
        {
            get
            {
                // There is no IsGroup check here: any row with ActualLogInDate and no set value
                // returns that date's time of day.
                if (_actualLogIn == null)
                {
                    if (ActualLogInDate != null)
                    {
                        return ActualLogInDate.Value.TimeOfDay;
                    }
                }
                return _actualLogIn;
            }
            set
            {
                _actualLogIn = value;
            }
        }
        private TimeSpan? _actualLogOut = null;
        public virtual DateTime? ActualLogOutDate { get; set; }
        public virtual TimeSpan? ActualLogOut
        {
            get
            {
                if (_actualLogOut == null)
                {
                    if (ActualLogOutDate != null)
                    {
                        // Dates in or before 1975 are not turned into a time, so the getter falls
                        // through to the backing field, which is null unless set.
                        if (ActualLogOutDate.Value.Year > 1975)
                        {
                            return ActualLogOutDate.Value.TimeOfDay;
                        }
                    }
                }
                return _actualLogOut;
            }
            set
            {
                _actualLogOut = value;
            }
        }
        public virtual EmployeeVO Employee { get; set; }
        public virtual bool IsGroup { get; set; }
        /// <summary>
        /// Backing value for AttendanceHours; every non-group read overwrites it, so it keeps a
        /// caller's value only on group rows.
        /// </summary>
        public TimeSpan? _attendanceHours = null;
        public virtual TimeSpan? AttendanceHours
        {
            get
            {
                // Non-group rows ignore any assigned value and recompute from the scheduled times
                // on each read; group rows return what was assigned.
                if (!IsGroup)
                {
                    _attendanceHours = CalculateAttendanceHours();
                }
                return _attendanceHours;
            }
            set
            {
                _attendanceHours = value;
            }
        }
        /// <summary>
        /// Hours between scheduled log-in and log-out as times of day, treating a log-out at or
        /// before the log-in as the next day; null when either time is missing. The result is also
        /// stored in _attendanceHours.
        /// </summary>
        public TimeSpan? CalculateAttendanceHours()
        {

            if (AttendanceLogIn == null || AttendanceLogOut == null)
            {
                _attendanceHours = null;
                return _attendanceHours;
            }

            // A midnight log-out counts as the end of the day: log-in 16:00 gives 24h − 16h = 8h.
            if (AttendanceLogOut.Value == TimeSpan.Zero)
            {
                _attendanceHours = TimeSpan.FromHours(24) - AttendanceLogIn.Value;
            }
            else
            {
                // A log-out at or before the log-in wraps past midnight: 22:00 to 06:00 gives 24h
                // − 22h + 6h = 8h; equal times give a full 24h.
                if (AttendanceLogOut.Value <= AttendanceLogIn.Value)
                {
                    _attendanceHours = TimeSpan.FromHours(24) - AttendanceLogIn.Value + AttendanceLogOut.Value;
                }
                else
                {
                    // Same-day span: 09:00 to 17:30 gives 8:30.
                    _attendanceHours = AttendanceLogOut.Value - AttendanceLogIn.Value;
                }
            }

            return _attendanceHours;
        }
        private decimal _attendanceHoursNumber = 0;
        public virtual decimal AttendanceHoursNumber
        {
            get
            {
 
                // The total is written as hours.minutes, not as a fraction of an hour: 8h45m
                // becomes 8.45. One-digit minutes get a leading zero so 8h05m is 8.05, not 8.5.
                // The invariant culture keeps the dot as the decimal separator.
                if (AttendanceHours != null && !IsGroup)
                {
                    if (AttendanceHours.Value.Minutes.ToString().Length == 1)
                    {
                        return _attendanceHoursNumber = Convert.ToDecimal(AttendanceHours.Value.Hours + ".0" + Math.Abs(AttendanceHours.Value.Minutes), CultureInfo.InvariantCulture);
                    }
                    return _attendanceHoursNumber = Convert.ToDecimal(AttendanceHours.Value.Hours + "." + Math.Abs(AttendanceHours.Value.Minutes), CultureInfo.InvariantCulture);
                }
                else if (IsGroup)
                {
                    return _attendanceHoursNumber;
                }
                return 0;
            }
            set
            {
                _attendanceHoursNumber = value;
            }
        }

        public virtual bool IsGrouped { get; set; }
        TimeSpan? _actualHours = null;
        public virtual TimeSpan? ActualHours
        {
            get
            {
                // Grouped rows return the assigned value; all others recompute from the actual
                // punches on every read.
                if (IsGrouped)
                {
                    return _actualHours;
                }
                else
                {
                    _actualHours = CalculateActualHours();
                    return _actualHours;
                }
            }
            set
            {
                _actualHours = value;
            }
        }

        private decimal _actualHoursNumber = 0;
        public virtual decimal ActualHoursNumber
        {
            get
            {
 
                if (ActualHours != null && !IsGroup)
                {
                    if (ActualHours.Value.Minutes.ToString().Length == 1)
                    {
                        return _actualHoursNumber = Convert.ToDecimal(ActualHours.Value.Hours + ".0" + Math.Abs(ActualHours.Value.Minutes), CultureInfo.InvariantCulture);
                    }
                    return _actualHoursNumber = Convert.ToDecimal(ActualHours.Value.Hours + "." + Math.Abs(ActualHours.Value.Minutes), CultureInfo.InvariantCulture);
                }
                else if (IsGroup)
                {
                    return _actualHoursNumber;
                }
                return 0;
            }
            set
            {
                _actualHoursNumber = value;
            }
        }
        /// <summary>
        /// Same wrap rule as CalculateAttendanceHours, applied to the actual punches.
        /// </summary>
        public TimeSpan? CalculateActualHours()
        {
            if (ActualLogOut == null)
            {
                _actualHours = null;
                return _actualHours;
            }
            if (ActualLogIn == null || ActualLogOut == null)
            {
                _actualHours = null;
                return _actualHours;
            }

            // Actual log-out at midnight: punch-in 14:00 gives 10h.
            if (ActualLogOut.Value == TimeSpan.Zero)
            {
                _actualHours = TimeSpan.FromHours(24) - ActualLogIn.Value;
            }
            else
            {
                // Wrapped night shift: in 21:30, out 05:30 gives 8h.
                if (ActualLogOut.Value <= ActualLogIn.Value)
                {

                    _actualHours = TimeSpan.FromHours(24) - ActualLogIn.Value + ActualLogOut.Value;

                }
                else
                {
                    _actualHours = ActualLogOut.Value - ActualLogIn.Value;
                }
            }

            return _actualHours;
        }
        TimeSpan? _hoursDifference = null;
        public virtual TimeSpan? HoursDifference
        {
            get
            {
                // Group rows return the assigned value; others give actual minus scheduled hours,
                // only when actual hours are above zero and scheduled hours exist, else null.
                // Actual 9h against scheduled 8h gives +1h; actual 7h30 gives −0:30.
                if (IsGroup)
                {
                    return _hoursDifference;
                }
                else
                {
                    if (ActualHours != null && ActualHours.Value.TotalMinutes > 0)
                    {
                        if (AttendanceHours != null)
                        {
                            return _hoursDifference = ActualHours.Value.Subtract(AttendanceHours.Value);
                        }
                    }
                    else if (ActualHours != null)
                    {
                        if (ActualHours.Value.TotalMinutes > 0)
                        {
                            if (AttendanceHours != null)
                            {
                                return _hoursDifference = ActualHours.Value.Subtract(AttendanceHours.Value);
                            }
                        }
                    }
                    return null;
                }
            }
            set
            {
                _hoursDifference = value;
            }
        }
        decimal _hoursDiff = decimal.Zero;
        public virtual decimal HoursDiff
        {
            get
            {
                if (HoursDifference != null && !IsGroup)
                {
                    // Minutes are made positive so the sign comes from Hours alone: −1h30m becomes
                    // −1.30. One-digit minutes get a leading zero, so 1h05m becomes 1.05.
                    if (Math.Abs(HoursDifference.Value.Minutes).ToString().Length == 1)
                    {
                        return _hoursDiff = Convert.ToDecimal(HoursDifference.Value.Hours + ".0" + Math.Abs(HoursDifference.Value.Minutes), CultureInfo.InvariantCulture);
                    }
                    return _hoursDiff = Convert.ToDecimal(HoursDifference.Value.Hours + "." + Math.Abs(HoursDifference.Value.Minutes), CultureInfo.InvariantCulture);
                }
                else if (IsGroup)
                {
                    return _hoursDiff;
                }

                return 0;
            }
            set
            {
                _hoursDiff = value;
            }
        }
        public virtual bool DeductionIsCalculated { get; set; }
        public virtual bool AllowanceIsCalculated { get; set; }
        /// <summary>
        /// Read-only; true once either the deduction or the allowance side is flagged.
        /// </summary>
        public virtual bool IsCalculated
        {
            get
            {
                if (DeductionIsCalculated || AllowanceIsCalculated)
                {
                    return true;
                }
                return false;
            }
        }
        public virtual AttendanceDayVO.Kinds Kind { get; set; }

        /// <summary>
        /// The Status getter itself only produces Absent, Late and IncompleteDayCheckOut; other
        /// values come from the setter or the initial None.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("AccountVO_CashFlows_None")]
            None = 0,
            [DescriptionResourceKey("Late")]
            Late = 1,
            [DescriptionResourceKey("Absent")]
            Absent = 2,
            [DescriptionResourceKey("IncompleteDayCheckOut")]
            IncompleteDayCheckOut = 3,
            [DescriptionResourceKey("WorkingDays_Overtime_Checkout")]
            WorkingDays_Overtime_Checkout = 4,
            [DescriptionResourceKey("IncompleteDayTotalHours")]
            IncompleteDayTotalHours = 5,
        }

        Statuses _status = Statuses.None;
        public virtual Statuses Status
        {
            get
            {
                // No actual log-in means Absent, checked first so it wins over every other status.
                if (ActualLogIn == null)
                {
                    _status = Statuses.Absent;
                    return _status;
                }
                else
                {

                    if (ActualLogIn != null && AttendanceLogIn != null)
                    {
                        // Late when the actual log-in is after the scheduled one, e.g. 08:10
                        // against 08:00; returning here skips the log-out check, so a late row is
                        // never marked as an early check-out.
                        if (AttendanceLogIn.Value < ActualLogIn.Value)
                        {
                            _status = Statuses.Late;
                            return _status;
                        }
                    }

                    if (ActualLogOut != null && AttendanceLogOut != null)
                    {

                        // Comparison is by time of day only: an actual log-out of 16:30, or of
                        // 00:30, against a scheduled 17:00 both count as earlier.
                        if (ActualLogOut.Value < AttendanceLogOut.Value)
                        {
                            _status = Statuses.IncompleteDayCheckOut;
                        }
                    }

                }

                // When neither check fires, whatever _status already holds is returned: None at
                // first, or a value set earlier or stored by a previous read.
                return _status;
            }
            set
            {
                _status = value;
            }
        }

        public virtual string StatusDescription
        {
            get
            {
                // Localized text from the DescriptionResourceKey of the current Status, so each
                // read re-runs the Status logic.
                return DataHelper.GetDescriptionResource(Status);
            }
        }

        public virtual int Breaks { get; set; }
        public virtual TimeSpan? TotalBreakHours { get; set; }

        public virtual int LogsCount { get; set; }

        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }

        public virtual SalaryOnceOffVO.Kinds SalaryOnceOffKind { get; set; }
    }
}
