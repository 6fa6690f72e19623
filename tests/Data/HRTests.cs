/*
 * Exercises the HR data layer against the test database: attendance plans and timesheets, the
 * capture check for timesheets, vacation orders with their day details, balances and overlaps,
 * grouped once-off salary entries, and the hours of a summary row. Each database test starts from
 * NewEmployee, whose random number feeds every code it builds, so runs do not collide on codes.
 * Objects are saved through RepositoryBase and the session is cleared before reads, so the DAO
 * queries under test read stored rows instead of objects still held in memory.
 */
using Business.HR.Salary;
using Data.DAO;
using Data.DAO.HR;
using Data.DAO.HR.Attendance;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;

namespace Tests.Data;

public class HRTests
{
    /// <summary>
    /// One generator shared by every test and helper of the class; its numbers keep employee, order
    /// and code values apart between runs.
    /// </summary>
    static readonly Random random = new();

    /// <summary>
    /// Connects first, so any test can begin with it, then saves an employee whose number, code,
    /// employee ID and names all derive from one random number.
    /// </summary>
    static async Task<EmployeeVO> NewEmployee()
    {
        TestDatabase.Connect();
        var number = random.Next(100_000, int.MaxValue);
        var employee = new EmployeeVO { Number = number, Code = "HR" + number, EmployeeID = "ID" + number };
        employee.LocalName = employee.EnglishName = "Employee " + number;
        await new RepositoryBase().PersistAsync(employee);
        return employee;
    }

    [Fact]
    public async Task An_employees_attendance_day_and_timesheet_are_saved_and_read_back()
    {
        var employee = await NewEmployee();
        var dao = new RepositoryBase();
        var date = new DateTime(2031, 3, 4);
        var year = new AttendanceYearVO { Year = 2031, Code = "AY" + employee.Number, AttendanceDays = new List<AttendanceDayVO>() };
        var day = new AttendanceDayVO { AttendanceDate = date, MonthNumber = 3, DayOfWeek = date.DayOfWeek, AttendanceYear = year, AttendanceTimes = new List<AttendanceTimeVO>() };
        year.AttendanceDays.Add(day);
        // Only the year is saved; the day reaches the database through the year's list, and both
        // are referenced by the employee's plan below.
        await dao.PersistAsync(year);

        var plan = new AttendanceEmployeeYearVO { Code = "AE" + employee.Number, AttendanceYear = year,
            AttendanceEmployees = new List<AttendanceEmployeeVO>(), AttendanceEmployeeDays = new List<AttendanceEmployeeDayVO>() };
        plan.AttendanceEmployees.Add(new AttendanceEmployeeVO { Employee = employee, AttendanceEmployeeYear = plan });
        // The planned working day, 8:00 to 16:00 as an auto-login time, against which the summary
        // later measures the actual log-in.
        var employeeDay = new AttendanceEmployeeDayVO { AttendanceEmployeeDate = date, Kind = AttendanceDayVO.Kinds.WorkingDay,
            AttendanceDay = day, AttendanceEmployeeYear = plan, AttendanceEmployeeTimes = new List<AttendanceEmployeeTimeVO>() };
        employeeDay.AttendanceEmployeeTimes.Add(new AttendanceEmployeeTimeVO { LogIn = date.AddHours(8), LogOut = date.AddHours(16),
            LogType = AttendanceEmployeeTimeVO.LogTypes.AutoLogin, AttendanceEmployeeDay = employeeDay });
        plan.AttendanceEmployeeDays.Add(employeeDay);
        await dao.PersistAsync(plan);

        var sheet = new TimeSheetEmployeeVO { Code = "TS" + employee.Number, AttendanceDate = date, Employee = employee,
            TimeSheetEmployeeLogs = new List<TimeSheetEmployeeLogVO>() };
        sheet.TimeSheetEmployeeLogs.Add(new TimeSheetEmployeeLogVO { LogIn = date.AddHours(8.25), LogOut = date.AddHours(17), TimeSheetEmployee = sheet });
        await dao.PersistAsync(sheet);
        RepositoryBase.SessionClear();

        var attendance = new AttendanceEmployeeDAO();
        Assert.Equal(plan.Id, (await attendance.GetAttendanceEmployeeYearByEmployeeId(employee.Id)).Id);
        // Any time inside the planned day (11:00 here) finds its 8:00 auto-login; a day with no
        // planned time gives the fixed early date asserted next rather than null.
        Assert.Equal(date.AddHours(8), await attendance.GetEmployeeAutoLogin(employee.Id, date.AddHours(11), AttendanceEmployeeTimeVO.LogTypes.AutoLogin));
        Assert.Equal(new DateTime(1900, 1, 1), await attendance.GetEmployeeAutoLogin(employee.Id, date.AddDays(1), AttendanceEmployeeTimeVO.LogTypes.AutoLogin));

        var timeSheets = new TimeSheetEmployeeDAO();
        // The window of three days either side holds one working day, returned as an object array
        // whose fifth element is the day of the week.
        var workingDay = (object[])Assert.Single(await timeSheets.GetWorkingDaysByDates(employee, date.AddDays(-3), date.AddDays(3)));
        Assert.Equal(date.DayOfWeek, workingDay[4]);

        // Looked up by a time of day (9:00) while the sheet was saved at midnight, so the match is
        // on the sheet's date.
        var read = await timeSheets.GetTimeSheetEmployee(employee.Id, date.AddHours(9));
        Assert.Equal(sheet.Id, read.Id);
        // The log runs from 8:15 to 17:00, which is 8 hours 45 minutes, read from its Hours.
        Assert.Equal(TimeSpan.FromHours(8.75), Assert.Single(read.TimeSheetEmployeeLogs).Hours);
        var listed = Assert.Single(await timeSheets.GetTimeSheetEmployees(employee.Number.ToString(), date, date, new List<Guid> { employee.Id }, null));
        Assert.Equal((sheet.Id, employee.Id), (listed.Id, listed.Employee.Id));

        // The summary gives the planned time its entry: late by a quarter of an hour.
        var summary = Assert.Single(await attendance.GetAttendanceEmployeeTimSummaryeBy(date, date, new List<Guid> { employee.Id }, null, false));
        Assert.Equal(date.AddHours(8), summary.AttendanceLogInDate);
        Assert.Equal(date.AddHours(8.25), summary.ActualLogInDate);
    }

