using Business.HR;
using Business.HR.HRCommon;
using Data;
using Data.DAO.HR;
using Data.DAO.HR.HRCommon;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.HRCommon
{
    /// <summary>
    /// Facade for end-of-service settlements, with lookups, navigation and amount and working-day
    /// calculations.
    /// </summary>
    public class EmployeeServiceEndFDM : FDMBase
    {
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            /// <summary>
            /// FromDate and ToDate are the dates the list search uses; the inherited From and To
            /// are not passed to it.
            /// </summary>
            public DateTime FromDate { get; set; }

            public DateTime ToDate { get; set; }
            
            public EmployeeVO Employee { get; set; }

            public string Note { get; set; }
        }
        /// <summary>
        /// Gets Employee Service End By Id;
        /// </summary>
        public async Task<EmployeeServiceEndVO> GetBy(Guid serviceEndId) => await new EmployeeServiceEndDAO().GetBy(serviceEndId);

        /// <summary>
        /// Gets New Employee Service End
        /// </summary>
        public async Task<EmployeeServiceEndVO> getNewEmployeeServiceEnd() => await new EmployeeServiceEndBE().getNewEmployeeServiceEnd();

        /// <summary>
        /// insert Employee Service End
        /// </summary>
        /// <param name="employeeServiceEnd">Employee Service End</param>
        public async Task<string> Persist(EmployeeServiceEndVO employeeServiceEnd) => await new EmployeeServiceEndBE().Persist(employeeServiceEnd);

        /// <summary>
        /// get Next Employee Service End
        /// </summary>
        /// <param name="employeeServiceEnd">Employee Service End</param>
        public async Task<EmployeeServiceEndVO> GetNextEmployeeServiceEnd(EmployeeServiceEndVO employeeServiceEnd) => await new EmployeeServiceEndDAO().GetNextEmployeeServiceEnd(employeeServiceEnd);

        /// <summary>
        /// get Previous Employee Service End
        /// </summary>
        /// <param name="employeeServiceEnd">Employee Service End</param>
        public async Task<EmployeeServiceEndVO> GetPreviousEmployeeServiceEnd(EmployeeServiceEndVO employeeServiceEnd) => await new EmployeeServiceEndDAO().GetPreviousEmployeeServiceEnd(employeeServiceEnd);

        /// <summary>
        /// get First Employee Service End
        /// </summary>
        public async Task<EmployeeServiceEndVO> GetEmployeeServiceEndFirst() => await new EmployeeServiceEndDAO().GetEmployeeServiceEndFirst();

        /// <summary>
        /// get Last Employee Service End
        /// </summary>
        public async Task<EmployeeServiceEndVO> GetEmployeeServiceEndLast() => await new EmployeeServiceEndDAO().GetEmployeeServiceEndLast();

        /// <summary>
        /// delete Employee Service End
        /// </summary>
        /// <param name="employeeServiceEnd">Employee Service End</param>
        public async Task<string> Delete(EmployeeServiceEndVO employeeServiceEnd) => await new EmployeeServiceEndBE().Delete(employeeServiceEnd);

        /// <summary>
        /// Gets Employee Service End List By
        /// </summary>
        /// <param name="search">search</param>
        public async Task<IList<EmployeeServiceEndVO>> GetEmployeeServiceEndListBy(Search search) => await new EmployeeServiceEndDAO().GetEmployeeServiceEndListBy(search.Code, search.FromCode, search.ToCode, search.FromDate, search.ToDate,search.Employee,search.Note);

        /// <summary>
        /// Gets Vacation Orders Deducted From Salary
        /// </summary>
        public async Task<IList<VacationOrderVO>> getDeductedVacationOrders(Guid employeeId) => await new VacationOrderDAO().getDeductedVacationOrders(employeeId);

        /// <summary>
        /// Amount Calaculate of Employee Service End
        /// </summary>
        public async Task<decimal> AmountCalaculate(EmployeeServiceEndVO employeeServiceEnd) => await new EmployeeServiceEndBE().AmountCalaculate(employeeServiceEnd);

        /// <summary>
        /// get Working Days.
        /// </summary>
        /// <param name="joiningDate">Joning Date.</param>
        /// <param name="serviceEndDate">Service End Date.</param>
        public decimal getWorkingDays(DateTime joiningDate, DateTime serviceEndDate) => new EmployeeBE().getWorkingDays(joiningDate, serviceEndDate);

        /// <summary>
        /// get Employee Working Days.
        /// </summary>
        /// <param name="workingDays">Working Days.</param>
        public string getWorkingDays_Words(int workingDays) => new EmployeeBE().getWordsFromDiffrentDates(workingDays);
    }
}
