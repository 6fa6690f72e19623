/*
 * Listing, new, persist, delete and the available code list for currencies go through CurrencyBE,
 * while reads by id and fraction lookups go to CurrencyDAO. Each call uses a fresh instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Accounts;
using Data.DAO.Accounts;
using Data.VO.Accounts;

namespace FDM.Accounts
{
    public class CurrencyFDM
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
        }

        #region Load From

        public async Task<IList<CurrencyVO>> GetCurrencyBy(Search search)
        {
            // Only search.Code reaches CurrencyBE.GetCurrencyBy; FromCode, ToCode and the From and
            // To fields inherited from BaseFromToSearch play no part in this lookup.
            return await new CurrencyBE().GetCurrencyBy(search.Code);
        }

        public async Task<CurrencyVO> GetById(Guid id)
        {
            return await new CurrencyDAO().GetById(id);
        }

        #endregion

        #region Save

        public async Task<string> Delete(CurrencyVO currency)
        {
            var beCurrencyBE = new CurrencyBE();
            return await beCurrencyBE.Delete(currency);
        }
        #endregion
        #region Gets

        public async Task<CurrencyVO> GetNew()
        {
            return await new CurrencyBE().GetNew();
        }
        #endregion

        #region Save

        public async Task<string> Persist(CurrencyVO currency)
        {
            var beCurrencyBE = new CurrencyBE();
            return await beCurrencyBE.Persist(currency);
        }

        public async Task<int> GetFraction(CurrencyVO.Types type)
        {
            // The fraction is looked up by currency type alone, not by currency, so every currency
            // of one type gets the same value.
            return await new CurrencyDAO().GetFraction(type);
        }
        #endregion
        #region Gets
        public async Task<IList<string>> GetAvailableCurrencyCodeList()
        {
            return await new CurrencyBE().GetAvailableCurrencyCodeList();
        }
        #endregion
    }   
}
