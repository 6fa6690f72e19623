/*
 * Builds the HQL text and named parameters for four invoice reads and hands each to RunHQLAsync,
 * which returns rows as an untyped IList. Optional filters follow one pattern: each binds a value
 * and a flag, and a clause of the form "column = :value OR 1 = :flag" passes every row when the
 * flag is 1. OrAll and All produce the value and flag for list filters, and a null object filter
 * binds Guid.Empty with a flag of 1. GetObjectsList instead gathers eleven result lists in a fixed
 * order and returns them as one list of lists, which callers read by position.
 */
using System.Collections;
using Data.DAO.Settings;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The invoice reports and the lists an invoice screen loads with.</summary>
public partial class InvoiceDAO
{
    /// <summary>The 27 row columns the item summaries share; see ConvertListToInvoiceItem of the invoice logic.</summary>
    const string RowColumns = @"invoiceItem.Id, invoiceItem.ItemPrice, invoiceItem.DiscountedMoney, invoiceItem.Quantity, invoiceItem.TaxAmount, invoiceItem.Total,
            item.LocalName, item.EnglishName, item.Code, invoice.Id, invoice.Code, store.LocalName, store.EnglishName,
            itemGroup.LocalName, itemGroup.EnglishName, unit.LocalName, unit.EnglishName, itemColor.LocalName, itemColor.EnglishName,
            itemSize.LocalName, itemSize.EnglishName, costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
            itemAccount.Code, itemAccount.LocalName, itemAccount.EnglishName";

    /// <summary>
    /// RowColumns and RowJoins are spliced together, and every alias RowColumns uses is defined
    /// here. The invoice and item are inner joins, so only rows with both appear. Every other join
    /// is LEFT, so a missing store, unit, colour, size, cost centre or account gives null columns
    /// instead of dropping the row.
    /// </summary>
    const string RowJoins = @"FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoiceItem.Item as item
            LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN invoiceItem.Store as store LEFT JOIN invoiceItem.Unit as unit
            LEFT JOIN invoiceItem.ItemColor as itemColor LEFT JOIN invoiceItem.ItemSize as itemSize
            LEFT JOIN invoiceItem.CostCenter as costCenter LEFT JOIN invoiceItem.ItemAccount as itemAccount";

    /// <summary>
    /// Returns the values as a list, or a one-element list holding none when values is null or
    /// empty, so an IN (:list) clause always has a value to bind. The paired All flag then turns
    /// that clause off. For example, null gives [none] and [a, b] gives [a, b].
    /// </summary>
    private static IList<T> OrAll<T>(IEnumerable<T> values, T none) => (values ?? Enumerable.Empty<T>()).DefaultIfEmpty(none).ToList();

    /// <summary>
    /// The flag paired with OrAll. It is 1 when no values were given (null or empty), which makes
    /// "OR 1 = :flag" true and switches the filter off. It is 0 once at least one value is given,
    /// so the IN list decides.
    /// </summary>
    private static int All<T>(IEnumerable<T> values) => values == null || !values.Any() ? 1 : 0;

