using Data.DAO.Commons;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.HR.Vacation
{
    /// <summary>
    /// Returns from vacation, each closing one vacation order.
    /// </summary>
    public class ReturnVacationDAO : RepositoryBase
    {
        public async Task<ReturnVacationVO> GetReturnVacationBy(Guid id)
        {
            return await Session.GetAsync<ReturnVacationVO>(id);
        }

        /// <summary>
        /// The stored vacation order the return closes.
        /// </summary>
        public async Task<VacationOrderVO> GetVacationOrderBy(Guid vacationOrderId, ReturnVacationVO returnVacation)
        {
            return await Session.GetAsync<VacationOrderVO>(vacationOrderId);
        }

        /// <summary>
        /// The return of the vacation order, null when it has none.
        /// </summary>
        public async Task<ReturnVacationVO> GetReturnVacationByVactionOrder(Guid vacationOrderId)
        {
            return await Session.CreateQuery("FROM ReturnVacationVO as returnVacation WHERE returnVacation.VacationOrder.Id = :vacationOrderId")
                .SetParameter("vacationOrderId", vacationOrderId)
                .SetMaxResults(1)
                .UniqueResultAsync<ReturnVacationVO>();
        }

        public async Task<bool> HasVacationReturn(VacationOrderVO vacationOrder)
        {
            return await GetReturnVacationByVactionOrder(vacationOrder.Id) != null;
        }

        public async Task<ReturnVacationVO> GetReturnVacationFirst() => await GetReturnVacationBy(await this.GetFirst<ReturnVacationVO>());

        public async Task<ReturnVacationVO> GetReturnVacationLast() => await GetReturnVacationBy(await this.GetLast<ReturnVacationVO>());

        /// <summary>
        /// The return numbered after the given one, null at the end.
        /// </summary>
        public async Task<ReturnVacationVO> GetNextReturnVacation(ReturnVacationVO returnVacation) =>
            await GetReturnVacationBy(await this.GetNext<ReturnVacationVO>(returnVacation.Number));

        /// <summary>
        /// The return numbered before the given one, null at the start.
        /// </summary>
        public async Task<ReturnVacationVO> GetPreviousReturnVacation(ReturnVacationVO returnVacation) =>
            await GetReturnVacationBy(await this.GetPrevious<ReturnVacationVO>(returnVacation.Number));

        /// <summary>
        /// Returns dated in the range whose code contains the text, optionally of a number range,
        /// employee and vacation.
        /// </summary>
        public async Task<IList<ReturnVacationVO>> GetReturnVacationBySearch(string code, DateTime from, DateTime to, int fromCode, int toCode,
            EmployeeVO employee, VacationVO vacation)
        {
            var query = Session.CreateQuery($@"
                SELECT returnVacation
                FROM ReturnVacationVO as returnVacation
                LEFT JOIN returnVacation.VacationOrder as vacationOrder
                WHERE returnVacation.ReturnDate BETWEEN :from AND :to
                    AND COALESCE(returnVacation.Code, '') LIKE :code
                    {(toCode > 0 ? "AND returnVacation.Number BETWEEN :fromCode AND :toCode" : "")}
                    {(employee != null ? "AND returnVacation.Employee.Id = :employeeId" : "")}
                    {(vacation != null ? "AND vacationOrder.Vacation.Id = :vacationId" : "")}
                ORDER BY returnVacation.Number")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .SetParameter("code", "%" + code + "%");
            if (toCode > 0)
                query.SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            if (employee != null)
                query.SetParameter("employeeId", employee.Id);
            if (vacation != null)
                query.SetParameter("vacationId", vacation.Id);
            return await query.ListAsync<ReturnVacationVO>();
        }
    }
}
