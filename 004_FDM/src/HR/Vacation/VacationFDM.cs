/*
 * Front-end data access for vacation types. Single reads and navigation use VacationDAO, while
 * saving, deleting and new-record creation go through VacationBE.
 */
using Data.DAO.Commons;
using Data.DAO.HR.Vacation;
using Data.VO.HR.Vacation;
using Business;
using Business.HR;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.HR.Vacation;

namespace FDM.HR.Vacation;

public class VacationFDM : FDMBase
{

    public async Task<VacationVO?> GetBy(Guid vacationId)
    {

        return await new VacationDAO().GetBy(vacationId);
    }
    public async Task<String?> Delete(VacationVO vacation)
    {
        return await new VacationBE().Delete(vacation);
    }
    public async Task<string> Persist(VacationVO vacation)
    {
        return await new VacationBE().Persist(vacation);
    }

    public async Task<IList<VacationVO>> GetBy()
    {
        return await new VacationDAO().GetBy("");
    }
    public async Task<VacationVO?> getNewVacation()
    {
        return await new VacationBE().getNewVacation();
    }
    /// <summary>
    /// The four navigation methods return only a Guid, so callers then load the record with
    /// GetBy(Guid). GetPrevious and GetNext position themselves from the current record's number,
    /// and all four pass the same "Number" argument.
    /// </summary>
    public async Task<Guid> GetFirst()
    {
        return await new VacationDAO().GetFirst<VacationVO>("", "", "Number");
    }
    public async Task<Guid> GetPrevious(int number)
    {
        return await new VacationDAO().GetPrevious<VacationVO>(number, "", "", "Number");
    }
    public async Task<Guid> GetNext(int number)
    {
        return await new VacationDAO().GetNext<VacationVO>(number, "", "", "Number");
    }
    public async Task<Guid> GetLast()
    {
        return await new VacationDAO().GetLast<VacationVO>("", "", "Number");
    }
}
