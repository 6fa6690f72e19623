/*
 * Builds the rows of a cash-flow statement for one branch, currency and date range from the result
 * sets of a single DAO call. The rows form a flat list, and TreeLevel and ParentIndex mark which
 * section each row belongs to. GetCashFlowAsync appends the sections in a fixed order: operating
 * activities, net income, operating adjustments, working capital, investing, financing, net cash
 * flows, then opening and ending cash. Most sections get their account rows from two passes: a
 * before-period pass that adds rows, then a current-balance pass that writes period amounts onto a
 * row already listed for that account or adds a new one. Total rows are sums over rows already
 * appended, so each total depends on the calls before it.
 */
using Data;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Reports;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Reports;
using Data.VO.Commons;
using NHibernate.Mapping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Accounts.AccountVO;

namespace Business.Accounts
{
    /// <summary>
    /// Holds only the DAO. Everything else lives in the list built during one GetCashFlowAsync
    /// call, and that list object is handed to every helper.
    /// </summary>
    public class CashFlowBE
    {
        /// <summary>
        /// Created with the instance. GetCashFlowAsync makes one query through it per report.
        /// </summary>
        private CashFlowDAO _dao = new CashFlowDAO();

        /// <summary>
        /// Returns the statement rows in display order. Currency, branch and the two dates are
        /// passed to the DAO. showOpeningBalanceAccounts decides whether bank accounts are listed
        /// under the opening balance or only summed into it.
        /// </summary>
        public async Task<IList<CashFlowVO>> GetCashFlowAsync(
               string code,
               DateTime fromDate,
               DateTime toDate,
               BranchVO branch,
               CurrencyVO currency,
               UserVO user,
               bool showOpeningBalanceAccounts,
               bool showPeriodBalances)
        {
            // The result is read by position. [0] holds net-income credit/debit pairs, [1] holds
            // the records used by the before-period passes, [2] holds the records used by the
            // current-balance passes, and [3] holds account ids that the loan pass leaves out of
            // the financing section. Records in [1] and [2] share the column layout described at
            // addBeforePeriod.
            var accountBalancesList = await _dao.GetCashFlowAsync(currency, branch, fromDate, toDate);

            // تأكد من استخدام العناصر الصحيحة من accountBalancesList
            IList accountsOperatingActivities = (IList)accountBalancesList[1]; // قائمة الحسابات التشغيلية
            IList accountsBalances = (IList)accountBalancesList[2]; // قائمة الأرصدة التشغيلية

            // Rows are appended in order, and current-balance passes may update rows already in
            // place. Totals read back whatever is in the list at the time they are called, so call
            // order fixes both the layout and the sums.
            IList<CashFlowVO> cashFlows = new List<CashFlowVO>();
            // Account-type filter shared by every pass. It is cleared and refilled before each
            // section. When it is left empty, only the classification in column 8 can select
            // records, and that test applies only in the operating, investing and financing
            // sections.
            IList<int> accountTypesList = new List<int>();

            // The operating header goes first. With an empty type list, the two passes below pick
            // records only by their Operating classification.
            addOperatingActivities(ref cashFlows);
            addCashFlows_BeforePeriod(
                    ref cashFlows,
                     accountsOperatingActivities,
                    accountTypesList,
                    CashFlowVO.ParentIndexs.OperatingActivities
                );
            addCashFlows_CurrentBalance(
                   ref cashFlows,
                    accountsBalances,
                   accountTypesList,
                   CashFlowVO.ParentIndexs.OperatingActivities
               );

            AccountDefaultBE beAccount = new AccountDefaultBE();
            // Adds one row per net-income record. Credit and debit go into both the period fields
            // and the net-income fields. The sign of NetIncomeBalance picks the default account:
            // above zero gives retained earnings, and zero or below gives retained losses, so a
            // balance of exactly 0 is shown against the losses account.
            foreach (object[] obj in (IList)accountBalancesList[0]) //((IList)accountBalancesList[0]) بيانات تخص  الربح او الخسارة 
            {
                CashFlowVO cashFlow = new CashFlowVO();
                cashFlow.PeriodCredit = cashFlow.NetIncomeCredit = Convert.ToDecimal(obj[0]);
                cashFlow.PeriodDebit = cashFlow.NetIncomeDebit = Convert.ToDecimal(obj[1]);
                decimal cashFlowBalance = cashFlow.NetIncomeBalance;
                cashFlow.CashFlowBalance = cashFlowBalance;

                AccountVO account;
                if (cashFlowBalance > 0)
                {
                    account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.IncomeStatment_RetainedEarnings);
                }
                else
                {
                    account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.IncomeStatment_RetainedLosses);
                }

