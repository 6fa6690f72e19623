/*
 * Routes invoice operations to InvoiceManager through anonymous POST endpoints and fixes the
 * invoice kind before the manager sees the request. Add, get, edit and delete have separate Sale
 * and Purchase classes that overwrite req.Kind with a constant, so a kind sent in the body is
 * ignored. New and list each register several routes on one class and take the kind from the
 * request path. List and row-detail handlers copy their input into the manager's own request type
 * instead of passing it through. Every handler creates its own InvoiceManager, so nothing is kept
 * between requests.
 */
using DTO.Management.Store;
using DTO.Models;
using DTO.Models.Store;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Store;

public class InvoiceNewEP: Endpoint<InvoiceNew, InvoiceDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Sale/New", "Invoice/Purchase/New");
        AllowAnonymous();
    }

    public override async Task<InvoiceDTO> ExecuteAsync(InvoiceNew req, CancellationToken ct)
    {
        // The kind comes from the URL rather than the body, so one handler serves both routes. The
        // switch maps Sale and Purchase to themselves and turns any other parsed kind into an
        // ArgumentOutOfRangeException before the manager is called.
        var kind = HttpContext.Request.Path.Value.GetEnumFromPathSegment<Data.VO.Store.InvoiceVO.Kinds>(2);
        req.Kind = kind switch
        {
            Data.VO.Store.InvoiceVO.Kinds.Sale => Data.VO.Store.InvoiceVO.Kinds.Sale,
            Data.VO.Store.InvoiceVO.Kinds.Purchase => Data.VO.Store.InvoiceVO.Kinds.Purchase,
            _ => throw new ArgumentOutOfRangeException(nameof(kind), $"Unsupported invoice kind: {kind}")
        };
        var mg = new InvoiceManager();
        return await mg.GetNewInvoice(req);
    }
}

public class InvoiceSaleAddEP: Endpoint<InvoiceAdd, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Sale/Add");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceAdd req, CancellationToken ct)
    {
        // Overwritten unconditionally, so a client posting a different Kind to the sale route
        // still reaches AddNewInvoice with Sale.
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Sale;
        var mg = new InvoiceManager();
        return await mg.AddNewInvoice(req);
    }
}

public class InvoicePurchaseAddEP: Endpoint<InvoiceAdd, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Purchase/Add");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceAdd req, CancellationToken ct)
    {
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Purchase;
        var mg = new InvoiceManager();
        return await mg.AddNewInvoice(req);
    }
}

public class InvoiceSaleGetEP: Endpoint<InvoiceGet, InvoiceDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Sale/Get");
        AllowAnonymous();
    }

    public override async Task<InvoiceDTO> ExecuteAsync(InvoiceGet req, CancellationToken ct)
    {
        // Kind is forced before the lookup; InvoicePurchaseGetEP is the same handler with
        // Purchase.
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Sale;
        var mg = new InvoiceManager();
        return await mg.GetInvoiceBy(req);
    }
}

public class InvoicePurchaseGetEP: Endpoint<InvoiceGet, InvoiceDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Purchase/Get");
        AllowAnonymous();
    }

    public override async Task<InvoiceDTO> ExecuteAsync(InvoiceGet req, CancellationToken ct)
    {
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Purchase;
        var mg = new InvoiceManager();
        return await mg.GetInvoiceBy(req);
    }
}

public class InvoiceSaleEditEP: Endpoint<InvoiceEdit, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Sale/Edit");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceEdit req, CancellationToken ct)
    {
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Sale;
        var mg = new InvoiceManager();
        return await mg.EditInvoiceBy(req);
    }
}

public class InvoicePurchaseEditEP: Endpoint<InvoiceEdit, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Purchase/Edit");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceEdit req, CancellationToken ct)
    {
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Purchase;
        var mg = new InvoiceManager();
        return await mg.EditInvoiceBy(req);
    }
}

public class InvoiceSaleDeleteEP: Endpoint<InvoiceGet, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Sale/Delete");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceGet req, CancellationToken ct)
    {
        // Delete reuses the InvoiceGet request type, so the fields that identify an invoice for a
        // get also select the one to delete.
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Sale;
        var mg = new InvoiceManager();
        return await mg.DeleteInvoiceBy(req);
    }
}

