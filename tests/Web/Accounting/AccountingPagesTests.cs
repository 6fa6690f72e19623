using Bunit;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using NHibernate.Linq;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using FDM;
using FDM.Commons;
using FDM.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Session;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using WebAccounting.Components.Pages.Vouchers;
using WebCommon;
using WebCommon.Components.Layout;
using WebCommon.Services;
using static Tests.Business.BusinessSession;

namespace Tests.Web.Accounting;

/// <summary>The accounting pages' jobs, each through the real page as the program joins it: the program's
/// services, a manager signed in on a visitor's session, the shared dialogs, the test database.</summary>
[Collection("Database")]
public class AccountingPagesTests : IDisposable
{
    readonly BunitContext ctx = new();
    NavigationManager Navigation => ctx.Services.GetRequiredService<NavigationManager>();

    public AccountingPagesTests()
    {
        Start.AddServices(ctx.Services);
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // The pages read the database between renders: a busy machine needs more than the 1 s default.
        BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
    }

    public void Dispose() => ctx.Dispose();

    /// <summary>A manager signed in on a visitor's session of its own (set synchronously, so it stays the
    /// calling test's), with the shared dialogs rendered.</summary>
    async Task<IRenderedComponent<CommonComponents>> SignIn()
    {
        var http = new DefaultHttpContext();
        var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        http.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(cache, Unique("s"), TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
        new HttpContextAccessor().HttpContext = http;
        await NewUser();
        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.Password, user.LocalName, user.UserType) = (Unique("web"), Unique("pw"), Unique("Manager "), UserVO.UserTypes.Admin);
        user.OnlineUser = new OnlineUserVO { UserName = user.UserName, Password = user.Password, Management = user, UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new SetupFDM().AdminPersist(user);
        var session = ctx.Services.GetRequiredService<SessionService>();
        await session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(user.UserName, user.Password));
        session.SendOnlineUserKeyToBackEnd();
        return ctx.Render<CommonComponents>();
    }

    /// <summary>The default voucher property of a kind, made when there is none.</summary>
    static async Task<VoucherPropertiesVO> DefaultProperty(VoucherVO.VoucherKinds kind)
    {
        var dao = new VoucherPropertiesDAO();
        if (await dao.GetVoucherPropertyDefault(kind) is { } found) return found;
        var property = await Tests.Business.AccountsBusinessTests.NewVoucherProperty(kind);
        property.IsDefault = 1;
        await dao.PersistAsync(property);
        return property;
    }

    /// <summary>The vouchers of a property as stored, read on a session of the test's own (the page works on the
    /// shared one meanwhile): id, local total, rows, deleted.</summary>
    static async Task<List<(Guid Id, decimal Total, int Rows, bool Deleted)>> Stored(Guid propertyId)
    {
        using var session = await RepositoryBase.GetSessionForAsyncOperation();
        var vouchers = await session.Query<VoucherVO>().Where(v => v.VoucherProperty.Id == propertyId).ToListAsync();
        return vouchers.Select(v => (v.Id, v.LocalTotal, v.VoucherItems.Count, v.IsDeleted)).ToList();
    }

    /// <summary>Waits up to 20 s for the stored vouchers of the property to meet the condition.</summary>
    static async Task Until(Guid propertyId, Func<List<(Guid Id, decimal Total, int Rows, bool Deleted)>, bool> condition)
    {
        for (var i = 0; i < 100 && !condition(await Stored(propertyId)); i++) await Task.Delay(200);
        Assert.True(condition(await Stored(propertyId)));
    }

    static void Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.WaitForAssertion(() => cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click());

    /// <summary>Picks the row of the shared selection dialog that shows the name, searched by it.</summary>
    static void Pick(IRenderedComponent<CommonComponents> dialogs, string name)
    {
        dialogs.WaitForAssertion(() => Assert.NotEmpty(dialogs.FindAll(".dx-popup tbody tr")));
        dialogs.Find("#SelectionDialogSearchBox").Input(name);
        AngleSharp.Dom.IElement Row() => dialogs.FindAll(".dx-popup tbody tr").Single(r => r.TextContent.Contains(name));
        dialogs.WaitForAssertion(() => Row().Click());
        dialogs.WaitForAssertion(() => Row().DoubleClick());
    }

    /// <summary>Enters a row of the voucher's grid: its debit and credit, and its account through the dialog.</summary>
    static void EnterRow(IRenderedComponent<PageVoucher> page, IRenderedComponent<CommonComponents> dialogs, int row, decimal debit, decimal credit, AccountVO account)
    {
        AngleSharp.Dom.IElement Row() => page.FindAll(".dxgrid tbody tr")[row];
        page.WaitForAssertion(() => { if (Row().QuerySelector("input") == null) Row().Click(); Row().QuerySelectorAll("input")[0].Change(debit.ToString()); });
        Row().QuerySelectorAll("input")[1].Change(credit.ToString());
        Row().QuerySelector("button").Click();
        Pick(dialogs, account.Name);
        page.WaitForAssertion(() => Assert.Contains(account.Name, Row().TextContent));
    }

    [Fact]
    public async Task Journal_voucher_is_saved_with_balanced_rows_refused_unbalanced_opened_edited_and_deleted()
    {
        var dialogs = await SignIn();
        var (expenses, bank) = (await NewAccount("Expenses"), await NewAccount("Bank"));
        var property = await Tests.Business.AccountsBusinessTests.NewVoucherProperty(VoucherVO.VoucherKinds.EntryVoucher);
        var page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, "New"));
        page.WaitForAssertion(() => Assert.Contains(property.Name + " - New", page.Markup));

        EnterRow(page, dialogs, 0, 250, 0, expenses);
        EnterRow(page, dialogs, 1, 0, 200, bank);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Debits And Credits", dialogs.Markup));
        Assert.Empty(await Stored(property.Id));
        Click(dialogs, "OK");

        // Balanced: the credit row made equal to the debit one, then saved.
        page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[1].QuerySelectorAll("input")[1].Change("250"));
        Click(page, "Save");
        page.WaitForAssertion(() => Assert.Contains(property.Name + " #", page.Markup));
        await Until(property.Id, v => v is [{ Total: 250m, Rows: 2, Deleted: false }]);
        var saved = (await Stored(property.Id))[0];

        // Opened by its id, edited (both rows to 300) and saved again.
        page = ctx.Render<PageVoucher>(p => p.Add(x => x.PageMode, property.Id.ToString()).Add(x => x.Id, saved.Id.ToString()));
        page.WaitForAssertion(() => Assert.Contains(bank.Name, page.Markup));
        Assert.Contains(expenses.Name, page.Markup);
        foreach (var (row, input) in new[] { (0, 0), (1, 1) })
        {
            page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[row].Click());
            page.WaitForAssertion(() => page.FindAll(".dxgrid tbody tr")[row].QuerySelectorAll("input")[input].Change("300"));
        }
        Click(page, "Save");
        await Until(property.Id, v => v is [{ Total: 300m, Rows: 2 }]);

        // Deleted once the reason is confirmed: the voucher goes to the recycle bin.
        Click(page, "Delete");
        dialogs.WaitForAssertion(() => dialogs.Find("textarea").Input("entered twice"));
        Click(dialogs, "Delete");
        await Until(property.Id, v => v is [{ Deleted: true }]);
    }
}
