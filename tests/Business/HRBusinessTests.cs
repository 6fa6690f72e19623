/*
 * Exercises the HR business classes against the shared database: vacation accrual and orders,
 * salary calculation across a mid-month salary change with unpaid leave, salary element versions
 * and Excel import, once-off allowances and deductions from attendance logs, attendance year
 * periods, end-of-service amounts, document import, and the employee request grid. Most tests
 * start from EmployeeWithVacation, which saves a new employee with a calendar-day vacation of 30
 * days a year. Supporting records are saved directly through RepositoryBase, while the calls under
 * test go through the business classes. After each save a test clears the session, so its checks
 * read stored values.
 */
using Business;
using Business.HR.Attendance;
using Business.HR.HRCommon;
using Business.HR.Salary;
using Business.HR.Vacation;
using Data.VO.HR.HRCommon;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.HR;
using Data.DAO.HR.Attendance;
using Data.DAO.HR.HRCommon;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

/// <summary>
/// The Database collection keeps these tests from running in parallel with others that use the same
/// database and static session state.
/// </summary>
[Collection("Database")]
public class HRBusinessTests
{
    /// <summary>An employee who joined on the date given, and a calendar-day vacation of 30 days a year.</summary>
    static async Task<(EmployeeVO Employee, VacationVO Vacation)> EmployeeWithVacation(DateTime joined)
    {
        // One random number feeds the employee's number, code and ID and the vacation's number and
        // code, so each run's records are distinct.
        var number = Random.Shared.Next(100_000, int.MaxValue);
        var employee = new EmployeeVO { Number = number, Code = "HR" + number, EmployeeID = "ID" + number, LocalName = Unique("Employee "), EnglishName = Unique("Employee "), JoiningDate = joined };
        // Thirty calendar days for each year of service, which Accrue turns into days earned up to
        // a date.
        var vacation = new VacationVO { Number = number, Code = "V" + number, LocalName = Unique("Annual "), VacationDays = 30, ForYears = 1,
            VacationKind = VacationVO.VacationKinds.CalendarDay, CalculationKind = VacationVO.CalculationKinds.Calculation };
        // Employee and vacation are saved directly through RepositoryBase rather than through
        // business classes.
        await new RepositoryBase().PersistAsync(employee);
        await new RepositoryBase().PersistAsync(vacation);
        return (employee, vacation);
    }

    /// <summary>The vacation days the employee has earned up to the date, calculated and saved as the accrual screen does.</summary>
    static async Task<VacationEmployeeVO> Accrue(EmployeeVO employee, VacationVO vacation, DateTime to)
    {
        var be = new VacationEmployeeBE();
        // The accrual starts from the new object the business class builds, then gets the
        // employee, vacation and end date the screen would fill in.
        var accrual = await be.GetNewVacationCalculation();
        (accrual.Employee, accrual.Vacation, accrual.CalculateTo) = (employee, vacation, to);
        // Calculation fills the accrual's detail rows and must come before Persist so those rows
        // are saved.
        await be.CalculateVacationEmployee(accrual);
        await be.Persist(accrual);
        return accrual;
    }

    static async Task<VacationOrderVO> NewOrder(EmployeeVO employee, VacationVO vacation, DateTime from, DateTime to)
    {
        // The order starts from the business class's new order; the caller runs the calculation
        // afterwards.
        var order = await new VacationOrderBE().GetNewVacationOrder();
        (order.Employee, order.Vacation, order.FromDate, order.ToDate) = (employee, vacation, from, to);
        return order;
    }

