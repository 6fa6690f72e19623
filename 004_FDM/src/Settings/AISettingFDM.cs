/*
 * Reads and saves the AI setting straight through AISettingDAO, with no business object in
 * between; each call builds a new DAO.
 */
using Business.Settings;
using Data.VO.Settings;
using System.Threading.Tasks;

namespace FDM.Settings
{
    public class AISettingFDM : FDMBase
    {
        async public Task<AISettingVO> GetAISetting() 
        {
            return await new Data.DAO.Settings.AISettingDAO().GetAISetting();
        }

        async public Task<string> Persist(AISettingVO aiSetting)
        {
            return await new Data.DAO.Settings.AISettingDAO().PersistAsync(aiSetting);
        }
    }
}
