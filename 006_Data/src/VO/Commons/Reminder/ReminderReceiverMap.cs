/*
 * Maps a reminder receiver with content of up to 2500 characters and eager references. Only
 * Contact cascades all, and Reminder is required.
 */
using Data.Mapping;

namespace Data.VO.Commons.Reminder
{
    public class ReminderReceiverMap : EntityWithNameMapping<ReminderReceiverVO>
    {
        public ReminderReceiverMap()
        {
            Map(x => x.ReminderContent).Length(2500);
            // Cascade.All means saving or deleting a receiver also saves or deletes its contact.
            References(x => x.Contact, "Contact").Not.LazyLoad().Cascade.All();
            References(x => x.Reminder, "Reminder").Not.LazyLoad().Not.Nullable().Cascade.None();
            References(x => x.UserReceiver, "UserReceiver").Not.LazyLoad().Cascade.None();
        }
    }
}
