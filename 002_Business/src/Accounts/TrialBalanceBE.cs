using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Collections;
using System.Threading.Tasks;

using NHibernate.Criterion;

using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.VO;
using Data.VO.Accounts;


namespace Business.Accounts
{
    /// <summary>
    /// Trial Balance Business Entity
    /// </summary>
    public class TrialBalanceBE
    {
        #region declarations
        /// <summary>
        /// Receives a union copy of the balance-sheet tree plus the per-Main subtotal rows that
        /// balanceSheetMainTotal inserts, and is then returned by it; as an instance field it
        /// starts with whatever an earlier call on this instance left in it.
        /// </summary>
        private IList<TrialBalanceVO> balanceSheetList = new List<TrialBalanceVO>();
        /// <summary>
        /// Direct children of the node PopulateTreeView is expanding; every recursive call
        /// overwrites it, which does not disturb an outer loop because that foreach already holds
        /// the earlier list object.
        /// </summary>
        IList<TrialBalanceVO> listFiltered;
        /// <summary>
        /// Looks up default accounts by type (profit and loss, net profit, net lose, period profit,
        /// period loss) for the profit and loss rows and the balance-sheet total name.
        /// </summary>
        AccountDefaultBE beAccount = new AccountDefaultBE();
        /// <summary>
        /// Running sums shared by PopulateTreeView and GetSumAllSub; childrenDebitSum and
        /// childrenCreditSum are also shared by balanceSheetMainTotal and getAllChildren. The
        /// summing methods only add to them, so each caller must zero them before summing one Main
        /// row's subtree, or the totals of the previous Main leak into the next one.
        /// </summary>
        decimal childrenDebitSum, childrenCreditSum, SumBalanceDebit, SumBalanceCredit, SumBalanceDebitGeneral, SumBalanceCreditGeneral,
               openingBalanceDebit, openingBalanceCredit, beforeSelectedPeriodDebit, beforeSelectedPeriodCredit, duringSelectedPeriodDebit,
               duringSelectedPeriodCredit, JanuaryDebitSum, JanuaryCreditSum, FebruaryDebitSum, FebruaryCreditSum, MarchDebitSum,
               MarchCreditSum, AprilDebitSum, AprilCreditSum, MayDebitSum, MayCreditSum, JuneDebitSum, JuneCreditSum, JulyDebitSum,
               JulyCreditSum, AugustDebitSum, AugustCreditSum, SeptemberDebitSum, SeptemberCreditSum, OctoberDebitSum, OctoberCreditSum,
               NovemberDebitSum, NovemberCreditSum, DecemberDebitSum, DecemberCreditSum, MonthCreditTotalSum, MonthDebitTotalSum,
               Year1Debit, Year1Credit, Year2Debit, Year2Credit, Year3Debit, Year3Credit;
        /// <summary>
        /// Descendant count that getAllChildren increments through recursion; balanceSheetMainTotal
        /// zeroes it for each Main row and uses it as the insert offset for that Main's subtotal
        /// row.
        /// </summary>
        int childrenCount;
        /// <summary>
        /// Output of PopulateTreeView: rows are appended in depth-first order and it also serves as
        /// the set of already placed Ids; nothing in this class clears it.
        /// </summary>
        IList<TrialBalanceVO> TreeList = new List<TrialBalanceVO>();
        /// <summary>
        /// Direct children currently being summed by GetSumAllSub; recursion overwrites it, while
        /// the running foreach keeps the list it started with.
        /// </summary>
        IList<TrialBalanceVO> listSums;
        #endregion
        #region Yearly Trial Balance


