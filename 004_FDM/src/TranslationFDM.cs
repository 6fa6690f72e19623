/*
 * Facade for translations. It reads a form's translations, optionally narrowed by propertyID,
 * straight from TranslationDAO. It sends whole lists to TranslationBE to save or delete them and
 * returns that call's string result.
 */
namespace FDM
{
    using Business;
    using Data.DAO;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Data.VO;
	public class TranslationFDM : FDMBase
    {
        public async Task<IList<TranslationVO>> GetByFormID(string formID, string propertyID = null)
        {
            return await new TranslationDAO().GetByFormID(formID, propertyID);
          
        }

       

        public async Task<String> Persist(IList<TranslationVO> translations)
        {
            return await new TranslationBE().Persist(translations);
        }
        public async Task<String> Delete(IList<TranslationVO> translations)
        {
            return await new TranslationBE().Delete(translations);
        }

     
    }
}
