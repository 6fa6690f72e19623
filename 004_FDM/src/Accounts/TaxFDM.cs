/*
 * Routes tax operations to the data and business layers. Tax lists and the tax setting are read
 * straight from TaxDAO and TaxSettingDAO, while creating, deleting and saving a tax go through
 * TaxBE and saving the setting goes through TaxSettingBE. Each method builds a new object per call
 * and awaits it, so no state is shared. The two Persist overloads are chosen at compile time by
 * argument type.
 */
namespace FDM.Accounts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Data;
    using Data.VO.Accounts;
    using Business.Accounts;
    using Data.DAO.Accounts;
    using Business.Settings;
    using Data.VO.Settings;
    using Data.DAO.Settings;

    /// <summary>
    /// FDM.Accounts.TaxFDM
    /// </summary>
    /// <date>09-07-2009</date>
    public class TaxFDM : FDMBase
    {
        public async System.Threading.Tasks.Task<IList<TaxVO>> GetTaxs(string code)
        {
            return await new TaxDAO().getTaxs(code);
        }

        public async System.Threading.Tasks.Task<TaxVO> GetNewTax()
        {
            return await new TaxBE().GetNewTax();
        }

        public async System.Threading.Tasks.Task<string> Delete(TaxVO tax)
        {
            return await new TaxBE().Delete(tax);
        }

        public async System.Threading.Tasks.Task<string> Persist(TaxVO tax)
        {
            return await new TaxBE().Persist(tax);
        }

        public async System.Threading.Tasks.Task<string> Persist(TaxSettingVO taxSetting)
        {
            return await new TaxSettingBE().Persist(taxSetting);
        }

        public async System.Threading.Tasks.Task<TaxSettingVO> GetTaxSetting()
        {
            return await new TaxSettingDAO().GetTaxSetting();
        }
    }
}
