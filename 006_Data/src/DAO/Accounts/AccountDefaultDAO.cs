/*
 * Reads the rows that tie default-account types to accounts, using the session inherited from
 * RepositoryBase. Each row's linked account is loaded eagerly through a fetch join, so callers can
 * read it without a further query.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace Data.DAO.Accounts
{
	public class AccountDefaultDAO : RepositoryBase
	{

		public async Task<IList<AccountDefaultVO>> GetDefaultAccounts()
		{
			return await Session.CreateQuery(@"
	FROM AccountDefaultVO as ac
	LEFT JOIN FETCH ac.Account
	WHERE 
    ac.DefaultAccountType <> :type
    
	Order By ac.DefaultAccountType")
				.SetParameter("type", AccountDefaultVO.DefaultAccountsTypes.None).ListAsync<AccountDefaultVO>();
		}


		public async Task<AccountVO> GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes type)
		{

			// Returns null when no row has the given type, and UniqueResultAsync fails if several
			// rows share it; the result is kept in the "DAO" query-cache region.
			var model = await Session.CreateQuery(@"
	FROM AccountDefaultVO as ac
	LEFT JOIN FETCH ac.Account
	WHERE ac.DefaultAccountType = :type")
				.SetParameter("type", type)
				.SetCacheable(true).SetCacheRegion("DAO").UniqueResultAsync<AccountDefaultVO>();

			if (model == null)
				return null;

			return model.Account;


		}

	}
}
