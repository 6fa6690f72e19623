/*
 * Routes sale and purchase order operations to OrderManager through anonymous POST endpoints. Add
 * has one class per type that sets OrderType to a constant. New, get, edit, delete and list
 * register both routes on one class, pick the type from the request path and throw for paths they
 * do not recognise. Search and the list routes feed the same GetOrderList call, and the two
 * row-detail endpoints share GetRowDetails, differing only in a flag. Each handler builds its own
 * OrderManager, so nothing is shared across requests.
 */
using Data.VO.Store;
using DTO.Management.Store;
using DTO.Models;
using DTO.Models.Store;
using FastEndpoints;

namespace BrilliantAPI.Endpoints.Store;

public class OrderEP
{
    
}

public class OrderNewEP: Endpoint<OrderNew, OrderDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/New", "Order/Purchase/New");
        AllowAnonymous();
    }

    public override async Task<OrderDTO> ExecuteAsync(OrderNew req, CancellationToken ct)
    {
        // The type is parsed from a URL segment. The switch lets only Purchase and Sale through
        // and throws ArgumentOutOfRangeException for any other parsed value.
        var type = HttpContext.Request.Path.Value.GetEnumFromPathSegment<Data.VO.Store.OrderVO.OrderTypes>(2);
        req.OrderType = type switch
        {
            Data.VO.Store.OrderVO.OrderTypes.Purchase => Data.VO.Store.OrderVO.OrderTypes.Purchase,
            Data.VO.Store.OrderVO.OrderTypes.Sale => Data.VO.Store.OrderVO.OrderTypes.Sale,
            _ => throw new ArgumentOutOfRangeException(nameof(type), $"Unsupported Order Type: {type}")
        };

        var mg = new OrderManager();
        return await mg.GetNewOrder(req);
    }
}

public class OrderSaleAddEP: Endpoint<OrderAdd, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/Add");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(OrderAdd req, CancellationToken ct)
    {
        // Overwrites any OrderType sent in the body, so the manager receives Sale whatever the
        // client posted.
        req.OrderType = Data.VO.Store.OrderVO.OrderTypes.Sale;
        var mg = new OrderManager();
        return await mg.AddNewOrder(req);
    }
}

public class OrderPurchaseAddEP: Endpoint<OrderAdd, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Purchase/Add");
        AllowAnonymous();
    }

    public override async Task<ResponseDTO> ExecuteAsync(OrderAdd req, CancellationToken ct)
    {
        req.OrderType = Data.VO.Store.OrderVO.OrderTypes.Purchase;
        var mg = new OrderManager();
        return await mg.AddNewOrder(req);
    }
}

