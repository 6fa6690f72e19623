using System;
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;

namespace Data.VO.Commons
{
    /// <summary>One dated payment of a lease, maintenance contract or invoice, and the voucher that paid it.</summary>
    public class InstallmentVO : AppBaseEntityWithCode
    {
        public enum InstallmentTypes { Lease, MaintenanceContract, Invoice }

        public virtual int ItemSequence { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string Note { get; set; }
        public virtual SearchParameterVO.CashedUp Status { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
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
            References(e => e.Lease, "Lease").Cascade.None();
            References(e => e.MaintenanceContract, "MaintenanceContract").Cascade.None();
            References(e => e.Invoice, "Invoice").Cascade.None();
            References(e => e.Voucher, "Voucher").Cascade.None();
        }
    }
}