    /// <summary>
    /// The posted rows of the period by cost centre, in the shared row columns. The account
    /// filter applies to the row's item account, or to the invoice's debit or credit account.
    /// </summary>
    public async Task<IList> GetCostCenterItemSummary(DateTime from, DateTime to, List<Guid> accountIds, List<Guid> costCenterIds, IList<Guid> itemIds,
        List<Guid> customerIds, BranchVO branch, InvoiceVO.AccountTypes accountType)
    {
        // Chooses which account column the account filter tests. Only the two invoice account
        // types pick an invoice column; any other value falls through to the row's item account.
        // The result is one of three fixed paths spliced into the query text.
        var account = accountType switch
        {
            InvoiceVO.AccountTypes.InvoiceDebit => "invoice.AccountDebit.Id",
            InvoiceVO.AccountTypes.InvoiceCredit => "invoice.AccountCredit.Id",
            _ => "itemAccount.Id"
        };
        // Keeps only posted invoices whose date lies within from and to, with both ends included
        // by BETWEEN. Because costCenter is a LEFT JOIN, rows without a cost centre appear when no
        // cost centres are given. Once a list is given they drop out, since a null id is never IN
        // the list. Rows are ordered by cost centre code, then invoice date.
        return await RunHQLAsync($@"
            SELECT {RowColumns} {RowJoins}
            WHERE invoice.IsPost = :isPost AND invoice.InvoiceDate BETWEEN :from AND :to
            AND ({account} IN (:accountIds) OR 1 = :allAccounts) AND (costCenter.Id IN (:costCenterIds) OR 1 = :allCostCenters)
            AND (item.Id IN (:itemIds) OR 1 = :allItems) AND (invoice.CustomerSupplier.Id IN (:customerIds) OR 1 = :allCustomers)
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY costCenter.Code, invoice.InvoiceDate",
            new()
            {
                ("isPost", true), ("from", from), ("to", to),
                ("accountIds", OrAll(accountIds, Guid.Empty)), ("allAccounts", All(accountIds)),
                ("costCenterIds", OrAll(costCenterIds, Guid.Empty)), ("allCostCenters", All(costCenterIds)),
                ("itemIds", OrAll(itemIds, Guid.Empty)), ("allItems", All(itemIds)),
                ("customerIds", OrAll(customerIds, Guid.Empty)), ("allCustomers", All(customerIds)),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0)
            });
    }

    /// <summary>
    /// The goods receipt or delivery notes of the period that were converted into invoices. Each
    /// document gives code, number, book number, document, date, kind, type, total and discount: a
    /// goods receipt note's source invoice first, then the note; a delivery note, then its
    /// original invoice.
    /// </summary>
    public async Task<IList> GetImportedInvoiceBy(InvoiceVO.Kinds kind, string code, DateTime from, DateTime to, CustomerSupplierVO customerSupplier,
        CostCenterVO costCenter, Guid? currency, BranchVO branch)
    {
        // Nine columns of one document under the given alias. Each result row therefore holds
        // eighteen columns, nine for each of the two documents.
        static string Document(string alias) => $"{alias}.Code, {alias}.Number, {alias}.BookNumber, {alias}.Document, {alias}.InvoiceDate, {alias}.Kind, {alias}.Type, {alias}.InvoiceTotal, {alias}.DiscountedMoney";
        // A goods receipt note is joined to its source invoice, and the source's nine columns come
        // first. Every other kind is joined to its linked invoice, and the document's own columns
        // come first. Both are inner joins, so documents with no link are left out.
        var (join, columns) = kind == InvoiceVO.Kinds.GoodsReceiptNote
            ? ("JOIN invoice.GoodsReceiptNoteInvoiceSource as linked", Document("linked") + ", " + Document("invoice"))
            : ("JOIN invoice.Invoice as linked", Document("invoice") + ", " + Document("linked"));
        // Lists only imported documents of the given kind, ordered by number. The code filter is a
        // contains match: a code of "12" binds "%12%", and a null code binds "%%", which matches
        // any non-null code. A null currency binds Guid.Empty with allCurrencies set to 1, the
        // same way the object filters do.
        return await RunHQLAsync($@"
            SELECT {columns} FROM InvoiceVO as invoice {join}
            WHERE invoice.Kind = :kind AND invoice.IsImported = :isImported AND invoice.InvoiceDate BETWEEN :from AND :to
            AND invoice.Code LIKE :code AND (invoice.CustomerSupplier.Id = :customerId OR 1 = :allCustomers)
            AND (invoice.CostCenter.Id = :costCenterId OR 1 = :allCostCenters) AND (invoice.Currency.Id = :currencyId OR 1 = :allCurrencies)
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY invoice.Number",
            new()
            {
                ("kind", kind), ("isImported", true), ("from", from), ("to", to), ("code", "%" + code + "%"),
                ("customerId", customerSupplier?.Id ?? Guid.Empty), ("allCustomers", customerSupplier == null ? 1 : 0),
                ("costCenterId", costCenter?.Id ?? Guid.Empty), ("allCostCenters", costCenter == null ? 1 : 0),
                ("currencyId", currency ?? Guid.Empty), ("allCurrencies", currency == null ? 1 : 0),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0)
            });
    }

    /// <summary>
    /// The rows voided (removed or cancelled) on invoices of the period, with their invoice,
    /// customer, branch, item, unit, tax, store, colour, size, cost centre, property, item group,
    /// and the user and representative.
    /// </summary>
    public async Task<IList> GetInvocieItemVoidListBy(DateTime from, DateTime to, IList<Guid> itemIdList, Guid? store, Guid? itemGroup, Guid? itemClass,
        BranchVO branch, IList<Guid> propertyIdList, List<InvoiceVO.Kinds> invoiceKindList, List<InvoiceVO.InvoiceTypes> invoiceTypeList,
        List<Guid> groupIdList, bool useTime, DateTime fromTime, DateTime toTime)
    {
        // A row counts as voided when its status is Removed or Canceled; both values go into one
        // IN list. The time window applies only when useTime is true, because otherwise 0 =
        // :useTime passes every row. The invoice property is an inner join, so invoices without
        // one never appear. Empty kind and type lists bind Sale and Cash as placeholders, and
        // their flags make those values irrelevant. itemGroup and groupIdList both test
        // itemGroup.Id, so giving both keeps only rows that match each. Results are ordered by
        // invoice time only.
        return await RunHQLAsync(@"
            SELECT invoiceItem.Id, invoiceItem.Quantity, invoiceItem.MainQuantity, invoiceItem.QuantityLeft, invoiceItem.ItemPrice, invoiceItem.PercentageTax,
                   invoiceItem.TaxAmount, invoiceItem.Discount, invoiceItem.Total, invoiceItem.Note, invoiceItem.DiscountedMoney,
                   invoice.Id, invoice.InvoiceDate, invoice.Code, invoice.SpecialNumber, invoice.BookNumber, invoice.Document, invoice.CurrencyEquivalent,
                   invoice.DueDate, invoice.Kind, invoice.PaymentStatus, invoice.Type, invoice.InvoiceTotal, invoice.InvoiceTotalNet, invoice.ClientName,
                   invoice.InvoiceTime, currency.LocalName, currency.EnglishName, customer.LocalName, customer.EnglishName, customer.CellPhone,
                   branch.LocalName, branch.EnglishName, item.Code, item.LocalName, item.EnglishName, unit.Code, unit.LocalName, unit.EnglishName,
                   tax.Code, tax.LocalName, tax.EnglishName, store.Code, store.LocalName, store.EnglishName,
                   itemColor.Code, itemColor.LocalName, itemColor.EnglishName, itemSize.Code, itemSize.LocalName, itemSize.EnglishName,
                   costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
                   property.Id, property.IsTouchScreen, property.LocalName, property.EnglishName, itemGroup.Code, itemGroup.LocalName, itemGroup.EnglishName,
                   userEdited.LocalName, userEdited.EnglishName, representative.LocalName, representative.EnglishName
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoice.InvoiceProperty as property JOIN invoiceItem.Item as item
            LEFT JOIN item.ItemGroup as itemGroup LEFT JOIN invoice.Currency as currency LEFT JOIN invoice.CustomerSupplier as customer
            LEFT JOIN invoice.Branch as branch LEFT JOIN invoiceItem.Unit as unit LEFT JOIN invoiceItem.Tax as tax LEFT JOIN invoiceItem.Store as store
            LEFT JOIN invoiceItem.ItemColor as itemColor LEFT JOIN invoiceItem.ItemSize as itemSize LEFT JOIN invoiceItem.CostCenter as costCenter
            LEFT JOIN invoice.UserEdited as userEdited LEFT JOIN invoice.Representative as representative
            WHERE invoiceItem.RowStatus IN (:voided) AND invoice.InvoiceDate BETWEEN :from AND :to
            AND (invoice.InvoiceTime BETWEEN :fromTime AND :toTime OR 0 = :useTime)
            AND (item.Id IN (:itemIds) OR 1 = :allItems) AND (store.Id = :storeId OR 1 = :allStores)
            AND (itemGroup.Id = :itemGroupId OR 1 = :allItemGroups) AND (item.ItemClass.Id = :itemClassId OR 1 = :allItemClasses)
            AND (itemGroup.Id IN (:groupIds) OR 1 = :allGroups) AND (branch.Id = :branchId OR 1 = :allBranches)
            AND (property.Id IN (:propertyIds) OR 1 = :allProperties) AND (invoice.Kind IN (:kinds) OR 1 = :allKinds)
            AND (invoice.Type IN (:types) OR 1 = :allTypes)
            ORDER BY invoice.InvoiceTime",
            new()
            {
                ("voided", new[] { InvoiceItemVO.RowStatuses.Removed, InvoiceItemVO.RowStatuses.Canceled }), ("from", from), ("to", to),
                ("fromTime", fromTime), ("toTime", toTime), ("useTime", useTime ? 1 : 0),
                ("itemIds", OrAll(itemIdList, Guid.Empty)), ("allItems", All(itemIdList)),
                ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
                ("itemGroupId", itemGroup ?? Guid.Empty), ("allItemGroups", itemGroup == null ? 1 : 0),
                ("itemClassId", itemClass ?? Guid.Empty), ("allItemClasses", itemClass == null ? 1 : 0),
                ("groupIds", OrAll(groupIdList, Guid.Empty)), ("allGroups", All(groupIdList)),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("propertyIds", OrAll(propertyIdList, Guid.Empty)), ("allProperties", All(propertyIdList)),
                ("kinds", OrAll(invoiceKindList, InvoiceVO.Kinds.Sale)), ("allKinds", All(invoiceKindList)),
                ("types", OrAll(invoiceTypeList, InvoiceVO.InvoiceTypes.Cash)), ("allTypes", All(invoiceTypeList))
            });
    }

    /// <summary>
    /// The lists an invoice screen loads with, in this order: units of the unit kind and colours
    /// (id, names, code, kind); taxes (id, names, code, kind, percentage, account, category); stores
    /// of the store kind (id, names, code, kind, main flag); cost centres (id, names, code, project
    /// flag); the tax-enabled flag; currencies; the invoice property (the invoice's, else the
    /// default of the kind); the current user's quantity and price locks; projects (id, names,
    /// code); the invoice settings.
    /// </summary>
    public async Task<IList> GetObjectsList(InvoiceVO.Kinds kind, bool isPointOfSale, ItemAttributeVO.Kinds unit, StoreVO.Kinds store, InvoiceVO invoice,
        Guid invoiceId, InvoicePropertiesVO invoiceProperty, bool isTouchScreen = false)
    {
        // One attribute query serves both the unit list and the colour list; only the bound kind
        // differs.
        const string attributes = "SELECT attribute.Id, attribute.LocalName, attribute.EnglishName, attribute.Code, attribute.Kind FROM ItemAttributeVO as attribute WHERE attribute.Kind = :kind ORDER BY attribute.Code";
        // Resolves the property in this order: the property passed in, then the one on the invoice
        // object, then the one on the invoice loaded by invoiceId, then the default for the kind
        // and point-of-sale flag.
        var property = invoiceProperty ?? invoice?.InvoiceProperty;
        // The load by id runs only when neither object supplied a property and the id is not
        // empty. The null-conditional keeps a missing invoice from throwing and leaves property
        // null for the default step.
        if (property == null && invoiceId != Guid.Empty)
            property = (await GetInvoiceById(invoiceId))?.InvoiceProperty;
        property ??= await new InvoicePropertiesDAO().GetInvoicePropertyDefault(kind, isPointOfSale);
        // Read from the shared application instance. When it is null, the lock query binds
        // Guid.Empty as the user id.
        var user = AppBaseEntity.Instance.UserCurrentStatic;
        // Callers index these eleven entries by position, so inserting or moving one shifts every
        // later entry. The reads are awaited one after another, in list order. The resolved
        // property and the settings object are wrapped in one-element lists so that every entry is
        // an IList. The currency read returns whole CurrencyVO objects rather than column arrays.
        return new List<IList>
        {
            await RunHQLAsync(attributes, new() { ("kind", unit) }),
            await RunHQLAsync(attributes, new() { ("kind", ItemAttributeVO.Kinds.Color) }),
            await RunHQLAsync("SELECT tax.Id, tax.LocalName, tax.EnglishName, tax.Code, tax.TaxKind, tax.PercentageTax, tax.AccountTax, tax.TaxCategory FROM TaxVO as tax WHERE tax.IsActive = :active", new() { ("active", true) }),
            await RunHQLAsync("SELECT store.Id, store.LocalName, store.EnglishName, store.Code, store.Kind, store.IsMain FROM StoreVO as store WHERE store.Kind = :kind ORDER BY store.Code", new() { ("kind", store) }),
            await RunHQLAsync("SELECT costCenter.Id, costCenter.LocalName, costCenter.EnglishName, costCenter.Code, costCenter.ProjectMandatory FROM CostCenterVO as costCenter ORDER BY costCenter.Code", new()),
            await RunHQLAsync("SELECT setting.TaxEnable FROM TaxSettingVO as setting", new()),
            await RunHQLAsync<CurrencyVO>("FROM CurrencyVO as currency", new()) as IList,
            new List<InvoicePropertiesVO> { property },
            await RunHQLAsync("SELECT appUser.QuantityLock, appUser.ItemPriceLock FROM UserVO as appUser WHERE appUser.Id = :id", new() { ("id", user?.Id ?? Guid.Empty) }),
            await RunHQLAsync("SELECT project.Id, project.LocalName, project.EnglishName, project.Code FROM ProjectVO as project", new()),
            new List<object> { await new InvoiceSettingsDAO().GetInvoiceSettings() }
        };
    }
}
