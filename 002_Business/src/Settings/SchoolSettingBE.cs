/*
 * Saves school settings unchanged through the DAO and resolves which invoice properties school
 * invoices use.
 */
using Data.DAO;
using Data.VO;
using Data.VO.Settings;
using Data.VO.Store;
using System.Security.Policy;
using Data.DAO.Settings;
using Data.DAO.Store;

namespace Business.Settings
{
    public class SchoolSettingBE
    {
        public async Task<string> Persist(SchoolSettingVO schoolSetting)
        {
            var dao = new SchoolSettingDAO();
            return await dao.PersistAsync(schoolSetting);
        }

        public async Task<InvoicePropertiesVO> SchoolInvoiceProperty()
        {
            var invoiceProperty = await new SchoolSettingDAO().SchoolInvoiceProperty();
            // When no school invoice property is stored, this falls back to the default properties
            // of the Sale invoice kind.
            if (invoiceProperty == null)
            {
                invoiceProperty = await new InvoicePropertiesDAO().GetInvoicePropertyDefault(InvoiceVO.Kinds.Sale);
            } 
            return invoiceProperty;
        }

    }
}
