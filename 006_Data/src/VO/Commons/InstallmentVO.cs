/*
 * Stores one dated payment line of an invoice, maintenance contract or lease, with an amount, a
 * cash-up status and an optional voucher link.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons
{
    /// <summary>
    /// One scheduled payment of an invoice, a maintenance contract or a lease; the receipt
    /// voucher that collects it is linked when it is paid.
    /// </summary>
    [Audited]
    public class InstallmentVO : AppBaseEntityWithCode
    {
        /// <summary>The document an installment listing is for.</summary>
        public enum InstallmentTypes
        {
            /// <summary>
            /// Values are set explicitly, so reordering the members does not change the number each
            /// carries.
            /// </summary>
            Invoice = 0,
            MaintenanceContract = 1,
            Lease = 2
        }

        public virtual int ItemSequence { get; set; }
        /// <summary>
        /// Defaults to the moment the object is created, so a new installment left undated gets
        /// that date and time.
        /// </summary>
        public virtual DateTime Date { get; set; } = DateTime.Now;
        public virtual decimal Amount { get; set; }
        public virtual string Note { get; set; }
        public virtual SearchParameterVO.CashedUp Status { get; set; }
        /// <summary>
        /// Worked out from Status on each read and absent from InstallmentMap, so it is never
        /// stored.
        /// </summary>
        public virtual string StatusDescription => DAO.Commons.DataHelper.GetDescriptionResource(Status);
        public virtual InvoiceVO Invoice { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual VoucherVO Voucher { get; set; }
    }

    public class InstallmentMap : EntityWithNameAndUserEditedCreatedDateMapping<InstallmentVO>
    {
        public InstallmentMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.ItemSequence);
            Map(e => e.Date);
            Map(e => e.Amount);
            Map(e => e.Note);
            Map(e => e.Status);
            References(e => e.Invoice, "Invoice").Cascade.None();
            References(e => e.MaintenanceContract, "MaintenanceContract").Cascade.None();
            References(e => e.Lease, "Lease").Cascade.None();
            // No reference cascades, so the invoice, contract, lease and voucher must each be
            // saved on their own.
            References(e => e.Voucher, "Voucher").Cascade.None();
        }
    }
}
