/*
 * Links an invoice to a maintenance job, optionally to one of that job's stages, and records which
 * party the invoice is for.
 */
using Data.Mapping;
using Data.VO.Store;
using System;
using System.Linq;
using System.Linq.Expressions;
using static Data.VO.Maintenance.MaintenanceContractVO;

namespace Data.VO.Maintenance
{
    public class MaintenanceJobInvoiceVO : AppBaseEntity
    {
        public enum InvoiceFors
        {
            Customer,
            Insurance,
            /// <summary>A purchase invoice of the job's own costs, linked to the job.</summary>
            Job
        }
        public virtual InvoiceFors InvoiceFor { get; set; }
        public virtual MaintenanceJobVO MaintenanceJob { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual MaintenanceJobStageVO MaintenanceJobStage { get; set; }
    }
    public class MaintenanceJobInvoiceMap : EntityWithNameAndUserEditedMapping<MaintenanceJobInvoiceVO>
    {
        public MaintenanceJobInvoiceMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.InvoiceFor);
            // The job and the invoice are both required and each has its own index, so invoices
            // can be found by job and jobs by invoice; the invoice is loaded eagerly with a join.
            References(x => x.MaintenanceJob, "MaintenanceJob").Index("MaintenanceJobInvoice_MaintenanceJob").Not.Nullable().Cascade.None();
            References(x => x.MaintenanceJobStage, "MaintenanceJobStage").Cascade.None();
            References(e => e.Invoice, "Invoice").Index("MaintenanceJobInvoice_Invoice").Not.Nullable().Not.LazyLoad().Fetch.Join();


        }
    }
}
