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

    /// <summary>The statement a balance sheet report shows (TeacherFDM.Search.AccountTypeReport): 0 the balance
    /// sheet, 1 the income statement.</summary>
    public static class BalanceSheetReportType
    {
        public const int BalanceSheet = 0;
        public const int IncomeStatement = 1;
    }
}
