/*
 * Links a maintenance contract to one order as an audited join row, mapped with a non-strict
 * read-write cache.
 */
using Data.Mapping;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractOrderVO : AppBaseEntity
    {
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual OrderVO MaintenanceOrder { get; set; }
    }

    public class MaintenanceContractOrderMap : EntityWithIdMapping<MaintenanceContractOrderVO>
    {

        public MaintenanceContractOrderMap()
        {

            Cache.NonStrictReadWrite();

            // Both references are required and loaded eagerly with no cascade, so saving the link
            // never saves either side; the contract column is indexed to find a contract's orders.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.None().Not.LazyLoad().Not.Nullable().Index("MaintenanceContractOrder");
            References(x => x.MaintenanceOrder, "MaintenanceOrder").Cascade.None().Not.LazyLoad().Not.Nullable();

        }

    }
}
