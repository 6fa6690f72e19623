using AngleSharp.Dom;
using Bunit;
using Bunit.Rendering;
using Data.DAO;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using FDM.Maintenance;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Components.Layout;
using WebMaintenance.Components.Pages;
using WebMaintenance.Components.Pages.MaintenanceJobs;
using static Tests.Business.BusinessSession;
using Resources = Data.Localization.Resources;

namespace Tests.Web.Maintenance;

/// <summary>
/// The maintenance pages as the web program joins them (its services, a manager signed in on a
/// visitor's session), on data entered through the pages: each selector is typed into and chosen
/// from its selection dialog, grid lines are edited in their cells, the tool strip saves. Events are
/// fired again on elements found again when the page re-rendered between finding and firing.
/// </summary>
public class MaintenancePagesTests : WebPageTests
{
    IRenderedComponent<CommonComponents> dialogs;

    protected override Task SignedIn()
    {
        dialogs = Dialogs();
        return Task.CompletedTask;
    }

    static async Task<T> Saved<T>(T entity) where T : class
    {
        await new RepositoryBase().PersistAsync(entity);
        return entity;
    }

    static int Number() => Random.Shared.Next(1_000_000, int.MaxValue);

    static Task<MaintenanceModuleVO> Module(MaintenanceModuleVO.ModuleTypes type, string name, AccountVO.NodeTypes node = AccountVO.NodeTypes.Sub) =>
        Saved(new MaintenanceModuleVO { Code = Unique("M"), Number = Number(), LocalName = Unique(name + " "), ModuleType = type, NodeType = node });

    static Task<MaintenanceStageVO> Stage(string name) => Saved(new MaintenanceStageVO { Code = Unique("S"), Number = Number(), LocalName = Unique(name + " ") });

    /// <summary>The customer, element and model that a job or a request is made for.</summary>
    record Subject(CustomerSupplierVO Customer, MaintenanceModuleVO Element, MaintenanceModuleVO Model);

