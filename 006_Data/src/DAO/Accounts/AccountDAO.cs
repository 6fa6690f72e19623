using Data.VO.Accounts;
using Data.VO.Commons;
using NHibernate;
using System.Collections;
using static Data.VO.Accounts.AccountVO;

namespace Data.DAO.Accounts
{
    /// <summary>
    /// Reads the chart of accounts: searches, codes of new accounts, balances from the ledger
    /// (TeacherVO) and the customer and supplier aging report.
    /// </summary>
    public class AccountDAO : RepositoryBase
    {
        private const string Search = "(acc.LocalName LIKE :code OR acc.EnglishName LIKE :code OR acc.AccountCode LIKE :code OR str(acc.Code) LIKE :code)";

        private static async Task<IList<AccountVO>> List(string where, params (string name, object value)[] parameters)
        {
            IQuery query = Session.CreateQuery($"FROM AccountVO as acc WHERE {where} ORDER BY acc.Code");
            foreach (var (name, value) in parameters)
            {
                if (value is IEnumerable list and not string) query.SetParameterList(name, list);
                else query.SetParameter(name, value);
            }
            return await query.ListAsync<AccountVO>();
        }

        private static async Task<AccountVO> First(string where, params (string name, object value)[] parameters)
            => (await List(where, parameters)).FirstOrDefault();

        public async Task<IList<AccountVO>> GetAll() => await List("1 = 1");

        public async Task<IList<AccountVO>> GetBy(string code) => await List(Search, ("code", $"%{code}%"));

        public async Task<IList<AccountVO>> GetBy(NodeTypes nodeType, string code) =>
            await List($"acc.Type = :type AND {Search}", ("type", nodeType), ("code", $"%{code}%"));

        /// <summary>Accounts of the node type matching the text, leaving out the given ids.</summary>
        public async Task<IList<AccountVO>> GetBy(NodeTypes nodeType, string code, IList<Guid> excludedIds) =>
            await List($"acc.Type = :type AND {Search} AND acc.Id NOT IN (:ids)", ("type", nodeType), ("code", $"%{code}%"),
                ("ids", excludedIds is { Count: > 0 } ? excludedIds : new List<Guid> { Guid.Empty }));

        /// <summary>Accounts of the node type under the given parent, at any depth below it.</summary>
        public async Task<IList<AccountVO>> GetBy(NodeTypes nodeType, Guid parentId, string code)
        {
            var all = await GetAll();
            var ids = new HashSet<Guid> { parentId };
            // Accounts come ordered by code, and a child's code extends its parent's, so parents come first.
            var below = all.Where(o => o.Parent != null && ids.Contains(o.Parent.Id) && ids.Add(o.Id)).ToList();
            return below.Where(o => o.Type == nodeType && (string.IsNullOrEmpty(code) || $"{o.Code} {o.LocalName} {o.EnglishName}".Contains(code))).ToList();
        }

        public async Task<AccountVO> GetBy(Guid id) => await GetAccountById(id);

        public async Task<IList<AccountVO>> GetBy(CashFlows cashFlow) => await List("acc.CashFlow = :cashFlow", ("cashFlow", cashFlow));

        public async Task<IList<AccountVO>> GetBy(int accountLevel) => await List("acc.AccountLevel = :level", ("level", accountLevel));

        /// <summary>Accounts with the given codes (numbers written as text).</summary>
        public async Task<IList<AccountVO>> GetBy(List<string> accountCodes, bool readOnly)
        {
            var codes = accountCodes.Select(o => long.TryParse(o, out var c) ? c : -1).ToList();
            return await Session.CreateQuery("FROM AccountVO as acc WHERE acc.Code IN (:codes)")
                .SetParameterList("codes", codes.Count > 0 ? codes : new List<long> { -1 })
                .SetReadOnly(readOnly)
                .ListAsync<AccountVO>();
        }

        /// <summary>Accounts of the node type with the given codes, customer and supplier accounts included.</summary>
        public async Task<IList<AccountVO>> GetAllIncludingPayableReceivableBy(NodeTypes nodeType, List<long> accountCodes) =>
            (await GetBy(accountCodes.ConvertAll(o => o.ToString()), false)).Where(o => o.Type == nodeType).ToList();

        /// <summary>Every account but the given ones.</summary>
        public async Task<IList<AccountVO>> GetAllExceptacc(IList<Guid> ids) =>
            await List("acc.Id NOT IN (:ids)", ("ids", ids is { Count: > 0 } ? ids : new List<Guid> { Guid.Empty }));

