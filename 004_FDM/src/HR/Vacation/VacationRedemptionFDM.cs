/*
 * Front-end data access for vacation redemptions. Loads, navigation and deletion go to
 * VacationRedemptionDAO, and saving and new-record creation go to VacationRedemptionBE. Balance
 * and amount figures come from VacationOrderBE and VacationBE.
 */
using Data.DAO.Commons;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Vacation;
using Business.HR.Vacation;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace FDM.HR.Vacation;

public class VacationRedemptionFDM : FDMBase
{

    public async Task<decimal> AmountCalaculate(OnceOffCalculationSettingVO onceOffCalculation, EmployeeVO employee)
    {
        return await new VacationBE().AmountCalaculate(onceOffCalculation, employee);
    }
    public async Task<String?> Delete(VacationRedemptionVO? vacationRedemption)
    {
        // Delete skips the business layer and calls the DAO directly. new CancellationToken() is a
        // token that can never be cancelled, so the delete cannot be cancelled from here.
        return await new VacationRedemptionDAO().DeleteAsync(vacationRedemption, new CancellationToken());
    }

    /// <summary>
    /// The balance is computed by the vacation-order business layer from the employee and vacation
    /// ids alone.
    /// </summary>
    public async Task<decimal> getBalanceOfVacation(Guid EmployeeId, Guid VacationId)
    {
        return await new VacationOrderBE().getBalanceOfVacation(EmployeeId, VacationId);
    }
    public async Task<VacationRedemptionVO?> GetBy(Guid vacationRedemptionId)
    {
        return await new VacationRedemptionDAO().GetBy(vacationRedemptionId);
    }
    public async Task<VacationRedemptionVO?> GetFirstVacationRedemption()
    {
        return await new VacationRedemptionDAO().GetFirstVacationRedemption();
    }
    public async Task<VacationRedemptionVO?> GetLastVacationRedemption()
    {
        return await new VacationRedemptionDAO().GetLastVacationRedemption();
    }
    public async Task<VacationRedemptionVO?> getNewVacation()
    {
        return await new VacationRedemptionBE().getNewVacation();
    }
    /// <summary>
    /// Navigation takes the whole current redemption rather than a number, so the DAO works out
    /// from that object which record comes next or before.
    /// </summary>
    public async Task<VacationRedemptionVO?> GetNextVacationRedemption(VacationRedemptionVO vacationRedemption)
    {
        return await new VacationRedemptionDAO().GetNextVacationRedemption(vacationRedemption);
    }

    public async Task<VacationRedemptionVO?> GetPreviousVacationRedemption(VacationRedemptionVO vacationRedemption)
    {
        return await new VacationRedemptionDAO().GetPreviousVacationRedemption(vacationRedemption);
    }
    public async Task<string?> Persist(VacationRedemptionVO vacationRedemption)
    {
        return await new VacationRedemptionBE().Persist(vacationRedemption);
    }

}
