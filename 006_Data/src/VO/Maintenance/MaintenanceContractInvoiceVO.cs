/*
 * Links a maintenance contract to one invoice as an audited join row, mapped with a non-strict
 * read-write cache.
 */
using Data.Mapping;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractInvoiceVO : AppBaseEntity
    {
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual InvoiceVO MaintenanceInvoice { get; set; }
    }

    public class MaintenanceContractInvoiceMap : EntityWithIdMapping<MaintenanceContractInvoiceVO>
    {

        public MaintenanceContractInvoiceMap()
        {

            Cache.NonStrictReadWrite();

            // Both sides are required and loaded eagerly; merges cascade to the contract but not
            // to the invoice, and the contract column is indexed to find a contract's invoices.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.Merge().Not.LazyLoad().Not.Nullable().Index("MaintenanceContractInvoice");
            References(x => x.MaintenanceInvoice, "MaintenanceInvoice").Cascade.None().Not.LazyLoad().Not.Nullable();

        }

    }
}
