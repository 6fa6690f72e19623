/*
 * Loads and saves the contract setting through ContractSettingBE. Unlike most facades here, it
 * does not derive from FDMBase.
 */
using Business.Settings;
using Data.VO.Settings;
using System.Threading.Tasks;

namespace FDM.Settings
{
    public class ContractSettingFDM
    {
        async public Task<ContractSettingVO> GetContractSetting()
        {
            return await new ContractSettingBE().GetContractSetting();
        }

        async public Task<string> Persist(ContractSettingVO contractSetting)
        {
            return await new ContractSettingBE().Persist(contractSetting);
        }

    }
}
