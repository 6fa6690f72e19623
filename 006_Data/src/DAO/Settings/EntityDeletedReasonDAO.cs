/*
 * Reads the list of entity-deletion reasons, and answers whether an entity type has an active
 * reason entry. Both use cacheable queries.
 */
using Data.VO.HR;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Exceptions;
using NHibernate.Linq;
using NHibernate.SqlCommand;
using Data.VO.Store;
using NHibernate.Transform;
using NHibernate.Dialect.Schema;
using static Data.VO.Commons.CommonVO;
using Data.VO.Settings;

namespace Data.DAO.Settings
{
    public class EntityDeletedReasonDAO : RepositoryBase
    {
        public async Task<IList<EntityDeletedReasonVO>> GetEntityDeletedReasons()
        {
            return await Session.CreateQuery(@"
			FROM EntityDeletedReasonVO as entityDeletedReason
			")
            .SetCacheable(true)
                .ListAsync<EntityDeletedReasonVO>();
        }

        public async Task<bool> IsEntityDeletedReason(string EntityName)
        {
            // Every occurrence of Proxy is removed, so CustomerProxy is matched as Customer. A
            // null name throws here.
            EntityName=EntityName.Replace("Proxy", "");
            var isReasonable=await Session.CreateQuery(@"
        SELECT 1
        FROM EntityDeletedReasonVO as entityDeletedReason
        WHERE entityDeletedReason.EntityName = :entityName
          AND entityDeletedReason.IsActive = 1
    ")
    .SetParameter("entityName", EntityName)
            .SetMaxResults(1)
    .SetCacheable(true)
    .UniqueResultAsync()
    .ConfigureAwait(true);
            // SELECT 1 returns a row only when a match exists, so any non-null result means true.
            return isReasonable != null;
        }

    }
}
