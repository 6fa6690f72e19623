/*
 * Bank reads go straight to BankDAO, while saving (one bank or a list), deleting and creating a
 * new bank go through BankBE. Each call builds its own fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Accounts;
using Data.DAO.Accounts;
using Data.VO.Accounts;

namespace FDM.Accounts
{
    public class BankFDM : FDMBase
    {
        #region Load From
        public async Task<IList<BankVO>> GetBanks(string code)
        {
            // Passes only the code; AccountFDM.GetBanks calls the same DAO method with an extra
            // optional where text.
            return await new BankDAO().GetBanks(code);
        }

        #endregion

        #region Save

        /// <summary>
        /// The two Persist overloads take either a list or a single bank, and overload resolution
        /// on the argument type picks the matching BankBE method.
        /// </summary>
        public async Task<string> Persist(IList<BankVO> banks)
        {
            var beBankBE = new BankBE();
            return await beBankBE.Persist(banks);
        }
        #endregion
        #region Save

        public async Task<string> Delete(BankVO bank)
        {
            var beBankBE = new BankBE();
            return await beBankBE.Delete(bank);
        }

        public async Task<string> Persist(BankVO bank)
        {
            var beBankBE = new BankBE();
            return await beBankBE.Persist(bank);
        }
        public async Task<BankVO> GetBankBy(Guid id)
        {
            return await new BankDAO().GetBankBy(id);
        }
        #endregion
        #region Gets

        public async Task<BankVO> getNewBank()
        {
            return await new BankBE().getNewBank();
        }
        #endregion
    }
}
