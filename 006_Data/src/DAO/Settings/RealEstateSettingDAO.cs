/*
 * Loads the first real estate settings row with a cacheable HQL query; any failure is caught and
 * turned into a null result.
 */
using System;
using System.Threading.Tasks;
using Data.VO.Settings;
using NHibernate.Criterion;

namespace Data.DAO.Settings
{
    public class RealEstateSettingDAO : RepositoryBase
    {
        public async Task<RealEstateSettingVO> GetRealEstateSetting()
        {
            try
            {
                return await Session.CreateQuery(@"
				FROM RealEstateSettingVO as realEstateSetting
				")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<RealEstateSettingVO>();
            }
            catch (Exception e)
            {
                // When the inner error reports a missing column or table, the database update for
                // the current connection is run, yet this call still returns null, so only later
                // calls can benefit from the updated schema.
                if (e.InnerException?.Message.Contains("Invalid column name") == true || e.InnerException?.Message.Contains("Invalid object name") == true)
                {
                    await Connection.DataBaseUpdate(Connection.CurrentConnection);
                }
                return null;
            }
        }
    }
}
