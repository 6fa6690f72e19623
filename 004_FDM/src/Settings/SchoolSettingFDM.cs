/*
 * Reads the school setting and its invoice properties directly from SchoolSettingDAO but saves
 * through SchoolSettingBE. Reads here therefore skip the business object that saving goes through.
 * Like ContractSettingFDM, it does not derive from FDMBase.
 */
using Business.Settings;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;
using System.Threading.Tasks;

namespace FDM.Settings
{
    public class SchoolSettingFDM 
    {
        async public Task<SchoolSettingVO> GetSchoolSetting()
        {
            return await new Data.DAO.Settings.SchoolSettingDAO().GetSchoolSetting();
        }

        async public Task<InvoicePropertiesVO> getSchoolInvoiceProperty()
        {
            return await new Data.DAO.Settings.SchoolSettingDAO().SchoolInvoiceProperty();

        }
        async public Task<string> Persist(SchoolSettingVO schoolSetting)
        {
            return await new SchoolSettingBE().Persist(schoolSetting);
        }


    }
}
