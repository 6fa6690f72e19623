/*
 * Looks up final-account rows: either all of them, ordered by Kind descending, or a single row
 * chosen by kind directly or by mapping an account type to a kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace Data.DAO.Accounts
{
	public class AccountFinalDAO : RepositoryBase
	{

        public async Task<IList<AccountFinalVO>> GetAll()
		{
			return await Session.CreateQuery(@"
			FROM AccountFinalVO as acc
			Order BY acc.Kind DESC
			")
				.ListAsync<AccountFinalVO>();
		}

		public async Task<AccountFinalVO> GetBy(AccountFinalVO.Kinds kind)
		{
			// Only top-level rows (no Parent) are considered. SetMaxResults(1) stops
			// UniqueResultAsync from failing when several such rows share the kind, and null comes
			// back when none match.
			return await Session.CreateQuery(@"
			FROM AccountFinalVO as acc
			WHERE acc.Kind = :kind
			AND acc.Parent is null
			
			")
				.SetParameter("kind", kind)
				.SetMaxResults(1)
				.UniqueResultAsync<AccountFinalVO>();
		}

		public async Task<AccountFinalVO> GetBy(AccountVO.AccountTypes accountType)
		{
			// Income, Expense, OtherIncome and OtherExpense map to IncomeStatement, and every
			// other account type falls back to BalanceSheet. Unlike the other GetBy, this query
			// does not exclude rows that have a parent.
			var akind = AccountFinalVO.Kinds.BalanceSheet;
			if (accountType == AccountVO.AccountTypes.Income ||
			    accountType == AccountVO.AccountTypes.Expense ||
			    accountType == AccountVO.AccountTypes.OtherIncome ||
			    accountType == AccountVO.AccountTypes.OtherExpense)
				akind = AccountFinalVO.Kinds.IncomeStatement;

			return await Session.CreateQuery(@"
			FROM AccountFinalVO as acc
			WHERE acc.Kind = :kind
			")
				.SetParameter("kind", akind)
				.SetMaxResults(1)
				.UniqueResultAsync<AccountFinalVO>();
		}
	}
}
