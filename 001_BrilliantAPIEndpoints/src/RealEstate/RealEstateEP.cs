/*
 * Lists real estate properties and their units as paged results through two anonymous POST
 * endpoints. Each endpoint hands its search DTO to a new manager instance.
 */
using DTO.Management.RealEstate;
using DTO.Models;
using DTO.Models.RealEstate;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.RealEstate;

public class RealEstateAllEP : Endpoint<RealEstateSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Post("RealEstate/List");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(RealEstateSearch req, CancellationToken ct)
    {
        return await new RealEstateManager().GetRealEstateListBy(req);
    }
}
/// <summary>
/// Units are served by a separate RealEstateUnitManager, not the RealEstateManager used for the
/// property list.
/// </summary>
public class RealEstateUnitListEP : Endpoint<RealEstateUnitSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Post("RealEstateUnit/List");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(RealEstateUnitSearch req, CancellationToken ct)
    {
        return await new RealEstateUnitManager().GetRealEstateUnitList(req);
    }
}
