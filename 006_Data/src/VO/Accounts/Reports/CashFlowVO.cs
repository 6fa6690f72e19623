namespace Data.VO.Accounts.Reports
{
    /// <summary>
    /// One row of the cash flow statement: an account or a total of one section, with its
    /// movement before and during the period; never stored.
    /// </summary>
    public class CashFlowVO : AppBaseEntity
    {
        /// <summary>The statement's sections, in the order they are printed.</summary>
        public enum ParentIndexs
        {
            Null = 0,
            OpeningBalance,
            OperatingActivities,
            OperatingBeforeAdjustments,
            OperatingAdjustments,
            WorkingCapitalChange,
            OperatingActivitiesNet,
            InvestingActivities,
            InvestingActivitiesNet,
            FinancingActivities,
            FinancingActivitiesNet,
            NetCashFlows,
            CashLevel,
            CashEndingBalance
        }

        /// <summary>The section the row belongs to.</summary>
        public virtual ParentIndexs TreeLevel { get; set; }
        /// <summary>The section a total row sums.</summary>
        public virtual ParentIndexs ParentIndex { get; set; }
        public virtual bool IsTotal { get; set; }
        public virtual AccountVO Account { get; set; }
        public virtual decimal BeforeDebit { get; set; }
        public virtual decimal BeforeCredit { get; set; }
        public virtual decimal PeriodDebit { get; set; }
        public virtual decimal PeriodCredit { get; set; }
        public virtual decimal NetIncomeDebit { get; set; }
        public virtual decimal NetIncomeCredit { get; set; }
        public virtual decimal CashFlowBalance { get; set; }
        public virtual decimal BeforeBalance => BeforeDebit - BeforeCredit;
        public virtual decimal PeriodBalance => PeriodDebit - PeriodCredit;
        /// <summary>Income less expenses: credit less debit.</summary>
        public virtual decimal NetIncomeBalance => NetIncomeCredit - NetIncomeDebit;
    }
}
