/*
 * Drives the HR pages in a bUnit test context against the tests' database. The constructor signs a
 * fresh user in and renders the shared dialogs once, and every test reads save confirmations and
 * errors from those dialogs. Records are seeded straight through repositories or business classes.
 * Pages are then rendered, filled through their fields, selectors and buttons, and saved. Each
 * test checks the outcome either in the stored rows or by searching the list pages until the
 * expected text shows. Private page members are reached by reflection where no markup path exists:
 * a selector's selection handler and a page's loaded lists.
 */
using AngleSharp.Dom;
using Bunit;
using Data;
using Data.Localization;
using Data.VO.Commons;
using Data.VO.HR;
using Data.DAO;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using System.Reflection;
using WebHR.Components.Pages.Attendance;
using WebHR.Components.Pages.Attendance.Reports;
using WebHR.Components.Pages.Common;
using WebHR.Components.Pages.Salary;
using WebHR.Components.Pages.Vacation;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using WebCommon.Components.Layout;
using WebCommon.Controls;
using WebHR.Components.Pages;
using static Tests.Business.BusinessSession;

namespace Tests.Web.HR;

/// <summary>The HR pages as the web program runs them: its services, a visitor's session in which a
/// manager of its own has signed in, the shared dialogs the layout hosts, the tests' database.</summary>
[Collection("Database")]
public class HRPagesTests : WebPageTests
{
    /// <summary>
    /// The rendered layout dialogs; Confirmed and the error check in the employee test wait on its
    /// markup, not the page's.
    /// </summary>
    readonly IRenderedComponent<CommonComponents> dialogs;

    /// <summary>
    /// Steps run in this order, blocking on each task because a constructor cannot await: logging,
    /// a new user, a new request, the sign-in, and last the dialogs, rendered once the session is
    /// signed in.
    /// </summary>
    public HRPagesTests()
    {
        // Registers the logging services in the bUnit service collection, so ILogger dependencies
        // of the rendered components resolve.
        ctx.Services.AddLogging();
        NewUser().GetAwaiter().GetResult();
        NewRequest();
        LogIn().GetAwaiter().GetResult();
        dialogs = Dialogs();
    }

