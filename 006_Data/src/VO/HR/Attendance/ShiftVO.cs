using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// A work shift from FromTime to ToTime (only the time of day counts), with the overtime in
    /// minutes allowed after its end; audited.
    /// </summary>
    [Audited]
    public class ShiftVO : AppBaseEntityWithCode
    {
        public virtual string Note { get; set; }
        public virtual DateTime FromTime { get; set; }
        public virtual DateTime ToTime { get; set; }
        public virtual int MaxOverTime { get; set; }

        /// <summary>
        /// Shift length; an end earlier than the start runs to the next day (22:00 to 06:00 is 8
        /// hours).
        /// </summary>
        public virtual TimeSpan TotalTime
        {
            get
            {
                var totalTime = ToTime.TimeOfDay - FromTime.TimeOfDay;
                return totalTime < TimeSpan.Zero ? totalTime + TimeSpan.FromDays(1) : totalTime;
            }
        }

        public virtual string TotalTimeString => TotalTime.ToString(@"hh\:mm");

        public virtual DateTime ToTimePlusOverTime => ToTime.AddMinutes(MaxOverTime);
    }

    public class ShiftMap : Data.Mapping.EntityWithNameMapping<ShiftVO>
    {
        public ShiftMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.FromTime);
            Map(e => e.ToTime);
            Map(e => e.MaxOverTime);
        }
    }
}
