/*
 * Reads vacation accrual data through the inherited NHibernate session: single runs by id, the
 * latest accrued day of an employee's vacation, whether later accrual rows exist, balance totals
 * and a filtered listing of accrual rows. IsEmployeeHasRecord and GetLastCalculateFromForEmployee
 * both rest on the private lastCalculateTo, which takes MAX(CalculateTo) over the employee's
 * detail rows of one vacation. The listing builds its HQL text from the given filters and then
 * binds parameters, so each check that appends a condition has a matching check that binds its
 * parameter.
 */
using Data.VO.Commons;
using Data.VO.HR.Vacation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.HR.Vacation
{
    /// <summary>
    /// Vacation accrual runs and their per-employee rows.
    /// </summary>
    public class VacationEmployeeDAO : RepositoryBase
    {
        /// <summary>
        /// Session.GetAsync returns null when no run has the id.
        /// </summary>
        public async Task<VacationEmployeeVO> getById(Guid id)
        {
            return await Session.GetAsync<VacationEmployeeVO>(id);
        }

        /// <summary>
        /// True when the employee has an accrual row that runs past calculateTo, so a run may only
        /// be removed newest first.
        /// </summary>
        public async Task<bool> IsLastValidation(Guid employeeId, DateTime calculateTo)
        {
            // Only rows ending strictly after calculateTo count. For example, with rows ending on
            // day 10 and day 20, calculateTo day 10 finds one row and gives true, while
            // calculateTo day 20 finds none and gives false.
            return await Session.CreateQuery(@"
                SELECT COUNT(detail.Id) FROM VacationEmployeeDetailVO as detail
                WHERE detail.Employee.Id = :employeeId AND detail.CalculateTo > :calculateTo")
                .SetParameter("employeeId", employeeId)
                .SetParameter("calculateTo", calculateTo)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// A MAX over no rows is null, so false means the employee has no accrual row of that
        /// vacation.
        /// </summary>
        public async Task<bool> IsEmployeeHasRecord(Guid employeeId, Guid vacationId) => await lastCalculateTo(employeeId, vacationId) != null;

        /// <summary>
        /// The last day accrued for the employee and vacation.
        /// </summary>
        public async Task<DateTime> GetLastCalculateFromForEmployee(Guid employeeId, Guid vacationId) =>
            await lastCalculateTo(employeeId, vacationId) ?? default;

        /// <summary>
        /// The result is nullable so that an empty match comes back as null;
        /// GetLastCalculateFromForEmployee turns that into default(DateTime).
        /// </summary>
        async Task<DateTime?> lastCalculateTo(Guid employeeId, Guid vacationId)
        {
            return await Session.CreateQuery(@"
                SELECT MAX(detail.CalculateTo) FROM VacationEmployeeDetailVO as detail
                WHERE detail.Employee.Id = :employeeId AND detail.VacationEmployee.Vacation.Id = :vacationId")
                .SetParameter("employeeId", employeeId)
                .SetParameter("vacationId", vacationId)
                .UniqueResultAsync<DateTime?>();
        }

        /// <summary>
        /// Three one-value rows: the days accrued, ordered and requested of the employee's
        /// vacation.
        /// </summary>
        public async Task<IList> getVacationBalance(Guid employeeId, Guid vacationId)
        {
            // Each total goes into its own one-element list, so the result reads as three rows of
            // one column each.
            var totals = new List<IList>();
            // Callers read the totals by position: accrued from detail rows, then ordered days,
            // then requested days.
            foreach (var hql in new[]
            {
                "SELECT COALESCE(SUM(entity.VacationDays), 0) FROM VacationEmployeeDetailVO as entity WHERE entity.Employee.Id = :employeeId AND entity.VacationEmployee.Vacation.Id = :vacationId",
                "SELECT COALESCE(SUM(entity.VacationDays), 0) FROM VacationOrderVO as entity WHERE entity.Employee.Id = :employeeId AND entity.Vacation.Id = :vacationId",
                "SELECT COALESCE(SUM(entity.RequestDays), 0) FROM VacationRequestVO as entity WHERE entity.Employee.Id = :employeeId AND entity.Vacation.Id = :vacationId",
            })
            {
                // COALESCE makes an empty sum come back as 0 rather than null. The untyped
                // UniqueResultAsync hands the value back as an object.
                var total = await Session.CreateQuery(hql)
                    .SetParameter("employeeId", employeeId)
                    .SetParameter("vacationId", vacationId)
                    .UniqueResultAsync();
                totals.Add(new List<object> { total });
            }
            return totals;
        }

        /// <summary>
        /// Accrual rows of the runs of the filter dated in the range.
        /// </summary>
        public async Task<IList<VacationEmployeeDetailVO>> GetVacationEmployeeDetailListBy(string code, DateTime from, DateTime to, List<Guid> employeeIds,
            List<Guid> userIds, BranchVO branch, int fromNumber, int toNumber, VacationVO vacation, string note)
        {
            // Conditions are gathered first because the HQL text must be complete before any
            // parameter can be bound.
            var conditions = "";
            // A null or empty list adds no filter, which also avoids an IN over an empty list.
            if (employeeIds != null && employeeIds.Count > 0)
                conditions += " AND detail.Employee.Id IN (:employeeIds)";
            if (userIds != null && userIds.Count > 0)
                conditions += " AND vacationEmployee.UserEdited.Id IN (:userIds)";
            if (branch != null)
                conditions += " AND detail.Employee.Branch.Id = :branchId";
            // A toNumber of zero or less drops the number range, and fromNumber is then ignored.
            if (toNumber > 0)
                conditions += " AND vacationEmployee.Number BETWEEN :fromNumber AND :toNumber";
            if (vacation != null)
                conditions += " AND vacationEmployee.Vacation.Id = :vacationId";
            if (!string.IsNullOrEmpty(note))
                conditions += " AND vacationEmployee.Note LIKE :note";
            // The code filter always applies. A null code gives the pattern "%%", and COALESCE
            // lets runs whose code is null match as empty text.
            var query = Session.CreateQuery($@"
                SELECT detail
                FROM VacationEmployeeDetailVO as detail
                JOIN detail.VacationEmployee as vacationEmployee
                WHERE vacationEmployee.CalculationDate BETWEEN :from AND :to
                    AND COALESCE(vacationEmployee.Code, '') LIKE :code
                    {conditions}
                ORDER BY vacationEmployee.Number, detail.CalculateFrom")
                .SetParameter("from", from)
                .SetParameter("to", to)
                .SetParameter("code", "%" + code + "%");
            // These checks must mirror the ones that built the conditions, because a named
            // parameter left unbound, or bound without appearing in the text, makes the query
            // fail.
            if (employeeIds != null && employeeIds.Count > 0)
                query.SetParameterList("employeeIds", employeeIds);
            if (userIds != null && userIds.Count > 0)
                query.SetParameterList("userIds", userIds);
            if (branch != null)
                query.SetParameter("branchId", branch.Id);
            if (toNumber > 0)
                query.SetParameter("fromNumber", fromNumber).SetParameter("toNumber", toNumber);
            if (vacation != null)
                query.SetParameter("vacationId", vacation.Id);
            if (!string.IsNullOrEmpty(note))
                query.SetParameter("note", "%" + note + "%");
            // Rows come grouped by run number and, within a run, by the start of each accrual
            // period.
            return await query.ListAsync<VacationEmployeeDetailVO>();
        }
    }
}
