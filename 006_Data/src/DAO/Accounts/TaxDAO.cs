/*
 * Looks up and validates tax definitions with HQL queries on the RepositoryBase session. It covers
 * text searches by name or code (optionally limited to one or two tax kinds or to a code list),
 * duplicate checks, the next tax number and the default tax of a kind. GetDefaultTax alone opens
 * its own stateless session and builds its result by hand from a column projection.
 */
using Data.VO.Accounts;
using NHibernate;
using NHibernate.Mapping;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Accounts
{
    public class TaxDAO : RepositoryBase
    {
        /// <summary>
        /// Matches the text anywhere in the local name, English name or code, so "VA" finds every
        /// tax whose code or either name contains it. It returns at most 1000 rows in ascending
        /// code order.
        /// </summary>
        public async Task<IList<TaxVO>> getTaxs(string code)
        {
            return await Session.CreateQuery(@"
			FROM TaxVO as acc
			WHERE
			(
			acc.LocalName LIKE :code
			OR acc.EnglishName LIKE :code
			OR acc.Code LIKE :code
			)
			Order BY acc.Code ASC
			")
						.SetParameter("code", '%' + code + '%')
						.SetCacheable(true)
						.SetMaxResults(1000)
						.ListAsync<TaxVO>();
        }

        public async Task<int> getMaxNumber()
        {
            IQuery q = Session.CreateQuery(@"
			SELECT max(tax.Number)
			FROM TaxVO as tax
			")
							  .SetMaxResults(1);
            // On an empty table max() yields null, and unboxing null to int throws, so the catch
            // returns 1 and numbering starts at 1. Any other failure also gives 1.
            try
            {
                return (int)await q.UniqueResultAsync() + 1;

            }
            catch (Exception)
            {
                return 1;
            }

        }

        public async Task<bool> IsExistCode(TaxVO tax)
        {

            // Returns true when another tax (one with a different Id) already uses this code.
            // Excluding the tax's own Id lets an existing record be checked again without matching
            // itself.
            IList<TaxVO> listObjs = await Session.CreateQuery(@"
			FROM TaxVO as tax
			WHERE
			tax.Code =:code
			AND tax.Id <> :id
			Order BY tax.Code DESC
			")
							  .SetParameter("code", tax.Code)
							  .SetParameter("id", tax.Id)
							  .ListAsync<TaxVO>();

            if (listObjs.Count == 0)
            {
                return false;
            }
            return true;
        }



        public async Task<bool> IsTaxKinUnique(TaxVO tax)
        {
            // Returns true when some other tax shares both this TaxKind and this IsDefault value,
            // and false otherwise.
            IList<TaxVO> listObjs = await Session.CreateQuery(@"
			FROM TaxVO as tax
			WHERE
			tax.IsDefault =:isDefault
            AND tax.TaxKind =:taxKind
			AND tax.Id <> :id
			Order BY tax.Code DESC
			")
							 .SetParameter("isDefault", tax.IsDefault)
							 .SetParameter("id", tax.Id)
							 .SetParameter("taxKind", tax.TaxKind)
							 .ListAsync<TaxVO>();

            if (listObjs.Count == 0)
            {
                return false;
            }

            return true;
        }

        public async Task<IList<TaxVO>> GetTaxsBy(string code, TaxVO.TaxKinds taxKind)
        {
            return await Session.CreateQuery(@"
			FROM TaxVO as tax
			WHERE
            tax.TaxKind =:taxKind

			AND (
			tax.LocalName LIKE :code
			OR tax.EnglishName LIKE :code
			OR tax.Code LIKE :code
			)
			Order BY tax.Code DESC
			")
						.SetParameter("code", '%' + code + '%')
						.SetParameter("taxKind", taxKind)
						.SetCacheable(true)
						.ListAsync<TaxVO>();
        }

        /// <summary>
        /// Same search as the single-kind overload, but it accepts a tax of either given kind.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxsBy(string code, TaxVO.TaxKinds kind1, TaxVO.TaxKinds kind2)
        {
            return await Session.CreateQuery(@"
			FROM TaxVO as tax
			WHERE
            ( tax.TaxKind =:kind1 OR tax.TaxKind =:kind2 )

			AND (
			tax.LocalName LIKE :code
			OR tax.EnglishName LIKE :code
			OR tax.Code LIKE :code
			)
			Order BY tax.Code DESC
			")
						.SetParameter("code", '%' + code + '%')
						.SetParameter("kind1", kind1)
						.SetParameter("kind2", kind2)
						.SetCacheable(true)
						.ListAsync<TaxVO>();
        }
        /// <summary>
        /// Synchronous read of the percentage of the default tax for a kind. SetMaxResults(1) keeps
        /// only one row if several taxes are flagged as default.
        /// </summary>
        public decimal GetDefaultTaxPercentage(TaxVO.TaxKinds taxKind)
        {
            return Session.CreateQuery(@"
            SELECT tax.PercentageTax
            FROM TaxVO as tax
            WHERE
            tax.TaxKind =:taxKind
            AND tax.IsDefault=:isDefault
            ")
                .SetParameter("taxKind", taxKind)
                .SetParameter("isDefault", true)
                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResult<decimal>();
        }

        public async Task<TaxVO> GetDefaultTax(TaxVO.TaxKinds taxKind)
        {
            await using StatelessSessionScope scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();

            // The column order in this projection fixes the array indices read below: nine tax
            // columns at 0..8, then four account columns at 9..12.
            object[] tax = await scope.Session.CreateQuery(@"
            SELECT tax.Id,tax.Number, tax.Code, tax.LocalName, tax.EnglishName, tax.TaxKind, tax.PercentageTax
            ,tax.IsActive, tax.IsDefault
            ,accountTax.Id, accountTax.Code, accountTax.LocalName,accountTax.EnglishName
			FROM TaxVO as tax
            LEFT OUTER JOIN tax.AccountTax as accountTax
			WHERE
            tax.TaxKind =:taxKind
            AND tax.IsDefault=:isDefault
			")
                                      .SetParameter("taxKind", taxKind)
                                      .SetParameter("isDefault", true)
                                      .SetCacheable(true)
                                      .SetMaxResults(1)
                                      .UniqueResultAsync<object[]>();

            // A new, empty TaxVO is returned when no default tax exists, so callers get an object
            // rather than null.
            TaxVO tVO = new ();
            int i = 0;
            if (tax != null)
            {
                i = 0;
                tVO.Id = (System.Guid)tax[i++];
                tVO.Number = (int)tax[i++];
                tVO.Code = (string)tax[i++];
                tVO.LocalName = (string)tax[i++];
                tVO.EnglishName = (string)tax[i++];
                tVO.TaxKind = (TaxVO.TaxKinds)tax[i++];
                tVO.PercentageTax = (decimal)tax[i++];
                tVO.IsActive = (Boolean)tax[i++];
                tVO.IsDefault = (Boolean)tax[i++];

                // The account comes from a left outer join, so a tax without an account has null
                // in these columns and AccountTax stays unset.
                if (tax[i] != null && tax[i] != System.DBNull.Value)
                {
                    tVO.AccountTax = new ();
                    tVO.AccountTax.Id = (System.Guid)tax[i++];
                    // Convert.ToInt64 accepts whatever numeric type the provider returns for the
                    // account code, whereas a direct cast would need the exact boxed type.
                    tVO.AccountTax.Code = Convert.ToInt64(tax[i++]);
                    tVO.AccountTax.LocalName = (string)tax[i++];
                    tVO.AccountTax.EnglishName = (string)tax[i++];
                }
                else i += 4;
            }

            return tVO;
        }

        /// <summary>
        /// When readOnly is true the loaded entities are read-only in the session, so NHibernate
        /// does not flush changes made to them.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxsBy(List<string> taxCodes, bool readOnly = false)
        {
            return await Session.CreateQuery(@"
			FROM TaxVO as tax
			WHERE
			tax.Code IN (:taxCodes)
			Order BY tax.Code DESC
			")
			.SetParameterList("taxCodes", taxCodes)
			.SetReadOnly(readOnly)
			.ListAsync<TaxVO>();
        }

    }
}
