/*
 * Reads default accounts through AccountDefaultBE, while saving writes each item directly through
 * a single AccountDefaultDAO.
 */
using Business.Accounts;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Accounts
{
    public class AccountDefaultFDM
    {
        public async Task<IList<AccountDefaultVO>> GetDefaultAccounts()
        {
            return await new AccountDefaultBE().GetDefaultAccounts();
        }

        public async Task Persist(IList<AccountDefaultVO> list)
        {
            AccountDefaultDAO dao = new AccountDefaultDAO();
            // Items are awaited one at a time in list order; an exception from one item ends the
            // loop, so later items are not saved, and an empty list saves nothing.
            foreach (var be in list)
            {
                await dao.PersistAsync(be);
            }
        }
    }
}
