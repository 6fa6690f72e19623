/*
 * Exposes cash-up property operations as async wrappers. Each method creates a new
 * CashUpPropertyBE or CashUpPropertyDAO, awaits one call and returns the result unchanged. The
 * class declares no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Accounts.Cashup;
using Data.DAO.Accounts.Cashup;
using Data.VO.Accounts.Cashup;

namespace FDM.Accounts.Cashup
{
    public class CashUpPropertyFDM : FDMBase
    {
        /// <summary>
        /// The code string is forwarded to CashUpPropertyBE as given.
        /// </summary>
        public async Task<IList<CashUpPropertyVO>> GetCashupPropertiesBy(string code)
        {
            return await new CashUpPropertyBE().GetCashupPropertiesBy(code);
        }

        public async Task<String> Delete(CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpPropertyBE().Delete(cashUpProperty);
        }

        public async Task<CashUpPropertyVO> GetNew()
        {
            return await new CashUpPropertyBE().GetNew();
        }
        /// <summary>
        /// Reads directly from CashUpPropertyDAO, bypassing CashUpPropertyBE, in the same way as
        /// CashUpFDM.GetCashUpPropertyBy.
        /// </summary>
        public async Task<Data.VO.Accounts.Cashup.CashUpPropertyVO> GetBy(Guid id)
        {
            return await new CashUpPropertyDAO().GetById(id);
        }
        public async Task<string> Persist (CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpPropertyBE().Persist(cashUpProperty);
        }
    }
}
