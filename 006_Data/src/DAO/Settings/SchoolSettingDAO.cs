/*
 * Reads school settings from the first row via cacheable HQL: GetSchoolSetting substitutes a new
 * unsaved SchoolSettingVO when none exists, while SchoolInvoiceProperty projects the
 * InvoiceSaleProperty member of that row.
 */
using Data.VO.Settings;
using Data.VO.Store;
using System.Threading.Tasks;

namespace Data.DAO.Settings
{
    public class SchoolSettingDAO : RepositoryBase
    {
        public async Task<SchoolSettingVO> GetSchoolSetting()
        {
            SchoolSettingVO result = await Session.CreateQuery(@"
			FROM SchoolSettingVO as schoolSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<SchoolSettingVO>();

            if (result == null)
                result = new SchoolSettingVO();

            return result;
        }

        public async Task<InvoicePropertiesVO> SchoolInvoiceProperty()
        {
            // No fallback here: without a settings row, or with an empty InvoiceSaleProperty, the
            // result is null.
            var result = await Session.CreateQuery(@"
            SELECT schoolSetting.InvoiceSaleProperty
			FROM SchoolSettingVO as schoolSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<InvoicePropertiesVO>();

            return result;
        }
    }
}
