/*
 * Loads vacation type records through the inherited session: either the full list, with the query
 * marked cacheable, or a single record by Id.
 */
using Data.VO.HR;
using Data.VO.HR.Vacation;
using NHibernate.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.HR.Vacation
{
    public class VacationDAO : RepositoryBase
    {
        public async Task<IList<VacationVO>> GetBy(string code = "")
        {
            return await Session.QueryOver<VacationVO>()
                        .Cacheable()
                       .ListAsync();
        }


        /// <summary>
        /// UniqueResultAsync gives null when no row has this Id.
        /// </summary>
        public async Task<VacationVO> GetBy(Guid vacationId)
        {
            return await Session.CreateQuery(@"
			FROM VacationVO as vacation
			WHERE
			vacation.Id = :vacationId
			")
                .SetParameter("vacationId", vacationId)
                .UniqueResultAsync<VacationVO>();
        }





    }
}