    [Fact]
    public async Task A_second_timesheet_of_the_same_employee_and_date_counts_as_captured()
    {
        var employee = await NewEmployee();
        var date = new DateTime(2031, 5, 6);
        var sheet = new TimeSheetEmployeeVO { Code = "TS" + employee.Number, AttendanceDate = date, Employee = employee };
        await new RepositoryBase().PersistAsync(sheet);

        var timeSheets = new TimeSheetEmployeeDAO();
        // The saved sheet is not counted against itself, while another sheet of the same employee
        // on the same day counts even at 10:00, and one on the next day does not.
        Assert.False(await timeSheets.AttendanceDateHasBeenCaptured(sheet));
        Assert.True(await timeSheets.AttendanceDateHasBeenCaptured(new TimeSheetEmployeeVO { AttendanceDate = date.AddHours(10), Employee = employee }));
        Assert.False(await timeSheets.AttendanceDateHasBeenCaptured(new TimeSheetEmployeeVO { AttendanceDate = date.AddDays(1), Employee = employee }));
    }

    /// <summary>
    /// Builds and saves an order covering from through to inclusive, with one detail per day; a
    /// range from the 10th to the 19th gives (19 − 10) + 1 = 10 days and 10 details.
    /// </summary>
    static async Task<VacationOrderVO> NewOrder(EmployeeVO employee, VacationVO vacation, DateTime from, DateTime to, DateTime? returnDate)
    {
        var number = random.Next(100_000, 1_000_000_000);
        var order = new VacationOrderVO { Number = number, Code = number.ToString(), Employee = employee, Vacation = vacation,
            FromDate = from, ToDate = to, ReturnDate = returnDate, VacationDays = (to - from).Days + 1, VacationOrderDetails = new List<VacationOrderDetailVO>() };
        for (var day = from; day <= to; day = day.AddDays(1))
            order.VacationOrderDetails.Add(new VacationOrderDetailVO { VacationDate = day, VacationOrder = order });
        await new RepositoryBase().PersistAsync(order);
        return order;
    }

    [Fact]
    public async Task A_vacation_orders_days_are_stored_and_counted_against_the_salary_month()
    {
        var employee = await NewEmployee();
        // A calendar-day vacation excluded from the salary and deducted from end of service;
        // getDeductedVacationOrders is asked below for this employee's orders.
        var vacation = new VacationVO { Code = "V" + employee.Number, VacationKind = VacationVO.VacationKinds.CalendarDay,
            SalaryEffect = VacationVO.SalaryEffects.ExcludeFromCalculation, EndOfServiceEffect = VacationVO.EndOfServiceEffects.DeductFromEndOfService };
        await new RepositoryBase().PersistAsync(vacation);
        var order = await NewOrder(employee, vacation, new DateTime(2032, 3, 10), new DateTime(2032, 3, 19), new DateTime(2032, 3, 20));
        RepositoryBase.SessionClear();

        var dao = new VacationOrderDAO();
        var read = await dao.GetById(order.Id);
        // Read after the session was cleared, so the ten days come from the stored details.
        Assert.Equal(10, read.VacationOrderDetails.Count);
        Assert.Equal(10m, read.ActualVacationDays);
        // Start and return in the same month: the days up to the return day are not paid.
        Assert.Equal(10, (await dao.GetVacationBy(employee.Id, new DateTime(2032, 3, 1))).Item1);
        Assert.Equal(0, (await dao.GetVacationBy(employee.Id, new DateTime(2032, 2, 1))).Item1);
        // The balance comes back as a list whose second element is itself a list; its first value,
        // converted to decimal, is the 10 days taken.
        Assert.Equal(10m, Convert.ToDecimal(((System.Collections.IList)(await new VacationEmployeeDAO().getVacationBalance(employee.Id, vacation.Id))[1])[0]));
        Assert.Equal(order.Id, Assert.Single(await dao.getDeductedVacationOrders(employee.Id)).Id);
        // Searched by order date with the order's own date as both ends, no text, zero numbers and
        // only this employee's id.
        var listed = Assert.Single(await dao.GetVacationOrderListBy("", order.OrderDate, order.OrderDate, 0, 0, new List<Guid>(),
            new List<Guid> { employee.Id }, null, null, VacationOrderVO.VacationDateTypes.OrderDate));
        Assert.Equal((10m, new DateTime(2032, 3, 20)), (listed.VacationDays, listed.ReturnDate));

        // An order with no return date that starts in March of a later year counts nothing in March 2032.
        await NewOrder(employee, vacation, new DateTime(2034, 3, 25), new DateTime(2034, 4, 3), null);
        Assert.Equal(10, (await dao.GetVacationBy(employee.Id, new DateTime(2032, 3, 1))).Item1);
    }

