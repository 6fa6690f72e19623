using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Tests.Data;

namespace Tests.Business;

/// <summary>
/// The database, the message catalogue the business errors read, and a logged-in user, as the
/// programs have them before a business call.
/// </summary>
internal static class BusinessSession
{
    static bool catalogueSeeded;

    internal static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>A new administrator, saved; LogIn puts it in the session.</summary>
    internal static async Task<UserVO> NewUser()
    {
        TestDatabase.Connect();
        RepositoryBase.SessionClear();
        if (!catalogueSeeded)
        {
            await new MessageBE().UpdateMessages();
            // The single row of invoice settings that the settings page saves (periodic inventory).
            if (await new global::Data.DAO.Settings.InvoiceSettingsDAO().GetInvoiceSettings() == null)
                await new global::Data.DAO.Settings.InvoiceSettingsDAO().PersistAsync(new global::Data.VO.Settings.InvoiceSettingsVO());
            // The local and main currencies the settings define (one and the same here, at a price of 1).
            var currencies = new global::Data.DAO.Accounts.CurrencyDAO();
            foreach (var type in new[] { global::Data.VO.Accounts.CurrencyVO.Types.Local, global::Data.VO.Accounts.CurrencyVO.Types.Main })
                if (await currencies.GetCurrencyBy(type) == null)
                    await currencies.PersistAsync(new global::Data.VO.Accounts.CurrencyVO { Code = type.ToString(), LocalName = type.ToString(), Type = type, Price = 1, Fraction = 2, Number = Random.Shared.Next(1000, int.MaxValue) });
            // The company row that branch settings fall back on.
            if ((await new global::Data.DAO.Commons.BranchDAO().GetCompanyNameImageIco()).LocalName == null)
                await currencies.PersistAsync(new global::Data.VO.Commons.BranchVO { Code = "Company", LocalName = "Company", EnglishName = "Company", Type = global::Data.VO.Commons.BranchVO.Types.Company });
            // The default accounts that close a period's profit or loss in the trial balance, and the net one in the balance sheet.
            foreach (var type in new[] { global::Data.VO.Accounts.AccountDefaultVO.DefaultAccountsTypes.PeriodProfit, global::Data.VO.Accounts.AccountDefaultVO.DefaultAccountsTypes.PeriodLoss,
                global::Data.VO.Accounts.AccountDefaultVO.DefaultAccountsTypes.NetProfit, global::Data.VO.Accounts.AccountDefaultVO.DefaultAccountsTypes.ProfitAndLoss })
                if (await new global::Data.DAO.Accounts.AccountDefaultDAO().GetAccountByDefaultTypes(type) == null)
                {
                    var account = await NewAccount(type.ToString());
                    account.Parent = await NewAccount("Profit and loss");
                    await currencies.PersistAsync(new global::Data.VO.Accounts.AccountDefaultVO { DefaultAccountType = type, Account = account });
                }
            // The program these business calls run in: the web application (set once a process, so
            // kept as the API host's tests set it when they ran first).
            try { UserSessionManager.RuntimePlatform = RuntimePlatforms.Web; } catch (InvalidOperationException) { }
            catalogueSeeded = true;
        }
        var user = new UserVO { Code = Unique("U"), UserName = Unique("user"), LocalName = Unique("User "), UserType = UserVO.UserTypes.Admin };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(user);
        return user;
    }

    /// <summary>A sub account of its own, saved.</summary>
    internal static async Task<global::Data.VO.Accounts.AccountVO> NewAccount(string name)
    {
        var account = new global::Data.VO.Accounts.AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, long.MaxValue), LocalName = Unique(name + " "), EnglishName = Unique(name + " "), AccountLevel = 2 };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(account);
        return account;
    }

    /// <summary>Synchronous, so the session key it sets stays in the calling test's context.</summary>
    internal static void LogIn(UserVO user)
    {
        UserSessionManager.ServiceLogIn();
        UserSessionManager.LogIn(user, false, 2);
        AppBaseEntity.Instance.UserCurrentStatic = user;
    }
}
