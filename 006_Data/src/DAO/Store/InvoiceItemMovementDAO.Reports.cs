/*
 * Builds stock reports from InvoiceItemMovementVO rows, each carrying main and secondary
 * quantities in and out for an item, unit and store. Optional filters use a value-and-flag pair,
 * where "column = :value OR 1 = :flag" is switched off by a flag of 1; OrAll and All give the pair
 * for list filters. The balance reports share StockFilter and StockJoins, which count movements of
 * posted invoices together with movements that have no invoice, and they sum main quantity in
 * minus out. GetGeneralInventory and GetItemsForStockAdjustment both read through Balances and map
 * rows with Movement. They differ only in the period they pass and the rows they keep.
 */
using System.Collections;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The stock movement reports.</summary>
public partial class InvoiceItemMovementDAO
{
    /// <summary>
    /// Returns the values as a list, or [none] when they are null or empty, so an IN (:list) clause
    /// always binds a value. The matching All flag decides whether the clause applies.
    /// </summary>
    private static List<T> OrAll<T>(IEnumerable<T> values, T none) => (values ?? Enumerable.Empty<T>()).DefaultIfEmpty(none).ToList();

    /// <summary>
    /// Returns 1 for null or empty input, which switches the paired filter off, and 0 otherwise.
    /// </summary>
    private static int All<T>(IEnumerable<T> values) => values == null || !values.Any() ? 1 : 0;

    /// <summary>
    /// The columns of an invoice movement row, by position (see the item movement logic): the
    /// movement, item, group, unit and store, the row's amounts, its invoice, the customer,
    /// accounts, cost centre, supplier, expiry dates, property, group root and project.
    /// </summary>
    static readonly string[] InvoiceMovementColumns =
    {
        "movement.MainQuantityIn", "movement.SecondaryQuantityIn", "movement.MainQuantityOut", "movement.SecondaryQuantityOut", "movement.MovementDate",
        "item.Code", "COALESCE(item.LocalName, '')", "COALESCE(item.EnglishName, item.LocalName, '')", "itemGroup.LocalName", "itemGroup.EnglishName",
        "COALESCE(unit.LocalName, '')", "COALESCE(unit.EnglishName, unit.LocalName, '')", "COALESCE(store.LocalName, '')", "COALESCE(store.EnglishName, store.LocalName, '')",
        "invoiceItem.ItemPrice", "invoiceItem.Total", "invoiceItem.ItemProfit", "invoiceItem.ItemProfitMargin",                                   // 14-17
        "invoice.Kind", "invoice.Type", "invoice.Code", "invoice.ClientName", "invoice.Id", "invoiceItem.CostPrice",                              // 18-23
        "itemColor.LocalName", "itemColor.EnglishName", "itemSize.LocalName", "itemSize.EnglishName", "costCenter.LocalName", "costCenter.EnglishName", // 24-29
        "invoiceItem.DiscountedMoney", "invoiceItem.PercentageTax", "invoiceItem.TaxAmount", "invoiceItem.Quantity",                             // 30-33
        "tax.Code", "tax.LocalName", "tax.EnglishName", "invoiceItem.CommissionPrice", "representative.LocalName", "representative.EnglishName", // 34-39
        "invoiceItem.Note", "accountDebit.LocalName", "accountDebit.EnglishName", "accountCredit.LocalName", "accountCredit.EnglishName",          // 40-44
        "itemAccount.Code", "itemAccount.LocalName", "itemAccount.EnglishName",                                                                  // 45-47
        "invoice.BookNumber", "invoice.SpecialNumber", "invoice.Document", "invoice.Note",                                                       // 48-51
        "customer.Code", "customer.LocalName", "customer.EnglishName", "costCenter.Code", "unit.Code", "invoiceItem.Reference", "store.Code",   // 52-58
        "invoice.CurrencyEquivalent", "invoice.CreditCardNumber", "groupParent.LocalName", "groupParent.EnglishName",                           // 59-62
        "shipping.LocalName", "shipping.EnglishName", "secondaryUnit.Code", "secondaryUnit.LocalName", "secondaryUnit.EnglishName",             // 63-67
        "branch.Code", "branch.LocalName", "branch.EnglishName", "customer.TaxNumber",                                                          // 68-71
        "supplier.Code", "supplier.LocalName", "supplier.EnglishName", "item.ManufacturingCountry", "customer.CellPhone", "item.Photo",          // 72-77
        "invoice.DueDate", "invoiceItem.ItemSequence", "customerParent.Code", "customerParent.LocalName", "customerParent.EnglishName",          // 78-82
        "invoiceItem.Count",                                                                                                                    // 83
        "(SELECT MAX(expiryIn.ExpiryDate) FROM ItemExpiryDateInVO as expiryIn WHERE expiryIn.InvoiceItem.Id = invoiceItem.Id)",                // 84
        "(SELECT MAX(expiryOut.ExpiryDateOut) FROM ItemExpiryDateOutVO as expiryOut WHERE expiryOut.InvoiceItem.Id = invoiceItem.Id)",          // 85
        "userEdited.LocalName", "userEdited.EnglishName",                                                                                       // 86-87
        "costCenter.Number", "costCenter.ApproximateCost", "costCenter.City", "costCenter.District", "costCenter.Zone", "costCenter.Plot",       // 88-93
        "costCenter.Size", "costCenter.PhoneSiteSupervisor", "itemGroup.Code", "item.SalePrice", "invoiceItem.InputCode",                        // 94-98
        "property.Code", "property.LocalName", "property.EnglishName", "groupRoot.Code", "groupRoot.LocalName", "groupRoot.EnglishName",         // 99-104
        "invoiceItem.InputCode", "item.AveragePrice", "invoice.Document", "project.LocalName", "project.EnglishName", "project.Code",            // 105-110
        "invoiceItem.ItemCost", "invoiceItem.ProfitCalculation", "invoice.CashPaid", "invoice.AmountCardPaid", "item.CostPrice",                  // 111-115
        "supplier.CellPhone"                                                                                                                    // 116
    };

