/*
 * These tests exercise the shared web part through its pages, reusable components and services,
 * with a visitor's request, its session and the test database. The constructor makes WebCommon's
 * assembly the entry assembly, because the menus follow the program's name; Dispose puts the
 * earlier one back. Click and Press wait for an element to render and then click it on the
 * renderer's dispatcher. Until polls for effects that land after a handler returns, such as
 * navigation or logout. Rows reads the records a DevExpress grid or tree holds, not only the page
 * it shows. Most tests call Visit, then LogIn or NewManager, act on a page and check its markup,
 * the navigation address, JS interop calls or the stored data.
 */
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
using Microsoft.Extensions.DependencyInjection;
using WebCommon;
using WebCommon.Components.Pages;
using static Tests.Business.BusinessSession;

namespace Tests.Web;

/// <summary>
/// The web part's jobs through its pages and services as the start joins them: the program's
/// services, a visitor's request with its own session and the keys it carries, the test database.
/// </summary>
public class WebCommonTests : WebPageTests
{
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the entry assembly from
    /// before the swap.
    /// </summary>
    readonly System.Reflection.Assembly program = System.Reflection.Assembly.GetEntryAssembly();

    public WebCommonTests()
    {
        // The web part is the program here (its module follows the program's name, as the menus read it).
        System.Reflection.Assembly.SetEntryAssembly(typeof(Start).Assembly);
    }

    public override void Dispose()
    {
        base.Dispose();
        // The earlier entry assembly is restored so that later tests see the program as it was.
        System.Reflection.Assembly.SetEntryAssembly(program);
    }

    /// <summary>The rows the page hands its grid or tree list (which shows them a page at a time).</summary>
    static IEnumerable<TRow> Rows<TRow>(IRenderedComponent<IComponent> cut) =>
        ((System.Collections.IEnumerable)cut.FindComponent<global::DevExpress.Blazor.DxDataView>().Instance.Data).OfType<TRow>();

    /// <summary>Waits up to ten seconds for what a page does after its handler returns (a navigation).</summary>
    static async Task Until(Func<bool> done)
    {
        // There are at most 100 waits of 100 ms, about ten seconds. If done never becomes true the
        // method just returns, and the caller's own assertion reports the failure.
        for (var wait = 0; wait < 100 && !done(); wait++) await Task.Delay(100);
    }

    /// <summary>
    /// FirstOrDefault returns null while the button is absent, so Press keeps waiting instead of
    /// throwing.
    /// </summary>
    static Task Click<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        Press(cut, () => cut.FindAll("button").FirstOrDefault(b => b.TextContent.Trim() == text));

    /// <summary>Clicks the element once it shows, found again and clicked in one turn of the renderer,
    /// and waits for the page's handler to finish.</summary>
    static async Task Press<T>(IRenderedComponent<T> cut, Func<IElement> find) where T : IComponent
    {
        cut.WaitForAssertion(() => Assert.NotNull(find()));
        // The element is found again inside the dispatcher call because a re-render during the
        // wait can replace the node found earlier. ClickAsync passes default mouse event args.
        await cut.InvokeAsync(() => find().ClickAsync(new()));
    }

    [Fact]
    public async Task Log_in_shows_the_message_for_a_wrong_password_lands_on_the_dashboard_and_log_out_returns_to_the_public_user()
    {
        await Visit();
        var manager = await NewManager();
        var dialogs = Dialogs();
        var login = ctx.Render<PageLogIn>();

        login.Find("input[type=text]").Change(manager.UserName);
        login.Find("input[type=password]").Change("wrong");
        login.Find("button[type=submit]").Click();
        login.WaitForAssertion(() => Assert.Contains("An error occurred during login. Please try again.", login.Markup));
        // A failed log-in leaves the visitor as the public user.
        Assert.True(Session.IsPublicUser);

        login.Find("input[type=password]").Change(manager.Password);
        // Logged in again where the log-in's read met the page's own loads on the shared session (README).
        for (var attempt = 0; attempt < 3 && !Navigation.Uri.EndsWith("/Dashboard"); attempt++)
        {
            login.Find("button[type=submit]").Click();
            await Until(() => Navigation.Uri.EndsWith("/Dashboard"));
        }
        // This fails only if all three submits missed the dashboard.
        Assert.EndsWith("/Dashboard", Navigation.Uri);
        Assert.True(Session.IsManagement);

        ctx.Render<PageLogOut>();
        // The log-out page signs out after rendering, so the session is polled until it turns
        // public.
        await Until(() => Session.IsPublicUser);
        Assert.True(Session.IsPublicUser);
    }

