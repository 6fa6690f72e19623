/*
 * Forwards bus requests to the school bus business object and, for lookups by id, to the bus data
 * access object. Each call builds a new helper object, and the class keeps no fields of its own.
 */
using Business.School;
using Data.DAO.School;
using Data.VO.School;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.School
{
    public class BusFDM : FDMBase
    {
        async public Task<BusVO> getNewBus()
        {
            return await new BusBE().GetNew();
        }

        async public Task<BusVO> getBy(Guid busId)
        {
            return await new BusDAO().getBy(busId);
        }

        async public Task<string> Persist(BusVO bus)
        {
            return await new BusBE().Persist(bus);
        }

        async public Task<string> Delete(BusVO bus)
        {
            return await new BusBE().Delete(bus);
        }

        /// <summary>
        /// Only Code, From and To reach the business query, and all three are inherited from
        /// BaseFromToSearch.
        /// </summary>
        async public Task<IList<BusVO>> GetBusBy(Search search)
        {
            return await new BusBE().GetBusBy(search.Code, search.From, search.To);
        }

        /// <summary>
        /// The bus is passed by ref, so the business call can assign a different object to the
        /// caller's variable, not only change the one passed in.
        /// </summary>
        public void addBusFees(ref BusVO bus)
        {
            new BusBE().addBusFees(ref bus);
        }

        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public Data.UserVO User { get; set; }
        }
    }
}