public class OrderGetEP: Endpoint<OrderGet, OrderDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/Get", "Order/Purchase/Get");
        AllowAnonymous();
    }

    public override async Task<OrderDTO> ExecuteAsync(OrderGet req, CancellationToken ct)
    {
        var route = (string)HttpContext.Request.Path;
        // The cast path is compared exactly, including the /api prefix and letter case. Any other
        // form falls to the default branch and throws NotImplementedException before the manager
        // is called. Example: /api/Order/Purchase/Get sets Purchase.
        switch (route)
        {
            case "/api/Order/Sale/Get":
                req.OrderType = Data.VO.Store.OrderVO.OrderTypes.Sale;
                break;
                
            case "/api/Order/Purchase/Get":
                req.OrderType = Data.VO.Store.OrderVO.OrderTypes.Purchase;
                break;
                
            default:
                throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
        }
        var mg = new OrderManager();
        return await mg.GetOrderBy(req);
    }
}
public class OrderEditEP : Endpoint<OrderEdit, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/Edit", "Order/Purchase/Edit");
        AllowAnonymous();
    }
    public override async Task<ResponseDTO> ExecuteAsync(OrderEdit req, CancellationToken ct)
    {
        // Same path-to-type rule as OrderGetEP; the default throws before EditOrderBy, so no edit
        // runs for an unrecognised path.
        switch ((string)HttpContext.Request.Path)
        {
            case "/api/Order/Sale/Edit":
                req.OrderType = OrderVO.OrderTypes.Sale;
                break;
            case "/api/Order/Purchase/Edit":
                req.OrderType = OrderVO.OrderTypes.Purchase;
                break;
            default:
                throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
        }
        return await new OrderManager().EditOrderBy(req);
    }
}
public class OrderDeleteEP : Endpoint<OrderGet, ResponseDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/Delete", "Order/Purchase/Delete");
        AllowAnonymous();
    }
    /// <summary>
    /// Delete binds OrderGet, the same request type as OrderGetEP, and sets its type from the path
    /// in the same way.
    /// </summary>
    public override async Task<ResponseDTO> ExecuteAsync(OrderGet req, CancellationToken ct)
    {
        switch ((string)HttpContext.Request.Path)
        {
            case "/api/Order/Sale/Delete":
                req.OrderType = OrderVO.OrderTypes.Sale;
                break;
            case "/api/Order/Purchase/Delete":
                req.OrderType = OrderVO.OrderTypes.Purchase;
                break;
            default:
                throw new NotImplementedException($"The route {HttpContext.Request.Path} is not implemented.");
        }
        return await new OrderManager().DeleteOrderBy(req);
    }
}
public class OrderSearchEP : Endpoint<OrderSearch, PagedResultDTO>
{
    public override void Configure()
    {
        // Post is shorthand for the Verbs and Routes pair used elsewhere. The search body reaches
        // GetOrderList unchanged, including its OrderType.
        Post("Order/Search");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(OrderSearch req, CancellationToken ct)
    {
        return await new OrderManager().GetOrderList(req);
    }
}
public class OrderListByTypeEP : Endpoint<OrderListByType, PagedResultDTO>
{
    public override void Configure()
    {
        Verbs(Http.POST);
        Routes("Order/Sale/List", "Order/Purchase/List");
        AllowAnonymous();
    }
    public override async Task<PagedResultDTO> ExecuteAsync(OrderListByType req, CancellationToken ct)
    {
        // An unmatched path throws a plain Exception here rather than NotImplementedException, and
        // no manager call is made.
        switch (HttpContext.Request.Path.Value)
        {
            case "/api/Order/Sale/List":
                req.OrderType = OrderVO.OrderTypes.Sale;
                break;
            case "/api/Order/Purchase/List":
                req.OrderType = OrderVO.OrderTypes.Purchase;
                break;
            default:
                throw new Exception($"Unhandled route: {HttpContext.Request.Path}");
        }

        // Rebuilds the request as an OrderSearch so the list routes reuse GetOrderList; only these
        // seven fields carry over.
        var searchRequest = new OrderSearch
        {
            Text = req.Text,
            OrderType = req.OrderType,
            FromDate = req.FromDate,
            ToDate = req.ToDate,
            StoreCode = req.StoreCode,
            PageSize = req.PageSize,
            PageNumber = req.PageNumber
        };
        return await new OrderManager().GetOrderList(searchRequest);
    }
}
public class OrderRowDetails : Endpoint<OrderRowDetailsDTO, OrderItemDTO>
{
    public override void Configure()
    {
        Post("Order/RowDetails");
        AllowAnonymous();
    }
    public override Task<OrderItemDTO> ExecuteAsync(OrderRowDetailsDTO req, CancellationToken ct)
    {
        // Copies four fields into a fresh UpdateOrderRowDetailsDTO and passes true.
        // OrderUpdateRowDetails passes the caller's full DTO with false, so both routes share one
        // manager method.
        var request = new UpdateOrderRowDetailsDTO()
        {
            ItemCode = req.ItemCode,
            CustomerSupplierCode = req.CustomerSupplierCode,
            Quantity = req.Quantity,
            Type = req.Type,
        };
        return new OrderManager().GetRowDetails(request, true);
    }
}

public class OrderUpdateRowDetails : Endpoint<UpdateOrderRowDetailsDTO, OrderItemDTO>
{
    public override void Configure()
    {
        Post("Order/UpdateRowDetails");
        AllowAnonymous();
    }
    public override Task<OrderItemDTO> ExecuteAsync(UpdateOrderRowDetailsDTO req, CancellationToken ct)
    {
        // Returns the manager's task without awaiting, so any exception from GetRowDetails
        // surfaces when FastEndpoints awaits it.
        return new OrderManager().GetRowDetails(req, false);
    }
}
