/*
 * Answers whether tax is enabled and loads the tax settings entity, returning a new unsaved
 * TaxSettingVO when no row exists.
 */
using Data.VO.Settings;
using NHibernate.Criterion;
using System.Threading.Tasks;

namespace Data.DAO.Settings
{
    public class TaxSettingDAO : RepositoryBase
    {
        public async Task<bool> isCompanyTaxable()
        {
            // The WHERE clause keeps only rows with TaxEnable = true, so a matching row always
            // yields true; the one-row cap stops several enabled rows from making the result
            // non-unique.
            return await Session.CreateQuery(@"
			SELECT tax.TaxEnable
			FROM TaxSettingVO as tax
			WHERE 
			tax.TaxEnable =:taxEnable
			
			")
                .SetMaxResults(1)
                .SetParameter<bool>("taxEnable", true)
                .SetCacheable(true)
                .UniqueResultAsync<bool>();
        }

        public async Task<TaxSettingVO> GetTaxSetting()
        {
            var result = await Session.CreateQuery(@"
			FROM TaxSettingVO as tax
			")
                .SetMaxResults(1)
                .SetCacheable(true)
                .UniqueResultAsync<TaxSettingVO>();

            if (result == null)
                result = new TaxSettingVO();

            return result;
        }
    }
}