    [Fact]
    public async Task A_vacation_order_overlapping_another_of_the_employee_intersects()
    {
        var employee = await NewEmployee();
        var vacation = new VacationVO { Code = "V" + employee.Number };
        await new RepositoryBase().PersistAsync(vacation);
        var order = await NewOrder(employee, vacation, new DateTime(2033, 7, 1), new DateTime(2033, 7, 10), null);

        var dao = new VacationOrderDAO();
        // The saved order does not intersect itself. A range ending on its first day intersects,
        // so one shared day is enough; a range starting the day after its last day does not.
        Assert.False(await dao.AnyIntersection(order));
        Assert.True(await dao.AnyIntersection(new VacationOrderVO { Employee = employee, FromDate = new DateTime(2033, 6, 25), ToDate = new DateTime(2033, 7, 1) }));
        Assert.False(await dao.AnyIntersection(new VacationOrderVO { Employee = employee, FromDate = new DateTime(2033, 7, 11), ToDate = new DateTime(2033, 7, 20) }));
        // A date inside the order, with its vacation, makes it the employee's last order.
        Assert.True(await dao.IsLastVacationOrder(employee.Id, new DateTime(2033, 7, 5), vacation.Id));
    }

    [Fact]
    public async Task Once_off_entries_of_one_multiple_entry_read_back_together_by_kind()
    {
        var employee = await NewEmployee();
        var code = "M" + employee.Number;
        // Builds an unsaved entry of the kind with one item of the amount for the test's employee;
        // every entry shares MultiEntryCode, and its Code adds the amount so the three codes
        // differ.
        SalaryOnceOffVO OnceOff(SalaryOnceOffVO.Kinds kind, decimal amount)
        {
            var onceOff = new SalaryOnceOffVO { Code = code + amount, MultiEntryCode = code, Kind = kind };
            onceOff.SalaryOnceOffItems.Add(new SalaryOnceOffItemVO { Employee = employee, Amount = amount, Quantity = 1, SalaryOnceOff = onceOff });
            return onceOff;
        }
        var dao = new SalaryOnceOffDAO();
        var allowance = OnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance, 100);
        foreach (var onceOff in new[] { allowance, OnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance, 50), OnceOff(SalaryOnceOffVO.Kinds.OnceOffDeduction, 20) })
            await dao.PersistAsync(onceOff);
        RepositoryBase.SessionClear();

        // The business call fills the list it is given and returns the entry's header.
        var items = new List<SalaryOnceOffItemVO>();
        Assert.Equal(code, (await new SalaryOnceOffBE().GetMultipleDeductionsAndAllowancesById(allowance, items)).MultiEntryCode);
        // Of the three entries saved under the code only the two allowances come back, 50 and 100,
        // not the 20 deduction, matching the kind of the entry passed in.
        Assert.Equal(new[] { 50m, 100m }, items.Select(o => o.Amount).OrderBy(o => o));
    }

    [Fact]
    public void Reading_the_actual_hours_of_a_group_row_keeps_its_scheduled_hours()
    {
        var day = new DateTime(2031, 3, 4);
        var group = new AttendanceEmployeeSummaryVO { IsGroup = true, AttendanceHours = TimeSpan.FromHours(16),
            ActualLogInDate = day.AddHours(8), ActualLogOutDate = day.AddHours(17) };
        // On a group row the actual hours are the span from log-in to log-out, 17:00 − 8:00 = 9
        // hours, and reading them leaves the 16 scheduled hours as set.
        Assert.Equal(TimeSpan.FromHours(9), group.ActualHours);
        Assert.Equal(TimeSpan.FromHours(16), group.AttendanceHours);
    }
}
