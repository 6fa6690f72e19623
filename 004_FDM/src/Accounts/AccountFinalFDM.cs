/*
 * Lists account finals through AccountFinalBE, whereas AccountFDM.GetAccountFinal reads the same
 * VO type straight from AccountFinalDAO.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Accounts;
using Data.VO.Accounts;

namespace FDM.Accounts
{
    public class AccountFinalFDM
    {
        #region Load From

        public async Task<IList<AccountFinalVO>> GetAll()
        {
            return await new AccountFinalBE().GetAll();
        }

        #endregion
    }
}
