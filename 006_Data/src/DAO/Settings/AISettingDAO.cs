/*
 * Loads the AI settings record through the base repository's session, taking at most one row and
 * marking the query cacheable for repeat reads.
 */
using Data.DAO.Store;
using Data.VO.Store;
using Data.VO.Settings;
using NHibernate;
using NHibernate.Exceptions;
using NHibernate.UserTypes;
using static Data.VO.Commons.CommonVO;

namespace Data.DAO.Settings
{
    public class AISettingDAO : RepositoryBase
    {
        public async Task<AISettingVO> GetAISetting()
        {
            return await Session.CreateQuery(@"
            FROM AISettingVO as aiSetting
            ")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<AISettingVO>();
        }
    }
}