    static async Task<Subject> NewSubject() => new(
        await Saved(new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Customer "), Kind = CustomerSupplierVO.Kinds.Customer }),
        await Module(MaintenanceModuleVO.ModuleTypes.MaintenanceElement, "Car"), await Module(MaintenanceModuleVO.ModuleTypes.MaintenanceModel, "Sedan"));

    /// <summary>Fires the event on the element found, found and fired in one turn of the renderer, and found
    /// again if the page re-rendered before all its handlers ran (a grid cell's click runs the cell's, then the row's).</summary>
    Task Fire(Func<IElement> find, Func<IElement, Task> fire) => ctx.Renderer.Dispatcher.InvokeAsync(async () =>
    {
        for (var i = 0; ; i++)
            try { await fire(find()); return; }
            catch (UnknownEventHandlerIdException) when (i < 50) { await Task.Delay(100); }
    });

    Task Click(Func<IElement> find) => Fire(find, e => e.ClickAsync(new()));

    Task Press<T>(IRenderedComponent<T> page, string button) where T : IComponent =>
        Click(() => page.FindAll("button").First(b => b.TextContent.Trim() == button));

    /// <summary>Picks the option shown as the name in the select element holding it.</summary>
    Task Pick<T>(IRenderedComponent<T> page, string selects, string name) where T : IComponent =>
        Fire(() => page.FindAll(selects).First(s => s.QuerySelectorAll("option").Any(o => o.TextContent == name)),
            s => s.ChangeAsync(new ChangeEventArgs { Value = s.QuerySelectorAll("option").First(o => o.TextContent == name).GetAttribute("value") }));

    /// <summary>Types the end of the name into the selector labelled so, opens its dialog with Enter, picks the
    /// row found and waits for the selector to show the whole name; chosen again if the dialog's own delayed
    /// search cleared the pick first.</summary>
    async Task Choose<T>(IRenderedComponent<T> page, string label, string name) where T : IComponent
    {
        for (var attempt = 1; ; attempt++)
        {
            await Fire(() => Field(page, label), e => e.InputAsync(new ChangeEventArgs { Value = name[^8..] }));
            await Fire(() => Field(page, label), e => e.KeyDownAsync(new KeyboardEventArgs { Key = "Enter" }));
            page.WaitForAssertion(() => Assert.Contains(page.FindAll("td"), td => td.TextContent == name));
            await Click(() => page.FindAll("td").First(td => td.TextContent == name));
            await Press(page, Resources.SelectTitle);
            try { page.WaitForAssertion(() => Assert.Equal(name, Field(page, label).GetAttribute("value")), TimeSpan.FromSeconds(2)); return; }
            catch (Exception) when (attempt < 3) { }
        }
    }

    /// <summary>Saves with the tool strip, waits for the confirmation and closes it.</summary>
    async Task Save<T>(IRenderedComponent<T> page) where T : IComponent
    {
        await Press(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Saved", dialogs.Markup));
        await Press(dialogs, "OK");
        dialogs.WaitForAssertion(() => Assert.DoesNotContain("Saved", dialogs.Markup));
    }

    /// <summary>Renders the page until it has loaded its record (a new one has its code). A page's parts load at
    /// once through the one session the DAOs share and a load that meets another's fails (a limit the README
    /// names), so the page is opened again, three times at most.</summary>
    IRenderedComponent<T> Open<T>(Guid propertyId, Guid? id) where T : PageBase
    {
        for (var attempt = 1; ; attempt++)
        {
            var page = ctx.Render<T>(p => p.Add(x => x.PageMode, propertyId.ToString()).Add(x => x.Id, id?.ToString() ?? "New"));
            try { page.WaitForAssertion(() => Assert.NotEmpty(Field(page, Resources.Code).GetAttribute("value") ?? "")); return page; }
            catch (Exception) when (attempt < 3) { }
        }
    }

    /// <summary>Searches the list for the customer's rows and waits for the row of the code (searched again if the
    /// search met the page's other loads on the shared session).</summary>
    async Task Listed<T>(IRenderedComponent<T> list, string code, CustomerSupplierVO customer) where T : IComponent
    {
        await Choose(list, Resources.Customer, customer.LocalName);
        for (var attempt = 1; ; attempt++)
        {
            await Press(list, "Search");
            try { list.WaitForAssertion(() => Assert.Contains(list.FindAll("tbody tr"), r => r.TextContent.Contains(code) && r.TextContent.Contains(customer.LocalName))); return; }
            catch (Exception) when (attempt < 3) { }
        }
    }

    static async Task<MaintenanceJobVO> JobOf(CustomerSupplierVO customer)
    {
        RepositoryBase.SessionClear();
        var jobs = await new MaintenanceJobFDM().GetMaintenanceJobsBy(new MaintenanceJobFDM.Search { From = DateTime.Today.AddDays(-1), To = DateTime.Today.AddDays(1), Customer = customer });
        return await new MaintenanceJobFDM().GetMaintenanceJobById(jobs.Single().Id);
    }

    [Fact]
    public async Task A_new_job_is_received_checked_at_its_first_stage_saved_then_moved_to_the_next_stage_and_found_in_the_job_list()
    {
        await SignIn();
        var subject = await NewSubject();
        var kind = await Module(MaintenanceModuleVO.ModuleTypes.MaintenanceKind, "Engine");
        var property = await Saved(new MaintenanceJobPropertyVO { Code = Unique("P"), Number = Number(), IdNumber = Number(),
            LocalName = Unique("Workshop "), HideMaintenanceDefective = true, HideMaintenancePart = true });
        var (received, repaired) = (await Stage("Received"), await Stage("Repaired"));

        // Receiving stage: who brings what.
        var page = Open<PageMaintenanceJob>(property.Id, null);
        await Choose(page, Resources.Customer, subject.Customer.LocalName);
        await Choose(page, Resources.MaintenanceElement, subject.Element.LocalName);
        await Choose(page, Resources.MaintenanceModel, subject.Model.LocalName);
        // Checking stage: the line of work, at the stage the stage box adds it with.
        await Press(page, Resources.CheckingStage);
        await Pick(page, "select", received.LocalName);
        await Click(() => page.FindAll("tbody tr")[0].Children[1]);
        await Pick(page, "tbody select", kind.LocalName);
        await Fire(() => page.Find("textarea"), e => e.ChangeAsync(new ChangeEventArgs { Value = "Noise from the engine" }));
        await Save(page);

        var job = await JobOf(subject.Customer);
        Assert.Equal((subject.Element.Id, subject.Model.Id, "Noise from the engine"), (job.MaintenanceElement.Id, job.MaintenanceModel.Id, job.CheckingNote));
        Assert.Equal(received.Id, job.MaintenanceJobDetails.Single(d => d.MaintenanceKind != null).MaintenanceJobStage.MaintenanceStage.Id);

        // The saved job, opened again, goes to its next stage and is delivered.
        page = Open<PageMaintenanceJob>(property.Id, job.Id);
        await Press(page, Resources.CheckingStage);
        page.WaitForAssertion(() => Assert.Contains(kind.LocalName, page.Markup));
        await Click(() => page.FindAll("tbody tr").First(r => r.TextContent.Contains(kind.LocalName)).Children[0]);
        await Pick(page, "tbody select", repaired.LocalName);
        await Press(page, Resources.SubmissionStage);
        await Fire(() => page.Find("textarea"), e => e.ChangeAsync(new ChangeEventArgs { Value = "Delivered to the customer" }));
        await Save(page);
        job = await JobOf(subject.Customer);
        Assert.Equal(repaired.Id, job.MaintenanceJobDetails.Single(d => d.MaintenanceKind != null).MaintenanceJobStage.MaintenanceStage.Id);
        Assert.Equal("Delivered to the customer", job.DeliveryNote);

        await Listed(ctx.Render<PageMaintenanceJobList>(), job.Code, subject.Customer);

        // A purchase invoice and a voucher of the job show their dates, and the voucher its status, at the submission stage.
        RepositoryBase.SessionClear();
        var invoice = await Tests.Business.StoreBusinessTests.Save(global::Data.VO.Store.InvoiceVO.Kinds.Purchase, await Tests.Business.StoreBusinessTests.NewGoods(), 1, 100);
        var voucher = await Tests.Business.AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.EntryVoucher, (await NewAccount("Parts"), 100), (await NewAccount("Bank"), -100));
        await new global::Business.Accounts.VoucherBE().PersistVoucher(voucher);
        await Saved(new MaintenanceJobInvoiceVO { MaintenanceJob = job, Invoice = invoice, InvoiceFor = MaintenanceJobInvoiceVO.InvoiceFors.Job });
        await Saved(new MaintenanceJobVoucherVO { MaintenanceJob = job, Voucher = voucher });
        page = Open<PageMaintenanceJob>(property.Id, job.Id);
        await Press(page, Resources.SubmissionStage);
        var date = DateTime.Today.ToString(global::WebControls.Services.WebHelper.FormatDate);
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tbody tr"), r => r.TextContent.StartsWith(invoice.Code + date)));
        Assert.Contains(page.FindAll("tbody tr"), r => r.TextContent.StartsWith(voucher.Code + date) && r.TextContent.EndsWith(voucher.VoucherStatusDescription));
    }

    [Fact]
    public async Task A_new_request_with_its_kind_part_and_defect_is_saved_and_found_in_the_request_list()
    {
        await SignIn();
        var subject = await NewSubject();
        var (kind, part, defect) = (await Module(MaintenanceModuleVO.ModuleTypes.MaintenanceKind, "Leak", AccountVO.NodeTypes.Main),
            await Module(MaintenanceModuleVO.ModuleTypes.MaintenancePart, "Pipe", AccountVO.NodeTypes.Main),
            await Module(MaintenanceModuleVO.ModuleTypes.MaintenanceDefective, "Cracked", AccountVO.NodeTypes.Main));
        var property = await Saved(new MaintenanceRequestPropertyVO { Code = Unique("R"), Number = Number(), IdNumber = Number(), LocalName = Unique("Requests ") });

        var page = Open<PageMaintenanceRequest>(property.Id, null);
        await Choose(page, Resources.Customer, subject.Customer.LocalName);
        await Choose(page, Resources.MaintenanceElement, subject.Element.LocalName);
        await Choose(page, Resources.Model, subject.Model.LocalName);
        foreach (var (column, name) in new[] { (1, kind.LocalName), (2, part.LocalName), (3, defect.LocalName) })
        {
            await Click(() => page.FindAll("tbody tr").Last().Children[column]);
            await Pick(page, "tbody select", name);
        }
        await Click(() => page.FindAll("tbody tr").Last().Children[4]);
        await Fire(() => page.FindAll("tbody tr").Last().Children[4].QuerySelector("input"), e => e.ChangeAsync(new ChangeEventArgs { Value = "2" }));
        // The time typed in its own box is saved as the time of the request date.
        var time = new TimeSpan(9, 30, 0);
        await Fire(() => Field(page, Resources.RequestTime), e => e.ChangeAsync(new ChangeEventArgs { Value = DateTime.Today.Add(time).ToString("t") }));
        await Save(page);

        RepositoryBase.SessionClear();
        var found = await new MaintenanceRequestFDM().GetMaintenanceRequestsBy(new MaintenanceRequestFDM.Search { From = DateTime.Today.AddDays(-1), To = DateTime.Today.AddDays(1), Customer = subject.Customer });
        var request = await new MaintenanceRequestFDM().GetMaintenanceRequestById(found.Single().Id);
        var line = request.RequestKinds.Single();
        Assert.Equal((kind.Id, part.Id, defect.Id, 2m), (line.MaintenanceKind.Id, line.MaintenancePart.Id, line.MaintenanceDefective.Id, line.Quantity));
        Assert.Equal((DateTime.Today, time), (request.RequestDate.Date, request.RequestDate.TimeOfDay));

        await Listed(ctx.Render<PageMaintenanceRequestList>(), request.Code, subject.Customer);
    }

    [Fact]
    public async Task The_web_program_leaves_the_job_page_to_the_interactive_circuit_as_it_does_the_request_page()
    {
        var http = WebHost.Client();
        async Task<int> Interactive(string route)
        {
            var response = await http.GetAsync(route + Guid.NewGuid() + "/New");
            Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
            return System.Text.RegularExpressions.Regex.Matches(await response.Content.ReadAsStringAsync(), "<!--Blazor:\\{\"type\":\"server\"").Count;
        }
        Assert.Equal(await Interactive("/Maintenance/Requests/MaintenanceRequest/"), await Interactive("/Maintenance/Jobs/MaintenanceJob/"));
    }

    [Fact]
    public async Task A_job_page_for_a_job_property_that_does_not_exist_goes_to_the_error_page()
    {
        await SignIn();
        ctx.Render<PageMaintenanceJob>(p => p.Add(x => x.PageMode, Guid.NewGuid().ToString()).Add(x => x.Id, "New"));
        dialogs.WaitForAssertion(() => Assert.Contains("/error", Navigation.Uri, StringComparison.OrdinalIgnoreCase));
    }
}