        /// <summary>
        /// Accounts under the parent (all when it is empty) that match the text, and, when given,
        /// one of the codes, one of the account types and a budget inside one of the [from, to]
        /// rows of the decimal ranges.
        /// </summary>
        public async Task<IList<AccountVO>> GetAllBy(Guid parentId, string code, List<long> codes, decimal[,] budgetRanges, List<int> accountTypes)
        {
            var list = parentId == Guid.Empty ? await GetBy(code) : await List($"acc.Parent.Id = :parent AND {Search}", ("parent", parentId), ("code", $"%{code}%"));
            return list.Where(o => (codes == null || codes.Count == 0 || codes.Contains(o.Code))
                && (accountTypes == null || accountTypes.Count == 0 || accountTypes.Contains((int)o.AccountType))
                && (budgetRanges == null || budgetRanges.GetLength(0) == 0
                    || Enumerable.Range(0, budgetRanges.GetLength(0)).Any(i => o.Budget >= budgetRanges[i, 0] && o.Budget <= budgetRanges[i, 1])))
                .ToList();
        }

        /// <summary>The direct children of the account.</summary>
        public async Task<IList<AccountVO>> GetListBy(Guid parentId) => await List("acc.Parent.Id = :parent", ("parent", parentId));

        public async Task<IList<AccountVO>> GetAccountAllocations(string code) =>
            await List($"acc.IsAccountAllocation = :allocation AND {Search}", ("allocation", true), ("code", $"%{code}%"));

        public async Task<AccountVO> GetAccountById(Guid id) => await Session.GetAsync<AccountVO>(id);

        public async Task<AccountVO> GetAccount_ForTeacherBy(Guid id) =>
            await Session.CreateQuery("FROM AccountVO as acc LEFT JOIN FETCH acc.Parent LEFT JOIN FETCH acc.Branch WHERE acc.Id = :id")
                .SetParameter("id", id).UniqueResultAsync<AccountVO>();

        public async Task<AccountVO> GetAccountByCode(long code) => await First("acc.Code = :code", ("code", code));

        public async Task<bool> CheckIfAccountExistByCode(long code) => await GetAccountByCode(code) != null;

        public async Task<AccountVO> GetByCode(string code, NodeTypes nodeType) =>
            long.TryParse(code, out var number) ? await First("acc.Code = :code AND acc.Type = :type", ("code", number), ("type", nodeType)) : null;

        public async Task<AccountVO> GetAccountByName(string name, NodeTypes nodeType) =>
            await First("(acc.LocalName = :name OR acc.EnglishName = :name) AND acc.Type = :type", ("name", name), ("type", nodeType));

        public async Task<AccountVO> GetByKind(CashFlows cashFlow) => (await GetBy(cashFlow)).FirstOrDefault();

        public async Task<AccountVO> GetFirstAccount() => (await GetAll()).FirstOrDefault();

        public async Task<AccountVO> GetLastAccount() => (await GetAll()).LastOrDefault();

        /// <summary>The ordinal of the next root account: its code is 1000 plus this.</summary>
        public async Task<long> GetLastRootCode()
        {
            long? max = await Session.CreateQuery("SELECT MAX(acc.Code) FROM AccountVO as acc WHERE acc.Parent IS NULL").UniqueResultAsync<long?>();
            return max is >= 1000 ? max.Value - 1000 + 1 : 1;
        }

        public async Task<bool> isFirstItemInGroup(Guid parentId) => !await HasChildren(parentId);

        /// <summary>The code after the parent's highest child code.</summary>
        public async Task<long> GetNewCode(AccountVO parent) =>
            (await Session.CreateQuery("SELECT MAX(acc.Code) FROM AccountVO as acc WHERE acc.Parent.Id = :parent")
                .SetParameter("parent", parent.Id).UniqueResultAsync<long?>() ?? parent.Code * 10) + 1;

        public async Task<bool> IsExistCode(AccountVO account) =>
            await First("acc.Code = :code AND acc.Id <> :id", ("code", account.Code), ("id", account.Id)) != null;

        public async Task<bool> IsExistName(AccountVO account) =>
            await First("(acc.LocalName = :local OR acc.EnglishName = :english) AND acc.Id <> :id",
                ("local", account.LocalName ?? ""), ("english", account.EnglishName ?? ""), ("id", account.Id)) != null;

        public async Task<bool> GetAccountChildren(AccountVO account) => await HasChildren(account.Id);

        private static async Task<bool> HasChildren(Guid parentId) =>
            await Session.CreateQuery("SELECT COUNT(acc.Id) FROM AccountVO as acc WHERE acc.Parent.Id = :parent")
                .SetParameter("parent", parentId).UniqueResultAsync<long>() > 0;

