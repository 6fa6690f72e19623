/*
 * Defines a CRM task, its events, the representatives involved in an event, and a card log, each
 * with its NHibernate map. A task owns its events, which are keyed on TaskParent and ordered by
 * ItemSequence; each event owns its involved representatives, keyed on TaskEvent. Both
 * back-references are non-nullable, so a child needs its parent set before the session flushes.
 * Events can link forward through NextTaskEvent without cascading. CardLogVO stands apart,
 * referencing only a customer.
 */
using System;
using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.HR;

namespace Data.VO.CRM
{
    /// <summary>A customer task followed through a chain of events.</summary>
    public class TaskVO : AppBaseEntityWithCode
    {
        public virtual string SpecialNumber { get; set; }
        public virtual string Note { get; set; }
        public virtual DateTime? DueDate { get; set; }
        public virtual HRDictionaryVO TaskType { get; set; }
        public virtual CustomerSupplierVO Customer { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual IList<TaskEventVO> TaskEventList { get; set; } = new List<TaskEventVO>();
    }

    public class TaskMap : EntityWithNameAndUserEditedCreatedDateMapping<TaskVO>
    {
        public TaskMap()
        {
            // Code and Number are not declared in TaskVO, so they come from its base type. Code is
            // indexed but not unique.
            Map(e => e.Code).Index("Task_Code");
            Map(e => e.Number);
            Map(e => e.SpecialNumber);
            Map(e => e.Note);
            Map(e => e.DueDate);
            References(e => e.TaskType, "TaskType").Cascade.None();
            References(e => e.Customer, "Customer").Cascade.None();
            References(e => e.Representative, "Representative").Cascade.None();
            // Removing an event from TaskEventList deletes it on flush. The list comes back in
            // ItemSequence order.
            HasMany(e => e.TaskEventList).KeyColumn("TaskParent").Inverse().Cascade.AllDeleteOrphan().OrderBy("ItemSequence");
        }
    }

    /// <summary>A call, meeting or task step of a task; each event may name the one after it.</summary>
    public class TaskEventVO : AppBaseEntityWithCode
    {
        /// <summary>
        /// Members take implicit values from 0 in the order written, so a new event starts as the
        /// task type with Open status.
        /// </summary>
        public enum EventTypes { task, PhoneCall, AppointmentOrMeeting, Email }
        public enum EventStatus { Open, Done, Canceled }

        public virtual TaskVO TaskParent { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual EventTypes EventType { get; set; }
        public virtual EventStatus Status { get; set; }
        public virtual string Subject { get; set; }
        public virtual string Note { get; set; }
        public virtual string Outcome { get; set; }
        public virtual DateTime? DueDate { get; set; }
        public virtual string Location { get; set; }
        public virtual string PhoneNumber { get; set; }
        public virtual string EmailTo { get; set; }
        public virtual string EmailSubject { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        /// <summary>
        /// Link to the following event. Its map does not cascade, so the next event has to be saved
        /// on its own path, for example through the task's event list.
        /// </summary>
        public virtual TaskEventVO NextTaskEvent { get; set; }
        public virtual IList<RepresentativeInvolvedVO> RepresentativeInvolvedList { get; set; } = new List<RepresentativeInvolvedVO>();
    }

    public class TaskEventMap : EntityWithNameAndUserEditedCreatedDateMapping<TaskEventVO>
    {
        public TaskEventMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.ItemSequence);
            Map(e => e.EventType);
            Map(e => e.Status);
            Map(e => e.Subject);
            Map(e => e.Note);
            Map(e => e.Outcome);
            Map(e => e.DueDate);
            Map(e => e.Location);
            Map(e => e.PhoneNumber);
            Map(e => e.EmailTo);
            Map(e => e.EmailSubject);
            // Not.Nullable makes the column reject null. The reference does not cascade, so saving
            // an event never saves its task.
            References(e => e.TaskParent, "TaskParent").Not.Nullable();
            References(e => e.Representative, "Representative").Cascade.None();
            References(e => e.NextTaskEvent, "NextTaskEvent").Cascade.None();
            // Involved representatives are owned by the event and deleted with it or when removed
            // from this list.
            HasMany(e => e.RepresentativeInvolvedList).KeyColumn("TaskEvent").Inverse().Cascade.AllDeleteOrphan();
        }
    }

    /// <summary>A representative taking part in a task event.</summary>
    public class RepresentativeInvolvedVO : AppBaseEntity
    {
        public virtual TaskEventVO TaskEvent { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
    }

    public class RepresentativeInvolvedMap : EntityWithIdMapping<RepresentativeInvolvedVO>
    {
        public RepresentativeInvolvedMap()
        {
            References(e => e.TaskEvent, "TaskEvent").Not.Nullable();
            Map(e => e.ItemSequence);
            // Not.LazyLoad loads the representative with the row instead of as a proxy.
            References(e => e.Representative, "Representative").Not.LazyLoad();
        }
    }

    /// <summary>A logged use of a customer's card.</summary>
    public class CardLogVO : AppBaseEntity
    {
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual string CardNumber { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a log left unset stores DateTime.MinValue.
        /// </summary>
        public virtual DateTime ActionDate { get; set; }
        public virtual string Note { get; set; }
    }

    public class CardLogMap : EntityWithIdMapping<CardLogVO>
    {
        public CardLogMap()
        {
            Map(e => e.CardNumber);
            Map(e => e.ActionDate);
            Map(e => e.Note);
            References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None();
        }
    }
}
