/*
 * Builds per-cost-centre trial balances by summing ledger credits and debits over one or more date
 * periods. Sums builds one HQL query per period, and Collect runs them together in a single
 * multi-query. Collect merges the rows by cost-centre id into one report row each and hands every
 * period's sums to a caller-supplied fill step. The public report methods differ only in how they
 * cut the periods: before and during a range, calendar months, or calendar years. They also differ
 * in which row fields fill writes.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using NHibernate;
using System.Collections;

namespace Data.DAO.Accounts
{
    /// <summary>
    /// Trial balances by cost centre: the ledger rows (TeacherVO) summed per cost centre over
    /// the report's periods, in the currency's local, main or other amounts.
    /// </summary>
    public class CostCenterTrialBalanceDAO : RepositoryBase
    {
        /// <summary>
        /// Calendar order matters: Month - 1 indexes this array, and the name is joined with Debit
        /// or Credit to pick a property by reflection.
        /// </summary>
        private static readonly string[] Months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

        /// <summary>Per cost centre: credit, debit, code, names, id, parent id, parent level, node type, level.</summary>
        private static IQuery Sums(CurrencyVO currency, BranchVO branch, DateTime from, DateTime to, IList<int> accountTypes = null)
        {
            // Picks the amount column prefix from the currency type; a null currency or any other
            // type falls to Local.
            string column = currency?.Type == CurrencyVO.Types.Main ? "Main" : currency?.Type == CurrencyVO.Types.Other ? "Other" : "Local";
            // When branch is null, allBranches is 1 and the branch test holds for every row.
            // Otherwise a row counts if its voucher's or its invoice's branch matches. The
            // account-type test works the same way, driven by allAccountTypes.
            var query = Session.CreateQuery($@"
                SELECT SUM(t.{column}Credit), SUM(t.{column}Debit), cc.Code, cc.LocalName, cc.EnglishName, cc.Id, parent.Id, parent.TreeLevel, cc.Type, cc.TreeLevel
                FROM TeacherVO as t JOIN t.CostCenter as cc LEFT JOIN cc.Parent as parent
                LEFT JOIN t.Account as acc LEFT JOIN t.Voucher as voucher LEFT JOIN t.Invoice as invoice
                WHERE t.MovementDate BETWEEN :from AND :to
                AND (voucher.Branch.Id = :branch OR invoice.Branch.Id = :branch OR 1 = :allBranches)
                AND (acc.AccountType IN (:accountTypes) OR 1 = :allAccountTypes)
                GROUP BY cc.Code, cc.LocalName, cc.EnglishName, cc.Id, parent.Id, parent.TreeLevel, cc.Type, cc.TreeLevel
                ORDER BY cc.Code")
                .SetParameter("from", from).SetParameter("to", to)
                .SetParameter("branch", branch?.Id ?? Guid.Empty).SetParameter("allBranches", branch == null ? 1 : 0)
                .SetParameter("allAccountTypes", accountTypes is { Count: > 0 } ? 0 : 1)
                .SetReadOnly(true);
            // Account types are compared as the enum, so the ints are turned back into it.
            query.SetParameterList("accountTypes", accountTypes is { Count: > 0 }
                ? accountTypes.Select(o => (AccountVO.AccountTypes)o).ToList() : new List<AccountVO.AccountTypes> { AccountVO.AccountTypes.Income });
            // Only built here, not run; Collect executes it.
            return query;
        }

        /// <summary>Runs the period queries and hands each row, with its period index, to fill; one report row per cost centre.</summary>
        private static async Task<IList<TrialBalanceVO>> Collect(IEnumerable<IQuery> queries, Action<TrialBalanceVO, int, decimal, decimal> fill)
        {
            // All period queries go in one multi-query, so results come back as one list per
            // query, in the order added.
            var multiQuery = Session.CreateMultiQuery();
            foreach (var query in queries) multiQuery.Add(query);
            // Keyed by cost-centre id so the same centre seen in several periods fills a single
            // report row.
            var rows = new Dictionary<Guid, TrialBalanceVO>();
            var results = await multiQuery.ListAsync();
            // The loop index is the position of the query in queries, which the fill callbacks
            // read as the period number.
            for (int period = 0; period < results.Count; period++)
                foreach (object[] o in (IList)results[period])
                {
                    // Column 5 is cc.Id in the SELECT of Sums.
                    var id = (Guid)o[5];
                    // The row is created from the first period that returns the centre. With no
                    // parent, the left join yields nulls, so ParentId becomes Guid.Empty and
                    // ParentTreeLevel becomes 0.
                    if (!rows.TryGetValue(id, out var row))
                        rows[id] = row = new TrialBalanceVO
                        {
                            Id = id, Code = (string)o[2], LocalName = (string)o[3], EnglishName = (string)o[4],
                            ParentId = o[6] as Guid? ?? Guid.Empty, ParentTreeLevel = o[7] as int? ?? 0,
                            NodeType = (AccountVO.NodeTypes)(int)(CostCenterVO.NodeTypes)o[8], TreeLevel = (int)o[9]
                        };
                    // Sums selects credit first, so column 1 is passed as debit and column 0 as
                    // credit.
                    fill(row, period, Convert.ToDecimal(o[1]), Convert.ToDecimal(o[0]));
                }
            // Dictionary order is not the query order, so rows are sorted by code again.
            return rows.Values.OrderBy(o => o.Code).ToList();
        }

        private static void SetBalance(TrialBalanceVO row)
        {
            // Example: before 100 and during 50 debit, before 30 and during 40 credit give Debit
            // 150 and Credit 70.
            row.Debit = row.BeforeSelectedPeriodDebit + row.DuringSelectedPeriodDebit;
            row.Credit = row.BeforeSelectedPeriodCredit + row.DuringSelectedPeriodCredit;
            // Net side only: with Debit 150 and Credit 70, BalanceDebit is 80 and BalanceCredit is
            // 0. At most one of the two is above zero.
            row.BalanceDebit = Math.Max(row.Debit - row.Credit, 0);
            row.BalanceCredit = Math.Max(row.Credit - row.Debit, 0);
        }

        /// <summary>
        /// Per cost centre: the movement before fromDate, the movement from fromDate to toDate,
        /// their totals and the net balance. Only cost centres with movement come back.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetCostCenterGeneralTrialBalance(bool showZeroAccount, CurrencyVO currency, BranchVO branch, DateTime fromDate, DateTime toDate, IList<int> accountTypes)
        {
            // Period 0 runs from DateTime.MinValue to one tick before fromDate, so nothing dated
            // exactly fromDate is counted twice; period 1 is fromDate to toDate.
            var rows = await Collect(new[] { Sums(currency, branch, DateTime.MinValue, fromDate.AddTicks(-1), accountTypes), Sums(currency, branch, fromDate, toDate, accountTypes) },
                (row, period, debit, credit) =>
                {
                    if (period == 0) { row.BeforeSelectedPeriodDebit = debit; row.BeforeSelectedPeriodCredit = credit; }
                    else { row.DuringSelectedPeriodDebit = debit; row.DuringSelectedPeriodCredit = credit; }
                    // Recomputed after every fill, so a centre returned by only one period still
                    // gets its totals.
                    SetBalance(row);
                });
            // With showZeroAccount false, centres whose totals are both zero are dropped.
            return showZeroAccount ? rows : rows.Where(o => o.Debit != 0 || o.Credit != 0).ToList();
        }

        /// <summary>
        /// Same rows as the general balance with zero rows kept and every account type; type and
        /// numbers take no part.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetMonthlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch)
            => await GetCostCenterGeneralTrialBalance(true, currency, branch, fromDate, toDate, null);

        /// <summary>One pair of month columns per month from fromDate's month, twelve at most.</summary>
        public async Task<IList<TrialBalanceVO>> GetMonthlyComparisonTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch)
        {
            var start = new DateTime(fromDate.Year, fromDate.Month, 1);
            // Month starts after toDate are cut. Example: fromDate 15 March and toDate 10 May give
            // 1 March, 1 April and 1 May, three periods.
            var periods = Enumerable.Range(0, 12).Select(start.AddMonths).Where(o => o <= toDate).ToList();
            // Each period covers its whole month, up to one tick before the next month's start; no
            // account-type filter is passed.
            return await Collect(periods.Select(o => Sums(currency, branch, o, o.AddMonths(1).AddTicks(-1))), (row, period, debit, credit) =>
            {
                string month = Months[periods[period].Month - 1];
                // Consecutive months within twelve never repeat a name, so each period writes its
                // own pair of properties.
                typeof(TrialBalanceVO).GetProperty(month + "Debit").SetValue(row, debit);
                typeof(TrialBalanceVO).GetProperty(month + "Credit").SetValue(row, credit);
                // The totals add up every month the centre appears in.
                row.MonthDebitTotal += debit;
                row.MonthCreditTotal += credit;
                row.MovementDate = fromDate;
            });
        }

        /// <summary>The movement of each calendar year from fromDate's to toDate's, three at most.</summary>
        public async Task<IList<TrialBalanceVO>> GetYearlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch)
        {
            // The year count is clamped to between 1 and 3. Example: 2021 to 2025 gives 5, clamped
            // to 3, so 2021 to 2023; a toDate year before fromDate's gives only fromDate's year.
            var years = Enumerable.Range(fromDate.Year, Math.Clamp(toDate.Year - fromDate.Year + 1, 1, 3)).ToList();
            return await Collect(years.Select(o => Sums(currency, branch, new DateTime(o, 1, 1), new DateTime(o, 12, 31, 23, 59, 59))), (row, period, debit, credit) =>
            {
                // Period index 0, 1 and 2 map to Year1, Year2 and Year3.
                if (period == 0) { row.Year1Debit = debit; row.Year1Credit = credit; }
                else if (period == 1) { row.Year2Debit = debit; row.Year2Credit = credit; }
                else { row.Year3Debit = debit; row.Year3Credit = credit; }
            });
        }

        /// <summary>Every cost centre but the given ones.</summary>
        public async Task<IList<CostCenterVO>> GetAllExceptacc(IList<Guid> ids) =>
            await Session.CreateQuery("FROM CostCenterVO as cc WHERE cc.Id NOT IN (:ids) ORDER BY cc.Code")
                .SetParameterList("ids", ids is { Count: > 0 } ? ids : new List<Guid> { Guid.Empty })
                .ListAsync<CostCenterVO>();
    }
}
