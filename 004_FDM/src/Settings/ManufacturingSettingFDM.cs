/*
 * Saves manufacturing settings through ManufacturingSettingBE; the class offers no read method of
 * its own.
 */
using Business.Settings;
using Data.VO.Settings;
using System.Threading.Tasks;

namespace FDM.Settings
{
    public class ManufacturingSettingFDM : FDMBase
    {
 
        async public Task<string> Persist(ManufacturingSettingVO manufacturingSetting)
        {
            return await new ManufacturingSettingBE().Persist(manufacturingSetting);
        }
    }
}
