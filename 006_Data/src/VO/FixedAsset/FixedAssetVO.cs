using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.FixedAsset
{
    /// <summary>
    /// A fixed asset (or a group of them, for a Main node) that depreciates by a yearly
    /// percentage from its purchase amount.
    /// </summary>
    [Audited]
    public class FixedAssetVO : AppBaseEntityWithCode
    {
        public enum NodeTypes
        {
            Main = 0,
            Sub = 1
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DepreciationMethods
        {
            [DescriptionResourceKey("FixedAssetVODepreciationMethods_StraightLineBasis")] Straightline = 0,
            [DescriptionResourceKey("FixedAssetVODepreciationMethods_DecliningBalance")] DecliningBalance = 1
        }

        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual NodeTypes NodeType { get; set; }
        public virtual DateTime PurchaseDate { get; set; } = DateTime.Now;
        /// <summary>Purchase amount.</summary>
        public virtual decimal Amount { get; set; }
        /// <summary>Depreciation made before the asset was entered.</summary>
        public virtual decimal PreviousdepreciatedAmount { get; set; }
        /// <summary>The date the depreciation was last calculated to; the next run starts from it.</summary>
        public virtual DateTime LastDepreciationDate { get; set; } = DateTime.Now;
        public virtual decimal DepreciationAnnualPercentage { get; set; }
        public virtual DepreciationMethods DepreciationMethod { get; set; }
        public virtual bool IsSold { get; set; }
        public virtual bool AutoCalculation { get; set; }
        public virtual FixedAssetVO Parent { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO AccountAsset { get; set; }
        public virtual AccountVO AccountDebit { get; set; }
        public virtual AccountVO AccountCredit { get; set; }
        public virtual ScheduleRecurringVO ScheduleRecurring { get; set; }
        public virtual IList<DepreciationVO> Depreciations { get; set; } = new List<DepreciationVO>();

        private decimal _accumulatedDepreciation;
        /// <summary>Depreciation so far: the runs in the list when it is loaded, else the total a report read.</summary>
        public virtual decimal AccumulatedDepreciation
        {
            get => Depreciations is { Count: > 0 } ? Depreciations.Sum(o => o.DepreciationAmount) : _accumulatedDepreciation;
            set => _accumulatedDepreciation = value;
        }
        /// <summary>
        /// Amount less all the depreciation in the list (which holds the previous depreciation as
        /// its first entry once one is saved), or less the previous depreciation before that.
        /// </summary>
        public virtual decimal NetAmount => Depreciations is { Count: > 0 } ? Amount - AccumulatedDepreciation : Amount - PreviousdepreciatedAmount;
        // Not stored: the working values of a depreciation run.
        public virtual bool IsDepreciate { get; set; } = true;
        public virtual decimal CurrentDepreciationAmount { get; set; }
    }

    public class FixedAssetMap : EntityWithNameAndUserEditedCreatedDateMapping<FixedAssetVO>
    {
        public FixedAssetMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.NodeType);
            Map(e => e.PurchaseDate);
            Map(e => e.Amount);
            Map(e => e.PreviousdepreciatedAmount);
            Map(e => e.AutoCalculation);
            Map(e => e.LastDepreciationDate);
            Map(e => e.DepreciationAnnualPercentage);
            Map(e => e.DepreciationMethod);
            Map(e => e.IsSold);
            References(e => e.Parent, "Parent").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.AccountAsset, "AccountAsset").Cascade.None();
            References(e => e.AccountDebit, "AccountDebit").Cascade.None();
            References(e => e.AccountCredit, "AccountCredit").Cascade.None();
            References(e => e.ScheduleRecurring, "ScheduleRecurring").Cascade.SaveUpdate();
            HasMany(e => e.Depreciations).KeyColumn("FixedAsset").Inverse().Cascade.AllDeleteOrphan().OrderBy("DepreciationDate");
        }
    }
}
