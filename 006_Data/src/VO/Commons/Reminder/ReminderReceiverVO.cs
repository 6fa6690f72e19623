/*
 * Audited entity linking a reminder to a receiving contact or user, with its own content.
 */
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons.Reminder
{
    [AuditedAttribute]
    public class ReminderReceiverVO : AppBaseEntity
    {
        /// <summary>
        /// A contact object exists from construction. With the mapping's full cascade, a new
        /// receiver saves a new contact.
        /// </summary>
        public virtual ContactVO Contact { get; set; } = new ContactVO();
        public virtual string ReminderContent { get; set; }

        public virtual ReminderVO Reminder { get; set; }
        public virtual UserVO UserReceiver { get; set; }

    }
}