public class InvoicePurchaseDeleteEP: Endpoint<InvoiceGet, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Purchase/Delete");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(InvoiceGet req, CancellationToken ct)
    {
        req.Kind = Data.VO.Store.InvoiceVO.Kinds.Purchase;
        var mg = new InvoiceManager();
        return await mg.DeleteInvoiceBy(req);
    }
}

public class InvoiceSearchEP: Endpoint<InvoiceSearch, PagedResultDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/Search");
        AllowAnonymous();
    }

    /// <summary>
    /// Unlike the per-kind routes, search passes the client's InvoiceSearch through untouched, so
    /// Kind is whatever the body supplies.
    /// </summary>
    public override async Task<PagedResultDTO> ExecuteAsync(InvoiceSearch req, CancellationToken ct)
    {
        var mg = new InvoiceManager();
        return await mg.GetInvoiceList(req);
    }
}

public class InvoiceListByKindEP: Endpoint<InvoiceListByKind, PagedResultDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        // Four routes share one handler; ExecuteAsync chooses the kind from the request path.
        Routes(
            "Invoice/Sale/List",          
            "Invoice/Purchase/List",   
            "Invoice/ReturnSale/List", 
            "Invoice/ReturnPurchase/List"
        );
        AllowAnonymous();
    }

    public override async Task<PagedResultDTO> ExecuteAsync(InvoiceListByKind req, CancellationToken ct)
    {
        var pathValue = HttpContext.Request.Path.Value;

        // The literals include the /api prefix, so a case matches only when the path is served
        // under that prefix and matches exactly, letter case included. With no default branch, an
        // unmatched path leaves req.Kind as bound from the body. Example: POST
        // /api/Invoice/ReturnSale/List sets ReturnSale before the search is built.
        switch (pathValue)
        {
            case "/api/Invoice/Sale/List":
                req.Kind = Data.VO.Store.InvoiceVO.Kinds.Sale;
                break;
            case "/api/Invoice/Purchase/List":
                req.Kind = Data.VO.Store.InvoiceVO.Kinds.Purchase;
                break;
            case "/api/Invoice/ReturnSale/List":
                req.Kind = Data.VO.Store.InvoiceVO.Kinds.ReturnSale;
                break;
            case "/api/Invoice/ReturnPurchase/List":
                req.Kind = Data.VO.Store.InvoiceVO.Kinds.ReturnPurchase;
                break;
        }

        // Copies the filter and paging fields into an InvoiceSearch so the list routes share
        // GetInvoiceList with the search endpoint.
        var request = new InvoiceSearch()
        {
            Text =  req.Text,
            Kind = req.Kind,
            FromDate = req.FromDate,
            ToDate = req.ToDate,
            StoreCode = req.StoreCode,
            PageNumber = req.PageNumber,
            PageSize = req.PageSize,
        };
        var mg = new InvoiceManager();
        return await mg.GetInvoiceList(request);
        
    }
}

public class RowDetails: Endpoint<RowDetailsDTO, InvoiceItemDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/RowDetails");
        AllowAnonymous();
    }

    public override Task<InvoiceItemDTO> ExecuteAsync(RowDetailsDTO req, CancellationToken ct)
    {
        // Copies only ItemCode, CustomerSupplierCode, Quantity and Kind; any other field of the
        // update DTO keeps its default, so this route cannot supply them.
        var request = new UpdateRowDetailsDTO()
        {
            ItemCode = req.ItemCode,
            CustomerSupplierCode = req.CustomerSupplierCode,
            Quantity = req.Quantity,
            Kind = req.Kind
        };
        var mg = new InvoiceManager();
        // Returns the manager's task directly without awaiting. The true flag is the only
        // difference from UpdateRowDetails, which passes its full request with false.
        return mg.GetRowDetails(request,true);
    }
}

public class UpdateRowDetails: Endpoint<UpdateRowDetailsDTO, InvoiceItemDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Invoice/UpdateRowDetails");
        AllowAnonymous();
    }

    public override Task<InvoiceItemDTO> ExecuteAsync(UpdateRowDetailsDTO req, CancellationToken ct)
    {
        var mg = new InvoiceManager();

        return mg.GetRowDetails(req, false);
    }
}
