using System.Linq.Expressions;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Settings;

namespace Business.Accounts
{
    /// <summary>The conditions that the customer and supplier lookups add to their text search.</summary>
    public class GetCustomerSupplierBy
    {
        /// <summary>
        /// Customers, and suppliers too unless onlyCustomers; when the setting's FetchAll is No, none
        /// until a text is typed (a null FetchAll counts as Yes).
        /// </summary>
        public Expression<Func<CustomerSupplierVO, bool>> ByCustomerSupplierSetting(CustomerSupplierSettingVO setting, string searchText, bool onlyCustomers)
        {
            var fetch = setting.FetchAll != CommonVO.ToggleOption.No || !string.IsNullOrEmpty(searchText);
            return c => fetch && (!onlyCustomers || c.Kind == CustomerSupplierVO.Kinds.Customer);
        }
    }
}
