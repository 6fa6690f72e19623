using Data.Mapping;

namespace Data.VO.Settings
{
    /// <summary>
    /// A financial year; years of one kind may not overlap and one of them is the current year.
    /// </summary>
    public class FinancialYearVO : AppBaseEntity
    {
        public enum Kinds
        {
            FinancialYear = 0
        }

        public virtual string Code { get; set; }
        public virtual short Number { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual DateTime FinancialYearStart { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
        public virtual DateTime FinancialYearEnd { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
        public virtual bool IsCurrent { get; set; }
        /// <summary>Whether vouchers dated outside the current year are refused.</summary>
        public virtual bool CloseOutsideFiscalYear { get; set; }
    }

    public class FinancialYearMap : EntityWithNameMapping<FinancialYearVO>
    {
        public FinancialYearMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Kind);
            Map(e => e.FinancialYearStart);
            Map(e => e.FinancialYearEnd);
            Map(e => e.IsCurrent);
            Map(e => e.CloseOutsideFiscalYear);
        }
    }
}
