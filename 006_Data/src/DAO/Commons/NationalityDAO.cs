/*
 * Reads nationalities by id or by a text search, and answers name and number questions through the
 * shared repository helpers. GetNewByName looks a nationality up by either of its names and, if
 * none matches, creates one and hands it to PersistAsync.
 */
using Data.VO.Commons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Commons
{
    public class NationalityDAO : RepositoryBase
    {
        public async Task<NationalityVO> GetNationalityBy(Guid id)
        {
            return await Session.GetAsync<NationalityVO>(id);
        }

        /// <summary>
        /// Nationalities whose code or name contains the text, by number; all for empty text.
        /// </summary>
        public async Task<IList<NationalityVO>> GetAllNationality(string text)
        {
            // The text is wrapped in % on both sides, so a null or empty text becomes %% and the
            // condition matches any non-null code or name.
            return await Session.CreateQuery(@"
                FROM NationalityVO as nationality
                WHERE nationality.Code LIKE :text
                    OR nationality.LocalName LIKE :text
                    OR nationality.EnglishName LIKE :text
                ORDER BY nationality.Number")
                .SetParameter("text", "%" + text + "%")
                .ListAsync<NationalityVO>();
        }

        public async Task<bool> IsExistName(NationalityVO nationality)
        {
            return await this.IsNameExist(nationality);
        }

        public async Task<int> getLastNumber()
        {
            return await this.GetLastNumber<NationalityVO>();
        }

        /// <summary>
        /// The nationality with either name (as read from an ID card); a missing one is created
        /// and saved with the next number.
        /// </summary>
        public async Task<NationalityVO> GetNewByName(string arabicNationality, string nationality)
        {
            // A match on either the local or the English name is enough.
            var existing = await Session.CreateQuery(@"
                FROM NationalityVO as nationality
                WHERE nationality.LocalName = :arabicNationality
                    OR nationality.EnglishName = :nationality")
                .SetParameter("arabicNationality", arabicNationality)
                .SetParameter("nationality", nationality)
                .SetMaxResults(1)
                .UniqueResultAsync<NationalityVO>();
            // With SetMaxResults(1), several matching rows still give a single result.
            if (existing != null)
                return existing;
            // Both names are taken as given, and the number comes from getLastNumber.
            var newNationality = new NationalityVO { LocalName = arabicNationality, EnglishName = nationality, Number = await getLastNumber() };
            // The code is the number written as text.
            newNationality.Code = newNationality.Number.ToString();
            await PersistAsync(newNationality);
            return newNationality;
        }
    }
}
