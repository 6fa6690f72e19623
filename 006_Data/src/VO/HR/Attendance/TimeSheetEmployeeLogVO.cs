/*
 * Stores one log-in and log-out entry of an employee's daily time sheet and maps it with
 * NHibernate. The time-of-day properties let a screen edit just the clock time, and they rebuild
 * the full stamp from the entry's own date, else the sheet's attendance date, else today. Hours is
 * null while either stamp is missing, and the two values built on it then fall back to zero and an
 * empty string. The map ties each entry to its sheet by a required, indexed key, the column the
 * sheet's inverse collection of entries is keyed on.
 */
using Data.VO.HR.Salary;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// One log-in and log-out entry of an employee's time sheet; audited.
    /// </summary>
    [Audited]
    public class TimeSheetEmployeeLogVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum EntryTypes
        {
            [DescriptionResourceKey("Manual")]
            Uknown = 0,
            [DescriptionResourceKey("EntryType_Machine")]
            LogIn = 1,
        }

        public virtual int Number { get; set; }
        public virtual DateTime? LogIn { get; set; }
        public virtual DateTime? LogOut { get; set; }
        public virtual string Note { get; set; }
        public virtual EntryTypes EntryType { get; set; }
        public virtual bool IsCalculated { get; set; }
        public virtual TimeSheetEmployeeVO TimeSheetEmployee { get; set; }
        public virtual SalaryOnceOffVO SalaryOnceOff { get; set; }
        public virtual AttendanceMachineVO AttendanceMachine { get; set; }

        /// <summary>
        /// Time of day of LogIn; setting it keeps LogIn's date, or the sheet's attendance date for a
        /// new entry.
        /// </summary>
        public virtual TimeSpan? TimeLogIn
        {
            get => LogIn?.TimeOfDay;
            set => LogIn = value == null ? null : EntryDate(LogIn) + value.Value;
        }

        /// <summary>
        /// Works as TimeLogIn does, for LogOut: with LogOut empty, setting 17:30 gives the sheet's
        /// attendance date at 17:30.
        /// </summary>
        public virtual TimeSpan? TimeLogOut
        {
            get => LogOut?.TimeOfDay;
            set => LogOut = value == null ? null : EntryDate(LogOut) + value.Value;
        }

        DateTime EntryDate(DateTime? logTime) => (logTime ?? TimeSheetEmployee?.AttendanceDate ?? DateTime.Now).Date;

        /// <summary>
        /// LogOut less LogIn; null while either is missing.
        /// </summary>
        public virtual TimeSpan? Hours => LogIn.HasValue && LogOut.HasValue ? LogOut.Value - LogIn.Value : null;

        /// <summary>
        /// Zero rather than null when a stamp is missing, so entries can be summed; 08:00 to 16:30
        /// gives 8.5.
        /// </summary>
        public virtual double HoursNumber => Hours?.TotalHours ?? 0;

        public virtual string HoursTotal => Hours?.ToString(@"hh\:mm") ?? string.Empty;
    }

    public class TimeSheetEmployeeLogMap : Data.Mapping.EntityWithIdMapping<TimeSheetEmployeeLogVO>
    {
        public TimeSheetEmployeeLogMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Number);
            Map(e => e.LogIn);
            Map(e => e.LogOut);
            Map(e => e.Note);
            Map(e => e.EntryType);
            Map(e => e.IsCalculated);
            References(x => x.TimeSheetEmployee, "TimeSheetEmployee").Not.Nullable().Cascade.None().Index("TimeSheetEmployee_Log");
            // Unlike the other references, merging an entry also merges its SalaryOnceOff.
            References(x => x.SalaryOnceOff, "SalaryOnceOff").Cascade.Merge();
            References(x => x.AttendanceMachine, "AttendanceMachine").Cascade.None();
        }
    }
}
