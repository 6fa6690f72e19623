/*
 * Returns the first contract settings record, or null when none exists. SetMaxResults(1) keeps
 * extra rows from making the unique-result call throw.
 */
using Data.DAO.HR;
using Data.VO.HR;
using Data.VO.Settings;
using NHibernate;
using NHibernate.Exceptions;
using static Data.VO.Commons.CommonVO;

namespace Data.DAO.Settings
{
    public class ContractSettingDAO : RepositoryBase
    {
        public async Task<ContractSettingVO> GetContractSetting()
        {
            return await Session.CreateQuery(@"
			    FROM ContractSettingVO 
			")
            .SetMaxResults(1)
            .UniqueResultAsync<ContractSettingVO>();
        }
    }
}
