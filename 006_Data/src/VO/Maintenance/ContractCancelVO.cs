/*
 * Records the cancellation of a maintenance contract as an audited entity and maps it with Fluent
 * NHibernate. The map uses a non-strict read-write cache, indexes Code, caps Note at 750
 * characters and keeps Number unique.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;

namespace Data.VO.Maintenance
{
    [Audited]
    public class ContractCancelVO : AppBaseEntity
    {


        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string SpecialNumber { get; set; }
        public virtual string Note { get; set; }
        public virtual DateTime CanceledDate { get; set; }
        public virtual DateTime EventDate { get; set; }

        public virtual MaintenanceContractVO MaintenanceContract { get; set; }


    }

    public class ContractCancelMap : EntityWithUserEditedMapping<ContractCancelVO>
    {

        public ContractCancelMap()
        {
            Cache.NonStrictReadWrite();

            Map(x => x.Code).Index("Code");

            // Two cancellations cannot share a Number; the unique constraint rejects the second at
            // the database.
            Map(x => x.Number).Unique();

            Map(x => x.SpecialNumber);

            Map(x => x.Note).Length(750);

            Map(x => x.CanceledDate);

            Map(x => x.EventDate);

            // Merging a cancellation also merges changes on its contract, and the contract is
            // loaded together with every cancellation instead of on first access.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.Merge().Not.LazyLoad();


        }


    }
}
