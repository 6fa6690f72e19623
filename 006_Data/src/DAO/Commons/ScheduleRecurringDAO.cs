/*
 * Loads one ScheduleRecurringVO by id, returning null when none matches and throwing if more than
 * one row does.
 */
using System;
using System.Threading.Tasks;
using Data.VO.Commons;
using NHibernate.Linq;

namespace Data.DAO.Commons
{
	/// <summary>
	/// <em>ScheduleRecurringDAO</em>
	/// </summary>
	public class ScheduleRecurringDAO : RepositoryBase
	{
		public async Task<ScheduleRecurringVO> GetScheduleRecurring(Guid id)
		{
			return await Session.CreateQuery(@"
	        FROM ScheduleRecurringVO AS a
	        WHERE a.Id =:id")
			.SetParameter ("id", id)
			.UniqueResultAsync<ScheduleRecurringVO>();
		}


	}
}
