/*
 * Entity recording one tracked event against another entity: the trigger kind, comments, change
 * text, target id and class, code, machine and time.
 */
using Data.VO.Commons.Reminder;
using System;

namespace Data
{
    /// <summary>
    /// Envers audits this class, but not the entities it references.
    /// </summary>
    [global::NHibernate.Envers.Configuration.Attributes.Audited(TargetAuditMode = global::NHibernate.Envers.Configuration.Attributes.RelationTargetAuditMode.NotAudited)]
    public class UserTrackerVO : AppBaseEntity
    {
        /// <summary>
        /// Starts as the local time when the object is constructed, unless EventDate is set later.
        /// </summary>
        private DateTime _eventDate = DateTime.Now;

        #region Properties
        public virtual ReminderVO.TriggerKinds TransationType { get; set; }
        public virtual string Comments { get; set; }
        public virtual string Changes { get; set; }
        public virtual Guid EntityId { get; set; }
        public virtual string OwnerTypeName { get; set; }
        public virtual string ClassName { get; set; }
        /// <summary>
        /// Removes every "VO" in the class name, so "InvoiceVO" becomes "Invoice". A null or empty
        /// name gives "".
        /// </summary>
        public virtual string ClassNameDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty(ClassName))
                {
                    return ClassName.Replace("VO", "");

                }
                return "";
            }
        }
        public virtual DateTime EventDate { get => _eventDate; set => _eventDate = value; }
        public virtual EntityBase EntityBaseTemp { get; set; }
        public virtual string Code { get; set; }
        public virtual string MachineName { get; set; }

        #endregion


        #region Constructors
        public UserTrackerVO()
        {

        }
        #endregion


    }
}
