/*
 * Lists every purpose that has a default account and stores one row per purpose, pairing the
 * purpose with its account. The map keeps only the purpose and the account reference, with no name
 * columns.
 */
using Data.Mapping;
using Data.VO.Resources;

namespace Data.VO.Accounts
{
    /// <summary>
    /// The account the program uses by default for one purpose, one row per purpose.
    /// </summary>
    public class AccountDefaultVO : AppBaseEntity
    {
        /// <summary>
        /// The purposes from saleAcc to BuildingRepairIncomeAcc are created together, so new
        /// purposes go between them.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum DefaultAccountsTypes
        {
            /// <summary>
            /// None is explicitly 0, so an unset purpose reads as None. Every later member takes
            /// the next number, so inserting a member shifts the numeric value of every member
            /// after it.
            /// </summary>
            None = 0,
            saleAcc,
            ReturnofSales,
            CostofSales,
            cashAccount,
            /// <summary>
            /// The attribute gives the resource key for the display text, looked up in the
            /// LocalResources class named on the enum.
            /// </summary>
            [DescriptionResourceKey("SurplusAccount")] general_assembly_surplus_account_cashup,
            [DescriptionResourceKey("ShortageAccount")] deficit_account_CashUp,
            [DescriptionResourceKey("Customers")] Customers,
            [DescriptionResourceKey("Suppliers")] Suppliers,
            [DescriptionResourceKey("Profit")] Profit,
            [DescriptionResourceKey("Lose")] Lose,
            [DescriptionResourceKey("NetProfit")] NetProfit,
            [DescriptionResourceKey("NetLose")] NetLose,
            [DescriptionResourceKey("PeriodProfit")] PeriodProfit,
            [DescriptionResourceKey("PeriodLoss")] PeriodLoss,
            ProfitAndLoss,
            FinancialProfitAccount,
            Condition_FinancialLossAccount,
            IncomeStatment_RetainedEarnings,
            IncomeStatment_RetainedLosses,
            BuildingRepairIncomeAcc
        }

        public virtual DefaultAccountsTypes DefaultAccountType { get; set; }
        public virtual AccountVO Account { get; set; }
    }

    public class AccountDefaultMap : EntityWithIdMapping<AccountDefaultVO>
    {
        public AccountDefaultMap()
        {
            Map(e => e.DefaultAccountType);
            // No cascade, so changing a default never saves or deletes the account it points to.
            References(e => e.Account, "Account").Cascade.None();
        }
    }
}
