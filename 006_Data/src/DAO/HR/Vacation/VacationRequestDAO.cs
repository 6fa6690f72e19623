/*
 * Handles data access for vacation requests: it issues the next sequence number, looks requests up
 * by id or Number, and steps to the first, last, next or previous request in Number order. It also
 * runs filtered list searches, checks for overlapping vacation orders and tests whether a request
 * already has an order. The list searches project selected columns and pass the raw rows to
 * private mappers that read them by position. Several methods catch every exception and return
 * null or the current number rather than throwing, so callers must treat null as a failure result.
 */
using Data.VO.HR.Vacation;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Data.DAO.HR.Vacation
{
    public class VacationRequestDAO : RepositoryBase
    {

        /// <summary>
        /// Produces the next Number as the current maximum plus one; for example, a maximum of 41
        /// gives 42.
        /// </summary>
        public async Task<int> GetLastCode()
        {

            int maxNumber = await Session.CreateQuery(@"
			SELECT MAX (vacationRequest.Number) FROM VacationRequestVO as vacationRequest
			")
          .SetMaxResults(1)
          .UniqueResultAsync<int>();
            // A maximum of 0 falls to the else branch, so numbering then starts at 1.
            if (maxNumber != 0)
            {
                return maxNumber = maxNumber + 1;
            }
            else
            {
                return 1;
            }

        }

        public async Task<VacationRequestVO> GetVacationRequestBy(Guid id)
        {
            // SingleOrDefault gives null when no request has this id.
            return await Session.QueryOver<VacationRequestVO>().Where(o => o.Id == id)
                .SingleOrDefaultAsync<VacationRequestVO>();


        }

        /// <summary>
        /// Lists the requests of one employee, or of all employees, that no vacation order refers
        /// to yet.
        /// </summary>
        public async Task<IList<VacationRequestVO>> GetVacationRequestByEmployee(Guid employeeId)
        {
            try
            {
                // When AllEmployeeIds is 1, the OR makes the employee condition true for every
                // row. The NOT IN subquery removes requests already turned into vacation orders.
                IList list = await Session.CreateQuery(@"
                 SELECT vacationRequest.Id,vacationRequest.Code,vacationRequest.FromDate,vacationRequest.ToDate,vacationRequest.RequestDate,vacationRequest.RequestDays,vacationRequest.Balance,
                        vacation.Id,vacation.LocalName,vacation.EnglishName,vacation.VacationKind,
                        employee.Id,employee.LocalName,employee.EnglishName

                 FROM VacationRequestVO as vacationRequest
                 LEFT JOIN vacationRequest.Employee as employee
                 LEFT JOIN vacationRequest.Vacation as vacation

                WHERE (vacationRequest.Employee.Id =: employeeId OR 1=: AllEmployeeIds)
                AND vacationRequest.Id NOT IN
                    (
                       SELECT vacationOrder.VacationRequest
                       FROM VacationOrderVO as vacationOrder
                    )
                ")
                .SetParameter("employeeId", employeeId != Guid.Empty ? employeeId : Guid.Empty)
                .SetParameter("AllEmployeeIds", employeeId == Guid.Empty ? 1 : 0) // if 1 then return all   
                .SetReadOnly(true)
                .ListAsync();

                // The mapper runs inside the try, so a failed cast during mapping also ends in the
                // catch and returns null.
                return await EmployeeVacationRequestList(list);
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Expects 14 columns per row: seven request values, then vacation Id, LocalName,
        /// EnglishName and VacationKind, then employee Id, LocalName and EnglishName.
        /// </summary>
        private async Task<IList<VacationRequestVO>> EmployeeVacationRequestList(IList list)
        {
            IList<VacationRequestVO> results = new List<VacationRequestVO>();
            var i = 0;
            foreach (var s in list)
            {
                object[] item = (object[])s;
                VacationRequestVO vacationRequest = new VacationRequestVO();
                i = 0;
                vacationRequest.Id = (Guid)item[i++];
                vacationRequest.Code = Convert.ToString(item[i++]);
                vacationRequest.FromDate = Convert.ToDateTime(item[i++]);
                vacationRequest.ToDate = Convert.ToDateTime(item[i++]);
                vacationRequest.RequestDate = Convert.ToDateTime(item[i++]);
                vacationRequest.RequestDays = Convert.ToDecimal(item[i++]);
                vacationRequest.Balance = Convert.ToDecimal(item[i++]);
                vacationRequest.Vacation = new VacationVO();
                // The direct Guid casts expect the vacation and employee joins to have produced
                // values.
                vacationRequest.Vacation.Id = (Guid)item[i++];
                vacationRequest.Vacation.LocalName = Convert.ToString(item[i++]);
                vacationRequest.Vacation.EnglishName = Convert.ToString(item[i++]);
                vacationRequest.Vacation.VacationKind = (VacationVO.VacationKinds)item[i++];
                vacationRequest.Employee = new Data.VO.HR.EmployeeVO();
                vacationRequest.Employee.Id = (Guid)item[i++];
                vacationRequest.Employee.LocalName = Convert.ToString(item[i++]);
                vacationRequest.Employee.EnglishName = Convert.ToString(item[i++]);
                // Builds a display name from the employee's Name and the requested days rounded to
                // two places. For example, 1.3333 days becomes "Name, 1.33". The same text is
                // assigned to both LocalName and EnglishName.
                vacationRequest.LocalName = vacationRequest.EnglishName = vacationRequest.Employee.Name + ", " + Decimal.Round(vacationRequest.RequestDays,2);

                results.Add(vacationRequest);
            }

            return results;
        }


        /// <summary>
        /// Steps forward in two queries: one finds the smallest Number above the current one, and
        /// the second loads the request with that Number.
        /// </summary>
        public async Task<VacationRequestVO> GetNextVacationRequest(VacationRequestVO vacationRequest)
        {

            int nextNum = await GetVacationRequestNextNumber(vacationRequest.Number, Projections.Min);
            return await GetVacationRequestByNumber(nextNum);
        }

        /// <summary>
        /// The filter is fixed to Numbers greater than currentNumber, and projectionFun only
        /// chooses the aggregate applied to "Number". For example, with Numbers 4, 7 and 12 and a
        /// current value of 7, Min gives 12. If the query throws, currentNumber is returned and the
        /// caller reloads the same request.
        /// </summary>
        private async Task<int> GetVacationRequestNextNumber(int currentNumber, Func<string, AggregateProjection> projectionFun)
        {

            try
            {
                return await Session.QueryOver<VacationRequestVO>()
                                .Select(projectionFun("Number"))
                                 .And(o => o.Number > currentNumber)
                                 .SingleOrDefaultAsync<int>();
            }
            catch (Exception)
            {
                return currentNumber;
            }
        }

        /// <summary>
        /// Steps backward in the same way. With Numbers 4, 7 and 12 and a current value of 7, Max
        /// over Numbers below 7 gives 4.
        /// </summary>
        public async Task<VacationRequestVO> GetPreviousVacationRequest(VacationRequestVO vacationRequest)
        {
            int nextNum = await GetVacationRequestPreviousNumber(vacationRequest.Number, Projections.Max);
            return await GetVacationRequestByNumber(nextNum);
        }

        /// <summary>
        /// The filter is fixed to Numbers below currentNumber; if the query throws, currentNumber
        /// is returned.
        /// </summary>
        private async Task<int> GetVacationRequestPreviousNumber(int currentNumber, Func<string, AggregateProjection> projectionFun)
        {
            try
            {
                return await Session.QueryOver<VacationRequestVO>()
                                .Select(projectionFun("Number"))
                                 .And(o => o.Number < currentNumber)
                                 .SingleOrDefaultAsync<int>();
            }
            catch (Exception)
            {
                return currentNumber;
            }
        }

        /// <summary>
        /// Returns at most one request, or null when none has this Number.
        /// </summary>
        public async Task<VacationRequestVO> GetVacationRequestByNumber(int number)
        {
            return await Session.CreateQuery(@"
			FROM VacationRequestVO as vacationRequest
			WHERE
			vacationRequest.Number = :number
			")
			.SetParameter("number", number)
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRequestVO>();
        }

        /// <summary>
        /// The subquery takes the lowest Number in the table; an empty table yields null.
        /// </summary>
        public async Task<VacationRequestVO> GetVacationRequestFirst()
        {
            return await Session.CreateQuery(@"
			FROM VacationRequestVO as vacationRequest
			WHERE
			vacationRequest.Number = (SELECT Min(vacationRequest2.Number) FROM VacationRequestVO as vacationRequest2)
			")
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRequestVO>();
        }

        /// <summary>
        /// The subquery takes the highest Number in the table; an empty table yields null.
        /// </summary>
        public async Task<VacationRequestVO> GetVacationRequestLast()
        {
            return await Session.CreateQuery(@"
			FROM VacationRequestVO as vacationRequest
			WHERE
			vacationRequest.Number = (SELECT Max(vacationRequest2.Number) FROM VacationRequestVO as vacationRequest2)
			")
			.SetMaxResults(1)
			.UniqueResultAsync<VacationRequestVO>();
        }



        /// <summary>
        /// Checks the request's date range against existing vacation orders of the same employee,
        /// not against other requests. Example: a request from the 10th to the 15th overlaps an
        /// order from the 8th to the 20th through the enclosing clause, and an order from the 12th
        /// to the 13th through the first clause. BETWEEN includes its bounds, so sharing a single
        /// day counts as an overlap.
        /// </summary>
        public async Task<bool> AnyIntersection(VacationRequestVO vacationRequest)
        {
            if (await Session.CreateQuery(@"

         SELECT COUNT (*)
			FROM VacationOrderVO as vacationOrder
			WHERE
			vacationOrder.Employee.Id =: employeeId
            AND
            (
                    (vacationOrder.FromDate BETWEEN :fromDate AND :toDate)
                    OR (vacationOrder.ToDate BETWEEN :fromDate AND :toDate)
                    OR (vacationOrder.FromDate <= :fromDate AND vacationOrder.ToDate >= :toDate)
            )
			")
           .SetParameter("employeeId", vacationRequest.Employee.Id)
           .SetParameter("fromDate", vacationRequest.FromDate)
           .SetParameter("toDate", vacationRequest.ToDate)
           .SetReadOnly(true)
           .UniqueResultAsync<long>() == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Searches requests by request date range and inclusive Number range. Passing null for
        /// employee or vacation sets the matching flag to 1, which drops that filter. The code text
        /// is wrapped in % wildcards and compared with both Code and Number. Results are ordered by
        /// RequestDate, newest first, and any exception returns null.
        /// </summary>
        public async Task<IList<VacationRequestVO>> GetVacationRequesteBy(string code,
                                                                         DateTime fromDate, DateTime toDate,
                                                                         int fromCode, int toCode, Data.VO.HR.EmployeeVO employee, VacationVO vacation)

        {
            try
            {
                // A toCode of 0 means no upper bound, so the Number range becomes fromCode up to
                // Int32.MaxValue.
                if (toCode == 0)
                {
                    toCode = Int32.MaxValue;
                }
                IList list = await Session.CreateQuery(@"
             SELECT vacationRequest.Id, vacationRequest.Code, vacationRequest.Number, vacationRequest.RequestDate, vacationRequest.FromDate, vacationRequest.ToDate,vacationRequest.Balance,vacationRequest.RequestDays, vacationRequest.Note,
                    vacation.LocalName,vacation.EnglishName,
                    employee.Code,employee.LocalName,employee.EnglishName

            FROM VacationRequestVO as vacationRequest
            LEFT JOIN vacationRequest.Employee as employee
            LEFT JOIN vacationRequest.Vacation as vacation

			WHERE
            (vacationRequest.RequestDate BETWEEN :fromDate AND :toDate)
            AND (vacationRequest.Number BETWEEN :fromCode AND :toCode)
            AND (employee.Id =: employeeId OR 1=: AllEmployeeIds)
            AND (vacation.Id =:vacationId OR 1=: AllVacationIds)
                AND
			        (
				        vacationRequest.Code LIKE :code
				        OR vacationRequest.Number LIKE :code
			        )
            ORDER BY vacationRequest.RequestDate DESC
			")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("fromCode", fromCode)
                .SetParameter("toCode", toCode)
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("employeeId", employee != null ? employee.Id : Guid.Empty)
                .SetParameter("AllEmployeeIds", employee == null ? 1 : 0) // if 1 then return all   
                .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty)
                .SetParameter("AllVacationIds", vacation == null ? 1 : 0) // if 1 then return all    
                .ListAsync();

                // Mapping also runs inside the try, so a conversion failure returns null rather
                // than an exception.
                return await VacationRequestList(list);
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// Expects 14 columns per row: nine request values, then vacation LocalName and
        /// EnglishName, then employee Code, LocalName and EnglishName. Vacation and Employee are
        /// created before mapping, so they are non-null even when the joins return no row; their
        /// Ids are not filled.
        /// </summary>
        private async Task<IList<VacationRequestVO>> VacationRequestList(IList list)
        {
            IList<VacationRequestVO> results = new List<VacationRequestVO>();
            var i = 0;
            foreach (var s in list)
            {
                object[] item = (object[])s;
                VacationRequestVO vacationRequest = new VacationRequestVO();
                vacationRequest.Employee = new Data.VO.HR.EmployeeVO();
                vacationRequest.Vacation = new VacationVO();
                i = 0;
                vacationRequest.Id = (Guid)item[i++];
                vacationRequest.Code = Convert.ToString(item[i++]);
                vacationRequest.Number = Convert.ToInt32(item[i++]);
                vacationRequest.RequestDate = Convert.ToDateTime(item[i++]);
                vacationRequest.FromDate = Convert.ToDateTime(item[i++]);
                vacationRequest.ToDate = Convert.ToDateTime(item[i++]);
                vacationRequest.Balance = Convert.ToDecimal(item[i++]);
                vacationRequest.RequestDays = Convert.ToDecimal(item[i++]);
                vacationRequest.Note = Convert.ToString(item[i++]);
                vacationRequest.Vacation.LocalName = Convert.ToString(item[i++]);
                vacationRequest.Vacation.EnglishName = Convert.ToString(item[i++]);
                vacationRequest.Employee.Code = Convert.ToString(item[i++]);
                vacationRequest.Employee.LocalName = Convert.ToString(item[i++]);
                vacationRequest.Employee.EnglishName = Convert.ToString(item[i++]);


                results.Add(vacationRequest);
            }

            return results;
        }

        /// <summary>
        /// Returns true when at least one vacation order references the request. The query selects
        /// a constant 1 limited to one row, and filtering on the joined request's Id keeps only
        /// orders linked to this request.
        /// </summary>
        public async Task<bool> HasVacationOrderForRequest(VacationRequestVO vacationRequest)
        {
            int? value = await Session.CreateQuery(@"
            SELECT 1
			FROM VacationOrderVO as vacationOrder
            LEFT OUTER JOIN vacationOrder.VacationRequest vacationRequest
			WHERE
			vacationRequest.Id =: vacationRequestId
			")
           .SetParameter("vacationRequestId", vacationRequest.Id)
           .SetMaxResults(1)
           .UniqueResultAsync<int?>();
            // A null result means no matching order row was found.
            return value == null ? false : true;
        }


    }
}
