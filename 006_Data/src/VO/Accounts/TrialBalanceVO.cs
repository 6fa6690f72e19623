/*
 * Carries one computed row of the trial balance family of reports: account identity and tree
 * position, debit and credit pairs for opening, before, during, monthly, yearly and comparison
 * figures, and two derived balances. Only Balance, MonthlyBalance and AccountLevel are computed
 * here; every other amount is filled by whoever builds the row. AccountLevel builds a new list on
 * each read with ten entries: keys 1 to 9 with values 1 to 9, then All with 100.
 * BalanceSheetPeriod describes one period of a balance sheet compared across periods.
 */
using Data.VO.Resources;

namespace Data.VO.Accounts
{
    /// <summary>
    /// One row of a trial balance, balance sheet or comparison report: an account (or a total)
    /// with its debit and credit sums for the report's periods; never stored.
    /// </summary>
    public class TrialBalanceVO : AppBaseEntity
    {
        /// <summary>
        /// The resource attributes tie each report type to a LocalResources text, read the same way
        /// FollowupVO.StatusDescription reads its status; 0 to 3 are the enum values.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Types
        {
            [DescriptionResourceKey("TrialBalanceVO_Types_General")] General = 0,
            [DescriptionResourceKey("TrialBalanceVO_Types_Months")] Monthly = 1,
            [DescriptionResourceKey("TrialBalanceVO_Types_Years")] Yearly = 2,
            [DescriptionResourceKey("TrialBalanceVO_Types_MonthlyComparison")] Comparison = 3
        }

        /// <summary>The side an amount is entered on.</summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Styles
        {
            /// <summary>
            /// These keys are the AccountVO style keys, so the sides show the same texts as the
            /// account's own styles.
            /// </summary>
            [DescriptionResourceKey("AccountVO_Styles_Debit")] Debit = 0,
            [DescriptionResourceKey("AccountVO_Styles_Credit")] Credit = 1,
            [DescriptionResourceKey("AccountVO_Styles_Both")] Both = 2
        }

        public virtual string Code { get; set; }
        /// <summary>
        /// Kept apart from the string Code; nothing here derives one from the other.
        /// </summary>
        public virtual long AccountCode { get; set; }
        public virtual string Note { get; set; }
        public virtual DateTime MovementDate { get; set; }
        public virtual AccountVO.AccountTypes AccountType { get; set; }
        public virtual AccountVO.CashFlows CashFlow { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual decimal Budget { get; set; }
        public virtual int TreeLevel { get; set; }
        /// <summary>
        /// Guid.Empty until a parent is set, since Guid is a value type.
        /// </summary>
        public virtual Guid ParentId { get; set; }
        public virtual int ParentTreeLevel { get; set; }
        public virtual bool IsBalanceSheetTotal { get; set; }
        public virtual AccountVO AccountMain { get; set; }
        public virtual CustomerSupplierVO Customer { get; set; }
        /// <summary>
        /// Example: Debit 500 and Credit 200 give Balance 300, while Debit 50 and Credit 200 give
        /// -150, a credit balance.
        /// </summary>
        public virtual decimal Debit { get; set; }
        public virtual decimal Credit { get; set; }
        public virtual decimal BalanceDebit { get; set; }
        public virtual decimal BalanceCredit { get; set; }
        public virtual decimal BalanceDebitGeneral { get; set; }
        public virtual decimal BalanceCreditGeneral { get; set; }
        public virtual decimal OpeningBalanceDebit { get; set; }
        public virtual decimal OpeningBalanceCredit { get; set; }
        public virtual decimal BalanceBeforeDebit { get; set; }
        public virtual decimal BalanceBeforeCredit { get; set; }
        public virtual decimal BalanceDuringDebit { get; set; }
        public virtual decimal BalanceDuringCredit { get; set; }
        public virtual decimal TotalBalanceDebit { get; set; }
        public virtual decimal TotalBalanceCredit { get; set; }
        public virtual decimal BeforeSelectedPeriodDebit { get; set; }
        public virtual decimal BeforeSelectedPeriodCredit { get; set; }
        public virtual decimal DuringSelectedPeriodDebit { get; set; }
        public virtual decimal DuringSelectedPeriodCredit { get; set; }
        public virtual decimal MonthDebitTotal { get; set; }
        public virtual decimal MonthCreditTotal { get; set; }
        public virtual decimal MonthlyBalanceDebit { get; set; }
        public virtual decimal MonthlyBalanceCredit { get; set; }
        /// <summary>
        /// There are three fixed year pairs, so a row holds at most three years side by side.
        /// </summary>
        public virtual decimal Year1Debit { get; set; }
        public virtual decimal Year1Credit { get; set; }
        public virtual decimal Year2Debit { get; set; }
        public virtual decimal Year2Credit { get; set; }
        public virtual decimal Year3Debit { get; set; }
        public virtual decimal Year3Credit { get; set; }
        // One debit and credit column per month of the monthly report.
        public virtual decimal JanuaryDebit { get; set; }
        public virtual decimal JanuaryCredit { get; set; }
        public virtual decimal FebruaryDebit { get; set; }
        public virtual decimal FebruaryCredit { get; set; }
        public virtual decimal MarchDebit { get; set; }
        public virtual decimal MarchCredit { get; set; }
        public virtual decimal AprilDebit { get; set; }
        public virtual decimal AprilCredit { get; set; }
        public virtual decimal MayDebit { get; set; }
        public virtual decimal MayCredit { get; set; }
        public virtual decimal JuneDebit { get; set; }
        public virtual decimal JuneCredit { get; set; }
        public virtual decimal JulyDebit { get; set; }
        public virtual decimal JulyCredit { get; set; }
        public virtual decimal AugustDebit { get; set; }
        public virtual decimal AugustCredit { get; set; }
        public virtual decimal SeptemberDebit { get; set; }
        public virtual decimal SeptemberCredit { get; set; }
        public virtual decimal OctoberDebit { get; set; }
        public virtual decimal OctoberCredit { get; set; }
        public virtual decimal NovemberDebit { get; set; }
        public virtual decimal NovemberCredit { get; set; }
        public virtual decimal DecemberDebit { get; set; }
        public virtual decimal DecemberCredit { get; set; }
        /// <summary>Net of the row, positive for a debit balance.</summary>
        public virtual decimal Balance => Debit - Credit;
        /// <summary>
        /// Example: MonthDebitTotal 300 and MonthCreditTotal 120 give 180. Like Balance, it is
        /// recomputed on every read.
        /// </summary>
        public virtual decimal MonthlyBalance => MonthDebitTotal - MonthCreditTotal;
        /// <summary>The account levels a report can stop at (Key the level); 100 shows every level.</summary>
        public virtual IList<CommonMethods.EnumKeyValue> AccountLevel =>
            Enumerable.Range(1, 9).Select(level => new CommonMethods.EnumKeyValue(level.ToString(), (int?)level)).Append(new CommonMethods.EnumKeyValue("All", (int?)100)).ToList();
    }

    /// <summary>One period of a balance sheet compared over several periods.</summary>
    public class BalanceSheetPeriod
    {
        /// <summary>
        /// Plain holder with no logic; unlike the report rows it derives from no entity base and
        /// has no virtual members.
        /// </summary>
        public int Number { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