    /// <summary>Opens the page until its record is loaded (its code shown), as Open does.</summary>
    IRenderedComponent<IComponent> Open<T>(Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent =>
        (IRenderedComponent<IComponent>)Open<T>(page => Assert.NotEmpty(Field(page, Resources.Code).GetAttribute("value")), parameters);

    /// <summary>
    /// Clicks the first button whose trimmed text equals the caption; First throws if the page
    /// shows no such button.
    /// </summary>
    static void Click(IRenderedComponent<IComponent> page, string text) =>
        page.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    /// <summary>Picks the model in the selector captioned with the label, as its selection dialog hands it on.</summary>
    static Task Choose<T>(IRenderedComponent<IComponent> page, string label, T model) where T : AppBaseEntity, new() =>
        page.InvokeAsync(() => (Task)typeof(WebDxButtonSelect<T>).GetMethod("OnSingleSelection", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(page.FindComponents<WebDxButtonSelect<T>>().First(s => s.Instance.LabelText == label).Instance, [model]));

    /// <summary>Searches the list or report for the employee's rows, as a user filters it, and waits for the text.</summary>
    void Lists<T>(EmployeeVO employee, string text, Action<ComponentParameterCollectionBuilder<T>> parameters = null) where T : IComponent
    {
        // Renders the page with or without parameters, typed as IComponent so the shared helpers
        // (Click, Text, Choose) accept it.
        var list = (IRenderedComponent<IComponent>)(parameters == null ? ctx.Render<T>() : ctx.Render<T>(parameters));
        // The page's own first search ends with a render of its own; the filter is set after it (a page
        // without a first search renders once).
        try { list.WaitForState(() => list.RenderCount > 1, TimeSpan.FromSeconds(3)); }
        catch (Bunit.Extensions.WaitForHelpers.WaitForFailedException) { }
        // A report whose search card stays closed (its tool strip only) searches all employees.
        if (list.FindComponents<WebDxButtonSelect<EmployeeVO>>().Any(s => s.Instance.LabelText == Resources.Employee))
            list.WaitForAssertion(() => Choose(list, Resources.Employee, employee).Wait());
        // The lists search on Search or on Refresh, as each page handles it; a search that met another
        // command of the session still in progress is searched again.
        for (var attempt = 0; ; attempt++)
        {
            // Clicks every one of Search and Refresh the page shows; a page with neither is only
            // waited on.
            foreach (var button in new[] { "Search", "Refresh" }.Where(t => list.FindAll("button").Any(b => b.TextContent.Trim() == t)))
                Click(list, button);
            // Waits up to four seconds for the text; attempts 0 to 3 swallow a failure and search
            // again, and the fifth failure propagates and fails the test.
            try { list.WaitForAssertion(() => Assert.Contains(text, Text(list)), TimeSpan.FromSeconds(4)); return; }
            catch when (attempt < 4) { }
        }
    }

    /// <summary>Waits for the page's confirmation; fails with the message the page showed instead.</summary>
    void Confirmed() => dialogs.WaitForAssertion(() => Assert.True(dialogs.Markup.Contains("Confirmation"), System.Text.RegularExpressions.Regex.Replace(dialogs.Markup, "<style.*?</style>|<[^>]+>", " ", System.Text.RegularExpressions.RegexOptions.Singleline)));

    /// <summary>
    /// Numbers are drawn from 100000 up, and code and ID derive from them: number 123456 gives Code
    /// "HR123456" and EmployeeID "ID123456". The names go through Unique, and the employee is
    /// persisted with a plain RepositoryBase before it is returned.
    /// </summary>
    static async Task<EmployeeVO> NewEmployee(DateTime joined)
    {
        var number = Random.Shared.Next(100_000, int.MaxValue);
        var employee = new EmployeeVO { Number = number, Code = "HR" + number, EmployeeID = "ID" + number, LocalName = Unique("Employee "), EnglishName = Unique("Employee "), JoiningDate = joined };
        await new RepositoryBase().PersistAsync(employee);
        return employee;
    }

    /// <summary>
    /// A department is an HRDictionaryVO whose EntityKind is Department, persisted through
    /// HRDictionaryDAO; its code and both names go through Unique.
    /// </summary>
    static async Task<HRDictionaryVO> NewDepartment()
    {
        var department = new HRDictionaryVO { EntityKind = HRDictionaryVO.EntityKinds.Department, Code = Unique("D"), LocalName = Unique("Department "), EnglishName = Unique("Department ") };
        await new global::Data.DAO.HR.HRDictionaryDAO().PersistAsync(department);
        return department;
    }

    [Fact]
    public async Task Employee_without_a_name_is_refused_and_with_its_name_is_saved()
    {
        // Opening without parameters waits until the new record's code is filled in, per the Open
        // helper above.
        var page = Open<PageEmployee>();
        var code = Unique("E");
        // The department is chosen before the save, so the refusal that follows can only come from
        // the missing names.
        await Choose(page, Resources.Department, await NewDepartment());
        Field(page, Resources.Code).Change(code);
        Click(page, "Save");
        dialogs.WaitForAssertion(() => Assert.Contains("Error", dialogs.Markup));
        // The refused save left no employee under that code, looked up with all statuses included.
        Assert.Empty(await new FDM.HR.EmployeeFDM().GetEmployeeListBy(code, null, EmployeeVO.EmployeeStatuses.All));

        // Filling both names and saving again succeeds, and the stored employee then carries the
        // English name typed.
        Field(page, Resources.LocalName).Change("Employee " + code);
        Field(page, Resources.EnglishName).Change("Employee " + code);
        Click(page, "Save");
        Confirmed();
        Assert.Equal("Employee " + code, (await new FDM.HR.EmployeeFDM().GetEmployeeListBy(code, null, EmployeeVO.EmployeeStatuses.All)).Single().EnglishName);
    }

    [Fact]
    public async Task Employee_card_s_last_and_first_buttons_show_the_last_and_first_employee_at_their_address()
    {
        // Two employees with the same joining date, made only so that first and last are read back
        // through EmployeeFDM, not assumed.
        var (one, two) = (await NewEmployee(new DateTime(2030, 1, 1)), await NewEmployee(new DateTime(2030, 1, 1)));
        var fdm = new FDM.HR.EmployeeFDM();
        var (first, last) = (await fdm.GetEmployeeFirst(), await fdm.GetEmployeeLast());
        // The card opens on whichever of the two has the lower Number, passed as the Id parameter
        // in string form.
        var page = Open<PageEmployee>(p => p.Add(x => x.Id, (one.Number < two.Number ? one : two).Id.ToString()));
        // Fast-forward is expected to show the last employee and fast-backward the first, each
        // checked in the code field and in the address.
        foreach (var (icon, shown) in new[] { ("fa-forward-fast", last), ("fa-backward-fast", first) })
        {
            page.FindAll("button").First(b => b.InnerHtml.Contains(icon)).Click();
            page.WaitForAssertion(() => Assert.Equal(shown.Code, Field(page, Resources.Code).GetAttribute("value")));
            // The address check reads the first argument of the latest updateUrl call recorded by
            // the JS interop.
            Assert.Equal("/HR/Employee/" + shown.Id, ctx.JSInterop.Invocations["updateUrl"].Last().Arguments[0]);
        }
    }

    [Fact]
    public async Task Salary_element_and_once_off_allowance_saved_on_their_pages_are_listed_under_their_employee()
    {
        var employee = await NewEmployee(new DateTime(2030, 1, 1));
        // Id "New" opens an empty salary element; choosing the employee alone is enough for the
        // save to be confirmed.
        var page = Open<PageSalaryElement>(p => p.Add(x => x.Id, "New"));
        await Choose(page, Resources.Employee, employee);
        Click(page, "Save");
        Confirmed();
        // The element list must show the employee's name after a search filtered to that employee.
        Lists<PageSalaryElementList>(employee, employee.Name);

        // A once-off allowance of the employee, saved as the page's save does, opens on its page and is listed.
        var fdm = new FDM.HR.Salaray.SalaryOnceOffFDM();
        // GetNewSalaryOnceOff yields a new allowance entry; the test then adds one item of 250 for
        // a freshly stored once-off allowance element and persists it through the FDM.
        var onceOff = await fdm.GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance);
        var element = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("Bonus "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance };
        await new RepositoryBase().PersistAsync(element);
        onceOff.Note = Unique("Bonus ");
        onceOff.SalaryOnceOffItems.Add(new SalaryOnceOffItemVO { SalaryOnceOff = onceOff, Employee = employee, Element = element, Amount = 250 });
        await fdm.Persist(onceOff);
        var kind = SalaryOnceOffVO.Kinds.OnceOffAllowance.ToString();
        // PageMode is the kind's enum name, here "OnceOffAllowance"; the page is shown loaded once
        // its note appears in the markup.
        page = ctx.Render<PageSalaryOnceOff>(p => p.Add(x => x.Id, onceOff.Id.ToString()).Add(x => x.PageMode, kind));
        page.WaitForAssertion(() => Assert.Contains(onceOff.Note, page.Markup));
        Lists<PageSalaryOnceOffList>(employee, onceOff.Note, p => p.Add(x => x.PageMode, kind));
    }

    [Fact]
    public async Task Once_off_deduction_s_last_and_next_buttons_keep_to_deductions_where_an_allowance_has_the_next_number()
    {
        // Numbers are given per kind: two deductions, then an allowance with the number after them.
        var fdm = new FDM.HR.Salaray.SalaryOnceOffFDM();
        // Takes the larger of the two kinds' next numbers. If allowances would next get 40 and
        // deductions 37, the deductions become 40 and 41 and the allowance 42, so the allowance
        // holds the number right after the last deduction.
        var number = Math.Max((await fdm.GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance)).Number, (await fdm.GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds.OnceOffDeduction)).Number);
        var entries = new List<SalaryOnceOffVO>();
        foreach (var (kind, offset) in new[] { (SalaryOnceOffVO.Kinds.OnceOffDeduction, 0), (SalaryOnceOffVO.Kinds.OnceOffDeduction, 1), (SalaryOnceOffVO.Kinds.OnceOffAllowance, 2) })
        {
            entries.Add(new SalaryOnceOffVO { Kind = kind, Number = number + offset, Code = (number + offset).ToString(), Note = Unique("Entry ") });
            await new RepositoryBase().PersistAsync(entries[^1]);
        }
        // The page opens on the first deduction in deduction mode, so its navigation must skip the
        // allowance that holds the next number.
        var page = ctx.Render<PageSalaryOnceOff>(p => p.Add(x => x.Id, entries[0].Id.ToString()).Add(x => x.PageMode, SalaryOnceOffVO.Kinds.OnceOffDeduction.ToString()));
        page.WaitForAssertion(() => Assert.Contains(entries[0].Note, page.Markup));
        // Clicks inside the renderer's dispatcher and awaits the click's handler, so the page has
        // moved before the next assertion.
        Task Press(string icon) => page.InvokeAsync(() => page.FindAll("button").First(b => b.InnerHtml.Contains(icon)).ClickAsync(new()));
        await Press("fa-forward-fast");
        page.WaitForAssertion(() => Assert.Contains(entries[1].Note, page.Markup));
        // No deduction follows the last one: the page stays on it.
        await Press("fa-forward-step");
        // After next-step the last deduction is still shown and the allowance's note is absent.
        Assert.Equal((true, false), (page.Markup.Contains(entries[1].Note), page.Markup.Contains(entries[2].Note)));
    }

    [Fact]
    public async Task Once_off_lists_of_two_kinds_open_at_once_each_make_new_entries_of_their_own_kind()
    {
        // Renders a once-off list in the given kind's mode; both lists stay rendered together in
        // the same context.
        IRenderedComponent<PageSalaryOnceOffList> List(SalaryOnceOffVO.Kinds kind) => ctx.Render<PageSalaryOnceOffList>(p => p.Add(x => x.PageMode, kind.ToString()));
        var allowances = List(SalaryOnceOffVO.Kinds.OnceOffAllowance);
        List(SalaryOnceOffVO.Kinds.OnceOffDeduction);
        // New pressed on the allowance list, with the deduction list also open, must still
        // navigate to the allowance kind's new-entry address.
        await allowances.InvokeAsync(() => allowances.FindAll("button").First(b => b.TextContent.Trim() == "New").Click());
        Assert.EndsWith("/HR/Salary/SalaryOnceOff/OnceOffAllowance/New", Navigation.Uri);
    }

    [Fact]
    public async Task Once_off_allowance_rows_picked_in_its_grid_are_saved_one_with_its_equation_s_amount()
    {
        // The second employee gets a salary element whose basic allowance is 3000; the first has
        // none.
        var (first, second) = (await NewEmployee(new DateTime(2030, 1, 1)), await NewEmployee(new DateTime(2030, 1, 1)));
        var basic = new HRDictionaryVO { Code = Unique("B"), LocalName = Unique("Basic "), EnglishName = Unique("Basic"), EntityKind = HRDictionaryVO.EntityKinds.Allowance, Amount = 3000 };
        var bonus = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("Bonus "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance, Amount = 250 };
        var overtime = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("Overtime "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance };
        // The equation names the basic element by its English name in brackets: 3000 / 30 gives
        // 100 for the second employee.
        var dayRate = new OnceOffCalculationSettingVO { Code = Unique("F"), LocalName = Unique("Day rate "), Element = overtime, MathEquation = $"[{basic.EnglishName}] / 30" };
        var salary = new SalaryElementVO { Number = second.Number, Code = Unique("S"), Employee = second };
        salary.SalaryElementItems.Add(new SalaryElementItemVO { SalaryElement = salary, Element = basic, Amount = basic.Amount });
        // All five entities are persisted in dependency order, elements before the setting and
        // salary that refer to them.
        foreach (var entity in new AppBaseEntity[] { basic, bonus, overtime, dayRate, salary }) await new RepositoryBase().PersistAsync(entity);

        // The page is opened again where its employee or equation list met another load on the shared session and stayed empty.
        System.Collections.IList List(PageSalaryOnceOff shown, string name) => (System.Collections.IList)typeof(PageSalaryOnceOff).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(shown)!;
        // The page counts as opened only once its private AvailableEmployees and
        // AvailableCalculations lists, read by reflection, are both non-empty.
        var page = (IRenderedComponent<IComponent>)Open<PageSalaryOnceOff>(p => Assert.All(new[] { "AvailableEmployees", "AvailableCalculations" }, name => Assert.NotEmpty(List(p.Instance, name))),
            p => p.Add(x => x.Id, "New").Add(x => x.PageMode, SalaryOnceOffVO.Kinds.OnceOffAllowance.ToString()));
        // The Items button is clicked inside the dispatcher to show the grid of elements.
        await page.InvokeAsync(() => Click(page, Resources.Items));
        // A row's cell, clicked, shows its picker; the item is picked by the name it shows.
        IElement Cell(HRDictionaryVO element, int column) => page.FindAll("tr").First(r => r.Children.Any(td => td.TextContent == element.Name)).Children[column];
        // The grid shows twenty rows a page, and a database of earlier runs holds more elements: as a user
        // does, the pager is turned from the first page until the element's row is shown.
        IElement Arrow(string text) => page.FindAll("button").FirstOrDefault(b => b.TextContent == text);
        // First pages back with ‹ until the pager reads "‹1 / ", then turns forward at most 100
        // times until a cell shows the element's name.
        void Show(HRDictionaryVO element)
        {
            while (Arrow("‹") is { } back && !back.ParentElement!.TextContent.StartsWith("‹1 / ")) page.InvokeAsync(() => back.Click()).Wait();
            for (var turns = 0; turns < 100 && !page.FindAll("td").Any(td => td.TextContent == element.Name); turns++) page.InvokeAsync(() => Arrow("›")!.Click()).Wait();
        }
        // Column 2 holds the employee picker and column 3 the equation picker; the cell is clicked
        // first so its select appears.
        void Pick(HRDictionaryVO element, int column, string name)
        {
            Show(element);
            page.InvokeAsync(() => Cell(element, column).Click()).Wait();
            // The option is found by the text it shows and the select is changed to that option's
            // value attribute.
            page.InvokeAsync(() => Cell(element, column).QuerySelector("select")!.Change(Cell(element, column).QuerySelectorAll("option").First(o => o.TextContent == name).GetAttribute("value"))).Wait();
        }
        // The bonus row takes the first employee with no equation, so its amount stays the
        // element's 250.
        Pick(bonus, 2, first.Name);
        Pick(overtime, 2, second.Name);
        // Choosing the day-rate equation for the overtime row makes the grid compute 3000 / 30,
        // shown as "100.00".
        Pick(overtime, 3, dayRate.Name);
        page.WaitForAssertion(() => Assert.Contains(page.FindAll("td"), td => td.TextContent == "100.00"));
        Click(page, "Save");
        Confirmed();

        // Reads back the saved items of both employees in one session query.
        var items = await new RepositoryBase().ExecuteWithSessionAsync(s => s.QueryOver<SalaryOnceOffItemVO>().Where(i => i.Employee.Id == first.Id || i.Employee.Id == second.Id).ListAsync());
        Assert.Equal(250, items.Single(i => i.Employee.Id == first.Id).Amount);
        // Exactly one item per employee: 250 from the element's amount and 100 from the equation.
        Assert.Equal(100, items.Single(i => i.Employee.Id == second.Id).Amount);
    }

    [Fact]
    public async Task End_of_service_saved_on_its_page_is_listed()
    {
        // Joined two years ago, so the service ending three days ago spans a span of working days
        // the gratuity equation can use.
        var employee = await NewEmployee(DateTime.Today.AddYears(-2));
        var element = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("End of service "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance };
        // The equation refers to a working-days variable of the end-of-service calculation, scaled
        // by 21 per 365 days.
        var formula = new OnceOffCalculationSettingVO { Code = Unique("F"), LocalName = Unique("Gratuity "), Element = element, MathEquation = "[Working Days (End Of Service)] / 365 * 21" };
        await new RepositoryBase().PersistAsync(element);
        await new RepositoryBase().PersistAsync(formula);
        // As two overlapping loads marked read-only leave the page's session (the later one restores the flag the first set).
        RepositoryBase.SessionClear();
        RepositoryBase.Session.DefaultReadOnly = true;
        var page = Open<PageEndOfService>(p => p.Add(x => x.Id, "New"));
        var end = DateTime.Today.AddDays(-3);
        // The date input takes the ISO form yyyy-MM-dd.
        Field(page, Resources.ServiceEndDate).Change(end.ToString("yyyy-MM-dd"));
        await Choose(page, Resources.Employee, employee);
        // The calculation setting is picked in the selector captioned Status.
        await Choose(page, Resources.Status, formula);
        Click(page, "Save");
        Confirmed();
        // The saved end of service must appear in its list under the employee's code.
        Lists<PageEndOfServiceList>(employee, employee.Code);
        // The employee keeps the end date, and the allowance made for it names the employee.
        Assert.Equal(end, await new global::Data.DAO.HR.SalaryCalculationDAO().getEmployeeServiceEndDate(employee.Id));
        // The save also made one once-off item for the employee, whose entry's note ends with "for
        // the employee" and the employee's name.
        var item = await new RepositoryBase().ExecuteWithSessionAsync(s => s.QueryOver<SalaryOnceOffItemVO>().Where(i => i.Employee.Id == employee.Id).SingleOrDefaultAsync());
        Assert.EndsWith("for the employee " + employee.Name, item.SalaryOnceOff.Note);
    }

    [Fact]
    public async Task Vacation_saved_on_its_page()
    {
        // The vacation page opens on a new record, waited on until its code field is filled.
        var page = Open<PageVacation>();
        var name = Unique("Annual ");
        Field(page, Resources.LocalName).Change(name);
        // Days are typed as text; the stored vacation must read back VacationDays 30 under the
        // typed local name.
        Field(page, Resources.Days).Change("30");
        Click(page, "Save");
        Confirmed();
        Assert.Contains(await new global::Data.DAO.HR.Vacation.VacationDAO().GetBy(), v => v.LocalName == name && v.VacationDays == 30);
    }

    [Fact]
    public async Task Vacation_accrual_and_order_of_an_employee_are_listed()
    {
        var employee = await NewEmployee(DateTime.Today.AddYears(-1));
        // A one-year calendar-day vacation of 30 days, calculated, for an employee who joined a
        // year ago.
        var vacation = new VacationVO { Number = employee.Number, Code = "V" + employee.Number, LocalName = Unique("Annual "), VacationDays = 30, ForYears = 1,
            VacationKind = VacationVO.VacationKinds.CalendarDay, CalculationKind = VacationVO.CalculationKinds.Calculation };
        await new RepositoryBase().PersistAsync(vacation);
        var accruals = new global::Business.HR.Vacation.VacationEmployeeBE();
        // The accrual runs up to today through VacationEmployeeBE: calculated first, then
        // persisted.
        var accrual = await accruals.GetNewVacationCalculation();
        (accrual.Employee, accrual.Vacation, accrual.CalculateTo) = (employee, vacation, DateTime.Today);
        await accruals.CalculateVacationEmployee(accrual);
        await accruals.Persist(accrual);
        var orders = new global::Business.HR.Vacation.VacationOrderBE();
        var order = await orders.GetNewVacationOrder();
        (order.Employee, order.Vacation, order.FromDate, order.ToDate) = (employee, vacation, DateTime.Today.AddDays(7), DateTime.Today.AddDays(9));
        await orders.VacationOrderCalculataion(order);
        await orders.Persist(order);

        // Both the accrual list and the order list must show the employee's code after a filtered
        // search.
        Lists<PageVacationCalculationList>(employee, employee.Code);
        Lists<PageVacationOrderList>(employee, employee.Code);
    }

    [Fact]
    public async Task Attendance_timesheet_and_monthly_salary_reports_search()
    {
        // The employee joins in 2030, so these searches are only checked for their captions
        // (count, employee code, employee) appearing, not for rows.
        var employee = await NewEmployee(new DateTime(2030, 1, 1));
        Lists<PageTimeSheetEmployeeList>(employee, Resources.Count);
        Lists<PageAttendanceEmployeeReport>(employee, Resources.EmployeeCode);
        Lists<PageAttendanceShiftEmployeeList>(employee, Resources.Employee);
        Lists<PageSalaryMonthlyReport>(employee, Resources.Employee);
    }
}
