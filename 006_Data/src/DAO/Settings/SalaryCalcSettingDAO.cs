/*
 * Provides the salary calculation settings, creating and saving a default row the first time none
 * is found, and separately reads the month type column on its own.
 */
using Data.VO.Settings;
using NHibernate.Criterion;
using System.Threading.Tasks;

namespace Data.DAO.Settings
{
    public class SalaryCalcSettingDAO : RepositoryBase
    {
        public async Task<SalaryCalcSettingVO> GetSalaryCalcSetting()
        {
            SalaryCalcSettingVO result = await Session.QueryOver<SalaryCalcSettingVO>().Take(1).Cacheable().SingleOrDefaultAsync();
            if(result == null)
            {
                result = new SalaryCalcSettingVO();
                // The default is saved through a new DAO instance, then read back through this
                // Session so the returned object is the one loaded from the database rather than
                // the in-memory default.
                SalaryCalcSettingDAO DAO = new SalaryCalcSettingDAO();

                await DAO.PersistAsync(result);
                result = await Session.QueryOver<SalaryCalcSettingVO>().Take(1).Cacheable().SingleOrDefaultAsync();
            }
            return result;
        }
        public async Task<SalaryCalcSettingVO.MonthTypes> GetMonthType()
        {
            return await Session.QueryOver<SalaryCalcSettingVO>().Select(o => o.MonthType).Cacheable().SingleOrDefaultAsync<SalaryCalcSettingVO.MonthTypes>();
        }
    }
}
