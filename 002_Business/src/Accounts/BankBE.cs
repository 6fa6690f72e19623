/*
 * Saves, deletes, creates and searches bank records through BankDAO. New banks, recognised by an
 * empty Id, get a Number from getLastNumber before saving. The single-bank Persist checks its
 * rules first and reports failures as BEException carrying the bank's code.
 */
using System;
using System.Collections.Generic;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using System.Linq;

namespace Business.Accounts
{
    public class BankBE
    {
        public async System.Threading.Tasks.Task<string> Persist(IList<BankVO> banks)
        {
            BankDAO dao = new BankDAO();
            // Rows with neither a local nor an English name are dropped; an empty string still
            // counts as a name here.
            banks = banks.Where(o => o.LocalName != null || o.EnglishName != null).ToList();
           
            // For example, if this returns 7 and the batch holds three new banks, they get 7, 8
            // and 9, while banks already saved keep their numbers.
            var nextNumber = await dao.getLastNumber();
            foreach (BankVO bank in banks)
            {
                if (bank.Id == System.Guid.Empty)
                {
                    // The number is fetched once for the batch and each new bank takes the
                    // next one in turn.
                    bank.Number = nextNumber++;
                }
            }

            return await dao.PersistList(banks, 50);
        }

        public async System.Threading.Tasks.Task<string> Persist(BankVO bank)
        {
            BankDAO dao = new BankDAO();
            // Checks run in order and the first failure throws: a visa bank needs an account, the
            // code must not already exist, and LocalName must be non-empty.
            if (bank.IsVisaAccount && bank.Account == null)
            {
                throw new BEException(bank.Code, BEException.MessageNumber.SelectAccount);
            }

            if (await dao.isCodeExisted(bank))
            {
                throw new BEException(bank.Code, BEException.MessageNumber.CodeExist);
            }
            else if (string.IsNullOrEmpty(bank.LocalName))
            {
                throw new BEException(bank.Code, BEException.MessageNumber.FieldIsRequired);
            }

            if (bank.Id == System.Guid.Empty)
            {
                bank.Number = await dao.getLastNumber();
            }

            return await dao.PersistAsync(bank);
        }

        public async System.Threading.Tasks.Task<string> Delete(BankVO bank)
        {
            BankDAO dao = new BankDAO();

            return await dao.DeleteAsync(bank);
        }





        public async System.Threading.Tasks.Task<BankVO> getNewBank()
        {
            BankDAO dao = new BankDAO();
            BankVO bank = new BankVO();
            bank.Number = await dao.getLastNumber();
            // The code starts out as the number written as text.
            bank.Code = bank.Number.ToString();
            return bank;
        }

        /// <summary>Banks whose code, name or note contains the text.</summary>
        public async Task<IList<BankVO>> GetBankBy(string searchText)
            => await new BankDAO().GetBanks(searchText ?? string.Empty);
    }
}
