using Data.Mapping;
using Data.VO.Accounts;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.FixedAsset
{
    /// <summary>
    /// One depreciation run of a fixed asset or an amortization: the amount charged for the days
    /// since the previous run, and the voucher that books it.
    /// </summary>
    [Audited]
    public class DepreciationVO : AppBaseEntity
    {
        public virtual int Number { get; set; }
        public virtual DateTime DepreciationDate { get; set; } = DateTime.Now;
        public virtual decimal DepreciationAmount { get; set; }
        /// <summary>The asset's net amount after this run.</summary>
        public virtual decimal AssetNetAmount { get; set; }
        public virtual int DepreciationDaysNumber { get; set; }
        /// <summary>The run that opens the asset's depreciation.</summary>
        public virtual bool IsFirst { get; set; }
        /// <summary>The entry that carries the depreciation made before the asset was entered.</summary>
        public virtual bool IsPreviousDepreciation { get; set; }
        public virtual VoucherVO.GenerationTypes GenerationType { get; set; }
        public virtual FixedAssetVO FixedAsset { get; set; }
        public virtual AmortizationVO Amortization { get; set; }
        public virtual VoucherVO Voucher { get; set; }
    }

    public class DepreciationMap : EntityWithUserEditedCreatedDateMapping<DepreciationVO>
    {
        public DepreciationMap()
        {
            Map(e => e.Number);
            Map(e => e.DepreciationDate);
            Map(e => e.DepreciationAmount);
            Map(e => e.AssetNetAmount);
            Map(e => e.DepreciationDaysNumber);
            Map(e => e.IsFirst);
            Map(e => e.IsPreviousDepreciation);
            Map(e => e.GenerationType);
            References(e => e.FixedAsset, "FixedAsset").Cascade.None();
            References(e => e.Amortization, "Amortization").Cascade.None();
            References(e => e.Voucher, "Voucher").Cascade.None();
        }
    }
}
