/*
 * Stores a free-text condition note for one maintenance contract, audited through Envers and
 * mapped with a non-strict read-write cache.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractConditionVO : AppBaseEntity
    {
        public virtual string Note { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }


    }

    public class MaintenanceContractConditionMap : EntityWithIdMapping<MaintenanceContractConditionVO>
    {

        public MaintenanceContractConditionMap()
        {

            Cache.NonStrictReadWrite();

            Map(e => e.Note).Length(750);

            // Every condition must name a contract, and saving a condition never cascades any
            // change to that contract.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.None().Not.Nullable();


        }

    }
}
