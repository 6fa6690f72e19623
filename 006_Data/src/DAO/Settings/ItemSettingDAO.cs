/*
 * Reads item-related settings, each method running its own cacheable HQL query capped at one row
 * on the shared Session. GetItemSetting returns the whole entity or a fresh default one, while the
 * other methods project a single column; one of them reads the branch table instead of the item
 * settings table.
 */
using System;
using System.Threading.Tasks;
using Data.VO.Settings;
using NHibernate.Criterion;

namespace Data.DAO.Settings
{
    public class ItemSettingDAO : RepositoryBase
    {
        public async Task<ItemSettingVO> GetItemSetting()
        {
            ItemSettingVO result = await Session.CreateQuery(@"
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<ItemSettingVO>();

            // A missing row is replaced by a new, unsaved ItemSettingVO, so callers never receive
            // null from this method.
            if (result == null)
                result = new ItemSettingVO();

            return result;
        }

        public async Task<bool> ShowItemPrices()
        {
            // Each flag reader selects one column with SetMaxResults(1), so several settings rows
            // never cause a non-unique result; the first row returned wins.
            var result = await Session.CreateQuery(@"
            SELECT itemSetting.ShowItemPrices
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();

            return result;
        }

        public async Task<bool> ShowSalePrice()
        {
            var result = await Session.CreateQuery(@"
            SELECT itemSetting.ShowSalePrice
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();

            return result;
        }

        public async Task<int> getItemShowLimit()
        {
            var result = await Session.CreateQuery(@"
            SELECT itemSetting.ItemShowLimit
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<int>();

            // Zero is treated as no limit: a stored 0 becomes int.MaxValue, while a stored 50 is
            // returned as 50.
            if (result == 0)
            {
                result = int.MaxValue;
            }

            return result;
        }

        public async Task<bool> ShowItemBalance()
        {
            var result = await Session.CreateQuery(@"
            SELECT itemSetting.ShowItemBalance
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();

            return result;
        }

        public async Task<bool> IsPharmacyIntegrationEnable()
        {
            // Reads from BranchVO, not ItemSettingVO; with no ordering and a one-row cap, the flag
            // comes from whichever branch row the database returns first.
            var result = await Session.CreateQuery(@"
            SELECT branch.PharmacyIntegrationEnable
			FROM BranchVO as branch
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();

            return result;
        }

        public async Task<bool> IsSkipPricePolicyIfPriorityZero()
        {
            var result = await Session.CreateQuery(@"
            SELECT itemSetting.SkipPricePolicyIfPriorityIsZero
			FROM ItemSettingVO as itemSetting
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();

            return result;
        }
    }
}
