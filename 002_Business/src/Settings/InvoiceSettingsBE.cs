/*
 * Saves invoice settings by merge. Loading them gives one loyalty-point entry per classification,
 * with gaps filled by new unsaved entries.
 */
using Data.VO;
using Data.DAO;
using Data.DAO.Settings;
using Data.VO.Store;
using Data.VO.Settings;
using Data.VO.Commons;
using Data.DAO.Commons;

namespace Business.Settings
{
    public class InvoiceSettingsBE
    {
        /// <summary>
        /// update or create settings needed for our users
        /// </summary>
        /// <param name="invoiceSetting">settings need to update</param>
        /// <returns></returns>
        public async Task<string> Persist(InvoiceSettingsVO invoiceSetting)
        {
            var dao = new InvoiceSettingsDAO();
            return await dao.MergeAsync(invoiceSetting);
        }

        /// <summary>
        /// get invoice settings model 
        /// </summary>
        /// <returns></returns>
        public async Task<InvoiceSettingsVO> GetInvoiceSettings()
        {
            var dao = new InvoiceSettingsDAO();
            var invoiceSettings = await dao.GetInvoiceSettings();
            // A stored record with no loyalty list gets an empty one so the matching loop below
            // can add to it. A missing record is returned as null without changes.
            if (invoiceSettings != null && invoiceSettings.LoyaltyPointSettings == null)
            {
                invoiceSettings.LoyaltyPointSettings = new List<LoyaltyPointSettingVO>();
            }
            if (invoiceSettings == null)
            {
                return invoiceSettings;
            }
            var classificationDao = new ClassificationDAO();
            var allClassification = await classificationDao.GetAllBy();
            LoyaltyPointSettingVO loyaltyPointSetting;
            // Matches entries by classification Id. With three classifications and a loyalty entry
            // only for the first, two new entries are appended, each linked back to these settings
            // so that saving the settings can carry them.
            foreach (var classiciacation in allClassification)
            {
                if (!invoiceSettings.LoyaltyPointSettings.Any(o => o.Classification.Id == classiciacation.Id))
                {
                    loyaltyPointSetting = new LoyaltyPointSettingVO();
                    loyaltyPointSetting.Classification = classiciacation;
                    loyaltyPointSetting.InvoiceSetting = invoiceSettings;
                    invoiceSettings.LoyaltyPointSettings.Add(loyaltyPointSetting);
                }
            }
            return invoiceSettings;
        }


    }
}
