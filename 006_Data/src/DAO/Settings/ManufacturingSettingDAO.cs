/*
 * Loads the manufacturing settings entity with QueryOver and falls back to a new, unsaved
 * ManufacturingSettingVO when no row exists, so callers never get null.
 */
using Data.VO.Settings;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Settings
{
    public class ManufacturingSettingDAO : RepositoryBase
    {
        public async Task<ManufacturingSettingVO> GetManufacturingSetting()
        {
            ManufacturingSettingVO result = await Session.QueryOver<ManufacturingSettingVO>().SingleOrDefaultAsync();

            if (result == null)
                result = new ManufacturingSettingVO();

            return result;
        }
    }
}
