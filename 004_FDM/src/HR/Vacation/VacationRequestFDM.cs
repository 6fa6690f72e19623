/*
 * Front-end data access for vacation requests. Saving, deleting, new codes and the prior-order
 * lookup go through VacationRequestBE, while reads, navigation and the order check go to
 * VacationRequestDAO. The balance comes from VacationOrderBE. Each method builds a new object per
 * call, so state lives only in the request objects passed in.
 */
using Data.DAO.HR.Vacation;
using Data.VO.HR.Vacation;
using Business.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.Vacation;

public class VacationRequestFDM : FDMBase
{
    /// <summary>
    /// Only Code, From, To, FromCode, ToCode, Employee and Vacation reach the query; Note is not
    /// passed.
    /// </summary>
    public class VacationRequestSearch : BaseFromToSearchWithEmployee
    {
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public VacationVO Vacation { get; set; }
        public string Note { get; set; }
    }
    public async Task<string?> Persist(VacationRequestVO vacationRequest)
    {
        return await new VacationRequestBE().Persist(vacationRequest);
    }
    public async Task<string?> Delete(VacationRequestVO vacationRequest)
    {
        return await new VacationRequestBE().Delete(vacationRequest);
    }
    public async Task<VacationRequestVO?> GetNew()
    {
        // GetNew returns the business layer's GetNewCode result, which may be null.
        return await new VacationRequestBE().GetNewCode();
    }
    public async Task<VacationRequestVO?> GetNextVacationRequest(VacationRequestVO vacationRequest)
    {
        return await new VacationRequestDAO().GetNextVacationRequest(vacationRequest);
    }
    public async Task<VacationRequestVO?> GetPreviousVacationRequest(VacationRequestVO vacationRequest)
    {
        return await new VacationRequestDAO().GetPreviousVacationRequest(vacationRequest);
    }
    public async Task<VacationRequestVO?> GetVacationRequestFirst()
    {
        return await new VacationRequestDAO().GetVacationRequestFirst();
    }
    public async Task<VacationRequestVO?> GetVacationRequestLast()
    {
        return await new VacationRequestDAO().GetVacationRequestLast();
    }
    public async Task<VacationRequestVO?> GetVacationRequestBy(Guid guid)
    {
        return await new VacationRequestDAO().GetVacationRequestBy(guid);
    }

    public async Task<decimal> GetVacationBalance(VacationRequestVO vacationRequest)
    {
        // Reads Employee.Id and Vacation.Id, so both must be set first. The figure matches what
        // VacationRedemptionFDM.getBalanceOfVacation returns for the same ids.
        return await new VacationOrderBE().getBalanceOfVacation(vacationRequest.Employee.Id, vacationRequest.Vacation.Id);
    }
    public async Task<IList<VacationRequestVO>> GetVacationRequesteBy(VacationRequestSearch search)
    {
        return await new VacationRequestDAO().GetVacationRequesteBy(search.Code, search.From, search.To, search.FromCode, search.ToCode, search.Employee, search.Vacation);
    }
    public async Task getLastVacationOrders(VacationRequestVO vacationRequest)
    {
        // VacationOrderFDM calls a same-named VacationRequestBE method, passing a VacationOrderVO
        // instead.
        await new VacationRequestBE().getLastVacationOrders(vacationRequest);
    }

    public async Task<bool> HasVacationOrderForRequest(VacationRequestVO vacationRequest)
    {
        return await new VacationRequestDAO().HasVacationOrderForRequest(vacationRequest);
    }
}
