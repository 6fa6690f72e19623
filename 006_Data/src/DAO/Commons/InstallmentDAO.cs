/*
 * Loads installments for invoices, maintenance contracts and leases. It can fetch one installment
 * with its voucher, or a due-date list for one kind of document as flat rows. The list joins every
 * possible owner and its customer chain at once, so callers read fixed column positions, with
 * nulls for the kinds not asked for.
 */
using Data.VO.Commons;
using System.Collections;

namespace Data.DAO.Commons
{
    public class InstallmentDAO : RepositoryBase
    {
        /// <summary>
        /// The fetch join loads the voucher in the same query. The result is null when no
        /// installment has the id.
        /// </summary>
        public async Task<InstallmentVO> GetInstallmentById(Guid id)
        {
            return await Session.CreateQuery(@"
            FROM InstallmentVO as installment
            LEFT JOIN FETCH installment.Voucher
            WHERE installment.Id = :id")
                .SetParameter("id", id)
                .UniqueResultAsync<InstallmentVO>();
        }

        /// <summary>
        /// Installments due between the dates, of one kind of document (and of one document when
        /// entityId is given), as rows: 7 installment columns, then the invoice (2), its customer
        /// (4) and the customer's parent (3), the maintenance contract (3), its customer (4) and
        /// parent (3), the lease (2), its tenant (4) and parent (3), then the voucher (2).
        /// </summary>
        public async Task<IList> GetInstallmentListBy(DateTime from, DateTime to, Guid? entityId, InstallmentVO.InstallmentTypes installmentType)
        {
            // Chooses which joined alias must be present. Any type other than Invoice or
            // MaintenanceContract uses lease.
            string document = installmentType switch
            {
                InstallmentVO.InstallmentTypes.Invoice => "invoice",
                InstallmentVO.InstallmentTypes.MaintenanceContract => "maintenance",
                _ => "lease"
            };
            // Every row has 37 columns, so the voucher sits at positions 35 and 36. Installments
            // of other document kinds have a null alias and are excluded by IS NOT NULL. With no
            // entityId, allEntities is 1 and every document of the kind matches. Rows sort by
            // date, then item sequence.
            return await Session.CreateQuery($@"
            SELECT installment.Id, installment.Code, installment.LocalName, installment.EnglishName, installment.Date, installment.Amount, installment.Note
            , invoice.Id, invoice.Code, invoiceCustomer.Id, invoiceCustomer.LocalName, invoiceCustomer.EnglishName, invoiceCustomer.CellPhone
            , invoiceParent.Id, invoiceParent.LocalName, invoiceParent.EnglishName
            , maintenance.Id, maintenance.LocalName, maintenance.EnglishName, maintenanceCustomer.Id, maintenanceCustomer.LocalName, maintenanceCustomer.EnglishName, maintenanceCustomer.CellPhone
            , maintenanceParent.Id, maintenanceParent.LocalName, maintenanceParent.EnglishName
            , lease.Id, lease.Code, tenant.Id, tenant.LocalName, tenant.EnglishName, tenant.CellPhone
            , tenantParent.Id, tenantParent.LocalName, tenantParent.EnglishName
            , voucher.Id, voucher.Code
            FROM InstallmentVO as installment
            LEFT JOIN installment.Invoice as invoice
            LEFT JOIN invoice.CustomerSupplier as invoiceCustomer
            LEFT JOIN invoiceCustomer.Parent as invoiceParent
            LEFT JOIN installment.MaintenanceContract as maintenance
            LEFT JOIN maintenance.Customer as maintenanceCustomer
            LEFT JOIN maintenanceCustomer.Parent as maintenanceParent
            LEFT JOIN installment.Lease as lease
            LEFT JOIN lease.Tenant as tenant
            LEFT JOIN tenant.Parent as tenantParent
            LEFT JOIN installment.Voucher as voucher
            WHERE installment.Date BETWEEN :from AND :to
            AND {document}.Id IS NOT NULL
            AND ({document}.Id = :entityId OR 1 = :allEntities)
            ORDER BY installment.Date, installment.ItemSequence")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .SetParameter("entityId", entityId ?? Guid.Empty)
                .SetParameter("allEntities", entityId.HasValue ? 0 : 1)
                .ListAsync();
        }
    }
}
