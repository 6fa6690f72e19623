using System.Collections;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The invoice queries of the document links (orders, requests, notes).</summary>
public partial class InvoiceDAO
{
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
