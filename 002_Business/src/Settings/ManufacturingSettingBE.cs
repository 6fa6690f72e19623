/*
 * Saves manufacturing settings by passing them straight to ManufacturingSettingDAO.PersistAsync,
 * with no validation.
 */
using Data.DAO.Settings;
using Data.VO.Settings;

namespace Business.Settings
{
    public class ManufacturingSettingBE
    {
        public async Task<string> Persist(ManufacturingSettingVO manufacturingSetting)
        {
            var dao = new ManufacturingSettingDAO();
            return await dao.PersistAsync(manufacturingSetting);
        }
    }
}
