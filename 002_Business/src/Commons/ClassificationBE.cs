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
    }
}
