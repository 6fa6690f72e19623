using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.FixedAsset
{
    /// <summary>
    /// An amount spread evenly per day from StartingDate to DepreciateToDate (a prepaid rent, a
    /// lease's revenue...), or a group of them for a Main node.
    /// </summary>
    [Audited]
    public class AmortizationVO : AppBaseEntityWithCode
    {
        public enum NodeTypes
        {
            Main = 0,
            Sub = 1
        }

        private decimal _accumulatedDepreciation;

        public virtual string Note { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual NodeTypes NodeType { get; set; }
        public virtual DateTime StartingDate { get; set; } = DateTime.Now;
        public virtual DateTime DepreciateToDate { get; set; } = DateTime.Now;
        /// <summary>The date the first depreciation runs from.</summary>
        public virtual DateTime FirstDepreciation { get; set; } = DateTime.Now;
        /// <summary>The date the depreciation made before the amortization was entered runs to.</summary>
        public virtual DateTime FirstPreviousDepreciationDate { get; set; } = DateTime.Now;
        public virtual decimal Amount { get; set; }
        public virtual decimal PreviousdepreciatedAmount { get; set; }
        public virtual bool AutoCalculation { get; set; }
        public virtual decimal DepreciationPerDay { get; set; }
        public virtual bool IsStopped { get; set; }
        public virtual DateTime? StoppedDate { get; set; }
        public virtual AmortizationVO Parent { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual AccountVO AccountDebit { get; set; }
        public virtual AccountVO AccountCredit { get; set; }
        public virtual CostCenterVO CostCenterDebit { get; set; }
        public virtual CostCenterVO CostCenterCredit { get; set; }
        public virtual LeaseVO Lease { get; set; }
        public virtual RealEstateVO RealEstate { get; set; }
        public virtual ScheduleRecurringVO ScheduleRecurring { get; set; }
        public virtual IList<DepreciationVO> Depreciations { get; set; } = new List<DepreciationVO>();

        /// <summary>Depreciation so far: the runs in the list when it is loaded, else the total a report read.</summary>
        public virtual decimal AccumulatedDepreciation
        {
            get => Depreciations is { Count: > 0 } ? Depreciations.Sum(o => o.DepreciationAmount) : _accumulatedDepreciation;
            set => _accumulatedDepreciation = value;
        }
        /// <summary>Amount not yet depreciated; before any run, the amount less the previous depreciation.</summary>
        public virtual decimal NetAmount => Depreciations is { Count: > 0 } ? Amount - AccumulatedDepreciation : Amount - PreviousdepreciatedAmount;
        /// <summary>Days the amount is spread over.</summary>
        public virtual int DepreciationDays => (DepreciateToDate.Date - StartingDate.Date).Days;
        /// <summary>The date of the latest run, or the first depreciation date before any.</summary>
        public virtual DateTime LastDepreciationDate => Depreciations is { Count: > 0 } ? Depreciations.Max(o => o.DepreciationDate) : FirstDepreciation;
        // Not stored: the working values of a depreciation run.
        public virtual bool IsDepreciate { get; set; } = true;
        public virtual decimal CurrentDepreciationAmount { get; set; }
    }

    public class AmortizationMap : EntityWithNameAndUserEditedCreatedDateMapping<AmortizationVO>
    {
        public AmortizationMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Note);
            Map(e => e.Photo).Length(int.MaxValue);
            Map(e => e.NodeType);
            Map(e => e.StartingDate);
            Map(e => e.DepreciateToDate);
            Map(e => e.FirstDepreciation);
            Map(e => e.FirstPreviousDepreciationDate);
            Map(e => e.Amount);
            Map(e => e.PreviousdepreciatedAmount);
            Map(e => e.AutoCalculation);
            Map(e => e.DepreciationPerDay).Precision(19).Scale(9);
            Map(e => e.IsStopped);
            Map(e => e.StoppedDate);
            References(e => e.Parent, "Parent").Cascade.None();
            References(e => e.Branch, "Branch").Cascade.None();
            References(e => e.AccountDebit, "AccountDebit").Cascade.None();
            References(e => e.AccountCredit, "AccountCredit").Cascade.None();
            References(e => e.CostCenterDebit, "CostCenterDebit").Cascade.None();
            References(e => e.CostCenterCredit, "CostCenterCredit").Cascade.None();
            References(e => e.Lease, "Lease").Cascade.None();
            References(e => e.RealEstate, "RealEstate").Cascade.None();
            References(e => e.ScheduleRecurring, "ScheduleRecurring").Cascade.SaveUpdate();
            HasMany(e => e.Depreciations).KeyColumn("Amortization").Inverse().Cascade.AllDeleteOrphan().OrderBy("DepreciationDate");
        }
    }
}
