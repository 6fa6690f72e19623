/*
 * Lists real estates for the API: RealEstateBE searches them by the request's text, with
 * Guid.Empty as the id argument, and AutoMapper pages the result into RealEstateDTOs.
 */
using Business.RealEstate;
using Data.VO.RealEstate;
using DTO.Common.Permission;
using DTO.Models.RealEstate;

namespace DTO.Management.RealEstate
{
    public class RealEstateManager : ManagerBase
    {
        [PermissionHandler("frmRealEstateList", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetRealEstateListBy(RealEstateSearch req)
        {
            var list = await new RealEstateBE().GetRealEstateListBy(req.Text, Guid.Empty);
            return mapper.MapPagedResult<RealEstateDTO, RealEstateVO>(list, req);
        }
    }
}
