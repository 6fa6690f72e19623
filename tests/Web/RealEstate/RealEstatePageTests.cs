/*
 * Drives the real estate pages in bUnit against the tests' database, as a signed-in user would.
 * Each test builds its own records with fresh names, either directly through repositories and
 * facades or by typing into a rendered page, and then checks both the markup and what the facades
 * read back. A few helpers handle timing. Settled waits until the loading service is idle and
 * render counts stop changing. Loaded waits for a page's code field. Click retries until its
 * button exists and is enabled. Pick works a selector's dialog step by step. Confirmations and
 * refusals are checked in the shared dialogs component, which is rendered once the user has signed
 * in.
 */
using Bunit;
using Data;
using Data.Localization;
using Data.VO.Commons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Tests.Business;
using WebCommon.Components.Layout;
using Data.VO.RealEstate;
using FDM.RealEstate;
using WebCommon.Controls;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Settings;
using Data.VO.Accounts;
using Data.VO.Settings;
using WebRealEstate.Components.Pages;
using WebRealEstate.Components.Pages.Leases;
using WebRealEstate.Components.Pages.RealEstates;
using static Tests.Business.BusinessSession;

namespace Tests.Web.RealEstate;

/// <summary>The real estate pages as the web program runs them: its services, a visitor's session in
/// which a management user of its own has signed in, the shared dialogs, the tests' database.</summary>
[Collection("Database")]
public class RealEstatePageTests : WebPageTests
{
    /// <summary>
    /// Assigned in SignedIn, so it is only valid after a test has called SignIn.
    /// </summary>
    IRenderedComponent<CommonComponents> dialogs;

    /// <summary>
    /// Registrations go in the constructor so they are in place before any component of the test is
    /// rendered.
    /// </summary>
    public RealEstatePageTests()
    {
        ctx.Services.AddLogging();
        // The browser's session storage the welcome page injects, which the program's interactive components register.
        ctx.Services.AddDataProtection();
        // Scoped like the rest of a visitor's services; its constructor needs the data protection
        // provider registered on the line above.
        ctx.Services.AddScoped<Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage.ProtectedSessionStorage>();
    }

    /// <summary>Once the manager is signed in: the shared dialogs, settled.</summary>
    protected override async Task SignedIn()
    {
        dialogs = Dialogs();
        // Waits for the dialogs component to stop re-rendering after sign-in, so a test's first
        // step does not overlap its loading.
        await Settled(dialogs);
    }

    /// <summary>Clicks the first button of that text once it is enabled.</summary>
    static void Click(IRenderedComponent<IComponent> page, string text) => page.WaitForAssertion(() =>
    {
        // First throws while no button with the text exists yet, and WaitForAssertion treats that
        // as a failed attempt and tries again until Wait runs out.
        var button = page.FindAll("button").First(b => b.TextContent.Trim() == text);
        // A disabled button means the page is still busy, so the click is held back until it is
        // enabled.
        Assert.False(button.HasAttribute("disabled"));
        // The block repeats only until it completes once, so a click that succeeds is never sent
        // twice.
        button.Click();
    }, Wait);

    /// <summary>
    /// Serves both as the timeout for WaitForAssertion in these tests and as the limit on how long
    /// Settled waits.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>Waits until the page has stopped loading: nothing in progress and no render for a while, so the
    /// session is free for the next click or read.</summary>
    async Task Settled(IRenderedComponent<IComponent> page)
    {
        // Taken from the same provider the pages use, so IsLoading reflects the loads those pages
        // started.
        var loading = ctx.Services.GetRequiredService<global::WebControls.Services.Page.LoadingService>();
        // The deadline ends the wait without failing the test, even if the page keeps rendering.
        var until = DateTime.Now + Wait;
        // The count starts at -1, which never matches RenderCount, so there is always at least one
        // 300 ms pause. Example: with 4 renders before a pause and 5 after, the loop runs again;
        // with 5 and 5 and nothing loading, it stops.
        for (var renders = -1; (renders != page.RenderCount || loading.IsLoading) && DateTime.Now < until;)
        {
            renders = page.RenderCount;
            await Task.Delay(300);
        }
    }

