/*
 * Builds the order reports as HQL text run through RunHQLAsync with a list of named parameters.
 * Every optional filter is written as a pair: a value and a flag that is 1 when the filter is
 * absent, so a clause like "(x = :v OR 1 = :allX)" keeps all rows in that case. List filters go
 * through OrAll, which hands the IN clause at least one value, and through All, which sets the
 * matching flag. The first three reports return one flat list of rows whose columns follow their
 * select lists. The worksheet returns 18 lists from successive queries that share one item filter.
 */
using System.Collections;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Store.Reports;

namespace Data.DAO.Store;

/// <summary>The order reports.</summary>
public partial class OrderDAO
{
    /// <summary>
    /// Null or empty input gives a one-element list holding only the placeholder: a null userIds
    /// becomes [Guid.Empty]. Any other input is copied as it is. The placeholder never decides a
    /// match, because All gives the same collection a flag of 1, which makes the OR pass every row.
    /// </summary>
    private static List<T> OrAll<T>(IEnumerable<T> values, T none) => (values ?? Enumerable.Empty<T>()).DefaultIfEmpty(none).ToList();

    /// <summary>
    /// Returns 1 for null or empty and 0 otherwise. It must be passed the same collection as its
    /// OrAll partner so that the flag and the placeholder list agree.
    /// </summary>
    private static int All<T>(IEnumerable<T> values) => values == null || !values.Any() ? 1 : 0;

    /// <summary>
    /// Eleven shipping address columns shared by the list and status reports. Their count and order
    /// shift the index of every column selected after them. Each query using this constant must
    /// join an alias named shipping.
    /// </summary>
    const string ShippingColumns = "shipping.Id, shipping.LocalName, shipping.EnglishName, shipping.Fax, shipping.LandPhone, shipping.CellPhone, shipping.Email, shipping.WebSite, shipping.HomeAdrees, shipping.WorkAdrees, shipping.PostCode";

