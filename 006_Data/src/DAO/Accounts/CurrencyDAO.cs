/*
 * Looks up currency records through HQL queries run on the NHibernate Session inherited from
 * RepositoryBase. Each method builds its query, binds any parameters and returns either whole
 * CurrencyVO entities, projected columns or one scalar. The methods share no state and can be
 * called in any order. Many queries are marked cacheable. Two numbering helpers read the highest
 * Number and add one to it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.DAO;
using NHibernate;
using Data.VO.Accounts;
using System.Collections;
using System;

namespace Data.DAO.Accounts
{
    public class CurrencyDAO : RepositoryBase
    {
        /// <summary>
        /// The code is wrapped in % on both sides, so it matches anywhere inside any of the four
        /// fields; for example "US" matches a Code of "USD". A null code becomes "%%".
        /// </summary>
        public async Task<IList<CurrencyVO>> GetBy(string code)
        {
            var result = await Session
                .CreateQuery(@"
			FROM CurrencyVO as cur
			WHERE
			(
			cur.Code LIKE :code
			OR cur.Number LIKE :code
			OR cur.LocalName LIKE :code
			OR cur.EnglishName LIKE :code

			)
			Order BY cur.Number DESC
			")
                .SetParameter("code", "%" + code + "%")
                .SetCacheable(true)
                .ListAsync<CurrencyVO>();
            return result;
        }
        /// <summary>
        /// Returns untyped rows, each an object array in the order Id, Code, LocalName,
        /// EnglishName, Type. The filter is added only for a non-empty code, so an empty or null
        /// code returns every currency.
        /// </summary>
        public async Task<IList> GetCurrencyBy(string code)
        {
            string criteria = "";
            if (!string.IsNullOrEmpty(code))
            {
                criteria = @"WHERE
			                        cur.Code LIKE :code
			                        OR cur.Number LIKE :code
			                        OR cur.LocalName LIKE :code
			                        OR cur.EnglishName LIKE :code
            ";
            }
            var query = Session
                .CreateQuery(
                    @"
            SELECT 
                 cur.Id
                ,cur.Code
                ,cur.LocalName
                ,cur.EnglishName
                ,cur.Type
			FROM CurrencyVO as cur
			" + criteria + @"
			Order BY cur.Number DESC
			")
                .SetCacheable(true);

            // The parameter is bound only when the WHERE clause that declares :code was added,
            // because NHibernate rejects a named parameter that the query does not contain.
            if (!string.IsNullOrEmpty(code))
            {
                query.SetParameter("code", "%" + code + "%");
            }

            var result = await query.ListAsync();
            return result;
        }





        /// <summary>
        /// Returns null when no currency has this Id.
        /// </summary>
        public async Task<CurrencyVO> GetById(Guid id)
        {
            var result = await Session
                .CreateQuery(@"
			FROM CurrencyVO as cur
			WHERE cur.Id =:id
			Order BY cur.Number DESC
			")
                .SetParameter("id", id)
                .SetCacheable(true)
                .UniqueResultAsync<CurrencyVO>();
            return result;
        }

        /// <summary>
        /// Returns the next number as a string, and "1" when the table is empty.
        /// </summary>
        public async Task<string> GetLastCode()
        {
            var query = await Session
                 .CreateQuery(@"
			FROM CurrencyVO as cur
			Order BY cur.Number DESC
			")
                 .SetMaxResults(1)
                 .UniqueResultAsync<CurrencyVO>();
            if (query == null)
                return "1";
            // For example, a highest Number of 7 returns "8".
            var Result = (query.Number + 1).ToString();
            return Result;
        }

        /// <summary>
        /// Excludes the currency's own Id, so an existing record that keeps its code is not counted
        /// as a duplicate. Limiting the result to one row keeps the count at 0 or 1.
        /// </summary>
        public async Task<bool> IsCodeExist(CurrencyVO currency)
        {
            var result = await Session
                .CreateQuery(@"
            FROM CurrencyVO as cur
            WHERE cur.Code =:code
            AND cur.Id <> :id
            Order BY cur.Code ASC
            ")
                .SetParameter("code", currency.Code)
                .SetParameter("id", currency.Id)
                .SetMaxResults(1)
                .ListAsync<CurrencyVO>();

            return result.Count > 0;
        }

        /// <summary>
        /// When several currencies share the type, the one with the highest Number is returned;
        /// null when none match.
        /// </summary>
        public async Task<CurrencyVO> GetCurrencyBy(CurrencyVO.Types type)
        {
            var result = await Session
                .CreateQuery(@"
			FROM CurrencyVO as cur
			WHERE cur.Type =:type
			Order BY cur.Number DESC
			")
                .SetParameter("type", type)
                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResultAsync<CurrencyVO>();
            return result;
        }

        /// <summary>
        /// Integer form of GetLastCode. An empty table gives 1 and a highest Number of 4 gives 5.
        /// </summary>
        public async Task<int> getLastNumber()
        {
            var query = await Session
                 .CreateQuery(@"
			FROM CurrencyVO as cur
			Order BY cur.Number DESC
			")
                 .SetMaxResults(1)
                 .UniqueResultAsync<CurrencyVO>();
            if (query == null)
                return 1;

            var Result = query.Number + 1;
            return Result;
        }

        public async Task<IList<CurrencyVO>> GetCurrencies()
        {
            var result = await Session
                .CreateQuery(@"
			FROM CurrencyVO as cur
			Order BY cur.Type ASC
			")
                .SetCacheable(true)
                .ListAsync<CurrencyVO>();
            return result;
        }


        /// <summary>
        /// Reads only three columns, without the query cache, and builds partial CurrencyVO objects
        /// from them. Every other property stays at its default value.
        /// </summary>
        public async Task<IList<CurrencyVO>> GetCurrencyList()
        {
            var result = await Session
                .CreateQuery(@"
            SELECT cur.Id ,cur.LocalName ,cur.EnglishName
			FROM CurrencyVO as cur
			Order BY cur.Type ASC
			")
                .ListAsync();

            IList<CurrencyVO> CurrencyList = new List<CurrencyVO>();

            // Each row is an object array in SELECT order, so the indexes must change with the
            // column list.
            foreach (object[] item in result)
            {
                var Currency = new CurrencyVO()
                {
                    Id = (Guid)item[0],
                    LocalName = Convert.ToString(item[1]),
                    EnglishName = Convert.ToString(item[2]),
                };
                CurrencyList.Add(Currency);
            }
            
            return CurrencyList;
        }




        /// <summary>
        /// There is no ORDER BY, so when several currencies share the type, which row's Fraction is
        /// returned is not fixed by the query.
        /// </summary>
        public async Task<int> GetFraction(CurrencyVO.Types type)
        {
            var result = await Session
                .CreateQuery(@"
			SELECT Fraction FROM CurrencyVO as cur
			WHERE cur.Type =:type

			")
                .SetParameter("type", type)
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<int>();
            return result;
        }
        /// <summary>
        /// Synchronous counterpart that looks up by Id instead of by type.
        /// </summary>
        public int GetFraction(Guid id)
        {
            var result = Session
                .CreateQuery(@"
			SELECT Fraction FROM CurrencyVO as cur
			WHERE cur.Id = :id
			")
                .SetParameter("id", id)
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResult<int>();
            return result;
        }

        /// <summary>
        /// Takes Price from one currency of the given type, picked without an ordering, just as in
        /// GetFraction.
        /// </summary>
        public async Task<decimal> GetPrice(CurrencyVO.Types main)
        {
            var result = await Session
                .CreateQuery(@"
			SELECT Price FROM CurrencyVO as cur
			WHERE cur.Type =:type

			")
                .SetParameter("type", main)
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<decimal>();
            return result;
        }

        /// <summary>
        /// Read-only and uncached. It returns the column from every row, with no filter or
        /// ordering.
        /// </summary>
        public async Task<IList<string>> GetAvailableCurrencyCodeList()
        {
            var result = await Session.CreateQuery(@"
			    SELECT CurrencyCode FROM CurrencyVO
			    ")
                .SetReadOnly(true)
                .ListAsync<string>();
            return result;
        }

        /// <summary>
        /// Defaults to the Local type. A missing currency or a null ShortName is returned as an
        /// empty string rather than null.
        /// </summary>
        public async Task<string> GetShortNameBy(CurrencyVO.Types type = CurrencyVO.Types.Local)
        {
            var result = await Session.CreateQuery(@"
                SELECT cur.ShortName 
                FROM CurrencyVO as cur
                WHERE cur.Type = :type
                ")
                .SetParameter("type", type)
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<string>();
            return result ?? string.Empty;
        }









    }
}
