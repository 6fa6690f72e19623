using System.Collections;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The invoice queries of the cash-ups and of the document links (orders, requests, notes).</summary>
public partial class InvoiceDAO
{
    /// <summary>The ids of the invoices the cash-up took.</summary>
    public async Task<List<Guid>> GetInvoiceIdsByCashUp(Guid cashUpId)
    {
        return (await Session.CreateQuery("SELECT invoice.Id FROM InvoiceVO as invoice WHERE invoice.CashUp.Id = :cashUpId")
            .SetParameter("cashUpId", cashUpId)
            .ListAsync<Guid>()).ToList();
    }

    /// <summary>The sales (or, when not, the sale returns) the cash-up took.</summary>
    public async Task<IList<InvoiceVO>> GetInvoicesBy(CashUpVO cashUp, bool isSale)
    {
        return await Session.CreateQuery($"FROM InvoiceVO as invoice WHERE invoice.{(isSale ? "CashUp" : "ReturnSaleCashUp")}.Id = :cashUpId ORDER BY invoice.Number")
            .SetParameter("cashUpId", cashUp.Id)
            .ListAsync<InvoiceVO>();
    }

    /// <summary>The items sold on the invoices, with their classes.</summary>
    public async Task<IList<ItemVO>> GetManufacturedItemsByInvoiceIdsAsync(List<Guid> invoiceIds)
    {
        return await Session.CreateQuery(@"
            SELECT DISTINCT item FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Item as item JOIN FETCH item.ItemClass
            WHERE invoiceItem.Invoice.Id IN (:ids)")
            .SetParameterList("ids", invoiceIds.DefaultIfEmpty(Guid.Empty).ToList())
            .ListAsync<ItemVO>();
    }

    /// <summary>
    /// The codes of the cashier's invoices still on hold that the cash-up would take (the same
    /// cut-off, branch and representative as GetInvoicesByCashier).
    /// </summary>
    public async Task<IList> IsAnyInvoiceOnHold(UserVO cashier, bool isCashedUp, bool isCashUpToDateTime, DateTime cashUpToDateTime, BranchVO branch,
        RepresentativeVO representative = null)
    {
        var upToDate = isCashUpToDateTime ? cashUpToDateTime : cashUpToDateTime.AddYears(5).Date;
        var upToTime = isCashUpToDateTime ? cashUpToDateTime : upToDate.AddDays(1).AddSeconds(-1);
        return await RunHQLAsync(@"
            SELECT invoice.Code FROM InvoiceVO as invoice
            WHERE invoice.InvoiceOnHold = :onHold AND invoice.IsCashedUp = :isCashedUp AND invoice.UserEdited.Id = :cashierId
            AND invoice.InvoiceDate <= :upToDate AND invoice.InvoiceTime <= :upToTime
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches) AND (invoice.Representative.Id = :representativeId OR 1 = :allRepresentatives)
            ORDER BY invoice.Number",
            new()
            {
                ("onHold", true), ("isCashedUp", isCashedUp), ("cashierId", cashier.Id), ("upToDate", upToDate), ("upToTime", upToTime),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("representativeId", representative?.Id ?? Guid.Empty), ("allRepresentatives", representative == null ? 1 : 0)
            });
    }

    const string InvoiceLinkColumns = "invoice.Id, invoice.Code, invoice.InvoiceDate, invoice.PaymentStatus, invoice.Kind, invoice.Type";

    /// <summary>Rows of the invoice rows made from the order rows: row id, order row id, then the invoice's link columns.</summary>
    public async Task<IList> GetInvoiceListByOrderItemList(IList<Guid> orderItemIds)
    {
        return await RunHQLAsync($@"
            SELECT invoiceItem.Id, invoiceItem.OrderItemSource.Id, {InvoiceLinkColumns}
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Invoice as invoice WHERE invoiceItem.OrderItemSource.Id IN (:ids)",
            new() { ("ids", orderItemIds.DefaultIfEmpty(Guid.Empty).ToList()) });
    }

    /// <summary>Rows of the order rows the invoice rows were made from: order row id, its request row id, then the order's id, code, date, status, kind and type.</summary>
    public async Task<IList> GetOrderListByInvoiceItemList(IList<Guid> invoiceItemIds)
    {
        return await RunHQLAsync(@"
            SELECT orderItem.Id, request.Id, orderParent.Id, orderParent.Code, orderParent.OrderDate, orderParent.Status, orderParent.Kind, orderParent.OrderType
            FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.OrderItemSource as orderItem JOIN orderItem.OrderParent as orderParent
            LEFT JOIN orderItem.RequestItemSource as request
            WHERE invoiceItem.Id IN (:ids)",
            new() { ("ids", invoiceItemIds.DefaultIfEmpty(Guid.Empty).ToList()) });
    }

    /// <summary>Rows of the delivery notes linked to the invoice, in the link columns.</summary>
    public async Task<IList> GetDeliveryNoteListByInvoiceId(Guid invoiceId)
    {
        return await RunHQLAsync($"SELECT {InvoiceLinkColumns} FROM InvoiceVO as invoice WHERE invoice.Invoice.Id = :id AND invoice.Kind = :kind",
            new() { ("id", invoiceId), ("kind", InvoiceVO.Kinds.DeliveryNote) });
    }

    /// <summary>The row (link columns) of the invoice the delivery note is linked to, or null.</summary>
    public async Task<object> GetInvoiceByDeliveryNoteId(Guid deliveryNoteId)
    {
        return await Session.CreateQuery($"SELECT {InvoiceLinkColumns} FROM InvoiceVO as note JOIN note.Invoice as invoice WHERE note.Id = :id")
            .SetParameter("id", deliveryNoteId)
            .SetMaxResults(1)
            .UniqueResultAsync<object>();
    }
}
