using System.Collections;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>
/// Reads the stock movements of items: the balance of an item (in main units) is the sum of its
/// movements in less those out, over the rows of posted invoices and of stock transfers.
/// </summary>
public partial class InvoiceItemMovementDAO : RepositoryBase
{
    /// <summary>The movements that count: stock transfer rows, and rows of posted invoices.</summary>
    const string Counted = @"
            FROM InvoiceItemMovementVO as movement
            LEFT JOIN movement.InvoiceItem as invoiceItem
            LEFT JOIN invoiceItem.Invoice as invoice
            WHERE (invoice.Id IS NULL OR invoice.IsPost = :isPost)";

    /// <summary>The balance of the item in the store.</summary>
    public async Task<decimal> GetItemBalanceBy(ItemVO item, StoreVO store)
    {
        var balance = await Session.CreateQuery(@"
            SELECT SUM(movement.MainQuantityIn - movement.MainQuantityOut)" + Counted + @"
            AND movement.Item.Id = :itemId AND movement.Store.Id = :storeId")
            .SetParameter("isPost", true)
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store?.Id ?? Guid.Empty)
            .UniqueResultAsync<decimal?>();
        return balance ?? 0;
    }

    /// <summary>The balance of each item in all stores; an item without movements is left out.</summary>
    public Task<Dictionary<Guid, decimal>> GetItemBalance(IList<Guid> itemIds) => GetBalances(itemIds, Guid.Empty, true);

    /// <summary>The balance of each item before the invoice: its own rows are left out.</summary>
    public Task<Dictionary<Guid, decimal>> GetItemsOldBalanceBy(IList<Guid> itemIds, Guid invoiceId) => GetBalances(itemIds, invoiceId, false);

    /// <summary>The balance of the item in all stores, the rows of the invoice included whether it is posted or not.</summary>
    public async Task<decimal> GetItemBalanceIncludeThisInvoiceBy(Guid itemId, Guid invoiceId)
    {
        var balance = await Session.CreateQuery(@"
            SELECT SUM(movement.MainQuantityIn - movement.MainQuantityOut)
            FROM InvoiceItemMovementVO as movement
            LEFT JOIN movement.InvoiceItem as invoiceItem
            LEFT JOIN invoiceItem.Invoice as invoice
            WHERE (invoice.Id IS NULL OR invoice.IsPost = :isPost OR invoice.Id = :invoiceId)
            AND movement.Item.Id = :itemId")
            .SetParameter("isPost", true)
            .SetParameter("invoiceId", invoiceId)
            .SetParameter("itemId", itemId)
            .UniqueResultAsync<decimal?>();
        return balance ?? 0;
    }

    /// <summary>
    /// The quantity each saved invoice row already took out, by row id: a row being edited gets it
    /// back before its new quantity is checked. Only rows of the invoice kind count.
    /// </summary>
    public async Task<Dictionary<Guid, decimal>> GetSaleQuantityItem(IList<Guid> invoiceItemIds, IList<Guid> itemIds, InvoiceVO.Kinds kind)
    {
        var rows = await Session.CreateQuery(@"
            SELECT invoiceItem.Id, SUM(movement.MainQuantityOut)
            FROM InvoiceItemMovementVO as movement
            JOIN movement.InvoiceItem as invoiceItem
            WHERE invoiceItem.Id IN (:invoiceItemIds) AND movement.Item.Id IN (:itemIds) AND invoiceItem.Invoice.Kind = :kind
            GROUP BY invoiceItem.Id")
            .SetParameterList("invoiceItemIds", invoiceItemIds.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameterList("itemIds", itemIds.DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("kind", kind)
            .ListAsync();
        return rows.Cast<object[]>().ToDictionary(row => (Guid)row[0], row => Convert.ToDecimal(row[1]));
    }

    private async Task<Dictionary<Guid, decimal>> GetBalances(IList<Guid> itemIds, Guid invoiceId, bool includeInvoice)
    {
        if (itemIds == null || itemIds.Count == 0)
            return new Dictionary<Guid, decimal>();
        var rows = await Session.CreateQuery(@"
            SELECT movement.Item.Id, SUM(movement.MainQuantityIn - movement.MainQuantityOut)" + Counted + @"
            AND movement.Item.Id IN (:itemIds)
            AND (invoice.Id IS NULL OR invoice.Id <> :invoiceId OR 1 = :includeInvoice)
            GROUP BY movement.Item.Id")
            .SetParameter("isPost", true)
            .SetParameterList("itemIds", itemIds)
            .SetParameter("invoiceId", invoiceId)
            .SetParameter("includeInvoice", includeInvoice ? 1 : 0)
            .ListAsync();
        return rows.Cast<object[]>().ToDictionary(row => (Guid)row[0], row => Convert.ToDecimal(row[1]));
    }
}
