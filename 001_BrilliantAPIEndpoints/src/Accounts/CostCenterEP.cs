/*
 * Exposes cost center operations as six POST routes under CostCenter/, all open to anonymous
 * callers. They have the same shape as the account endpoints: each handler creates its own
 * CostCenterManager and returns its result unchanged. Nothing is cached or shared between
 * handlers, so this code enforces no order among New, Add, Get, Edit, Delete and List calls.
 */
using DTO.Management.Accounts;
using DTO.Models;
using DTO.Models.Accounts;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Accounts
{

    /// <summary>
    /// Needs no request body; the returned CostCenterDTO comes straight from GetNewCostCenter.
    /// </summary>
    public class CostCenterNew : EndpointWithoutRequest<CostCenterDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/New");
            AllowAnonymous();
        }
        public override async Task<CostCenterDTO> ExecuteAsync(CancellationToken ct)
        {
            return await new CostCenterManager()
                .GetNewCostCenter();
        }
    }

    /// <summary>
    /// Add and Edit both return the manager's ResponseDTO rather than the saved cost center.
    /// </summary>
    public class CostCenterAddEP : Endpoint<CostCenterAdd, ResponseDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/Add");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(CostCenterAdd req, CancellationToken ct)
        {
            return await new CostCenterManager()
                .AddNewCostCenter(req);
        }
    }

    public class CostCenterGetEP : Endpoint<CostCenterGet, CostCenterDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/Get");
            AllowAnonymous();
        }
        public override async Task<CostCenterDTO> ExecuteAsync(CostCenterGet req, CancellationToken ct)
        {
            return await new CostCenterManager()
                .GetCostCenterBy(req);
        }
    }
    public class CostCenterEditEP : Endpoint<CostCenterEdit, ResponseDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/Edit");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(CostCenterEdit req, CancellationToken ct)
        {
            return await new CostCenterManager()
                .EditCostCenterBy(req);
        }
    }

    /// <summary>
    /// Delete takes the CostCenterGet body, so the record to remove is selected by the same fields
    /// as a read.
    /// </summary>
    public class CostCenterDeleteEP : Endpoint<CostCenterGet, ResponseDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/Delete");
            AllowAnonymous();
        }
        public override async Task<ResponseDTO> ExecuteAsync(CostCenterGet req, CancellationToken ct)
        {
            return await new CostCenterManager()
                .DeleteCostCenterBy(req);
        }
    }
    /// <summary>
    /// Returns the PagedResultDTO that GetCostCenterList builds from the CostCenterSearch body, not
    /// a bare collection.
    /// </summary>
    public class CostCenterListEP : Endpoint<CostCenterSearch, PagedResultDTO>
    {
        public override void Configure()
        {
            Post("CostCenter/List");
            AllowAnonymous();
        }
        public override async Task<PagedResultDTO> ExecuteAsync(CostCenterSearch req, CancellationToken ct)
        {
            return await new CostCenterManager()
                .GetCostCenterList(req);
        }
    }
}
