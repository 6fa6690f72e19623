/*
 * Saves tax settings by passing them unchanged to TaxSettingDAO.PersistAsync, with no validation.
 */
using Data.DAO;
using Data.DAO.Settings;
using Data.VO.Settings;

namespace Business.Settings
{
    public class TaxSettingBE
    {
        public async Task<String> Persist(TaxSettingVO taxSetting)
        {
            var dao = new TaxSettingDAO();
            return await dao.PersistAsync(taxSetting);
        }
    }
}
