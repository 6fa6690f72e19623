using System;
using System.Collections.Generic;
using System.Linq;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// Report row, not stored: one employee's clock stamps of one day, paired in and out within a
    /// shift's window, with the shift's times and the hours worked.
    /// </summary>
    public class AttendanceShiftEmployeeVO : AppBaseEntity
    {
        public virtual EmployeeVO Employee { get; set; }
        public virtual DateTime? Date { get; set; }
        public virtual DateTime? ShiftFromTime { get; set; }
        /// <summary>
        /// End of the window, the shift's end plus its overtime.
        /// </summary>
        public virtual DateTime? ShiftToTime { get; set; }
        /// <summary>
        /// The shift's own end, without overtime.
        /// </summary>
        public virtual DateTime? ShiftEnd { get; set; }
        public virtual IList<AttendanceShiftVO> ShiftList { get; set; } = new List<AttendanceShiftVO>();

        /// <summary>
        /// Length of the shift from its start to its end; an end before the start is on the next
        /// day.
        /// </summary>
        public virtual TimeSpan? ShiftHours => Span(ShiftFromTime?.TimeOfDay, ShiftEnd?.TimeOfDay);

        /// <summary>
        /// Length of the whole window, overtime included.
        /// </summary>
        public virtual TimeSpan? ShiftWorkHours => Span(ShiftFromTime?.TimeOfDay, ShiftToTime?.TimeOfDay);

        /// <summary>
        /// Sum of the complete in/out pairs.
        /// </summary>
        public virtual TimeSpan? ActualHours => ShiftList == null ? null
            : ShiftList.Where(o => o.ShiftLogIn.HasValue && o.ShiftLogOut.HasValue)
                .Aggregate(TimeSpan.Zero, (total, o) => total + Span(o.ShiftLogIn, o.ShiftLogOut).Value);

        /// <summary>
        /// Shift hours not worked; negative when more was worked than the shift asks.
        /// </summary>
        public virtual TimeSpan? Losthours => ShiftHours - ActualHours;

        static TimeSpan? Span(TimeSpan? from, TimeSpan? to)
        {
            if (!from.HasValue || !to.HasValue)
                return null;
            var span = to.Value - from.Value;
            return span < TimeSpan.Zero ? span + TimeSpan.FromDays(1) : span;
        }
    }

    /// <summary>
    /// One in/out pair of a shift report row; times of day only.
    /// </summary>
    public class AttendanceShiftVO
    {
        public virtual TimeSpan? ShiftLogIn { get; set; }
        public virtual TimeSpan? ShiftLogOut { get; set; }
        /// <summary>
        /// Set on a pair carried over from the previous day's row, so it is not moved again.
        /// </summary>
        public virtual bool IsRecrdMoveFromPreviosDay { get; set; }
    }
}