                // If no default account is configured, the row still gets an empty AccountVO. The
                // lambdas in addCurrentBalance read o.Account.Id on every row and would fail on a
                // null Account.
                cashFlow.Account = account ?? new AccountVO();
                // The adjustments total sums this OperatingBeforeAdjustments level together with
                // the adjustment rows. ParentIndex Null keeps these rows out of the account-id
                // match in addCurrentBalance.
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.OperatingBeforeAdjustments;
                cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
                cashFlows.Add(cashFlow);
            }
            addOperatingAdjustments(ref cashFlows); //INDEX=3 : التسويات التشغليه

            // The two adjustment helpers do not read the type list. It is cleared here and cleared
            // again before the working-capital passes.
            accountTypesList.Clear();
            // Must finish before the later before-period passes. It removes the matched
            // profit-account records from accountsOperatingActivities, and every later
            // before-period pass reads that same list object.
            await addCashFlows_BeforePeriod_OperatingAdjustments(
                cashFlows,
                accountsOperatingActivities,
                accountTypesList,
                CashFlowVO.ParentIndexs.OperatingAdjustments
            );
            // Period amounts for the profit and loss accounts merge onto the rows just added,
            // because addCurrentBalance finds them by account id.
            await addCashFlows_CurrentBalance_OperatingAdjustments(
              cashFlows,
              accountsBalances,
              accountTypesList,
              CashFlowVO.ParentIndexs.OperatingAdjustments
          );
            // Closes the adjustments block with a CashLevel row. The operating total reads this
            // row back through that level.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.OperatingAdjustments, "Total Income after Adjustment");
            addOperatingWorkingCapital(ref cashFlows); //INDEX=5 : التغيرات في رأس المال العامل

            accountTypesList.Clear();
            // Asset-side working-capital types use the default sign rule, before minus period.
            accountTypesList.Add((int)AccountVO.AccountTypes.OtherCurrentAssest);
            accountTypesList.Add((int)AccountVO.AccountTypes.OtherCurrentLiability);
            accountTypesList.Add((int)AccountVO.AccountTypes.FixedAssest);
            addCashFlows_BeforePeriod(
                ref cashFlows,
                 accountsOperatingActivities,
                accountTypesList,
                CashFlowVO.ParentIndexs.WorkingCapitalChange
            );
            addCashFlows_CurrentBalance(
               ref cashFlows,
                accountsBalances,
               accountTypesList,
               CashFlowVO.ParentIndexs.WorkingCapitalChange
           );

            // حساب التغيرات في رأس المال العامل ويضيف خصم اعلاه
            accountTypesList.Clear();
            // Liability-side types pass isPeriodMinusBefore, so their rows compute period minus
            // before. No id exclusion list is given for them.
            accountTypesList.Add((int)AccountVO.AccountTypes.LongTermLiability);
            accountTypesList.Add((int)AccountVO.AccountTypes.AccountsPayable);
            accountTypesList.Add((int)AccountVO.AccountTypes.CreditCard);
            addCashFlows_BeforePeriod(ref cashFlows, accountsOperatingActivities, accountTypesList, CashFlowVO.ParentIndexs.WorkingCapitalChange, true, null);
            addCashFlows_CurrentBalance(ref cashFlows, accountsBalances, accountTypesList, CashFlowVO.ParentIndexs.WorkingCapitalChange, true);
            // The operating total combines the CashLevel row with every row at the
            // OperatingActivities and WorkingCapitalChange levels, including the two header rows
            // at those levels.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.OperatingActivities);
            // Investing header, followed by OtherAssest records and any record classified
            // Investing.
            addInvestingActivites(ref cashFlows); //INDEX=7 : الأنشطة الإستثمارية

