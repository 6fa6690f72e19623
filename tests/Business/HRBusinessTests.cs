using Business;
using Business.HR.HRCommon;
using Business.HR.Vacation;
using Data.VO.HR.HRCommon;
using Data.DAO;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using static Tests.Business.BusinessSession;

namespace Tests.Business;

[Collection("Database")]
public class HRBusinessTests
{
    /// <summary>An employee who joined on the date given, and a calendar-day vacation of 30 days a year.</summary>
    static async Task<(EmployeeVO Employee, VacationVO Vacation)> EmployeeWithVacation(DateTime joined)
    {
        var number = Random.Shared.Next(100_000, int.MaxValue);
        var employee = new EmployeeVO { Number = number, Code = "HR" + number, EmployeeID = "ID" + number, LocalName = Unique("Employee "), EnglishName = Unique("Employee "), JoiningDate = joined };
        var vacation = new VacationVO { Number = number, Code = "V" + number, LocalName = Unique("Annual "), VacationDays = 30, ForYears = 1,
            VacationKind = VacationVO.VacationKinds.CalendarDay, CalculationKind = VacationVO.CalculationKinds.Calculation };
        await new RepositoryBase().PersistAsync(employee);
        await new RepositoryBase().PersistAsync(vacation);
        return (employee, vacation);
    }

    /// <summary>The vacation days the employee has earned up to the date, calculated and saved as the accrual screen does.</summary>
    static async Task<VacationEmployeeVO> Accrue(EmployeeVO employee, VacationVO vacation, DateTime to)
    {
        var be = new VacationEmployeeBE();
        var accrual = await be.GetNewVacationCalculation();
        (accrual.Employee, accrual.Vacation, accrual.CalculateTo) = (employee, vacation, to);
        await be.CalculateVacationEmployee(accrual);
        await be.Persist(accrual);
        return accrual;
    }

    static async Task<VacationOrderVO> NewOrder(EmployeeVO employee, VacationVO vacation, DateTime from, DateTime to)
    {
        var order = await new VacationOrderBE().GetNewVacationOrder();
        (order.Employee, order.Vacation, order.FromDate, order.ToDate) = (employee, vacation, from, to);
        return order;
    }

    [Fact]
    public async Task A_vacation_order_takes_its_days_from_the_accrued_balance()
    {
        LogIn(await NewUser());
        var (employee, vacation) = await EmployeeWithVacation(new DateTime(2030, 1, 1));
        var accrual = await Accrue(employee, vacation, new DateTime(2030, 12, 31));
        Assert.Equal(30m, decimal.Round(accrual.VacationEmployeeDetails.Single().VacationDays, 2));

        var be = new VacationOrderBE();
        var order = await NewOrder(employee, vacation, new DateTime(2031, 2, 1), new DateTime(2031, 2, 10));
        await be.VacationOrderCalculataion(order);
        Assert.Equal(10, order.VacationOrderDetails.Count);
        Assert.Equal((30m, 20m), (decimal.Round(order.Balance, 2), decimal.Round(order.Remaining, 2)));
        await be.Persist(order);

        // A second order over days already taken is refused.
        var overlapping = await NewOrder(employee, vacation, new DateTime(2031, 2, 5), new DateTime(2031, 2, 6));
        var error = await Assert.ThrowsAsync<BEException>(() => be.VacationOrderCalculataion(overlapping));
        Assert.Equal((int)BEException.MessageNumber.NoDuplicate, error.HResult);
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
        await be.Persist(serviceEnd);
        RepositoryBase.SessionClear();

        Assert.Equal(new DateTime(2031, 12, 31), (await new global::Data.DAO.HR.EmployeeDAO().GetEmployeeBy(employee.Id)).ServiceEndDate);
        Assert.Equal(42m, decimal.Round(serviceEnd.SalaryOnceOff.SalaryOnceOffItems.Single().Amount, 2));
    }
}