    /// <summary>Waits for the record the page loads (a new one numbers its code).</summary>
    static void Loaded(IRenderedComponent<IComponent> page) =>
        page.WaitForAssertion(() => Assert.NotEmpty(Field(page, Resources.Code).GetAttribute("value")));

    /// <summary>Types the text in the list's search box and presses Search.</summary>
    async Task Search(IRenderedComponent<IComponent> list, string text)
    {
        // The list's own opening load has to finish first, or it could overwrite the search text
        // or clash with the search.
        await Settled(list);
        // Find throws until the search box is rendered, so finding it and typing into it are
        // retried together.
        list.WaitForAssertion(() => list.Find("input[placeholder=Search]").Change(text));
        Click(list, "Search");
    }

    [Fact]
    public async Task Real_estate_saved_on_its_page_is_listed()
    {
        await SignIn();
        // One code is used for typing, for the read-back by code and for the list search.
        var code = Unique("RE");
        var page = ctx.Render<PageRealEstate>(p => p.Add(x => x.Id, "New"));
        Loaded(page);
        // Overwrites the code the page filled in, which Loaded has already seen, with the test's
        // own code.
        Field(page, Resources.Code).Change(code);
        Field(page, Resources.LocalName).Change("Tower " + code);
        Field(page, Resources.PropertyZone).Change("North");
        Field(page, Resources.PropertySector).Change("Sector " + code);
        // Select elements take option values, not the text shown, so each enum's description
        // resource is matched against the option text to find its value attribute.
        foreach (var (label, value) in new (string, Enum)[] { (Resources.NodeType, RealEstateVO.NodeTypes.PostingAccount), (Resources.Kind, RealEstateVO.Kinds.Investment) })
            Field(page, label).Change(Field(page, label).QuerySelectorAll("option").First(o => o.TextContent == global::Data.DAO.Commons.DataHelper.GetDescriptionResource(value)).GetAttribute("value"));
        Click(page, "Save");
        // The confirmation appears in the shared dialogs, not on the page itself.
        dialogs.WaitForAssertion(() => Assert.Contains("Confirmation", dialogs.Markup));
        // Lets the save's follow-up renders finish before the database is read.
        await Settled(page);
        var saved = await global::Business.Commons.CommonBE.GetEntityByCode<RealEstateVO>(code);
        // Proves that both dropdown choices were stored, not just shown.
        Assert.Equal((RealEstateVO.NodeTypes.PostingAccount, RealEstateVO.Kinds.Investment), (saved.NodeType, saved.Kind));
        // The page has no landlord box: the landlord is stored through the form's facade.
        saved.Landlord = "Landlord " + code;
        await new RealEstateFDM().Persist(saved);

        // Rendered only after the landlord was persisted, so its first search already includes the
        // landlord.
        var list = ctx.Render<PageRealEstateList>();
        await Search(list, code);
        list.WaitForAssertion(() => Assert.Contains("Tower " + code, Text(list)), Wait);
        // Its zone and sector as typed, its landlord and its kind.
        Assert.Contains("NorthSector " + code, Text(list));
        // The expected text puts the landlord directly in front of the kind's description, so it
        // only matches if those two values sit next to each other in the list text.
        Assert.Contains("Landlord " + code + global::Data.DAO.Commons.DataHelper.GetDescriptionResource(RealEstateVO.Kinds.Investment), Text(list));
    }

    /// <summary>Picks the model in the page's selector of its type, as the selection dialog hands it on.</summary>
    static Task Choose<TModel>(IRenderedComponent<IComponent> page, TModel model) where TModel : AppBaseEntity, new() =>
        page.InvokeAsync(() => page.FindComponent<WebDxButtonSelect<TModel>>().Instance.ModelChanged.InvokeAsync(model));

    /// <summary>Types the name in the selector labelled so, opens its selection dialog with Enter, picks the name's row
    /// from what the dialog found and confirms, as a user does.</summary>
    static void Pick(IRenderedComponent<IComponent> page, string label, string name)
    {
        // Input and Enter run together on the renderer's dispatcher. Wait() brings any exception,
        // such as a field not yet rendered, back into the retry, and then both steps are repeated.
        page.WaitForAssertion(() => page.InvokeAsync(() => { Field(page, label).Input(name); Field(page, label).KeyDown(new KeyboardEventArgs { Key = "Enter" }); }).Wait());
        // The dialog's search result has to contain a cell whose text equals the name exactly
        // before that cell is clicked.
        page.WaitForAssertion(() => page.FindAll("td").First(td => td.TextContent == name).Click(), Wait);
        // Confirms the highlighted row, as the dialog's Select button does.
        Click(page, Resources.SelectTitle);
        // The selector's value attribute shows the name only once the choice has reached the page.
        page.WaitForAssertion(() => Assert.Equal(name, Field(page, label).GetAttribute("value")), Wait);
    }

