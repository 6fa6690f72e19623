/*
 * Exposes two anonymous POST endpoints over one manager type: item movement returns a list for an
 * InvoiceItemMovementSearch, and general inventory returns a paged result. Each handler builds a
 * fresh InvoiceItemMovementManager per request and hands the bound request body straight to it, so
 * no state is kept between calls.
 */
using DTO.Management.Store;
using DTO.Models;
using DTO.Models.Store;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Store;

public class InvoiceItemMovementEP: Endpoint<InvoiceItemMovementSearch, IList<InvoiceItemMovementDTO>>
{
  public override void Configure()
  {
    Verbs(Http.POST);
    Routes("Inventory/ItemMovement");
    AllowAnonymous();
  }

  public override async Task<IList<InvoiceItemMovementDTO>> ExecuteAsync(InvoiceItemMovementSearch req, CancellationToken ct)
  {
    var mg = new InvoiceItemMovementManager();
    return await mg.GetInvoiceItemMovement(req);
  }
}

public class GeneralInventoryEP: Endpoint<InvoiceGeneralInventorySearch, PagedResultDTO>
{
  public override void Configure()
  {
    Verbs(Http.POST);
    Routes("Inventory/GeneralInventory");
    AllowAnonymous();
  }

  public override async Task<PagedResultDTO> ExecuteAsync(InvoiceGeneralInventorySearch req, CancellationToken ct)
  {
    var mg = new InvoiceItemMovementManager();
    return await mg.GetGeneralInventory(req);
  }
}
