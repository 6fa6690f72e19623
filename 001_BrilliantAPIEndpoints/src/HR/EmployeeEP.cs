/*
 * Exposes employee operations (new, add, get, edit, delete and list) as anonymous POST endpoints.
 * Each endpoint binds its request DTO, creates a fresh EmployeeManager for that call and returns
 * the manager's result unchanged. No state is shared between requests, and the endpoints add no
 * logic of their own.
 */
using DTO.Management.HR;
using DTO.Models;
using DTO.Models.HR;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.HR;
/// <summary>
/// Takes no request body and returns whatever EmployeeManager.GetNewEmployee builds, unlike the
/// other endpoints here, which all bind a request DTO.
/// </summary>
public class EmployeeNew : EndpointWithoutRequest<EmployeeDTO>
{
    public override void Configure()
    {
        // Registered as POST even though nothing is read from the body.
        Post("Employee/New");
        AllowAnonymous();
    }
    public override async Task<EmployeeDTO> ExecuteAsync(CancellationToken ct)
    {
        return await new EmployeeManager().GetNewEmployee();
    }
}
public class EmployeeAddEP : Endpoint<EmployeeAdd, ResponseDTO>
{
    public override void Configure()
    {
        Post("Employee/Add");
        AllowAnonymous();
    }
    public override async Task<ResponseDTO> ExecuteAsync(EmployeeAdd req, CancellationToken ct)
    {
        return await new EmployeeManager().AddNewEmployee(req);
    }
}
public class EmployeeGetEP : Endpoint<EmployeeGet, EmployeeDTO>
{
    public override void Configure()
    {
        Post("Employee/Get");
        AllowAnonymous();
    }
    public override async Task<EmployeeDTO> ExecuteAsync(EmployeeGet req, CancellationToken ct)
    {
        return await new EmployeeManager().GetEmployeeBy(req);
    }
}

public class EmployeeEditEP : Endpoint<EmployeeEdit, ResponseDTO>
{
    public override void Configure()
    {
        Post("Employee/Edit");
        AllowAnonymous();
    }
    public override async Task<ResponseDTO> ExecuteAsync(EmployeeEdit req, CancellationToken ct)
    {
        return await new EmployeeManager().EditEmployeeBy(req);
    }
}

/// <summary>
/// Reuses EmployeeGet as its request type, so the same fields that look up an employee in
/// EmployeeGetEP also pick the employee to delete.
/// </summary>
public class EmployeeDeleteEP : Endpoint<EmployeeGet, ResponseDTO>
{
    public override void Configure()
    {
        Post("Employee/Delete");
        AllowAnonymous();
    }
    public override async Task<ResponseDTO> ExecuteAsync(EmployeeGet req, CancellationToken ct)
    {
        return await new EmployeeManager().DeleteEmployeeBy(req);
    }
}
/// <summary>
/// The filters in EmployeeSearch go straight to the manager, which returns a PagedResultDTO rather
/// than a plain list.
/// </summary>
public class EmployeeListEP : Endpoint<EmployeeSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Post("Employee/List");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(EmployeeSearch req, CancellationToken ct)
    {
        return await new EmployeeManager().GetEmployeeList(req);
    }
}
