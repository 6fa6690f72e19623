/*
 * Builds trial balance, balance sheet, ledger and customer or supplier balance reports by running
 * grouped HQL queries over TeacherVO movement rows. The results are either folded into
 * TrialBalanceVO lists or returned raw. Each report method picks a debit and credit column pair
 * from the currency type, builds one or more per-account (or per-customer) queries, and batches
 * them in a multi-query so they execute together. Rows are then read by column index, so the order
 * of the SELECT columns is a contract with the mapping loops and with callers that receive a raw
 * IList. Several methods merge later result sets into earlier ones by account Id, so the order in
 * which queries are added decides which index holds which period.
 */
using Data.VO.Accounts;
using Data.VO.Commons;
using NHibernate;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using NHibernate.Dialect;
using NHibernate.Hql.Ast;

namespace Data.DAO.Accounts
{
    /// <summary>
    /// The Session used by these methods is not declared here and comes from RepositoryBase;
    /// GetBalanceSheet additionally opens a stateless session scope for its queries.
    /// </summary>
    public class TrialBalanceDAO : RepositoryBase
    {
        /// <summary>
        /// Maps rows shaped like the SELECT in GetTaxReturnTotalBy into one TrialBalanceVO each, in
        /// list order. The columns are credit sum, debit sum, code, local name, English name, id,
        /// parent id, parent level, account type, level and budget. The net goes to one side only:
        /// credit 300 and debit 500 give BalanceDebit 200, and credit 500 and debit 300 give
        /// BalanceCredit 200. Equal sums fall to the else branch and give BalanceCredit 0.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> getTrialBalances(IList list)
        {
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            // Each element must be an object[]; the foreach casts every row, and a null sum or
            // level would fail the unboxing casts below.
            foreach (object[] obj in list)
            {
                trialBalance.Credit = (decimal)obj[0];
                trialBalance.Debit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                if (trialBalance.Debit - trialBalance.Credit > 0)
                {
                    trialBalance.BalanceDebit = trialBalance.Debit - trialBalance.Credit;
                }
                else
                {
                    trialBalance.BalanceCredit = trialBalance.Credit - trialBalance.Debit;
                }
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                // Top-level accounts have no parent, so the left join yields null here and the
                // entry records Guid.Empty and level 0 instead.
                trialBalance.ParentId = (obj[6] != null ? (Guid)obj[6] : Guid.Empty);
                trialBalance.ParentTreeLevel = (obj[7] != null ? (int)obj[7] : 0);
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                // Convert.ToDecimal accepts a Budget value of another numeric type, and turns a
                // null into 0, where a direct unboxing cast would throw.
                trialBalance.Budget = Convert.ToDecimal(obj[10]);
                trialBalances.Add(trialBalance);
                // A fresh instance is created only after the add, so each list entry is a distinct
                // object even though one variable is reused.
                trialBalance = new TrialBalanceVO();
            }

            return trialBalances;
        }
        /// <summary>
        /// Runs one grouped query per calendar year, from fromDate's year through toDate's year,
        /// and maps the result sets into Year1, Year2 and Year3 credit and debit fields. Rows are
        /// appended per year without merging by Id. An account active in two years therefore
        /// appears twice, once carrying Year1 figures and once carrying Year2 figures.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetYearlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch)
        {
            // Local columns are the default; the Main and Other currency types switch both names,
            // and any other type keeps Local. The names come only from these literals and are
            // spliced into the HQL text, so currency must not be null.
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                credit = "MainCredit";
                debit = "MainDebit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }
            // Windows are whole calendar years, whatever the day parts of fromDate and toDate are.
            // A fromDate in March of year Y and a toDate in June of year Y+2 expand to the start
            // of January in Y through the end of December in Y+2.
            DateTime monthStart = new DateTime(fromDate.Year, 1, 1);
            DateTime monthEnd = new DateTime(fromDate.Year, 12, 31);
            // Widening toDate to its own year end lets the loop below include toDate's year.
            toDate = new DateTime(toDate.Year, 12, 31);
            string branchString = string.Empty;
            string branchQuery = string.Empty;
            // The invoice and voucher joins are spliced in only together with the branch
            // condition, because that condition refers to their aliases; without a branch, the
            // query has neither the joins nor the condition.
            if (branch != null)
            {
                branchQuery = "AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch )";
                branchString = "\r\n\t\t\tleft  join t.Invoice as invoice\r\n\t\t\tleft  join t.Voucher as voucher";
            }
            var mq = Session.CreateMultiQuery();
            // Adds one query per year. With the Y to Y+2 example the loop runs three times, and
            // then monthEnd passes toDate. If toDate's year is earlier than fromDate's year, no
            // query is added and result[0] below does not exist.
            while (monthEnd <= toDate)
            {
                // Sums only movements whose local debit plus local credit is positive, whichever
                // currency columns are selected, and orders the groups by account code.
                var q = Session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
            " + branchString + @"
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (t.MovementDate BETWEEN :fromDate AND :toDate)
			" + branchQuery + @"
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ORDER BY acc.Code
			")
                  .SetParameter("fromDate", monthStart)
                  .SetParameter("toDate", monthEnd)
                  .SetCacheable(true).SetCacheMode(CacheMode.Normal).SetReadOnly(true);

                // Bound only when branchQuery has put the :branch placeholder into the query text.
                if (branch != null)
                {
                    q.SetParameter("branch", branch.Id);
                }
                mq.Add(q);
                // Both bounds advance together, so each window stays exactly one calendar year.
                monthEnd = monthEnd.AddYears(1);
                monthStart = monthStart.AddYears(1);
            }
            // All yearly queries execute in one batch; result holds one IList of object[] rows per
            // query, in the order the queries were added.
            IList result = await mq.ListAsync();
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            // The first year's rows seed the list; a missing parent id or parent level falls back
            // to Guid.Empty and 0.
            foreach (object[] obj in ((IList)result[0]))
            {
                trialBalance.Year1Credit = (decimal)obj[0];
                trialBalance.Year1Debit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                trialBalance.ParentId = (obj[6] != null ? (Guid)obj[6] : Guid.Empty);
                trialBalance.ParentTreeLevel = (obj[7] != null ? (int)obj[7] : 0);
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                trialBalances.Add(trialBalance);
                trialBalance = new TrialBalanceVO();
            }
            // With a single year there is nothing more to read, and returning here also avoids
            // indexing result[1].
            if (result.Count == 1)
            {
                return trialBalances;
            }

            // Second-year rows are appended as new entries rather than matched to first-year
            // entries by Id. Parent fields are copied only when a parent exists; otherwise they
            // keep the TrialBalanceVO defaults.
            foreach (object[] obj in (IList)result[1])
            {
                trialBalance.Year2Credit = (decimal)obj[0];
                trialBalance.Year2Debit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                if (obj[6] != null)
                {
                    trialBalance.ParentId = (Guid)obj[6];
                    trialBalance.ParentTreeLevel = (int)obj[7];
                }
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                trialBalances.Add(trialBalance);
                trialBalance = new TrialBalanceVO();
            }
            if (result.Count == 2)
            {
                return trialBalances;
            }

            // Third-year rows follow the same pattern; this method reads only result sets 0
            // through 2.
            foreach (object[] obj in (IList)result[2])
            {
                trialBalance.Year3Credit = (decimal)obj[0];
                trialBalance.Year3Debit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                trialBalance.ParentId = (Guid)obj[6];
                trialBalance.ParentTreeLevel = (int)obj[7];
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                trialBalances.Add(trialBalance);
                trialBalance = new TrialBalanceVO();
            }
            return trialBalances;
        }
        /// <summary>
        /// Returns the raw multi-query result: two lists of 15-column rows grouped by customer, the
        /// customer's own account and the movement's account. The first list sums movements before
        /// fromDate and the second sums movements from fromDate to toDate. Callers can combine an
        /// opening figure with period activity. Unlike the trial balance queries in this class,
        /// each row starts with the debit sum and then the credit sum.
        /// </summary>
        public async Task<IList> GetCustomerSupplierBalanceBy(DateTime fromDate, DateTime toDate, IList<Guid> customerIds, IList<Guid> accountIds,bool showZeroAccount, CustomerSupplierVO.Kinds clientKind, BranchVO branch,CurrencyVO currency,IList<Guid> costCenterIds,IList<Guid> parentIds)
        {
            var mq = Session.CreateMultiQuery();

            string notInCustomers = "";
            if (accountIds.Count == 0)
            {
                accountIds.Add(Guid.NewGuid());
            }
            // An empty customer filter becomes NOT IN (Guid.Empty), which matches every customer
            // whose Id is not the empty Guid. The element is added to the caller's own list, so if
            // that list is passed again it is no longer empty and the NOT switch is not taken.
            if (customerIds.Count == 0)
            {
                notInCustomers = "NOT";
                customerIds.Add(Guid.Empty);
            }
            string notInParents = "";
            // Uses the same pattern for parent customers: an empty list becomes NOT IN with
            // default(Guid), which equals Guid.Empty, and the caller's list gains that element.
            if (parentIds.Count == 0)
            {
                notInParents = "NOT";
                parentIds.Add(default);
            }
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                credit = "MainCredit";
                debit = "MainDebit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }

             // The shared SELECT and GROUP BY text keeps the 15 columns identical in both queries,
             // so an index means the same field in both result lists. Every non-aggregate column
             // selected here also appears in groupQuery.
             var selectQuery = $@"SELECT  SUM(t.{debit}), SUM(t.{credit})
                , customer.Id, customer.Code, customer.Number, customer.LocalName, customer.EnglishName
                , customerAccount.Id, customerAccount.Code, customerAccount.LocalName, customerAccount.EnglishName
                , account.Id, account.Code, account.LocalName, account.EnglishName";

            var groupQuery = @"customer.Id, customer.Code, customer.Number, customer.LocalName, customer.EnglishName
                , customerAccount.Id, customerAccount.Code, customerAccount.LocalName, customerAccount.EnglishName
            , account.Id, account.Code, account.LocalName, account.EnglishName";

            // Opening query: the parameter named toDate is bound to fromDate, so MovementDate <
            // :toDate keeps only movements strictly before the period start. The flags work
            // through OR 1 = :AllBranch and OR 1 = :AllcostCenter. When no branch or cost center
            // is given, the flag is 1 and the Guid.Empty placeholder never needs to match.
            IQuery q = Session.CreateQuery($@"
			{selectQuery}

			FROM TeacherVO as t
            left join t.Customer customer
			left outer join customer.Account customerAccount
			left outer join t.Account account
            left outer join t.Voucher voucher
			left outer join t.Invoice invoice
            left outer join t.CostCenter costCenter
            left outer join customer.Parent parent

            WHERE
            (customer.Id {notInCustomers} IN(:ids))
			AND (t.LocalDebit + t.LocalCredit > 0)
            AND  ( t.MovementDate < :toDate  )
            AND ( voucher.Branch.Id = :branch OR invoice.Branch.Id = :branch OR 1= :AllBranch)
            AND customer.Kind = :kind
            AND ( costCenter.Id IN (:costCenterIds) OR 1= :AllcostCenter)
            AND (parent.Id {notInParents} IN(:parentIds))
            GROUP BY
            {groupQuery}
			")
                 .SetParameterList("ids", customerIds)
                 .SetParameterList("parentIds", parentIds)
                 .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                 .SetParameter("AllBranch", branch == null ? 1 : 0)
             .SetParameter("toDate", fromDate)
             .SetParameter("kind", clientKind)
             .SetParameterList("costCenterIds", costCenterIds.Count==0?new List<Guid> { Guid.Empty }: costCenterIds)
             .SetParameter("AllcostCenter", costCenterIds.Count == 0 ? 1:0)
                 .SetReadOnly(true);
            mq.Add(q);

            // Period query: it has the same joins and filters as q but uses an inclusive BETWEEN
            // on fromDate and toDate. A movement dated exactly at fromDate therefore lands here
            // and not in the opening list.
            IQuery q2 = Session.CreateQuery($@"
			{selectQuery}

			FROM TeacherVO as t
            left join t.Customer customer
			left outer join customer.Account customerAccount
			left outer join t.Account account
            left outer join t.Voucher voucher
			left outer join t.Invoice invoice
            left outer join t.CostCenter costCenter
            left outer join customer.Parent parent

            WHERE
            (customer.Id {notInCustomers} IN(:ids))
			AND (t.LocalDebit + t.LocalCredit > 0)
            AND (t.MovementDate BETWEEN :fromDate AND :toDate)
            AND ( voucher.Branch.Id = :branch OR invoice.Branch.Id = :branch OR 1= :AllBranch)
            AND customer.Kind = :kind
            AND ( costCenter.Id IN (:costCenterIds) OR 1= :AllcostCenter)
            AND (parent.Id {notInParents} IN(:parentIds))

			GROUP BY
            {groupQuery}
			")
                .SetParameterList("ids", customerIds)
                .SetParameterList("parentIds", parentIds)
                .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                .SetParameter("AllBranch", branch == null ? 1 : 0)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("kind", clientKind)
            .SetParameterList("costCenterIds", costCenterIds.Count == 0 ? new List<Guid> { Guid.Empty } : costCenterIds)
               .SetParameter("AllcostCenter", costCenterIds.Count == 0 ? 1 : 0)

                .SetReadOnly(true);
            mq.Add(q2);
            // Both queries run in one batch; va[0] is the opening list and va[1] is the period
            // list.
            var va =await mq.ListAsync();
            return va;
        }
        /// <summary>
        /// Finds every movement number that has a line whose account name, local credit or local
        /// debit contains code as a substring. It then loads each movement's lines through
        /// TeacherDAO and lays them out as a flat report. The report has a header row, one row per
        /// line and a subtotal row for each movement, followed by a closing total row. A null or
        /// empty code gives the pattern %%, which matches any non-null value.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetGeneralLedgerBy(string code)
        {
            IList l = await Session.CreateQuery(@"
			SELECT  t.MovementNumber
			FROM TeacherVO as t
            left  join t.Account acc
            WHERE
            (
            acc.LocalName Like : code
            OR acc.EnglishName Like : code
            OR t.LocalCredit Like : code
            OR t.LocalDebit Like : code
            )

			GROUP BY  t.MovementNumber
            ORDER BY t.MovementNumber
			")
                 .SetParameter("code", "%" + code + "%")
                 .SetCacheable(true).SetCacheMode(CacheMode.Normal).SetReadOnly(true)
                 .ListAsync();
            IList<TeacherVO> list = new List<TeacherVO>();
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            decimal sumCredit=0, sumDebit=0;
            // GetTeacherBy is called once per matched movement number, so the number of calls
            // grows with the number of matches.
            TeacherDAO daoTeacher = new TeacherDAO();
            // The grouped query must return integers, because the foreach casts each movement
            // number to int.
            foreach (int MovementNumber in l)
            {
                list = await daoTeacher.GetTeacherBy(MovementNumber);
                // A movement number whose lines come back empty adds no rows, not even a header.
                if (list.Count != 0)
                {
                    trialBalance = new TrialBalanceVO();
                    // The header row carries only Note, built from the first line. Movement 15
                    // gives text that starts with No: 15 Type:, followed by the movement type, a
                    // literal backslash, Date and the short date in the current culture.
                    trialBalance.Note = "No: " + list[0].MovementNumber + " Type: " + list[0].MovementType + " \\ Date " + list[0].MovementDate.ToShortDateString();
                    trialBalances.Add(trialBalance);

                    foreach (TeacherVO teacher in list)
                    {
                        trialBalance = new TrialBalanceVO();
                        trialBalance.LocalName = teacher.Account.Name;
                        trialBalance.AccountCode = teacher.Account.Code;
                        // Lines with a positive local debit are labeled From Accounts; every other
                        // line, including one with a zero debit, is labeled To Accounts.
                        if (teacher.LocalDebit > 0)
                        {
                            trialBalance.Note = "From Accounts";
                        }
                        else {
                            trialBalance.Note = "To Accounts";
                        }
                        trialBalance.Debit = teacher.LocalDebit; trialBalance.Credit = teacher.LocalCredit;
                        trialBalances.Add(trialBalance);

                    }
                    // The subtotal row sets both the local-language and the English labels and
                    // sums the movement's LocalDebit and LocalCredit over all of its lines.
                    trialBalance = new TrialBalanceVO();
                    trialBalance.LocalName = "المجموع";
                    trialBalance.EnglishName = "Sub Total";
                    sumCredit += trialBalance.Debit= list.Sum(o => o.LocalDebit);
                    sumDebit += trialBalance.Credit= list.Sum(o => o.LocalCredit);
                    trialBalances.Add(trialBalance);
                }
              
            }
            // This final row closes the report after all movements; when no movement matched, the
            // list holds only this row, with zero figures.
            trialBalance = new TrialBalanceVO();
            trialBalance.LocalName = "المجموع";
            trialBalance.EnglishName = "Total";
            trialBalance.Debit = sumDebit;
            trialBalance.Credit = sumCredit;
            trialBalances.Add(trialBalance);
            return trialBalances;
        }
        /// <summary>
        /// Returns, without mapping, the raw result of one or two grouped per-account queries; each
        /// row has 11 columns, with the credit sum first and Budget last. The second query is
        /// included only when accountTypesIncomeStatment is non-null, so callers must check the
        /// outer list's count before reading index 1.
        /// </summary>
        public async Task<IList> GetBalanceSheet(bool zeroAccounts, CurrencyVO currency, BranchVO branch, DateTime fromDate, DateTime toDate, IList<int> accountTypes, IList<int> accountTypesIncomeStatment,int accountTypeReport, IList<Guid> costCenterIds)
        {
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                debit = "MainDebit";
                credit = "MainCredit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }

            // Report type 0 ignores the caller's fromDate and sums from a fixed early date. This
            // gives cumulative balances up to toDate instead of period movements.
            if (accountTypeReport == 0)
            {
                fromDate = new DateTime(2000, 01, 01);
            }
            var mq = Session.CreateMultiQuery();
            // Queries are created on the stateless session, and the multi-query is awaited inside
            // the using block, so the results are fully read before the scope is disposed.
            await using (var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync())
            {

                var session = scope.Session;
                // A null accountTypes turns off the type filter: the placeholder list {1} keeps
                // the IN clause valid, and AllAccountType = 1 makes the condition true. The random
                // branch Guid plays the same role when AllBranches is 1. costCenterIds must not be
                // null, because its Count is read.
                var q = session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher
            left outer join t.CostCenter costCenter
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
            AND (t.MovementDate BETWEEN :fromDate AND :toDate)
            AND  (acc.AccountType IN (:accTypes) OR 1=:AllAccountType)
            AND ( costCenter.Id IN (:costCenterIds) OR 1= :AllcostCenter)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget
            ORDER BY acc.Code
			")
                      .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
                      .SetParameter("AllBranches", branch == null ? 1 : 0)
                      .SetParameter("fromDate", fromDate)
                      .SetParameterList("accTypes", accountTypes == null ? new List<int> { 1 } : accountTypes).SetParameter("AllAccountType", accountTypes == null ? 1 : 0)
                      .SetParameterList("costCenterIds", costCenterIds.Count == 0 ? new List<Guid> { Guid.Empty } : costCenterIds)
                      .SetParameter("AllcostCenter", costCenterIds.Count == 0 ? 1 : 0)
                      .SetParameter("toDate", toDate)
                      .SetReadOnly(true);
                mq.Add(q);
                // This query has no all-types switch. A null list binds {999}, but in that case q2
                // is never added, so the placeholder only keeps the parameter list non-empty.
                var q2 = session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher
            left outer join t.CostCenter costCenter
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
            AND (t.MovementDate BETWEEN :fromDate AND :toDate)
            AND  (acc.AccountType IN (:accTypes) )
            AND ( costCenter.Id IN (:costCenterIds) OR 1= :AllcostCenter)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget
            ORDER BY acc.Code
			")
                      .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
                      .SetParameter("AllBranches", branch == null ? 1 : 0)
                      .SetParameter("fromDate", fromDate)
                      .SetParameterList("accTypes", accountTypesIncomeStatment == null ? new List<int> { 999 } : accountTypesIncomeStatment)
                      .SetParameterList("costCenterIds", costCenterIds.Count == 0 ? new List<Guid> { Guid.Empty } : costCenterIds)
                      .SetParameter("AllcostCenter", costCenterIds.Count == 0 ? 1 : 0)
                      .SetParameter("toDate", toDate)
                      .SetReadOnly(true);
                if (accountTypesIncomeStatment != null)
                {
                    mq.Add(q2);
                }
                return await mq.ListAsync();
            }
        }
        /// <summary>
        /// Builds a trial balance from three queries run in one batch. The first covers period
        /// movements between fromDate and toDate. The second gives cumulative balances up to toDate
        /// for the balance-sheet account types, and the third gives cumulative balances up to the
        /// end of the day before fromDate for the same types. Set 0 creates one entry per account,
        /// set 1 overwrites or adds the general balance, and set 2 sets the opening balance.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetGeneralTrialBalance(bool zeroAccounts, CurrencyVO currency, BranchVO branch, DateTime fromDate, DateTime toDate)
        {
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                debit = "MainDebit";
                credit = "MainCredit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }
            // As in GetYearlyTrialBalance, the invoice and voucher joins come only with the branch
            // condition that uses them.
            string branchQuery = string.Empty;
            string branchString = string.Empty;
            if (branch != null)
            {
                branchQuery = "AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch )";
                branchString = "\r\n\t\t\tleft  join t.Invoice as invoice\r\n\t\t\tleft  join t.Voucher as voucher";
            }
            var mq = Session.CreateMultiQuery();
      // Unlike the other queries here, this one has no positive-amount filter, so it also returns
      // accounts whose lines sum to zero in the period. It adds CashFlow and Type as columns 11
      // and 12.
      IQuery q = Session.CreateQuery(@"

            SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget ,acc.CashFlow,acc.Type

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
            " + branchString + @"

            WHERE
            (t.MovementDate BETWEEN :fromDate AND :toDate)
			" + branchQuery + @"

            GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget,acc.CashFlow,acc.Type
            ORDER BY acc.Code
			")
                      .SetDateTime("fromDate", fromDate)
                      .SetDateTime("toDate", toDate)
                      .SetReadOnly(true);
            if (branch != null)
            {
                q.SetParameter("branch", branch.Id);
            }
            mq.Add(q);
            // Cumulative up to toDate with no start date, and limited to the type list from
            // AccountTypes_Report.getAccountTypesBalanceSheet().
            IQuery q2 = Session.CreateQuery(@"

            SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget ,acc.CashFlow,acc.Type
            FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
            " + branchString + @"

            WHERE
            (t.MovementDate <= :toDate)
			" + branchQuery + @"
            AND  (acc.AccountType IN (:accTypes))
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ,acc.Budget ,acc.CashFlow,acc.Type
            ORDER BY acc.Code

			")
                      .SetDateTime("toDate", toDate).SetParameterList("accTypes", AccountTypes_Report.getAccountTypesBalanceSheet())
                      .SetReadOnly(true);
            if (branch != null)
            {
                q2.SetParameter("branch", branch.Id);
            }
            mq.Add(q2);

            // The opening cut-off is the last second of the previous day. A fromDate on the 10th,
            // at any time of day, gives 23:59:59 on the 9th, so movements on fromDate's own day
            // fall into the period and not into the opening.
            DateTime before_balancePeriod = fromDate.AddDays(-1);//Day Before Balance Period
         before_balancePeriod = new DateTime(before_balancePeriod.Year, before_balancePeriod.Month, before_balancePeriod.Day,23,59,59);
            // Selects only seven columns, which covers the two sums and the Id that the opening
            // loop reads.
            IQuery q3 = Session.CreateQuery(@"

            SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id
			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
            " + branchString + @"

            WHERE
            (t.MovementDate <= :toDate)
			" + branchQuery + @"
            AND  (acc.AccountType IN (:accTypes))
			GROUP BY  acc.Code, acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id
            ORDER BY acc.Code

			")
                      .SetDateTime("toDate", before_balancePeriod).SetParameterList("accTypes", AccountTypes_Report.getAccountTypesBalanceSheet())
                      .SetReadOnly(true);
            mq.Add(q3);
            if (branch != null)
            {
                q3.SetParameter("branch", branch.Id);
            }
            IList result = await mq.ListAsync();
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            // Each period row starts with its general balance equal to the period net. An account
            // absent from set 1, because its type is outside the balance-sheet list, keeps its
            // period figure as its general balance.
            foreach (object[] obj in ((IList)result[0]))
            {
                trialBalance.Credit = (decimal)obj[0];
                trialBalance.Debit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                // Debit 500 and credit 300 set BalanceDebit and BalanceDebitGeneral to 200 and
                // BalanceCreditGeneral to 0; equal sums go to the credit side as 0.
                if (trialBalance.Debit - trialBalance.Credit > 0)
                {
                    trialBalance.BalanceDebitGeneral=trialBalance.BalanceDebit = trialBalance.Debit - trialBalance.Credit;
                    trialBalance.BalanceCreditGeneral = 0;
                }
                else
                {
                    trialBalance.BalanceCreditGeneral= trialBalance.BalanceCredit = trialBalance.Credit - trialBalance.Debit;
                    trialBalance.BalanceDebitGeneral = 0;
                }
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                trialBalance.ParentId = (obj[6] != null ? (Guid)obj[6] : Guid.Empty);
                trialBalance.ParentTreeLevel = (obj[7] != null ? (int)obj[7] : 0);
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                trialBalance.Budget = Convert.ToDecimal(obj[10]);
                trialBalance.CashFlow = (AccountVO.CashFlows)obj[11];
                trialBalance.NodeType = (AccountVO.NodeTypes)obj[12];
                trialBalances.Add(trialBalance);
                trialBalance = new TrialBalanceVO();
            }
            // j and balance are shared across iterations, and each row recomputes them before use.
            int j = 0; decimal balance=0;
            foreach (object[] obj in ((IList)result[1]))
            {
                trialBalance.Id = (Guid)obj[5];
                // balance is debit minus credit. Debit 1000 and credit 400 give 600 on the debit
                // side. Debit 200 and credit 700 give -500, which is stored as 500 on the credit
                // side, and 0 is stored as a credit of 0.
                balance = Convert.ToDecimal(obj[1]) - Convert.ToDecimal(obj[0]);
                // Matching is by account Id and the first match wins; each lookup scans the whole
                // list.
                if (trialBalances.Any(o => o.Id.Equals(trialBalance.Id)))
                {
                    j = trialBalances.IndexOf(trialBalances.Where(o => o.Id.Equals(trialBalance.Id)).First());
                    if (balance > 0)
                    {
                        trialBalances[j].BalanceDebitGeneral = balance;
                        trialBalances[j].BalanceCreditGeneral = 0;
                    }
                    else
                    {
                        trialBalances[j].BalanceCreditGeneral = Math.Abs(balance);
                        trialBalances[j].BalanceDebitGeneral = 0;
                    }
                }
                else
                {
                    // A balance-sheet account with no movement in the period enters the list here,
                    // carrying only its cumulative balance and descriptive fields. Its period
                    // Debit, Credit and balance fields stay at their defaults.
                    if (balance > 0)
                    {
                        trialBalance.BalanceDebitGeneral = balance;
                        trialBalance.BalanceCreditGeneral = 0;
                    }
                    else
                    {
                        trialBalance.BalanceCreditGeneral = Math.Abs(balance);
                        trialBalance.BalanceDebitGeneral = 0;
                    }
                    trialBalance.AccountCode = (long)obj[2];
                    trialBalance.LocalName = (string)obj[3];
                    trialBalance.EnglishName = (string)obj[4];
                    trialBalance.ParentId = (obj[6] != null ? (Guid)obj[6] : Guid.Empty);
                    trialBalance.ParentTreeLevel = (obj[7] != null ? (int)obj[7] : 0);
                    trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                    trialBalance.TreeLevel = (int)obj[9];
                    trialBalance.Budget = Convert.ToDecimal(obj[10]);
                    trialBalances.Add(trialBalance);
                    trialBalance = new TrialBalanceVO();
                }
            }
              j = 0; balance = 0;
            // Opening balances set only one side; the other side keeps whatever it already held,
            // which for a new entry is the default.
            foreach (object[] obj in ((IList)result[2]))
            {
                trialBalance.Id = (Guid)obj[5];
                balance = Convert.ToDecimal(obj[1]) - Convert.ToDecimal(obj[0]);
                if (trialBalances.Any(o => o.Id.Equals(trialBalance.Id)))
                {
                    j = trialBalances.IndexOf(trialBalances.Where(o => o.Id.Equals(trialBalance.Id)).First());
                    if (balance > 0)
                    {
                        trialBalances[j].OpeningBalanceDebit = balance;
                    }
                    else
                    {
                        trialBalances[j].OpeningBalanceCredit = Math.Abs(balance);
                    }
                   
                }
                else
                {
                    // An account found only in the opening set is appended with just its Id and
                    // opening balance, because this branch copies no code, names or parent.
                    if (balance > 0)
                    {
                        trialBalance.OpeningBalanceDebit = balance;
                    }
                    else
                    {
                        trialBalance.OpeningBalanceCredit = Math.Abs(balance);
                        trialBalance.BalanceDebitGeneral = 0;
                    }
                    trialBalances.Add(trialBalance);
                    trialBalance = new TrialBalanceVO();
                }
            }

            return trialBalances;
        }
        /// <summary>
        /// Runs a single query and returns its rows untyped, adding nothing beyond awaiting
        /// ListAsync.
        /// </summary>
        private async Task<IList> GetBalanceListAsync(IQuery q)
        {
            IList result = await q.ListAsync();
            return result;
        }
        /// <summary>
        /// Runs one grouped query per month window, from fromDate up to toDate, and spreads the
        /// results into per-month credit and debit fields on one entry per account, matched by Id.
        /// The month field is chosen by calendar month number. That number starts at fromDate's
        /// month and advances once per result set.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetMonthlyComparisonTrialBalance(TrialBalanceVO.Types type
                                                                                            , int numbers
                                                                                            , DateTime fromDate
                                                                                            , DateTime toDate, CurrencyVO currency, BranchVO branch)
        {
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                credit = "MainCredit";
                debit = "MainDebit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }
            // periodStart keeps fromDate's day of month as it advances. With fromDate on the 1st,
            // each window is a whole month; with fromDate on the 15th, each window runs from the
            // 15th to the end of the month.
            DateTime periodStart = fromDate;
            int monthStart = fromDate.Month;
            DateTime monthEnd = new DateTime(fromDate.Year, fromDate.Month, DateTime.DaysInMonth(fromDate.Year, fromDate.Month));
            var mq = Session.CreateMultiQuery();
            // A month is queried only if its last day is on or before toDate, so a month in which
            // toDate falls mid-month is left out.
            while (monthEnd <= toDate)
            {
                var q = Session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (t.MovementDate BETWEEN :fromDate AND :toDate)
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ORDER BY acc.Code
			")
                      .SetParameter("fromDate", periodStart)
                      .SetParameter("toDate", monthEnd)
                      .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
                      .SetParameter("AllBranches", branch == null ? 1 : 0)
                      .SetCacheable(true).SetCacheMode(CacheMode.Normal)
                      .SetReadOnly(true);
                mq.Add(q);
                // AddMonths keeps or clamps the day, so monthEnd is reset to the true last day.
                // The end of a 30-day month plus one month lands on the 30th of a 31-day month and
                // is moved to the 31st.
                monthEnd = monthEnd.AddMonths(1);
                monthEnd = new DateTime(monthEnd.Year, monthEnd.Month, DateTime.DaysInMonth(monthEnd.Year, monthEnd.Month));
                periodStart = periodStart.AddMonths(1);
            }
            IList result = await mq.ListAsync();
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            TrialBalanceVO t = new TrialBalanceVO();
            int i = -1;
            periodStart = fromDate;
            bool isInNextYear = false, isInCurrentYear = true; //دا الى السنة القادمة كمان

            // Result sets come back in the order the queries were added, so the n-th list belongs
            // to the n-th month window.
            foreach (IList nv in result)
            {
                foreach (object[] one in nv)
                {
                    // Once the month counter has wrapped past December, each row first appends a
                    // blank TrialBalanceVO.
                    if (isInNextYear)
                    {
                        t = new TrialBalanceVO();
                        trialBalances.Add(t);
                    }
                    // Single throws InvalidOperationException if two entries share the Id, so the
                    // list must keep one entry per account.
                    if (trialBalances.Any(o => o.Id == (Guid)one[5]))
                    {
                        i = trialBalances.IndexOf(trialBalances.Where(o => o.Id == (Guid)one[5]).Single());
                    }
                    else
                    {
                        // The new entry's index is taken as the count of entries with a non-zero
                        // AccountCode. The appended entry sits at that index as long as every
                        // existing entry already has a code set.
                        i = trialBalances.Where(o => o.AccountCode != 0).ToList().Count;
                        trialBalance = new TrialBalanceVO();
                        trialBalances.Add(trialBalance);
                    }
                    trialBalances[i].AccountCode = (long)one[2];
                    trialBalances[i].LocalName = (string)one[3];
                    trialBalances[i].EnglishName = (string)one[4];
                    trialBalances[i].Id = (Guid)one[5];
                    trialBalances[i].ParentId = (one[6] != null ? (Guid)one[6] : Guid.Empty);
                    trialBalances[i].ParentTreeLevel = (one[7] != null ? (int)one[7] : 0);
                    trialBalances[i].AccountType = (AccountVO.AccountTypes)one[8];
                    trialBalances[i].TreeLevel = (int)one[9];
                    // MovementDate ends up as the window start of the last month in which the
                    // account had rows.
                    trialBalances[i].MovementDate = periodStart;
                    // isInCurrentYear and isInNextYear are always opposite, so each test reduces
                    // to the month number alone. When the range passes the same month a second
                    // time, that month's fields are overwritten.
                    if ((monthStart == 1 && isInCurrentYear) || (monthStart == 1 && isInNextYear))
                    {
                        trialBalances[i].JanuaryCredit = (decimal)one[0];
                        trialBalances[i].JanuaryDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 2 && isInCurrentYear) || (monthStart == 2 && isInNextYear))
                    {
                        trialBalances[i].FebruaryCredit = (decimal)one[0];
                        trialBalances[i].FebruaryDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 3 && isInCurrentYear) || (monthStart == 3 && isInNextYear))
                    {
                        trialBalances[i].MarchCredit = (decimal)one[0];
                        trialBalances[i].MarchDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 4 && isInCurrentYear) || (monthStart == 4 && isInNextYear))
                    {
                        trialBalances[i].AprilCredit = (decimal)one[0];
                        trialBalances[i].AprilDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 5 && isInCurrentYear) || (monthStart == 5 && isInNextYear))
                    {
                        trialBalances[i].MayCredit = (decimal)one[0];
                        trialBalances[i].MayDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 6 && isInCurrentYear) || (monthStart == 6 && isInNextYear))
                    {
                        trialBalances[i].JuneCredit = (decimal)one[0];
                        trialBalances[i].JuneDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 7 && isInCurrentYear) || (monthStart == 7 && isInNextYear))
                    {
                        trialBalances[i].JulyCredit = (decimal)one[0];
                        trialBalances[i].JulyDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 8 && isInCurrentYear) || (monthStart == 8 && isInNextYear))
                    {
                        trialBalances[i].AugustCredit = (decimal)one[0];
                        trialBalances[i].AugustDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 9 && isInCurrentYear) || (monthStart == 9 && isInNextYear))
                    {
                        trialBalances[i].SeptemberCredit = (decimal)one[0];
                        trialBalances[i].SeptemberDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 10 && isInCurrentYear) || (monthStart == 10 && isInNextYear))
                    {
                        trialBalances[i].OctoberCredit = (decimal)one[0];
                        trialBalances[i].OctoberDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 11 && isInCurrentYear) || (monthStart == 11 && isInNextYear))
                    {
                        trialBalances[i].NovemberCredit = (decimal)one[0];
                        trialBalances[i].NovemberDebit = (decimal)one[1];
                    }
                    else if ((monthStart == 12 && isInCurrentYear) || (monthStart == 12 && isInNextYear))
                    {
                        trialBalances[i].DecemberCredit = (decimal)one[0];
                        trialBalances[i].DecemberDebit = (decimal)one[1];
                    }
                }
                // The counter advances once per result set, even when the set is empty, which
                // keeps it aligned with the window order; 13 wraps back to 1.
                monthStart++;
                periodStart = periodStart.AddMonths(1);
                if (monthStart == 13)
                {
                    monthStart = 1;
                    isInNextYear = true;
                    isInCurrentYear = false;
                }
            }
            return trialBalances;
        }
        /// <summary>
        /// Runs an opening query for movements before fromDate and a period query for fromDate to
        /// toDate, both grouped per account. It merges them by Id into entries that carry
        /// BeforeSelectedPeriod and DuringSelectedPeriod credit and debit.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetMonthlyTrialBalance(TrialBalanceVO.Types type, int numbers, DateTime fromDate, DateTime toDate, CurrencyVO currency, BranchVO branch)
        {
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                credit = "MainCredit";
                debit = "MainDebit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }
            var mq = Session.CreateMultiQuery();
            // Uses strictly before fromDate, so a movement exactly at fromDate is counted in the
            // period query instead.
            var q1 = Session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
			FROM TeacherVO as t
             left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (t.MovementDate < :fromDate)
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ORDER BY acc.Code
			")
                 .SetParameter("fromDate", fromDate)
                 .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid()).SetParameter("AllBranches", branch == null ? 1 : 0)
                 .SetCacheable(true).SetCacheMode(CacheMode.Normal).SetReadOnly(true);
            var q2 = Session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher
            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (t.MovementDate BETWEEN :fromDate AND :toDate)
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            ORDER BY acc.Code
			")
                 .SetParameter("fromDate", fromDate)
                 .SetParameter("toDate", toDate)
                 .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid()).SetParameter("AllBranches", branch == null ? 1 : 0)
                 .SetCacheable(true).SetCacheMode(CacheMode.Normal).SetReadOnly(true);
            mq.Add(q1);
            mq.Add(q2);
            IList result = await mq.ListAsync();
            IList<TrialBalanceVO> trialBalances = new List<TrialBalanceVO>();
            TrialBalanceVO trialBalance = new TrialBalanceVO();
            // Opening rows seed the list; parent fields are set only when present and otherwise
            // keep their defaults.
            foreach (object[] obj in ((IList)result[0]))
            {
                trialBalance.BeforeSelectedPeriodCredit = (decimal)obj[0];
                trialBalance.BeforeSelectedPeriodDebit = (decimal)obj[1];
                trialBalance.AccountCode = (long)obj[2];
                trialBalance.LocalName = (string)obj[3];
                trialBalance.EnglishName = (string)obj[4];
                trialBalance.Id = (Guid)obj[5];
                if (obj[6] != null)
                {
                    trialBalance.ParentId = (Guid)obj[6];
                }
                if (obj[7] != null)
                {
                    trialBalance.ParentTreeLevel = (int)obj[7];
                }
                trialBalance.AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalance.TreeLevel = (int)obj[9];
                trialBalances.Add(trialBalance);
                trialBalance = new TrialBalanceVO();
            }
            int i = 0;
            // Period rows are matched to opening entries by Id. An account with no earlier
            // movements gets a new entry, located by the count of entries with a non-zero code.
            foreach (object[] obj in ((IList)result[1]))
            {
                if (trialBalances.Any(o => o.Id == (Guid)obj[5]))
                {
                    i = trialBalances.IndexOf(trialBalances.Where(o => o.Id == (Guid)obj[5]).Single());
                }
                else
                {
                    i = trialBalances.Where(o => o.AccountCode != 0).ToList().Count;
                    trialBalances.Add(new TrialBalanceVO());
                }
                trialBalances[i].DuringSelectedPeriodCredit = (decimal)obj[0];
                trialBalances[i].DuringSelectedPeriodDebit = (decimal)obj[1];
                trialBalances[i].AccountCode = (long)obj[2];
                if (trialBalances[i].Debit - trialBalance.Credit > 0)
                {
                    trialBalances[i].BalanceDebit = trialBalance.Debit - trialBalance.Credit;
                }
                else
                {
                    trialBalances[i].BalanceCredit = trialBalance.Credit - trialBalance.Debit;
                }
                trialBalances[i].LocalName = (string)obj[3];
                trialBalances[i].EnglishName = (string)obj[4];
                trialBalances[i].Id = (Guid)obj[5];
                trialBalances[i].ParentId = (obj[6] != null ? (Guid)obj[6] : Guid.Empty);
                trialBalances[i].ParentTreeLevel = (obj[7] != null ? (int)obj[7] : 0);
                trialBalances[i].AccountType = (AccountVO.AccountTypes)obj[8];
                trialBalances[i].TreeLevel = (int)obj[9];
            }
            return trialBalances;
        }
        /// <summary>
        /// Sums credit and debit per account for the given account ids within fromDate to toDate
        /// and maps the rows with getTrialBalances, so this SELECT's column order must stay aligned
        /// with that method's indexes.
        /// </summary>
        public async Task<IList<TrialBalanceVO>> GetTaxReturnTotalBy(CurrencyVO currency, BranchVO branch
                                                                        , DateTime fromDate
                                                                        , DateTime toDate, List<Guid> accountIds)
        {
            string debit = "LocalDebit";
            string credit = "LocalCredit";
            if (currency.Type == CurrencyVO.Types.Main)
            {
                debit = "MainDebit";
                credit = "MainCredit";
            }
            else if (currency.Type == CurrencyVO.Types.Other)
            {
                debit = "OtherDebit";
                credit = "OtherCredit";
            }
            // A null accountIds binds a list holding one fresh random Guid, which keeps the IN
            // clause valid while no existing account is expected to match. A non-null empty list
            // is passed through as it is.
            IQuery q = Session.CreateQuery(@"
			SELECT  SUM(t." + credit + "), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel
            , acc.Budget
			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher

            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
			AND (t.MovementDate BETWEEN :fromDate AND :toDate)
            AND  acc.Id IN (:accountIds)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,accountParent.Id,accountParent.AccountLevel,acc.AccountType, acc.AccountLevel, acc.Budget
            ORDER BY acc.Code
			")
                      .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid()).SetParameter("AllBranches", branch == null ? 1 : 0)
                      .SetParameter("fromDate", fromDate).SetParameterList("accountIds", accountIds == null ? new List<Guid>() { Guid.NewGuid() } : accountIds).SetParameter("toDate", toDate)
                      .SetCacheable(true).SetCacheMode(CacheMode.Normal).SetReadOnly(true);
            IList result = await q.ListAsync();
            IList<TrialBalanceVO> trialBalances = await getTrialBalances(result);
            return trialBalances;
        }
    }
}
