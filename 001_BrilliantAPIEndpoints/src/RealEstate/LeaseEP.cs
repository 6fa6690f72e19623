/*
 * Serves lease listings and payment lookups over anonymous POST routes, each delegating to a new
 * LeaseManager. Three status routes share one endpoint class that sets LeaseSearch.Status from the
 * request path and then runs the same list query as Lease/List.
 */
using Data.VO.RealEstate;
using DTO.Management.RealEstate;
using DTO.Models;
using DTO.Models.RealEstate;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.RealEstate;

public class LeaseListEP : Endpoint<LeaseSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Post("Lease/List");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(LeaseSearch req, CancellationToken ct)
    {
        return await new LeaseManager().GetLeaseList(req);
    }
}

public class LeaseListByStatusEP : Endpoint<LeaseSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        // One class is bound to all three routes, so ExecuteAsync has to tell them apart from the
        // request path.
        Routes("Lease/Running/List", "Lease/Finished/List", "Lease/Inprogress/List");
        AllowAnonymous();
    }

    public override async Task<PagedResultDTO> ExecuteAsync(LeaseSearch req, CancellationToken ct)
    {
        // This compares the full path, which carries an "/api" prefix that the Routes strings
        // lack. The match is exact and case-sensitive, so a path like "/api/lease/running/list"
        // falls to default and throws.
        switch (HttpContext.Request.Path.Value)
        {
            case "/api/Lease/Running/List":
                // Overwrites any Status the client sent, so the route alone decides the filter.
                req.Status = LeaseVO.Statuses.Running;
                break;
            case "/api/Lease/Finished/List":
                req.Status = LeaseVO.Statuses.Finished;
                break;
            case "/api/Lease/Inprogress/List":
                req.Status = LeaseVO.Statuses.Inprogress;
                break;
            default:
                throw new Exception($"Unhandled route: {HttpContext.Request.Path}");
        }
        return await new LeaseManager().GetLeaseList(req);
    }
}

public class LeasePaymentsEP : Endpoint<List<string>, IList<LeaseDTO>>
{
    public override void Configure()
    {
        Post("Lease/Payments");
        AllowAnonymous();
    }
    /// <summary>
    /// The body binds as a bare JSON array of lease codes rather than a wrapping object.
    /// </summary>
    public override async Task<IList<LeaseDTO>> ExecuteAsync(List<string> leaseCodes, CancellationToken ct)
    {
        return await new LeaseManager().GetLeasePayments(leaseCodes);
    }
}
