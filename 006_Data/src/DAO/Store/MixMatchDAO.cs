using Data.VO.Store;
using NHibernate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class MixMatchDAO : RepositoryBase
    {
        /* Get */
        /* --- */

        /// <summary>
        /// Used for getting all the active mix and match campaigns based on the given date
        /// </summary>
        /// <param name="invoiceDate">The date that the campaign is valid</param>
        /// <returns>All the active mix and match campaigns</returns>
        public async Task<IList<object[]>> GetActiveBy(DateTime invoiceDate)
        {
            // Left joins return one row per policy item, with a campaign repeated on each row.
            // Campaigns with no policy items still give one row with null item columns.
            return await Session.CreateQuery(@"
            SELECT
                mixMatch.Id,
                mixMatch.Code,
                mixMatch.RequiredItemCount,
                mixMatch.SetAmount,
                mixMatch.IsActive,
                mixMatch.FromDate,
                mixMatch.ToDate,
                mixMatch.LocalName,
                mixMatch.EnglishName,
                policyItem.Id,
                policyItem.RequiredQuantity,
                item.Id,
                item.Code,
                item.LocalName,
                item.EnglishName
            FROM MixMatchVO as mixMatch
            LEFT JOIN mixMatch.PolicyItems policyItem
            LEFT JOIN policyItem.Item item
            WHERE
                mixMatch.IsActive = :isActive
                AND (mixMatch.FromDate IS NULL OR mixMatch.FromDate <= :invoiceDate)
                AND (mixMatch.ToDate IS NULL OR mixMatch.ToDate >= :invoiceDate)
            ORDER BY mixMatch.Code, policyItem.RequiredQuantity
            ")
            .SetParameter("isActive", true)
            .SetParameter("invoiceDate", invoiceDate)
            .SetCacheable(true)
            .SetReadOnly(true)
            .ListAsync<object[]>();
        }


        /* Persist */
        /* ------- */
        /// <summary>
        /// Used for inserting a new or editing an existing MixMatchVO
        /// </summary>
        /// <param name="mixMatch">The vo that will be inserted or edited</param>
        public async Task<string> Persist(MixMatchVO mixMatch)
        {
            return await PersistAsync(mixMatch);
        }


        /* Delete */
        /* ------ */

        /// <summary>
        /// Used for removing the MixMatchVO from the database
        /// </summary>
        /// <param name="mixMatch">The object to be the base of deletion</param>
        public async Task<string> Delete(MixMatchVO mixMatch)
        {
            return await DeleteAsync(mixMatch);
        }

        /* Get */
        /// <summary>
        /// Gives the mix and match campaigns that match the given parameters
        /// </summary>
        /// <param name="code">All Code containing with the keyword</param>
        /// <returns>All matching mix and match campaigns</returns>
        public async Task<IList<MixMatchVO>> GetBy(string code)
        {
            // A null or empty code matches every campaign. Otherwise the code is matched as a
            // substring.
            return await Session.CreateQuery(@"
            FROM MixMatchVO as mixMatch
            WHERE
                (:code = ''
                    OR mixMatch.Code LIKE :codeLike)
            ORDER BY mixMatch.Code
            ")
            .SetParameter("code", code ?? string.Empty)
            .SetParameter("codeLike", $"%{code}%")
            .SetCacheable(true)
            .ListAsync<MixMatchVO>();
        }

        /// <summary>
        /// Used for getting a MixMatchVO with the corresponding ID
        /// </summary>
        /// <param name="id">The ID that will be used as the base for the search</param>
        /// <returns>The MixMatchVO object with all the associated details in the database to the corresponding ID</returns>
        public async Task<MixMatchVO> GetById(Guid id)
        {
            // Fetching the policy item collection can repeat the root per child; UniqueResult
            // expects them to resolve to one instance.
            return await Session.CreateQuery(@"
            FROM MixMatchVO as mixMatch
            LEFT JOIN FETCH mixMatch.PolicyItems policyItem
            LEFT JOIN FETCH policyItem.Item item
            WHERE
                mixMatch.Id = :id
            ")
            .SetParameter("id", id)
            .SetCacheable(true)
            .UniqueResultAsync<MixMatchVO>();
        }

        public async Task<string> GetLastCode()
        {
            // Longer codes rank first and equal lengths compare by text, so "10" ranks above "9".
            string result = await Session.CreateQuery(@"
                                            SELECT
                                                mixMatch.Code
                                            FROM
                                                MixMatchVO as mixMatch
                                            WHERE
                                                mixMatch.Code IS NOT NULL
                                            ORDER BY LENGTH(mixMatch.Code) DESC, mixMatch.Code DESC
").SetMaxResults(1).UniqueResultAsync<string>();

            // With no campaigns yet, "1" is returned. Otherwise the caller gets the highest
            // existing code, not the next one.
            if (string.IsNullOrEmpty(result))
                return "1";
            else
                return result;
        }
        /// <summary>
        /// True when a different campaign already uses this code.
        /// </summary>
        public async Task<bool> isCodeExist(MixMatchVO mixMatch)
        {
            return await Session.CreateQuery(@"
                        SELECT COUNT(*)
                        FROM MixMatchVO as mixMatch
                        WHERE
                            mixMatch.Code = :code
                            AND mixMatch.Id <> :id
            ")
            .SetParameter("code", mixMatch.Code)
            .SetParameter("id", mixMatch.Id)
            .UniqueResultAsync<long>() > 0;
        }
    }
}