        /// <summary>One row: the account's total local credit and debit in the ledger.</summary>
        public async Task<IList> GetAccountBalance(AccountVO account) =>
            await Session.CreateQuery("SELECT SUM(t.LocalCredit), SUM(t.LocalDebit) FROM TeacherVO as t WHERE t.Account.Id = :account")
                .SetParameter("account", account.Id).ListAsync();

        /// <summary>The account's balance (debit less credit) up to the end of the given day.</summary>
        public async Task<decimal> GetAccountBalance(Guid accountId, DateTime toDate) =>
            await Session.CreateQuery(@"SELECT COALESCE(SUM(t.LocalDebit - t.LocalCredit), 0) FROM TeacherVO as t
                WHERE t.Account.Id = :account AND t.MovementDate <= :toDate")
                .SetParameter("account", accountId).SetParameter("toDate", toDate.Date.AddDays(1).AddTicks(-1))
                .UniqueResultAsync<decimal>();

        /// <summary>
        /// Aging of customers (for AccountsPayable: suppliers) over the ledger rows dated from..to.
        /// Returns countPeriod + 2 result sets. Set 0 holds, per customer, the movement on the
        /// charging side (customers: debit, suppliers: credit) older than countPeriod * days;
        /// set i (1..countPeriod) the movement aged from days * (countPeriod - i) + 1 to
        /// days * (countPeriod - i + 1) days (the last one from today). Columns: id, code, local
        /// and English name, kind, amount. The last set holds the totals: id, code, names, kind,
        /// the paying side total, then the charging side total.
        /// </summary>
        public async Task<IList> GetAccountAging(AccountTypes accountType, DateTime from, DateTime to, CustomerSupplierVO customerSupplier,
            Guid? currency, BranchVO branch, CostCenterVO costCenter, int countPeriod, int daysPeriodAging)
        {
            bool suppliers = accountType == AccountTypes.AccountsPayable;
            string charge = suppliers ? "t.LocalCredit" : "t.LocalDebit", pay = suppliers ? "t.LocalDebit" : "t.LocalCredit";
            const string columns = "c.Id, c.Code, c.LocalName, c.EnglishName, c.Kind";
            string where = @"FROM TeacherVO as t JOIN t.Customer as c LEFT JOIN t.Voucher as v LEFT JOIN t.Invoice as i
                WHERE c.Kind = :kind AND t.MovementDate BETWEEN :start AND :end
                AND (c.Id = :customer OR 1 = :allCustomers) AND (t.Currency.Id = :currency OR 1 = :allCurrencies)
                AND (v.Branch.Id = :branch OR i.Branch.Id = :branch OR 1 = :allBranches) AND (t.CostCenter.Id = :costCenter OR 1 = :allCostCenters)";
            to = to.Date.AddDays(1).AddTicks(-1);
            IQuery Query(string select, DateTime start, DateTime end) => Session.CreateQuery($"SELECT {columns}, {select} {where} GROUP BY {columns}")
                .SetParameter("kind", suppliers ? CustomerSupplierVO.Kinds.Supplier : CustomerSupplierVO.Kinds.Customer)
                .SetParameter("start", start).SetParameter("end", end)
                .SetParameter("customer", customerSupplier?.Id ?? Guid.Empty).SetParameter("allCustomers", customerSupplier == null ? 1 : 0)
                .SetParameter("currency", currency ?? Guid.Empty).SetParameter("allCurrencies", currency == null ? 1 : 0)
                .SetParameter("branch", branch?.Id ?? Guid.Empty).SetParameter("allBranches", branch == null ? 1 : 0)
                .SetParameter("costCenter", costCenter?.Id ?? Guid.Empty).SetParameter("allCostCenters", costCenter == null ? 1 : 0);

            var multiQuery = Session.CreateMultiQuery();
            multiQuery.Add(Query($"SUM({charge})", from, to.AddDays(-daysPeriodAging * countPeriod - 1)));
            for (int period = 1; period <= countPeriod; period++)
            {
                int oldest = daysPeriodAging * (countPeriod - period + 1), newest = daysPeriodAging * (countPeriod - period) + 1;
                var start = to.Date.AddDays(-oldest);
                var end = period == countPeriod ? to : to.AddDays(-newest);
                multiQuery.Add(Query($"SUM({charge})", start < from ? from : start, end));
            }
            multiQuery.Add(Query($"SUM({pay}), SUM({charge})", from, to));
            return await multiQuery.ListAsync();
        }
    }
}
