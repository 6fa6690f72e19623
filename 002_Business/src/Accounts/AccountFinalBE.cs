/*
 * Seeds and reads the final accounts used for financial statements. GetAll returns the stored list
 * and, when it is empty, first calls PersistDefault to create three default accounts and then
 * reads again. PersistDefault builds each account from GetNewCodeAccountFinal, which derived
 * classes may override, and links them in a chain where each one's parent is the one saved before
 * it.
 */
using System;
using System.Collections.Generic;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.DAO;

namespace Business.Accounts
{
    public class AccountFinalBE:BaseBE<AccountFinalVO>
    {
        public virtual AccountFinalVO GetNewCodeAccountFinal()
        {
            return new AccountFinalVO();
        }

        public virtual async System.Threading.Tasks.Task PersistDefault()
        {
            AccountFinalDAO dao = new AccountFinalDAO();
            AccountFinalVO account = new AccountFinalVO();
            AccountFinalVO accountParent = new AccountFinalVO();
            // Each code is whatever the fresh object starts with plus a two-digit suffix, 01, 02
            // and 03 in turn.
            account = GetNewCodeAccountFinal();
            account.Code += "01";
            account.LocalName = "المركز المالي - الميزانية";
            account.EnglishName = "Balance Sheet";
            account.IsDefault = true;
            account.Parent = null;
            // accountParent carries the last saved account forward, giving Balance Sheet, then
            // Income Statement, then Operation; saving in this order persists each parent before
            // its child.
            accountParent = account;
            account.Kind = AccountFinalVO.Kinds.BalanceSheet;
            await dao.PersistAsync(account);
            account = new AccountFinalVO();
            account = GetNewCodeAccountFinal();
            account.Code += "02";
            account.LocalName = "الارباح و الخسائر - قائمة الدخل";
            account.EnglishName = "Income Statement / Profit&Loss";
            account.Kind = AccountFinalVO.Kinds.IncomeStatement;
            account.IsDefault = true;
            account.Parent = accountParent;
            accountParent = account;
            await dao.PersistAsync(account);

            account = new AccountFinalVO();
            account = GetNewCodeAccountFinal();
            account.Code += "03";
            account.LocalName = "التشغيل";
            account.EnglishName = "Operation";
            account.Kind = AccountFinalVO.Kinds.Operation;
            account.IsDefault = true;
            account.Parent = accountParent;
            accountParent = account;
            await dao.PersistAsync(account);
        }

        public async System.Threading.Tasks.Task<IList<AccountFinalVO>> GetAll()
        {
            AccountFinalDAO dao = new AccountFinalDAO();
            IList<AccountFinalVO> accounts = new List<AccountFinalVO>();
            accounts = await dao.GetAll();

            // Seeding happens only on an empty result, so defaults are not added again while any
            // row exists.
            if (accounts.Count == 0)
            {
                await PersistDefault();
                accounts = await dao.GetAll();
            }

            return accounts;
        }


    }
}
