using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Commons
{
	#region RecurringList
	public class RecurringListMap : EntityWithNameMapping<RecurringTaskVO>
	{
		public RecurringListMap()
		{
			Map(x => x.TaskDate);
			Map(x => x.TaskNumber);
			Map(x => x.IsDone);
			Map(x => x.Amount);
			Map(x => x.ChequeNumber);

			// Saving a task entry also saves its schedule, which always
			// loads eagerly.
			References(x => x.ScheduleRecurring, "ScheduleRecurring").Not.LazyLoad().Cascade.SaveUpdate();
		}
	}
	#endregion
}