    /// <summary>
    /// Inner joins to the invoice row, invoice, item and invoice property, so only movements that
    /// come from an invoice row with a property appear. All other joins are LEFT, so missing parts
    /// give null columns. Every alias used by InvoiceMovementColumns must be defined here.
    /// </summary>
    const string InvoiceMovementJoins = @"
        FROM InvoiceItemMovementVO as movement JOIN movement.InvoiceItem as invoiceItem JOIN invoiceItem.Invoice as invoice
        JOIN movement.Item as item JOIN invoice.InvoiceProperty as property
        LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN itemGroup.Parent as groupParent LEFT JOIN item.ItemGroupRoot as groupRoot
        LEFT JOIN item.Supplier as supplier LEFT JOIN movement.Unit as unit LEFT JOIN movement.SecondaryUnit as secondaryUnit
        LEFT JOIN movement.Store as store LEFT JOIN invoiceItem.ItemColor as itemColor LEFT JOIN invoiceItem.ItemSize as itemSize
        LEFT JOIN invoiceItem.CostCenter as costCenter LEFT JOIN invoiceItem.Tax as tax LEFT JOIN invoiceItem.ItemAccount as itemAccount
        LEFT JOIN invoiceItem.Project as project LEFT JOIN invoice.Representative as representative
        LEFT JOIN invoice.AccountDebit as accountDebit LEFT JOIN invoice.AccountCredit as accountCredit
        LEFT JOIN invoice.CustomerSupplier as customer LEFT JOIN customer.Parent as customerParent
        LEFT JOIN invoice.ShippingAddress as shipping LEFT JOIN invoice.Branch as branch LEFT JOIN invoice.UserEdited as userEdited";

