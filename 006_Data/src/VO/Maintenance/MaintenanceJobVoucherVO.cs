/*
 * Maps a link between a maintenance job and a voucher. Both keys are required, and the job key is
 * indexed, the column the job's inverse voucher collection is keyed on.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.Maintenance
{
    /// <summary>Links a voucher to the maintenance job it was made for.</summary>
    public class MaintenanceJobVoucherVO : AppBaseEntity
    {
        public virtual MaintenanceJobVO MaintenanceJob { get; set; }
        public virtual VoucherVO Voucher { get; set; }
    }
    public class MaintenanceJobVoucherMap : EntityWithIdMapping<MaintenanceJobVoucherVO>
    {
        public MaintenanceJobVoucherMap()
        {
            References(x => x.MaintenanceJob, "MaintenanceJob").Not.Nullable().Index("MaintenanceJobVoucher");
            References(x => x.Voucher, "Voucher").Not.Nullable();
        }
    }
}