    /// <summary>
    /// The orders of the period (by order or due date, and time when asked): id, code, date,
    /// completion, type, status, totals; customer code, names, kind, tax number and phone; cost
    /// centre names; kind; property id, code and names; note, net and tax totals; shipping
    /// address; special number; representative names; touch-screen and deleted flags, gross
    /// total, user names and time. Item, store, group and class filters match any row of the order.
    /// </summary>
    public async Task<IList> GetOrderListBy(DateTime fromDate, DateTime toDate, bool dueDate, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass,
        OrderVO.Kinds? kind, BranchVO branch, Guid? currencyId, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note,
        IList<Guid> userIds, OrderPropertiesVO orderProperty, OrderVO.OrderTypes? orderType, IList<OrderVO.Statuses> statusList, bool useTime,
        DateTime fromTime, DateTime toTime, CustomerSupplierVO customerSupplier)
    {
        // A column name cannot be a query parameter, so the chosen date column is written into the
        // WHERE text. Only the period test uses it, while the sort stays on OrderDate.
        var date = dueDate ? "orderParent.DueDate" : "orderParent.OrderDate";
        // When no row-level filter is given, "0 = :rowFilter" skips the EXISTS subquery. When any
        // is given, an order passes only if a single one of its rows meets all four filters at
        // once. For example, with store S and group G, one row must have both store S and group G;
        // one row in S and another in G is not enough.
        var rowFilter = itemIds?.Count > 0 || store != null || itemGroup != null || itemClass != null;
        // The property is an inner join, so orders without a property never appear. A given cost
        // centre, user or customer filter compares a left-joined alias, so orders lacking that
        // link drop out. Text filters are wrapped in % signs; a null argument becomes "%%" and
        // matches everything. COALESCE turns null columns into '' so they still match an empty
        // filter. With useTime 0 the time range is ignored. Null kind and type pass the enum
        // default, which the flag makes irrelevant.
        return await RunHQLAsync($@"
            SELECT orderParent.Id, orderParent.Code, orderParent.OrderDate, orderParent.CompleteDateTime, orderParent.OrderType, orderParent.Status,
                   orderParent.OrderTotal, orderParent.DiscountedMoney, orderParent.OrderTotalNet,
                   customer.Code, customer.LocalName, customer.EnglishName, customer.Kind, customer.TaxNumber, customer.CellPhone,
                   costCenter.LocalName, costCenter.EnglishName, orderParent.Kind, property.Id, property.Code, property.LocalName, property.EnglishName,
                   orderParent.Note, orderParent.TotalNetExcludingTax, orderParent.TaxAmountTotal, {ShippingColumns}, orderParent.SpecialNumber,
                   representative.LocalName, representative.EnglishName, property.IsTouchScreen, orderParent.IsDeleted, orderParent.TotalGross,
                   userEdited.LocalName, userEdited.EnglishName, orderParent.OrderTime
            FROM OrderVO as orderParent JOIN orderParent.OrderProperty as property LEFT JOIN orderParent.CustomerSupplier as customer
            LEFT JOIN orderParent.CostCenter as costCenter LEFT JOIN orderParent.ShippingAddress as shipping
            LEFT JOIN orderParent.Representative as representative LEFT JOIN orderParent.UserEdited as userEdited
            WHERE {date} BETWEEN :from AND :to AND (orderParent.OrderTime BETWEEN :fromTime AND :toTime OR 0 = :useTime)
            AND (orderParent.Kind = :kind OR 1 = :allKinds) AND (orderParent.Branch.Id = :branchId OR 1 = :allBranches)
            AND (orderParent.Currency.Id = :currencyId OR 1 = :allCurrencies) AND (costCenter.Id = :costCenterId OR 1 = :allCostCenters)
            AND COALESCE(orderParent.ClientName, '') LIKE :clientName AND COALESCE(orderParent.BookNumber, '') LIKE :bookNumber
            AND COALESCE(orderParent.Document, '') LIKE :document AND COALESCE(orderParent.Note, '') LIKE :note
            AND (userEdited.Id IN (:userIds) OR 1 = :allUsers) AND (property.Id = :propertyId OR 1 = :allProperties)
            AND (orderParent.OrderType = :orderType OR 1 = :allTypes) AND (orderParent.Status IN (:statuses) OR 1 = :allStatuses)
            AND (customer.Id = :customerId OR 1 = :allCustomers)
            AND (0 = :rowFilter OR EXISTS (SELECT orderItem.Id FROM OrderItemVO as orderItem WHERE orderItem.OrderParent.Id = orderParent.Id
                 AND (orderItem.Item.Id IN (:itemIds) OR 1 = :allItems) AND (orderItem.Store.Id = :storeId OR 1 = :allStores)
                 AND (orderItem.Item.ItemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (orderItem.Item.ItemClass.Id = :itemClassId OR 1 = :allItemClasses)))
            ORDER BY orderParent.OrderDate, orderParent.Number",
            new()
            {
                ("from", fromDate), ("to", toDate), ("fromTime", fromTime), ("toTime", toTime), ("useTime", useTime ? 1 : 0),
                ("kind", kind ?? default), ("allKinds", kind == null ? 1 : 0), ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("currencyId", currencyId ?? Guid.Empty), ("allCurrencies", currencyId == null ? 1 : 0),
                ("costCenterId", costCenter?.Id ?? Guid.Empty), ("allCostCenters", costCenter == null ? 1 : 0),
                ("clientName", "%" + clientName + "%"), ("bookNumber", "%" + bookNumber + "%"), ("document", "%" + document + "%"), ("note", "%" + note + "%"),
                ("userIds", OrAll(userIds, Guid.Empty)), ("allUsers", All(userIds)),
                ("propertyId", orderProperty?.Id ?? Guid.Empty), ("allProperties", orderProperty == null ? 1 : 0),
                ("orderType", orderType ?? default), ("allTypes", orderType == null ? 1 : 0),
                ("statuses", OrAll(statusList, OrderVO.Statuses.None)), ("allStatuses", All(statusList)),
                ("customerId", customerSupplier?.Id ?? Guid.Empty), ("allCustomers", customerSupplier == null ? 1 : 0),
                ("rowFilter", rowFilter ? 1 : 0), ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)),
                ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
                ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
                ("itemClassId", itemClass ?? Guid.Empty), ("allItemClasses", itemClass == null ? 1 : 0)
            });
    }

    /// <summary>
    /// The order rows of the period with their delivery state: rows still open for the status
    /// mode, rows delivered from for the invoice mode, all rows otherwise. Each row carries its
    /// order, customer, branch, item, unit, tax, store, colour, size, cost centre, property,
    /// group, user, representative, authorising user and shipping address.
    /// </summary>
    public async Task<IList> GetOrderItemStatusBy(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass, BranchVO branch,
        OrderItemVO.ReportModes reportMode, IList<Guid> propertyIdList, List<OrderVO.Kinds> orderKinds, List<OrderVO.OrderTypes> orderTypes, List<Guid> groupIds,
        bool useTime, DateTime fromTime, DateTime toTime)
    {
        // Picks a fixed extra WHERE fragment. The status mode keeps rows with quantity still open:
        // Quantity 10 with 4 delivered is kept, and the fourth column shows 6. The invoice mode
        // keeps rows with any delivered quantity. Every other mode adds nothing.
        var mode = reportMode switch
        {
            OrderItemVO.ReportModes.OrderItemStatus => "AND orderItem.Quantity > orderItem.QuantityDelivered",
            OrderItemVO.ReportModes.Invocie => "AND orderItem.QuantityDelivered > 0",
            _ => ""
        };
        // Filters here test each row directly rather than through EXISTS. Item and property are
        // inner joins, so rows without them never appear. The single group and the group list are
        // separate filters, and both must pass when both are given. Store and branch filters
        // reject rows whose left-joined link is null. The Order and Sale placeholders only fill
        // the IN lists while their flags are 1.
        return await RunHQLAsync($@"
            SELECT orderItem.Id, orderItem.Quantity, orderItem.QuantityDelivered, orderItem.Quantity - orderItem.QuantityDelivered, orderItem.ItemPrice,
                   orderItem.PercentageTax, orderItem.TaxAmount, orderItem.Discount, orderItem.Total, orderItem.Note, orderItem.DiscountedMoney, orderItem.TotalNetDelivered,
                   orderParent.Id, orderParent.OrderDate, orderParent.Code, orderParent.SpecialNumber, orderParent.BookNumber, orderParent.Document,
                   orderParent.CurrencyEquivalent, orderParent.DueDate, orderParent.Kind, orderParent.Status, orderParent.OrderType, orderParent.OrderTotal,
                   orderParent.OrderTotalNet, orderParent.ClientName, orderParent.OrderTime, currency.LocalName, currency.EnglishName,
                   customer.LocalName, customer.EnglishName, customer.CellPhone, branch.LocalName, branch.EnglishName,
                   item.Code, item.LocalName, item.EnglishName, unit.Code, unit.LocalName, unit.EnglishName, tax.Code, tax.LocalName, tax.EnglishName,
                   store.Code, store.LocalName, store.EnglishName, itemColor.Code, itemColor.LocalName, itemColor.EnglishName,
                   itemSize.Code, itemSize.LocalName, itemSize.EnglishName, costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
                   property.Id, property.IsTouchScreen, property.LocalName, property.EnglishName, property.CompleteType,
                   itemGroup.Code, itemGroup.LocalName, itemGroup.EnglishName, userEdited.LocalName, userEdited.EnglishName,
                   representative.LocalName, representative.EnglishName, authorised.LocalName, authorised.EnglishName, {ShippingColumns}
            FROM OrderItemVO as orderItem JOIN orderItem.OrderParent as orderParent JOIN orderParent.OrderProperty as property JOIN orderItem.Item as item
            LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN orderParent.Currency as currency LEFT JOIN orderParent.CustomerSupplier as customer
            LEFT JOIN orderParent.Branch as branch LEFT JOIN orderItem.Unit as unit LEFT JOIN orderItem.Tax as tax LEFT JOIN orderItem.Store as store
            LEFT JOIN orderItem.ItemColor as itemColor LEFT JOIN orderItem.ItemSize as itemSize LEFT JOIN orderItem.CostCenter as costCenter
            LEFT JOIN orderParent.UserEdited as userEdited LEFT JOIN orderParent.Representative as representative
            LEFT JOIN orderItem.AuthorisedUser as authorised LEFT JOIN orderParent.ShippingAddress as shipping
            WHERE orderParent.OrderDate BETWEEN :from AND :to AND (orderParent.OrderTime BETWEEN :fromTime AND :toTime OR 0 = :useTime) {mode}
            AND (item.Id IN (:itemIds) OR 1 = :allItems) AND (store.Id = :storeId OR 1 = :allStores)
            AND (itemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (item.ItemClass.Id = :itemClassId OR 1 = :allItemClasses)
            AND (itemGroup.Id IN (:groupIds) OR 1 = :allGroups) AND (branch.Id = :branchId OR 1 = :allBranches)
            AND (property.Id IN (:propertyIds) OR 1 = :allProperties) AND (orderParent.Kind IN (:kinds) OR 1 = :allKinds)
            AND (orderParent.OrderType IN (:types) OR 1 = :allTypes)
            ORDER BY orderParent.OrderDate, orderParent.Code, orderItem.ItemSequence",
            new()
            {
                ("from", from), ("to", to), ("fromTime", fromTime), ("toTime", toTime), ("useTime", useTime ? 1 : 0),
                ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)), ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
                ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
                ("itemClassId", itemClass ?? Guid.Empty), ("allItemClasses", itemClass == null ? 1 : 0),
                ("groupIds", OrAll(groupIds, Guid.Empty)), ("allGroups", All(groupIds)), ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("propertyIds", OrAll(propertyIdList, Guid.Empty)), ("allProperties", All(propertyIdList)),
                ("kinds", OrAll(orderKinds, OrderVO.Kinds.Order)), ("allKinds", All(orderKinds)),
                ("types", OrAll(orderTypes, OrderVO.OrderTypes.Sale)), ("allTypes", All(orderTypes))
            });
    }

    /// <summary>
    /// The rows requested in the period with the order rows (order requests) or stock transfer
    /// rows (other request types) that fulfil them: the requested row, its order, currency,
    /// customer, branch, item, unit, tax, store, colour, size and cost centre, the request's
    /// property; then the fulfilling row and its order or transfer.
    /// </summary>
    public async Task<IList> GetRequestTracking(OrderPropertiesVO.RequestTypes requestType, DateTime from, DateTime to, BranchVO branch, string code,
        IList<Guid> itemIds, Guid requestId, Guid orderId, Guid itemTransferId)
    {
        // Only the order request type is fulfilled by order rows; every other request type is read
        // from stock transfer rows.
        var isOrder = requestType == OrderPropertiesVO.RequestTypes.OrderRequest;
        // Both branches keep the aliases fulfilling and fulfillingParent so the shared WHERE can
        // filter on fulfillingParent.Id. The order branch adds 13 columns and the transfer branch
        // 9. A reader must therefore use the request type to index the trailing columns.
        var (fulfilling, columns) = isOrder
            ? ("OrderItemVO as fulfilling JOIN fulfilling.OrderParent as fulfillingParent",
               @"fulfilling.Id, fulfilling.Quantity, fulfilling.QuantityDelivered, fulfilling.Quantity - fulfilling.QuantityDelivered,
                 fulfillingParent.Id, fulfillingParent.OrderDate, fulfillingParent.Code, fulfillingParent.SpecialNumber, fulfillingParent.BookNumber,
                 fulfillingParent.Document, fulfillingParent.Status, fulfillingParent.OrderTotal, fulfillingParent.OrderTotalNet")
            : ("StockTransferItemVO as fulfilling JOIN fulfilling.StockTransfer as fulfillingParent",
               @"fulfilling.Id, fulfilling.Quantity, fulfillingParent.Id, fulfillingParent.TransferDate, fulfillingParent.Code, fulfillingParent.SpecialNumber,
                 fulfillingParent.BookNumber, fulfillingParent.Document, fulfillingParent.Total");
        // The query starts from the fulfilling rows and joins each one to its source request row.
        // A request row with no fulfilling row is therefore not returned, and one fulfilled by
        // several rows appears once for each. The request columns fill indexes 0 to 49, and the
        // fulfilling columns start at 50. The code LIKE has no COALESCE, so a request order with a
        // null code never matches. Guid.Empty request or fulfilling ids keep all rows. Only the id
        // that fits the request type is used; the other is ignored.
        return await RunHQLAsync($@"
            SELECT request.Id, request.Quantity, request.QuantityDelivered, request.Quantity - request.QuantityDelivered, request.ItemPrice, request.PercentageTax,
                   request.TaxAmount, request.Discount, request.Total, request.Note,
                   requestParent.Id, requestParent.OrderDate, requestParent.Code, requestParent.SpecialNumber, requestParent.BookNumber, requestParent.Document,
                   requestParent.Kind, requestParent.Status, requestParent.OrderTotal, requestParent.OrderTotalNet, requestParent.ClientName,
                   currency.LocalName, currency.EnglishName, customer.LocalName, customer.EnglishName, branch.LocalName, branch.EnglishName,
                   item.Code, item.LocalName, item.EnglishName, unit.Code, unit.LocalName, unit.EnglishName, tax.Code, tax.LocalName, tax.EnglishName,
                   store.Code, store.LocalName, store.EnglishName, itemColor.Code, itemColor.LocalName, itemColor.EnglishName,
                   itemSize.Code, itemSize.LocalName, itemSize.EnglishName, costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
                   property.Id, property.IsTouchScreen, {columns}
            FROM {fulfilling} JOIN fulfilling.RequestItemSource as request JOIN request.OrderParent as requestParent
            JOIN requestParent.OrderProperty as property JOIN request.Item as item LEFT JOIN requestParent.Currency as currency
            LEFT JOIN requestParent.CustomerSupplier as customer LEFT JOIN requestParent.Branch as branch LEFT JOIN request.Unit as unit
            LEFT JOIN request.Tax as tax LEFT JOIN request.Store as store LEFT JOIN request.ItemColor as itemColor LEFT JOIN request.ItemSize as itemSize
            LEFT JOIN request.CostCenter as costCenter
            WHERE property.RequestType = :requestType AND requestParent.OrderDate BETWEEN :from AND :to
            AND (branch.Id = :branchId OR 1 = :allBranches) AND requestParent.Code LIKE :code AND (item.Id IN (:itemIds) OR 1 = :allItems)
            AND (requestParent.Id = :requestId OR 1 = :allRequests) AND (fulfillingParent.Id = :fulfillingId OR 1 = :allFulfilling)
            ORDER BY requestParent.OrderDate, requestParent.Code",
            new()
            {
                ("requestType", requestType), ("from", from), ("to", to), ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("code", "%" + code + "%"), ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)),
                ("requestId", requestId), ("allRequests", requestId == Guid.Empty ? 1 : 0),
                ("fulfillingId", isOrder ? orderId : itemTransferId), ("allFulfilling", (isOrder ? orderId : itemTransferId) == Guid.Empty ? 1 : 0)
            });
    }
}

