/*
 * Audited entity that stores a single entity name string.
 */
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons.Reminder
{
    [AuditedAttribute]
    public class ReminderEntityVO : AppBaseEntity
    {
        public virtual string EntityName { get; set; }
    }
}
