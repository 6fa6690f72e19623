using Data.VO.Commons;
using Data.VO.Store;
using NHibernate;
using NHibernate.Envers;
using NHibernate.Envers.Query;

namespace Data.DAO.Store;

/// <summary>The invoice queries of the invoice screen: paging through a property, returns, costing-sheet links and revisions.</summary>
public partial class InvoiceDAO
{
    /// <summary>The invoice alone, without the accounts and settings the full read fetches; null when none has the id.</summary>
    public async Task<InvoiceVO> GetInvoiceBy_Light(Guid invoiceId) => await Session.GetAsync<InvoiceVO>(invoiceId);

    /// <summary>The invoice of the same property with the next higher (lower) number; null at the end.</summary>
    public Task<InvoiceVO> GetNextInvoice(InvoiceVO invoice) => GetNeighbourInvoice(invoice, "MIN", ">");

    public Task<InvoiceVO> GetPreviousInvoice(InvoiceVO invoice) => GetNeighbourInvoice(invoice, "MAX", "<");

    private async Task<InvoiceVO> GetNeighbourInvoice(InvoiceVO invoice, string aggregate, string comparison)
    {
        var number = await Session.CreateQuery($"SELECT {aggregate}(invoice.Number) FROM InvoiceVO as invoice WHERE invoice.InvoiceProperty.Id = :propertyId AND invoice.Number {comparison} :number")
            .SetParameter("propertyId", invoice.InvoiceProperty.Id)
            .SetParameter("number", invoice.Number)
            .UniqueResultAsync<int?>();
        return number == null ? null : await GetInvoiceBy(null, number.Value, invoice.InvoiceProperty.Id);
    }

    /// <summary>The rows (with their invoices) that the rows of the return invoice were returned from.</summary>
    public async Task<IList<InvoiceItemVO>> GetInvoicesFromReturnById(Guid invoiceId)
    {
        return await Session.CreateQuery(@"
            SELECT DISTINCT source FROM InvoiceItemReturnVO as invoiceItemReturn
            JOIN invoiceItemReturn.InvoiceItemSource as source
            JOIN FETCH source.Invoice
            LEFT JOIN FETCH source.Item
            WHERE invoiceItemReturn.InvoiceItem.Invoice.Id = :invoiceId")
            .SetParameter("invoiceId", invoiceId)
            .ListAsync<InvoiceItemVO>();
    }

    /// <summary>
    /// The posted purchase invoices of the period and branch (every branch for an empty id) with a
    /// row of the item that is not yet fully linked to sales, with their rows.
    /// </summary>
    public async Task<IList<InvoiceVO>> GetPurchaseInvoicesForCostLink(DateTime fromDate, DateTime toDate, Guid branchId, ItemVO item)
    {
        return await Session.CreateQuery(@"
            SELECT DISTINCT invoice FROM InvoiceVO as invoice
            LEFT JOIN FETCH invoice.InvoiceItems
            WHERE invoice.Kind = :kind AND invoice.IsPost = :isPost
            AND invoice.InvoiceDate BETWEEN :fromDate AND :toDate
            AND (invoice.Branch.Id = :branchId OR 1 = :allBranches)
            AND EXISTS (SELECT invoiceItem.Id FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Invoice.Id = invoice.Id
                AND invoiceItem.Item.Id = :itemId AND invoiceItem.CostingSheetStatus <> :fully)")
            .SetParameter("kind", InvoiceVO.Kinds.Purchase)
            .SetParameter("isPost", true)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("branchId", branchId)
            .SetParameter("allBranches", branchId == Guid.Empty ? 1 : 0)
            .SetParameter("itemId", item.Id)
            .SetParameter("fully", InvoiceItemVO.CostingSheetStatuses.FullyCostingSheet)
            .ListAsync<InvoiceVO>();
    }

    /// <summary>The rows of the invoice whose item is costed by costing sheet, with their links to purchase rows loaded.</summary>
    public async Task<IList<InvoiceItemVO>> GetCostingSheetItemsForInvoice(Guid invoiceId)
    {
        var rows = await Session.CreateQuery(@"
            FROM InvoiceItemVO as invoiceItem
            JOIN FETCH invoiceItem.Item as item
            WHERE invoiceItem.Invoice.Id = :invoiceId AND item.CostingSheetItem = :yes
            ORDER BY invoiceItem.ItemSequence")
            .SetParameter("invoiceId", invoiceId)
            .SetParameter("yes", CommonVO.ToggleOption.Yes)
            .ListAsync<InvoiceItemVO>();
        foreach (var row in rows)
            await NHibernateUtil.InitializeAsync(row.CostingSheetPurchaseLinks);
        return rows;
    }

    /// <summary>The invoice as each recorded revision holds it, oldest first.</summary>
    public async Task<IList<InvoiceVO>> GetRevisions(Guid id)
    {
        return await Session.Auditer().CreateQuery().ForRevisionsOfEntity(typeof(InvoiceVO), true, true)
            .Add(AuditEntity.Id().Eq(id)).GetResultListAsync<InvoiceVO>();
    }
}
