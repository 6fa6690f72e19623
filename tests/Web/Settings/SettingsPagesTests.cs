/*
 * Each test renders a settings page through bUnit, fills its fields, presses its tool-strip
 * buttons by their text and waits for the shared dialogs to show the outcome. It then clears the
 * shared NHibernate session and reads the result back through the FDM or DAO classes, so the test
 * checks what was stored rather than what is cached. The shared dialogs component is rendered in
 * SignedIn, so every test calls SignIn first. Settled holds each step until the page stops
 * re-rendering, so a press never runs beside the page's own loads. The Database collection keeps
 * these tests from running in parallel with the others in that collection.
 */
using Bunit;
using Business.Accounts;
using Data;
using Data.DAO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using FDM.Online;
using FDM.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using System.Reflection;
using Tests.Business;
using WebCommon.Components.Layout;
using WebSettings.Components.Pages;
using static Tests.Business.BusinessSession;

namespace Tests.Web.Settings;

/// <summary>
/// The settings pages as the web program joins them (its services, a manager signed in on a
/// visitor's session): each job entered through the page and its tool strip, then read back.
/// </summary>
[Collection("Database")]
public class SettingsPagesTests : WebPageTests
{
    /// <summary>
    /// Set only in SignedIn; before SignIn it is null, and Shown would throw.
    /// </summary>
    IRenderedComponent<CommonComponents> dialogs;

