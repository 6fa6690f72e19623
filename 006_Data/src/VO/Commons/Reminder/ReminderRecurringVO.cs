/*
 * Audited recurrence settings for a reminder: day offsets and an optional send date.
 */
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Commons.Reminder
{
    [AuditedAttribute]
    public class ReminderRecurringVO : AppBaseEntity
    {
        /// <summary>
        /// Stored as bytes, so each offset ranges from 0 to 255 days.
        /// </summary>
        public virtual byte DaysBefore { get; set; }
        public virtual byte DaysAfter { get; set; }
        public virtual DateTime? SendDate { get; set; }

        public virtual ReminderVO Reminder { get; set; }
    }
}