    [Fact]
    public async Task A_vacation_order_takes_its_days_from_the_accrued_balance()
    {
        LogIn(await NewUser());
        // Joining on 1 January 2030 and accruing to 31 December 2030 gives a full year: 30 days at
        // 30 a year.
        var (employee, vacation) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var accrual = await Accrue(employee, vacation, new DateTime(2030, 12, 31));
        Assert.Equal(30m, decimal.Round(accrual.VacationEmployeeDetails.Single().VacationDays, 2));

        var be = new VacationOrderBE();
        // 1 to 10 February 2031 is ten calendar days, one detail row each, so the balance of 30
        // leaves 20 remaining.
        var order = await NewOrder(employee, vacation, new DateTime(2031, 2, 1), new DateTime(2031, 2, 10));
        await be.VacationOrderCalculataion(order);
        Assert.Equal(10, order.VacationOrderDetails.Count);
        Assert.Equal((30m, 20m), (decimal.Round(order.Balance, 2), decimal.Round(order.Remaining, 2)));
        // The order is saved so its days count as taken for the overlapping order that follows.
        await be.Persist(order);

        // A second order over days already taken is refused.
        var overlapping = await NewOrder(employee, vacation, new DateTime(2031, 2, 5), new DateTime(2031, 2, 6));
        var error = await Assert.ThrowsAsync<BEException>(() => be.VacationOrderCalculataion(overlapping));
        Assert.Equal((int)BEException.MessageNumber.NoDuplicate, error.HResult);

        // A payout formula over the days of the month takes this month's.
        var payout = await new VacationBE().AmountCalaculate(new OnceOffCalculationSettingVO { MathEquation = "[Days Of The Month] * 2" }, employee);
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month) * 2m, decimal.Round(payout, 2));
    }

    [Fact]
    public async Task A_salary_changed_mid_month_pays_each_element_its_days_less_unpaid_leave_once_for_the_employee()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        // An unpaid vacation kind whose salary effect excludes its days from the calculation.
        var unpaid = new VacationVO { Number = employee.Number, Code = "U" + employee.Number, LocalName = Unique("Unpaid "), SalaryEffect = VacationVO.SalaryEffects.ExcludeFromCalculation };
        var housing = new HRDictionaryVO { Code = Unique("H"), LocalName = Unique("Housing "), EnglishName = Unique("Housing "), EntityKind = HRDictionaryVO.EntityKinds.Allowance, Amount = 3000 };
        // Builds a salary element from a date with one housing item of the given amount; callers
        // save it.
        SalaryElementVO Salary(DateTime from, decimal amount, bool active)
        {
            var salary = new SalaryElementVO { Number = Random.Shared.Next(100_000, int.MaxValue), Code = Unique("S"), Employee = employee, ElementDate = from, IsActive = active };
            salary.SalaryElementItems.Add(new SalaryElementItemVO { SalaryElement = salary, Element = housing, Amount = amount });
            return salary;
        }
        // April 2034: 3000 a month until the 10th, 6000 from the 11th, and five days of unpaid leave from the 20th.
        var leave = new VacationOrderVO { Number = employee.Number, Code = "L" + employee.Number, Employee = employee, Vacation = unpaid, VacationDays = 5,
            FromDate = new DateTime(2034, 4, 20), ToDate = new DateTime(2034, 4, 24), ReturnDate = new DateTime(2034, 4, 25), VacationOrderDetails = new List<VacationOrderDetailVO>() };
        // The March element is inactive and the April one active; both are saved with the leave
        // and its vacation kind.
        foreach (var entity in new AppBaseEntity[] { unpaid, housing, Salary(new DateTime(2034, 3, 1), 3000, false), Salary(new DateTime(2034, 4, 11), 6000, true), leave })
            await new RepositoryBase().PersistAsync(entity);

        // The employee is also among the extra employees of the run.
        var be = new SalaryCalculationBE();
        // The employee is given both as the calculation's employee and in the extra list, and one
        // calculation row must come out of it.
        var calculation = await be.CalculateSalary(new SalaryCalculationVO { SalaryMonth = new DateTime(2034, 4, 1), Employee = employee }, new List<Guid> { employee.Id });
        // 10 days at 100 and 15 (the 20 from the 11th less the leave) at 200.
        Assert.Equal(4000m, decimal.Round(Assert.Single(calculation.SalaryCalcEmployees).AllowanceTotal, 2));
        await be.Persist(calculation);
        RepositoryBase.SessionClear();

        // The employee page lists the saved row with the items of both elements.
        var row = Assert.Single(await be.GetSalaryCalcEmployeeBy(new DateTime(2034, 4, 1), new DateTime(2034, 4, 1), 0, 0, null, employee, "", null, null, null, null, null, CommonVO.ToggleOption.Yes));
        // One item for each element's period: 10 * 100 = 1000 and 15 * 200 = 3000, sorted before
        // comparing.
        Assert.Equal(new[] { 1000m, 3000m }, row.ElementItemDetails.Select(o => decimal.Round(o.Amount, 2)).OrderBy(o => o));
    }

    [Fact]
    public async Task A_salary_element_whose_amount_is_edited_is_saved_again_as_a_new_version_of_its_own_code()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var housing = new HRDictionaryVO { Code = Unique("H"), LocalName = Unique("Housing "), EnglishName = Unique("Housing "), EntityKind = HRDictionaryVO.EntityKinds.Allowance, Amount = 3000 };
        await new RepositoryBase().PersistAsync(housing);
        // An imported element, whose code is not its number.
        var salary = new SalaryElementVO { Code = Unique("S"), Employee = employee, ElementDate = new DateTime(2034, 1, 1) };
        salary.SalaryElementItems.Add(new SalaryElementItemVO { SalaryElement = salary, Element = housing, Amount = 3000 });
        var be = new SalaryElementBE();
        await be.Persist(salary);
        RepositoryBase.SessionClear();

        // The screen saves the element it read with a new amount.
        var read = await new SalaryElementDAO().GetLastSalaryElement();
        read.SalaryElementItems.Single().Amount = 4000;
        // Saving the edited element must leave the latest element with the same code, active, at
        // 4000.
        await be.Persist(read);
        RepositoryBase.SessionClear();
        var current = await new SalaryElementDAO().GetLastSalaryElement();
        Assert.Equal((salary.Code, true, 4000m), (current.Code, current.IsActive, current.SalaryElementItems.Single().Amount));

        // A sheet that imports the code again leaves both versions as they are.
        var sheet = new System.Data.DataTable();
        // Column names follow the layout ImportFromExcel reads for salary elements.
        foreach (var column in new[] { "Code", "Employee Code", "Element Date", "Note", "Element Kind", "Element Code", "Amount", "Row Note" })
            sheet.Columns.Add(column);
        // The row reuses the saved element's code with a later date and amount 5000.
        sheet.Rows.Add(salary.Code, employee.Code, "2034-02-01", "", "Allowance", housing.Code, "5000", "");
        // The test expects the import message to end in " 0" for this row.
        Assert.EndsWith(" 0", await be.ImportFromExcel(sheet, new ExcelRecordMessages()));
    }

    [Fact]
    public async Task An_early_check_out_paid_by_an_equation_of_the_days_of_the_month_is_saved_as_a_once_off_allowance_of_its_log()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        // A once-off allowance element, so the result is saved as an allowance.
        var element = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("Overtime "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance };
        var setting = new OnceOffCalculationSettingVO { Code = Unique("F"), LocalName = Unique("Overtime "), Element = element,
            Type = OnceOffCalculationSettingVO.Types.WorkingDays_Overtime_Checkout, ToMinute = 120, MathEquation = "[Days Of The Month] * 2" };
        var day = new DateTime(2035, 3, 5);
        var timeSheet = new TimeSheetEmployeeVO { Code = Unique("T"), Employee = employee, AttendanceDate = day };
        var log = new TimeSheetEmployeeLogVO { TimeSheetEmployee = timeSheet, LogIn = day.AddHours(8), LogOut = day.AddHours(17) };
        // The setting is linked to the employee through a once-off calculation record; the time
        // sheet and its log give the entry to attach the result to.
        foreach (var entity in new AppBaseEntity[] { element, setting, new OnceOffCalculationEmployeeVO { Employee = employee, OnceOffCalculationSetting = setting }, timeSheet, log })
            await new RepositoryBase().PersistAsync(entity);

        // Scheduled out at 16:00, out at 17:00.
        var summary = new AttendanceEmployeeSummaryVO { Employee = employee, Kind = AttendanceDayVO.Kinds.WorkingDay, TimeSheetEmployeeLogId = log.Id,
            AttendanceLogOutDate = day.AddHours(16), ActualLogOutDate = day.AddHours(17) };
        // The date passed is the same day as the attendance.
        await new SalaryOnceOffBE().OnceOffCalculate(new List<AttendanceEmployeeSummaryVO> { summary }, day);
        RepositoryBase.SessionClear();
        // The once-off is read back from the log it was saved on.
        var onceOff = (await new TimeSheetEmployeeDAO().GetTimeSheetEmployeeLogBy(log.Id, false)).SalaryOnceOff;
        // 60 minutes at twice the days of the entry's month.
        Assert.Equal(DateTime.DaysInMonth(onceOff.OnceOffDate.Year, onceOff.OnceOffDate.Month) * 2 * 60m, decimal.Round(onceOff.SalaryOnceOffItems.Single().Amount, 2));
    }

    [Fact]
    public async Task A_working_day_left_early_is_deducted_as_an_incomplete_day_and_days_worked_longer_are_not()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var element = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("Short day "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffDeduction };
        // Both settings share one deduction element, a 120-minute limit and an equation of 2 per
        // minute; only their type differs.
        OnceOffCalculationSettingVO Setting(OnceOffCalculationSettingVO.Types type) =>
            new() { Code = Unique("F"), LocalName = Unique("Short day "), Element = element, Type = type, ToMinute = 120, MathEquation = "2" };
        var (checkOut, totalHours) = (Setting(OnceOffCalculationSettingVO.Types.IncompleteDayCheckOut), Setting(OnceOffCalculationSettingVO.Types.IncompleteDayTotalHours));
        // Both settings are linked to the employee, so each day is checked against both types.
        foreach (var entity in new AppBaseEntity[] { element, checkOut, totalHours, new OnceOffCalculationEmployeeVO { Employee = employee, OnceOffCalculationSetting = checkOut },
            new OnceOffCalculationEmployeeVO { Employee = employee, OnceOffCalculationSetting = totalHours } })
            await new RepositoryBase().PersistAsync(entity);

        // Scheduled 8:00 to 16:00: out at 15:00, out at 17:00, in at 7:00.
        var days = new List<(TimeSheetEmployeeLogVO Log, AttendanceEmployeeSummaryVO Summary)>();
        // Each tuple is a date and the log-in and log-out hours: a day left an hour early, a day
        // ending an hour late, and a day starting an hour early.
        foreach (var (day, logIn, logOut) in new[] { (new DateTime(2035, 3, 6), 8, 15), (new DateTime(2035, 3, 7), 8, 17), (new DateTime(2035, 3, 8), 7, 16) })
        {
            var timeSheet = new TimeSheetEmployeeVO { Code = Unique("T"), Employee = employee, AttendanceDate = day };
            var log = new TimeSheetEmployeeLogVO { TimeSheetEmployee = timeSheet, LogIn = day.AddHours(logIn), LogOut = day.AddHours(logOut) };
            await new RepositoryBase().PersistAsync(timeSheet);
            await new RepositoryBase().PersistAsync(log);
            // Every summary keeps the same 8:00 to 16:00 schedule and takes the day's actual hours
            // from its log.
            days.Add((log, new AttendanceEmployeeSummaryVO { Employee = employee, Kind = AttendanceDayVO.Kinds.WorkingDay, TimeSheetEmployeeLogId = log.Id,
                AttendanceLogInDate = day.AddHours(8), AttendanceLogOutDate = day.AddHours(16), ActualLogInDate = day.AddHours(logIn), ActualLogOutDate = day.AddHours(logOut) }));
        }
        // All three days are calculated in one call, dated on the last of them.
        await new SalaryOnceOffBE().OnceOffCalculate(days.Select(d => d.Summary).ToList(), new DateTime(2035, 3, 8));
        RepositoryBase.SessionClear();
        var onceOffs = new List<SalaryOnceOffVO>();
        foreach (var (log, _) in days)
            onceOffs.Add((await new TimeSheetEmployeeDAO().GetTimeSheetEmployeeLogBy(log.Id, false)).SalaryOnceOff);
        // The hour short is deducted at twice its minutes; the longer days are not deducted.
        var item = Assert.Single(onceOffs[0].SalaryOnceOffItems);
        // 15:00 is 60 minutes before the scheduled 16:00, so the check-out type deducts 60 * 2 =
        // 120.
        Assert.Equal((SalaryOnceOffVO.Kinds.OnceOffDeduction, checkOut.Id, 120m), (onceOffs[0].Kind, item.OnceOffCalculation.Id, decimal.Round(item.Amount, 2)));
        // The later days have no once-off: each covers nine hours, so neither the check-out nor
        // the total hours type deducts anything.
        Assert.Equal(new SalaryOnceOffVO[] { null, null }, onceOffs.Skip(1));
    }

    [Fact]
    public async Task An_attendance_day_of_three_periods_in_turn_is_saved_and_one_of_overlapping_periods_is_refused()
    {
        LogIn(await NewUser());
        var date = new DateTime(2035, 1, 7);
        // Builds a 2035 attendance year with one day, 7 January, holding one period for each hour
        // pair given.
        AttendanceYearVO Year(params (int From, int To)[] periods)
        {
            var year = new AttendanceYearVO { Year = 2035, Code = Unique("AY"), LocalName = Unique("Year "), AttendanceDays = new List<AttendanceDayVO>() };
            var day = new AttendanceDayVO { AttendanceDate = date, MonthNumber = 1, DayOfWeek = date.DayOfWeek, AttendanceYear = year, AttendanceTimes = new List<AttendanceTimeVO>() };
            foreach (var (from, to) in periods)
                day.AttendanceTimes.Add(new AttendanceTimeVO { LogIn = date.AddHours(from), LogOut = date.AddHours(to), AttendanceDay = day });
            year.AttendanceDays.Add(day);
            return year;
        }
        var be = new AttendanceYearBE();
        // Three periods, 8 to 10, 11 to 13 and 14 to 16, do not overlap.
        var saved = Year((8, 10), (11, 13), (14, 16));
        await be.Persist(saved);
        RepositoryBase.SessionClear();
        // Opened and saved again, its periods as stored.
        var opened = await new global::Data.DAO.HR.Attendance.AttendanceYearDAO().GetAttendanceYear(saved.Id);
        Assert.Equal(3, opened.AttendanceDays.Single().AttendanceTimes.Count);
        // The year read back, with its stored periods, must save again without a clash.
        await be.Persist(opened);

        // 8 to 12 and 10 to 14 share 10 to 12, so the year is refused with TimeInOutClashes.
        var error = await Assert.ThrowsAsync<BEException>(() => be.Persist(Year((8, 12), (10, 14))));
        Assert.Equal((int)BEException.MessageNumber.TimeInOutClashes, error.HResult);
    }

    [Fact]
    public async Task An_end_of_service_amount_follows_the_working_days_formula_and_is_saved_with_its_allowance()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var element = new HRDictionaryVO { Code = Unique("E"), LocalName = Unique("End of service "), EntityKind = HRDictionaryVO.EntityKinds.OnceOffAllowance };
        var formula = new OnceOffCalculationSettingVO { Code = Unique("F"), LocalName = Unique("Gratuity "), Element = element,
            MathEquation = "[Working Days (End Of Service)] / 365 * 21" };
        await new RepositoryBase().PersistAsync(element);
        await new RepositoryBase().PersistAsync(formula);

        var be = new EmployeeServiceEndBE();
        var serviceEnd = await be.getNewEmployeeServiceEnd();
        (serviceEnd.Employee, serviceEnd.StatusOnceOffCalculation, serviceEnd.ActualServiceEndDate) = (employee, formula, new DateTime(2031, 12, 31));
        serviceEnd.Amount = await be.AmountCalaculate(serviceEnd);
        Assert.Equal(42m, decimal.Round(serviceEnd.Amount, 2));
        // Saving the service end sets the employee's end date and creates a once-off allowance
        // with the amount.
        await be.Persist(serviceEnd);
        RepositoryBase.SessionClear();

        Assert.Equal(new DateTime(2031, 12, 31), (await new global::Data.DAO.HR.EmployeeDAO().GetEmployeeBy(employee.Id)).ServiceEndDate);
        Assert.Equal(42m, decimal.Round(serviceEnd.SalaryOnceOff.SalaryOnceOffItems.Single().Amount, 2));

        // A formula over the days of the month takes the month of the submission date, as the allowance's date.
        (serviceEnd.SubmissionDate, serviceEnd.StatusOnceOffCalculation) = (new DateTime(2031, 2, 10), new OnceOffCalculationSettingVO { MathEquation = "[Days Of The Month] * 2" });
        // February 2031 has 28 days, so 28 * 2 = 56.
        Assert.Equal(56m, decimal.Round(await be.AmountCalaculate(serviceEnd), 2));
    }

    [Fact]
    public async Task A_document_sheet_row_whose_type_is_unknown_is_reported_and_the_other_rows_imported()
    {
        LogIn(await NewUser());
        var (employee, _) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var passport = new HRDictionaryVO { Code = Unique("D"), LocalName = Unique("Passport "), EnglishName = Unique("Passport "), EntityKind = HRDictionaryVO.EntityKinds.DocumentType };
        await new RepositoryBase().PersistAsync(passport);
        var sheet = new System.Data.DataTable();
        // Column names follow the layout ImportDocument reads.
        foreach (var column in new[] { "Document Parent Code", "Document Type Code", "Cost Center Code", "Employee Code", "Customer Code", "Supplier Code",
            "Local Name", "English Name", "Document Code", "Issue Place", "Issue Date", "Expiry Date", "Note" })
            sheet.Columns.Add(column);
        sheet.Rows.Add("", passport.Code, "", employee.Code, "", "", "Passport", "Passport", "P1", "Riyadh", "2030-01-01", "2035-01-01", "");
        // The second row names a type with no record, so it is reported while the rows around it
        // are imported.
        sheet.Rows.Add("", "No such type", "", employee.Code, "", "", "Visa", "Visa", "V1", "Riyadh", "2030-01-01", "2031-01-01", "");
        sheet.Rows.Add("", passport.Code, "", employee.Code, "", "", "Passport", "Passport", "P2", "Riyadh", "2030-01-01", "2035-01-01", "");
        // A row of a supplier's document, with no employee code, on the same sheet.
        var supplier = new CustomerSupplierVO { Code = Unique("SU"), LocalName = Unique("Supplier "), Kind = CustomerSupplierVO.Kinds.Supplier };
        await new RepositoryBase().PersistAsync(supplier);
        // This row has a supplier code and no employee code, and it is counted among the three
        // imported.
        sheet.Rows.Add("", passport.Code, "", "", "", supplier.Code, "Licence", "Licence", "L1", "Riyadh", "2030-01-01", "2035-01-01", "");

        var be = new DocumentBE();
        // The message reports the count imported first, then an error line for each refused row.
        var message = await be.ImportDocument(sheet, new DocumentVO(), new ExcelRecordMessages());
        Assert.StartsWith("Success imported 3 documents", message);
        Assert.Contains("Document Type Code No such type not found in the system", message);
        Assert.Contains("Error in row 2", message);

        // With the first passport deleted, the second one saved again keeps its code.
        var passports = await new RepositoryBase().ExecuteWithSessionAsync(s => s.QueryOver<DocumentVO>().Where(d => d.Employee.Id == employee.Id).OrderBy(d => d.Number).Asc.ListAsync());
        await be.Delete(passports[0]);
        RepositoryBase.SessionClear();
        var second = await new DocumentDAO().GetEmployeeDocumentBy(passports[1].Id);
        // The second passport is saved again after the first is deleted; its code must stay as
        // stored.
        await be.Persist(second);
        RepositoryBase.SessionClear();
        Assert.Equal(passports[1].Code, (await new DocumentDAO().GetEmployeeDocumentBy(second.Id)).Code);
    }

    [Fact]
    public async Task An_employee_request_search_fills_the_grid_with_the_values_of_its_status_drop_downs()
    {
        LogIn(await NewUser());
        // The request property supplies the starting code for requests of its kind.
        var property = new EmployeeRequestPropertyVO { Number = Random.Shared.Next(100_000, int.MaxValue), Code = Unique("RP"), LocalName = Unique("Request "), EnglishName = Unique("Request "), StartCode = Unique("R") + "1" };
        await new RepositoryBase().PersistAsync(property);
        var be = new EmployeeRequestBE();
        var request = await be.GetNewEmployeeRequest(property);
        (request.LocalName, request.Branch, request.Department, request.Employee) = (Unique("Leave "), null, null, null);
        // Two status drop-downs: one set, one left without a value.
        request.JsonData = Newtonsoft.Json.JsonConvert.SerializeObject(new[] {
            new DynamicControlData { ControlName = "Column1", ControlData = "Approved", DropDownKind = EmployeeRequestPropertyDetailVO.DropDownKinds.Status },
            new DynamicControlData { ControlName = "Column2", DropDownKind = EmployeeRequestPropertyDetailVO.DropDownKinds.Status } });
        // Saving stores the drop-down values that the grid search reads back.
        await be.Persist(request);

        var grid = new System.Data.DataTable();
        // Column1 and Column2 carry the control names from the request's data; the columns are
        // typed object so they can hold a status or DBNull.
        foreach (var column in new[] { "Id", "Code", "Name", "Number", "SpecialNumber", "Description", "Note", "RequestDate", "Status", "EmployeeRequestProperty.Name", "Column1", "Column2" })
            grid.Columns.Add(column, typeof(object));
        // The search spans yesterday to tomorrow, so a request dated today is found, and its rows
        // are written into the grid passed in.
        await be.GetEmployeeRequestBy(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), "", "", 0, 0, "", "", "", null, null, null, null, property, grid);
        var row = Assert.Single(grid.Rows.Cast<System.Data.DataRow>());
        // The set drop-down is shown as the Approved status, and the one without a value as
        // DBNull.
        Assert.Equal((request.Code, (object)EmployeeRequestVO.Statuses.Approved, (object)DBNull.Value), (row["Code"], row["Column1"], row["Column2"]));
    }
}