    /// <summary>Once the manager is signed in: the shared dialogs.</summary>
    protected override Task SignedIn()
    {
        dialogs = Dialogs();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The match is on the whole trimmed text, so "Save" does not match "Save As". First throws at
    /// once if no such button is rendered yet; it does not wait.
    /// </summary>
    static void Press<T>(IRenderedComponent<T> page, string button) where T : IComponent =>
        page.FindAll("button").First(b => b.TextContent.Trim() == button).Click();

    /// <summary>
    /// The message is a substring of the dialogs' markup. The check is retried for up to ten
    /// seconds, because the save and its dialog finish after Click returns.
    /// </summary>
    void Shown(string message) => dialogs.WaitForAssertion(() => Assert.Contains(message, dialogs.Markup), TimeSpan.FromSeconds(10));

    /// <summary>Waits until the page stops rendering: its loads, one after another on the visitor's
    /// database session, are done, so what the test presses next doesn't run beside them.</summary>
    static void Settled<T>(IRenderedComponent<T> page) where T : IComponent
    {
        // Each pass takes a full second. For example, if the count is 3, becomes 5 during the
        // sleep and stays 5 during the next sleep, the loop ends after two seconds.
        int count;
        do { count = page.RenderCount; Thread.Sleep(1000); } while (count != page.RenderCount);
    }

    /// <summary>The row of the grid whose filter row finds the text in the column given, clicked.</summary>
    static void ClickRow<T>(IRenderedComponent<T> page, int column, string text) where T : IComponent
    {
        // Column is the index of the filter input among the header inputs, counted from zero.
        // Typing into it fires the input event that filters the grid.
        page.FindAll("thead input")[column].Input(text);
        // The cell text must equal the search text exactly, untrimmed. Clicking the cell's parent
        // selects the whole row. The retry covers the filter's delayed re-render, and if no row
        // appears the test fails after ten seconds.
        page.WaitForAssertion(() => page.FindAll("td").First(td => td.TextContent == text).ParentElement.Click(), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Company_settings_are_saved_from_the_page()
    {
        await SignIn();
        var page = ctx.Render<CompanySetting>();
        // The unique suffix makes the stored URL differ from any value an earlier run left, so the
        // read-back proves this save.
        var url = "http://127.0.0.1:5097/" + Unique("sms");
        // Editing before the page's load finishes would let that load write the stored value back
        // over the field.
        Settled(page);
        Field(page, "SMS URL").Change(url);
        Press(page, "Save");

        Shown("was Saved successfully");
        // Without clearing, getCompanySetting could return the entity cached in the session
        // instead of the row in the database.
        RepositoryBase.SessionClear();
        Assert.Equal(url, (await new SettingsFDM().getCompanySetting()).SmsUrl);
    }

    [Fact]
    public async Task A_menu_entry_made_on_the_new_page_is_listed_at_settings_menu()
    {
        await SignIn();
        var list = ctx.Render<PageMenuList>();
        Settled(list);
        Press(list, "New");
        // bUnit's navigation manager only records the address and renders nothing. The test
        // therefore renders the menu page itself with Id "New".
        Assert.EndsWith("/Settings/Menu/New", Navigation.Uri);

        var page = ctx.Render<PageMenu>(p => p.Add(x => x.Id, "New"));
        var name = Unique("Menu ");
        Settled(page);
        Field(page, "Local Name").Change(name);
        Press(page, "Save");
        Shown("was Saved successfully");

        RepositoryBase.SessionClear();
        list = ctx.Render<PageMenuList>();
        Settled(list);
        // The assertion is ClickRow itself: it fails unless the new menu's row can be found by its
        // name in the second column.
        ClickRow(list, 1, name);
    }

    [Fact]
    public async Task A_menu_entry_without_a_name_is_refused_with_the_message_shown()
    {
        await SignIn();
        var page = ctx.Render<PageMenu>(p => p.Add(x => x.Id, "New"));
        Settled(page);
        // Save is pressed with Local Name left empty.
        Press(page, "Save");

        // An element with the message-error class, rather than a particular wording, marks the
        // refusal.
        dialogs.WaitForAssertion(() => Assert.Contains("message-error", dialogs.Markup), TimeSpan.FromSeconds(10));
        // The page's own unsaved menu holds the code it offered. No stored menu may carry that
        // code.
        Assert.Null(await new RepositoryBase().ExecuteWithSessionAsync(s => s.QueryOver<WebMenuVO>().Where(m => m.Code == page.Instance.WebMenu.Code).SingleOrDefaultAsync()));
    }

    [Fact]
    public async Task A_user_made_on_the_new_page_is_listed_at_settings_user_and_opens_from_the_list()
    {
        await SignIn();
        var page = ctx.Render<PageUser>(p => p.Add(x => x.Id, "New"));
        var userName = Unique("clerk");
        Settled(page);
        Field(page, "Local Name").Change(Unique("Clerk "));
        Field(page, "User Name").Change(userName);
        Field(page, "Password").Change(Unique("pw"));
        Field(page, "Email").Change("clerk@example.com");
        Press(page, "Save");
        Shown("was Saved successfully");

        RepositoryBase.SessionClear();
        var list = ctx.Render<PageUserList>();
        Settled(list);
        // The third filter column holds the user name, which is unique to this test.
        ClickRow(list, 2, userName);
        Press(list, "Edit");
        // Inside the Tests namespace, a plain Data would resolve to Tests.Data. The global::
        // prefix reaches the root Data namespace, as the using directives above the namespace
        // declaration already do.
        var saved = await new global::Data.DAO.UserDAO().GetUserBy(userName);
        Assert.EndsWith("/Settings/User/" + saved.Id, Navigation.Uri);
        Assert.Equal("clerk@example.com", saved.Email);
    }

    /// <summary>A new user saved on the new page is read back and shown, and the address the browser is given is the
    /// saved user's, so a reload opens it.</summary>
    [Fact]
    public async Task A_new_user_saved_on_its_page_is_shown_at_its_own_address()
    {
        await SignIn();
        var page = ctx.Render<PageUser>(p => p.Add(x => x.Id, "New"));
        var (name, userName) = (Unique("Clerk "), Unique("clerk"));
        Settled(page);
        Field(page, "Local Name").Change(name);
        Field(page, "User Name").Change(userName);
        Field(page, "Password").Change(Unique("pw"));
        Press(page, "Save");
        Shown("was Saved successfully");
        // After saving, the page reloads the user and sets the browser address. The header and the
        // JS call are checked only once that has settled.
        Settled(page);

        var saved = await new global::Data.DAO.UserDAO().GetUserBy(userName);
        Assert.Equal("User - " + name, page.Find("h3").TextContent);
        // The page calls the updateUrl JS function exactly once, and its first argument is the new
        // address. Assert.Single fails on zero or on two calls.
        Assert.Equal("/Settings/User/" + saved.Id, Assert.Single(ctx.JSInterop.Invocations["updateUrl"]).Arguments[0]);
    }

    /// <summary>A database on which no user was opened yet (no form tab rows): the program's start stores them, so an
    /// existing user opened with its page's loads in BeginEdit's order writes nothing beside the menu list it replaced
    /// (NHibernate refused that write); a change saved on it is kept, and opening a new user on the way leaves every
    /// user's Number as stored.</summary>
    [Fact]
    public async Task An_existing_user_opens_after_the_start_and_opening_a_new_user_keeps_the_stored_numbers()
    {
        var connection = Tests.Data.TestDatabase.Connect();
        // Emptying both tables recreates a database on which no user's form tabs were ever stored.
        await new RepositoryBase().ExecuteWithSessionAsync(s => s.CreateSQLQuery("DELETE FROM \"UserFormTabVO\"; DELETE FROM \"FormTabItemVO\"").ExecuteUpdateAsync());
        // The program's start on the test database, with the program as the entry assembly (its web menu follows its name).
        var entry = Assembly.GetEntryAssembly();
        Assembly.SetEntryAssembly(typeof(WebAccounting.Components._Imports).Assembly);
        // Each Connection property named here becomes a "Connection:" key. For example, Server
        // becomes "Connection:Server" holding its ToString value, and a null property gives a null
        // value. GetProperty throws if Connection lacks one of the names.
        try { await WebCommon.Start.ConnectAsync(new ConfigurationBuilder().AddInMemoryCollection(new[] { "DataBaseKind", "Server", "DataBaseName", "User", "Password", "Dialect", "Driver" }
            .ToDictionary(n => "Connection:" + n, n => typeof(Connection).GetProperty(n)!.GetValue(connection)?.ToString())).Build()); }
        finally { Assembly.SetEntryAssembly(entry); }
        var manager = await SignIn();
        // A session of its own, disposed after the query, reads every user's Number ordered by Id.
        // The read is independent of the shared session the loads below use.
        async Task<IList<int>> Numbers() { using var s = await RepositoryBase.GetSessionForAsyncOperation(); return await s.CreateQuery("SELECT u.Number FROM UserVO u ORDER BY u.Id").ListAsync<int>(); }
        // The numbers are taken before the loads, to compare after the save.
        var numbers = await Numbers();

        RepositoryBase.SessionClear();
        var fdm = new FDM.UserFDM();
        var user = await fdm.GetUserByIdWeb(manager.Id);
        user.UserMenu = await fdm.GetMenuUser(user);
        user.UserRealEsates = await fdm.GetUserRealEsates(user);
        user.UserFormTabs = await fdm.FormTabsLoad(user);
        // The customer-group kind is passed, and the groups found are handed to Persist below.
        var groups = await fdm.GetGroupsForUser(new FDM.UserFDM.Search(), global::Data.VO.Store.StoreVO.Kinds.IGrpCustomer, user);
        // A new user is opened between the loads and the save. Its Number must not be written into
        // any stored user.
        var next = await fdm.GetNewUser();
        user.EnglishName = Unique("Manager ");
        // The change to EnglishName proves that the save went through.
        await fdm.Persist(user, groups);

        RepositoryBase.SessionClear();
        Assert.Equal(user.EnglishName, (await fdm.GetUserByIdWeb(manager.Id)).EnglishName);
        Assert.Equal(numbers, await Numbers());
        // SignIn has stored at least one user, so Max does not throw on an empty list. The new
        // user is offered the next number after the highest.
        Assert.Equal(numbers.Max() + 1, next.Number);
    }

    [Fact]
    public async Task An_online_user_opened_from_the_online_user_list_saves_its_login_action()
    {
        var manager = await SignIn();
        var list = ctx.Render<PageOnlineUserList>();
        Settled(list);
        ClickRow(list, 1, manager.UserName);
        Press(list, "Edit");
        // The last segment of the address the Edit press navigated to is the online user's Guid,
        // which is parsed below.
        var id = Navigation.Uri.Split('/').Last();

        var page = ctx.Render<PageOnlineUser>(p => p.Add(x => x.Id, id));
        Settled(page);
        Assert.Equal(manager.UserName, Field(page, "User Name").GetAttribute("value"));
        var login = Field(page, "Login Action");
        // The option is found by the display name that GetEnumClassList gives Dashboard, and its
        // value attribute is used. The test therefore does not depend on how the select encodes
        // enum values.
        login.Change(login.QuerySelectorAll("option").First(o => o.TextContent == global::Data.CommonMethods.CommonMethod.GetEnumClassList<WebMenuVO.PageRoutes>().First(e => e.Value == WebMenuVO.PageRoutes.Dashboard).Name).GetAttribute("value"));
        Press(page, "Save");
        Shown("was Saved successfully");

        RepositoryBase.SessionClear();
        Assert.Equal(WebMenuVO.PageRoutes.Dashboard, (await new OnlineUserFDM().GetOnlineUserById(Guid.Parse(id))).LoginAction);
    }

    [Fact]
    public async Task After_its_online_user_is_saved_the_manager_still_saves_and_deletes_users()
    {
        // The program's start makes the menu, the Users page's entry among them: saving the online user gives it a rights row.
        _ = WebHost.Client();
        await SignIn();
        // The online user belongs to the session that SignIn set up.
        var online = global::Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser;
        var page = ctx.Render<PageOnlineUser>(p => p.Add(x => x.Id, online.Id.ToString()));
        Settled(page);
        Press(page, "Save");
        Shown("was Saved successfully");

        RepositoryBase.SessionClear();
        var user = ctx.Render<PageUser>(p => p.Add(x => x.Id, online.Management.Id.ToString()));
        Settled(user);
        // Both buttons still showing means the manager's rights to save and delete users survived
        // the online user's save.
        Assert.Contains(user.FindAll("button"), b => b.TextContent.Trim() == "Save");
        Assert.Contains(user.FindAll("button"), b => b.TextContent.Trim() == "Delete");
    }

    [Fact]
    public async Task A_user_made_with_its_web_login_enabled_logs_in_with_it()
    {
        await SignIn();
        var page = ctx.Render<PageUser>(p => p.Add(x => x.Id, "New"));
        var (name, login, password) = (Unique("Manager "), Unique("web"), Unique("pw"));
        Settled(page);
        Field(page, "Local Name").Change(name);
        Field(page, "User Name").Change(Unique("user"));
        Field(page, "Password").Change(Unique("pw"));
        // Ticking the box shows the web login's own fields.
        Field(page, "Enable online user").Change(true);
        Field(page, "Username").Change(login);
        // Field already found the user's own Password. Last takes the later password input, the
        // one for the web login.
        page.FindAll("input[type=password]").Last().Change(password);
        Press(page, "Save");
        Shown("was Saved successfully");

        RepositoryBase.SessionClear();
        var online = await new OnlineUserFDM().LogIn(login, password);
        Assert.Equal(OnlineUserVO.OnlineUserKind.Management, online.UserKind);
        Assert.Equal(name, online.Management.LocalName);
    }

    [Fact]
    public async Task A_voucher_moved_to_the_recycle_bin_is_listed_there_and_restored()
    {
        await SignIn();
        // The voucher's two lines balance: 80 against -80.
        var voucher = await AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (await NewAccount("Expenses"), 80), (await NewAccount("Cash"), -80));
        await new VoucherBE().PersistVoucher(voucher);
        voucher.DeletedReason = Unique("Entered twice ");
        await new VoucherBE().RemoveToRecycle(voucher);
        var currencies = await new SettingsFDM().GetCurrencies(true);

        var page = ctx.Render<PageRecycleBin>();
        Settled(page);
        // The select's option values are positions in the GetCurrencies(true) list. FindIndex
        // would give -1 if the voucher's currency were missing from it.
        Field(page, "Currency").Change(currencies.ToList().FindIndex(c => c.Id == voucher.Currency.Id).ToString());
        Press(page, "Search");
        Settled(page);
        // The seventh filter column holds the deleted reason, which is unique to this voucher.
        ClickRow(page, 6, voucher.DeletedReason);
        Press(page, "Restore");

        // The restored voucher's row has to leave the grid before the stored flag is read.
        page.WaitForAssertion(() => Assert.DoesNotContain(page.FindAll("td"), td => td.TextContent == voucher.DeletedReason), TimeSpan.FromSeconds(10));
        RepositoryBase.SessionClear();
        Assert.False((await new global::Data.DAO.Accounts.VoucherDAO().getById(voucher.Id)).IsDeleted);
    }
}
