/*
 * Looks up the record for a given Hijri year number and hands back a new empty HijriYearVO when
 * none exists, so callers never receive null.
 */
using Data.DAO.HR;
using Data.VO.HR;
using NHibernate.Exceptions;
using static Data.VO.Settings.FinancialYearVO;
using Data.VO.Settings;

namespace Data.DAO.Settings
{
	public class HijriYearDAO : RepositoryBase
	{
		
		public async Task<HijriYearVO> GetHijriYearBy(int year)
		{
			var hijri = await Session.CreateQuery(@"
			FROM HijriYearVO as hijri
			WHERE hijri.HijriYear =:year
			")
				.SetParameter("year", year)
			.UniqueResultAsync<HijriYearVO>();

			if(hijri==null)
			{
				hijri = new HijriYearVO();
			}

			return hijri;
		}

	}
}
