using System.Collections;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>Orders (sales and purchase orders, requests and quotations), their rows and cancellations.</summary>
public partial class OrderDAO : RepositoryBase
{
    /// <summary>The statuses of an order that is no longer open on its table.</summary>
    static readonly OrderVO.Statuses[] Closed =
        { OrderVO.Statuses.Delivered, OrderVO.Statuses.Completed, OrderVO.Statuses.Closed, OrderVO.Statuses.Canceled, OrderVO.Statuses.Cancelled, OrderVO.Statuses.Deleted };

    /// <summary>The order with its rows (and their items and units), or null.</summary>
    public async Task<OrderVO> GetOrderById(Guid orderId)
    {
        var order = await Session.CreateQuery(@"
            FROM OrderVO as orderParent
            LEFT JOIN FETCH orderParent.OrderProperty
            LEFT JOIN FETCH orderParent.CustomerSupplier
            WHERE orderParent.Id = :id")
            .SetParameter("id", orderId)
            .UniqueResultAsync<OrderVO>();
        if (order != null)
            await NHibernate.NHibernateUtil.InitializeAsync(order.OrderItems);
        return order;
    }

    public Task<OrderVO> GetOrderBy(Guid orderId) => GetOrderById(orderId);

    public async Task<OrderVO> GetOrderBy(string code, OrderPropertiesVO orderProperty)
    {
        var id = await Session.CreateQuery("SELECT orderParent.Id FROM OrderVO as orderParent WHERE orderParent.Code = :code AND orderParent.OrderProperty.Id = :propertyId")
            .SetParameter("code", code)
            .SetParameter("propertyId", orderProperty.Id)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>();
        return id == null ? null : await GetOrderById(id.Value);
    }

    /// <summary>The last saved order of the order's property, or null.</summary>
    public async Task<OrderVO> GetLastInvoice(OrderVO order)
    {
        var id = await Session.CreateQuery("SELECT orderParent.Id FROM OrderVO as orderParent WHERE orderParent.OrderProperty.Id = :propertyId ORDER BY orderParent.OrderTime DESC")
            .SetParameter("propertyId", order.OrderProperty.Id)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>();
        return id == null ? null : await GetOrderById(id.Value);
    }

    /// <summary>The code of the property's order with the highest number, or null.</summary>
    public async Task<string> GetLastOrderCode(OrderPropertiesVO orderProperty)
    {
        return await Session.CreateQuery("SELECT orderParent.Code FROM OrderVO as orderParent WHERE orderParent.OrderProperty.Id = :propertyId ORDER BY orderParent.Number DESC")
            .SetParameter("propertyId", orderProperty?.Id ?? Guid.Empty)
            .SetMaxResults(1)
            .UniqueResultAsync<string>();
    }

    /// <summary>The next number of the property: the highest plus 1, or 1.</summary>
    public async Task<int> GetLastOrderNumber(OrderPropertiesVO orderProperty)
    {
        var last = await Session.CreateQuery("SELECT MAX(orderParent.Number) FROM OrderVO as orderParent WHERE orderParent.OrderProperty.Id = :propertyId")
            .SetParameter("propertyId", orderProperty?.Id ?? Guid.Empty)
            .UniqueResultAsync<int?>();
        return (last ?? 0) + 1;
    }

    public Task<bool> isCodeExist(OrderVO order) => Exists(order, "Code", order.Code);

    public Task<bool> IsNumberExisted(OrderVO order) => Exists(order, "Number", order.Number);

    /// <summary>True when another order of the same property has the value.</summary>
    private async Task<bool> Exists(OrderVO order, string field, object value)
    {
        return await Session.CreateQuery($@"
            SELECT COUNT(*) FROM OrderVO as orderParent
            WHERE orderParent.{field} = :value AND orderParent.OrderProperty.Id = :propertyId AND orderParent.Id <> :id")
            .SetParameter("value", value)
            .SetParameter("propertyId", order.OrderProperty?.Id ?? Guid.Empty)
            .SetParameter("id", order.Id)
            .UniqueResultAsync<long>() > 0;
    }

    public async Task<OrderItemVO> GetorderItem(Guid orderItemId) => await Session.GetAsync<OrderItemVO>(orderItemId);

    /// <summary>The rows of the order that the given order object does not hold.</summary>
    public async Task<IList<OrderItemVO>> GetOrderItemsBeside(OrderVO order)
    {
        var held = order.OrderItems.Where(o => o.Id != Guid.Empty).Select(o => o.Id).DefaultIfEmpty(Guid.Empty).ToList();
        return await Session.CreateQuery("FROM OrderItemVO as orderItem WHERE orderItem.OrderParent.Id = :orderId AND orderItem.Id NOT IN (:held)")
            .SetParameter("orderId", order.Id)
            .SetParameterList("held", held)
            .ListAsync<OrderItemVO>();
    }

    /// <summary>The quantity of the order still to deliver.</summary>
    public async Task<decimal> GetSumQuantityLeft(Guid orderId)
    {
        return await Session.CreateQuery("SELECT SUM(orderItem.Quantity - orderItem.QuantityDelivered) FROM OrderItemVO as orderItem WHERE orderItem.OrderParent.Id = :orderId")
            .SetParameter("orderId", orderId)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    public async Task<IList<ItemUnitVO>> GetUnits(ItemVO item)
    {
        return await Session.CreateQuery("FROM ItemUnitVO as itemUnit LEFT JOIN FETCH itemUnit.Unit WHERE itemUnit.Item.Id = :itemId")
            .SetParameter("itemId", item.Id)
            .ListAsync<ItemUnitVO>();
    }

    /// <summary>The id of the order open on the table, or an empty id.</summary>
    public async Task<Guid> GetOrderId_ForTable(Guid floorPlanId)
    {
        return await Session.CreateQuery(@"
            SELECT orderParent.Id FROM OrderVO as orderParent
            WHERE orderParent.FloorPlan.Id = :floorPlanId AND orderParent.Status NOT IN (:closed) AND orderParent.IsDeleted = :isDeleted
            ORDER BY orderParent.OrderTime DESC")
            .SetParameter("floorPlanId", floorPlanId)
            .SetParameterList("closed", Closed)
            .SetParameter("isDeleted", false)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>() ?? Guid.Empty;
    }

    /// <summary>A row of the order's id, its property's id and password flag, and its representative's id.</summary>
    public async Task<object> GetOrderForCheckingRepPassword(Guid orderId)
    {
        return await Session.CreateQuery(@"
            SELECT orderParent.Id, property.Id, property.RepPasswordRequest, representative.Id
            FROM OrderVO as orderParent JOIN orderParent.OrderProperty as property LEFT JOIN orderParent.Representative as representative
            WHERE orderParent.Id = :id")
            .SetParameter("id", orderId)
            .UniqueResultAsync<object>();
    }

    public async Task<OrderCanceledVO> GetOrderCanceledBy(Guid id) => await Session.GetAsync<OrderCanceledVO>(id);

    /// <summary>The id of the order's cancellation, or an empty id.</summary>
    public async Task<Guid> GetOrderCanceledIdByOrder(Guid orderId)
    {
        return await Session.CreateQuery("SELECT canceled.Id FROM OrderCanceledVO as canceled WHERE canceled.OrderParent.Id = :orderId")
            .SetParameter("orderId", orderId)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>() ?? Guid.Empty;
    }

    /// <summary>Rows of id, code, number, date, reason, status, kind and type of the cancellations, then the order's id and code.</summary>
    public async Task<IList> GetOrderCanceledListBy(DateTime from, DateTime to, Guid orderId, OrderVO.Statuses? status, OrderVO.Kinds? kind, OrderVO.OrderTypes? type)
    {
        return await Session.CreateQuery(@"
            SELECT canceled.Id, canceled.Code, canceled.Number, canceled.Date, canceled.Reason, canceled.Status, canceled.Kind, canceled.Type,
                   orderParent.Id, orderParent.Code
            FROM OrderCanceledVO as canceled JOIN canceled.OrderParent as orderParent
            WHERE canceled.Date BETWEEN :from AND :to
            AND (orderParent.Id = :orderId OR 1 = :allOrders)
            AND (canceled.Status = :status OR 1 = :allStatuses)
            AND (canceled.Kind = :kind OR 1 = :allKinds)
            AND (canceled.Type = :type OR 1 = :allTypes)
            ORDER BY canceled.Number")
            .SetParameter("from", from).SetParameter("to", to)
            .SetParameter("orderId", orderId).SetParameter("allOrders", orderId == Guid.Empty ? 1 : 0)
            .SetParameter("status", status ?? default).SetParameter("allStatuses", status == null ? 1 : 0)
            .SetParameter("kind", kind ?? default).SetParameter("allKinds", kind == null ? 1 : 0)
            .SetParameter("type", type ?? default).SetParameter("allTypes", type == null ? 1 : 0)
            .ListAsync();
    }

    /// <summary>Rows of the order rows to show: item names, quantity, note, then the order's id, code and time.</summary>
    public async Task<IList> GetOrderListDisplay(DateTime from, DateTime to, IList<OrderVO.Statuses> statusList)
    {
        return await Session.CreateQuery(@"
            SELECT item.LocalName, item.EnglishName, orderItem.Quantity, orderItem.Note, orderParent.Id, orderParent.Code, orderParent.OrderTime
            FROM OrderItemVO as orderItem JOIN orderItem.OrderParent as orderParent JOIN orderItem.Item as item
            WHERE orderParent.OrderDate BETWEEN :from AND :to AND orderParent.Status IN (:statuses) AND orderParent.IsDeleted = :isDeleted
            ORDER BY orderParent.OrderTime, orderItem.ItemSequence")
            .SetParameter("from", from).SetParameter("to", to)
            .SetParameterList("statuses", statusList.DefaultIfEmpty(OrderVO.Statuses.New).ToList())
            .SetParameter("isDeleted", false)
            .ListAsync();
    }

    /// <summary>
    /// Two result sets of the period's orders: counts by kind, type, status and request type of
    /// the order requests; then counts by kind, type and request type of the transfer requests.
    /// </summary>
    public async Task<IList> GetOrderDashboardBy(DateTime from, DateTime to)
    {
        var orders = await Session.CreateQuery(@"
            SELECT orderParent.Kind, orderParent.OrderType, orderParent.Status, COUNT(*), property.RequestType
            FROM OrderVO as orderParent JOIN orderParent.OrderProperty as property
            WHERE orderParent.OrderDate BETWEEN :from AND :to AND property.RequestType <> :transfer
            GROUP BY orderParent.Kind, orderParent.OrderType, orderParent.Status, property.RequestType")
            .SetParameter("from", from).SetParameter("to", to).SetParameter("transfer", OrderPropertiesVO.RequestTypes.TransferRequest)
            .ListAsync();
        var transfers = await Session.CreateQuery(@"
            SELECT orderParent.Kind, orderParent.OrderType, COUNT(*), property.RequestType
            FROM OrderVO as orderParent JOIN orderParent.OrderProperty as property
            WHERE orderParent.OrderDate BETWEEN :from AND :to AND property.RequestType = :transfer
            GROUP BY orderParent.Kind, orderParent.OrderType, property.RequestType")
            .SetParameter("from", from).SetParameter("to", to).SetParameter("transfer", OrderPropertiesVO.RequestTypes.TransferRequest)
            .ListAsync();
        return new List<IList> { orders, transfers };
    }

    /// <summary>The ids of the customer's orders, whose client account moves with the customer's.</summary>
    public async Task<IList> GetOrdersForTransferBy(Data.VO.Accounts.CustomerSupplierVO customerSupplier)
    {
        return await Session.CreateQuery("SELECT orderParent.Id FROM OrderVO as orderParent WHERE orderParent.CustomerSupplier.Id = :customerId")
            .SetParameter("customerId", customerSupplier.Id)
            .ListAsync();
    }

    const string OrderLinkColumns = "orderParent.Id, orderParent.Code, orderParent.OrderDate, orderParent.Status, orderParent.Kind, orderParent.OrderType";

    /// <summary>Rows of the order rows made from the requested rows: row id, request row id, then the order's link columns.</summary>
    public async Task<IList> GetOrderListByRequestItemList(IList<Guid> requestItemIds)
    {
        return await RunHQLAsync($@"
            SELECT orderItem.Id, orderItem.RequestItemSource.Id, {OrderLinkColumns}
            FROM OrderItemVO as orderItem JOIN orderItem.OrderParent as orderParent WHERE orderItem.RequestItemSource.Id IN (:ids)",
            new() { ("ids", requestItemIds.DefaultIfEmpty(Guid.Empty).ToList()) });
    }

    /// <summary>Rows of the requested rows the order rows came from: request row id, then its order's link columns.</summary>
    public async Task<IList> GetRequestByOrderItemList(IList<Guid> orderItemIds)
    {
        return await RunHQLAsync($@"
            SELECT request.Id, {OrderLinkColumns}
            FROM OrderItemVO as orderItem JOIN orderItem.RequestItemSource as request JOIN request.OrderParent as orderParent
            WHERE orderItem.Id IN (:ids)",
            new() { ("ids", orderItemIds.DefaultIfEmpty(Guid.Empty).ToList()) });
    }
}