    [Fact]
    public async Task A_login_remembered_keeps_no_plain_password_in_its_cookie_and_logs_in_again_on_the_next_visit()
    {
        await Visit();
        var manager = await NewManager();
        var login = ctx.Render<PageLogIn>();
        login.Find("input[type=text]").Change(manager.UserName);
        login.Find("input[type=password]").Change(manager.Password);
        login.Find("input[type=checkbox]").Change(true);
        for (var attempt = 0; attempt < 3 && !Navigation.Uri.EndsWith("/Dashboard"); attempt++)
        {
            login.Find("button[type=submit]").Click();
            await Until(() => Navigation.Uri.EndsWith("/Dashboard"));
        }
        // The value taken is the second argument of the last setCookie call whose name is
        // Password. The stored value must differ from the plain password.
        var password = ctx.JSInterop.Invocations["setCookie"].Last(i => (string)i.Arguments[0] == "Password").Arguments[1] as string;
        Assert.NotEqual(manager.Password, password);

        // The next visit, as the public user, brings the cookies back.
        Navigation.NavigateTo("/Login");
        await Visit();
        // HttpContextAccessor keeps the context in async-local storage, so a new instance reaches
        // the visit's request. The two cookies are written as one Cookie header.
        new HttpContextAccessor().HttpContext!.Request.Headers.Cookie = $"Username={manager.UserName}; Password={password}";
        // Rendering the log-in page with the cookies present is enough to land on the dashboard.
        Open<PageLogIn>(_ => Assert.EndsWith("/Dashboard", Navigation.Uri));
        Assert.True(Session.IsManagement);
    }

