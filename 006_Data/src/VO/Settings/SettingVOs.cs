using System;
using Data.Mapping;

namespace Data.VO.Settings
{
    /// <summary>The contract screen's settings.</summary>
    public class ContractSettingVO : AppBaseEntity
    {
    }

    public class ContractSettingMap : EntityWithUserEditedMapping<ContractSettingVO>
    {
    }

    /// <summary>An entity whose deletion asks for a reason while active.</summary>
    public class EntityDeletedReasonVO : AppBaseEntity
    {
        public virtual string EntityName { get; set; }
        public virtual bool IsActive { get; set; }
    }

    public class EntityDeletedReasonMap : EntityWithNameMapping<EntityDeletedReasonVO>
    {
        public EntityDeletedReasonMap()
        {
            Map(e => e.EntityName);
            Map(e => e.IsActive);
        }
    }

    /// <summary>The manufacturing screens' settings.</summary>
    public class ManufacturingSettingVO : AppBaseEntity
    {
    }

    public class ManufacturingSettingMap : EntityWithUserEditedMapping<ManufacturingSettingVO>
    {
    }

    /// <summary>Whether the company is taxable and the date up to which transactions are locked.</summary>
    public class TaxSettingVO : AppBaseEntity
    {
        public virtual bool TaxEnable { get; set; }
        public virtual DateTime LockTransactions { get; set; }
    }

    public class TaxSettingMap : EntityWithUserEditedMapping<TaxSettingVO>
    {
        public TaxSettingMap()
        {
            Map(e => e.TaxEnable);
            Map(e => e.LockTransactions);
        }
    }

    /// <summary>A Hijri year and where it falls in the Gregorian calendar.</summary>
    public class HijriYearVO : AppBaseEntity
    {
        public virtual int HijriYear { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
    }

    public class HijriYearMap : EntityWithIdMapping<HijriYearVO>
    {
        public HijriYearMap()
        {
            Map(e => e.HijriYear).Unique();
            Map(e => e.StartDate);
            Map(e => e.EndDate);
        }
    }

    /// <summary>Whether vouchers post on saving and how duplicated numbers are handled.</summary>
    public class VoucherSettingsVO : AppBaseEntity
    {
        public virtual bool IsPost { get; set; }
        public virtual bool NewGlNumberIfDoublicated { get; set; }
    }

    public class VoucherSettingsMap : EntityWithUserEditedMapping<VoucherSettingsVO>
    {
        public VoucherSettingsMap()
        {
            Map(e => e.IsPost);
            Map(e => e.NewGlNumberIfDoublicated);
        }
    }
}
