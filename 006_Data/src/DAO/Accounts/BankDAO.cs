/*
 * Data access for banks over the inherited session. It offers a text search across several bank
 * fields, a duplicate-code check, allocation of the next bank number, and single-row lookups by
 * code or by Id. The search and the duplicate check use NHibernate's query cache.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using Data.VO.Accounts;
using System.Threading.Tasks;
using Data.VO;

namespace Data.DAO.Accounts
{
    public class BankDAO : RepositoryBase
    {

        /// <summary>
        /// The search term is wrapped in % wildcards, so an empty string matches every bank. The
        /// where text is appended verbatim after the parenthesised group, so it needs to begin with
        /// a connective such as AND to form valid HQL; a null where adds nothing. At most 1000 rows
        /// come back, ordered by Number.
        /// </summary>
        public async Task<IList<BankVO>> GetBanks(string code, string where = null)
        {
            return await Session.CreateQuery(@"
			FROM BankVO as bank
			LEFT JOIN FETCH bank.Account
			LEFT JOIN FETCH bank.Branch
			WHERE

			(
			bank.LocalName LIKE :code
			OR bank.EnglishName LIKE :code
			OR bank.Code LIKE :code
			OR bank.Note LIKE :code
			)
            " + where + @"
			Order BY bank.Number ASC
			")
                .SetParameter("code", "%" + code + "%")
                .SetMaxResults(1000)
                .SetCacheable(true)
                .ListAsync<BankVO>();
        }



        /// <summary>
        /// Excluding the bank's own Id lets an existing record keep its code when it is saved
        /// again. Any other row with the same Code gives true.
        /// </summary>
        public async Task<bool> isCodeExisted(BankVO bank)
        {
            var b = await Session.CreateQuery(@"
			FROM BankVO as bank
			WHERE
			bank.Code =:code
			AND bank.Id <> :id
			Order BY bank.Code DESC
			")
                .SetParameter("code", bank.Code)
                .SetParameter("id", bank.Id)
                .SetCacheable(true)
                .ListAsync<BankVO>();

            if (b.Count == 0)
                return false;

            return true;

        }

        public async Task<int> getLastNumber()
        {
            var query = Session.CreateQuery(@"
			SELECT max(b.Number)
			FROM BankVO as b
			")
                .SetReadOnly(true)
                .SetMaxResults(1);

            // Any exception from the query yields 1, so callers always get a number; otherwise the
            // result is the highest Number plus one, so a maximum of 7 gives 8.
            try
            {
                return await query.UniqueResultAsync<int>() + 1;
            }
            catch (System.Exception)
            {

                return 1;
            }

        }
        /// <summary>
        /// Returns null when no bank has the code, and UniqueResultAsync throws if more than one
        /// does.
        /// </summary>
        public async Task<BankVO> GetBankByCode(string code)
        {
            return await Session.CreateQuery(@"
			FROM BankVO as bank
			WHERE bank.Code =:code
			")
                .SetParameter("code", code)
                .UniqueResultAsync<BankVO>();
        }

        public async Task<BankVO> GetBankBy(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM BankVO as bank
			WHERE bank.Id =:id
			")
                .SetParameter("id", id)
                .UniqueResultAsync<BankVO>();
        }
    }
}