public partial class OrderDAO
{
    /// <summary>
    /// The purchase worksheet, 18 result sets: 0 the items (code, names, last purchase quantity
    /// and date, main unit code and names, group code and names, supplier id, code, names and
    /// classification names); 1 the quantity still pending on open purchase orders; 2 the
    /// actual balance at toDate; 3 the minimum quantity; 4-10 the quantity sold on each of the
    /// seven days before toDate; 11-17 that sold in each of the seven weeks before it. Sets 1-17
    /// are rows of item code (then input code for sales) and quantity.
    /// </summary>
    public async Task<IList> GetOrderWorksheetBy(DateTime fromDate, DateTime toDate, BranchVO branch, CustomerSupplierVO supplier, IList<Guid> itemIds,
        Guid? itemGroup, ClassificationVO classification, Guid? storeId, OrderWorksheetVO.ItemSupplierVisibility itemSupplierVisibility)
    {
        // Parameters of itemWhere, which every worksheet query repeats. ShowItemSupplier keeps
        // only items with a supplier and ShowNoneItemSupplier only those without one. Any other
        // visibility sets both flags to 0 and keeps all items.
        var itemFilter = new List<(string Name, object Value)>
        {
            ("supplierId", supplier?.Id ?? Guid.Empty), ("allSuppliers", supplier == null ? 1 : 0),
            ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)),
            ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
            ("classificationId", classification?.Id ?? Guid.Empty), ("allClassifications", classification == null ? 1 : 0),
            ("withSupplier", itemSupplierVisibility == OrderWorksheetVO.ItemSupplierVisibility.ShowItemSupplier ? 1 : 0),
            ("withoutSupplier", itemSupplierVisibility == OrderWorksheetVO.ItemSupplierVisibility.ShowNoneItemSupplier ? 1 : 0)
        };
        // Each query using this text must name its aliases item and supplier. Supplier is
        // left-joined, so items without one survive unless a supplier filter or the withSupplier
        // flag is set.
        const string itemWhere = @"(supplier.Id = :supplierId OR 1 = :allSuppliers) AND (item.Id IN (:itemIds) OR 1 = :allItems)
            AND (item.ItemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (supplier.Classification.Id = :classificationId OR 1 = :allClassifications)
            AND (supplier.Id IS NOT NULL OR 0 = :withSupplier) AND (supplier.Id IS NULL OR 0 = :withoutSupplier)";
        // Returns a new list each time, so the per-query parameters never pile up in the shared
        // itemFilter.
        List<(string Name, object Value)> With(params (string, object)[] more) => itemFilter.Concat(more).ToList();
        // Sets 0 to 3 run one after another. Set 0 finds the main unit through the unit with
        // conversion rate 1. Set 1 sums quantity minus delivered over undeleted purchase rows
        // whose status is outside Closed. Set 2 sums movement in minus out up to toDate; a
        // movement without an invoice always counts, and one with an invoice counts only when it
        // is posted. Set 3 adds the minimum over all stores when no store is given. The branch
        // filter reaches set 1 and the sales sets, but not sets 2 and 3. Results are keyed by item
        // code.
        var sets = new List<IList>
        {
            await RunHQLAsync($@"
                SELECT item.Code, item.LocalName, item.EnglishName, item.LastPurchaseQuantity, item.LastPurchaseDate, unit.Code, unit.LocalName, unit.EnglishName,
                       itemGroup.Code, itemGroup.LocalName, itemGroup.EnglishName, supplier.Id, supplier.Code, supplier.LocalName, supplier.EnglishName,
                       classification.LocalName, classification.EnglishName
                FROM ItemVO as item LEFT JOIN item.Units as itemUnit WITH itemUnit.ConversionRate = 1 LEFT JOIN itemUnit.Unit as unit
                LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN item.Supplier as supplier LEFT JOIN supplier.Classification as classification
                WHERE {itemWhere} ORDER BY item.Code", itemFilter),
            await RunHQLAsync($@"
                SELECT item.Code, SUM(orderItem.Quantity - orderItem.QuantityDelivered)
                FROM OrderItemVO as orderItem JOIN orderItem.OrderParent as orderParent JOIN orderItem.Item as item LEFT JOIN item.Supplier as supplier
                WHERE {itemWhere} AND orderParent.OrderType = :purchase AND orderParent.IsDeleted = :isDeleted AND orderParent.Status NOT IN (:closed)
                AND (orderParent.Branch.Id = :branchId OR 1 = :allBranches)
                GROUP BY item.Code",
                With(("purchase", OrderVO.OrderTypes.Purchase), ("isDeleted", false), ("closed", Closed), ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0))),
            await RunHQLAsync($@"
                SELECT item.Code, SUM(movement.MainQuantityIn - movement.MainQuantityOut)
                FROM InvoiceItemMovementVO as movement JOIN movement.Item as item LEFT JOIN item.Supplier as supplier
                LEFT JOIN movement.InvoiceItem as invoiceItem LEFT JOIN invoiceItem.Invoice as invoice
                WHERE {itemWhere} AND (invoice.Id IS NULL OR invoice.IsPost = :isPost) AND movement.MovementDate <= :to
                AND (movement.Store.Id = :storeId OR 1 = :allStores)
                GROUP BY item.Code",
                With(("isPost", true), ("to", toDate), ("storeId", storeId ?? Guid.Empty), ("allStores", storeId == null ? 1 : 0))),
            await RunHQLAsync($@"
                SELECT item.Code, SUM(balance.QuantityMinimum)
                FROM ItemBalanceVO as balance JOIN balance.Item as item LEFT JOIN item.Supplier as supplier
                WHERE {itemWhere} AND (balance.Store.Id = :storeId OR 1 = :allStores)
                GROUP BY item.Code",
                With(("storeId", storeId ?? Guid.Empty), ("allStores", storeId == null ? 1 : 0)))
        };
        // Sums main quantity over posted sale invoice rows dated between first and last. MAX keeps
        // a single input code per item when its rows differ.
        async Task<IList> Sold(DateTime first, DateTime last) => await RunHQLAsync($@"
            SELECT item.Code, MAX(invoiceItem.InputCode), SUM(invoiceItem.MainQuantity)
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoiceItem.Item as item LEFT JOIN item.Supplier as supplier
            WHERE {itemWhere} AND invoice.Kind = :sale AND invoice.IsPost = :isPost AND invoice.InvoiceDate BETWEEN :first AND :last
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches) AND (invoiceItem.Store.Id = :storeId OR 1 = :allStores)
            GROUP BY item.Code",
            With(("sale", InvoiceVO.Kinds.Sale), ("isPost", true), ("first", first), ("last", last),
                 ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0), ("storeId", storeId ?? Guid.Empty), ("allStores", storeId == null ? 1 : 0)));
        // Counts back from the day before toDate, so toDate's own day is never included. With
        // toDate on the 30th at 15:30, day 1 covers the 29th from 00:00 to the last tick before
        // midnight, and day 7 covers the 23rd. Subtracting one tick keeps the inclusive BETWEEN
        // out of the next day.
        for (int day = 1; day <= 7; day++)
            sets.Add(await Sold(toDate.Date.AddDays(-day), toDate.Date.AddDays(-day + 1).AddTicks(-1)));
        // Week 0 spans the same seven days as the daily sets together. Each later week lies
        // directly before the one above it, with no gap and no overlap.
        for (int week = 0; week < 7; week++)
        {
            // The last day of each week: with toDate on the 30th, week 0 ends on the 29th and week
            // 1 on the 22nd.
            var last = toDate.Date.AddDays(-(week * 7 + 1));
            // Covers the seven days from last minus six at 00:00 to the end of last: the 23rd to
            // the 29th, then the 16th to the 22nd.
            sets.Add(await Sold(last.AddDays(-6), last.AddDays(1).AddTicks(-1)));
        }
        // Index 4 is the day before toDate and index 10 the seventh day back. Index 11 is the most
        // recent week and index 17 the oldest.
        return sets;
    }
}
