/*
 * Reads vacation redemption records by id and moves through them in Number order, giving the
 * first, last, next or previous record. Next and previous use a subquery for the nearest Number
 * above or below the given one. When no such number exists, the subquery's MIN or MAX is NULL, the
 * outer equality matches nothing, and null is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using NHibernate.Linq;
using Data.VO.HR.Vacation;


namespace Data.DAO.HR.Vacation
{
	public class VacationRedemptionDAO : RepositoryBase
	{


		/// <summary>
		/// Returns null when no record has this id.
		/// </summary>
		public async Task<VacationRedemptionVO> GetBy(Guid vacationRedemptionId)
		{

			return await Session.CreateQuery(@"
			FROM VacationRedemptionVO as vacationRedemption
			WHERE
			vacationRedemption.Id = :Id
			"
			)
			.SetParameter("Id", vacationRedemptionId)
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRedemptionVO>();

		}

        public async Task<VacationRedemptionVO> GetFirstVacationRedemption()
        {
            // The lowest Number is first, or null when the table is empty.
            return await Session.Query<VacationRedemptionVO>().OrderBy(x=>x.Number).FirstOrDefaultAsync();
        }

        public async Task<VacationRedemptionVO> GetLastVacationRedemption()
        {
            return await Session.Query<VacationRedemptionVO>().OrderByDescending(x=>x.Number).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Example: with Numbers 3, 5 and 9 and a current Number of 5, MIN over Numbers greater
        /// than 5 gives 9, and record 9 is returned. Only the Number of the argument is read.
        /// </summary>
        public async Task<VacationRedemptionVO> GetNextVacationRedemption(VacationRedemptionVO vacationRedemption)
		{
			return await Session.CreateQuery(@"
			    FROM VacationRedemptionVO as VR
			    WHERE VR.Number = (
                       SELECT MIN(VR2.Number)
                       FROM VacationRedemptionVO VR2
                       WHERE VR2.Number > :Number
                   )
			")
			.SetParameter("Number", vacationRedemption.Number)
			.SetCacheable(true)
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRedemptionVO>();
		}

		/// <summary>
		/// Mirrors the next lookup: with Numbers 3, 5 and 9 and a current Number of 5, MAX over
		/// Numbers below 5 gives 3.
		/// </summary>
		public async Task<VacationRedemptionVO> GetPreviousVacationRedemption(VacationRedemptionVO vacationRedemption)
		{
			return await Session.CreateQuery(@" 
			    FROM VacationRedemptionVO as VR
			    WHERE VR.Number = (
                       SELECT MAX(VR2.Number)
                       FROM VacationRedemptionVO VR2
                       WHERE VR2.Number < :Number
                   ) 
			")
			.SetParameter("Number", vacationRedemption.Number)
			.SetCacheable(true)
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRedemptionVO>();
		}
	}
}
