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
        var type = HttpContext.Request.Path.Value.GetEnumFromPathSegment<Data.VO.Store.OrderVO.OrderTypes>(2);
        req.OrderType = type switch
        {
            Data.VO.Store.OrderVO.OrderTypes.Purchase => Data.VO.Store.OrderVO.OrderTypes.Purchase,
            Data.VO.Store.OrderVO.OrderTypes.Sale => Data.VO.Store.OrderVO.OrderTypes.Sale,
            _ => throw new ArgumentOutOfRangeException(nameof(type), $"Unsupported Order Type: {type}")
        };

        var mg = new OrderManager();
        var response = await mg.GetNewOrder(req);
        return response;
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
        req.OrderType = Data.VO.Store.OrderVO.OrderTypes.Sale;
        var mg = new OrderManager();
        var resDto = await mg.AddNewOrder(req);
        return resDto;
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
        var resDto = await mg.AddNewOrder(req);
        return resDto;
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
        var resDto = await mg.GetOrderBy(req);
        return resDto;
    }
}
