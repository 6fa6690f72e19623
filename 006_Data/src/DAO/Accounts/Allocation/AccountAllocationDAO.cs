/*
 * Reads account allocations through the inherited NHibernate Session: the next free allocation
 * number, a filtered list of allocation rows for search screens, and one allocation by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using Data.VO.Accounts.Allocation;

namespace Data.DAO.Accounts.Allocation
{
    public class AccountAllocationDAO : RepositoryBase
    {
        /// <summary>
        /// Adds one to the highest allocation Number, so a table whose highest Number is 41 yields
        /// 42.
        /// </summary>
        public async System.Threading.Tasks.Task<int> getLastNumber()
        {
            return await Session.CreateQuery(@"
			SELECT MAX (allocation.Number) FROM AccountAllocationVO as allocation
			")
                .SetMaxResults(1)
                .UniqueResultAsync<int>() + 1;
        }

        /// <summary>
        /// Returns untyped rows, each an object array of ten columns in select order, with the
        /// allocator's code and names last.
        /// </summary>
        public async System.Threading.Tasks.Task<IList> GetAccountAllocations(DateTime fromDate, DateTime toDate, int fromCode, int toCode,string code)
        {
            return await Session.CreateQuery(@"
			SELECT allocation.Id,allocation.Number,allocation.Code,allocation.LocalName,allocation.EnglishName,allocation.AllocationDate,allocation.AllocationAmount,
			allocation.AccountAllocator.Code,allocation.AccountAllocator.LocalName,allocation.AccountAllocator.EnglishName
			FROM AccountAllocationVO as allocation
			WHERE
			(allocation.AllocationDate BETWEEN :fromDate AND :toDate)
			AND (allocation.Number BETWEEN :fromNo AND :toNo)
			AND
            ( 
            allocation.LocalName Like : code
            OR allocation.EnglishName Like : code
            OR allocation.Code Like : code
            )
			")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("fromNo", fromCode != 0 ? fromCode : 0)
                .SetParameter("toNo", toCode != 0 ? toCode : int.MaxValue)
                .ListAsync();
        }

        public async System.Threading.Tasks.Task<AccountAllocationVO> GetById(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM AccountAllocationVO as allocation
			WHERE
			allocation.Id=:id
			")
                .SetParameter("id", id)
                .UniqueResultAsync<AccountAllocationVO>();
        }

    }
}
