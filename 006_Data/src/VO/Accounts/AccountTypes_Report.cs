using static Data.VO.Accounts.AccountVO;

namespace Data.VO.Accounts
{
    /// <summary>
    /// The account types each financial statement reports, as the ints the report queries bind.
    /// </summary>
    public static class AccountTypes_Report
    {
        private static readonly AccountTypes[] IncomeStatement =
            { AccountTypes.Income, AccountTypes.Expense, AccountTypes.CostofGoodsSold, AccountTypes.OtherIncome, AccountTypes.OtherExpense };

        public static IList<int> getAccountTypesIncomeStatment() => IncomeStatement.Select(o => (int)o).ToList();

        /// <summary>Every other type: assets, liabilities and equity.</summary>
        public static IList<int> getAccountTypesBalanceSheet() =>
            Enum.GetValues<AccountTypes>().Except(IncomeStatement).Select(o => (int)o).ToList();
    }
}
