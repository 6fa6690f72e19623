/*
 * Returns the default-account slots, making sure a row exists for each default type before handing
 * the list back. Missing types are added with no account attached, saved in one batch, and the
 * list is then read again from the store.
 */
using System;
using System.Collections.Generic;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.DAO;

namespace Business.Accounts
{
    public class AccountDefaultBE : BaseBE<AccountDefaultVO>
    {
        public async System.Threading.Tasks.Task<IList<AccountDefaultVO>> GetDefaultAccounts()
        {
            AccountDefaultDAO dao = new AccountDefaultDAO();
            AccountVO acc = null;
            IList<AccountDefaultVO> AllDefaults = await dao.GetDefaultAccounts();
            Dictionary<AccountDefaultVO.DefaultAccountsTypes, AccountDefaultVO> defaultTypes = new Dictionary<AccountDefaultVO.DefaultAccountsTypes, AccountDefaultVO>();
            bool isNew = false;
            // Indexes the loaded rows by type; if a type appears more than once, only the first
            // row goes into the index.
            foreach (AccountDefaultVO def in AllDefaults)
            {
                if (!defaultTypes.ContainsKey(def.DefaultAccountType))
                {
                    defaultTypes.Add(def.DefaultAccountType, def);
                }
            }
            // Walks every integer value from saleAcc through BuildingRepairIncomeAcc, so any value
            // in that range without a row gets a new one whose account is null.
            for (AccountDefaultVO.DefaultAccountsTypes x = AccountDefaultVO.DefaultAccountsTypes.saleAcc; x <= AccountDefaultVO.DefaultAccountsTypes.BuildingRepairIncomeAcc; x++) 
            {
                if (!defaultTypes.ContainsKey(x))
                {
                    AccountDefaultVO accountNewt = new AccountDefaultVO();
                    accountNewt.DefaultAccountType = x;
                    accountNewt.Account = acc;
                    AllDefaults.Add(accountNewt);
                    isNew = true;
                }
            }
            if (isNew)
            {
                await dao.PersistList(AllDefaults, 50);
            }
            // Reloaded whether or not anything was added.
            AllDefaults = await dao.GetDefaultAccounts();

            return AllDefaults;
        }

        internal async System.Threading.Tasks.Task<AccountVO?> GetBy(AccountDefaultVO.DefaultAccountsTypes lose)
        {
            AccountDefaultDAO dao = new AccountDefaultDAO();
            return await dao.GetAccountByDefaultTypes(lose);
        }
    }
}
