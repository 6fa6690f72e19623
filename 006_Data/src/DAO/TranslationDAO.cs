using Data.DAO.Commons;
using Data.VO;

namespace Data.DAO
{
    public class TranslationDAO : RepositoryBase
    {
        /// <summary>The number the next translation takes.</summary>
        public async Task<int> GetLastNumber()
        {
            return await this.GetLastNumber<TranslationVO>();
        }

        /// <summary>The user's captions of one form; of one control of it when propertyID is given.</summary>
        public async Task<IList<TranslationVO>> GetByFormID(string formID, string propertyID = null)
        {
            return await Session.CreateQuery(@"
                FROM TranslationVO as translation
                WHERE translation.FormID = :formID
                    AND (translation.ControlID = :propertyID OR :allControls = 1)")
                .SetParameter("formID", formID)
                .SetParameter("propertyID", propertyID ?? string.Empty)
                .SetParameter("allControls", propertyID == null ? 1 : 0)
                .ListAsync<TranslationVO>();
        }
    }
}
