/*
 * Forwards real-estate navigation (first, last, by number), lookup, creation, listing, deletion
 * and saving to RealEstateDAO or RealEstateBE. Each method builds a new helper for its single
 * call. Reads by position or id go to the DAO, while creating, listing, saving and deleting go
 * through the business object.
 */
using Data.DAO.RealEstate;
using Data.VO.Accounts.Representative;
using Data.VO.RealEstate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.RealEstate;

namespace FDM.RealEstate
{
    public class RealEstateFDM : FDMBase
    {
        /// <summary>
        /// Adds a code range, a parent id and a CalcTo date to the base from/to search.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public Guid ParentId { get; set; }
            public DateTime CalcTo { get; set; }
        }

        public async Task<RealEstateVO> GetFirstRealEstate() => await new RealEstateDAO().GetFirstRealEstate();

        public async Task<RealEstateVO> GetLastRealEstate() => await new RealEstateDAO().GetLastRealEstate();

        public async Task<RealEstateVO> GetRealEstateByNumber(int number) => await new RealEstateDAO().GetRealEstateByNumber(number);

        /// <summary>
        /// The new record is built under the given parent real estate.
        /// </summary>
        public async Task<RealEstateVO> GetNewRealEstate(RealEstateVO parent) => await new RealEstateBE().GetNewRealEstate(parent);

        /// <summary>
        /// Only the search's Code and ParentId reach the query; the code range and CalcTo are not
        /// passed on.
        /// </summary>
        public async Task<IList<RealEstateVO>> GetRealEstateListBy(Search search) => await new RealEstateBE().GetRealEstateListBy(search.Code, search.ParentId);

        public async Task<RealEstateVO> GetById(Guid id) { RealEstateDAO by = new(); return await by.GetById(id); }

        public async Task<String> Delete(RealEstateVO realEstate) => await new RealEstateBE().Delete(realEstate);

        public async Task<String> Persist(RealEstateVO realEstate) => await new RealEstateBE().Persist(realEstate);
    }
}
