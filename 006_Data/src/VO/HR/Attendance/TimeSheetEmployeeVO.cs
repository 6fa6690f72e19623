using Data.VO.Construction;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;

namespace Data.VO.HR.Attendance
{
    /// <summary>
    /// One employee's time sheet for one attendance date, with its log-in and log-out entries;
    /// audited.
    /// </summary>
    [Audited]
    public class TimeSheetEmployeeVO : AppBaseEntityWithCode
    {
        public virtual DateTime CapturingDate { get; set; } = DateTime.Now;
        public virtual DateTime AttendanceDate { get; set; } = DateTime.Now.Date;
        /// <summary>
        /// Total of the entries' hours, worked out on save.
        /// </summary>
        public virtual TimeSpan Hours { get; set; }
        public virtual int RowsCount { get; set; }
        public virtual string Note { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual AttendanceMachineVO AttendanceMachine { get; set; }
        public virtual ProjectVO Project { get; set; }
        public virtual IList<TimeSheetEmployeeLogVO> TimeSheetEmployeeLogs { get; set; }

        /// <summary>
        /// Not stored: set by a batch save to tell which sheets were saved.
        /// </summary>
        public virtual bool IsSaved { get; set; }
    }

    public class TimeSheetEmployeeMap : Data.Mapping.EntityWithUserEditedCreatedDateMapping<TimeSheetEmployeeVO>
    {
        public TimeSheetEmployeeMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.CapturingDate);
            Map(e => e.AttendanceDate).Index("TimeSheetEmployee_AttendanceDate");
            Map(e => e.Hours);
            Map(e => e.RowsCount);
            Map(e => e.Note);
            References(x => x.Employee, "Employee").Not.Nullable().Cascade.None().Not.LazyLoad().Index("TimeSheetEmployee_Employee");
            References(x => x.AttendanceMachine, "AttendanceMachine").Cascade.None();
            References(x => x.Project, "Project").Cascade.None();
            // The entries are owned by the sheet and load with it in log-in order.
            HasMany(e => e.TimeSheetEmployeeLogs).KeyColumn("TimeSheetEmployee").Not.LazyLoad().Inverse().Not.KeyNullable().Not.KeyUpdate().Cascade.AllDeleteOrphan().BatchSize(25).OrderBy("LogIn");
        }
    }
}
