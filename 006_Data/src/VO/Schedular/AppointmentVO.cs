/*
 * Describes a calendar appointment and how NHibernate stores it. AppointmentVO holds the
 * appointment's own fields, AppointmentRecurrence groups the repeat rule, and AppointmentMap
 * writes both into one appointment table, with the rule's fields stored as Recurrence-prefixed
 * columns. Occurrences link back to their series through RecurrenceParent. The parent, the
 * employee and the selected user are only referenced, so each must be saved on its own before an
 * appointment points at it.
 */
using Data.Mapping;
using Data.VO.HR;

namespace Data.VO.Schedular
{
    /// <summary>
    /// A calendar appointment of an employee, chosen by a user. A recurring one keeps its series in
    /// RecurrenceInfo and RecurrenceDetails; each occurrence is stored as a child naming it as parent.
    /// </summary>
    public class AppointmentVO : AppBaseEntityWithCode
    {
        public virtual string Subject { get; set; }
        public virtual string Description { get; set; }
        public virtual string Location { get; set; }
        public virtual int Status { get; set; }
        public virtual int Label { get; set; }
        public virtual int EventType { get; set; }
        public virtual bool AllDay { get; set; }
        public virtual DateTime StartTime { get; set; }
        public virtual DateTime EndTime { get; set; }
        public virtual string RecurrenceInfo { get; set; }
        /// <summary>
        /// Created up front so code can set recurrence fields on a new appointment without building
        /// the object first.
        /// </summary>
        public virtual AppointmentRecurrence RecurrenceDetails { get; set; } = new AppointmentRecurrence();
        public virtual AppointmentVO RecurrenceParent { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual UserVO UserSelected { get; set; }
    }

    /// <summary>How a recurring appointment repeats: every Periodicity units of Type from Start.</summary>
    public class AppointmentRecurrence
    {
        public enum RecurrenceTypes { Daily, Weekly, Monthly, Yearly, Minutely, Hourly }
        public enum RecurrenceRanges { NoEndDate, OccurrenceCount, EndByDate }

        public virtual RecurrenceTypes Type { get; set; }
        public virtual RecurrenceRanges Range { get; set; }
        public virtual DateTime Start { get; set; }
        /// <summary>
        /// Starts at 1, so a new rule repeats every single unit; with Type Weekly and Periodicity 2
        /// the appointment recurs every second week from Start.
        /// </summary>
        public virtual int Periodicity { get; set; } = 1;
        public virtual int OccurrenceCount { get; set; }
    }

    public class AppointmentMap : EntityWithNameAndUserEditedCreatedDateMapping<AppointmentVO>
    {
        public AppointmentMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Subject);
            Map(e => e.Description);
            Map(e => e.Location);
            Map(e => e.Status);
            Map(e => e.Label);
            Map(e => e.EventType);
            Map(e => e.AllDay);
            Map(e => e.StartTime);
            Map(e => e.EndTime);
            Map(e => e.RecurrenceInfo);
            // The recurrence rule has no table or identity of its own; its five fields become
            // columns of the appointment row.
            Component(e => e.RecurrenceDetails, c =>
            {
                c.Map(r => r.Type, "RecurrenceType");
                c.Map(r => r.Range, "RecurrenceRange");
                c.Map(r => r.Start, "RecurrenceStart");
                c.Map(r => r.Periodicity, "RecurrencePeriodicity");
                c.Map(r => r.OccurrenceCount, "RecurrenceOccurrenceCount");
            });
            // With no cascade, saving or deleting an occurrence leaves its parent series
            // untouched.
            References(e => e.RecurrenceParent, "RecurrenceParent").Cascade.None();
            References(e => e.Employee, "Employee").Cascade.None();
            References(e => e.UserSelected, "UserSelected").Cascade.None();
        }
    }
}
