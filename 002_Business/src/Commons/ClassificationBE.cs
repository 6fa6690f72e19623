using Data.DAO.Commons;
using Data.VO.Commons;

namespace Business.Commons
{
    /// <summary>Business rules for classifications of every type.</summary>
    public class ClassificationBE
    {
        /// <summary>Classifications (Sub nodes) of any type whose code or name contains the text.</summary>
        public async Task<IList<ClassificationVO>> GetClassificationBy(string searchText)
        {
            var text = searchText ?? string.Empty;
            return (await new ClassificationDAO().GetAllBy())
                .Where(c => (c.Code ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase)
                    || (c.LocalName ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase)
                    || (c.EnglishName ?? string.Empty).Contains(text, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>Saves the classification; its code must be free within its type.</summary>
        public async Task<string> Persist(ClassificationVO classification)
        {
            var dao = new ClassificationDAO();
            if (await dao.isCodeExist(classification))
                throw new BEException(classification.Code, BEException.MessageNumber.CodeExist);
            return await dao.PersistAsync(classification);
        }

        public async Task<string> Delete(ClassificationVO classification) => await new ClassificationDAO().DeleteAsync(classification);

        /// <summary>An unsaved classification of the type, coded one past the type's last code.</summary>
        public async Task<ClassificationVO> GetNew(ClassificationVO.ClassificationTypes classificationType)
        {
            int.TryParse(await new ClassificationDAO().GetLastCode(classificationType), out var lastCode);
            return new ClassificationVO { ClassificationType = classificationType, Code = (lastCode + 1).ToString() };
        }
    }
}
