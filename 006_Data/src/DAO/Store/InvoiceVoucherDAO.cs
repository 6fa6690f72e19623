using System.Collections;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;

namespace Data.DAO.Store;

/// <summary>
/// The payments of invoices: the rows linking a voucher to the invoices it pays, what each invoice
/// has been paid and returned, and the payment reports. A payment counts while its voucher is not
/// deleted; the net total of an invoice is its total less its discount.
/// </summary>
public class InvoiceVoucherDAO : RepositoryBase
{
    const string NetTotal = "(invoice.InvoiceTotal - invoice.DiscountedMoney)";

    public Task<decimal> getAmountPaid(Guid invoiceId) => getAmountPaidExceptFor(invoiceId, Guid.Empty);

    /// <summary>What the invoice has been paid by vouchers other than the given one.</summary>
    public async Task<decimal> getAmountPaidExceptFor(Guid invoiceId, Guid voucherId)
    {
        return await Session.CreateQuery(@"
            SELECT SUM(invoiceVoucher.AmountPaid) FROM InvoiceVoucherVO as invoiceVoucher
            WHERE invoiceVoucher.Invoice.Id = :invoiceId AND invoiceVoucher.Voucher.Id <> :voucherId AND invoiceVoucher.Voucher.IsDeleted = :isDeleted")
            .SetParameter("invoiceId", invoiceId)
            .SetParameter("voucherId", voucherId)
            .SetParameter("isDeleted", false)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    /// <summary>The total of the posted return rows made from the invoice's rows.</summary>
    public async Task<decimal> getReturnTotalNetBy(Guid invoiceId)
    {
        return await Session.CreateQuery(@"
            SELECT SUM(itemReturn.InvoiceItem.Total) FROM InvoiceItemReturnVO as itemReturn
            WHERE itemReturn.InvoiceItemSource.Invoice.Id = :invoiceId AND itemReturn.InvoiceItem.Invoice.IsPost = :isPost")
            .SetParameter("invoiceId", invoiceId)
            .SetParameter("isPost", true)
            .UniqueResultAsync<decimal?>() ?? 0;
    }

    /// <summary>Fills what the row's invoice was paid before and what of it was returned.</summary>
    public async Task getAmountPaid_ReturnTotalNet(InvoiceVoucherVO invoiceVoucher)
    {
        invoiceVoucher.AmountPrevious = await getAmountPaidExceptFor(invoiceVoucher.Invoice.Id, invoiceVoucher.Voucher?.Id ?? Guid.Empty);
        invoiceVoucher.ReturnTotalNet = await getReturnTotalNetBy(invoiceVoucher.Invoice.Id);
    }

    /// <summary>Two result sets for the invoices: rows of invoice id and amount paid, then of invoice id and return total.</summary>
    public async Task<IList> getAmountPaid_ReturnTotalNetBy(List<Guid> invoiceIds)
    {
        var ids = invoiceIds.DefaultIfEmpty(Guid.Empty).ToList();
        var paid = await Session.CreateQuery(@"
            SELECT invoiceVoucher.Invoice.Id, SUM(invoiceVoucher.AmountPaid) FROM InvoiceVoucherVO as invoiceVoucher
            WHERE invoiceVoucher.Invoice.Id IN (:ids) AND invoiceVoucher.Voucher.IsDeleted = :isDeleted
            GROUP BY invoiceVoucher.Invoice.Id")
            .SetParameterList("ids", ids).SetParameter("isDeleted", false)
            .ListAsync();
        var returned = await Session.CreateQuery(@"
            SELECT itemReturn.InvoiceItemSource.Invoice.Id, SUM(itemReturn.InvoiceItem.Total) FROM InvoiceItemReturnVO as itemReturn
            WHERE itemReturn.InvoiceItemSource.Invoice.Id IN (:ids) AND itemReturn.InvoiceItem.Invoice.IsPost = :isPost
            GROUP BY itemReturn.InvoiceItemSource.Invoice.Id")
            .SetParameterList("ids", ids).SetParameter("isPost", true)
            .ListAsync();
        return new List<IList> { paid, returned };
    }

    /// <summary>Rows of invoice id, net total and amount paid, leaving out the given payment rows.</summary>
    public async Task<IList> getInvoicesAmountPaid(IList<Guid> invoiceIds, IList<Guid> exceptInvoiceVoucherIds)
    {
        if (invoiceIds == null || invoiceIds.Count == 0)
            return null;
        return await Session.CreateQuery($@"
            SELECT invoice.Id, {NetTotal},
                   (SELECT COALESCE(SUM(invoiceVoucher.AmountPaid), 0) FROM InvoiceVoucherVO as invoiceVoucher
                    WHERE invoiceVoucher.Invoice.Id = invoice.Id AND invoiceVoucher.Voucher.IsDeleted = :isDeleted AND invoiceVoucher.Id NOT IN (:except))
            FROM InvoiceVO as invoice WHERE invoice.Id IN (:ids)")
            .SetParameterList("ids", invoiceIds)
            .SetParameterList("except", (exceptInvoiceVoucherIds ?? new List<Guid>()).DefaultIfEmpty(Guid.Empty).ToList())
            .SetParameter("isDeleted", false)
            .ListAsync();
    }

    public async Task SetInvoiceStatus(Dictionary<Guid, InvoiceVO.PaymentStatuses> statuses)
    {
        await ExecuteUpdateWithSessionAsync(async (session, ct) =>
        {
            foreach (var (invoiceId, status) in statuses)
                await session.CreateQuery("UPDATE InvoiceVO SET PaymentStatus = :status WHERE Id = :id")
                    .SetParameter("status", status).SetParameter("id", invoiceId).ExecuteUpdateAsync(ct);
            return true;
        });
    }

    /// <summary>
    /// Rows of the invoice's payments: row id and amount; invoice id and net total; voucher id,
    /// code, date, deleted and posted flags; the row's note, the voucher kind and the row's reference.
    /// </summary>
    public async Task<IList> GetInvoiceVouchersBy(Guid invoiceId)
    {
        return await Session.CreateQuery($@"
            SELECT invoiceVoucher.Id, invoiceVoucher.AmountPaid, invoice.Id, {NetTotal},
                   voucher.Id, voucher.Code, voucher.VoucherDate, voucher.IsDeleted, voucher.IsPost,
                   invoiceVoucher.Note, voucher.VoucherKind, invoiceVoucher.Reference
            FROM InvoiceVoucherVO as invoiceVoucher JOIN invoiceVoucher.Invoice as invoice JOIN invoiceVoucher.Voucher as voucher
            WHERE invoice.Id = :invoiceId ORDER BY voucher.VoucherDate")
            .SetParameter("invoiceId", invoiceId)
            .ListAsync();
    }

    public async Task<IList<InvoiceItemVoucherVO>> getInvoiceItemVoucherBy(Guid invoiceVoucherId)
    {
        return await Session.CreateQuery("FROM InvoiceItemVoucherVO as row JOIN FETCH row.InvoiceItem WHERE row.InvoiceVoucher.Id = :id")
            .SetParameter("id", invoiceVoucherId)
            .ListAsync<InvoiceItemVoucherVO>();
    }

    /// <summary>
    /// Fills the list with the payment rows a voucher can hold for the customer: the rows it
    /// already holds, then a new row for each other posted invoice of the customer (a receipt
    /// takes sales, a payment purchases) that is still owed, or only for the given invoice. Each
    /// row has what was paid before by other vouchers and what is left.
    /// </summary>
    public async Task GetInvoiceVoucherObjectsBy(List<InvoiceVoucherVO> list, Guid voucherId, AccountVO account, CustomerSupplierVO customerSupplier,
        VoucherVO.VoucherKinds voucherKind, InvoiceVO invoice, BranchVO branch)
    {
        var held = await Session.CreateQuery(@"
            FROM InvoiceVoucherVO as invoiceVoucher JOIN FETCH invoiceVoucher.Invoice JOIN FETCH invoiceVoucher.Voucher
            WHERE invoiceVoucher.Voucher.Id = :voucherId")
            .SetParameter("voucherId", voucherId)
            .ListAsync<InvoiceVoucherVO>();
        var kind = voucherKind == VoucherVO.VoucherKinds.Payment ? InvoiceVO.Kinds.Purchase : InvoiceVO.Kinds.Sale;
        var invoices = await Session.CreateQuery(@"
            FROM InvoiceVO as invoice
            WHERE invoice.IsPost = :isPost AND invoice.IsDeleted = :isDeleted AND invoice.CustomerSupplier.Id = :customerId
            AND (invoice.Id = :invoiceId OR (1 = :anyInvoice AND invoice.Kind = :kind))
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches)
            ORDER BY invoice.Number")
            .SetParameter("isPost", true).SetParameter("isDeleted", false)
            .SetParameter("customerId", customerSupplier.Id)
            .SetParameter("invoiceId", invoice?.Id ?? Guid.Empty).SetParameter("anyInvoice", invoice == null ? 1 : 0)
            .SetParameter("kind", kind)
            .SetParameter("branchId", branch?.Id ?? Guid.Empty).SetParameter("allBranches", branch == null ? 1 : 0)
            .ListAsync<InvoiceVO>();
        foreach (var row in held.Where(o => invoice == null || o.Invoice.Id == invoice.Id))
        {
            row.AmountPrevious = await getAmountPaidExceptFor(row.Invoice.Id, voucherId);
            row.AmountLeft = row.Invoice.InvoiceTotalNet - row.AmountPrevious - row.AmountPaid;
            list.Add(row);
        }
        foreach (var owed in invoices.Where(o => list.All(row => row.Invoice.Id != o.Id)))
        {
            var previous = await getAmountPaidExceptFor(owed.Id, voucherId);
            if (owed.InvoiceTotalNet - previous <= 0 && invoice == null)
                continue;
            list.Add(new InvoiceVoucherVO { Invoice = owed, AmountPrevious = previous, AmountLeft = owed.InvoiceTotalNet - previous });
        }
    }

    /// <summary>The invoice conditions the payment reports share; the invoice is aliased invoice.</summary>
    private static (string Where, List<(string Name, object Value)> Parameters) Filter(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to,
        InvoiceVO.Kinds? kind, BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note,
        InvoiceVO.PaymentStatuses? paymentStatus)
    {
        var date = dateSearch == InvoiceVoucherVO.DateSearch.DueDate ? "invoice.DueDate" : "invoice.InvoiceDate";
        var kinds = kind switch
        {
            InvoiceVO.Kinds.Sale_ReturnSale => new[] { InvoiceVO.Kinds.Sale, InvoiceVO.Kinds.ReturnSale },
            InvoiceVO.Kinds.Purchase_ReturnPurchase => new[] { InvoiceVO.Kinds.Purchase, InvoiceVO.Kinds.ReturnPurchase },
            null => Enum.GetValues<InvoiceVO.Kinds>(),
            _ => new[] { kind.Value }
        };
        return ($@"invoice.IsPost = :isPost AND invoice.IsDeleted = :isDeleted AND {date} BETWEEN :from AND :to AND invoice.Kind IN (:kinds)
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches) AND (invoice.Currency.Id = :currencyId OR 1 = :allCurrencies)
            AND (invoice.CostCenter.Id = :costCenterId OR 1 = :allCostCenters)
            AND COALESCE(invoice.ClientName, '') LIKE :clientName AND COALESCE(invoice.BookNumber, '') LIKE :bookNumber
            AND COALESCE(invoice.Document, '') LIKE :document AND COALESCE(invoice.Note, '') LIKE :note
            AND (invoice.PaymentStatus = :paymentStatus OR 1 = :allStatuses)",
            new()
            {
                ("isPost", true), ("isDeleted", false), ("from", from), ("to", to), ("kinds", kinds),
                ("branchId", branch?.Id ?? Guid.Empty), ("allBranches", branch == null ? 1 : 0),
                ("currencyId", currency ?? Guid.Empty), ("allCurrencies", currency == null ? 1 : 0),
                ("costCenterId", costCenter?.Id ?? Guid.Empty), ("allCostCenters", costCenter == null ? 1 : 0),
                ("clientName", "%" + clientName + "%"), ("bookNumber", "%" + bookNumber + "%"), ("document", "%" + document + "%"), ("note", "%" + note + "%"),
                ("paymentStatus", paymentStatus ?? default), ("allStatuses", paymentStatus == null ? 1 : 0)
            });
    }

    /// <summary>
    /// Rows of the payments of the invoices: row id, amount paid and left; voucher id, code, total,
    /// date, kind and type; invoice id, due date, date, code, client, kind, payment status, total,
    /// discount and amount paid.
    /// </summary>
    public Task<IList> GetInvoiceVouchersReportBy(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
        BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, InvoiceVO.PaymentStatuses? paymentStatus)
    {
        var (where, parameters) = Filter(dateSearch, from, to, kind, branch, currency, costCenter, clientName, bookNumber, document, note, paymentStatus);
        return RunHQLAsync($@"
            SELECT invoiceVoucher.Id, invoiceVoucher.AmountPaid, invoiceVoucher.AmountLeft,
                   voucher.Id, voucher.Code, voucher.LocalTotal, voucher.VoucherDate, voucher.VoucherKind, voucher.VoucherType,
                   invoice.Id, invoice.DueDate, invoice.InvoiceDate, invoice.Code, invoice.ClientName, invoice.Kind, invoice.PaymentStatus,
                   invoice.InvoiceTotal, invoice.DiscountedMoney, invoiceVoucher.AmountPaid
            FROM InvoiceVoucherVO as invoiceVoucher JOIN invoiceVoucher.Invoice as invoice JOIN invoiceVoucher.Voucher as voucher
            WHERE voucher.IsDeleted = :isDeleted AND {where}
            ORDER BY invoice.InvoiceDate, voucher.VoucherDate", parameters);
    }

    /// <summary>
    /// One result set an aging period (countPeriod periods of daysPeriodAging days back from the
    /// end of the range, then one for all older): rows of invoice id, due date, date, code,
    /// client, kind, payment status, total, discount and amount paid, of the invoices still owed.
    /// </summary>
    public async Task<IList> GetInvoiceVouchersAgingReportBy(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
        BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, InvoiceVO.PaymentStatuses? paymentStatus,
        int daysPeriodAging, int countPeriod, RepresentativeVO representative)
    {
        var date = dateSearch == InvoiceVoucherVO.DateSearch.DueDate ? "invoice.DueDate" : "invoice.InvoiceDate";
        var periods = new List<IList>();
        for (int period = 0; period <= countPeriod; period++)
        {
            var newest = to.Date.AddDays(-daysPeriodAging * period);
            var oldest = period == countPeriod ? from : to.Date.AddDays(-daysPeriodAging * (period + 1) + 1);
            var (where, parameters) = Filter(dateSearch, oldest, newest.AddDays(1).AddTicks(-1), kind, branch, currency, costCenter, clientName, bookNumber, document, note, paymentStatus);
            parameters.Add(("representativeId", representative?.Id ?? Guid.Empty));
            parameters.Add(("allRepresentatives", representative == null ? 1 : 0));
            periods.Add(await RunHQLAsync($@"
                SELECT invoice.Id, invoice.DueDate, invoice.InvoiceDate, invoice.Code, invoice.ClientName, invoice.Kind, invoice.PaymentStatus,
                       invoice.InvoiceTotal, invoice.DiscountedMoney,
                       (SELECT COALESCE(SUM(invoiceVoucher.AmountPaid), 0) FROM InvoiceVoucherVO as invoiceVoucher
                        WHERE invoiceVoucher.Invoice.Id = invoice.Id AND invoiceVoucher.Voucher.IsDeleted = :isDeleted)
                FROM InvoiceVO as invoice
                WHERE {where} AND (invoice.Representative.Id = :representativeId OR 1 = :allRepresentatives)
                AND invoice.PaymentStatus <> :completely
                ORDER BY {date}", parameters.Append(("completely", (object)InvoiceVO.PaymentStatuses.Completely)).ToList()));
        }
        return periods;
    }

    /// <summary>
    /// The payment summary: rows of the invoices (id, special number, document, due date, date,
    /// code, client, kind, payment status, net total, property name, amount paid, tax, return
    /// total; cost centre, representative and branch code and names; the customer's id, code,
    /// names, addresses, web site, tax number and parent), then, for a voucher kind, rows of that
    /// kind's vouchers to the customers (id, code, date, special number, book number, kind, note,
    /// amount, then the same customer columns).
    /// </summary>
    public async Task<IList<IList>> GetInvoicePaymentSummary(InvoiceVoucherVO.DateSearch dateSearch, DateTime from, DateTime to, InvoiceVO.Kinds? kind,
        BranchVO branch, Guid? currency, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note,
        InvoiceVO.PaymentStatuses? paymentStatus, InvoiceVO.PaymentStatusReport? secondPaymentStatus, IList<Guid> userIds,
        InvoiceVO.ReturnInvoiceViews returnInvoiceView, CustomerSupplierVO customerSupplier, VoucherVO.VoucherKinds? voucherKind)
    {
        var (where, parameters) = Filter(dateSearch, from, to, kind, branch, currency, costCenter, clientName, bookNumber, document, note, paymentStatus);
        parameters.Add(("customerId", customerSupplier?.Id ?? Guid.Empty));
        parameters.Add(("allCustomers", customerSupplier == null ? 1 : 0));
        parameters.Add(("userIds", (userIds ?? new List<Guid>()).DefaultIfEmpty(Guid.Empty).ToList()));
        parameters.Add(("allUsers", userIds == null || userIds.Count == 0 ? 1 : 0));
        const string customerColumns = @"customer.Id, customer.Code, customer.LocalName, customer.EnglishName, customer.HomeAdrees, customer.WorkAdrees,
                   customer.WebSite, customer.TaxNumber, parent.Id, parent.LocalName, parent.EnglishName";
        var paid = @"(SELECT COALESCE(SUM(invoiceVoucher.AmountPaid), 0) FROM InvoiceVoucherVO as invoiceVoucher
                      WHERE invoiceVoucher.Invoice.Id = invoice.Id AND invoiceVoucher.Voucher.IsDeleted = :isDeleted)";
        var returned = @"(SELECT COALESCE(SUM(itemReturn.InvoiceItem.Total), 0) FROM InvoiceItemReturnVO as itemReturn
                          WHERE itemReturn.InvoiceItemSource.Invoice.Id = invoice.Id)";
        var invoices = await RunHQLAsync($@"
            SELECT invoice.Id, invoice.SpecialNumber, invoice.Document, invoice.DueDate, invoice.InvoiceDate, invoice.Code, invoice.ClientName,
                   invoice.Kind, invoice.PaymentStatus, {NetTotal}, property.LocalName, {paid}, invoice.InvoiceTaxTotal, {returned},
                   costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
                   representative.Code, representative.LocalName, representative.EnglishName,
                   branch.Code, branch.LocalName, branch.EnglishName, {customerColumns}
            FROM InvoiceVO as invoice JOIN invoice.InvoiceProperty as property
            LEFT JOIN invoice.CostCenter as costCenter LEFT JOIN invoice.Representative as representative LEFT JOIN invoice.Branch as branch
            LEFT JOIN invoice.CustomerSupplier as customer LEFT JOIN customer.Parent as parent LEFT JOIN invoice.UserEdited as userEdited
            WHERE {where} AND (customer.Id = :customerId OR 1 = :allCustomers) AND (userEdited.Id IN (:userIds) OR 1 = :allUsers)
            ORDER BY invoice.InvoiceDate", parameters);
        var lists = new List<IList> { invoices };
        if (voucherKind == null)
            return lists;
        lists.Add(await RunHQLAsync($@"
            SELECT voucher.Id, voucher.Code, voucher.VoucherDate, voucher.SpecialNumber, voucher.BookNumber, voucher.VoucherKind, voucher.Note,
                   SUM(voucherItem.LocalDebit + voucherItem.LocalCredit), {customerColumns}
            FROM VoucherItemVO as voucherItem JOIN voucherItem.VoucherMain as voucher JOIN voucherItem.CustomerSupplier as customer LEFT JOIN customer.Parent as parent
            WHERE voucher.VoucherKind = :voucherKind AND voucher.IsDeleted = :isDeleted AND voucher.VoucherDate BETWEEN :from AND :to
            AND (customer.Id = :customerId OR 1 = :allCustomers)
            GROUP BY voucher.Id, voucher.Code, voucher.VoucherDate, voucher.SpecialNumber, voucher.BookNumber, voucher.VoucherKind, voucher.Note, {customerColumns}",
            new() { ("voucherKind", voucherKind.Value), ("isDeleted", false), ("from", from), ("to", to),
                    ("customerId", customerSupplier?.Id ?? Guid.Empty), ("allCustomers", customerSupplier == null ? 1 : 0) }));
        return lists;
    }
}
