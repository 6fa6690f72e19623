/*
 * Wraps NationalityDAO to save, delete and look up nationalities, adding a duplicate-name check
 * and numbering for new records on save. Each method creates its own NationalityDAO, so no state
 * is kept between calls.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using System;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class NationalityBE
    {
        public async Task<string> Persist(NationalityVO nationality)
        {
            NationalityDAO dao = new NationalityDAO();

            // The duplicate-name lookup runs only when LocalName has text, so a record with an
            // empty LocalName is saved without it.
            if (!string.IsNullOrEmpty(nationality.LocalName) && await dao.IsExistName(nationality))
            {
                throw new BEException(nationality.Name, BEException.MessageNumber.NameIsExist);

            }
            // An empty Id marks a record not yet stored, so only new records take a number from
            // getLastNumber and stored ones keep theirs.
            if (nationality.Id == Guid.Empty)
            {
                nationality.Number = await dao.getLastNumber();
            }
            return await dao.PersistAsync(nationality);
        }

        public async Task<string> Delete(NationalityVO nationality)
        {
            NationalityDAO dao = new NationalityDAO();
            return await dao.DeleteAsync(nationality);
        }
        public async Task<NationalityVO> GetNewNationality()
        {
            NationalityDAO dao = new NationalityDAO();
            NationalityVO nationality = new NationalityVO();
            nationality.Number = await dao.getLastNumber();
            // Code starts out as the same number in text, e.g. Number 12 gives Code "12".
            nationality.Code = nationality.Number.ToString();
            return nationality;
        }

        internal async Task<NationalityVO> GetNewByName(string arabicNationality, string nationality)
        {
            NationalityDAO daoNationality = new NationalityDAO();
            
           
            return await daoNationality.GetNewByName( arabicNationality,  nationality);

        }
    
        /// <summary>
        /// Nationalities whose code or name contains the text; with addBlank an empty entry comes
        /// first, so a selection can be left without a nationality.
        /// </summary>
        public async Task<IList<NationalityVO>> GetNationalityBy(string searchText, bool addBlank = false)
        {
            var list = await new NationalityDAO().GetAllNationality(searchText);
            if (addBlank)
                list.Insert(0, new NationalityVO());
            return list;
        }
}
}
