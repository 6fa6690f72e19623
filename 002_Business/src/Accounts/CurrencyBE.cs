/*
 * Business rules for currencies, each method creating its own CurrencyDAO. New currencies take the
 * DAO's last code, which is then changed until no other currency uses it. Persist validates first,
 * assigning a fresh number and code to unsaved or unnumbered currencies, then saves. Lookups map
 * raw DAO rows into CurrencyVO objects by column position, and the overloads filter out excluded
 * ids and can prepend a blank entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Business.Tools;
using System.Threading.Tasks;
namespace Business.Accounts
{
    public class CurrencyBE : BaseBE<CurrencyVO>
    {
        /// <summary>
        /// Only Code is filled here; Validation later sets Number and recomputes Code when Id is
        /// empty or Number is 0.
        /// </summary>
        public async Task<CurrencyVO> GetNew()
        {
            CurrencyVO currency = new CurrencyVO();
            CurrencyDAO dao = new CurrencyDAO();
            currency.Code = await dao.GetLastCode();
            await EnsureUniqueCode(currency, dao);
            return currency;



        }
        public async Task<string> Delete(CurrencyVO currency)
        {
            CurrencyDAO dao = new CurrencyDAO();
            // Local and Main currencies return a message instead of throwing, and the DAO delete
            // is never reached.
            if (currency.Type == CurrencyVO.Types.Local || currency.Type == CurrencyVO.Types.Main)
            {
                return "you can not delete Local Or Main currency";
            }
            await dao.DeleteAsync(currency);
            return currency.Name + " has been deleted";
        }
        public async Task<string> Persist(CurrencyVO currency)
        {
            CurrencyDAO dao = new CurrencyDAO();
            // Validation may overwrite Number and Code before the save, and throws on a zero or
            // negative price so nothing is persisted.
            await Validation (currency);
            return await dao.PersistAsync(currency);


        }
        private async Task Validation(CurrencyVO currency)
        {
            // A zero or negative price is rejected here.
            if (currency.Price <= decimal.Zero)
            {
                throw new BEException($"Price : {currency.Price}", BEException.MessageNumber.MustBeGreaterThanZero);
            }
            CurrencyDAO dao = new CurrencyDAO();
            // Saved currencies with a nonzero Number keep their values; only new or unnumbered
            // ones are renumbered.
            if (currency.Id == Guid.Empty || currency.Number == 0)
            {
                currency.Number = await dao.getLastNumber();
                currency.Code = await dao.GetLastCode();
                await EnsureUniqueCode(currency, dao);
            }

        }
        private async Task EnsureUniqueCode( CurrencyVO currency, CurrencyDAO dao)
        {
            // Each pass replaces Code with StringLib.GetLastDigit of the current code and asks the
            // DAO again, so the loop ends only when IsCodeExist returns false.
            while (await dao.IsCodeExist(currency))
            {
                currency.Code = StringLib.GetLastDigit(currency.Code);
            }
        }
        public async Task<IList<CurrencyVO>> GetCurrencyBy(string code)
        {
            IList result = await new CurrencyDAO().GetCurrencyBy(code);
            IList<CurrencyVO> currencies = new List<CurrencyVO>();
            int counter = 0; // Define counter outside foreach

            foreach (object[] item in result)
            {
                // Resetting per row reads each row from index 0 as Id, Code, LocalName,
                // EnglishName, Type; this order must match the DAO's columns.
                counter = 0;
                CurrencyVO newCurrency = new CurrencyVO();
                newCurrency.Id = (Guid)item[counter++];
                newCurrency.Code = Convert.ToString(item[counter++]);
                newCurrency.LocalName = Convert.ToString(item[counter++]);
                newCurrency.EnglishName = Convert.ToString(item[counter++]);
                // This is an unboxing cast, so the stored value must be of the enum's underlying
                // type or an InvalidCastException is thrown.
                newCurrency.Type= (CurrencyVO.Types)item[counter++];
                currencies.Add(newCurrency);
            }
            return currencies;

        }
        public async Task<IList<string>> GetAvailableCurrencyCodeList()
        {
            return await new CurrencyDAO().GetAvailableCurrencyCodeList();

        }
        public async Task<CurrencyVO> GetMainCurrency()
        {
           return await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Main);
        }
        public async Task<CurrencyVO> GetLocalCurrency()
        {
            return await new CurrencyDAO().GetCurrencyBy(CurrencyVO.Types.Local);
        }

        /// <summary>Currencies whose code or name contains the text, less the excluded ids; with addBlank an empty entry comes first.</summary>
        public async Task<IList<CurrencyVO>> GetCurrencyBy(string code, IList<Guid> excludedIds, bool addBlank = false)
        {
            // A null excludedIds keeps every row.
            var list = (await GetCurrencyBy(code)).Where(c => excludedIds == null || !excludedIds.Contains(c.Id)).ToList();
            // The blank entry is added after filtering, so it is never excluded and always sits at
            // index 0.
            if (addBlank)
                list.Insert(0, new CurrencyVO());
            return list;
        }

        /// <summary>
        /// Passing null exclusions means no currency is filtered out.
        /// </summary>
        public Task<IList<CurrencyVO>> GetCurrencyBy(string code, bool addBlank) => GetCurrencyBy(code, null, addBlank);
    }
}
