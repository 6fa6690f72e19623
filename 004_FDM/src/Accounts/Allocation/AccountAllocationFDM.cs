/*
 * Exposes account allocation operations as thin async wrappers. Each method creates a fresh
 * AccountAllocationBE, AccountBE or AccountAllocationDAO, awaits one call on it and returns the
 * result unchanged. The class declares no fields of its own. AccountAllocationSearch carries the
 * filter values that GetAccountAllocations unpacks into separate arguments.
 */
using Business.Accounts;
using Business.Accounts.Allocation;
using Data;
using Data.DAO.Accounts.Allocation;
using Data.VO.Accounts;
using Data.VO.Accounts.Allocation;

namespace FDM.Accounts.Allocation
{
    public class AccountAllocationFDM : FDMBase
    {
        /// <summary>
        /// From, To and Code are not declared in AccountAllocationSearch, so they come from
        /// BaseFromToSearch; FromCode and ToCode are the only values added here.
        /// </summary>
        public async Task<IList<AccountAllocationVO>> GetAccountAllocations(AccountAllocationSearch search)
        {
            return await new AccountAllocationBE().GetAccountAllocations(search.From, search.To,
                search.FromCode, search.ToCode, search.Code);
        }


        public async Task<String> DeleteAccountAllocation(Guid id)
        {
            return await new AccountAllocationBE().DeleteAccountAllocation(id);
        }

        public async Task<String> DeleteAccountAllocation(AccountAllocationVO accountAllocation)
        {
            return await new AccountAllocationBE().DeleteAccountAllocation(accountAllocation);
        }

        /// <summary>
        /// Reads straight from AccountAllocationDAO instead of going through AccountAllocationBE
        /// like the other lookups.
        /// </summary>
        public async Task<AccountAllocationVO> GetByAccountAllocationId(Guid id)
        {
            return await new AccountAllocationDAO().GetById(id);
        }


        public async Task<AccountAllocationVO> getNewAccountAllocation()
        {
            return await new AccountAllocationBE().getNewAccountAllocation();
        }


        public async Task<AccountVO> GetAccountBalance(AccountVO accountAllocater)
        {
            return await new AccountBE().GetAccountBalance(accountAllocater);
        }



        public async Task<string> Persist(AccountAllocationVO accountAllocation)
        {
            return await new AccountAllocationBE().Persist(accountAllocation);
        }



        /// <summary>
        /// Adds an integer code range to the inherited search fields.
        /// </summary>
        public class AccountAllocationSearch : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }


        }
    }
}
