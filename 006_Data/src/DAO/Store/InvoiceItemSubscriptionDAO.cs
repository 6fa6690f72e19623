/*
 * Returns the stock movements of posted invoice rows that carry a subscription, ordered by invoice
 * date, code and row sequence. One HQL query is built with named parameters and run through the
 * inherited RunHQLAsync. Each optional filter is sent as a value plus a flag; a flag of 1 makes
 * its OR branch true, so that filter drops out.
 */
using Data.VO.Accounts;
using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>The subscription report: the stock movements of the invoice rows that sell a subscription.</summary>
public class InvoiceItemSubscriptionDAO : RepositoryBase
{
    /// <summary>
    /// The movements of posted invoice rows whose subscription period meets the period given (an
    /// open end runs on), by invoice date and code; the filters are those of the item movement
    /// report, each left open when not given.
    /// </summary>
    public Task<IList<InvoiceItemMovementVO>> GetInvoiceItemSubscriptionBy(DateTime from, DateTime to, InvoiceVO.Kinds? kind = null, InvoiceVO.InvoiceTypes? type = null,
        int fromCode = 0, int toCode = 0, ItemVO item = null, string bookNumber = null, string code = null, ItemAttributeVO itemColor = null, ItemAttributeVO itemSize = null,
        Guid? store = null, Guid representativeId = default, CustomerSupplierVO customerSupplier = null, InvoicePropertiesVO invoiceProperty = null)
    {
        // The inner join to the subscription leaves out rows without one. The left joins keep rows
        // that have no colour, size, store, representative or customer while those filters are
        // open, but such rows fail once an id is given. An open end becomes :to, so the test is
        // overlap. For example, a subscription from 1 Mar with no end, in a January–February
        // period, fails because 1 Mar is after :to. The code range applies only when toCode is
        // above 0. A null bookNumber gives "%%", and the COALESCE lets invoices with no book
        // number match it.
        return RunHQLAsync<InvoiceItemMovementVO>(@"
            SELECT movement FROM InvoiceItemMovementVO as movement
            JOIN movement.InvoiceItem as invoiceItem JOIN invoiceItem.Invoice as invoice JOIN invoiceItem.InvoiceItemSubscription as subscription
            LEFT JOIN invoiceItem.ItemColor as itemColor LEFT JOIN invoiceItem.ItemSize as itemSize LEFT JOIN movement.Store as store
            LEFT JOIN invoice.Representative as representative LEFT JOIN invoice.CustomerSupplier as customer
            WHERE invoice.IsPost = :isPost AND subscription.SubscriptionFromDate <= :to AND COALESCE(subscription.SubscriptionToDate, :to) >= :from
            AND (invoice.Kind = :kind OR 1 = :allKinds) AND (invoice.Type = :type OR 1 = :allTypes)
            AND (invoice.Number BETWEEN :fromCode AND :toCode OR 1 = :allCodes) AND (movement.Item.Id = :itemId OR 1 = :allItems)
            AND COALESCE(invoice.BookNumber, '') LIKE :bookNumber AND invoice.Code LIKE :code
            AND (itemColor.Id = :colorId OR 1 = :allColors) AND (itemSize.Id = :sizeId OR 1 = :allSizes) AND (store.Id = :storeId OR 1 = :allStores)
            AND (representative.Id = :representativeId OR 1 = :allRepresentatives) AND (customer.Id = :customerId OR 1 = :allCustomers)
            AND (invoice.InvoiceProperty.Id = :propertyId OR 1 = :allProperties)
            ORDER BY invoice.InvoiceDate, invoice.Code, invoiceItem.ItemSequence", new()
        {
            ("isPost", true), ("from", from), ("to", to),
            ("kind", kind ?? default), ("allKinds", kind == null ? 1 : 0), ("type", type ?? default), ("allTypes", type == null ? 1 : 0),
            ("fromCode", fromCode), ("toCode", toCode), ("allCodes", toCode <= 0 ? 1 : 0), ("itemId", item?.Id ?? Guid.Empty), ("allItems", item == null ? 1 : 0),
            ("bookNumber", "%" + bookNumber + "%"), ("code", "%" + code + "%"),
            ("colorId", itemColor?.Id ?? Guid.Empty), ("allColors", itemColor == null ? 1 : 0), ("sizeId", itemSize?.Id ?? Guid.Empty), ("allSizes", itemSize == null ? 1 : 0),
            ("storeId", store ?? Guid.Empty), ("allStores", store == null ? 1 : 0),
            ("representativeId", representativeId), ("allRepresentatives", representativeId == Guid.Empty ? 1 : 0),
            ("customerId", customerSupplier?.Id ?? Guid.Empty), ("allCustomers", customerSupplier == null ? 1 : 0),
            ("propertyId", invoiceProperty?.Id ?? Guid.Empty), ("allProperties", invoiceProperty == null ? 1 : 0)
        });
    }
}
