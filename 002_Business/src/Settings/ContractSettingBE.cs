/*
 * Reads and saves the single contract settings record through one DAO held in a field. A missing
 * record is replaced by a new unsaved ContractSettingVO, so GetContractSetting does not return
 * null.
 */
using Data.DAO;
using Data.DAO.Settings;
using Data.VO;
using Data.VO.Settings;

namespace Business.Settings
{
    public class ContractSettingBE
    {
        ContractSettingDAO _dao = new ContractSettingDAO();

        public async Task<ContractSettingVO> GetContractSetting()
        {         
            var contractSetting = await _dao.GetContractSetting();
            if (contractSetting == null)
            {
                contractSetting = new ContractSettingVO();
            }
            return contractSetting;
        }

        public async Task<string> Persist(ContractSettingVO contractSetting)
        {
            return await _dao.PersistAsync(contractSetting);
        }
    }
}
