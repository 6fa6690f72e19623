/*
 * Saves or deletes batches of TranslationVO through TranslationDAO and returns a fixed
 * confirmation string.
 */
using Data.DAO;
using Data.VO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business
{
    public class TranslationBE:BaseBE<TranslationVO>
    {
        public async Task<string> Persist(IList<TranslationVO> translations)
        {
            TranslationDAO translationDAO = new TranslationDAO();
            // Read once for the whole batch, so every translation lacking a number gets the same
            // value: if it returns 41, three new entries all get Number 41 and Code "41".
            int number = await translationDAO.GetLastNumber();

            foreach (var translation in translations)
            {
                if (translation.Number == 0)
                    translation.Number = number;
                // Code falls back to the batch number as text only when null; an empty string is
                // kept.
                if (translation.Code == null)
                    translation.Code = number.ToString();
            }

            // Persisting starts only after every item is numbered, and items are saved one at a
            // time, awaiting each before the next.
            foreach (var translation in translations)
            {
                
                    await translationDAO.PersistAsync(translation);
            }

            return "Translation has been saved";
        }
        
        public async Task<string> Delete(IList<TranslationVO> translations)
        {
            TranslationDAO translationDAO = new TranslationDAO();
            // The whole list is removed in one DAO call rather than item by item.
            await translationDAO.DeleteListAsync(translations);
            return "Translation has been deleted";
        }


    }
}
