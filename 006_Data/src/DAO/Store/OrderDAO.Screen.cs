using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The order queries of the order screen: paging through a property, lookups and the orders an invoice or table takes.</summary>
public partial class OrderDAO
{
    /// <summary>The orders of the property with the lowest (highest) number; null when it has none.</summary>
    public Task<OrderVO> GetFirstOrder(OrderPropertiesVO property) => GetNeighbourOrder(property.Id, "MIN", ">", int.MinValue);

    public Task<OrderVO> GetLastOrder(OrderPropertiesVO property) => GetNeighbourOrder(property.Id, "MAX", ">", int.MinValue);

    /// <summary>The order of the same property with the next higher (lower) number; null at the end.</summary>
    public Task<OrderVO> GetNextOrder(OrderVO order) => GetNeighbourOrder(order.OrderProperty.Id, "MIN", ">", order.Number);

    public Task<OrderVO> GetPreviousOrder(OrderVO order) => GetNeighbourOrder(order.OrderProperty.Id, "MAX", "<", order.Number);

    private async Task<OrderVO> GetNeighbourOrder(Guid propertyId, string aggregate, string comparison, int number)
    {
        var id = await Session.CreateQuery($@"
            SELECT orderParent.Id FROM OrderVO as orderParent
            WHERE orderParent.OrderProperty.Id = :propertyId AND orderParent.Number = (SELECT {aggregate}(other.Number) FROM OrderVO as other
                WHERE other.OrderProperty.Id = :propertyId AND other.Number {comparison} :number)")
            .SetParameter("propertyId", propertyId)
            .SetParameter("number", number)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>();
        return id == null ? null : await GetOrderById(id.Value);
    }

    /// <summary>The order of the type and kind with the code whose status is not the given one, or null.</summary>
    public async Task<OrderVO> getOrderByCode(string code, OrderVO.OrderTypes orderType, OrderVO.Kinds kind, OrderVO.Statuses notStatus)
    {
        var id = await Session.CreateQuery(@"
            SELECT orderParent.Id FROM OrderVO as orderParent
            WHERE orderParent.Code = :code AND orderParent.OrderType = :orderType AND orderParent.Kind = :kind AND orderParent.Status <> :notStatus")
            .SetParameter("code", code)
            .SetParameter("orderType", orderType)
            .SetParameter("kind", kind)
            .SetParameter("notStatus", notStatus)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>();
        return id == null ? null : await GetOrderById(id.Value);
    }

    /// <summary>The order open on the table, or null.</summary>
    public async Task<OrderVO> GetOrderByFloorPlanId(Guid floorPlanId)
    {
        var id = await GetOrderId_ForTable(floorPlanId);
        return id == Guid.Empty ? null : await GetOrderById(id);
    }

    /// <summary>The orders whose code contains the text, by number.</summary>
    public async Task<IList<OrderVO>> GetOrdersBy(string code)
    {
        return await Session.CreateQuery("FROM OrderVO as orderParent WHERE orderParent.Code LIKE :code ORDER BY orderParent.Number")
            .SetParameter("code", $"%{code}%")
            .ListAsync<OrderVO>();
    }

    /// <summary>
    /// The undeleted orders of the type and kind dated in the period whose property serves the
    /// request type; the code is matched anywhere in the code and null or empty filters keep all.
    /// </summary>
    public async Task<IList<OrderVO>> GetOrdersBy(OrderVO.OrderTypes orderType, OrderVO.Kinds kind, string code, DateTime from, DateTime to, CustomerSupplierVO customerSupplier,
        Guid representativeId, CostCenterVO costCenter, BranchVO branch, OrderPropertiesVO.RequestTypes requestType)
    {
        return await Session.CreateQuery(@"
            SELECT orderParent FROM OrderVO as orderParent JOIN orderParent.OrderProperty as property
            WHERE orderParent.OrderType = :orderType AND orderParent.Kind = :kind AND orderParent.IsDeleted = :isDeleted
            AND orderParent.OrderDate BETWEEN :from AND :to AND property.RequestType = :requestType
            AND orderParent.Code LIKE :code
            AND (orderParent.CustomerSupplier.Id = :customerSupplierId OR 1 = :allCustomers)
            AND (orderParent.Representative.Id = :representativeId OR 1 = :allRepresentatives)
            AND (orderParent.CostCenter.Id = :costCenterId OR 1 = :allCostCenters)
            AND (orderParent.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY orderParent.Number")
            .SetParameter("orderType", orderType)
            .SetParameter("kind", kind)
            .SetParameter("isDeleted", false)
            .SetParameter("from", from).SetParameter("to", to)
            .SetParameter("requestType", requestType)
            .SetParameter("code", $"%{code}%")
            .SetParameter("customerSupplierId", customerSupplier?.Id ?? Guid.Empty).SetParameter("allCustomers", customerSupplier == null ? 1 : 0)
            .SetParameter("representativeId", representativeId).SetParameter("allRepresentatives", representativeId == Guid.Empty ? 1 : 0)
            .SetParameter("costCenterId", costCenter?.Id ?? Guid.Empty).SetParameter("allCostCenters", costCenter == null ? 1 : 0)
            .SetParameter("branchId", branch?.Id ?? Guid.Empty).SetParameter("allBranches", branch == null ? 1 : 0)
            .ListAsync<OrderVO>();
    }

    /// <summary>The rows of the order, those with the given ids only when ids are given, in row order.</summary>
    public async Task<IList<OrderItemVO>> GetOrderItems(Guid orderId, IList<Guid> orderItemIds)
    {
        return await Session.CreateQuery(@"
            FROM OrderItemVO as orderItem LEFT JOIN FETCH orderItem.Item
            WHERE orderItem.OrderParent.Id = :orderId AND (orderItem.Id IN (:ids) OR 1 = :allRows)
            ORDER BY orderItem.ItemSequence")
            .SetParameter("orderId", orderId)
            .SetParameterList("ids", orderItemIds.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allRows", orderItemIds.Count == 0 ? 1 : 0)
            .ListAsync<OrderItemVO>();
    }

    /// <summary>The order rows of the items, with their orders.</summary>
    public async Task<IList<OrderItemVO>> GetOrderItems(IList<Guid> itemIds)
    {
        return await Session.CreateQuery(@"
            FROM OrderItemVO as orderItem JOIN FETCH orderItem.OrderParent LEFT JOIN FETCH orderItem.Item
            WHERE orderItem.Item.Id IN (:itemIds)
            ORDER BY orderItem.ItemSequence")
            .SetParameterList("itemIds", itemIds.DefaultIfEmpty(Guid.Empty).ToList())
            .ListAsync<OrderItemVO>();
    }

    /// <summary>The orders with their rows, each row selected when it is among the given rows (all rows when none are given).</summary>
    public async Task<IList<OrderVO>> GetOrdersForSelectById(IList<Guid> orderIds, IList<Guid> orderItemIds)
    {
        var orders = new List<OrderVO>();
        foreach (var orderId in orderIds)
        {
            var order = await GetOrderById(orderId);
            if (order == null)
                continue;
            foreach (var orderItem in order.OrderItems)
                orderItem.IsSelected = orderItemIds.Count == 0 || orderItemIds.Contains(orderItem.Id);
            orders.Add(order);
        }
        return orders;
    }
}