    [Fact]
    public async Task A_login_whose_saved_menu_rights_hide_every_page_gets_no_menu()
    {
        // The program's start makes the web menu.
        _ = WebHost.Client();
        await Visit();
        var manager = await LogIn();
        // Every page unticked on the online user's page and saved.
        var online = await new OnlineUserFDM().GetOnlineUserById(global::Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Id);
        // Without rows, the loop below would change nothing and the empty menu would prove
        // nothing.
        Assert.NotEmpty(online.OnlineUserWebMenuList);
        foreach (var right in online.OnlineUserWebMenuList) right.IsShow = false;
        await new OnlineUserFDM().Persist(online);

        // Logging in again reloads the saved rights into the session, and sending the key lets the
        // back end read them.
        await Session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(manager.UserName, manager.Password));
        Session.SendOnlineUserKeyToBackEnd();
        Assert.Empty(await new WebMenuFDM().LoadNavMenu());
    }

    [Fact]
    public async Task A_login_is_listed_in_the_user_tracker_report()
    {
        await Visit();
        var manager = await LogIn();

        Open<WebCommon.Components.Pages.Admin.PageUserTracker>(t =>
            Assert.Contains(Rows<UserTrackerVO>(t), r => r.UserEdited.Id == manager.Id && r.LocalName == "LogIn"));
    }

    [Fact]
    public async Task Dashboard_shows_the_widget_of_the_users_kind_loaded_with_its_data()
    {
        await Visit();
        var tenant = new global::Data.VO.Accounts.CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Tenant "), Kind = global::Data.VO.Accounts.CustomerSupplierVO.Kinds.Customer };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(tenant);
        // The online user is a tenant tied to the customer, with log-in enabled.
        var online = new OnlineUserVO { UserName = Unique("tenant"), Password = Unique("pw"), Tenant = tenant, UserKind = OnlineUserVO.OnlineUserKind.Tenant, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new OnlineUserFDM().Persist(online);
        var account = await NewAccount("Rent");
        var payment = await Tests.Business.AccountsBusinessTests.NewVoucher(global::Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt, (account, 987.65m), (account, -987.65m));
        // Both lines name the tenant and the voucher, so the tenant's payment history can find the
        // receipt.
        foreach (var item in payment.VoucherItems) (item.CustomerSupplier, item.VoucherMain) = (tenant, payment);
        payment.LocalTotal = 987.65m;
        await new global::Data.DAO.Accounts.VoucherDAO().MergeAsync(payment);
        await Session.SetOnlineUserSessionAsync(await new OnlineUserFDM().LogIn(online.UserName, online.Password));
        Session.SendOnlineUserKeyToBackEnd();

        var dashboard = Open<PageDashboard>(d => Assert.Contains("987.65", d.Markup));
        // Both voucher lines carry the amount, one positive and one negative, yet the widget must
        // show it only once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(dashboard.Markup, "987.65"));
        Assert.Contains("Tenant Portal", dashboard.Markup);
        Assert.Contains($"Welcome back, {tenant.LocalName}!", dashboard.Markup);
        Assert.Contains("Payment History", dashboard.Markup);
    }

    [Fact]
    public async Task The_management_dashboard_charts_the_month_s_revenue_and_expenses()
    {
        await Visit();
        await LogIn();
        var account = await NewAccount("Sales");
        var receipt = await Tests.Business.AccountsBusinessTests.NewVoucher(global::Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt, (account, 55m), (account, -55m));
        receipt.LocalTotal = 55m;
        await new global::Data.DAO.Accounts.VoucherDAO().MergeAsync(receipt);

        // Today's abbreviated month name, in the current culture, must appear in the chart. That
        // shows the receipt's month is charted.
        var dashboard = Open<PageDashboard>(d => Assert.Contains(DateTime.Today.ToString("MMM"), d.Find(".dx-chart").TextContent));
        Assert.Contains("Management Dashboard", dashboard.Markup);
        Assert.Contains("Revenue", dashboard.Find(".dx-chart").TextContent);
        Assert.Contains("Expenses", dashboard.Find(".dx-chart").TextContent);
    }

    [Fact]
    public async Task A_classification_saved_on_its_page_shows_in_the_list_of_its_kind()
    {
        await Visit();
        await LogIn();
        var name = Unique("Product group ");
        // Open waits until the page has filled in the code it offers, so the code typed next is
        // not overwritten.
        var page = Open<WebCommon.Components.Pages.Commons.PageClassification>(p => Assert.NotEmpty(Field(p, "Code").GetAttribute("value")!),
            p => p.Add(c => c.PageMode, "Product").Add(c => c.Id, "New"));

        // A code of its own: the next code the page offers is the highest code as text, plus one.
        Field(page, "Code").Change(Unique("P"));
        Field(page, "Local name").Change(name);
        // Click waits for the save handler to finish before the list is opened.
        await Click(page, "Save");

        Open<WebCommon.Components.Pages.Commons.PageClassificationList>(l => Assert.Contains(Rows<ClassificationVO>(l), c => c.LocalName == name),
            p => p.Add(c => c.PageMode, "Product"));
        Assert.Equal(ClassificationVO.ClassificationTypes.Product,
            (await new ClassificationFDM().GetAllBy(new ClassificationFDM.Search { ClassificationType = ClassificationVO.ClassificationTypes.Product })).Single(c => c.LocalName == name).ClassificationType);
    }

    [Fact]
    public async Task The_classification_list_moved_to_another_kind_lists_that_kind()
    {
        await Visit();
        await LogIn();
        var names = new Dictionary<ClassificationVO.ClassificationTypes, string>();
        // One classification of each kind is stored, each with a unique name recorded by kind.
        foreach (var kind in new[] { ClassificationVO.ClassificationTypes.Product, ClassificationVO.ClassificationTypes.Service })
            await new global::Data.DAO.Commons.MessageDAO().PersistAsync(new ClassificationVO { Code = Unique("K"), LocalName = names[kind] = Unique(kind + " "), ClassificationType = kind });
        var list = Open<WebCommon.Components.Pages.Commons.PageClassificationList>(l => Assert.Contains(Rows<ClassificationVO>(l), c => c.LocalName == names[ClassificationVO.ClassificationTypes.Product]),
            p => p.Add(c => c.PageMode, "Product"));

        // The menu's next kind opens on the same page.
        list.Render(p => p.Add(c => c.PageMode, "Service"));
        list.WaitForAssertion(() => Assert.Contains(Rows<ClassificationVO>(list), c => c.LocalName == names[ClassificationVO.ClassificationTypes.Service]));
        // No Product row may remain once the kind changes.
        Assert.All(Rows<ClassificationVO>(list), c => Assert.Equal(ClassificationVO.ClassificationTypes.Service, c.ClassificationType));
    }

    [Fact]
    public async Task The_hr_dictionary_list_moved_from_a_grid_kind_to_the_department_tree_lists_the_departments()
    {
        await Visit();
        await LogIn();
        var names = new Dictionary<global::Data.VO.HR.HRDictionaryVO.EntityKinds, string>();
        foreach (var kind in new[] { global::Data.VO.HR.HRDictionaryVO.EntityKinds.Profession, global::Data.VO.HR.HRDictionaryVO.EntityKinds.Department })
            await new global::Data.DAO.Commons.MessageDAO().PersistAsync(new global::Data.VO.HR.HRDictionaryVO { Code = Unique("H"), LocalName = names[kind] = Unique(kind + " "), EntityKind = kind });
        var list = Open<WebCommon.Components.Pages.Commons.PageHRDictionaryList>(l => Assert.Contains(Rows<global::Data.VO.HR.HRDictionaryVO>(l), d => d.LocalName == names[global::Data.VO.HR.HRDictionaryVO.EntityKinds.Profession]),
            p => p.Add(c => c.PageMode, "Profession"));

        // The menu's department entry opens on the same page, which shows them as a tree.
        list.Render(p => p.Add(c => c.PageMode, "Department"));
        list.WaitForAssertion(() => Assert.Contains(Rows<global::Data.VO.HR.HRDictionaryVO>(list), d => d.LocalName == names[global::Data.VO.HR.HRDictionaryVO.EntityKinds.Department]));
        // The tree shows departments only, so the profession entry must be gone.
        Assert.DoesNotContain(Rows<global::Data.VO.HR.HRDictionaryVO>(list), d => d.LocalName == names[global::Data.VO.HR.HRDictionaryVO.EntityKinds.Profession]);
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

        // The address is set before the page renders, and the fee kind is taken from the address.
        Navigation.NavigateTo("/School/GradeFee/SchoolGradeFee");
        Open<WebCommon.Components.Pages.Commons.School.PageGradeFeeList>(l =>
            Assert.Contains(Rows<global::Data.VO.School.GradeFeeVO>(l), f => f.LocalName == fee.LocalName && f.Grade.LocalName == grade.LocalName));
    }

    [Fact]
    public async Task A_document_found_in_its_folder_on_the_list_is_saved_on_its_page_and_new_adds_one_to_that_folder()
    {
        await Visit();
        await LogIn();
        var type = new global::Data.VO.HR.HRDictionaryVO { Code = Unique("T"), LocalName = Unique("Licence "), EntityKind = global::Data.VO.HR.HRDictionaryVO.EntityKinds.DocumentType };
        await new global::Data.DAO.Commons.MessageDAO().PersistAsync(type);
        // Numbered and saved as the page saves them (a save takes the code that follows the previous number's).
        var documents = new FDM.HR.HRCommon.DocumentFDM();
        // The null and default arguments ask for a new document with no preset parent, type or
        // owner.
        var folder = await documents.GetNewDocument(null, null, default, null, null);
        (folder.LocalName, folder.NodeType) = (Unique("Folder "), global::Data.VO.Accounts.AccountVO.NodeTypes.Main);
        await documents.Persist(folder);
        var document = await documents.GetNewDocument(null, null, default, null, null);
        (document.LocalName, document.Parent, document.DocumentType) = (Unique("Licence "), folder, type);
        await documents.Persist(document);
        var dialogs = Dialogs();

        var list = Open<WebCommon.Components.Pages.Commons.Documents.PageDocumentList>(l => Assert.Contains(folder.LocalName, l.Markup));
        // The folder is a span in the tree, and clicking it selects the folder.
        await Press(list, () => list.FindAll("span").FirstOrDefault(s => s.TextContent.Trim() == folder.LocalName));
        list.WaitForAssertion(() => Assert.Contains(document.LocalName, list.Markup));
        // New opens a new document in the chosen folder.
        await Click(list, "New");
        // The Parent field shows the folder's Name, not its LocalName.
        Open<WebCommon.Components.Pages.Commons.Documents.PageDocument>(p => Assert.Equal(folder.Name, Field(p, "Parent").GetAttribute("value")),
            p => p.Add(d => d.Id, "New"));

        // The existing document is opened by its Id, and the test waits until its name is loaded
        // into the field.
        var page = Open<WebCommon.Components.Pages.Commons.Documents.PageDocument>(p => Assert.Equal(document.LocalName, Field(p, "Local name").GetAttribute("value")),
            p => p.Add(d => d.Id, document.Id.ToString()));
        var renamed = Unique("Licence ");
        Field(page, "Local name").Change(renamed);
        await Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Saved successfully", dialogs.Markup));
        // The name is read back from the store.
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

        await Click(cut, "Add");
        // The first Add reports a list with a single installment.
        cut.WaitForAssertion(() => Assert.Single(changed!));
        await Click(cut, "Add");
        cut.WaitForAssertion(() => Assert.Equal(2, changed!.Count));

        Assert.All(changed!, i => Assert.Same(lease, i.Lease));
        // Each added installment takes the number after the previous one's. For example, 1 then 2.
        Assert.Equal(changed![0].Number + 1, changed[1].Number);
        // Each installment's code is shown on the component.
        Assert.All(changed!, i => Assert.Contains(i.Code, cut.Markup));
    }

    [Fact]
    public async Task An_online_user_enabled_and_filled_in_logs_in_once_its_user_is_saved()
    {
        await Visit();
        OnlineUserVO online = null;
        var cut = ctx.Render<WebCommon.Components.Reusable.WebOnlineUser>(p => p.Add(c => c.OnlineUser, online)
            .Add(c => c.OnlineUserChanged, value => online = value));

        // Enabling creates the online user and hands it out through OnlineUserChanged.
        Field(cut, "Enable online user").Change(true);
        // Passing the new object back in, as two-way binding would, makes the Username and
        // Password fields edit it.
        cut.Render(p => p.Add(c => c.OnlineUser, online));
        Field(cut, "Username").Change(Unique("online"));
        Field(cut, "Password").Change(Unique("pw"));

        var user = await new UserFDM().GetNewUser();
        (user.UserName, user.LocalName, online!.UserKind, online.Management, user.OnlineUser) = (Unique("user"), Unique("User "), OnlineUserVO.OnlineUserKind.Management, user, online);
        await new SetupFDM().AdminPersist(user);
        // The log-in works once the user is saved, and it leads back to that user.
        Assert.Equal(user.Id, (await new OnlineUserFDM().LogIn(online.UserName, online.Password)).Management.Id);
    }

    [Fact]
    public async Task A_form_s_default_layout_shows_in_the_viewer_and_a_title_changed_in_the_designer_is_saved_with_the_list()
    {
        await Visit();
        await LogIn();
        var dialogs = Dialogs();
        // A default layout stored on the server for a unique form id. Its title is what the viewer
        // shows.
        var report = new ReportVO { FormID = Unique("frm"), LocalName = Unique("Layout "), IsDefault = true, SaveReportServer = true, ReportPath = "",
            ReportFile = System.Text.Encoding.UTF8.GetBytes("<XtraReport Name=\"list\" DisplayName=\"Monthly list\"><Field Name=\"Code\" /></XtraReport>") };
        await new ReportFDM().Persist(report);
        var rows = new List<ClassificationVO> { new() { Code = Unique("A"), LocalName = "First" } };

        var service = ctx.Services.GetRequiredService<WebCommon.Services.Components.CommonUIComponentsService>();
        // The dialog is opened on the dialogs' dispatcher, with the rows as the report's data.
        await dialogs.InvokeAsync(() => service.ShowReportDialog(new global::WebControls.Services.ReportArgs(report.FormID, null, rows)));
        // The row's code in the viewer shows that the layout was loaded with the rows handed in.
        dialogs.WaitForAssertion(() => Assert.Contains(rows[0].Code, dialogs.Markup));
        Assert.Contains("Monthly list", dialogs.Markup);

        // Selecting the layout's row in the list enables Design.
        await Press(dialogs, () => dialogs.FindAll("td").FirstOrDefault(td => td.TextContent.Trim() == report.LocalName));
        await Click(dialogs, "Design");
        dialogs.WaitForAssertion(() => Assert.Contains("Report Designer " + report.LocalName, dialogs.Markup));
        dialogs.Find(".dx-report-designer input.form-control").Change("Yearly list");
        // The button inside the designer applies the new title.
        await Press(dialogs, () => dialogs.Find(".dx-report-designer button"));
        // The designer popup is closed by its own close button. Save then belongs to the layout
        // list.
        await Press(dialogs, () => dialogs.FindAll(".dx-popup").Single(p => p.TextContent.Contains("Report Designer")).QuerySelector(".btn-close"));
        await Click(dialogs, "Save");

        string saved = null;
        // The first read is immediate, and the later ones are 100 ms apart, up to 50 reads or
        // about five seconds. This is because the save completes after the click returns.
        for (var wait = 0; wait < 50 && saved?.Contains("Yearly list") != true; wait++, await Task.Delay(100))
            saved = System.Text.Encoding.UTF8.GetString((await new ReportFDM().GetReportsBy(report.FormID, null)).Single().ReportFile);
        Assert.Contains("Yearly list", saved);
    }

    [Fact]
    public async Task Two_reports_open_in_the_designer_at_once_each_load_with_their_own_data()
    {
        await Visit();
        await LogIn();
        var storage = ctx.Services.GetRequiredService<global::DevExpress.XtraReports.Web.Extensions.ReportStorageWebExtension>();
        var sources = new Dictionary<string, List<ClassificationVO>>();
        foreach (var name in new[] { Unique("First "), Unique("Second ") })
        {
            // Each user's own designer popup, opened on a report of its own.
            var popup = ctx.Render<WebCommon.ReportBase.PopupReportDesign>();
            sources[name] = new List<ClassificationVO> { new() { Code = Unique("A"), LocalName = name } };
            // Each popup opens a report of its own with its own rows. The second popup is opened
            // after the first.
            await popup.InvokeAsync(() => popup.Instance.ShowPopUp(new ReportVO { FormID = Unique("frm"), LocalName = name }, sources[name]));
        }

        // Each designer loads its report with its own rows, the first one's too, though the second was opened last.
        foreach (var (name, rows) in sources)
        {
            var report = new global::DevExpress.XtraReports.UI.XtraReport();
            // The storage is asked for data by the report's local name, the key each popup
            // registered.
            await storage.AfterGetDataAsync(name, report);
            // Assert.Same requires the very list handed in, not a copy or the other popup's rows.
            Assert.Same(rows, report.DataSource);
        }
    }

    [Fact]
    public async Task A_landing_page_chosen_in_the_website_settings_by_a_system_administrator_is_stored()
    {
        await Visit();
        await LogIn(UserVO.UserTypes.System_Admin);
        // The settings are saved so the finally block can restore them whether or not the test
        // passes.
        var original = new WebsiteFDM().GetWebsiteSettings();
        try
        {
            var dialogs = Dialogs();
            var page = ctx.Render<PageWebsiteSettings>();
            // The tab is pressed only once the page's first load has rendered its outcome.
            page.WaitForAssertion(() => Assert.Contains("Error Fetching", page.Markup));
            await Click(page, "Page Configuration");
            page.WaitForAssertion(() => Assert.Contains("Management", page.Markup));
            // The select is taken from the fieldset whose legend is Management.
            var management = page.FindAll("fieldset").First(f => f.QuerySelector("legend")?.TextContent.Trim() == "Management");
            var select = management.QuerySelector("select")!;
            // Choosing an option saves on its own; no Save button is pressed.
            select.Change(select.QuerySelectorAll("option").First(o => o.TextContent.Trim() == "Document").GetAttribute("value"));

            dialogs.WaitForAssertion(() => Assert.Contains("saved successfully", dialogs.Markup));
            Assert.Equal(WebMenuVO.PageRoutes.Document, new WebsiteFDM().GetWebsiteSettings().ManagementPage);
        }
        finally { new WebsiteFDM().SaveWebsiteSettings(original); }
    }

    [Fact]
    public async Task The_culture_switch_keeps_the_chosen_culture_in_its_cookie_and_returns_to_the_page()
    {
        await Visit();
        var response = new HttpContextAccessor().HttpContext!.Response;

        ctx.Render<PageCultureController>(p => p.Add(c => c.Len, "ar").Add(c => c.ReturnUrl, "/Dashboard"));

        // The cookie holds "c=ar|uic=ar" URL-encoded: the same culture for formatting and for UI
        // text.
        Assert.Contains(".AspNetCore.Culture=c%3Dar%7Cuic%3Dar", response.Headers.SetCookie.ToString());
        // After setting the cookie, the page navigates to the return address.
        Assert.EndsWith("/Dashboard", Navigation.Uri);
    }

    [Fact]
    public async Task A_contract_s_conditions_are_added_and_removed_with_their_buttons()
    {
        var conditions = new List<ConditionVO>();
        var cut = ctx.Render<WebCommon.Components.Reusable.WebCondition>(p => p.Add(x => x.ConditionList, conditions));
        await Click(cut, "Add");
        await Click(cut, "Add");
        await Click(cut, "Remove");
        // Click presses the first Remove button, which removes the first condition. The one left
        // is the second, and it keeps its sequence of 2 rather than being renumbered.
        Assert.Equal(2, Assert.Single(conditions).ItemSequence);
    }

    [Fact]
    public async Task An_invoice_discount_for_a_category_is_shared_by_its_rows_after_an_empty_row()
    {
        await SignIn();
        // A leaf item group with a 10% category discount attached to it.
        var group = new global::Data.VO.Store.StoreVO { Code = Unique("G"), LocalName = Unique("Group "), Kind = global::Data.VO.Store.StoreVO.Kinds.ItemGroup, Type = global::Data.VO.Store.StoreVO.NodeTypes.Leaf };
        var discount = new DiscountVO { Code = Unique("D"), LocalName = Unique("Discount "), DiscountType = DiscountVO.DiscountTypes.ForCategories, Percentage = 10 };
        discount.DiscountItemGroups.Add(new DiscountItemGroupVO { Discount = discount, ItemGroup = group });
        // Both entities are stored together, because the discount refers to the group.
        await new global::Data.DAO.Commons.DiscountDAO().PersistList(new EntityBase[] { group, discount });
        // An empty row (no item yet) above two rows of the group, 100 and 200.
        var rows = new List<global::Data.VO.Store.InvoiceItemVO> { new() };
        foreach (var gross in new[] { 100m, 200m })
            rows.Add(new global::Data.VO.Store.InvoiceItemVO { Item = new global::Data.VO.Store.ItemVO { ItemGroup = group }, TotalGross = gross, Total = gross });

        // The category discount gives 10% of each group row's gross: 100 gives 10 and 200 gives
        // 20. The empty row gets 0.
        await WebCommon.Helper.WebInvoiceHelper.InvoiceDiscountAsync(false, new FDM.Store.InvoiceFDM(), rows, 0, false, "", 300, 300, false, discount);
        Assert.Equal(new[] { 0m, 10m, 20m }, rows.Select(r => r.DiscountedMoney));

        // With no category, 10 % of the gross of 300 (345 with tax) is shared by each row's gross.
        await WebCommon.Helper.WebInvoiceHelper.InvoiceDiscountAsync(false, new FDM.Store.InvoiceFDM(), rows, 0, false, "10%", 300, 345);
        Assert.Equal(new[] { 0m, 10m, 20m }, rows.Select(r => r.DiscountedMoney));
    }

    [Fact]
    public void A_line_discount_on_a_row_with_no_total_yet_comes_to_nothing()
    {
        var invoice = new global::Data.VO.Store.InvoiceVO { InvoiceProperty = new global::Data.VO.Store.InvoicePropertiesVO() };
        var rows = new List<global::Data.VO.Store.InvoiceItemVO> { new() { Invoice = invoice, Discount = "5" } };

        WebCommon.Helper.WebInvoiceHelper.ApplyItemDiscount(rows, 0, new FDM.Store.InvoiceFDM());
        // A row with no total yet comes to no discounted money, even with a discount of "5".
        Assert.Equal(0m, rows[0].DiscountedMoney);
    }
}
