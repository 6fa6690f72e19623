/*
 * Front-end data access for vacation orders and balance reports. Order reads, the list query and
 * last-order checks use VacationOrderDAO, and balance reports use VacationBalanceReportDAO.
 * Saving, deleting, new orders and calculation go through VacationOrderBE. The class also calls
 * into other areas: amount calculation through VacationBE, prior orders through VacationRequestBE,
 * and an employee's salary element items through SalaryElementDAO. Each call creates its own
 * object, so no state is shared.
 */
using Data.DAO.HR;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using Business.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.Vacation;

public class VacationOrderFDM : FDMBase
{

    public class Search : BaseFromToSearchWithEmployee
    {
        public IList<Guid> UserIds { get; set; } = new List<Guid>();
        /// <summary>
        /// Declared with new, this List hides the inherited EmployeeIds. The list and balance
        /// queries read this one, so callers must fill it rather than the base property.
        /// </summary>
        public new List<Guid> EmployeeIds { get; set; } = new List<Guid>();
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public VacationVO Vacation { get; set; }
        public string Note { get; set; }
        public VacationOrderVO.VacationDateTypes DateTypes { get; set; }
    }

    public async Task<IList<VacationOrderVO>> GetVacationOrderListBy(Search search)
    {
        return await new VacationOrderDAO().GetVacationOrderListBy(search.Code, search.From, search.To, search.FromCode, search.ToCode, search.UserIds, search.EmployeeIds, search.Branch, search.Vacation, search.DateTypes);
    }
    public async Task<VacationOrderVO?> GetById(Guid vacationOrderId)
    {
        return await new VacationOrderDAO().GetById(vacationOrderId);
    }
    public async Task<String?> Delete(VacationOrderVO vacationOrder)
    {
        return await new VacationOrderBE().Delete(vacationOrder);
    }
    public async Task<string> Persist(VacationOrderVO vacationOrder)
    {
        return await new VacationOrderBE().Persist(vacationOrder);
    }
    public async Task<VacationOrderVO?> GetNewVacationOrder()
    {
        return await new VacationOrderBE().GetNewVacationOrder();
    }

    /// <summary>
    /// The calculation runs on the order passed in and returns nothing, so any result shows only
    /// through side effects such as changes to that order. The second argument is fixed to false.
    /// </summary>
    public async Task VacationCalculataion(VacationOrderVO vacationOrder)
    {
        await new VacationOrderBE().VacationOrderCalculataion(vacationOrder, false);
    }
    public async Task<DateTime> GetLastVacationOrderToDate(Guid employeeId)
    {
        return await new VacationOrderDAO().GetLastVacationOrderToDate(employeeId);
    }

    public async Task<bool> IsLastVacationOrder(VacationOrderVO? vacationOrder)
    {
        // Reads Employee.Id, ToDate and Vacation.Id from the order, so both Employee and Vacation
        // must be set before calling.
        return await new VacationOrderDAO().IsLastVacationOrder(vacationOrder.Employee.Id, vacationOrder.ToDate, vacationOrder.Vacation.Id);
    }

    public async Task<IList<VacationBalanceReportVO>> GetVacationBalanceBy(Search search)
    {
        return await new VacationBalanceReportDAO().GetVacationBalanceBy(search.Code, search.From, search.To, search.FromCode, search.ToCode, search.UserIds, search.EmployeeIds, search.Branch, search.Vacation);
    }
    public async Task getLastVacationOrders(VacationOrderVO vacationOrder)
    {
        await new VacationRequestBE().getLastVacationOrders(vacationOrder);
    }

    public async Task<IList<VacationBalanceReportVO>> GetVacationSummaryBalanceBy(Search search)
    {
        // Unlike GetVacationBalanceBy, this passes only search.To, so the From date has no effect
        // on the summary.
        return await new VacationBalanceReportDAO().GetVacationSummaryBalanceBy(search.Code, search.To, search.FromCode, search.ToCode, search.UserIds, search.EmployeeIds, search.Branch, search.Vacation);
    }
    /// <summary>
    /// This is the only synchronous query here; it blocks the caller until the DAO returns.
    /// </summary>
    public IList<VacationBalanceReportVO> GetVacationSummaryBalanceByEmployeeId(Guid employeeId)
    {
        return new VacationBalanceReportDAO().GetVacationSummaryBalanceByEmployeeId(employeeId);
    }

    public async Task<decimal> AmountCalaculate(OnceOffCalculationSettingVO onceOffCalculation, EmployeeVO employee)
    {
        return await new VacationBE().AmountCalaculate(onceOffCalculation, employee);
    }
    public async Task<IList<SalaryElementItemVO>?> GetSalaryElementByEmployee(Guid employeeId)
    {
        return await new SalaryElementDAO().GetSalaryElementByEmployee(employeeId);
    }
}