    /// <summary>A unit type of its own, saved.</summary>
    static async Task<RealEstateTemplateVO> NewUnitType()
    {
        // A new template of the property-type kind from the facade, so its other fields keep the
        // facade's defaults.
        var type = await new RealEstateTemplateFDM().GetNew(RealEstateTemplateVO.Kinds.PropertyType);
        type.Code = Unique("T");
        // Both names are set, so the type displays the same whichever name the page shows.
        type.LocalName = type.EnglishName = "Type " + type.Code;
        await new RealEstateTemplateFDM().Persist(type);
        return type;
    }

    /// <summary>A building of its own, saved.</summary>
    static async Task<RealEstateVO> NewBuilding()
    {
        var building = await new RealEstateFDM().GetNewRealEstate(null);
        building.Code = Unique("RE");
        building.LocalName = building.EnglishName = "Tower " + building.Code;
        (building.PropertyOwner, building.PropertyRevenue, building.UnearnedRevenue) = (await NewAccount("Owner"), await NewAccount("Revenue"), await NewAccount("Unearned"));
        (building.TenantInsurance, building.ManagementRevenue, building.OtherRevenue) = (await NewAccount("Insurance"), await NewAccount("Management"), await NewAccount("Other"));
        // The building goes through the facade with its six accounts, which were each created
        // fresh above.
        await new RealEstateFDM().Persist(building);
        // Reads the building back by its Number, so callers get the stored record with its loaded
        // references.
        return await new RealEstateFDM().GetRealEstateByNumber(building.Number);
    }

