using System.Linq.Expressions;
using Data.VO.Commons;
using NHibernate.Linq;

namespace Data.DAO.Commons
{
    /// <summary>Text searches of the coded entities that only the selection lookups list.</summary>
    public class SelectionEntitiesDAO : RepositoryBase
    {
        /// <summary>
        /// Records whose code or name contains the text and that meet the condition, by number,
        /// less the excluded ids.
        /// </summary>
        public async Task<IList<T>> GetBy<T>(string text, Expression<Func<T, bool>> condition = null, IList<Guid> excludedIds = null) where T : AppBaseEntityWithCode
        {
            text ??= string.Empty;
            var query = Session.Query<T>().Where(e => e.Code.Contains(text) || e.LocalName.Contains(text) || e.EnglishName.Contains(text));
            if (condition != null)
                query = query.Where(condition);
            if (excludedIds != null && excludedIds.Count > 0)
                query = query.Where(e => !excludedIds.Contains(e.Id));
            return await query.OrderBy(e => e.Number).ToListAsync();
        }
    }
}