            accountTypesList.Clear();
            accountTypesList.Add((int)AccountVO.AccountTypes.OtherAssest);
            addCashFlows_BeforePeriod(
                 ref cashFlows,
                 accountsOperatingActivities,
                 accountTypesList,
                 CashFlowVO.ParentIndexs.InvestingActivities
            );
            addCashFlows_CurrentBalance(
               ref cashFlows,
                accountsBalances,
               accountTypesList,
               CashFlowVO.ParentIndexs.InvestingActivities
           );
            // The investing total sums only rows at the InvestingActivities level, which means the
            // header and the account rows of that section.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.InvestingActivities);
            addFinancingActivities(ref cashFlows); //INDEX=9 : الأنشطة التمويلية

            accountTypesList.Clear();
            // Loans are shown as period minus before. Any account whose id appears in result set
            // [3] is skipped in both loan passes, even when its type or classification matches.
            accountTypesList.Add((int)AccountVO.AccountTypes.Loan);
            addCashFlows_BeforePeriod(ref cashFlows, accountsOperatingActivities, accountTypesList, CashFlowVO.ParentIndexs.FinancingActivities, true, (IList)accountBalancesList[3]);
            addCashFlows_CurrentBalance(ref cashFlows, accountsBalances, accountTypesList, CashFlowVO.ParentIndexs.FinancingActivities, true, (IList)accountBalancesList[3]);

            accountTypesList.Clear();
            // The equity passes give no exclusion list. An id listed in [3] can therefore still
            // appear here through its type or its Financing classification.
            accountTypesList.Add((int)AccountVO.AccountTypes.Equity);
            accountTypesList.Add((int)AccountVO.AccountTypes.Equity);
            addCashFlows_BeforePeriod(ref cashFlows, accountsOperatingActivities, accountTypesList, CashFlowVO.ParentIndexs.FinancingActivities, true);
            addCashFlows_CurrentBalance(ref cashFlows, accountsBalances, accountTypesList, CashFlowVO.ParentIndexs.FinancingActivities, true);
            // The financing total sums every row at the FinancingActivities level added by both
            // the loan and equity passes.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.FinancingActivities);

            //INDEX=11 : صافي التدفقات النقدية
            accountTypesList.Clear();
            addCashFlows_BeforePeriod(ref cashFlows, accountsOperatingActivities, accountTypesList, CashFlowVO.ParentIndexs.NetCashFlows);
            addCashFlows_CurrentBalance(ref cashFlows, accountsBalances, accountTypesList, CashFlowVO.ParentIndexs.NetCashFlows);
            // Adds the three net totals (operating, investing and financing). This total takes
            // TreeLevel NetCashFlows, which is the level the ending-balance total looks for.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.NetCashFlows);
            // The opening header must be the last row when the bank pass starts, because that pass
            // takes cashFlows.Count - 1 as the row it accumulates into.
            addOpeningBalance(ref cashFlows);

            accountTypesList.Clear();
            accountTypesList.Add((int)AccountVO.AccountTypes.Bank);
            // Bank records' before-period amounts feed the opening balance. Their detail rows are
            // listed only when showOpeningBalanceAccounts is true. No current-balance pass runs
            // for this section.
            addCashFlows_BeforePeriod(ref cashFlows, accountsOperatingActivities, accountTypesList, CashFlowVO.ParentIndexs.OpeningBalance, false, null, showOpeningBalanceAccounts);

