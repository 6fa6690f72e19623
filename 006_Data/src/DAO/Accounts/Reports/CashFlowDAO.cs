/*
 * Gathers the raw figures for a cash-flow report in a chosen currency, optionally limited to one
 * branch. The currency picks which debit and credit columns are summed. Four queries are then run
 * as one multi-query: period totals for income-statement account types, per-account balances
 * before fromDate, per-account balances up to and including toDate, and the ids of the profit and
 * loss default accounts. The caller receives the four result lists in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Data.VO.Commons;
using Data.VO.Accounts;
using Data.VO.Accounts.Allocation;


namespace Data.DAO.Accounts.Reports
{
    public class CashFlowDAO : RepositoryBase
    {
        public async Task<IList> GetCashFlowAsync(CurrencyVO currency, Data.VO.Commons.BranchVO branch, DateTime fromDate, DateTime toDate)
        {
            // Local columns are the fallback, and Main or Other currency types switch to their own
            // column pair. These fixed strings are spliced into the HQL text.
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

            var mq = Session.CreateMultiQuery();
            var accountTypesIncomeStatment = AccountTypes_Report.getAccountTypesIncomeStatment();
            // The queries run on a stateless session scope that is disposed only after the awaited
            // ListAsync completes and the method returns.
            await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
            {
                var session = scope.Session;

            
                // Result 0 holds the credit and debit totals within fromDate to toDate for account
                // types in the income-statement list. Only movements with a nonzero local amount
                // are counted.
                var queryOpenProfit = session.CreateQuery(@"
			SELECT  SUM(t." + credit + @"), SUM(t." + debit + @")

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher

            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
            AND (t.MovementDate BETWEEN :fromDate AND :toDate)
            AND  (acc.AccountType IN (:accTypes) )

			")
                    .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
                    .SetParameter("AllBranches", branch == null ? 1 : 0)
                    .SetParameter("fromDate", fromDate)
                    .SetParameterList("accTypes", accountTypesIncomeStatment != null ? accountTypesIncomeStatment : new List<int> { 999 })
                    .SetParameter("toDate", toDate)
                    .SetReadOnly(true);

                mq.Add(queryOpenProfit);


                // Result 1 holds the balance per account strictly before fromDate: the toDate
                // parameter is bound to fromDate. This gives the opening position for the period.
                var queryBG = session.CreateQuery(@"
			SELECT  SUM(t." + credit + @"), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,acc.AccountType, acc.AccountLevel,acc.CashFlow,acc.Parent.Id

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher

            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
            AND (t.MovementDate < :toDate)
			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,acc.AccountType, acc.AccountLevel,acc.CashFlow,acc.Parent.Id

            ORDER BY acc.AccountType
			")
                    .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
               .SetParameter("AllBranches", branch == null ? 1 : 0)
                    .SetParameter("toDate", fromDate)
                    .SetReadOnly(true);



                mq.Add(queryBG);

                // Result 2 holds the same per-account sums, but through toDate inclusive, giving
                // the closing position.
                var queryBGLastTo = session.CreateQuery(@"
			SELECT  SUM(t." + credit + @"), SUM(t." + debit + @"), acc.Code, acc.LocalName, acc.EnglishName, acc.Id,acc.AccountType, acc.AccountLevel,acc.CashFlow,acc.Parent.Id

			FROM TeacherVO as t
            left  join t.Account acc
			left  join acc.Parent as accountParent
			left  join t.Invoice as invoice
			left  join t.Voucher as voucher

            WHERE
            (t.LocalCredit + t.LocalDebit) > 0
			AND (voucher.Branch.Id =: branch OR invoice.Branch.Id =: branch OR 1=: AllBranches)
            AND (t.MovementDate <= :toDate)

			GROUP BY  acc.Code,acc.LocalName, acc.EnglishName,acc.Id,acc.AccountType, acc.AccountLevel,acc.CashFlow,acc.Parent.Id
            ORDER BY acc.AccountType
			")
                    .SetParameter("branch", branch != null ? branch.Id : Guid.NewGuid())
               .SetParameter("AllBranches", branch == null ? 1 : 0)
                    .SetParameter("toDate", toDate)
                    .SetReadOnly(true);



                mq.Add(queryBGLastTo);

                // Result 3 lists the Account ids assigned to the six profit, net, period and loss
                // default types.
                var queryDefaults = session.CreateQuery(@"
                SELECT accountDefault.Account.Id
                FROM AccountDefaultVO as accountDefault
                WHERE
                accountDefault.DefaultAccountType =: defaultAccountType1
                OR accountDefault.DefaultAccountType =: defaultAccountType2
                OR accountDefault.DefaultAccountType =: defaultAccountType3
                OR accountDefault.DefaultAccountType =: defaultAccountType4
                OR accountDefault.DefaultAccountType =: defaultAccountType5
                OR accountDefault.DefaultAccountType =: defaultAccountType6")
                    .SetParameter("defaultAccountType1", AccountDefaultVO.DefaultAccountsTypes.Profit)
                    .SetParameter("defaultAccountType2", AccountDefaultVO.DefaultAccountsTypes.NetProfit)
                    .SetParameter("defaultAccountType3", AccountDefaultVO.DefaultAccountsTypes.PeriodProfit)
                    .SetParameter("defaultAccountType4", AccountDefaultVO.DefaultAccountsTypes.Lose)
                    .SetParameter("defaultAccountType5", AccountDefaultVO.DefaultAccountsTypes.NetLose)
                    .SetParameter("defaultAccountType6", AccountDefaultVO.DefaultAccountsTypes.PeriodLoss)
                    .SetReadOnly(true);

                mq.Add(queryDefaults);
                var resultLlist = await mq.ListAsync();

                return resultLlist;
            }


        }
    }
}