    /// <summary>
    /// The item movement report. For the transfer kind, or no kind, a first result set holds the
    /// transfers' headers (id, branch id, code and names, user id and names); then the invoice
    /// movement rows (InvoiceMovementColumns) of posted invoices; then the transfer movement rows.
    /// A colour or size filter leaves transfer rows out, as they carry neither.
    /// </summary>
    public async Task<IList> GetItemMovementBy(DateTime fromDate, DateTime toDate, InvoiceVO.Kinds? kind, InvoiceVO.InvoiceTypes? type, int fromCode, int toCode,
        ItemVO item, string bookNumber, string code, ItemAttributeVO itemColor, ItemAttributeVO itemSize, Guid? store, IList<Guid> representativeIdList,
        InvoicePropertiesVO invoiceProperty, string clientName, IList<Guid> userIds, BranchVO branch, IList<Guid> groupIds, CustomerSupplierVO customer,
        CostCenterVO costCenter, InvoiceVO.MovementFilters movementFilter)
    {
        // The kind filter is always an IN list. Sale_ReturnSale expands to Sale and ReturnSale,
        // and Purchase_ReturnPurchase to Purchase and ReturnPurchase. Null gives every value the
        // enum defines, and any other kind gives only itself.
        var kinds = kind switch
        {
            InvoiceVO.Kinds.Sale_ReturnSale => new[] { InvoiceVO.Kinds.Sale, InvoiceVO.Kinds.ReturnSale },
            InvoiceVO.Kinds.Purchase_ReturnPurchase => new[] { InvoiceVO.Kinds.Purchase, InvoiceVO.Kinds.ReturnPurchase },
            null => Enum.GetValues<InvoiceVO.Kinds>(),
            _ => new[] { kind.Value }
        };
        // The same column drives the date range and the first ORDER BY key. ByInvoice therefore
        // filters and sorts by invoice date, and every other filter does both by movement date.
        var date = movementFilter == InvoiceVO.MovementFilters.ByInvoice ? "invoice.InvoiceDate" : "movement.MovementDate";
        // The parameter list shared by all three queries. A null filter binds a placeholder with
        // its flag set; for example, a null type binds the enum's default value with allTypes set
        // to 1. The number range is off when toCode is zero or less, so fromCode 5 with toCode 0
        // lists every number. Text filters become contains patterns, and a null text binds "%%".
        var parameters = new List<(string Name, object Value)>
        {
            ("from", fromDate), ("to", toDate), ("isPost", true), ("kinds", kinds),
            ("type", type ?? default), ("allTypes", type == null ? 1 : 0), ("fromCode", fromCode), ("toCode", toCode), ("allCodes", toCode <= 0 ? 1 : 0),
            ("itemId", item?.Id ?? Guid.Empty), ("allItems", item == null ? 1 : 0),
            ("bookNumber", "%" + bookNumber + "%"), ("code", "%" + code + "%"), ("clientName", "%" + clientName + "%"),
            ("colorId", itemColor?.Id ?? Guid.Empty), ("allColors", itemColor == null ? 1 : 0),
            ("sizeId", itemSize?.Id ?? Guid.Empty), ("allSizes", itemSize == null ? 1 : 0),
            ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
            ("representativeIds", OrAll(representativeIdList, Guid.Empty)), ("allRepresentatives", All(representativeIdList)),
            ("propertyId", invoiceProperty?.Id ?? Guid.Empty), ("allProperties", invoiceProperty == null ? 1 : 0),
            ("userIds", OrAll(userIds, Guid.Empty)), ("allUsers", All(userIds)),
            ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
            ("groupIds", OrAll(groupIds, Guid.Empty)), ("allGroups", All(groupIds)),
            ("customerId", customer?.Id ?? Guid.Empty), ("allCustomers", customer == null ? 1 : 0),
            ("costCenterId", costCenter?.Id ?? Guid.Empty), ("allCostCenters", costCenter == null ? 1 : 0)
        };
        // Result sets are added in the order the caller reads them.
        var results = new List<IList>();
        // Transfers are read only when no kind is given or the transfer kind is. In that case
        // results holds three sets (headers, invoice rows, transfer rows); otherwise it holds only
        // the invoice rows.
        var withTransfers = kind == null || kind == InvoiceVO.Kinds.Transfer;
        // Transfer rows are filtered by the transfer's date rather than the movement date, and by
        // transfer code. "1 = :allColors AND 1 = :allSizes" becomes false as soon as a colour or
        // size is given, which removes every transfer row.
        const string transferFilter = @"
            WHERE transfer.IsPost = :isPost AND transfer.TransferDate BETWEEN :from AND :to AND (item.Id = :itemId OR 1 = :allItems)
            AND (store.Id = :storeId OR 1 = :allStores) AND (itemGroup.Id IN (:groupIds) OR 1 = :allGroups)
            AND (transfer.Branch.Id = :branchId OR 1 = :allBranches) AND transfer.Code LIKE :code AND 1 = :allColors AND 1 = :allSizes";
        // Keeps the fourteen shared parameters the transfer queries reference. Those names
        // therefore carry the same values as in the invoice query.
        var transferParameters = parameters.Where(p => new[] { "isPost", "from", "to", "itemId", "allItems", "storeId", "allStores", "groupIds", "allGroups",
            "branchId", "allBranches", "code", "allColors", "allSizes" }.Contains(p.Name)).ToList();
        // The inner joins to the transfer row and the transfer keep only movements made by stock
        // transfers. The transfer property is LEFT, so a transfer without one still appears.
        const string transferJoins = @"
            FROM InvoiceItemMovementVO as movement JOIN movement.StockTransferItem as transferItem JOIN transferItem.StockTransfer as transfer
            JOIN movement.Item as item LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN itemGroup.Parent as groupParent LEFT JOIN item.Supplier as supplier
            LEFT JOIN movement.Unit as unit LEFT JOIN movement.SecondaryUnit as secondaryUnit LEFT JOIN movement.Store as store
            LEFT JOIN transfer.StockTransferProperty as property";
        // DISTINCT gives one row per transfer. The branch and editing user are joined only for
        // this header query.
        if (withTransfers)
            results.Add(await RunHQLAsync($@"
                SELECT DISTINCT transfer.Id, branch.Id, branch.Code, branch.LocalName, branch.EnglishName, userEdited.Id, userEdited.LocalName, userEdited.EnglishName
                {transferJoins} LEFT JOIN transfer.Branch as branch LEFT JOIN transfer.UserEdited as userEdited {transferFilter}", transferParameters));
        // Rows are ordered by the chosen date, then invoice code, then the row's sequence.
        // BookNumber and ClientName are wrapped in COALESCE so that an invoice without them still
        // matches the default "%%" pattern, since NULL LIKE never holds.
        results.Add(await RunHQLAsync($@"
            SELECT {string.Join(", ", InvoiceMovementColumns)} {InvoiceMovementJoins}
            WHERE invoice.IsPost = :isPost AND {date} BETWEEN :from AND :to AND invoice.Kind IN (:kinds)
            AND (invoice.Type = :type OR 1 = :allTypes) AND (invoice.Number BETWEEN :fromCode AND :toCode OR 1 = :allCodes)
            AND (item.Id = :itemId OR 1 = :allItems) AND COALESCE(invoice.BookNumber, '') LIKE :bookNumber AND invoice.Code LIKE :code
            AND COALESCE(invoice.ClientName, '') LIKE :clientName
            AND (itemColor.Id = :colorId OR 1 = :allColors) AND (itemSize.Id = :sizeId OR 1 = :allSizes) AND (store.Id = :storeId OR 1 = :allStores)
            AND (representative.Id IN (:representativeIds) OR 1 = :allRepresentatives) AND (property.Id = :propertyId OR 1 = :allProperties)
            AND (userEdited.Id IN (:userIds) OR 1 = :allUsers) AND (branch.Id = :branchId OR 1 = :allBranches)
            AND (itemGroup.Id IN (:groupIds) OR 1 = :allGroups) AND (customer.Id = :customerId OR 1 = :allCustomers)
            AND (costCenter.Id = :costCenterId OR 1 = :allCostCenters)
            ORDER BY {date}, invoice.Code, invoiceItem.ItemSequence", parameters));
        // Transfer rows have their own 36-column layout, not InvoiceMovementColumns. The first 14
        // columns match the invoice rows, followed by transfer quantity, price, id and code.
        // NULLIF of a value with itself always yields null, which gives three null columns at
        // positions 32 to 34 before item.CostPrice at 35. Rows are ordered by movement date, then
        // transfer code.
        if (withTransfers)
            results.Add(await RunHQLAsync($@"
                SELECT movement.MainQuantityIn, movement.SecondaryQuantityIn, movement.MainQuantityOut, movement.SecondaryQuantityOut, movement.MovementDate,
                       item.Code, COALESCE(item.LocalName, ''), COALESCE(item.EnglishName, item.LocalName, ''), itemGroup.LocalName, itemGroup.EnglishName,
                       COALESCE(unit.LocalName, ''), COALESCE(unit.EnglishName, unit.LocalName, ''), COALESCE(store.LocalName, ''), COALESCE(store.EnglishName, store.LocalName, ''),
                       transferItem.Quantity, transferItem.ItemPrice, transfer.Id, transfer.Code,
                       groupParent.LocalName, groupParent.EnglishName, secondaryUnit.Code, secondaryUnit.LocalName, secondaryUnit.EnglishName,
                       supplier.Code, supplier.LocalName, supplier.EnglishName, item.ManufacturingCountry, item.Photo,
                       itemGroup.Code, item.SalePrice, item.AveragePrice, property.LocalName,
                       NULLIF(transfer.Code, transfer.Code), NULLIF(transfer.Code, transfer.Code), NULLIF(transfer.Code, transfer.Code), item.CostPrice
                {transferJoins} {transferFilter}
                ORDER BY movement.MovementDate, transfer.Code", transferParameters));
        // Holds one set, or three when transfers were read.
        return results;
    }
}

public partial class InvoiceItemMovementDAO
{
    /// <summary>The stock filters the balance reports share; movement, item, store and itemGroup are the aliases.</summary>
    private static (string Where, List<(string Name, object Value)> Parameters) StockFilter(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store,
        IList<Guid> groupIds, Guid? itemClass, BranchVO branch)
    {
        // invoice.Id IS NULL lets movements without an invoice (invoice is a LEFT JOIN in
        // StockJoins) count alongside posted invoices, while unposted invoices are left out. The
        // branch is tested on the store's branch, so when a branch is given, movements without a
        // store drop out. The clause also uses the invoice alias, which StockJoins supplies. Each
        // call returns a new parameter list, so callers may add to it.
        return (@"(invoice.Id IS NULL OR invoice.IsPost = :isPost) AND movement.MovementDate BETWEEN :from AND :to
            AND (item.Id IN (:itemIds) OR 1 = :allItems) AND (store.Id = :storeId OR 1 = :allStores)
            AND (itemGroup.Id IN (:groupIds) OR 1 = :allGroups) AND (item.ItemClass.Id = :itemClassId OR 1 = :allItemClasses)
            AND (store.Branch.Id = :branchId OR 1 = :allBranches)",
            new()
            {
                ("isPost", true), ("from", from), ("to", to),
                ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)),
                ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
                ("groupIds", OrAll(groupIds, Guid.Empty)), ("allGroups", All(groupIds)),
                ("itemClassId", itemClass ?? Guid.Empty), ("allItemClasses", itemClass == null ? 1 : 0),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0)
            });
    }

    /// <summary>
    /// Only the item is an inner join. Store, invoice row and invoice are LEFT joins, so movements
    /// without an invoice survive to StockFilter's IS NULL test.
    /// </summary>
    const string StockJoins = @"FROM InvoiceItemMovementVO as movement JOIN movement.Item as item LEFT JOIN item.ItemGroup as itemGroup
        LEFT JOIN movement.Store as store LEFT JOIN movement.InvoiceItem as invoiceItem LEFT JOIN invoiceItem.Invoice as invoice";

    /// <summary>The item price column named by the caller (a decimal price of the item), or the cost price.</summary>
    private static string PriceColumn(IList<string> prices, int index)
    {
        // A null list, or one too short to reach index, gives no name.
        var name = prices != null && prices.Count > index ? prices[index] : null;
        // Only a name that is a decimal property of ItemVO reaches the query text; anything else
        // falls back to item.CostPrice. A missing name becomes "", and GetProperty finds no
        // property by that name. The match is case-sensitive, so "saleprice" also falls back. For
        // example, ["SalePrice"] gives item.SalePrice at index 0 and item.CostPrice at indexes 1
        // and 2.
        return typeof(ItemVO).GetProperty(name ?? "")?.PropertyType == typeof(decimal) ? "item." + name : "item.CostPrice";
    }

    /// <summary>
    /// The balance of each item in each store over the period: one row an item and store, with the
    /// item's code and names, the store, the balance in main units and the three prices named
    /// (SalePrice, PurchasePrice and Price3 take them in that order).
    /// </summary>
    public async Task<IList<InvoiceItemMovementVO>> GetItemBalanceByStore(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, IList<Guid> groupIds,
        Guid? itemClass, BranchVO branch, InvoiceVO.Kinds? kind = null, IList<string> qualities = null)
    {
        var (where, parameters) = StockFilter(from, to, itemIds, store, groupIds, itemClass, branch);
        // A null kind binds the enum's default value with allKinds set to 1. When a kind is given,
        // movements without an invoice drop out, since their null invoice.Kind never equals it.
        parameters.Add(("kind", kind ?? default)); parameters.Add(("allKinds", kind == null ? 1 : 0));
        // The price columns are selected without an aggregate, so they also appear in GROUP BY.
        // PriceColumn returns the same text for the same inputs, which keeps the select and group
        // lists matched.
        var rows = await RunHQLAsync($@"
            SELECT item.Id, item.Code, item.LocalName, item.EnglishName, store.Id, store.Code, store.LocalName, store.EnglishName,
                   SUM(movement.MainQuantityIn - movement.MainQuantityOut), {PriceColumn(qualities, 0)}, {PriceColumn(qualities, 1)}, {PriceColumn(qualities, 2)}
            {StockJoins}
            WHERE {where} AND (invoice.Kind = :kind OR 1 = :allKinds)
            GROUP BY item.Id, item.Code, item.LocalName, item.EnglishName, store.Id, store.Code, store.LocalName, store.EnglishName,
                     {PriceColumn(qualities, 0)}, {PriceColumn(qualities, 1)}, {PriceColumn(qualities, 2)}
            ORDER BY item.Code", parameters);
        // Positions 0 to 3 hold the item, 4 to 7 the store, 8 the balance and 9 to 11 the prices.
        // Convert.ToDecimal turns a null value into 0, so a null price maps to 0. Store stays null
        // for movements that had no store.
        return rows.Cast<object[]>().Select(row => new InvoiceItemMovementVO
        {
            Item = new ItemVO { Id = (Guid)row[0], Code = Convert.ToString(row[1]), LocalName = Convert.ToString(row[2]), EnglishName = Convert.ToString(row[3]) },
            Store = row[4] == null ? null : new StoreVO { Id = (Guid)row[4], Code = Convert.ToString(row[5]), LocalName = Convert.ToString(row[6]), EnglishName = Convert.ToString(row[7]) },
            MainQuantityBalance = Convert.ToDecimal(row[8]),
            SalePrice = Convert.ToDecimal(row[9]), PurchasePrice = Convert.ToDecimal(row[10]), Price3 = Convert.ToDecimal(row[11])
        }).ToList();
    }

    /// <summary>Rows of item id, store id and the item's balance in that store, for every item and store asked (all when none).</summary>
    public async Task<IList> GetItemListBalanceBy(IList<Guid> itemIdList, IList<Guid> storeIdList)
    {
        // There is no date filter, so each balance covers every movement of posted invoices or
        // without an invoice. Rows hold item id, store id and balance. Movements without a store
        // are grouped under a null store id.
        return await RunHQLAsync($@"
            SELECT item.Id, store.Id, SUM(movement.MainQuantityIn - movement.MainQuantityOut) {StockJoins}
            WHERE (invoice.Id IS NULL OR invoice.IsPost = :isPost) AND (item.Id IN (:itemIds) OR 1 = :allItems) AND (store.Id IN (:storeIds) OR 1 = :allStores)
            GROUP BY item.Id, store.Id",
            new()
            {
                ("isPost", true), ("itemIds", OrAll(itemIdList, Guid.Empty)), ("allItems", All(itemIdList)),
                ("storeIds", OrAll(storeIdList, Guid.Empty)), ("allStores", All(storeIdList))
            });
    }

    /// <summary>
    /// Two result sets: the units of the items (item id, unit name, conversion rate, sale and
    /// purchase price); then a row an item and colour with stock (item id, code, name, main unit
    /// id and name, group name, balance, colour id and names, and a flag that the row is shown).
    /// </summary>
    public async Task<IList> GetGeneralItemUnitsReport(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, IList<Guid> groupIds, Guid? itemClass,
        BranchVO branch, IList<string> itemPrices)
    {
        // StockFilter's clause and parameters are used only by the balance query below.
        var (where, parameters) = StockFilter(from, to, itemIds, store, groupIds, itemClass, branch);
        // The unit list is filtered by item only. The date, store, group, class and branch filters
        // apply to the balances alone.
        var units = await RunHQLAsync(@"
            SELECT itemUnit.Item.Id, unit.LocalName, itemUnit.ConversionRate, itemUnit.SalePrice, itemUnit.PurchasePrice
            FROM ItemUnitVO as itemUnit JOIN itemUnit.Unit as unit
            WHERE (itemUnit.Item.Id IN (:itemIds) OR 1 = :allItems)",
            new() { ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)) });
        // The extra inner join to movement.Unit drops movements without a unit. Colour comes from
        // the invoice row, so transfer movements and rows without a colour are grouped under a
        // null colour. The last column is 1 when the balance is not zero; for example, in 5 and
        // out 5 gives 0.
        var balances = await RunHQLAsync($@"
            SELECT item.Id, item.Code, COALESCE(item.LocalName, ''), mainUnit.Id, COALESCE(mainUnit.LocalName, ''), COALESCE(itemGroup.LocalName, ''),
                   SUM(movement.MainQuantityIn - movement.MainQuantityOut), color.Id, color.LocalName, color.EnglishName,
                   CASE WHEN SUM(movement.MainQuantityIn - movement.MainQuantityOut) <> 0 THEN 1 ELSE 0 END
            {StockJoins} JOIN movement.Unit as mainUnit LEFT JOIN invoiceItem.ItemColor as color
            WHERE {where}
            GROUP BY item.Id, item.Code, item.LocalName, mainUnit.Id, mainUnit.LocalName, itemGroup.LocalName, color.Id, color.LocalName, color.EnglishName
            ORDER BY item.Code", parameters);
        // Units come first and balances second.
        return new List<IList> { units, balances };
    }

    /// <summary>
    /// One result set of the period's movements summed an item, unit, kind and transfer price:
    /// item id, code, name, unit name, group name, quantity in and out, average price, total, tax,
    /// discount, net and gross totals, the supplier's code, names, id and card numbers, phones,
    /// e-mail and addresses, the unit's code and barcode, the invoice kind, then the transfer price
    /// and quantity for transfer rows.
    /// </summary>
    public async Task<IList> GetItemMovementSummaryBy(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass,
        BranchVO branch, InvoiceVO.Kinds? kind, IList<Guid> userIds, IList<Guid> representativeIdList, InvoicePropertiesVO invoiceProperty,
        IList<Guid> groupIds, IList<InvoiceVO.InvoiceTypes> invoiceTypes, string clientName, CustomerSupplierVO customerSupplier)
    {
        var (where, parameters) = StockFilter(from, to, itemIds, store, groupIds, itemClass, branch);
        // An empty type list binds Cash as a placeholder. Once a kind, user, representative,
        // property, type or customer is given, the clause compares invoice columns. Those columns
        // are null for movements without an invoice, so such movements then drop out.
        parameters.AddRange(new (string, object)[]
        {
            ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
            ("kind", kind ?? default), ("allKinds", kind == null ? 1 : 0),
            ("userIds", OrAll(userIds, Guid.Empty)), ("allUsers", All(userIds)),
            ("representativeIds", OrAll(representativeIdList, Guid.Empty)), ("allRepresentatives", All(representativeIdList)),
            ("propertyId", invoiceProperty?.Id ?? Guid.Empty), ("allProperties", invoiceProperty == null ? 1 : 0),
            ("types", OrAll(invoiceTypes, InvoiceVO.InvoiceTypes.Cash)), ("allTypes", All(invoiceTypes)),
            ("clientName", "%" + clientName + "%"),
            ("customerId", customerSupplier?.Id ?? Guid.Empty), ("allCustomers", customerSupplier == null ? 1 : 0)
        });
        // The average price divides summed total by summed quantity. NULLIF turns a zero quantity
        // sum into null, so the average is null instead of a division error. For example, totals
        // 100 and 50 on quantities 2 and 3 give 150 / 5 = 30. Grouping includes invoice kind and
        // transfer price, so one item and unit can yield several rows, such as one for sales and
        // one for purchases. The barcode is the highest one among the item's units of that unit.
        var rows = await RunHQLAsync($@"
            SELECT item.Id, item.Code, COALESCE(item.LocalName, ''), COALESCE(unit.LocalName, ''), itemGroup.LocalName,
                   SUM(movement.MainQuantityIn), SUM(movement.MainQuantityOut), SUM(invoiceItem.Total) / NULLIF(SUM(invoiceItem.Quantity), 0), SUM(invoiceItem.Total), SUM(invoiceItem.TaxAmount),
                   SUM(invoiceItem.DiscountedMoney), SUM(invoiceItem.TotalNet), SUM(invoiceItem.TotalGross),
                   supplier.Code, supplier.LocalName, supplier.EnglishName, supplier.IdNumber, supplier.CardNumber, supplier.LandPhone, supplier.CellPhone,
                   supplier.Email, supplier.HomeAdrees, supplier.WorkAdrees, unit.Code,
                   (SELECT MAX(itemUnit.BarCode) FROM ItemUnitVO as itemUnit WHERE itemUnit.Item.Id = item.Id AND itemUnit.Unit.Id = unit.Id),
                   invoice.Kind, transferItem.ItemPrice, SUM(transferItem.Quantity)
            {StockJoins} LEFT JOIN movement.Unit as unit LEFT JOIN item.Supplier as supplier LEFT JOIN movement.StockTransferItem as transferItem
            LEFT JOIN invoice.UserEdited as userEdited LEFT JOIN invoice.Representative as representative LEFT JOIN invoice.CustomerSupplier as customer
            WHERE {where} AND (itemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (invoice.Kind = :kind OR 1 = :allKinds)
            AND (userEdited.Id IN (:userIds) OR 1 = :allUsers) AND (representative.Id IN (:representativeIds) OR 1 = :allRepresentatives)
            AND (invoice.InvoiceProperty.Id = :propertyId OR 1 = :allProperties) AND (invoice.Type IN (:types) OR 1 = :allTypes)
            AND COALESCE(invoice.ClientName, '') LIKE :clientName AND (customer.Id = :customerId OR 1 = :allCustomers)
            GROUP BY item.Id, item.Code, item.LocalName, unit.LocalName, itemGroup.LocalName, supplier.Code, supplier.LocalName, supplier.EnglishName,
                     supplier.IdNumber, supplier.CardNumber, supplier.LandPhone, supplier.CellPhone, supplier.Email, supplier.HomeAdrees, supplier.WorkAdrees,
                     unit.Id, unit.Code, invoice.Kind, transferItem.ItemPrice
            ORDER BY item.Code", parameters);
        // Wrapped as a single result set.
        return new List<IList> { rows };
    }
}

public partial class InvoiceItemMovementDAO
{
    /// <summary>
    /// Per item and store, the balance before the period, the quantity in and out during it, and
    /// the item's group, main unit and the three prices named: rows of item id, code, names, group
    /// names, store id, code and names, unit id and names, opening balance, in, out, prices.
    /// </summary>
    private async Task<List<object[]>> Balances(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, IList<Guid> groupIds, Guid? itemClass,
        BranchVO branch, IList<string> prices, string condition = "", List<(string Name, object Value)> more = null)
    {
        // The filter starts at a fixed early date, so every movement up to to is read. periodFrom
        // then splits them: movements before it count toward the opening balance, and those on or
        // after it count toward in and out.
        var (where, parameters) = StockFilter(new DateTime(1900, 1, 1), to, itemIds, store, groupIds, itemClass, branch);
        // For example, a movement before from with in 10 adds 10 to the opening balance, while one
        // after it with out 3 adds 3 to out.
        parameters.Add(("periodFrom", from));
        // The condition is appended to the WHERE clause as written, so it must begin with AND. Any
        // names it uses must be supplied in more.
        parameters.AddRange(more ?? new());
        // Row layout: 0 to 5 item and group, 6 to 9 store, 10 to 12 unit, 13 opening balance, 14
        // in, 15 out, 16 to 18 prices. Grouping by unit means an item moved in two units gives two
        // rows per store.
        var rows = await RunHQLAsync($@"
            SELECT item.Id, item.Code, item.LocalName, item.EnglishName, itemGroup.LocalName, itemGroup.EnglishName,
                   store.Id, store.Code, store.LocalName, store.EnglishName, unit.Id, unit.LocalName, unit.EnglishName,
                   SUM(CASE WHEN movement.MovementDate < :periodFrom THEN movement.MainQuantityIn - movement.MainQuantityOut ELSE 0 END),
                   SUM(CASE WHEN movement.MovementDate >= :periodFrom THEN movement.MainQuantityIn ELSE 0 END),
                   SUM(CASE WHEN movement.MovementDate >= :periodFrom THEN movement.MainQuantityOut ELSE 0 END),
                   {PriceColumn(prices, 0)}, {PriceColumn(prices, 1)}, {PriceColumn(prices, 2)}
            {StockJoins} LEFT JOIN movement.Unit as unit
            WHERE {where} {condition}
            GROUP BY item.Id, item.Code, item.LocalName, item.EnglishName, itemGroup.LocalName, itemGroup.EnglishName,
                     store.Id, store.Code, store.LocalName, store.EnglishName, unit.Id, unit.LocalName, unit.EnglishName,
                     {PriceColumn(prices, 0)}, {PriceColumn(prices, 1)}, {PriceColumn(prices, 2)}
            ORDER BY item.Code, store.Code", parameters);
        return rows.Cast<object[]>().ToList();
    }

    /// <summary>
    /// Maps positions 0 to 12 and 14 to 18 of a Balances row. Position 13 is left to each caller,
    /// which sets the balance fields its own way. A null store or unit id leaves that reference
    /// null.
    /// </summary>
    private static InvoiceItemMovementVO Movement(object[] row) => new()
    {
        Item = new ItemVO
        {
            Id = (Guid)row[0], Code = Convert.ToString(row[1]), LocalName = Convert.ToString(row[2]), EnglishName = Convert.ToString(row[3]),
            ItemGroup = new StoreVO { LocalName = Convert.ToString(row[4]), EnglishName = Convert.ToString(row[5]) }
        },
        Store = row[6] == null ? null : new StoreVO { Id = (Guid)row[6], Code = Convert.ToString(row[7]), LocalName = Convert.ToString(row[8]), EnglishName = Convert.ToString(row[9]) },
        Unit = row[10] == null ? null : new ItemAttributeVO { Id = (Guid)row[10], LocalName = Convert.ToString(row[11]), EnglishName = Convert.ToString(row[12]) },
        MainQuantityIn = Convert.ToDecimal(row[14]),
        MainQuantityOut = Convert.ToDecimal(row[15]),
        SalePrice = Convert.ToDecimal(row[16]), PurchasePrice = Convert.ToDecimal(row[17]), Price3 = Convert.ToDecimal(row[18])
    };

    /// <summary>
    /// The general inventory: a row an item and store with MainQuantityBalance the balance before
    /// the period, its quantity in and out, and BalanceAfter the balance at its end; BalanceTotal
    /// is the running total of BalanceAfter when asked. Items without movement in the period are
    /// listed only with balanceBefore; balanceAfter keeps only the rows that end with stock. A
    /// movement type limits the invoices to that kind.
    /// </summary>
    public async Task<IList<InvoiceItemMovementVO>> GetGeneralInventory(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, Guid? itemGroup,
        Guid? itemClass, BranchVO branch, IList<string> itemPrices, IList<Guid> groupIds, bool balanceBefore = false, bool balanceAfter = false,
        MovementTypes? movementType = null, bool isShowQuantityRunningBalance = false)
    {
        // A movement type becomes an invoice kind only when its name is also a name in
        // InvoiceVO.Kinds; otherwise kind stays null and no kind filter applies. With a kind set,
        // movements without an invoice drop out of every sum, including the opening balance.
        var kind = movementType != null && Enum.TryParse<InvoiceVO.Kinds>(movementType.ToString(), out var k) ? k : (InvoiceVO.Kinds?)null;
        // Adds the single item group filter and the kind filter on top of StockFilter.
        var rows = await Balances(from, to, itemIds, store, groupIds, itemClass, branch, itemPrices,
            "AND (itemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (invoice.Kind = :kind OR 1 = :allKinds)",
            new() { ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0), ("kind", kind ?? default), ("allKinds", kind == null ? 1 : 0) });
        var list = new List<InvoiceItemMovementVO>();
        // The running sum follows the Balances order (item code, then store code) and covers only
        // the rows kept.
        decimal running = 0;
        foreach (var row in rows)
        {
            var movement = Movement(row);
            // The opening balance comes from position 13.
            movement.MainQuantityBalance = Convert.ToDecimal(row[13]);
            // For example, opening 10, in 5 and out 3 gives 12.
            movement.BalanceAfter = movement.MainQuantityBalance + movement.MainQuantityIn - movement.MainQuantityOut;
            // Without balanceBefore, rows with no in or out during the period are skipped, even
            // when they hold stock.
            if (!balanceBefore && movement.MainQuantityIn == 0 && movement.MainQuantityOut == 0) continue;
            // For example, opening 3 with out 3 ends at 0 and is dropped when balanceAfter is set.
            if (balanceAfter && movement.BalanceAfter == 0) continue;
            // Updated only for rows that passed the filters above; ending balances 12 then 4 give
            // BalanceTotal 12 and 16.
            if (isShowQuantityRunningBalance) movement.BalanceTotal = running += movement.BalanceAfter;
            list.Add(movement);
        }
        return list;
    }

    /// <summary>
    /// The stock adjustment sheet: a row an item and store with BalanceAfter (and
    /// MainQuantityBalance) its balance at the date, for the actual balance to be entered; only
    /// the rows with stock unless all are asked.
    /// </summary>
    public async Task<IList<InvoiceItemMovementVO>> GetItemsForStockAdjustment(DateTime to, IList<Guid> itemIds, Guid? store, IList<Guid> groupIds,
        Guid? itemClass, BranchVO branch, IList<string> itemPrices, bool showAll = true)
    {
        var list = new List<InvoiceItemMovementVO>();
        // Both bounds are one day after to. Every movement strictly before that instant falls into
        // the opening sum at position 13, so with to at midnight every movement of that day
        // counts. A movement dated exactly at that instant lands in in or out, which the next step
        // sets to zero.
        foreach (var row in await Balances(to.AddDays(1), to.AddDays(1), itemIds, store, groupIds, itemClass, branch, itemPrices))
        {
            var movement = Movement(row);
            // The sheet shows no movement for the period, only the balance.
            movement.MainQuantityIn = movement.MainQuantityOut = 0;
            movement.MainQuantityBalance = movement.BalanceAfter = Convert.ToDecimal(row[13]);
            // showAll defaults to true, which keeps rows with a zero balance as well.
            if (showAll || movement.BalanceAfter != 0)
                list.Add(movement);
        }
        return list;
    }

    /// <summary>
    /// Item analysis of the period, a row an item: quantity bought (in) and sold (out) on posted
    /// invoices, SalePrice the sales total, PurchasePrice the cost of what was sold (at the
    /// rows' cost or the item's last purchase price), and totalQuantity the quantity sold or,
    /// by total, the sales total.
    /// </summary>
    public async Task<IList<InvoiceItemMovementVO>> GetItemAnalysis(DateTime from, DateTime to, IList<Guid> itemIds, Guid? store, Guid? itemGroup,
        Guid? itemClass, BranchVO branch, InvoiceItemVO.ItemAnalysisKinds analysisKind = InvoiceItemVO.ItemAnalysisKinds.Quantity,
        InvoiceItemVO.ItemCostPriceKinds costPriceKind = InvoiceItemVO.ItemCostPriceKinds.CostPrice, IList<Guid> groupIds = null, CostCenterVO costCenter = null)
    {
        var (where, parameters) = StockFilter(from, to, itemIds, store, groupIds, itemClass, branch);
        // Sale and Purchase are bound as parameters so the CASE tests below can compare
        // invoice.Kind.
        parameters.AddRange(new (string, object)[]
        {
            ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
            ("costCenterId", costCenter?.Id ?? Guid.Empty), ("allCostCenters", costCenter == null ? 1 : 0),
            ("sale", InvoiceVO.Kinds.Sale), ("purchase", InvoiceVO.Kinds.Purchase)
        });
        // Cost per row: LastPurchasePrice uses the item's LastEntryPrice times the main quantity
        // out; otherwise the row's CostPrice times its own Quantity (for example, 4 × 3 = 12).
        var cost = costPriceKind == InvoiceItemVO.ItemCostPriceKinds.LastPurchasePrice ? "item.LastEntryPrice * movement.MainQuantityOut" : "invoiceItem.CostPrice * invoiceItem.Quantity";
        // invoice.Id IS NOT NULL keeps invoice movements only. In counts purchases only, while
        // out, the sales total and cost count sales only, so returns and other kinds add zero. The
        // sales total is TotalNetExcludingTax. Row layout: 0 to 5 item and group, 6 in, 7 out, 8
        // sales total, 9 cost.
        var rows = await RunHQLAsync($@"
            SELECT item.Id, item.Code, item.LocalName, item.EnglishName, itemGroup.LocalName, itemGroup.EnglishName,
                   SUM(CASE WHEN invoice.Kind = :purchase THEN movement.MainQuantityIn ELSE 0 END),
                   SUM(CASE WHEN invoice.Kind = :sale THEN movement.MainQuantityOut ELSE 0 END),
                   SUM(CASE WHEN invoice.Kind = :sale THEN invoiceItem.TotalNetExcludingTax ELSE 0 END),
                   SUM(CASE WHEN invoice.Kind = :sale THEN {cost} ELSE 0 END)
            {StockJoins}
            WHERE {where} AND invoice.Id IS NOT NULL AND (itemGroup.Id = :itemGroupId OR 1 = :allItemGroups)
            AND (invoiceItem.CostCenter.Id = :costCenterId OR 1 = :allCostCenters)
            GROUP BY item.Id, item.Code, item.LocalName, item.EnglishName, itemGroup.LocalName, itemGroup.EnglishName
            ORDER BY item.Code", parameters);
        // totalQuantity takes the sales total at position 8 for the Total analysis, otherwise the
        // quantity sold at position 7.
        return rows.Cast<object[]>().Select(row => new InvoiceItemMovementVO
        {
            Item = new ItemVO
            {
                Id = (Guid)row[0], Code = Convert.ToString(row[1]), LocalName = Convert.ToString(row[2]), EnglishName = Convert.ToString(row[3]),
                ItemGroup = new StoreVO { LocalName = Convert.ToString(row[4]), EnglishName = Convert.ToString(row[5]) }
            },
            MainQuantityIn = Convert.ToDecimal(row[6]), MainQuantityOut = Convert.ToDecimal(row[7]),
            SalePrice = Convert.ToDecimal(row[8]), PurchasePrice = Convert.ToDecimal(row[9]),
            totalQuantity = analysisKind == InvoiceItemVO.ItemAnalysisKinds.Total ? Convert.ToDecimal(row[8]) : Convert.ToDecimal(row[7])
        }).ToList();
    }
}
