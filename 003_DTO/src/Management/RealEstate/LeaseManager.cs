/*
 * Serves lease lists to the API. Both methods go through GetLeasesBy, which runs LeaseBE's report
 * query with only the code, date range, status, date kind and one lease id set. AutoMapper then
 * turns the lease value objects into DTOs, either paged or as a whole list.
 */
using Business.Commons;
using Business.RealEstate;
using Data.CommonMethods;
using Data.VO.RealEstate;
using DTO.Common.Permission;
using DTO.Models.RealEstate;

namespace DTO.Management.RealEstate
{
    public class LeaseManager : ManagerBase
    {
        LeaseBE _be = new LeaseBE();

        [PermissionHandler("frmLeaseList", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetLeaseList(LeaseSearch req)
        {
            var list = await GetLeasesBy(req.Text, req.FromDate.ValidatePast(), req.ToDate.ValidateFuture(), req.Status, req.DateSearchType, Guid.Empty);
            return mapper.MapPagedResult<LeaseDTO, LeaseVO>(list, req);
        }

        /// <summary>
        /// The leases of the given codes, each read with its payment totals.
        /// </summary>
        [PermissionHandler("frmLeaseList", PermissionManager.ActionType.View)]
        public async Task<IList<LeaseDTO>> GetLeasePayments(List<string> leaseCodes)
        {
            var leases = new List<LeaseVO>();
            // Each code's id gets its own report query with empty text and no status, so the
            // leases come back in the order of the ids.
            foreach (var id in await CommonBE.GetIdListOptionalBy<LeaseVO>(leaseCodes, nameof(leaseCodes)))
                leases.AddRange(await GetLeasesBy("", DateTime.MinValue.ValidatePast(), DateTime.MinValue.ValidateFuture(), null, LeaseVO.DateSearch.StartDate, id));
            return mapper.MapList<LeaseDTO>(leases);
        }

        /// <summary>
        /// Every other filter of the report is passed empty: Guid.Empty, zeros, nulls and an empty
        /// id list.
        /// </summary>
        Task<IList<LeaseVO>> GetLeasesBy(string code, DateTime from, DateTime to, LeaseVO.Statuses? status, LeaseVO.DateSearch dateSearch, Guid leaseId)
            => _be.GetLeaseReportBy(code, from, to, Guid.Empty, 0, 0, null, null, null, null, status, null, dateSearch, Guid.Empty, new List<Guid>(), leaseId);
    }
}
