using Data.VO.School;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.School
{
    public class BusDAO : RepositoryBase
    {
        public async Task<BusVO> getBy(Guid busId)
        {
            return await Session.GetAsync<BusVO>(busId);
        }

        /// <summary>
        /// Buses whose code or name contains the text and that were created in the range.
        /// </summary>
        public async Task<IList<BusVO>> GetBy(string code, DateTime from, DateTime to)
        {
            return await Session.CreateQuery(@"
                FROM BusVO as bus
                WHERE (bus.Code LIKE :code OR bus.LocalName LIKE :code OR bus.EnglishName LIKE :code)
                    AND bus.CreatedDate BETWEEN :from AND :to
                ORDER BY bus.Number")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .ListAsync<BusVO>();
        }

        /// <summary>
        /// Buses whose code or name contains the text.
        /// </summary>
        public async Task<IList<BusVO>> GetBy(string text) => await GetBy(text, DateTime.MinValue, DateTime.MaxValue);
    }
}
