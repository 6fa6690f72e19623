/*
 * Maps days before, days after, optional send date and a required, eagerly loaded, non-cascading
 * reminder reference.
 */
using Data.Mapping;

namespace Data.VO.Commons.Reminder
{
    public class ReminderRecurringMap : EntityWithNameMapping<ReminderRecurringVO>
    {
        public ReminderRecurringMap()
        {
            Map(x => x.DaysBefore);
            Map(x => x.DaysAfter);
            Map(x => x.SendDate);
            References(x => x.Reminder, "Reminder").Not.LazyLoad().Not.Nullable().Cascade.None();
        }
    }
}