        /// <summary>
        /// This function get Yearly Trial Balance
        /// </summary>
        /// <returns>IList<TrialBalanceVO></returns>
        public async Task<IList<TrialBalanceVO>> GetYearlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, Data.VO.Commons.BranchVO branch, bool showParent, bool showZeroAccount, int accountLevel, AccountVO accountMain)
        {
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            // The fetched rows carry Year1 to Year3 debit and credit amounts, which the rest of
            // this method rolls up, filters and totals.
            list = await new TrialBalanceDAO().GetYearlyTrialBalance(type, numbers, fromDate, toDate, currency, branch);
            // Appends accounts the query did not return as rows without amounts and reorders
            // everything into the account tree rooted at accountMain (or at rows whose ParentId is
            // Guid.Empty when accountMain is null), filling each Main row with the sums of its Sub
            // descendants.
            list = await addTheRestOfAccounts(list, accountMain);

            // Filtering runs after the tree is built, so Main rows already hold their rollups when
            // zero rows and deep levels are dropped.
            list = FilterYearlyTrialBalance(list, showParent, showZeroAccount, accountLevel, accountMain);
            // Every row, including the appended Total and header rows, gets the same accountMain
            // reference, null included.
            BindAccountMain(ref list, accountMain);

            return list;
        }
        /// <summary>
        /// Applies the report options to the yearly rows and adds a Total row at the end and, when
        /// accountMain is given, a header row at the top that repeats the totals.
        /// </summary>
        private IList<TrialBalanceVO> FilterYearlyTrialBalance(IList<TrialBalanceVO> list, bool showParent, bool showZeroAccount,
            int accountLevel, AccountVO accountMain)
        {
            // The total is taken before any filter, so it sums every Sub row of the tree even when
            // showParent, showZeroAccount or accountLevel later hide some of them.
            TrialBalanceVO total = geYearlyTrialBalance(list);

            if (!showParent)
            {
                // Keeps only Sub rows; Main rows, which carry rollups, drop out.
                list = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).ToList();
            }
            if (!showZeroAccount)
            {
                // A row stays when debit plus credit is above zero in at least one of the three
                // years; for example Year1 0/0, Year2 0/0, Year3 debit 50 and credit 0 gives 50 >
                // 0, so the row is kept.
                list = list.Where(o => o.Year1Credit + o.Year1Debit > 0 || o.Year2Credit + o.Year2Debit > 0 || o.Year3Credit + o.Year3Debit > 0).ToList();
            }
            else
            {
                // display all
            }
            // accountLevel is an inclusive maximum on TreeLevel: with 1, only rows at levels 0 and
            // 1 remain.
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
            // Inserting at Count appends, so the Total is always the last row.
            list.Insert(list.Count, total);
            if (accountMain != null)
            {
                // Header row for accountMain at level 0 with an empty ParentId, carrying the same
                // yearly totals as the Total row.
                TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = accountMain.LocalName,
                    EnglishName = accountMain.EnglishName,
                    TreeLevel = 0,
                    ParentId = Guid.Empty,
                    NodeType = AccountVO.NodeTypes.Main,
                    Year1Credit = total.Year1Credit,
                    Year1Debit = total.Year1Debit,
                    Year2Credit = total.Year2Credit,
                    Year2Debit = total.Year2Debit,
                    Year3Credit = total.Year3Credit,
                    Year3Debit = total.Year3Debit
                };
                list.Insert(0, trialBalanceVO);
            }
            return list;
        }
        /// <summary>
        /// Sums only Sub rows, because Main rows already hold the sums of their Sub descendants and
        /// counting them too would add each amount more than once.
        /// </summary>
        private TrialBalanceVO geYearlyTrialBalance(IList<TrialBalanceVO> list)
        {
            TrialBalanceVO trialBalanceVO = new TrialBalanceVO
            {
                LocalName = "الاجمالي",
                EnglishName = "Total",
                Year1Credit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year1Credit),
                Year1Debit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year1Debit),
                Year2Credit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year2Credit),
                Year2Debit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year2Debit),
                Year3Credit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year3Credit),
                Year3Debit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Year3Debit)
            };
            return trialBalanceVO;
        }
        #endregion
        #region Balance Sheet
        /// <summary>
        /// This function get the default periods for balance sheet
        /// </summary>
        /// <returns></returns>
        public IList<BalanceSheetPeriod> GetBalanceSheetPeriods()
        {
            // Each numbered period runs from one year before now to now; DateTime.Now is read
            // again for every entry, so the bounds can differ slightly between entries.
            IList<BalanceSheetPeriod> balanceSheetPeriods = new List<BalanceSheetPeriod>();
            for (int i = 1; i < 12; i++)
            {
                balanceSheetPeriods.Add(new BalanceSheetPeriod() { Number = i, FromDate = DateTime.Now.AddYears(-1), ToDate = DateTime.Now });
            }
            return balanceSheetPeriods;
        }
        /// <summary>
        /// This function add the total after each parent
        /// as a result of its sub accounts
        /// </summary>
        /// <param name="currentList"></param>
        /// <returns></returns>
        private IList<TrialBalanceVO> balanceSheetMainTotal(IList<TrialBalanceVO> currentList)
        {
            // Walks currentList in tree order but inserts into balanceSheetList, a separate list
            // holding the same row objects, so the insertions do not disturb this loop.
            foreach (TrialBalanceVO item in currentList)
            {
                if (item.NodeType == AccountVO.NodeTypes.Main)
                {
                    // childrenCount, childrenDebitSum and childrenCreditSum are fields that
                    // getAllChildren only increments, so they are zeroed for each Main row before
                    // its subtree is counted.
                    childrenCount = 0;
                    childrenDebitSum = 0;
                    childrenCreditSum = 0;
                    // Counts every Main and Sub row below this Main at any depth and sums the
                    // debit and credit of only the Sub rows into the shared fields.
                    childrenCount = getAllChildren(item.Id, currentList, item.ParentId);
                    // Subtotal row: same TreeLevel and AccountType as its Main, named after it,
                    // flagged IsBalanceSheetTotal, holding the Sub sums gathered above.
                    TrialBalanceVO totalAccount = new TrialBalanceVO();
                    totalAccount.EnglishName = "Total of : " + item.Name;
                    totalAccount.LocalName = "إجمالي : " + item.Name;
                    totalAccount.Debit = childrenDebitSum;
                    totalAccount.Credit = childrenCreditSum;
                    totalAccount.TreeLevel = item.TreeLevel;
                    totalAccount.IsBalanceSheetTotal = true;
                    totalAccount.NodeType = AccountVO.NodeTypes.Main;
                    totalAccount.AccountType = item.AccountType;
                    // The subtotal goes right after the Main row's last descendant. Example: [A,
                    // B, b1, b2, a1] with B under A and b1, b2 under B; A has 4 descendants, so
                    // its total goes to 1 + 4 = 5, after a1. B is at index 1 and has 2
                    // descendants, so its total goes to 2 + 2 = 4, giving [A, B, b1, b2, TotB, a1,
                    // TotA].
                    int currentIndex = balanceSheetList.IndexOf(item) + 1;
                    balanceSheetList.Insert(currentIndex + childrenCount, totalAccount);
                    // The Main row's own amounts are cleared so the report shows them only on its
                    // subtotal row; getAllChildren adds only Sub rows, so later subtotals are not
                    // affected by this.
                    item.Credit = 0;
                    item.Debit = 0;
                }
            }
            return balanceSheetList;
        }

        /// <summary>
        /// Merges two query row sets into one row per customer or supplier: the first gives amounts
        /// before the period, the second amounts during it, and customers found only in the second
        /// are added as new rows.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetCustomerSupplierBalanceBy(DateTime fromDate, DateTime toDate, IList<Guid> customerIds,
            IList<Guid> accountIds, bool showZeroAccount, CustomerSupplierVO.Kinds clientKind, Data.VO.Commons.BranchVO branch, CurrencyVO currency, IList<Guid> costCenterIds, IList<Guid> parentIds)
        {
            // results[0] and results[1] are lists of object[] rows in the column layout read
            // below; the indexes must match the query's column order.
            IList results = await new TrialBalanceDAO().GetCustomerSupplierBalanceBy(fromDate, toDate, customerIds, accountIds, showZeroAccount, clientKind, branch, currency, costCenterIds, parentIds);

            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            int i = 0;
            // Layout per row: 0–1 amounts, 2 customer id, 3 code, 4 number, 5–6 names, 7–10 the
            // customer's account (id, code, names) or null at 7, 11 row Id, 12 account code, 13–14
            // names.
            foreach (object[] item in (IList)results[0])
            {
                i = 0;
                // Columns 0 and 1 are unboxed with a direct cast, so they must arrive as decimal;
                // later columns go through Convert and accept other numeric or string types.
                trialBalance.BeforeSelectedPeriodDebit = (decimal)item[i++];
                trialBalance.BeforeSelectedPeriodCredit = (decimal)item[i++];
                trialBalance.Customer = new CustomerSupplierVO();
                trialBalance.Customer.Id = (Guid)item[i++];
                trialBalance.Customer.Code = Convert.ToString(item[i++]);
                trialBalance.Customer.Number = Convert.ToInt32(item[i++]);
                trialBalance.Customer.LocalName = Convert.ToString(item[i++]);
                trialBalance.Customer.EnglishName = Convert.ToString(item[i++]);
                //customer can be without account
                if (item[i] != null)
                {
                    // The customer's account is built only when column 7 holds a value.
                    trialBalance.Customer.Account = new AccountVO();
                    trialBalance.Customer.Account.Id = (Guid)item[i++];
                    trialBalance.Customer.Account.Code = Convert.ToInt64(item[i++]);
                    trialBalance.Customer.Account.LocalName = Convert.ToString(item[i++]);
                    trialBalance.Customer.Account.EnglishName = Convert.ToString(item[i++]);
                }
                else
                {
                    // With no customer account, i jumps over columns 7–10 so the reads below still
                    // land on columns 11–14.
                    i += 4;
                }
                // Row Id, account code and names come from columns 11–14, separate from the
                // customer account read above.
                trialBalance.Id = (Guid)item[i++];
                trialBalance.AccountCode = Convert.ToInt64(item[i++]);
                trialBalance.LocalName = Convert.ToString(item[i++]);
                trialBalance.EnglishName = Convert.ToString(item[i++]);
                trialBalances.Add(trialBalance);
                // A fresh object for the next row, because the one just added is stored in the
                // list by reference.
                trialBalance = new TrialBalanceVO();
            }

            int rowIndex = 0;
            // Second set: amounts during the period, matched to existing rows by the customer id
            // in column 2.
            foreach (object[] item in (IList)results[1])
            {
                i = 0;
                if (trialBalances.Any(o => o.Customer.Id == (Guid)item[2]))
                {
                    // First takes the first row with that customer id, so only that row receives
                    // the during-period amounts.
                    rowIndex = trialBalances.IndexOf(trialBalances.First(o => o.Customer.Id == (Guid)item[2]));
                }
                else
                {
                    rowIndex = trialBalances.Where(o => o.AccountCode != 0).ToList().Count;
                    // A customer with no row in the first set gets a new row built from the same
                    // column layout, with columns 0–1 read as during-period amounts and no
                    // before-period amounts set.
                    trialBalance = new TrialBalanceVO();
                    trialBalance.DuringSelectedPeriodDebit = Convert.ToDecimal(item[i++]);
                    trialBalance.DuringSelectedPeriodCredit = Convert.ToDecimal(item[i++]);
                    trialBalance.Customer = new CustomerSupplierVO();
                    trialBalance.Customer.Id = (Guid)item[i++];
                    trialBalance.Customer.Code = Convert.ToString(item[i++]);
                    trialBalance.Customer.Number = Convert.ToInt32(item[i++]);
                    trialBalance.Customer.LocalName = Convert.ToString(item[i++]);
                    trialBalance.Customer.EnglishName = Convert.ToString(item[i++]);
                    if (item[i] != null)
                    {
                        trialBalance.Customer.Account = new AccountVO();
                        trialBalance.Customer.Account.Id = (Guid)item[i++];
                        trialBalance.Customer.Account.Code = Convert.ToInt64(item[i++]);
                        trialBalance.Customer.Account.LocalName = Convert.ToString(item[i++]);
                        trialBalance.Customer.Account.EnglishName = Convert.ToString(item[i++]);
                    }
                    else
                    {
                        i += 4;
                    }
                    trialBalance.Id = (Guid)item[i++];
                    trialBalance.AccountCode = Convert.ToInt64(item[i++]);
                    trialBalance.LocalName = Convert.ToString(item[i++]);
                    trialBalance.EnglishName = Convert.ToString(item[i++]);
                    trialBalances.Add(trialBalance);
                    // continue skips the update block below, which is for customers already
                    // present.
                    continue;
                } //end else

                // Updates an existing row: columns 0–1 give the during-period amounts, and columns
                // 8–10, the customer account's code and names in the layout, replace the account
                // code and names read from columns 12–14 of the first set.
                trialBalances[rowIndex].DuringSelectedPeriodDebit = Convert.ToDecimal(item[0]);
                trialBalances[rowIndex].DuringSelectedPeriodCredit = Convert.ToDecimal(item[1]);
                trialBalances[rowIndex].AccountCode = Convert.ToInt64(item[8]);
                trialBalances[rowIndex].LocalName = Convert.ToString(item[9]);
                trialBalances[rowIndex].EnglishName = Convert.ToString(item[10]);

            } //end foreach trailbalance  
            // When showZeroAccount is set, customers listed in customerIds that neither query
            // returned are appended as rows without amounts.
            await addCustomerZeroAccount(trialBalances, customerIds, showZeroAccount);
            return trialBalances;

        }
        /// <summary>
        /// Appends a row for each requested customer or supplier missing from trialBalances, using
        /// identity and account data only.
        /// </summary>
        private async Task addCustomerZeroAccount(IList<TrialBalanceVO> trialBalances, IList<Guid> customerIds, bool showZeroAccount)
        {
            if (showZeroAccount)
            {
                // Removes the Ids already present; for example customerIds {c1, c2, c3} with rows
                // for c1 leaves {c2, c3}. customerIds must not be null on this path, since Except
                // throws on a null source.
                customerIds = customerIds.Except(trialBalances.Select(o => o.Customer.Id).ToList()).ToList();
                // Nothing to fetch, so the CustomerSupplierDAO query is skipped.
                if (customerIds.Count == 0) return;
                IList customers = await new CustomerSupplierDAO().GetBy(customerIds);
                // Row layout: 0 id, 1 code, 2–3 names, then 4–6 an account code and names, or 7–9
                // a second account code and names used when column 4 is null.
                foreach (object[] item in customers)
                {
                    TrialBalanceVO trialBalance = new TrialBalanceVO();
                    trialBalance.Customer = new CustomerSupplierVO();
                    // The row Id is set to the customer id, so this row is matched by customer in
                    // later calls that compare Ids.
                    trialBalance.Id = trialBalance.Customer.Id = (Guid)item[0];
                    trialBalance.Customer.Code = Convert.ToString(item[1]);
                    trialBalance.Customer.LocalName = Convert.ToString(item[2]);
                    trialBalance.Customer.EnglishName = Convert.ToString(item[3]);
                    if (item[4] != null)
                    {
                        trialBalance.AccountCode = Convert.ToInt64(item[4]);
                        trialBalance.LocalName = (string)item[5];
                        trialBalance.EnglishName = (string)item[6];
                    }
                    else
                    {
                        trialBalance.AccountCode = Convert.ToInt64(item[7]);
                        trialBalance.LocalName = (string)item[8];
                        trialBalance.EnglishName = (string)item[9];
                    }
                    trialBalances.Add(trialBalance);
                }
            }
            if (!showZeroAccount)
            {
                trialBalances = trialBalances.Where(o => o.MonthlyBalance != 0).ToList();
            }

        }


        /// <summary>
        /// This function return the number of children by the account code
        /// </summary>
        /// <param name="id">parent id</param>
        /// <param name="currentList"></param>
        /// <param name="accountParentId"></param>
        /// <returns></returns>
        private int getAllChildren(Guid id, IList<TrialBalanceVO> currentList, Guid accountParentId)
        {
            // Direct children of id; the NodeType ordering does not change the count or the sums.
            var list = currentList.Where(o => o.ParentId == id).OrderBy(o => o.NodeType);
            foreach (TrialBalanceVO vo in list.ToList())
            {
                // Every descendant, Main or Sub, adds one to the shared childrenCount, so nested
                // levels add to the same total; the recursive return value is not needed because
                // the field already holds it.
                childrenCount++;
                if (vo.NodeType == AccountVO.NodeTypes.Main)
                {
                    // Goes down into a nested Main row; only Sub rows below it add amounts.
                    getAllChildren(vo.Id, currentList, accountParentId);
                }
                else if (vo.NodeType == AccountVO.NodeTypes.Sub)
                {
                    childrenDebitSum += vo.Debit;
                    childrenCreditSum += vo.Credit;
                }
            }
            return childrenCount;
        }
        /// <summary>
        /// This function return the final list of balance sheet
        /// </summary>
        /// <param name="showParent"></param>
        /// <param name="showZeroAccount"></param>
        /// <param name="currency"></param>
        /// <param name="branch"></param>
        /// <param name="accountLevel"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<IList<TrialBalanceVO>> BalanceSheet(bool showParent, bool showZeroAccount, CurrencyVO currency, Data.VO.Commons.BranchVO branch, int accountLevel, DateTime fromDate, DateTime toDate
                                                              , IList<int> accountTypes, AccountVO accountMain, IList<int> accountTypesIncomeStatment, int accountTypeReport, IList<Guid> costCenterIds)
        {
            // Produces the balance-sheet rows: query, optional merge of income-statement results
            // into a profit or loss row, tree building, per-Main subtotal rows, then filtering and
            // a final total.
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            TrialBalanceDAO dao = new TrialBalanceDAO();
            // The DAO returns several result sets: [0] becomes the balance-sheet rows, and [1] is
            // read only when income-statement account types are given.
            IList listResults = await dao.GetBalanceSheet(showZeroAccount, currency, branch, fromDate, toDate, accountTypes, accountTypesIncomeStatment, accountTypeReport, costCenterIds);
            list = await dao.getTrialBalances((IList)listResults[0]);
            // The row whose Id is Guid.Empty is removed before the tree is built; Single throws if
            // the set holds more than one such row.
            if (list.Any(o => o.Id == Guid.Empty))
            {
                TrialBalanceVO totalVO = list.Single(o => o.Id == Guid.Empty);
                list.Remove(totalVO);
            }


            // With a null accountTypesIncomeStatment no profit or loss row is added or updated.
            if (accountTypesIncomeStatment != null)
            {
                IList<TrialBalanceVO> listTrialBalance = await dao.getTrialBalances((IList)listResults[1]);
                await addNetProfitOrLoss(list, listTrialBalance, currency, branch, fromDate, toDate, accountTypesIncomeStatment);
            }
            // The profit or loss row is added before the tree is built so that it lands under its
            // parent and counts in that parent's rollup.
            list = await addTheRestOfAccounts(list, accountMain);
            // Union copies the tree rows into balanceSheetList, dropping duplicates by
            // TrialBalanceVO equality; balanceSheetMainTotal then inserts subtotal rows into this
            // copy while reading list.
            balanceSheetList = balanceSheetList.Union(list).ToList();
            list = balanceSheetMainTotal(list);
            // The returned list is balanceSheetList with its subtotal rows, filtered and given a
            // final total row.
            list = await BalanceSheetFilter(list, true, false, accountLevel, accountMain, accountTypeReport);

            return list;

        }

        /// <summary>
        /// Drops rows by the options, then appends a total row whose name comes from the net-profit
        /// or net-lose default account, plus a header row for accountMain in the root-total case.
        /// </summary>
        private async Task<IList<TrialBalanceVO>> BalanceSheetFilter(IList<TrialBalanceVO> list, bool showParent, bool showZeroAccount, int accountLevel, AccountVO accountMain, int accountTypeReport)
        {
            if (!showParent)
            {
                list = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).ToList();
            }

            // With only Sub rows left, a row is dropped when its credit and debit balances are
            // equal; for example 300 and 300 is dropped, 300 and 0 is kept.
            if (!showZeroAccount && !showParent)
            {
                list = list.Where(o => o.BalanceCredit != o.BalanceDebit).ToList();
            }
            else if (!showZeroAccount & showParent)
            {
                // With Main rows shown, a row stays if any of its four amounts is nonzero, so
                // subtotal and Main rows whose amounts were moved to a subtotal can drop out when
                // all four are zero.
                list = list.Where(o => o.Credit != 0 || o.Debit != 0 || o.BalanceCredit != 0 || o.BalanceDebit != 0).ToList();
            }
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
            // The root-level total is built only for report type 1 with Main rows shown and a
            // level below 100.
            if (showParent && accountLevel < 100 && accountTypeReport == 1)
            {
                TrialBalanceVO total = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = -list.Where(o => o.NodeType == AccountVO.NodeTypes.Main && o.TreeLevel == 0 && o.Debit > 0).Sum(o => o.Debit),
                    Credit = -list.Where(o => o.NodeType == AccountVO.NodeTypes.Main && o.TreeLevel == 0 && o.Credit > 0).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Main && o.TreeLevel == 0 && o.BalanceDebit > 0).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Main && o.TreeLevel == 0 && o.BalanceCredit > 0).Sum(o => o.BalanceCredit),
                    IsBalanceSheetTotal = true,
                    NodeType = AccountVO.NodeTypes.Main
                };
                // Renames the total after the net-lose default account when its Balance is below
                // zero, otherwise after the net-profit one.
                total = await getBalanceSheetFinalAccount(total);
                list.Insert(list.Count, total);
                if (accountMain != null)
                {
                    // Header row for accountMain at level 0 repeating the total's amounts,
                    // inserted at the top.
                    TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                    {
                        Debit = total.Debit,
                        Credit = total.Credit,
                        BalanceDebit = total.BalanceDebit,
                        BalanceCredit = total.BalanceCredit,
                        LocalName = accountMain.LocalName,
                        EnglishName = accountMain.EnglishName,
                        TreeLevel = 0,
                        ParentId = Guid.Empty,
                        NodeType = AccountVO.NodeTypes.Main
                    };
                    list.Insert(0, trialBalanceVO);
                }
            }

            else if (!showParent || accountLevel >= 100 && accountTypeReport == 1)
            {
                TrialBalanceVO total = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = -list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Debit),
                    Credit = -list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BalanceCredit),
                    IsBalanceSheetTotal = true,
                    NodeType = AccountVO.NodeTypes.Main
                };
                total = await getBalanceSheetFinalAccount(total);
                list.Insert(list.Count, total);
            }

            return list;
        }

        /// <summary>
        /// Folds the income-statement rows into one profit or loss row of the balance sheet: either
        /// adds to that account's existing row or inserts a new row for it.
        /// </summary>
        private async Task addNetProfitOrLoss(IList<TrialBalanceVO> list, IList<TrialBalanceVO> listTrialBalance, CurrencyVO currency, Data.VO.Commons.BranchVO branch, DateTime fromDate, DateTime toDate, IList<int> accountTypesIncomeStatment)
        {
            decimal sumDebit = listTrialBalance.Sum(o => o.Debit);
            decimal sumCredit = listTrialBalance.Sum(o => o.Credit);
            // The sign of the summed Balance chooses the target account: above zero uses the
            // profit-and-loss default account, zero or below uses the net-profit one.
            decimal balance = listTrialBalance.Sum(o => o.Balance);
            //get default account
            AccountVO account;
            if (balance > 0)
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.ProfitAndLoss);
            }
            else
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.NetProfit);
            }

            // SingleOrDefault throws if two rows share the account's Id; when none matches it
            // returns null, and IndexOf(null) gives -1 for a list without null entries.
            int index = list.IndexOf(list.SingleOrDefault(o => o.Id == account.Id));
            if (index>=0)
            {
                // Adds the income-statement credit and debit totals to the account's existing row.
                list[index].Credit += listTrialBalance.Sum(o => o.Credit);
                list[index].Debit += listTrialBalance.Sum(o => o.Debit);
            }
            else
            {
                // With an empty list there is no last row to insert before, since Count - 1 would
                // be -1, so nothing is added.
                if (list.Count==0)
                {
                    return;
                }

                // The new row goes just before the current last row; account.Parent must be set,
                // since its Id and AccountLevel are read here.
                list.Insert(list.Count - 1, new TrialBalanceVO
                {
                    AccountCode = account.Code,
                    LocalName = account.LocalName,
                    EnglishName = account.EnglishName,
                    Id = account.Id,
                    NodeType = account.Type,
                    ParentId=account.Parent.Id,
                    TreeLevel=account.AccountLevel,
                    ParentTreeLevel=account.Parent.AccountLevel,
                    Debit = sumDebit,
                    Credit = sumCredit,
                    BalanceDebit = 1,
                    BalanceCredit = 2,
                    AccountType=account.AccountType
                });
            }
        }


        #endregion

        #region General Trial Balance

        /// <summary>
        /// This function get the Trail Balance between two dates
        /// </summary>
        /// <param name="showParent"></param>
        /// <param name="showZeroAccount"></param>
        /// <param name="currency"></param>
        /// <param name="fromDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public async Task<IList<TrialBalanceVO>> GetGeneralTrialBalance(bool showParent, bool showZeroAccount, CurrencyVO currency, Data.VO.Commons.BranchVO branch, int accountLevel, DateTime fromDate, DateTime toDate, AccountVO accountMain)
        {

            // Produces the general trial balance: query, period and net profit or loss rows, tree
            // building, filtering and totals.
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            list = await new TrialBalanceDAO().GetGeneralTrialBalance(showZeroAccount, currency, branch, fromDate, toDate);
            // Runs before tree building so that the profit or loss rows it adds or changes sit
            // under their parents and count in the Main rollups.
            await assignPeriodProfit_Loss(list);
            list = await addTheRestOfAccounts(list, accountMain);

            // Filters with isTrialBalance left at true, so zero rows are judged on the six balance
            // and opening-balance amounts.
            list = TrialBalanceFilter(list, showParent, showZeroAccount, accountLevel, accountMain);
            BindAccountMain(ref list, accountMain);
            return list;

        }
        /// <summary>
        /// Sets AccountMain on every row in place; the list itself is not replaced.
        /// </summary>
        private void BindAccountMain(ref IList<TrialBalanceVO> list, AccountVO accountMain)
        {
            foreach (TrialBalanceVO item in list)
            {
                item.AccountMain = accountMain;
            }
        }
        /// <summary>
        /// This function adds the needed line and filter the result.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="showZeroAccount"></param>
        /// <param name="accountLevel"></param>
        /// <param name="isTrialBalance"></param>
        /// <param name="accountMain"></param>
        /// <returns></returns>
        private IList<TrialBalanceVO> TrialBalanceFilter(IList<TrialBalanceVO> list, bool showParent,
            bool showZeroAccount,
            int accountLevel, AccountVO accountMain, bool isTrialBalance = true)
        {
            // Without parents only Sub rows remain, and the total below is then built from Sub
            // rows.
            if (!showParent)
            {
                list = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).ToList();
            }
            // For trial balances a row stays if any of its six balance or opening-balance amounts
            // is positive; a row with all six at zero or below is dropped.
            if (!showZeroAccount & isTrialBalance)
            {
                list = list.Where(o => o.BalanceDebit > 0 || o.BalanceCredit > 0 || o.BalanceDebitGeneral > 0 || o.BalanceCreditGeneral >
                0 || o.OpeningBalanceDebit > 0 || o.OpeningBalanceCredit > 0).ToList();
            }
            else if (!showZeroAccount && !isTrialBalance)
            {
                list = list.Where(o => o.BalanceCredit > 0 || o.BalanceDebit > 0).ToList();
            }
            // accountLevel is an inclusive maximum on TreeLevel; 100 or more turns the total below
            // into a Sub-row sum.
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
            if (showParent && accountLevel < 100)
            {
                // Sums only root Main rows (TreeLevel 0), since each already holds the rollup of
                // its whole subtree; adding the deeper rows too would count amounts more than
                // once.
                TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = list.Where(o => o.NodeType ==
                    AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.Debit),
                    Credit = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType ==
                    AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType ==
                    AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceCredit),
                    BalanceDebitGeneral = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceDebitGeneral),
                    BalanceCreditGeneral = list.Where(o => o.NodeType ==
                    AccountVO.NodeTypes.Main && o.TreeLevel == 0).Sum(o => o.BalanceCreditGeneral),
                    IsBalanceSheetTotal = true,
                    NodeType = AccountVO.NodeTypes.Main
                };
                // Appended as the last row; the header row below copies its amounts.
                list.Insert(list.Count, trialBalanceVO);
                if (accountMain != null)
                {
                    // Header for accountMain at level 0 with an empty ParentId, inserted as the
                    // first row.
                    TrialBalanceVO newTrialBalanceVO = new TrialBalanceVO
                    {
                        Debit = trialBalanceVO.Debit,
                        Credit = trialBalanceVO.Credit,
                        BalanceDebit = trialBalanceVO.BalanceDebit,
                        BalanceCredit = trialBalanceVO.BalanceCredit,
                        BalanceDebitGeneral = trialBalanceVO.BalanceDebitGeneral,
                        BalanceCreditGeneral = trialBalanceVO.BalanceCreditGeneral,
                        LocalName = accountMain.LocalName,
                        EnglishName = accountMain.EnglishName,
                        TreeLevel = 0,
                        ParentId = Guid.Empty,
                        NodeType = AccountVO.NodeTypes.Main
                    };
                    list.Insert(0, newTrialBalanceVO);
                }
            }

            else if (!showParent || accountLevel >= 100)
            {
                // Total of Sub rows, including opening balances, which the root-total branch
                // leaves unset.
                TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    Debit = list.Where(o => o.NodeType ==
                    AccountVO.NodeTypes.Sub).Sum(o => o.Debit),
                    Credit = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Sub && o.Credit > 0).Sum(o => o.Credit),
                    BalanceDebit = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Sub).Sum(o => o.BalanceDebit),
                    BalanceCredit = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Sub).Sum(o => o.BalanceCredit),
                    BalanceDebitGeneral = list.Where(o => o.NodeType ==
                   AccountVO.NodeTypes.Sub).Sum(o => o.BalanceDebitGeneral),
                    BalanceCreditGeneral = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BalanceCreditGeneral),
                    OpeningBalanceDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OpeningBalanceDebit),
                    OpeningBalanceCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OpeningBalanceCredit),
                    IsBalanceSheetTotal = true,
                    NodeType = AccountVO.NodeTypes.Main
                };
                list.Insert(list.Count, trialBalanceVO);
            }
            return list;
        }


        /// <summary>
        /// This function assign the period loss or profit
        /// </summary>
        /// <param name="list"></param>
        private async Task assignPeriodProfit_Loss(IList<TrialBalanceVO> list)
        {
            // Only Sub rows are summed, so the two differences below are based on leaf accounts.
            decimal debitBalanceGeneral = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BalanceDebitGeneral);
            decimal creditBalanceGeneral = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BalanceCreditGeneral);
            decimal OpeningBalanceDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OpeningBalanceDebit);
            decimal OpeningBalanceCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OpeningBalanceCredit);

            TrialBalanceVO accountPeriodProfit_Loss = new TrialBalanceVO();
            decimal balanceGeneral;
            AccountVO account;
            // A debit-heavy general balance posts the difference as a credit on the period-loss
            // account; for example debit 1500 and credit 1000 give a credit of 500.
            if (debitBalanceGeneral > creditBalanceGeneral)
            {
                balanceGeneral = debitBalanceGeneral - creditBalanceGeneral;
                //default account to be get
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.PeriodLoss);
                // A missing default account stops the report with a BEException naming the account
                // kind.
                if (account == null)
                {
                    throw new BEException("Period Loss", BEException.MessageNumber.NoDefaultAccount);
                }
                accountPeriodProfit_Loss.BalanceDebitGeneral = 0;
                accountPeriodProfit_Loss.BalanceCreditGeneral = balanceGeneral;
                insertAccountPeriodProfit_Loss(ref list, account, accountPeriodProfit_Loss);
            }
            else
            {
                // Equal totals also take this branch and post a zero debit to the period-profit
                // account.
                balanceGeneral = creditBalanceGeneral - debitBalanceGeneral;
                //default account to be get
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.PeriodProfit);
                if (account == null)
                {
                    throw new BEException("Period Profit", BEException.MessageNumber.NoDefaultAccount);
                }
                accountPeriodProfit_Loss.BalanceDebitGeneral = balanceGeneral;
                accountPeriodProfit_Loss.BalanceCreditGeneral = 0;
                insertAccountPeriodProfit_Loss(ref list, account, accountPeriodProfit_Loss);
            }
            // Opening balances: an excess of debit posts the difference as an opening credit on
            // the net-lose account, an excess of credit posts it as an opening debit on the
            // net-profit account, and equal totals add nothing.
            if (OpeningBalanceDebit > OpeningBalanceCredit)
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.NetLose);
                if (account == null)
                {
                    throw new BEException("Net Lose", BEException.MessageNumber.NoDefaultAccount);
                }
                balanceGeneral = OpeningBalanceDebit - OpeningBalanceCredit;
                // A new carrier row, so amounts from the first posting are not sent again.
                accountPeriodProfit_Loss = new TrialBalanceVO();
                accountPeriodProfit_Loss.OpeningBalanceCredit = balanceGeneral;
                insertAccountPeriodProfit_Loss(ref list, account, accountPeriodProfit_Loss);
            }
            else if (OpeningBalanceDebit < OpeningBalanceCredit)
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.NetProfit);
                if (account == null)
                {
                    throw new BEException("Net Profit", BEException.MessageNumber.NoDefaultAccount);
                }
                balanceGeneral = OpeningBalanceCredit - OpeningBalanceDebit;
                accountPeriodProfit_Loss = new TrialBalanceVO();
                accountPeriodProfit_Loss.OpeningBalanceDebit = balanceGeneral;
                insertAccountPeriodProfit_Loss(ref list, account, accountPeriodProfit_Loss);
            }
        }

        /// <summary>
        /// This function insert the period loss accounts
        /// </summary>
        /// <param name="list"></param>
        /// <param name="account"></param>
        /// <param name="accountPeriodProfit_Loss"></param>
        private void insertAccountPeriodProfit_Loss(ref IList<TrialBalanceVO> list, AccountVO account, TrialBalanceVO accountPeriodProfit_Loss)
        {
            // If the default account already has a row, its identity fields are overwritten from
            // the account and its amounts are merged; otherwise the carrier row itself becomes the
            // account's row.
            if (list.Any(o => o.Id == account.Id))
            {
                int index = list.IndexOf(list.Single(o => o.Id == account.Id));
                list[index].AccountCode = account.Code;
                list[index].LocalName = account.LocalName;
                list[index].EnglishName = account.EnglishName;
                list[index].TreeLevel = account.AccountLevel;
                list[index].Id = account.Id;
                // account.Parent must be set, since its Id is read here and in the insert branch
                // below.
                list[index].ParentId = account.Parent.Id;
                list[index].NodeType = AccountVO.NodeTypes.Sub;
                // Four cases by which side the existing and incoming general balances are on: same
                // side adds, opposite sides subtract and flip when the result goes negative.
                if (list[index].BalanceCreditGeneral > 0 && accountPeriodProfit_Loss.BalanceCreditGeneral > 0)
                {
                    list[index].BalanceCreditGeneral += accountPeriodProfit_Loss.BalanceCreditGeneral;
                }
                else if (list[index].BalanceCreditGeneral > 0 && accountPeriodProfit_Loss.BalanceDebitGeneral > 0)
                {
                    // Example: existing credit 800 and incoming debit 1000 give 800 - 1000 = -200,
                    // so the row ends with debit 200 and credit 0.
                    list[index].BalanceCreditGeneral -= accountPeriodProfit_Loss.BalanceDebitGeneral;
                    if (list[index].BalanceCreditGeneral < 0)
                    {
                        list[index].BalanceDebitGeneral = Math.Abs(list[index].BalanceCreditGeneral);
                        list[index].BalanceCreditGeneral = 0;
                    }
                }
                else if (list[index].BalanceDebitGeneral > 0 && accountPeriodProfit_Loss.BalanceCreditGeneral > 0)
                {
                    // Example: existing debit 300 and incoming credit 500 give -200, so the row
                    // ends with credit 200 and debit 0.
                    list[index].BalanceDebitGeneral -= accountPeriodProfit_Loss.BalanceCreditGeneral;
                    if (list[index].BalanceDebitGeneral < 0)
                    {
                        list[index].BalanceCreditGeneral = Math.Abs(list[index].BalanceDebitGeneral);
                        list[index].BalanceDebitGeneral = 0;
                    }
                }
                else if (list[index].BalanceDebitGeneral > 0 && accountPeriodProfit_Loss.BalanceDebitGeneral > 0)
                {
                    list[index].BalanceDebitGeneral += accountPeriodProfit_Loss.BalanceDebitGeneral;
                }

                // An incoming opening credit is taken from the opening debit; for example 300 -
                // 500 = -200 leaves an opening credit of 200 and an opening debit of 0.
                list[index].OpeningBalanceDebit -= accountPeriodProfit_Loss.OpeningBalanceCredit;
                if (list[index].OpeningBalanceDebit < 0)
                {
                    list[index].OpeningBalanceCredit = Math.Abs(list[index].OpeningBalanceDebit);
                    list[index].OpeningBalanceDebit = 0;
                }
                else if (list[index].OpeningBalanceDebit > 0)
                {
                    list[index].OpeningBalanceDebit += accountPeriodProfit_Loss.OpeningBalanceDebit;
                }
            }
            else
            {
                // The carrier row is filled with the account's identity and appended, keeping only
                // the amounts set by assignPeriodProfit_Loss.
                accountPeriodProfit_Loss.AccountCode = account.Code;
                accountPeriodProfit_Loss.LocalName = account.LocalName;
                accountPeriodProfit_Loss.EnglishName = account.EnglishName;
                accountPeriodProfit_Loss.TreeLevel = account.AccountLevel;
                accountPeriodProfit_Loss.Id = account.Id;
                accountPeriodProfit_Loss.ParentId = account.Parent.Id;
                accountPeriodProfit_Loss.NodeType = AccountVO.NodeTypes.Sub;
                list.Insert(list.Count, accountPeriodProfit_Loss);
            }
        }


        /// <summary>
        /// This function return the final account
        /// </summary>
        /// <param name="total"></param>
        /// <returns></returns>
        private async Task<TrialBalanceVO> getBalanceSheetFinalAccount(TrialBalanceVO total)
        {
            //default account to be get
            AccountVO account = null;
            // The sign of the total's Balance picks the default account: below zero the net-lose
            // account, otherwise the net-profit one.
            if (total.Balance < 0)
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.NetLose);
            }
            else
            {
                account = await beAccount.GetBy(AccountDefaultVO.DefaultAccountsTypes.NetProfit);
            }
            // Without a configured default account the total keeps the names it was created with.
            if (account != null)
            {
                total.LocalName = account.LocalName;
                total.EnglishName = account.EnglishName;
                total.AccountType = account.AccountType;
            }
            return total;
        }
        #endregion
        #region Monthly Comparison Trial Balance
        /// <summary>
        /// This function get Monthly Comparison Trial Balance
        /// </summary>
        /// <returns>IList<TrialBalanceVO></returns>
        public async Task<IList<TrialBalanceVO>> GetMonthlyComparisonTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, Data.VO.Commons.BranchVO branch, bool showParent, bool showZeroAccount, int accountLevel, AccountVO accountMain)
        {
            // Same path as the yearly report: query, add the rest of the accounts and build the
            // tree, filter, then bind accountMain.
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            list = await new TrialBalanceDAO().GetMonthlyComparisonTrialBalance(type, numbers, fromDate, toDate, currency, branch);
            list = await addTheRestOfAccounts(list, accountMain);

            list = FilterMonthlyComparisonTrialBalance(list, showParent, showZeroAccount, accountLevel, accountMain);
            BindAccountMain(ref list, accountMain);

            return list;
        }
        /// <summary>
        /// This function get Monthly Trial Balance
        /// </summary>
        /// <returns>IList<TrialBalanceVO></returns>
        public async Task<IList<TrialBalanceVO>> GetMonthlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, Data.VO.Commons.BranchVO branch, bool showParent, bool showZeroAccount, int accountLevel, AccountVO accountMain)
        {
            // Same path as the yearly report, with the monthly filter, which builds its total
            // after filtering.
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            list = await new TrialBalanceDAO().GetMonthlyTrialBalance(type, numbers, fromDate, toDate, currency, branch);
            list = await addTheRestOfAccounts(list, accountMain);

            list = FilterMonthlyTrialBalance(list, showParent, showZeroAccount, accountLevel, accountMain);
            BindAccountMain(ref list, accountMain);

            return list;
        }
        /// <summary>
        /// Drops rows by the options and appends a total; unlike the yearly and comparison filters,
        /// the total is built after filtering, so hidden rows are not counted.
        /// </summary>
        private IList<TrialBalanceVO> FilterMonthlyTrialBalance(IList<TrialBalanceVO> list, bool showParent,
                                                                bool showZeroAccount,
                                                                int accountLevel, AccountVO accountMain)
        {
            if (!showParent)
            {
                list = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).ToList();
            }
            // With only Sub rows left, a row is dropped when its monthly credit and debit balances
            // are equal.
            if (!showZeroAccount && !showParent)
            {
                list = list.Where(o => o.MonthlyBalanceCredit != o.MonthlyBalanceDebit).ToList();
            }
            else if (!showZeroAccount & showParent)
            {
                // With Main rows shown, a row stays if either monthly balance is nonzero.
                list = list.Where(o => o.MonthlyBalanceCredit != 0 || o.MonthlyBalanceDebit != 0).ToList();
            }
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
            TrialBalanceVO total = new TrialBalanceVO();
            if (showParent)
            {
                // Sums the Sub rows that survived the filters; the header row for accountMain is
                // added only in this branch.
                total = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    BeforeSelectedPeriodCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BeforeSelectedPeriodCredit),
                    BeforeSelectedPeriodDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.BeforeSelectedPeriodDebit),
                    DuringSelectedPeriodCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.DuringSelectedPeriodCredit),
                    DuringSelectedPeriodDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.DuringSelectedPeriodDebit)
                };
                if (accountMain != null)
                {
                    TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                    {
                        BeforeSelectedPeriodCredit = total.BeforeSelectedPeriodCredit,
                        BeforeSelectedPeriodDebit = total.BeforeSelectedPeriodDebit,
                        DuringSelectedPeriodCredit = total.DuringSelectedPeriodCredit,
                        DuringSelectedPeriodDebit = total.DuringSelectedPeriodDebit,
                        LocalName = accountMain.LocalName,
                        EnglishName = accountMain.EnglishName,
                        TreeLevel = 0,
                        ParentId = Guid.Empty,
                        NodeType = AccountVO.NodeTypes.Main
                    };
                    list.Insert(0, trialBalanceVO);
                }
            }
            else
            {
                // Without parents every remaining row is a Sub row, so all are summed, including
                // the balance-before, balance-during and total-balance columns that the other
                // branch leaves unset.
                total = new TrialBalanceVO
                {
                    LocalName = "الاجمالي",
                    EnglishName = "Total",
                    BeforeSelectedPeriodCredit = list.Sum(o => o.BeforeSelectedPeriodCredit),
                    BeforeSelectedPeriodDebit = list.Sum(o => o.BeforeSelectedPeriodDebit),

                    DuringSelectedPeriodCredit = list.Sum(o => o.DuringSelectedPeriodCredit),
                    DuringSelectedPeriodDebit = list.Sum(o => o.DuringSelectedPeriodDebit),
                    BalanceBeforeDebit = list.Sum(o => o.BalanceBeforeDebit),
                    BalanceBeforeCredit = list.Sum(o => o.BalanceBeforeCredit),
                    BalanceDuringDebit = list.Sum(o => o.BalanceDuringDebit),
                    BalanceDuringCredit = list.Sum(o => o.BalanceDuringCredit),
                    TotalBalanceDebit = list.Sum(o => o.TotalBalanceDebit),
                    TotalBalanceCredit = list.Sum(o => o.TotalBalanceCredit)
                };

            }
            list.Insert(list.Count, total);


            return list;
        }
        /// <summary>
        /// Same shape as the yearly filter, with month columns: the total is taken before filtering
        /// and a header for accountMain repeats it.
        /// </summary>
        private IList<TrialBalanceVO> FilterMonthlyComparisonTrialBalance(IList<TrialBalanceVO> list, bool showParent,
                                                                bool showZeroAccount,
                                                                int accountLevel, AccountVO accountMain)
        {
            // Taken before filtering, so it covers every Sub row even when some are hidden below.
            TrialBalanceVO total = getMonthlyComparisonTrialBalance(list);

            if (!showParent)
            {
                list = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).ToList();
            }
            if (!showZeroAccount && !showParent)
            {
                // With only Sub rows left, a row stays when its month credit total plus month
                // debit total is above zero.
                list = list.Where(o => o.MonthCreditTotal + o.MonthDebitTotal > 0).ToList();
            }
            else if (!showZeroAccount & showParent)
            {
                // With Main rows shown, a row stays if either month total is nonzero.
                list = list.Where(o => o.MonthCreditTotal != 0 || o.MonthDebitTotal != 0).ToList();
            }
            list = list.Where(o => o.TreeLevel <= accountLevel).ToList();
            list.Insert(list.Count, total);
            if (accountMain != null)
            {
                // Header row at level 0 with an empty ParentId, copying every month and month
                // total from the Total row.
                TrialBalanceVO trialBalanceVO = new TrialBalanceVO
                {
                    LocalName = accountMain.LocalName,
                    EnglishName = accountMain.EnglishName,
                    TreeLevel = 0,
                    ParentId = Guid.Empty,
                    NodeType = AccountVO.NodeTypes.Main,
                    JanuaryCredit = total.JanuaryCredit,
                    JanuaryDebit = total.JanuaryDebit,
                    FebruaryCredit = total.FebruaryCredit,
                    FebruaryDebit = total.FebruaryDebit,
                    MarchCredit = total.MarchCredit,
                    MarchDebit = total.MarchDebit,
                    AprilCredit = total.AprilCredit,
                    AprilDebit = total.AprilDebit,
                    MayCredit = total.MayCredit,
                    MayDebit = total.MayDebit,
                    JuneCredit = total.JuneCredit,
                    JuneDebit = total.JuneDebit,
                    JulyCredit = total.JulyCredit,
                    JulyDebit = total.JulyDebit,
                    AugustCredit = total.AugustCredit,
                    AugustDebit = total.AugustDebit,
                    SeptemberCredit = total.SeptemberCredit,
                    SeptemberDebit = total.SeptemberDebit,
                    OctoberCredit = total.OctoberCredit,
                    OctoberDebit = total.OctoberDebit,
                    NovemberCredit = total.NovemberCredit,
                    NovemberDebit = total.NovemberDebit,
                    DecemberCredit = total.DecemberCredit,
                    DecemberDebit = total.DecemberDebit,
                    MonthCreditTotal = total.MonthCreditTotal,
                    MonthDebitTotal = total.MonthDebitTotal
                };
                list.Insert(0, trialBalanceVO);
            }
            return list;
        }
        /// <summary>
        /// Sums each month and the month totals over Sub rows only, since Main rows already hold
        /// their subtree sums.
        /// </summary>
        private TrialBalanceVO getMonthlyComparisonTrialBalance(IList<TrialBalanceVO> list)
        {
            TrialBalanceVO trialBalanceVO = new TrialBalanceVO
            {
                LocalName = "الاجمالي",
                EnglishName = "Total",
                JanuaryCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JanuaryCredit),
                JanuaryDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JanuaryDebit),
                FebruaryCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.FebruaryCredit),
                FebruaryDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.FebruaryDebit),
                MarchCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MarchCredit),
                MarchDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MarchDebit),
                AprilCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.AprilCredit),
                AprilDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.AprilDebit),
                MayCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MayCredit),
                MayDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MayDebit),
                JuneCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JuneCredit),
                JuneDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JuneDebit),
                JulyCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JulyCredit),
                JulyDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.JulyDebit),
                AugustCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.AugustCredit),
                AugustDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.AugustDebit),
                SeptemberCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.SeptemberCredit),
                SeptemberDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.SeptemberDebit),
                OctoberCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OctoberCredit),
                OctoberDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.OctoberDebit),
                NovemberCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.NovemberCredit),
                NovemberDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.NovemberDebit),
                DecemberCredit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.DecemberCredit),
                DecemberDebit = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.DecemberDebit),
                MonthCreditTotal = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MonthCreditTotal),
                MonthDebitTotal = list.Where(o => o.NodeType == AccountVO.NodeTypes.Sub).Sum(o => o.MonthDebitTotal),
            };
            return trialBalanceVO;
        }
        #endregion
        #region Common finctions

        /// <summary>
        /// This Function get the rest of the account that does not have year and add it to the
        /// related year
        /// </summary>
        /// <returns></returns>
        private async Task<IList<TrialBalanceVO>> addTheRestOfAccounts(IList<TrialBalanceVO> list, AccountVO accountMain)
        {
            // May be this function is time consuming
            AccountDAO daoAccount = new AccountDAO();

            // Ids of the rows already returned, sent to the account query in slices of at most
            // 2000.
            List<Guid> accountIds = new List<Guid>();
            accountIds = list.Select(o => o.Id).ToList();
            // indexCount is the size of the current slice, capped at 2000; an empty list gives 0,
            // so no query is made and no account is added.
            int firstIndex = 0, indexCount = accountIds.Count;
            if (indexCount > 2000)
            {
                indexCount = 2000;
            }
            // Examples: 500 rows query one slice [0, 500), then indexCount becomes 2500 > 500,
            // which sets it to 500 - 500 = 0 and ends the loop; 3000 rows query [0, 2000) and then
            // [2000, 3000).
            while (accountIds.Count >= indexCount && indexCount != 0)
            {
                List<Guid> accountIdsRange = accountIds.GetRange(firstIndex, indexCount).ToList();
                // Each account the DAO returns for the slice is added below as a row without
                // amounts.
                IList<AccountVO> notSelectedAccounts = await daoAccount.GetAllExceptacc(accountIdsRange);

                firstIndex = indexCount;
                indexCount = indexCount + 2000;

                if (indexCount > accountIds.Count)
                {
                    firstIndex = indexCount - 2000;
                    indexCount = accountIds.Count - firstIndex;
                }
                else
                {
                    indexCount = 0;
                }

                foreach (AccountVO item in notSelectedAccounts)
                {
                    // Only identity, tree position, type, budget and cash-flow fields are copied;
                    // amounts are not set, so these rows add nothing to the rollups.
                    TrialBalanceVO vo = new TrialBalanceVO();
                    vo.AccountCode = item.Code;
                    vo.LocalName = item.LocalName;
                    vo.EnglishName = item.EnglishName;
                    vo.TreeLevel = item.AccountLevel;
                    vo.NodeType = item.Type;
                    vo.Id = item.Id;
                    vo.AccountType = item.AccountType;
                    vo.Budget = item.Budget;
                    vo.CashFlow = item.CashFlow;
                    // An account without a parent keeps ParentId unset, so it is placed under the
                    // root only if that matches the parentId given to PopulateTreeView.
                    if (item.Parent != null)
                    {
                        vo.ParentId = item.Parent.Id;
                        vo.ParentTreeLevel = item.Parent.AccountLevel;
                    }
                    list.Add(vo);
                }
            }
            // Builds the tree from accountMain when given, otherwise from rows whose ParentId is
            // Guid.Empty; rows whose parent chain never reaches that root are left out of the
            // result.
            return PopulateTreeView(list, accountMain != null ? accountMain.Id : Guid.Empty);
        }

        /// <summary>
        /// This function is a recursive to parent ane its children's
        /// </summary>
        /// <param name="list"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        private IList<TrialBalanceVO> PopulateTreeView(IList<TrialBalanceVO> list, Guid parentId)
        {
            // May be this function is time consuming

            listFiltered = list.Where(x => x.ParentId.Equals(parentId))
                    .OrderBy(o => o.NodeType).ToList().OrderBy(o => o.AccountCode).ToList();
            // Children of parentId, sorted by AccountCode: the second OrderBy re-sorts the whole
            // list, and because OrderBy is stable the NodeType order only decides between equal
            // codes.
            foreach (TrialBalanceVO item in listFiltered)
            {
                // A row whose Id is already in TreeList is skipped, so each account appears at
                // most once however often it occurs in list.
                if (TreeList.Any(o => o.Id == item.Id)) continue;
                if (item.NodeType == AccountVO.NodeTypes.Main)
                {
                    // Every accumulator is zeroed before this Main row's subtree is summed,
                    // because GetSumAllSub only adds to them.
                    childrenDebitSum = 0;
                    childrenCreditSum = 0;
                    SumBalanceDebit = 0;
                    SumBalanceCredit = 0;
                    SumBalanceDebitGeneral = 0;
                    SumBalanceCreditGeneral = 0;
                    beforeSelectedPeriodCredit = 0;
                    beforeSelectedPeriodDebit = 0;
                    duringSelectedPeriodCredit = 0;
                    duringSelectedPeriodDebit = 0;
                    JanuaryDebitSum = 0;
                    JanuaryCreditSum = 0;
                    FebruaryDebitSum = 0;
                    FebruaryCreditSum = 0;
                    MarchDebitSum = 0;
                    MarchCreditSum = 0;
                    AprilDebitSum = 0;
                    AprilCreditSum = 0;
                    MayDebitSum = 0;
                    MayCreditSum = 0;
                    JuneDebitSum = 0;
                    JuneCreditSum = 0;
                    JulyDebitSum = 0;
                    JulyCreditSum = 0;
                    AugustDebitSum = 0;
                    AugustCreditSum = 0;
                    SeptemberDebitSum = 0;
                    SeptemberCreditSum = 0;
                    OctoberDebitSum = 0;
                    OctoberCreditSum = 0;
                    NovemberDebitSum = 0;
                    NovemberCreditSum = 0;
                    DecemberDebitSum = 0;
                    DecemberCreditSum = 0;
                    MonthDebitTotalSum = 0;
                    MonthCreditTotalSum = 0;
                    Year1Credit = 0;
                    Year1Debit = 0;
                    Year2Credit = 0;
                    Year2Debit = 0;
                    Year3Credit = 0;
                    Year3Debit = 0;
                    openingBalanceCredit = 0;
                    openingBalanceDebit = 0;
                    // Sums all Sub rows below this Main row at any depth; it completes before the
                    // recursion further down, which resets the fields again for nested Main rows.
                    GetSumAllSub(item, list);
                    item.Debit = childrenDebitSum;
                    item.Credit = childrenCreditSum;
                    // Only the net side is written; for example balance debits 700 and credits 200
                    // give BalanceDebit 500, and equal sums give BalanceCredit 0.
                    if (SumBalanceDebit > SumBalanceCredit)
                    {
                        item.BalanceDebit = SumBalanceDebit - SumBalanceCredit;
                    }
                    else
                    {
                        item.BalanceCredit = Math.Abs(SumBalanceDebit - SumBalanceCredit);
                    }
                    // General balance is netted the same way, but the other side is cleared
                    // explicitly; for example debits 100 and credits 400 give credit 300 and debit
                    // 0.
                    if (SumBalanceDebitGeneral > SumBalanceCreditGeneral)
                    {
                        item.BalanceDebitGeneral = SumBalanceDebitGeneral - SumBalanceCreditGeneral;
                        item.BalanceCreditGeneral = 0;
                    }
                    else
                    {
                        item.BalanceCreditGeneral = Math.Abs(SumBalanceDebitGeneral - SumBalanceCreditGeneral);
                        item.BalanceDebitGeneral = 0;
                    }
                    item.OpeningBalanceCredit = openingBalanceCredit;
                    item.OpeningBalanceDebit = openingBalanceDebit;
                    item.BeforeSelectedPeriodCredit = beforeSelectedPeriodCredit;
                    item.BeforeSelectedPeriodDebit = beforeSelectedPeriodDebit;
                    item.DuringSelectedPeriodCredit = duringSelectedPeriodCredit;
                    item.DuringSelectedPeriodDebit = duringSelectedPeriodDebit;
                    item.JanuaryDebit = JanuaryDebitSum;
                    item.JanuaryCredit = JanuaryCreditSum;
                    item.FebruaryDebit = FebruaryDebitSum;
                    item.FebruaryCredit = FebruaryCreditSum;
                    item.MarchDebit = MarchDebitSum;
                    item.MarchCredit = MarchCreditSum;
                    item.AprilDebit = AprilDebitSum;
                    item.AprilCredit = AprilCreditSum;
                    item.MayDebit = MayDebitSum;
                    item.MayCredit = MayCreditSum;
                    item.JuneDebit = JuneDebitSum;
                    item.JuneCredit = JuneCreditSum;
                    item.JulyDebit = JulyDebitSum;
                    item.JulyCredit = JulyCreditSum;
                    item.AugustDebit = AugustDebitSum;
                    item.AugustCredit = AugustCreditSum;
                    item.SeptemberDebit = SeptemberDebitSum;
                    item.SeptemberCredit = SeptemberCreditSum;
                    item.OctoberDebit = OctoberDebitSum;
                    item.OctoberCredit = OctoberCreditSum;
                    item.NovemberDebit = NovemberDebitSum;
                    item.NovemberCredit = NovemberCreditSum;
                    item.DecemberDebit = DecemberDebitSum;
                    item.DecemberCredit = DecemberCreditSum;
                    item.MonthDebitTotal = MonthDebitTotalSum;
                    item.MonthCreditTotal = MonthCreditTotalSum;
                    item.Year1Debit = Year1Debit;
                    item.Year1Credit = Year1Credit;
                    item.Year2Debit = Year2Debit;
                    item.Year2Credit = Year2Credit;
                    item.Year3Debit = Year3Debit;
                    item.Year3Credit = Year3Credit;
                    // Names are indented with one space per tree level; for example a Main row at
                    // level 2 gets two leading spaces.
                    item.LocalName = "".PadRight(item.TreeLevel) + item.LocalName;
                    item.EnglishName = "".PadRight(item.TreeLevel) + item.EnglishName;
                }
                else
                {
                    // Sub rows get two more spaces than a Main row at the same level, so a Sub row
                    // at level 2 gets four.
                    item.LocalName = "".PadRight(item.TreeLevel + 2) + item.LocalName;
                    item.EnglishName = "".PadRight(item.TreeLevel + 2) + item.EnglishName;
                }
                // Adding the row before recursing gives pre-order: each Main row comes directly
                // before its descendants.
                TreeList.Add(item);
                if (item.NodeType == AccountVO.NodeTypes.Main)
                {
                    // The recursion returns TreeList itself, so this assignment keeps the same
                    // list and its rows.
                    TreeList = PopulateTreeView(list, item.Id);
                }
            }
            return TreeList;
        }


        /// <summary>
        /// This funcion sums children debit and credit of sub account
        /// This function used in income statment while getting sum of debit and credit in main account
        /// </summary>
        /// <param name="item"></param>
        /// <param name="list"></param>
        private void GetSumAllSub(TrialBalanceVO item, IList<TrialBalanceVO> list)
        {
            // Direct children of item; only Sub children add amounts, and a Main child is summed
            // through its own children, so each Sub row at any depth is counted once.
            listSums = list.Where(o => o.ParentId == item.Id).OrderBy(o => o.NodeType).ToList();
            foreach (TrialBalanceVO sum in listSums)
            {
                if (sum.NodeType == AccountVO.NodeTypes.Sub)
                {
                    childrenDebitSum += sum.Debit;
                    childrenCreditSum += sum.Credit;
                    SumBalanceDebit += sum.BalanceDebit;
                    SumBalanceCredit += sum.BalanceCredit;
                    SumBalanceDebitGeneral += sum.BalanceDebitGeneral;
                    SumBalanceCreditGeneral += sum.BalanceCreditGeneral;
                    openingBalanceCredit += sum.OpeningBalanceCredit;
                    openingBalanceDebit += sum.OpeningBalanceDebit;
                    beforeSelectedPeriodDebit += sum.BeforeSelectedPeriodDebit;
                    beforeSelectedPeriodCredit += sum.BeforeSelectedPeriodCredit;
                    duringSelectedPeriodDebit += sum.DuringSelectedPeriodDebit;
                    duringSelectedPeriodCredit += sum.DuringSelectedPeriodCredit;
                    JanuaryDebitSum += sum.JanuaryDebit;
                    JanuaryCreditSum += sum.JanuaryCredit;
                    FebruaryDebitSum += sum.FebruaryDebit;
                    FebruaryCreditSum += sum.FebruaryCredit;
                    MarchDebitSum += sum.MarchDebit;
                    MarchCreditSum += sum.MarchCredit;
                    AprilDebitSum += sum.AprilDebit;
                    AprilCreditSum += sum.AprilCredit;
                    MayDebitSum += sum.MayDebit;
                    MayCreditSum += sum.MayCredit;
                    JuneDebitSum += sum.JuneDebit;
                    JuneCreditSum += sum.JuneCredit;
                    JulyDebitSum += sum.JulyDebit;
                    JulyCreditSum += sum.JulyCredit;
                    AugustDebitSum += sum.AugustDebit;
                    AugustCreditSum += sum.AugustCredit;
                    SeptemberDebitSum += sum.SeptemberDebit;
                    SeptemberCreditSum += sum.SeptemberCredit;
                    OctoberDebitSum += sum.OctoberDebit;
                    OctoberCreditSum += sum.OctoberCredit;
                    NovemberDebitSum += sum.NovemberDebit;
                    NovemberCreditSum += sum.NovemberCredit;
                    DecemberDebitSum += sum.DecemberDebit;
                    DecemberCreditSum += sum.DecemberCredit;
                    MonthDebitTotalSum += sum.MonthDebitTotal;
                    MonthCreditTotalSum += sum.MonthCreditTotal;
                    Year1Debit += sum.Year1Debit;
                    Year1Credit += sum.Year1Credit;
                    Year2Debit += sum.Year2Debit;
                    Year2Credit += sum.Year2Credit;
                    Year3Debit += sum.Year3Debit;
                    Year3Credit += sum.Year3Credit;
                }
                else if (sum.NodeType == AccountVO.NodeTypes.Main)
                {
                    // Nested Main rows add nothing themselves; their Sub rows are added to the
                    // same shared fields.
                    GetSumAllSub(sum, list);
                }
            }
        }
        #endregion
        #region Tax list

        /// <summary>
        /// Sums the balances of accounts linked to tax records between the dates and filters them
        /// into a list of Sub rows with a total.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetTaxReturnTotalBy(CurrencyVO currency,
                                               Data.VO.Commons.BranchVO branch,
                                               DateTime fromDate, DateTime toDate)
        {
            IList<TrialBalanceVO> list = new List<TrialBalanceVO>();
            TrialBalanceDAO dao = new TrialBalanceDAO();
            TaxDAO taxDao = new TaxDAO();
            // Only tax records with an AccountTax contribute an account Id to the query.
            IList<TaxVO> listTaxVO = await taxDao.getTaxs("");
            List<Guid> accountIds = listTaxVO.Where(o => o.AccountTax != null)
                                             .Select(o => o.AccountTax.Id).ToList();
            list = await dao.GetTaxReturnTotalBy(currency, branch, fromDate, toDate, accountIds);

            // Fixed options: Sub rows only, a row kept only with a positive BalanceCredit or
            // BalanceDebit, levels up to 10, no header; the total row sums the Sub rows.
            list = TrialBalanceFilter(list, false, false, 10, null, false);
            return list;
        }
        #endregion
    }
}
