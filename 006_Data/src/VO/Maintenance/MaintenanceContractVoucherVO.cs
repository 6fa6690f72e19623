/*
 * Records a link between one maintenance contract and one voucher, and maps it for NHibernate with
 * a non-strict read-write second-level cache.
 */
using Data.Mapping;
using Data.VO.Accounts;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Data.VO.Maintenance
{
    [Audited]
    public class MaintenanceContractVoucherVO : AppBaseEntity
    {
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual VoucherVO MaintenanceVoucher { get; set; }
    }
    public class MaintenanceContractVoucherMap : EntityWithIdMapping<MaintenanceContractVoucherVO>
    {
        public MaintenanceContractVoucherMap()
        {
            Cache.NonStrictReadWrite();
            // Both references are required, loaded eagerly and cascade on merge; the contract
            // column is indexed so a contract's voucher links can be looked up.
            References(x => x.MaintenanceContract, "MaintenanceContract").Cascade.Merge().Not.LazyLoad().Not.Nullable().Index("MaintenanceContractVoucher");
            References(x => x.MaintenanceVoucher, "MaintenanceVoucher").Cascade.Merge().Not.LazyLoad().Not.Nullable();
        }
    }
}
