/*
 * Forwards lease request reads, creation and saving to a single LeaseRequestBE held for the life
 * of this object. Delete is the exception: it calls the data-access object directly.
 */
using Business.RealEstate;
using Data.DAO.RealEstate;
using Data.Search.RealEstate;
using Data.VO.RealEstate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.RealEstate
{
    public class LeaseRequestFDM
    {
        /// <summary>
        /// Created once with the facade and reused by every call except Delete, so any state it
        /// holds carries over between those calls.
        /// </summary>
        LeaseRequestBE _be = new();

        /// <summary>
        /// Skips the business object and deletes through the DAO, passing default for the second
        /// argument.
        /// </summary>
        public async Task<string> Delete(LeaseRequestVO leaseRequest) => await new LeaseRequestDAO().DeleteAsync(leaseRequest, default);

        public async Task<LeaseRequestVO> GetLeaseRequestBy(Guid id) => await _be.GetLeaseRequestBy(id);

        public async Task<IList<LeaseRequestVO>> GetLeaseRequestListBy(LeaseRequestSH search) => await _be.GetLeaseRequestListBy(search);

        public async Task<LeaseRequestVO> GetNewLeaseRequest() => await _be.GetNewLeaseRequest();

        public async Task<string> Persist(LeaseRequestVO leaseRequest) => await _be.Persist(leaseRequest);
    }
}