            // Ending cash is the sum of the opening header row and the net-cash-flows total.
            addTotal(ref cashFlows, CashFlowVO.ParentIndexs.CashEndingBalance);
            return cashFlows;
        }
        /// <summary>
        /// Moves the records of the configured financial-profit and financial-loss default accounts
        /// into the adjustments section. The default account's node type picks the column to
        /// compare: a Main account is compared with column 5, the record's own account id, and a
        /// Sub account with column 9. A null default account or any other node type adds nothing.
        /// Profit-account records are collected first and removed from the shared list after the
        /// loop, so the list is not changed while it is enumerated and later before-period passes
        /// do not list them again. Loss-account records stay in the list.
        /// </summary>
        private async Task addCashFlows_BeforePeriod_OperatingAdjustments(
             IList<CashFlowVO> cashFlows,
              IList list,
            IList<int> accountTypesList,
            CashFlowVO.ParentIndexs parentIndex)
        {

            AccountVO account = new AccountVO();

            account = await new AccountDefaultBE().GetBy(AccountDefaultVO.DefaultAccountsTypes.FinancialProfitAccount);
            // Holds the matched record arrays themselves, so IList.Remove finds the same objects
            // by reference.
            List<object> indexes = new List<object>();
            if (account != null && account.Type == NodeTypes.Main)//حساب ارباح ناتجه من صفقات مالية
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[5])
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, false);
                        indexes.Add(obj);

                    }
                }
                foreach (object[] indx in indexes)
                {
                    list.Remove(indx);
                }
            }
            else if (account != null && account.Type == NodeTypes.Sub)
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[9])
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, false);
                        indexes.Add(obj);
                    }
                }
                foreach (object[] indx in indexes)
                {
                    list.Remove(indx);
                }
            }


            // Loss-account records are added but not removed. They remain available to the
            // working-capital, investing and financing passes if their type or classification
            // matches there.
            account = await new AccountDefaultBE().GetBy(AccountDefaultVO.DefaultAccountsTypes.Condition_FinancialLossAccount);
            if (account != null && account.Type == NodeTypes.Main)//خسائر مالية
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[5])
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }
            else if (account != null && account.Type == NodeTypes.Sub)
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[9])
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }
        }
        /// <summary>
        /// Period-side counterpart of the helper above. It uses the same default-account lookups
        /// and the same column choice, but removes nothing from the current-balance list. Each
        /// match goes through addCurrentBalance, which updates an existing row for that account id
        /// or adds a new one.
        /// </summary>
        private async Task addCashFlows_CurrentBalance_OperatingAdjustments(IList<CashFlowVO> cashFlows, IList list, IList<int> accountTypesList, CashFlowVO.ParentIndexs parentIndex)
        {
            AccountVO account = new AccountVO();
            account = await new AccountDefaultBE().GetBy(AccountDefaultVO.DefaultAccountsTypes.FinancialProfitAccount);
            if (account != null && account.Type == NodeTypes.Main)//حساب ارباح ناتجه من صفقات مالية
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[5])
                    {
                        addCurrentBalance(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }
            else if (account != null && account.Type == NodeTypes.Sub)
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[9])
                    {
                        addCurrentBalance(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }

            account = await new AccountDefaultBE().GetBy(AccountDefaultVO.DefaultAccountsTypes.Condition_FinancialLossAccount);
            if (account != null && account.Type == NodeTypes.Main)//خسائر مالية
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[5])
                    {
                        addCurrentBalance(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }
            else if (account != null && account.Type == NodeTypes.Sub)
            {
                foreach (object[] obj in list)
                {
                    if (account.Id == (Guid)obj[9])
                    {
                        addCurrentBalance(ref cashFlows, obj, parentIndex, false);
                    }
                }
            }
        }

        /// <summary>
        /// Appends one IsTotal row whose four amount columns are sums over rows already in the
        /// list. Which rows are summed, and which TreeLevel the total gets, depends on parentIndex.
        /// Sums read the raw credit and debit columns, not the children's CashFlowBalance. The
        /// total's own balance is always before minus period, so a child computed with
        /// isPeriodMinusBefore still enters the total through its raw columns. A parentIndex
        /// matching no branch yields an unnamed total with no sums assigned.
        /// </summary>
        private void addTotal(ref IList<CashFlowVO> cashFlows, CashFlowVO.ParentIndexs parentIndex, string name = "")
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;

            // Covers both the adjustment rows and the net-income rows at
            // OperatingBeforeAdjustments. The total is tagged CashLevel rather than with either of
            // those levels.
            if (parentIndex == CashFlowVO.ParentIndexs.OperatingAdjustments)
            {
                var parentIndex2 = CashFlowVO.ParentIndexs.OperatingBeforeAdjustments;
                cashFlow.BeforeCredit = cashFlows.Where(o => o.TreeLevel == parentIndex || o.TreeLevel == parentIndex2).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => o.TreeLevel == parentIndex || o.TreeLevel == parentIndex2).Sum(o => o.BeforeDebit);
                cashFlow.PeriodCredit = cashFlows.Where(o => o.TreeLevel == parentIndex || o.TreeLevel == parentIndex2).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => o.TreeLevel == parentIndex || o.TreeLevel == parentIndex2).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.CashLevel;
                cashFlow.Account.LocalName = "الدخل بعد التسويات التشغلية";
                cashFlow.Account.EnglishName = "Income After Operating Adjustments";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.OperatingActivities)
            {
                // CashLevel brings in the adjustments total, and the operating-level rows bring in
                // the header and the Operating-classified accounts. Working-capital rows are added
                // in the second step below.
                cashFlow.BeforeCredit = cashFlows.Where(o => (o.TreeLevel == CashFlowVO.ParentIndexs.CashLevel || o.TreeLevel == parentIndex)).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => (o.TreeLevel == CashFlowVO.ParentIndexs.CashLevel || o.TreeLevel == parentIndex)).Sum(o => o.BeforeDebit);
                cashFlow.BeforeCredit += cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.WorkingCapitalChange).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit += cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.WorkingCapitalChange).Sum(o => o.BeforeDebit);

                cashFlow.PeriodCredit = cashFlows.Where(o => (o.TreeLevel == CashFlowVO.ParentIndexs.CashLevel || o.TreeLevel == parentIndex)).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => (o.TreeLevel == CashFlowVO.ParentIndexs.CashLevel || o.TreeLevel == parentIndex)).Sum(o => o.PeriodDebit);
                cashFlow.PeriodCredit += cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.WorkingCapitalChange).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit += cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.WorkingCapitalChange).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.OperatingActivitiesNet;
                cashFlow.Account.LocalName = "صافي الانشطة التشغلية";
                cashFlow.Account.EnglishName = "Net Of Operating Activities";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.InvestingActivities)
            {
                cashFlow.BeforeCredit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.BeforeDebit);
                cashFlow.PeriodCredit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.InvestingActivitiesNet;
                cashFlow.Account.LocalName = "صافي الانشطة الاستثمارية";
                cashFlow.Account.EnglishName = "Net Of Investing Activities";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.FinancingActivities)
            {
                cashFlow.BeforeCredit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.BeforeDebit);
                cashFlow.PeriodCredit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => o.TreeLevel == parentIndex).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.FinancingActivitiesNet;
                cashFlow.Account.LocalName = "صافي الانشطة التمويلية";
                cashFlow.Account.EnglishName = "Net Of Financing Activities";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.NetCashFlows)
            {
                // Only the three net totals are summed, so section detail rows are not counted a
                // second time.
                cashFlow.BeforeCredit = cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.OperatingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.InvestingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.FinancingActivitiesNet).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.OperatingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.InvestingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.FinancingActivitiesNet).Sum(o => o.BeforeDebit);
                cashFlow.PeriodCredit = cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.OperatingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.InvestingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.FinancingActivitiesNet).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => o.TreeLevel == CashFlowVO.ParentIndexs.OperatingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.InvestingActivitiesNet
                                                        || o.TreeLevel == CashFlowVO.ParentIndexs.FinancingActivitiesNet).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.NetCashFlows;
                cashFlow.Account.LocalName = "صافي التدفقات النقدية";
                cashFlow.Account.EnglishName = "Net Cash Flows";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.OpeningBalance)
            {
                cashFlow.Account.LocalName = "الرصيد النقدي الإفتتاحي";
                cashFlow.Account.EnglishName = "Opening Balance";
            }
            else if (parentIndex == CashFlowVO.ParentIndexs.CashEndingBalance)
            {
                // The IsTotal test matters as well as the level. Bank detail rows share TreeLevel
                // OpeningBalance but are not flagged here, so only the opening header and the
                // net-cash total are summed. For example, BeforeCredit of 5,000 on the opening
                // header and 1,200 on the net-cash total give 6,200.
                cashFlow.BeforeCredit = cashFlows.Where(o => (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.NetCashFlows) || (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.OpeningBalance)).Sum(o => o.BeforeCredit);
                cashFlow.BeforeDebit = cashFlows.Where(o => (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.NetCashFlows) || (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.OpeningBalance)).Sum(o => o.BeforeDebit);
                cashFlow.PeriodCredit = cashFlows.Where(o => (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.NetCashFlows) || (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.OpeningBalance)).Sum(o => o.PeriodCredit);
                cashFlow.PeriodDebit = cashFlows.Where(o => (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.NetCashFlows) || (o.IsTotal && o.TreeLevel == CashFlowVO.ParentIndexs.OpeningBalance)).Sum(o => o.PeriodDebit);
                cashFlow.TreeLevel = CashFlowVO.ParentIndexs.CashEndingBalance;
                cashFlow.Account.LocalName = "الرصيد النقدي الختامي";
                cashFlow.Account.EnglishName = "Cash Ending Balance";
            }
            // Set after every branch, so each total, including the unnamed fallback, carries the
            // flag that the ending-balance sum filters on.
            cashFlow.IsTotal = true;
            calcCashFlowBalance(cashFlow, false);
            cashFlows.Add(cashFlow);
        }

        /// <summary>
        /// Header row for opening cash. It is appended with no amounts set here. The bank pass
        /// later fills it, finding it as the last row, and marks it as a total.
        /// </summary>
        private void addOpeningBalance(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "الرصيد النقدي الإفتتاحي";
            cashFlow.Account.EnglishName = "Opening Balance";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.OpeningBalance;
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Header rows like this one use ParentIndex Null, so addCurrentBalance never merges
        /// account amounts into them. Their TreeLevel puts them inside their section's total.
        /// </summary>
        private void addFinancingActivities(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "الأنشطة التمويلية";
            cashFlow.Account.EnglishName = "Financing Activities";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.FinancingActivities;
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Investing header. Its TreeLevel matches the rows that the investing total sums.
        /// </summary>
        private void addInvestingActivites(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "الأنشطة الإستثمارية";
            cashFlow.Account.EnglishName = "Investing Activities";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.InvestingActivities;
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Working-capital header. The operating total counts it through the WorkingCapitalChange
        /// level.
        /// </summary>
        private void addOperatingWorkingCapital(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "التغيرات في رأس المال العامل";
            cashFlow.Account.EnglishName = "Operating Working Capital";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.WorkingCapitalChange;
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Operating header. The operating total counts it through the OperatingActivities level.
        /// </summary>
        private void addOperatingActivities(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "أنشطة التشغيل";
            cashFlow.Account.EnglishName = "Operating Activities";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.OperatingActivities;
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Adjustments header. The adjustments total counts it through the OperatingAdjustments
        /// level.
        /// </summary>
        private void addOperatingAdjustments(ref IList<CashFlowVO> cashFlows)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.LocalName = "التسويات التشغليه";
            cashFlow.Account.EnglishName = "Operating Adjustments";
            cashFlow.ParentIndex = CashFlowVO.ParentIndexs.Null;
            cashFlow.TreeLevel = CashFlowVO.ParentIndexs.OperatingAdjustments;
            cashFlows.Add(cashFlow);
        }

        /// <summary>
        /// Adds a row for each record in list that belongs to the section, in list order. A record
        /// belongs if its type (column 6) is in accountTypesList. In the operating, investing and
        /// financing sections it also belongs if its classification (column 8) matches the section,
        /// whatever the type list holds. In the financing section, records whose id (column 5) is
        /// in accountDefaultList are skipped. In the opening-balance section, matching records are
        /// summed into the opening header and are listed only on request.
        /// </summary>
        private void addCashFlows_BeforePeriod(
                ref IList<CashFlowVO> cashFlows,
                IList list,
                IList<int> accountTypesList,
                CashFlowVO.ParentIndexs parentIndex,
                bool isPeriodMinusBefore = false,
                IList accountDefaultList = null,
                bool showOpeningBalanceAccounts = false)
        {
            // Read only in the opening-balance branches.
            int openingBalanceIndex = 0;
            if (parentIndex == CashFlowVO.ParentIndexs.OpeningBalance)
            {
                // Taken before the loop, while the opening header is the last row. Rows that
                // addBeforePeriod adds during the loop go after it and do not shift this index.
                openingBalanceIndex = cashFlows.Count - 1;
            }

            foreach (object[] obj in list)
            {
                if (parentIndex == CashFlowVO.ParentIndexs.OpeningBalance && accountTypesList.Contains(Convert.ToInt32(obj[6])))
                {
                    if (showOpeningBalanceAccounts)
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, isPeriodMinusBefore);
                    }

                    // Bank amounts are summed into the header whether or not the detail row is
                    // shown. For example, two bank records with credit 300 and 200 raise the
                    // header's BeforeCredit by 500.
                    cashFlows[openingBalanceIndex].BeforeCredit += Convert.ToDecimal(obj[0]);
                    cashFlows[openingBalanceIndex].BeforeDebit += Convert.ToDecimal(obj[1]);
                }
                else if (accountTypesList.Contains(Convert.ToInt32(obj[6]))
                    || (parentIndex == CashFlowVO.ParentIndexs.OperatingActivities && (AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Operating)
                    || (parentIndex == CashFlowVO.ParentIndexs.InvestingActivities && ((AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Investing))
                    || (parentIndex == CashFlowVO.ParentIndexs.FinancingActivities && ((AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Financing)))
                {
                    // Exclusion by id applies only in the financing section and only when a list
                    // is given. In every other case each record that passed the test above is
                    // added.
                    if (parentIndex != CashFlowVO.ParentIndexs.FinancingActivities || accountDefaultList == null || !accountDefaultList.Contains((Guid)obj[5]))
                    {
                        addBeforePeriod(ref cashFlows, obj, parentIndex, isPeriodMinusBefore);
                    }
                }
            }

            if (parentIndex == CashFlowVO.ParentIndexs.OpeningBalance)
            {
                // The header's balance is its before balance alone. The total flag lets the
                // ending-balance total find it.
                cashFlows[openingBalanceIndex].CashFlowBalance = cashFlows[openingBalanceIndex].BeforeBalance;
                cashFlows[openingBalanceIndex].IsTotal = true;
            }
        }

        /// <summary>
        /// Builds a detail row from one record. The columns are 0 credit, 1 debit, 2 code, 3 local
        /// name, 4 English name, 5 account id, 6 account type and 7 account level. Only
        /// before-period amounts are set. TreeLevel and ParentIndex both become the section, and
        /// the non-Null ParentIndex is what lets a later addCurrentBalance call find this row by
        /// account id. Rows are not checked for duplicates here, so an account matched in two
        /// passes gets two rows.
        /// </summary>
        private void addBeforePeriod(ref IList<CashFlowVO> cashFlows, object[] obj, CashFlowVO.ParentIndexs parentIndex, bool isPeriodMinusBefore)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.BeforeCredit = Convert.ToDecimal(obj[0]);
            cashFlow.BeforeDebit = Convert.ToDecimal(obj[1]);
            cashFlow.Account = new AccountVO();
            cashFlow.Account.Code = Convert.ToInt64(obj[2]);
            cashFlow.Account.LocalName = Convert.ToString(obj[3]);
            cashFlow.Account.EnglishName = Convert.ToString(obj[4]);
            cashFlow.Account.Id = (Guid)obj[5];
            cashFlow.Account.AccountType = (AccountVO.AccountTypes)obj[6];
            cashFlow.Account.AccountLevel = Convert.ToInt32(obj[7]);
            cashFlow.TreeLevel = parentIndex;
            cashFlow.ParentIndex = parentIndex;
            calcCashFlowBalance(cashFlow, isPeriodMinusBefore);
            cashFlows.Add(cashFlow);
        }
        /// <summary>
        /// Uses the same selection rules as the before-period pass, without the opening-balance
        /// case, applied to the current-balance records. Each selected record goes through
        /// addCurrentBalance, which merges into an existing row or adds a new one.
        /// </summary>
        private void addCashFlows_CurrentBalance(
               ref IList<CashFlowVO> cashFlows,
               IList list,
               IList<int> accountTypesList,
               CashFlowVO.ParentIndexs parentIndex,
               bool isPeriodMinusBefore = false,
               IList accountDefaultList = null)
        {
            foreach (object[] obj in list)
            {
                if (accountTypesList.Contains(Convert.ToInt32(obj[6]))
                    || (parentIndex == CashFlowVO.ParentIndexs.OperatingActivities && (AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Operating)
                    || (parentIndex == CashFlowVO.ParentIndexs.InvestingActivities && ((AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Investing))
                    || (parentIndex == CashFlowVO.ParentIndexs.FinancingActivities && ((AccountVO.CashFlows)obj[8] == AccountVO.CashFlows.Financing)))
                {
                    if (parentIndex != CashFlowVO.ParentIndexs.FinancingActivities || accountDefaultList == null || !accountDefaultList.Contains((Guid)obj[5]))
                    {
                        addCurrentBalance(ref cashFlows, obj, parentIndex, isPeriodMinusBefore);
                    }
                }
            }
        }
        /// <summary>
        /// Applies one record's period credit and debit (columns 0 and 1) to the statement. It then
        /// recomputes the affected row's balance with this call's sign rule.
        /// </summary>
        private void addCurrentBalance(ref IList<CashFlowVO> cashFlows, object[] obj, CashFlowVO.ParentIndexs parentIndex, bool isPeriodMinusBefore)
        {
            CashFlowVO cashFlow = new CashFlowVO();
            cashFlow.Account = new AccountVO();
            cashFlow.Account.Id = (Guid)obj[5];
            // Rows are matched by account id across the whole list, not only within this section,
            // leaving out top-level rows such as the net-income rows.
            // If an account already has a row from an earlier section or from the before-period
            // pass, its period values are written onto that existing row and no new row is added.
            if (cashFlows.Any(o => o.Account.Id == cashFlow.Account.Id && o.ParentIndex != CashFlowVO.ParentIndexs.Null))
            {
                CashFlowVO aCashFlow = new CashFlowVO();
                aCashFlow = cashFlows.FirstOrDefault(o => o.Account.Id == cashFlow.Account.Id && o.ParentIndex != CashFlowVO.ParentIndexs.Null);
                var index = cashFlows.IndexOf(aCashFlow);
                // The period values replace any the row already held, so when two passes hit the
                // same account the later one wins. The balance is recomputed with this call's
                // isPeriodMinusBefore, which may differ from the flag used when the row was
                // created. Before-period values are left unchanged.
                cashFlows[index].PeriodCredit = Convert.ToDecimal(obj[0]);
                cashFlows[index].PeriodDebit = Convert.ToDecimal(obj[1]);
                calcCashFlowBalance(cashFlows[index], isPeriodMinusBefore);

            }
            else
            {
                // A new row carries only period amounts. Its before-period columns keep whatever
                // initial values CashFlowVO gives them.
                cashFlow.PeriodCredit = Convert.ToDecimal(obj[0]);
                cashFlow.PeriodDebit = Convert.ToDecimal(obj[1]);
                cashFlow.Account.Code = Convert.ToInt64(obj[2]);
                cashFlow.Account.LocalName = Convert.ToString(obj[3]);
                cashFlow.Account.EnglishName = Convert.ToString(obj[4]);
                cashFlow.Account.AccountType = (AccountVO.AccountTypes)obj[6];
                cashFlow.Account.AccountLevel = Convert.ToInt32(obj[7]);
                cashFlow.TreeLevel = parentIndex;
                cashFlow.ParentIndex = parentIndex;
                calcCashFlowBalance(cashFlow, isPeriodMinusBefore);
                cashFlows.Add(cashFlow);
            }
        }
        /// <summary>
        /// With BeforeBalance 800 and PeriodBalance 300, the default rule gives 500 and
        /// isPeriodMinusBefore gives -500. Both balances are CashFlowVO properties read from the
        /// row as it stands, so amounts must be set before this call.
        /// </summary>
        private void calcCashFlowBalance(CashFlowVO cashFlow, bool isPeriodMinusBefore)
        {
            if (isPeriodMinusBefore)
            {
                cashFlow.CashFlowBalance = cashFlow.PeriodBalance - cashFlow.BeforeBalance;
            }
            else
            {
                cashFlow.CashFlowBalance = cashFlow.BeforeBalance - cashFlow.PeriodBalance;
            }
        }


    }
}
