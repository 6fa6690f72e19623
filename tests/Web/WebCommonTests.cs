using AngleSharp.Dom;
using Bunit;
using Data;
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
using WebCommon;
using WebCommon.Components.Layout;
using WebCommon.Components.Pages;
using WebCommon.Services;
using static Tests.Business.BusinessSession;

namespace Tests.Web;

/// <summary>
/// The web part's jobs through its pages and services as the start joins them: the program's
/// services, a visitor's request with its own session and the keys it carries, the test database.
/// </summary>
public class WebCommonTests : IDisposable
{
    readonly BunitContext ctx = new();
    SessionService Session => ctx.Services.GetRequiredService<SessionService>();
    NavigationManager Navigation => ctx.Services.GetRequiredService<NavigationManager>();

    public WebCommonTests()
    {
        Start.AddServices(ctx.Services);
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
    }

    public void Dispose() => ctx.Dispose();

    /// <summary>A visitor's first request: a session of its own, signed in as the public user. The request is
    /// set synchronously, so it stays the calling test's.</summary>
    Task Visit()
    {
        var http = new DefaultHttpContext();
        var cache = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions()));
        http.Features.Set<ISessionFeature>(new SessionFeature { Session = new DistributedSession(cache, Unique("s"), TimeSpan.FromMinutes(20), TimeSpan.FromMinutes(1), () => true, NullLoggerFactory.Instance, true) });
        new HttpContextAccessor().HttpContext = http;
        return SignIn();
        async Task SignIn()
        {
            await NewUser();
            await Session.LoginAsPublicUser();
            Session.SendOnlineUserKeyToBackEnd();
        }
    }

    /// <summary>A manager with a web login, saved the way the setup saves the first user.</summary>
    static async Task<(string UserName, string Password)> NewManager()
    {
        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.Password, user.LocalName, user.UserType) = (Unique("web"), Unique("pw"), Unique("Manager "), UserVO.UserTypes.Admin);
        user.OnlineUser = new OnlineUserVO { UserName = user.UserName, Password = user.Password, Management = user, UserKind = OnlineUserVO.OnlineUserKind.Management, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new SetupFDM().AdminPersist(user);
        return (user.UserName, user.Password);
    }

    /// <summary>A new manager logged in on the visitor's session, as the login page does it.</summary>
    async Task LogIn()
    {
        var (name, password) = await NewManager();
        await Session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(name, password));
        Session.SendOnlineUserKeyToBackEnd();
    }

    /// <summary>The shared dialogs the layout hosts, where the pages show their messages.</summary>
    IRenderedComponent<CommonComponents> Dialogs() => ctx.Render<CommonComponents>();

    /// <summary>The editor of the form item captioned with the label.</summary>
    static IElement Field<T>(IRenderedComponent<T> cut, string label) where T : IComponent =>
        cut.FindAll("label").First(l => l.TextContent.Trim() == label).ParentElement!.QuerySelector("input,textarea,select")!;

    static void Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    [Fact]
    public async Task Log_in_shows_the_message_for_a_wrong_password_lands_on_the_dashboard_and_log_out_returns_to_the_public_user()
    {
        await Visit();
        var (name, password) = await NewManager();
        var dialogs = Dialogs();
        var login = ctx.Render<PageLogIn>();

        login.Find("input[type=text]").Change(name);
        login.Find("input[type=password]").Change("wrong");
        login.Find("button[type=submit]").Click();
        login.WaitForAssertion(() => Assert.Contains("An error occurred during login. Please try again.", login.Markup));
        Assert.True(Session.IsPublicUser);

        login.Find("input[type=password]").Change(password);
        login.Find("button[type=submit]").Click();
        login.WaitForAssertion(() => Assert.EndsWith("/Dashboard", Navigation.Uri));
        Assert.True(Session.IsManagement);

        ctx.Render<PageLogOut>();
        await Task.Delay(1000);
        Assert.True(Session.IsPublicUser);
    }

    [Fact]
    public async Task Dashboard_shows_the_widget_of_the_users_kind_loaded_with_its_data()
    {
        await Visit();
        var tenant = new global::Data.VO.Accounts.CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Tenant "), Kind = global::Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(tenant);
        var online = new OnlineUserVO { UserName = Unique("tenant"), Password = Unique("pw"), Tenant = tenant, UserKind = OnlineUserVO.OnlineUserKind.Tenant, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new OnlineUserFDM().Persist(online);
        var account = await NewAccount("Rent");
        var payment = await Tests.Business.AccountsBusinessTests.NewVoucher(global::Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt, (account, 987.65m), (account, -987.65m));
        foreach (var item in payment.VoucherItems) (item.CustomerSupplier, item.VoucherMain) = (tenant, payment);
        payment.LocalTotal = 987.65m;
        await new global::Data.DAO.Accounts.VoucherDAO().MergeAsync(payment);
        await Session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(online.UserName, online.Password));
        Session.SendOnlineUserKeyToBackEnd();
        var dialogs = Dialogs();

        var dashboard = ctx.Render<PageDashboard>();

        dashboard.WaitForAssertion(() => Assert.Contains("987.65", dashboard.Markup));
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(dashboard.Markup, "987.65"));
        Assert.Contains("Tenant Portal", dashboard.Markup);
        Assert.Contains($"Welcome back, {tenant.LocalName}!", dashboard.Markup);
        Assert.Contains("Payment History", dashboard.Markup);
        Assert.DoesNotContain("Error", dialogs.Markup);
    }

    [Fact]
    public async Task A_classification_saved_on_its_page_shows_in_the_list_of_its_kind()
    {
        await Visit();
        await LogIn();
        var name = Unique("Product group ");
        var page = ctx.Render<WebCommon.Components.Pages.Commons.PageClassification>(p => p.Add(c => c.PageMode, "Product").Add(c => c.Id, "New"));
        page.WaitForAssertion(() => Assert.NotEmpty(Field(page, "Code").GetAttribute("value")!));

        Field(page, "Local name").Change(name);
        Click(page, "Save");

        var list = ctx.Render<WebCommon.Components.Pages.Commons.PageClassificationList>(p => p.Add(c => c.PageMode, "Product"));
        list.WaitForAssertion(() => Assert.Contains(name, list.Markup));
        Assert.Equal(ClassificationVO.ClassificationTypes.Product,
            (await new ClassificationFDM().GetAllBy(new ClassificationFDM.Search { ClassificationType = ClassificationVO.ClassificationTypes.Product })).Single(c => c.LocalName == name).ClassificationType);
    }

    [Fact]
    public async Task School_grade_fees_list_the_fees_of_the_kind_the_address_names()
    {
        await Visit();
        await LogIn();
        var grade = new global::Data.VO.Accounts.CustomerSupplierVO { Code = Unique("G"), LocalName = Unique("Grade "), Kind = global::Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(grade);
        var fee = new global::Data.VO.School.GradeFeeVO { Kind = global::Data.VO.School.GradeFeeVO.Kinds.Group, Code = Unique("F"), LocalName = Unique("Fees "), Grade = grade };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(fee);

        Navigation.NavigateTo("/School/GradeFee/SchoolGradeFee");
        var list = ctx.Render<WebCommon.Components.Pages.Commons.School.PageGradeFeeList>();

        list.WaitForAssertion(() => Assert.Contains(fee.LocalName, list.Markup));
        Assert.Contains(grade.LocalName, list.Markup);
    }

    [Fact]
    public async Task A_document_found_in_its_folder_on_the_list_is_saved_on_its_page()
    {
        await Visit();
        await LogIn();
        var type = new global::Data.VO.HR.HRDictionaryVO { Code = Unique("T"), LocalName = Unique("Licence "), EntityKind = global::Data.VO.HR.HRDictionaryVO.EntityKinds.DocumentType };
        var folder = new global::Data.VO.HR.HRCommon.DocumentVO { Code = Unique("D"), LocalName = Unique("Folder "), NodeType = global::Data.VO.Accounts.AccountVO.NodeTypes.Main };
        var document = new global::Data.VO.HR.HRCommon.DocumentVO { Code = Unique("D"), LocalName = Unique("Licence "), Parent = folder, DocumentType = type };
        foreach (var entity in new object[] { type, folder, document })
            await new global::Data.DAO.Commons.MessageDAO().PersistAsync(entity);
        var dialogs = Dialogs();

        var list = ctx.Render<WebCommon.Components.Pages.Commons.Documents.PageDocumentList>();
        list.WaitForAssertion(() => Assert.Contains(folder.LocalName, list.Markup));
        list.FindAll("span").First(s => s.TextContent.Trim() == folder.LocalName).Click();
        list.WaitForAssertion(() => Assert.Contains(document.LocalName, list.Markup));

        var page = ctx.Render<WebCommon.Components.Pages.Commons.Documents.PageDocument>(p => p.Add(d => d.Id, document.Id.ToString()));
        page.WaitForAssertion(() => Assert.Equal(document.LocalName, Field(page, "Local name").GetAttribute("value")));
        var renamed = Unique("Licence ");
        Field(page, "Local name").Change(renamed);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Saved successfully", dialogs.Markup));
        Assert.Equal(renamed, (await new FDM.HR.HRCommon.DocumentFDM().GetEmployeeDocumentBy(document.Id)).LocalName);
    }

    [Fact]
    public async Task Installments_added_on_a_lease_follow_each_other_and_reach_the_lease()
    {
        await Visit();
        await LogIn();
        var lease = new global::Data.VO.RealEstate.LeaseVO();
        IList<InstallmentVO> changed = null;
        var cut = ctx.Render<WebCommon.Components.Reusable.WebInstallment>(p => p.Add(c => c.Entity, lease)
            .Add(c => c.InstallmentList, new List<InstallmentVO>()).Add(c => c.InstallmentListChanged, list => changed = list));

        Click(cut, "Add");
        cut.WaitForAssertion(() => Assert.Single(changed!));
        Click(cut, "Add");
        cut.WaitForAssertion(() => Assert.Equal(2, changed!.Count));

        Assert.All(changed!, i => Assert.Same(lease, i.Lease));
        Assert.Equal(changed![0].Number + 1, changed[1].Number);
        Assert.All(changed!, i => Assert.Contains(i.Code, cut.Markup));
    }

    [Fact]
    public async Task An_online_user_enabled_and_filled_in_logs_in_once_its_user_is_saved()
    {
        await Visit();
        OnlineUserVO online = null;
        var cut = ctx.Render<WebCommon.Components.Reusable.WebOnlineUser>(p => p.Add(c => c.OnlineUser, online)
            .Add(c => c.OnlineUserChanged, value => online = value));

        Field(cut, "Enable online user").Change(true);
        cut.Render(p => p.Add(c => c.OnlineUser, online));
        Field(cut, "Username").Change(Unique("online"));
        Field(cut, "Password").Change(Unique("pw"));

        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.LocalName, online!.UserKind, online.Management, user.OnlineUser) = (Unique("user"), Unique("User "), OnlineUserVO.OnlineUserKind.Management, user, online);
        await new SetupFDM().AdminPersist(user);
        Assert.Equal(user.Id, (await new OnlineUserFDM().LogIn(online.UserName, online.Password)).Management.Id);
    }

    [Fact]
    public async Task A_form_s_default_layout_shows_in_the_viewer_and_a_title_changed_in_the_designer_is_saved_with_the_list()
    {
        await Visit();
        await LogIn();
        var dialogs = Dialogs();
        var report = new ReportVO { FormID = Unique("frm"), LocalName = Unique("Layout "), IsDefault = true, SaveReportServer = true, ReportPath = "",
            ReportFile = System.Text.Encoding.UTF8.GetBytes("<XtraReport Name=\"list\" DisplayName=\"Monthly list\"><Field Name=\"Code\" /></XtraReport>") };
        await new ReportFDM().Persist(report);
        var rows = new List<ClassificationVO> { new() { Code = Unique("A"), LocalName = "First" } };

        var service = ctx.Services.GetRequiredService<WebCommon.Services.Components.CommonUIComponentsService>();
        await dialogs.InvokeAsync(() => service.ShowReportDialog(new global::WebControls.Services.ReportArgs(report.FormID, null, rows)));
        dialogs.WaitForAssertion(() => Assert.Contains(rows[0].Code, dialogs.Markup));
        Assert.Contains("Monthly list", dialogs.Markup);

        dialogs.FindAll("td").First(td => td.TextContent.Trim() == report.LocalName).Click();
        Click(dialogs, "Design");
        dialogs.WaitForAssertion(() => Assert.Contains("Report Designer " + report.LocalName, dialogs.Markup));
        dialogs.Find(".dx-report-designer input.form-control").Change("Yearly list");
        dialogs.Find(".dx-report-designer button").Click();
        dialogs.FindAll(".dx-popup").Single(p => p.TextContent.Contains("Report Designer")).QuerySelector(".btn-close")!.Click();
        Click(dialogs, "Save");

        string saved = null;
        for (var wait = 0; wait < 50 && saved?.Contains("Yearly list") != true; wait++, await Task.Delay(100))
            saved = System.Text.Encoding.UTF8.GetString((await new ReportFDM().GetReportsBy(report.FormID, null)).Single().ReportFile);
        Assert.Contains("Yearly list", saved);
    }
}
