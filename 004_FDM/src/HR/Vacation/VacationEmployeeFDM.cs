/*
 * Front-end data access for per-employee vacation calculations. The detail list and single-record
 * reads go to VacationEmployeeDAO, while deleting, calculating, saving and creating a new record
 * go through VacationEmployeeBE. Each call uses a fresh object.
 */
using Data;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.HR.Vacation;
using Data.VO.Commons;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using Business.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FDM.HR.Vacation
{
    public class VacationEmployeeFDM : FDMBase
    {
        public class Search : BaseFromToSearchWithEmployee
        {
            public int FromNumber { get; set; }
            public int ToNumber { get; set; }
            public IList<Guid> UserIds { get; set; } = new List<Guid>();
            /// <summary>
            /// The new modifier hides the inherited EmployeeIds. Code that holds the search as
            /// BaseFromToSearchWithEmployee sees the base property and not this list, so fill this
            /// one directly.
            /// </summary>
            public new IList<Guid> EmployeeIds { get; set; } = new List<Guid>();
            public UserVO User { get; set; }
            public string Note { get; set; }
            public VacationVO? Vacation { get; set; }
        }

        public async Task<IList<VacationEmployeeDetailVO>> GetVacationEmployeeDetailListBy(Search search)
        {
            // ToList copies both id lists into new List instances before the call, so the DAO
            // works on copies. The positional arguments begin with Code rather than with the date
            // range.
            return await new VacationEmployeeDAO().GetVacationEmployeeDetailListBy(search.Code, search.From, search.To, search.EmployeeIds.ToList(), search.UserIds.ToList(), search.Branch, search.FromNumber, search.ToNumber, search.Vacation, search.Note);
        }
        public async Task<VacationEmployeeVO?> GetById(Guid id)
        {
            return await new VacationEmployeeDAO().getById(id);
        }
        public async Task<String?> Delete(VacationEmployeeVO vacationEmployee)
        {
            return await new VacationEmployeeBE().Delete(vacationEmployee);
        }

        public async Task<string> CalculateVacationEmployee(VacationEmployeeVO vacationEmployee)
        {

            return await new VacationEmployeeBE().CalculateVacationEmployee(vacationEmployee);
        }
        public async Task<string> Persist(VacationEmployeeVO vacationEmployee)
        {


            return await new VacationEmployeeBE().Persist(vacationEmployee);
        }

        public async Task<VacationEmployeeVO?> GetNewVacationCalculation()
        {
            return await new VacationEmployeeBE().GetNewVacationCalculation();
        }

    }
}
