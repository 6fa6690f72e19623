using System.Collections;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;
using NHibernate;

namespace Data.DAO.Store;

/// <summary>The invoice queries that saving, posting and pricing an invoice rest on.</summary>
public partial class InvoiceDAO
{
    public Task<InvoiceVO> GetBy(Guid invoiceId) => GetInvoiceById(invoiceId);

    /// <summary>True when a row of another invoice already carries the row's note.</summary>
    public async Task<bool> IsInvoiceItemNoteExist(InvoiceItemVO invoiceItem)
    {
        return await Session.CreateQuery(@"
            SELECT COUNT(*) FROM InvoiceItemVO as invoiceItem
            WHERE invoiceItem.Note = :note AND invoiceItem.Id <> :id AND invoiceItem.Invoice.Id <> :invoiceId")
            .SetParameter("note", invoiceItem.Note)
            .SetParameter("id", invoiceItem.Id)
            .SetParameter("invoiceId", invoiceItem.Invoice?.Id ?? Guid.Empty)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>True when no posted purchase of the item is dated after this invoice.</summary>
    public async Task<bool> IslastPurchaseInvoice(InvoiceVO invoice, Guid itemId)
    {
        return await Session.CreateQuery(@"
            SELECT COUNT(*) FROM InvoiceItemVO as invoiceItem
            WHERE invoiceItem.Item.Id = :itemId AND invoiceItem.Invoice.Kind = :kind AND invoiceItem.Invoice.IsPost = :isPost
            AND invoiceItem.Invoice.Id <> :invoiceId AND invoiceItem.Invoice.InvoiceTime > :time")
            .SetParameter("itemId", itemId)
            .SetParameter("kind", InvoiceVO.Kinds.Purchase)
            .SetParameter("isPost", true)
            .SetParameter("invoiceId", invoice.Id)
            .SetParameter("time", invoice.InvoiceTime)
            .UniqueResultAsync<long>() == 0;
    }

    /// <summary>The currency equivalent the invoice was stored with (1 when not stored or unset).</summary>
    public async Task<decimal> GetOldInvoiceCurrencyEquivalent(Guid invoiceId)
    {
        var equivalent = await Session.CreateQuery("SELECT invoice.CurrencyEquivalent FROM InvoiceVO as invoice WHERE invoice.Id = :id")
            .SetParameter("id", invoiceId)
            .UniqueResultAsync<decimal?>();
        return equivalent is null or 0 ? 1 : equivalent.Value;
    }

    public async Task<bool> hasInvoiceItem_ItemExpiryDateOut(Guid invoiceId)
    {
        return await Session.CreateQuery("SELECT COUNT(*) FROM ItemExpiryDateOutVO as expiryOut WHERE expiryOut.InvoiceItem.Invoice.Id = :invoiceId")
            .SetParameter("invoiceId", invoiceId)
            .UniqueResultAsync<long>() > 0;
    }

    /// <summary>
    /// The invoice as it is stored, read in a session of its own so the caller's edited copy is
    /// left alone: its rows with their expiry-date out records and details.
    /// </summary>
    public async Task<InvoiceVO> GetOldInvoiceBy(InvoiceVO invoice)
    {
        using var session = await GetSessionForAsyncOperation();
        var old = await session.GetAsync<InvoiceVO>(invoice.Id);
        if (old == null)
            return null;
        await NHibernateUtil.InitializeAsync(old.InvoiceItems);
        foreach (var invoiceItem in old.InvoiceItems)
            if (invoiceItem.ItemExpiryDateOut != null)
                await NHibernateUtil.InitializeAsync(invoiceItem.ItemExpiryDateOut.ItemExpiryDateOutDetails);
        return old;
    }

    /// <summary>
    /// The posted purchase rows of the items that a sale can draw stock from, in the order the
    /// policy takes them (LIFO newest first, else oldest first), each with QuantityLeft in main
    /// units: its quantity less what other rows already drew from it. Each tuple is the item, the
    /// quantity asked and the drawing row, whose own draws don't count.
    /// </summary>
    public async Task<IList<InvoiceItemVO>> GetPurchaseInvoiceItems(List<Tuple<Guid, decimal, Guid>> items, InvoiceSettingsVO.StockPolicies policy)
    {
        var itemIds = items.Select(o => o.Item1).DefaultIfEmpty(Guid.Empty).ToList();
        var rows = await Session.CreateQuery($@"
            FROM InvoiceItemVO as invoiceItem
            JOIN FETCH invoiceItem.Invoice as invoice
            JOIN FETCH invoiceItem.Item
            WHERE invoiceItem.Item.Id IN (:itemIds) AND invoice.IsPost = :isPost
            AND invoice.Kind IN (:kinds)
            ORDER BY invoice.InvoiceTime {(policy == InvoiceSettingsVO.StockPolicies.LIFO ? "DESC" : "ASC")}")
            .SetParameterList("itemIds", itemIds)
            .SetParameter("isPost", true)
            .SetParameterList("kinds", new[] { InvoiceVO.Kinds.Purchase, InvoiceVO.Kinds.ItemOpeningBalance })
            .ListAsync<InvoiceItemVO>();
        var drawingRows = items.Select(o => o.Item3).DefaultIfEmpty(Guid.Empty).ToList();
        var drawn = (await Session.CreateQuery(@"
            SELECT source.InvoiceItemSource.Id, SUM(source.QuantitySold) FROM InvoiceItemSourceVO as source
            WHERE source.InvoiceItemSource.Item.Id IN (:itemIds) AND source.InvoiceItem.Id NOT IN (:drawingRows)
            GROUP BY source.InvoiceItemSource.Id")
            .SetParameterList("itemIds", itemIds)
            .SetParameterList("drawingRows", drawingRows)
            .ListAsync()).Cast<object[]>().ToDictionary(o => (Guid)o[0], o => Convert.ToDecimal(o[1]));
        foreach (var row in rows)
        {
            row.QuantityLeft = row.MainQuantity - drawn.GetValueOrDefault(row.Id);
            // The price of one main unit.
            if (row.MainQuantity != 0)
                row.ItemPrice = row.ItemPrice * row.Quantity / row.MainQuantity;
        }
        return rows;
    }

    /// <summary>The code of the property's invoice with the highest number, or null.</summary>
    public async Task<string> GetLastInvoiceCode(Guid invoicePropertyId)
    {
        return await Session.CreateQuery("SELECT invoice.Code FROM InvoiceVO as invoice WHERE invoice.InvoiceProperty.Id = :propertyId ORDER BY invoice.Number DESC, invoice.InvoiceTime DESC")
            .SetParameter("propertyId", invoicePropertyId)
            .SetMaxResults(1)
            .UniqueResultAsync<string>();
    }

    /// <summary>The last saved invoice of the invoice's property, or null.</summary>
    public async Task<InvoiceVO> GetLastInvoice(InvoiceVO invoice)
    {
        var id = await Session.CreateQuery("SELECT invoice.Id FROM InvoiceVO as invoice WHERE invoice.InvoiceProperty.Id = :propertyId ORDER BY invoice.InvoiceTime DESC")
            .SetParameter("propertyId", invoice.InvoiceProperty.Id)
            .SetMaxResults(1)
            .UniqueResultAsync<Guid?>();
        return id == null ? null : await GetInvoiceById(id.Value);
    }

    /// <summary>Fills the invoice's maintenance-job special number from its job.</summary>
    public async Task GetMaintenanceJob(InvoiceVO invoice)
    {
        if (invoice.MaintenanceJob == null)
            return;
        invoice.MaintenanceJobSpecialNumber = await Session.CreateQuery("SELECT job.SpecialNumber FROM MaintenanceJobVO as job WHERE job.Id = :id")
            .SetParameter("id", invoice.MaintenanceJob.Id)
            .UniqueResultAsync<string>();
    }

    /// <summary>The price of the item on the latest posted invoice of the kind, or 0.</summary>
    public async Task<decimal> GetLastEntryPrice(InvoiceVO.Kinds kind, ItemVO item)
    {
        return await Session.CreateQuery(@"
            SELECT invoiceItem.ItemPrice FROM InvoiceItemVO as invoiceItem
            WHERE invoiceItem.Item.Id = :itemId AND invoiceItem.Invoice.Kind = :kind AND invoiceItem.Invoice.IsPost = :isPost
            ORDER BY invoiceItem.Invoice.InvoiceTime DESC")
            .SetParameter("itemId", item.Id)
            .SetParameter("kind", kind)
            .SetParameter("isPost", true)
            .SetMaxResults(1)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    /// <summary>The price of the item on the customer's latest posted sale, or 0.</summary>
    public async Task<decimal> GetLastSalePrice(CustomerSupplierVO customerSupplier, ItemVO item)
    {
        return await Session.CreateQuery(@"
            SELECT invoiceItem.ItemPrice FROM InvoiceItemVO as invoiceItem
            WHERE invoiceItem.Item.Id = :itemId AND invoiceItem.Invoice.CustomerSupplier.Id = :customerId
            AND invoiceItem.Invoice.Kind = :kind AND invoiceItem.Invoice.IsPost = :isPost
            ORDER BY invoiceItem.Invoice.InvoiceTime DESC")
            .SetParameter("itemId", item.Id)
            .SetParameter("customerId", customerSupplier.Id)
            .SetParameter("kind", InvoiceVO.Kinds.Sale)
            .SetParameter("isPost", true)
            .SetMaxResults(1)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    public Task<decimal> GetSpecialSalePrice(CustomerSupplierVO customerSupplier, ItemVO item, ItemAttributeVO unit)
        => GetSpecialPrice("SalePrice", customerSupplier, item, unit);

    public Task<decimal> GetSpecialPurchasePrice(CustomerSupplierVO customerSupplier, ItemVO item, ItemAttributeVO unit)
        => GetSpecialPrice("PurchasePrice", customerSupplier, item, unit);

    /// <summary>The customer's own price of the item in the unit (a row without unit serves any), or 0.</summary>
    private async Task<decimal> GetSpecialPrice(string column, CustomerSupplierVO customerSupplier, ItemVO item, ItemAttributeVO unit)
    {
        return await Session.CreateQuery($@"
            SELECT prices.{column} FROM CustomerSupplierItemPricesVO as prices
            WHERE prices.CustomerSupplier.Id = :customerId AND prices.Item.Id = :itemId
            AND (prices.Unit.Id = :unitId OR prices.Unit IS NULL)
            ORDER BY prices.Unit.Id DESC")
            .SetParameter("customerId", customerSupplier.Id)
            .SetParameter("itemId", item.Id)
            .SetParameter("unitId", unit?.Id ?? Guid.Empty)
            .SetMaxResults(1)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    /// <summary>
    /// Rows of the item's latest sale rows to the customer, newest first: row id, price, taxed
    /// price, total; invoice id, date, code; item code and names; customer names.
    /// </summary>
    public async Task<IList> GetLatestSalePrice(Guid itemId, Guid customerSupplierId, int maxResults)
    {
        return await Session.CreateQuery(@"
            SELECT invoiceItem.Id, invoiceItem.ItemPrice, invoiceItem.TaxedPrice, invoiceItem.Total,
                   invoice.Id, invoice.InvoiceDate, invoice.Code, item.Code, item.LocalName, item.EnglishName,
                   customer.LocalName, customer.EnglishName
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoiceItem.Item as item
            LEFT JOIN invoice.CustomerSupplier as customer
            WHERE item.Id = :itemId AND customer.Id = :customerId AND invoice.Kind = :kind
            ORDER BY invoice.InvoiceTime DESC")
            .SetParameter("itemId", itemId)
            .SetParameter("customerId", customerSupplierId)
            .SetParameter("kind", InvoiceVO.Kinds.Sale)
            .SetMaxResults(maxResults)
            .ListAsync();
    }

    /// <summary>The posted returns of the kind's opposite for the customer that vouchers can settle.</summary>
    public async Task<IList<InvoiceVO>> GetReturnInvoicesBy(InvoiceVO.Kinds kind, CustomerSupplierVO customerSupplier)
    {
        return await Session.CreateQuery(@"
            FROM InvoiceVO as invoice
            WHERE invoice.Kind = :kind AND invoice.CustomerSupplier.Id = :customerId AND invoice.IsPost = :isPost")
            .SetParameter("kind", kind)
            .SetParameter("customerId", customerSupplier?.Id ?? Guid.Empty)
            .SetParameter("isPost", true)
            .ListAsync<InvoiceVO>();
    }

    /// <summary>Rows of kind, year, month, count and net total of the posted invoices of the period.</summary>
    public async Task<IList> GetInvoicesByKindAndInvoiceDate(DateTime from, DateTime to)
    {
        return await Session.CreateQuery(@"
            SELECT invoice.Kind, YEAR(invoice.InvoiceDate), MONTH(invoice.InvoiceDate), COUNT(*), SUM(invoice.InvoiceTotal - invoice.DiscountedMoney)
            FROM InvoiceVO as invoice
            WHERE invoice.IsPost = :isPost AND invoice.InvoiceDate BETWEEN :from AND :to
            GROUP BY invoice.Kind, YEAR(invoice.InvoiceDate), MONTH(invoice.InvoiceDate)
            ORDER BY YEAR(invoice.InvoiceDate), MONTH(invoice.InvoiceDate)")
            .SetParameter("isPost", true).SetParameter("from", from).SetParameter("to", to)
            .ListAsync();
    }

    /// <summary>Rows of kind, type and count of the posted invoices of the period.</summary>
    public Task<IList> GetInvoiceTypeByKinds(DateTime from, DateTime to) => CountBy("invoice.Type", from, to);

    /// <summary>Rows of kind, payment status and count of the posted invoices of the period.</summary>
    public Task<IList> GetInvoiceskindsByPaymentStatus(DateTime from, DateTime to) => CountBy("invoice.PaymentStatus", from, to);

    /// <summary>Rows of kind, converted flag and count of the posted invoices of the period.</summary>
    public Task<IList> GetInvoiceskindsByConvertStatus(DateTime from, DateTime to) => CountBy("invoice.IsImported", from, to);

    private async Task<IList> CountBy(string column, DateTime from, DateTime to)
    {
        return await Session.CreateQuery($@"
            SELECT invoice.Kind, {column}, COUNT(*) FROM InvoiceVO as invoice
            WHERE invoice.IsPost = :isPost AND invoice.InvoiceDate BETWEEN :from AND :to
            GROUP BY invoice.Kind, {column}")
            .SetParameter("isPost", true).SetParameter("from", from).SetParameter("to", to)
            .ListAsync();
    }

    /// <summary>
    /// Two result sets: the converted-flag counts of the period, then a row an item of its
    /// posted movements: item id, names, quantity moved (in and out) and the number of rows.
    /// </summary>
    public async Task<IList> GetInventoryBy(DateTime from, DateTime to)
    {
        var items = await Session.CreateQuery(@"
            SELECT item.Id, item.EnglishName, item.LocalName, SUM(movement.MainQuantityIn + movement.MainQuantityOut), COUNT(*)
            FROM InvoiceItemMovementVO as movement JOIN movement.Item as item
            LEFT JOIN movement.InvoiceItem as invoiceItem LEFT JOIN invoiceItem.Invoice as invoice
            WHERE (invoice.Id IS NULL OR invoice.IsPost = :isPost) AND movement.MovementDate BETWEEN :from AND :to
            GROUP BY item.Id, item.EnglishName, item.LocalName")
            .SetParameter("isPost", true).SetParameter("from", from).SetParameter("to", to)
            .ListAsync();
        return new List<IList> { await GetInvoiceskindsByConvertStatus(from, to), items };
    }
}

public partial class InvoiceDAO
{
    /// <summary>
    /// Rows of the invoices to display: row id, item code and names, the item group's service
    /// option, quantity, note; then the invoice's id, code, time and status.
    /// </summary>
    public async Task<IList> GetInvoiceListDisplay(Data.Search.Store.InvoiceDisplaySH search)
    {
        return await Session.CreateQuery(@"
            SELECT invoiceItem.Id, item.Code, item.LocalName, item.EnglishName, itemGroup.ServiceOption, invoiceItem.Quantity, invoiceItem.Note,
                   invoice.Id, invoice.Code, invoice.InvoiceTime, invoice.Status
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoiceItem.Item as item JOIN item.ItemGroup as itemGroup
            WHERE invoice.InvoiceTime BETWEEN :from AND :to AND (invoice.Status IN (:statuses) OR 1 = :allStatuses)
            ORDER BY invoice.InvoiceTime, invoiceItem.ItemSequence")
            .SetParameter("from", search.From).SetParameter("to", search.To)
            .SetParameterList("statuses", search.StatusList.DefaultIfEmpty(InvoiceVO.Statuses.Pending).ToList())
            .SetParameter("allStatuses", search.StatusList.Count == 0 ? 1 : 0)
            .ListAsync();
    }

    /// <summary>
    /// Rows of the costing-sheet links: link id; the sale row's id, quantity, price, item id, code
    /// and names, invoice id, code and date; the same of the purchase row, then its item account's names.
    /// </summary>
    public async Task<IList> GetInvoiceItemCostingSheetReportList(Data.Search.Store.InvoiceItemCostingSheetSH search)
    {
        return await Session.CreateQuery(@"
            SELECT link.Id,
                   sale.Id, sale.Quantity, sale.ItemPrice, saleItem.Id, saleItem.Code, saleItem.LocalName, saleItem.EnglishName, saleInvoice.Id, saleInvoice.Code, saleInvoice.InvoiceDate,
                   purchase.Id, purchase.Quantity, purchase.ItemPrice, purchaseItem.Id, purchaseItem.Code, purchaseItem.LocalName, purchaseItem.EnglishName, purchaseInvoice.Id, purchaseInvoice.Code, purchaseInvoice.InvoiceDate,
                   account.LocalName, account.EnglishName
            FROM InvoiceItemCostingSheetLinkVO as link
            JOIN link.SaleInvoiceItem as sale JOIN sale.Item as saleItem JOIN sale.Invoice as saleInvoice
            JOIN link.PurchaseInvoiceItem as purchase JOIN purchase.Item as purchaseItem JOIN purchase.Invoice as purchaseInvoice
            LEFT JOIN purchase.ItemAccount as account
            WHERE saleInvoice.InvoiceDate BETWEEN :from AND :to AND (saleItem.Id IN (:itemIds) OR 1 = :allItems)
              AND (saleInvoice.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY saleInvoice.InvoiceDate")
            .SetParameter("from", search.From).SetParameter("to", search.To)
            .SetParameterList("itemIds", search.ItemIds.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("allItems", search.ItemIds.Count == 0 ? 1 : 0)
            .SetParameter("branchId", search.Branch?.Id ?? Guid.Empty).SetParameter("allBranches", search.Branch == null ? 1 : 0)
            .ListAsync();
    }
}
