/*
 * Runs the cash-flow report. The nested search type holds the period, currency, user and display
 * flags. GetCashFlowAsync passes them to a new CashFlowBE and returns its list, which may be null,
 * unchanged.
 */
using Business.Accounts;
using Data;
using Data.DAO.Accounts.Reports;
using Data.VO.Accounts;
using Data.VO.Accounts.Reports;
using System.Threading.Tasks;
namespace FDM.Accounts.Reports;
public class CashFlowFDM : FDMBase
{
    public class CashFlowSearch : BaseFromToSearch
    {
        public UserVO User { get; set; }
        /// <summary>
        /// The default list is built from AccountTypes_Report each time a search object is created,
        /// and a caller can replace it.
        /// </summary>
        public IList<int> AccountTypesIncomeStatment { get; set; } = AccountTypes_Report.getAccountTypesIncomeStatment();
        public CurrencyVO Currency { get; set; }
        public bool ShowOpeningBalanceAccounts { get; set; } = false;
        public bool ShowPeriodBalances { get; set; } = false;
        public bool ShowSummary { get; set; } = false;
    }

    /// <summary>
    /// Code, From, To and Branch come from the inherited BaseFromToSearch members.
    /// </summary>
    public async Task<IList<CashFlowVO>?> GetCashFlowAsync(CashFlowSearch search) => await new CashFlowBE().GetCashFlowAsync(search.Code, search.From, search.To, search.Branch, search.Currency, search.User, search.ShowOpeningBalanceAccounts, search.ShowPeriodBalances);
}