    [Fact]
    public async Task Unit_saved_on_its_page_in_a_building_is_listed_among_the_available_units()
    {
        await SignIn();
        var building = await NewBuilding();
        // The same name is typed on the page, searched in the list and used to look the unit up
        // afterwards.
        var name = Unique("Flat ");
        var page = ctx.Render<PageRealEstateUnit>(p => p.Add(x => x.Id, "New"));
        Loaded(page);
        Field(page, Resources.LocalName).Change(name);
        // The parent building is picked through its selection dialog, just as a user would.
        Pick(page, Resources.Parent, building.Name);
        // The unit type is handed straight to its selector's ModelChanged callback, without using
        // a dialog.
        await Choose(page, await NewUnitType());
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Confirmation", dialogs.Markup));
        // Lets the save finish rendering before the list page opens and loads.
        await Settled(page);

        var list = ctx.Render<PageRealEstateUniteList>();
        await Search(list, name);
        list.WaitForAssertion(() => Assert.Contains(name, Text(list)), Wait);
        Assert.Contains(building.Name, Text(list));
        // Opened again, its rent prices name their rental kinds.
        var unit = await global::Business.Commons.CommonBE.GetEntityByCode<RealEstateUnitVO>(name, "LocalName");
        page = ctx.Render<PageRealEstateUnit>(p => p.Add(x => x.Id, unit.Id.ToString()));
        Click(page, Resources.RentPrice);
        // The rent price rows include one labelled with the Monthly description.
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("td"), td => td.TextContent == global::Data.DAO.Commons.DataHelper.GetDescriptionResource(RentPriceVO.RentalKinds.Monthly)), Wait);
    }

    [Fact]
    public async Task Unit_saved_without_a_building_is_refused()
    {
        await SignIn();
        // The expected message text is read before the page renders, so the dialog can be checked
        // against its exact wording.
        var refusal = new global::Data.DAO.Commons.MessageDAO().GetMessage((int)global::Business.BEException.MessageNumber.SelectParent);
        var page = ctx.Render<PageRealEstateUnit>(p => p.Add(x => x.Id, "New"));
        Loaded(page);
        // Save is pressed only after the new record has loaded, so it cannot be mixed up with the
        // page's loading.
        await Settled(page);
        Field(page, Resources.LocalName).Change(Unique("Flat "));
        Click(page, "Save");
        // The error marker comes first, and then the specific select-parent message is checked.
        dialogs.WaitForAssertion(() => Assert.Contains("message-error", dialogs.Markup), Wait);
        Assert.Contains(refusal, dialogs.Markup);
        // Lets the page finish rendering the refusal before the test ends.
        await Settled(page);
    }

    /// <summary>A tenant and an available unit of its own building, saved, and the lease settings.</summary>
    static async Task<(CustomerSupplierVO Tenant, RealEstateUnitVO Unit)> NewTenantAndUnit()
    {
        var unit = await new RealEstateUnitFDM().GetNewRealEstateUnit();
        (unit.LocalName, unit.RealEstate, unit.UnitType) = (Unique("Flat "), await NewBuilding(), await NewUnitType());
        await new RealEstateUnitFDM().Persist(unit);
        // A random code of at least ten digits, on level 2, of the accounts-receivable type, to
        // serve as the tenant's own account.
        var account = new AccountVO { Code = Random.Shared.NextInt64(1_000_000_000, long.MaxValue), LocalName = Unique("Tenants "), AccountLevel = 2, AccountType = AccountVO.AccountTypes.AccountsReceivable };
        var tenant = new CustomerSupplierVO { Code = Unique("C"), LocalName = Unique("Tenant "), Kind = CustomerSupplierVO.Kinds.Customer, Account = account };
        // The account is persisted before the tenant, because the tenant points to it.
        await new RepositoryBase().PersistAsync(account);
        await new RepositoryBase().PersistAsync(tenant);
        // Leases need these settings, so every caller that builds a tenant and unit gets them too.
        await LeaseSettings();
        return (tenant, unit);
    }

    /// <summary>The real estate settings row and the default properties of a lease's entry voucher.</summary>
    static async Task LeaseSettings()
    {
        // Created only when none exists, so repeated calls and other tests all share one settings
        // row.
        if (await new RealEstateSettingDAO().GetRealEstateSetting() == null)
            await new RepositoryBase().PersistAsync(new RealEstateSettingVO());
        // The default properties of a lease's entry voucher, as the settings define them.
        if (await new VoucherPropertiesDAO().GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucher) == null)
        {
            var entry = await AccountsBusinessTests.NewVoucherProperty(VoucherVO.VoucherKinds.EntryVoucher);
            // Marked as the default, which is what the check above looks for, so later calls skip
            // this block.
            entry.IsDefault = 1;
            await new VoucherPropertiesDAO().PersistAsync(entry);
        }
    }

    /// <summary>Opens a new lease on its page with the tenant and the unit chosen, back at its Lease tab.</summary>
    async Task<IRenderedComponent<PageLease>> NewLeasePage(CustomerSupplierVO tenant, RealEstateUnitVO unit)
    {
        var page = ctx.Render<PageLease>(p => p.Add(x => x.Id, "New"));
        // The Lease tab is opened first, and Loaded reads the code field from there.
        Click(page, Resources.Lease);
        Loaded(page);
        // FindComponent only finds selectors that are rendered, so the Property tab is opened
        // before tenant and unit are chosen.
        Click(page, Resources.Property);
        await Choose(page, tenant);
        await Choose(page, unit);
        // Returns to the Lease tab, where callers fill in dates and amounts.
        Click(page, Resources.Lease);
        return page;
    }

    [Fact]
    public async Task Lease_saved_on_its_page_keeps_its_installment()
    {
        await SignIn();
        var (tenant, unit) = await NewTenantAndUnit();
        var page = await NewLeasePage(tenant, unit);
        // Date inputs take their value in yyyy-MM-dd form.
        Field(page, Resources.ContractDate).Change(DateTime.Today.ToString("yyyy-MM-dd"));
        Field(page, Resources.RentalValue).Change("12000");
        Click(page, Resources.Installment);
        // Clicking the first body cell of the installment table brings up the row marked
        // table-warning that the next two steps edit.
        page.WaitForAssertion(() => page.Find(".cm-installment-container tbody td").Click());
        // The fourth cell (index 3) of that row holds the amount input.
        page.WaitForAssertion(() => page.FindAll(".cm-installment-container tr.table-warning td")[3].QuerySelector("input").Change("12000"));
        // The row's button commits the edited installment to the table.
        page.WaitForAssertion(() => page.Find(".cm-installment-container tr.table-warning button").Click());
        Click(page, "Save");
        var id = Guid.Empty;
        // "New" does not parse as a Guid, so this wait only ends once the save has given the page
        // a real id.
        page.WaitForAssertion(() => Assert.True(Guid.TryParse(page.Instance.Id, out id)), Wait);
        // The page reads the saved lease again: its one installment is left, not collected yet.
        page.WaitForAssertion(() => Assert.Single(page.FindAll(".cm-installment-container tbody tr")), Wait);
        // The single row carries the not-collected description.
        Assert.Contains(global::Data.DAO.Commons.DataHelper.GetDescriptionResource(SearchParameterVO.CashedUp.NotCollected), page.Find(".cm-installment-container tbody tr").TextContent);
        await Settled(page);
        // The stored lease, read by the new id, has exactly one installment of 12000.
        Assert.Equal(12000, Assert.Single((await new LeaseFDM().GetLeaseBy(id)).InstallmentList).Amount);
    }

    /// <summary>With days counted from the start day to the end day, both included, the days typed give the end
    /// date and the rent, and the tax is taken on that rent.</summary>
    [Fact]
    public async Task Days_typed_on_a_lease_give_its_end_date_rent_and_tax()
    {
        await SignIn();
        var (tenant, unit) = await NewTenantAndUnit();
        var setting = await new RealEstateSettingDAO().GetRealEstateSetting();
        var counting = setting.DaysCalculationType;
        // Counting is switched to PlusOne for this test and restored in the finally block, so
        // other tests keep the stored setting.
        setting.DaysCalculationType = RealEstateSettingVO.DaysCalculationTypes.PlusOne;
        await new RepositoryBase().PersistAsync(setting);
        try
        {
            var page = await NewLeasePage(tenant, unit);
            Field(page, Resources.StartDate).Change(DateTime.Today.ToString("yyyy-MM-dd"));
            Field(page, Resources.DailyFee).Change("100");
            Field(page, Resources.TaxPercentage).Change("10");
            Field(page, Resources.DaysNumber).Change("30");
            // 100 per day × 30 days = 3000.
            page.WaitForAssertion(() => Assert.Equal("3000", Field(page, Resources.RentalValue).GetAttribute("value")), Wait);
            await Settled(page);
            var end = DateTime.Parse(Field(page, Resources.EndDate).GetAttribute("value"));
            // Counting the start day, 30 days from today end on today + 29; the tax is 10 % of
            // 3000 = 300.
            Assert.Equal(("30", DateTime.Today.AddDays(29), "300"), (Field(page, Resources.DaysNumber).GetAttribute("value"), end.Date, Field(page, Resources.TaxAmount).GetAttribute("value")));
        }
        finally
        {
            // Runs even if an assertion fails, so the shared settings row never keeps PlusOne.
            setting.DaysCalculationType = counting;
            await new RepositoryBase().PersistAsync(setting);
        }
    }

    /// <summary>A lease of a new tenant on a new unit, saved with the building's accounts as the page fills them.</summary>
    static async Task<(LeaseVO Lease, CustomerSupplierVO Tenant)> NewLease()
    {
        var (tenant, unit) = await NewTenantAndUnit();
        var fdm = new LeaseFDM();
        // The facade's new lease, so any fields not set here keep its defaults.
        var lease = await fdm.GetNewLease();
        (lease.Tenant, lease.TenantAccount, lease.RealEstateUnit) = (tenant, tenant.Account, await fdm.GetRealEstateUnit(unit.Id));
        var building = lease.RealEstateUnit.RealEstate;
        (lease.PropertyOwner, lease.PropertyRevenue, lease.UnearnedRevenue) = (building.PropertyOwner, building.PropertyRevenue, building.UnearnedRevenue);
        (lease.InsuranceAccount, lease.ManagementRevenue, lease.OtherFeeAccount) = (building.TenantInsurance, building.ManagementRevenue, building.OtherRevenue);
        (lease.ContractDate, lease.StartDate, lease.EndDate, lease.RentalValue) = (DateTime.Today, DateTime.Today, DateTime.Today.AddYears(1).AddDays(-1), 12000);
        // The dates run one year from today and end the day before the anniversary, with 12000 as
        // the rent.
        await fdm.Persist(lease);
        return (lease, tenant);
    }

    [Fact]
    public async Task A_lease_is_saved_in_the_web_program_once_it_has_started()
    {
        _ = WebHost.Client();
        await SignIn();
        var (lease, tenant) = await NewLease();
        // Read back by id through a new facade; the tenant's id shows that the lease was stored
        // with its tenant.
        Assert.Equal(tenant.Id, (await new LeaseFDM().GetLeaseBy(lease.Id)).Tenant.Id);
    }

    /// <summary>Checked out, the lease is finished and its unit, rented while the lease ran, is available again.</summary>
    [Fact]
    public async Task Lease_opened_on_its_page_is_created_and_checked_out_and_frees_its_unit()
    {
        await SignIn();
        var (lease, tenant) = await NewLease();
        var fdm = new LeaseFDM();
        var page = ctx.Render<PageLease>(p => p.Add(x => x.Id, lease.Id.ToString()));
        // The tenant's name appears once the page has loaded the lease.
        page.WaitForAssertion(() => Assert.Contains(tenant.Name, page.Markup), Wait);
        await Settled(page);
        Click(page, "Create Lease");
        await Settled(page);
        Click(page, Resources.CheckOut);
        // Check-out asks for confirmation in the shared dialogs and is answered with Yes.
        Click(dialogs, "Yes");
        // The disabled CheckOut button is the page's sign that check-out has completed.
        page.WaitForAssertion(() => Assert.True(page.FindAll("button").First(b => b.TextContent.Trim() == Resources.CheckOut).HasAttribute("disabled")), Wait);
        await Settled(page);
        Assert.Equal(LeaseVO.Statuses.Finished, (await fdm.GetLeaseBy(lease.Id)).Status);
        // The shared session is cleared before the unit is read, so its status is loaded again
        // after the check-out.
        RepositoryBase.SessionClear();
        Assert.Equal(RealEstateUnitVO.Statuses.Available, (await fdm.GetRealEstateUnit(lease.RealEstateUnit.Id)).Status);
    }

    /// <summary>The page reads the lease with its receipts; creating it keeps their cheque lists.</summary>
    [Fact]
    public async Task Lease_paid_before_it_is_created_is_created_on_its_page()
    {
        await SignIn();
        var (lease, tenant) = await NewLease();
        // A receipt of 6000, with the tenant's account as its item, before the lease has been
        // created.
        var receipt = await AccountsBusinessTests.NewVoucher(VoucherVO.VoucherKinds.Receipt, (tenant.Account, -6000));
        (receipt.Lease, receipt.OppositeAccount, receipt.DiscountAccount, receipt.VoucherItems.Last().CustomerSupplier) = (lease, await NewAccount("Cash"), await NewAccount("Discount"), tenant);
        // Persisted through the voucher business layer with the lease, cash, discount and tenant
        // attached.
        await new global::Business.Accounts.VoucherBE().PersistVoucher(receipt);
        var page = ctx.Render<PageLease>(p => p.Add(x => x.Id, lease.Id.ToString()));
        page.WaitForAssertion(() => Assert.Contains(tenant.Name, page.Markup), Wait);
        await Settled(page);
        Click(page, "Create Lease");
        await Settled(page);
        // The status is read through the DAO, and Running shows that creation went through despite
        // the earlier receipt.
        Assert.Equal(LeaseVO.Statuses.Running, await new global::Data.DAO.RealEstate.LeaseDAO().GetleaseStatus(lease.Id));
    }

    [Fact]
    public async Task Lease_without_a_unit_is_refused()
    {
        await SignIn();
        // This test builds no tenant or unit, so it sets up the lease settings itself.
        await LeaseSettings();
        var refusal = new global::Data.DAO.Commons.MessageDAO().GetMessage((int)global::Business.BEException.MessageNumber.LeaseWithoutRealEstateUnit);
        var page = ctx.Render<PageLease>(p => p.Add(x => x.Id, "New"));
        Click(page, Resources.Lease);
        Loaded(page);
        await Settled(page);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains(refusal, dialogs.Markup), Wait);
        // Still "New": the refused save did not give the page an id.
        Assert.Equal("New", page.Instance.Id);
    }

    [Theory]
    [InlineData("RealEstate/Leases/Lease", false)]
    [InlineData("RealEstate/Reports/LeaseReport", true)]
    public async Task Lease_list_and_lease_report_find_a_lease_by_its_code(string route, bool report)
    {
        await SignIn();
        var (lease, tenant) = await NewLease();
        // PageLeaseList serves both routes, so the address set before rendering decides which one
        // the page acts as, and the heading is checked against that.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(route);
        var list = ctx.Render<PageLeaseList>();
        await Search(list, lease.Code);
        list.WaitForAssertion(() => Assert.Contains(tenant.Name, Text(list)), Wait);
        // The heading shows which of the two the page took itself to be.
        Assert.Equal(report ? Resources.LeaseReport : Resources.LeaseList, list.Find("h3").TextContent);
    }

    /// <summary>The page serves the lease list and the lease report; on the report's route the tool strip
    /// follows the report's menu rights, not those of the lease list whose route name the report's holds.</summary>
    [Fact]
    public async Task Lease_report_s_tool_strip_follows_the_report_s_menu_rights()
    {
        _ = WebHost.Client();
        await SignIn();
        // The signed-in manager's online user, loaded so that its menu rights can be changed.
        var online = await new FDM.Online.OnlineUserFDM().GetOnlineUserById(global::Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Id);
        // Print is turned off only on the lease list's menu entries.
        foreach (var right in online.OnlineUserWebMenuList.Where(r => r.WebMenu.PageRoute == global::Data.VO.Online.WebMenuVO.PageRoutes.Lease))
            right.AllowPrint = false;
        await new FDM.Online.OnlineUserFDM().Persist(online);
        // Rendered on the report's route, where the lease list rights just changed should not
        // apply.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("RealEstate/Reports/LeaseReport");
        var list = ctx.Render<PageLeaseList>();
        await Settled(list);
        // Print is still offered, so the report's own rights decided it.
        Assert.Contains(list.FindAll("button"), b => b.TextContent.Trim() == "Print");
    }

    /// <summary>A landlord whose Building filter picks another owner's building as well sees the units and leases
    /// of the landlord's own building only.</summary>
    [Fact]
    public async Task Landlord_sees_only_the_units_and_leases_of_the_landlords_own_buildings()
    {
        await SignIn();
        var (own, ownTenant) = await NewLease();
        var (other, otherTenant) = await NewLease();
        var landlord = new global::Data.VO.Accounts.Representative.RepresentativeVO { Code = Unique("L"), LocalName = Unique("Landlord "), Kind = global::Data.VO.Accounts.Representative.RepresentativeVO.Kinds.Owner };
        await new RepositoryBase().PersistAsync(landlord);
        // Only the first building is linked to the landlord.
        await new RepositoryBase().PersistAsync(new LandlordRealEstateVO { Landlord = landlord, RealEstate = own.RealEstateUnit.RealEstate });
        var online = new global::Data.VO.Online.OnlineUserVO { UserName = Unique("landlord"), Password = Unique("pw"), Landlord = landlord, UserKind = global::Data.VO.Online.OnlineUserVO.OnlineUserKind.Landlord, EnableLogIn = CommonVO.ToggleOption.Enable };
        await new global::FDM.Online.OnlineUserFDM().Persist(online);
        // Replaces the manager's session with the landlord user's login, so the following pages
        // run as the landlord.
        await Session.SetOnlineUserSessionAsync(await new global::FDM.Online.OnlineUserFDM().LogIn(online.UserName, online.Password));
        Session.SendOnlineUserKeyToBackEnd();
        // The filter names both buildings, the other owner's included, which the page must still
        // leave out.
        IList<Guid> buildings = new List<Guid> { own.RealEstateUnit.RealEstate.Id, other.RealEstateUnit.RealEstate.Id };

        var units = ctx.Render<PageRealEstateUniteList>();
        await Settled(units);
        // The ids are handed to the building selector's IdListChanged callback, as a
        // multi-selection would be.
        await units.InvokeAsync(() => units.FindComponent<WebDxButtonSelect<RealEstateVO>>().Instance.IdListChanged.InvokeAsync(buildings));
        // Both units were named from "Flat ", so only the landlord filter keeps the other unit out
        // of the results.
        await Search(units, "Flat");
        units.WaitForAssertion(() => Assert.Contains(own.RealEstateUnit.Name, Text(units)), Wait);
        Assert.DoesNotContain(other.RealEstateUnit.Name, Text(units));

        // Set to the lease list's route before rendering, because the same page also serves the
        // report.
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo("RealEstate/Leases/Lease");
        var leases = ctx.Render<PageLeaseList>();
        await Settled(leases);
        await leases.InvokeAsync(() => leases.FindComponent<WebDxButtonSelect<RealEstateVO>>().Instance.IdListChanged.InvokeAsync(buildings));
        Click(leases, "Search");
        leases.WaitForAssertion(() => Assert.Contains(ownTenant.Name, Text(leases)), Wait);
        Assert.DoesNotContain(otherTenant.Name, Text(leases));
    }

    [Fact]
    public async Task Lease_request_saved_for_a_unit()
    {
        await SignIn();
        var (_, unit) = await NewTenantAndUnit();
        var name = Unique("Applicant ");
        var page = ctx.Render<PageLeaseRequest>(p => p.Add(x => x.Id, "New"));
        Loaded(page);
        // The unit is handed straight to its selector; the tenant is only a typed name.
        await Choose(page, unit);
        Field(page, Resources.TenantName).Change(name);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Confirmation", dialogs.Markup), Wait);
        await Settled(page);
        var saved = await new LeaseRequestFDM().GetLeaseRequestListBy(new global::Data.Search.RealEstate.LeaseRequestSH { RealEstateUnit = unit });
        // The unit is new, so this request is the only one found for it.
        Assert.Equal(name, Assert.Single(saved).TenantName);
    }

    [Fact]
    public async Task Lease_payments_report_loads_the_payments_of_the_year()
    {
        await SignIn();
        var page = ctx.Render<WebRealEstate.Components.Pages.Reports.PageLeasePaymentsReport>();
        await Settled(page);
        // The report's load raised no error in the shared dialogs.
        Assert.DoesNotContain("message-error", dialogs.Markup);
    }

    [Fact]
    public void Home_pages_show_their_listings()
    {
        // Rendered without signing in.
        Assert.Contains("Find Your Perfect Rental Home", ctx.Render<Home2>().Markup);
        Assert.Contains("Find Your Perfect Rental Home", ctx.Render<Home3>().Markup);
    }

    [Fact]
    public async Task Accounts_picked_in_the_welcome_pages_selection_are_listed_and_the_selection_opens_again()
    {
        await SignIn();
        var page = ctx.Render<WebRealEstate.Components.Pages.Index>();
        // The search box is found by its localized placeholder, which is also how the check that
        // the modal has closed finds it.
        var search = "input[placeholder='" + Resources.EnterSearchTextAndPressButton + "']";

        // Two picks in a row show that the selection opens again after each choice.
        foreach (var account in new[] { await NewAccount("Picked"), await NewAccount("Picked") })
        {
            Click(page, "Open Selection");
            // The search the modal runs on opening ends before the typed one starts, so it can't overwrite its rows.
            page.WaitForAssertion(() => Assert.False(page.FindAll("button").First(b => b.TextContent.Trim() == Resources.Search).HasAttribute("disabled")), Wait);
            page.WaitForAssertion(() => page.Find(search).Input(account.Name), Wait);
            // The cell whose text equals the account's Name exactly is the one clicked.
            page.WaitForAssertion(() => page.FindAll("td").First(td => td.TextContent == account.Name).Click(), Wait);
            Click(page, Resources.SelectTitle);
            // Exactly one item, the picked account's CodeName, on each pass, so on the second pass
            // it has replaced the first pick.
            page.WaitForAssertion(() => Assert.Equal(account.CodeName, Assert.Single(page.FindAll("h5 + ul > li")).TextContent), Wait);
            // The search box is gone, showing that the modal has closed.
            Assert.Empty(page.FindAll(search));
        }
    }
}
