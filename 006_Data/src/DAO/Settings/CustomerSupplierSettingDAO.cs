/*
 * Reads the customer/supplier settings record in three ways: as the whole entity, as a display
 * limit for one kind, and as ledger options packed into a name-keyed dictionary. Each query caps
 * its results at one row.
 */
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Settings;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Exceptions;
using static Data.VO.Commons.CommonVO;

namespace Data.DAO.Settings
{
    public class CustomerSupplierSettingDAO : RepositoryBase
    {
        public async Task<CustomerSupplierSettingVO> GetCustomerSupplierSetting()
        {

            return await Session.CreateQuery(@"From CustomerSupplierSettingVO")
                .SetCacheable(true)
                .SetMaxResults(1)
            .UniqueResultAsync<CustomerSupplierSettingVO>();
        }

        public async Task<int> GetCustomerSupplierLimit(CustomerSupplierVO.Kinds kind)
        {
            // The property name is picked from two fixed strings and spliced into the HQL. For
            // Kinds.Supplier the query selects SupplierShowLimit, and every other kind reads
            // CustomerShowLimit.
            string paramLimit = "CustomerShowLimit";
            if(kind== CustomerSupplierVO.Kinds.Supplier)
            {
                paramLimit = "SupplierShowLimit";
            }
            var result= await this.ExecuteWithSessionAsync(async session =>
            {

                return await session.CreateQuery(@"
			        SELECT "+paramLimit+@" from CustomerSupplierSettingVO
			        ")
              .SetMaxResults(1)
              .SetReadOnly(true)
            .UniqueResultAsync<int>();
            });

            // A stored limit of 0, or no settings row at all, is treated as no limit and returns
            // int.MaxValue.
            if(result==0)
            {
                result = int.MaxValue;
            }
            return result;
        }

        public async Task<Dictionary<string, Object>> GetLedgerSetting()
        {

           var list= await Session.CreateQuery(@"
			SELECT setting.GroupByDate ,setting.PreviousBalance ,setting.AggregationAccounts ,setting.AggregationEntryVouchers
            ,setting.EnableAging, setting.PeriodCount, setting.PeriodDays,setting.FetchAll
            from CustomerSupplierSettingVO setting
			")
            .SetMaxResults(1)
             .SetReadOnly(true)
            .ListAsync();

            var dict = new Dictionary<string, Object>();
            // With SetMaxResults(1) the loop runs at most once, so no key is added twice. An empty
            // table yields an empty dictionary.
            foreach (object[] vs in list)
            {
                dict.Add("GroupByDate", vs[0]);
                dict.Add("PreviousBalance", vs[1]);
                dict.Add("AggregationAccounts", vs[2]);
                dict.Add("AggregationEntryVouchers", vs[3]);
                dict.Add("EnableAging", vs[4]);
                dict.Add("PeriodCount", vs[5]);
                dict.Add("PeriodDays", vs[6]);
                // A null FetchAll is reported as ToggleOption.Yes. The other values pass through
                // unconverted, nulls included.
                dict.Add("FetchAll", vs[7] != null? (ToggleOption)vs[7] : ToggleOption.Yes);
            }
            return dict;
        }
    }
}
