/*
 * Loads the customer and supplier settings, creating and saving a default record the first time
 * none exists. Aging periods are validated before every save.
 */
using Data.DAO;
using Data.DAO.Settings;
using Data.VO;
using Data.VO.Settings;

namespace Business.Settings
{
    public class CustomerSupplierSettingBE
    {
        public async Task<CustomerSupplierSettingVO> GetCustomerSupplierSetting()
        {
            var dao = new CustomerSupplierSettingDAO();
            var customerSupplierSetting = await dao.GetCustomerSupplierSetting();
            if (customerSupplierSetting == null)
            {
                customerSupplierSetting = new CustomerSupplierSettingVO();
                // The default goes through Persist, so it must pass validation. The record is then
                // read back so the caller gets the stored copy.
                await Persist(customerSupplierSetting);
                customerSupplierSetting = await dao.GetCustomerSupplierSetting();
            }
            return customerSupplierSetting;
        }

        public async Task<string> Persist(CustomerSupplierSettingVO customerSupplierSetting)
        {
            var dao = new CustomerSupplierSettingDAO();
            validation(ref customerSupplierSetting);
            return await dao.PersistAsync(customerSupplierSetting);
        }

        /// <summary>
        /// Applies only when aging is enabled: PeriodCount and PeriodDays must each be at least 1.
        /// A zero or negative value stops the save with a BEException before the DAO is called.
        /// </summary>
        private void validation(ref CustomerSupplierSettingVO customerSupplierSetting)
        {
            if (customerSupplierSetting.EnableAging)
            {
                if (customerSupplierSetting.PeriodCount <= 0)
                {
                    throw new BEException("Period Count", BEException.MessageNumber.MustBeGreaterThanZero);
                }
                if (customerSupplierSetting.PeriodDays <= 0)
                {
                    throw new BEException("Period Days", BEException.MessageNumber.MustBeGreaterThanZero);
                }

            }
        }
    }
}
