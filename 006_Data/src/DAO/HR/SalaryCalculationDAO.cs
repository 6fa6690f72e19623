/*
 * Reads salary calculation runs and their per-employee rows through the inherited NHibernate
 * session: single runs, numbering and duplicate checks, and several list and report queries. The
 * list and report queries share the nested RunFilter, whose Conditions method writes the WHERE
 * text and whose Bind method sets the matching parameters. Conditions must be called first on a
 * filter because it records whether the clauses target the run or its employee rows, and Bind
 * reads that flag. GetSalaryElementCalcEmployee runs one main query and two follow-up queries,
 * then flattens each employee row with its items into one variable-length array.
 */
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.Salary;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR
{
    /// <summary>
    /// Salary calculation runs, their employee rows and the reports over them.
    /// </summary>
    public class SalaryCalculationDAO : RepositoryBase
    {
        public async Task<SalaryCalculationVO> GetById(Guid salaryCalculationId)
        {
            // Returns null when no run has that id.
            return await Session.GetAsync<SalaryCalculationVO>(salaryCalculationId);
        }

        public async Task<SalaryCalculationVO> GetSalaryCalculationBy(string code)
        {
            // SetMaxResults(1) makes UniqueResultAsync return one match instead of failing when
            // several runs share a code, and null when none does.
            return await Session.CreateQuery("FROM SalaryCalculationVO as salaryCalculation WHERE salaryCalculation.Code = :code")
                .SetParameter("code", code)
                .SetMaxResults(1)
                .UniqueResultAsync<SalaryCalculationVO>();
        }

        /// <summary>
        /// The next run number.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            // MAX over an empty table is null and becomes 0, so the first run is number 1 and
            // later runs get the current highest plus one.
            return (await Session.CreateQuery("SELECT MAX(salaryCalculation.Number) FROM SalaryCalculationVO as salaryCalculation")
                .UniqueResultAsync<int?>() ?? 0) + 1;
        }

        /// <summary>
        /// The code of the highest-numbered run, "0" when there is none.
        /// </summary>
        public async Task<string> GetLastCode()
        {
            // Yields the code of the highest-numbered run, or the text "0" instead of null when
            // there are no runs.
            return await Session.CreateQuery("SELECT salaryCalculation.Code FROM SalaryCalculationVO as salaryCalculation ORDER BY salaryCalculation.Number DESC")
                .SetMaxResults(1)
                .UniqueResultAsync<string>() ?? "0";
        }

        /// <summary>
        /// True when another run has the same code.
        /// </summary>
        public async Task<bool> IsCodeExist(SalaryCalculationVO salaryCalculation)
        {
            // Excluding the run's own Id means a saved run keeps its code on a later save without
            // counting as a duplicate of itself.
            return await Session.CreateQuery(@"
                SELECT COUNT(salaryCalculation.Id) FROM SalaryCalculationVO as salaryCalculation
                WHERE salaryCalculation.Code = :code AND salaryCalculation.Id <> :id")
                .SetParameter("code", salaryCalculation.Code)
                .SetParameter("id", salaryCalculation.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// True when another run already calculated the employee's salary for the month of
        /// salaryMonth.
        /// </summary>
        public async Task<bool> HasSalaryCalculated(Guid employeeId, Guid salaryCalculationId, DateTime salaryMonth)
        {
            // The month becomes a half-open window from day 1 to day 1 of the next month, so any
            // day or time inside salaryMonth gives the same result, and AddMonths rolls December
            // into January of the next year. The given run is excluded, so recalculating it does
            // not report itself.
            return await Session.CreateQuery(@"
                SELECT COUNT(salaryCalcEmployee.Id)
                FROM SalaryCalcEmployeeVO as salaryCalcEmployee
                JOIN salaryCalcEmployee.SalaryCalculation as salaryCalculation
                WHERE salaryCalcEmployee.Employee.Id = :employeeId
                    AND salaryCalculation.Id <> :salaryCalculationId
                    AND salaryCalculation.SalaryMonth >= :monthStart AND salaryCalculation.SalaryMonth < :monthEnd")
                .SetParameter("employeeId", employeeId)
                .SetParameter("salaryCalculationId", salaryCalculationId)
                .SetParameter("monthStart", new DateTime(salaryMonth.Year, salaryMonth.Month, 1))
                .SetParameter("monthEnd", new DateTime(salaryMonth.Year, salaryMonth.Month, 1).AddMonths(1))
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// Null both when the employee has no service end date and when no employee has that id.
        /// </summary>
        public async Task<DateTime?> getEmployeeServiceEndDate(Guid employeeId)
        {
            return await Session.CreateQuery("SELECT employee.ServiceEndDate FROM EmployeeVO as employee WHERE employee.Id = :employeeId")
                .SetParameter("employeeId", employeeId)
                .UniqueResultAsync<DateTime?>();
        }

        /// <summary>
        /// Runs of the filter. Rows: Id, Code, Number, SalaryMonth, LocalName, EnglishName, Note,
        /// CalcDate, the five totals, EmployeeCount, branch names, department names.
        /// </summary>
        public async Task<IList> GetSalaryCalculationListBy(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee,
            string code, IList<Guid> userIds, string note, IList<Guid> departmentIds)
        {
            // The filter is used in two steps: Conditions inside the interpolated text below, then
            // Bind on the created query.
            var filter = new RunFilter(from, to, fromCode, toCode, branch, employee, code, userIds, note, departmentIds);
            // Conditions(false) puts the department test on the run itself. The employee is not a
            // column of the run, so it is tested through EXISTS on the run's employee rows, using
            // :employeeId, which Bind sets whenever employee is not null. Branch and department
            // are left-joined, so runs without them still appear, with null names.
            var query = Session.CreateQuery($@"
                SELECT salaryCalculation.Id, salaryCalculation.Code, salaryCalculation.Number, salaryCalculation.SalaryMonth,
                    salaryCalculation.LocalName, salaryCalculation.EnglishName, salaryCalculation.Note, salaryCalculation.CalcDate,
                    salaryCalculation.BasicSalaryTotal, salaryCalculation.AllowanceTotal, salaryCalculation.DeductionTotal,
                    salaryCalculation.OnceOffAllowanceTotal, salaryCalculation.OnceOffDeductionTotal, salaryCalculation.EmployeeCount,
                    branch.LocalName, branch.EnglishName, department.LocalName, department.EnglishName
                FROM SalaryCalculationVO as salaryCalculation
                LEFT JOIN salaryCalculation.Branch as branch
                LEFT JOIN salaryCalculation.Department as department
                WHERE {filter.Conditions(false)}
                    {(employee == null ? "" : "AND EXISTS (FROM SalaryCalcEmployeeVO as employeeRow WHERE employeeRow.SalaryCalculation = salaryCalculation AND employeeRow.Employee.Id = :employeeId)")}
                ORDER BY salaryCalculation.Number");
            // Building the interpolated string already called Conditions, so the flag Bind reads
            // is set before binding.
            return await filter.Bind(query).SetReadOnly(true).ListAsync();
        }

        /// <summary>
        /// Two row lists for the runs of the filter: [0] the calculated element items (run Id,
        /// Code, SalaryMonth, Amount, Note, ElementKind, element Code, names, IsDefault,
        /// IsBasicSalary, employee Id, Code, names); [1] the once-off items (run Id, Code,
        /// SalaryMonth, once-off Kind, Amount, Note, element Code, names, employee Id, Code,
        /// names).
        /// </summary>
        public async Task<IList> GetSalaryMonthlyReport(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee,
            string code, IList<Guid> userIds, string note, IList<Guid> departmentIds, ClassificationVO classification, ProjectVO project)
        {
            // Classification and project take effect only on employee-row queries, which both
            // queries here are.
            var filter = new RunFilter(from, to, fromCode, toCode, branch, employee, code, userIds, note, departmentIds, classification, project);
            // Conditions(true) moves the department test onto the employee's department and adds
            // the employee, classification and project tests, since every item belongs to an
            // employee row. Inner joins leave out items whose element item or element is missing.
            var elementItems = await filter.Bind(Session.CreateQuery($@"
                SELECT salaryCalculation.Id, salaryCalculation.Code, salaryCalculation.SalaryMonth, item.Amount, item.Note,
                    elementItem.ElementKind, element.Code, element.LocalName, element.EnglishName, element.IsDefault, element.IsBasicSalary,
                    employee.Id, employee.Code, employee.LocalName, employee.EnglishName
                FROM SalaryCalculatedElementItemVO as item
                JOIN item.SalaryCalcEmployee as salaryCalcEmployee
                JOIN salaryCalcEmployee.SalaryCalculation as salaryCalculation
                JOIN salaryCalcEmployee.Employee as employee
                JOIN item.SalaryElementItem as elementItem
                JOIN elementItem.Element as element
                WHERE {filter.Conditions(true)}
                ORDER BY salaryCalculation.Number, employee.Number")).SetReadOnly(true).ListAsync();
            // The element is left-joined, so once-off items without one appear with null element
            // columns; Conditions runs again on the same filter before its Bind, setting the same
            // flag.
            var onceOffItems = await filter.Bind(Session.CreateQuery($@"
                SELECT salaryCalculation.Id, salaryCalculation.Code, salaryCalculation.SalaryMonth, salaryOnceOff.Kind, item.Amount, item.Note,
                    element.Code, element.LocalName, element.EnglishName,
                    employee.Id, employee.Code, employee.LocalName, employee.EnglishName
                FROM SalaryOnceOffItemVO as item
                JOIN item.SalaryOnceOff as salaryOnceOff
                JOIN item.SalaryCalcEmployee as salaryCalcEmployee
                JOIN salaryCalcEmployee.SalaryCalculation as salaryCalculation
                JOIN salaryCalcEmployee.Employee as employee
                LEFT JOIN item.Element as element
                WHERE {filter.Conditions(true)}
                ORDER BY salaryCalculation.Number, employee.Number")).SetReadOnly(true).ListAsync();
            // Element items are at index 0 and once-off items at index 1.
            return new List<IList> { elementItems, onceOffItems };
        }

        /// <summary>
        /// Employee rows of the runs of the filter, without zero salaries unless showZeroSalary is
        /// Yes. Row: Id, the six totals, Note, WorkingDays, run Id, Code, names, SalaryMonth, entry
        /// voucher Id, employee Id, names, Code, JoiningDate, profession, classification and
        /// default project (Code and names each); then the first once-off item (Id, Amount,
        /// Quantity, element names) or null, then seven columns for each calculated element item
        /// (Id, Amount, Note, element item Id, ElementKind, element names).
        /// </summary>
        public async Task<IList> GetSalaryElementCalcEmployee(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee,
            string code, IList<Guid> userIds, string note, IList<Guid> departmentIds, ClassificationVO classification, ProjectVO project,
            CommonVO.ToggleOption showZeroSalary)
        {
            var filter = new RunFilter(from, to, fromCode, toCode, branch, employee, code, userIds, note, departmentIds, classification, project);
            // Zero net salaries are left out unless showZeroSalary is Yes. Each row has 29
            // columns, indices 0 to 28, and index 0, the employee row Id, links it to the
            // follow-up queries.
            var rows = await filter.Bind(Session.CreateQuery($@"
                SELECT salaryCalcEmployee.Id, salaryCalcEmployee.BasicSalary, salaryCalcEmployee.AllowanceTotal, salaryCalcEmployee.DeductionTotal,
                    salaryCalcEmployee.OnceOffAllowanceTotal, salaryCalcEmployee.OnceOffDeductionTotal, salaryCalcEmployee.NetSalaryTotal,
                    salaryCalcEmployee.Note, salaryCalcEmployee.WorkingDays,
                    salaryCalculation.Id, salaryCalculation.Code, salaryCalculation.LocalName, salaryCalculation.EnglishName,
                    salaryCalculation.SalaryMonth, entryVoucher.Id,
                    employee.Id, employee.LocalName, employee.EnglishName, employee.Code, employee.JoiningDate,
                    profession.Code, profession.LocalName, profession.EnglishName,
                    classification.Code, classification.LocalName, classification.EnglishName,
                    project.Code, project.LocalName, project.EnglishName
                FROM SalaryCalcEmployeeVO as salaryCalcEmployee
                JOIN salaryCalcEmployee.SalaryCalculation as salaryCalculation
                JOIN salaryCalcEmployee.Employee as employee
                LEFT JOIN salaryCalculation.EntryVoucher as entryVoucher
                LEFT JOIN employee.Profession as profession
                LEFT JOIN employee.Classification as classification
                LEFT JOIN employee.DefaultProject as project
                WHERE {filter.Conditions(true)}
                    {(showZeroSalary == CommonVO.ToggleOption.Yes ? "" : "AND salaryCalcEmployee.NetSalaryTotal <> 0")}
                ORDER BY salaryCalculation.Number, employee.Number")).SetReadOnly(true).ListAsync<object[]>();
            // Returning early skips both follow-up queries and keeps an empty list out of their IN
            // clauses.
            if (rows.Count == 0)
                return new List<object[]>();

            var ids = rows.Select(o => (Guid)o[0]).Distinct().ToList();
            // Grouped by employee row Id; a lookup on an id with no items yields an empty
            // sequence, so the indexing below never fails.
            var onceOffItems = (await Session.CreateQuery(@"
                SELECT item.SalaryCalcEmployee.Id, item.Id, item.Amount, item.Quantity, element.LocalName, element.EnglishName
                FROM SalaryOnceOffItemVO as item
                LEFT JOIN item.Element as element
                WHERE item.SalaryCalcEmployee.Id IN (:ids)")
                .SetParameterList("ids", ids).ListAsync<object[]>()).ToLookup(o => (Guid)o[0]);
            // Element items of the same employee rows, inner-joined to their element item and
            // element, also grouped by employee row Id.
            var elementItems = (await Session.CreateQuery(@"
                SELECT item.SalaryCalcEmployee.Id, item.Id, item.Amount, item.Note, elementItem.Id, elementItem.ElementKind,
                    element.LocalName, element.EnglishName
                FROM SalaryCalculatedElementItemVO as item
                JOIN item.SalaryElementItem as elementItem
                JOIN elementItem.Element as element
                WHERE item.SalaryCalcEmployee.Id IN (:ids)")
                .SetParameterList("ids", ids).ListAsync<object[]>()).ToLookup(o => (Guid)o[0]);

            var result = new List<object[]>();
            foreach (var row in rows)
            {
                var id = (Guid)row[0];
                // Only the first once-off item of an employee row is taken; any further ones are
                // not in the result.
                var onceOff = onceOffItems[id].FirstOrDefault();
                // The once-off part is either a single null or five columns (Id, Amount, Quantity,
                // names), and each element item adds seven, so element columns start at index 30
                // or 34. With two element items a row has 29 + 1 + 14 = 44 columns without a
                // once-off item and 29 + 5 + 14 = 48 with one. Skip(1) drops the repeated employee
                // row Id from each follow-up row.
                var columns = row.Concat(onceOff == null ? new object[] { null } : onceOff.Skip(1))
                    .Concat(elementItems[id].SelectMany(o => o.Skip(1)));
                result.Add(columns.ToArray());
            }
            return result;
        }

        /// <summary>
        /// [0]: rows of the once-off items of the employee rows: Id, Amount, element names, once-off
        /// Kind and Id, employee Id, employee row Id.
        /// </summary>
        public async Task<IList> GetSalaryElementItems_OnceOffItems(List<Guid> salaryElementIds, List<Guid> salaryCalcEmployeeIds)
        {
            // Returns the usual shape, a list holding one empty list, so callers can still read
            // [0]; this also keeps an empty list out of the IN clause.
            if (salaryCalcEmployeeIds == null || salaryCalcEmployeeIds.Count == 0)
                return new List<IList> { new List<object[]>() };
            // The element is left-joined, so items without one keep null names.
            var onceOffItems = await Session.CreateQuery(@"
                SELECT item.Id, item.Amount, element.LocalName, element.EnglishName, salaryOnceOff.Kind, salaryOnceOff.Id,
                    item.Employee.Id, item.SalaryCalcEmployee.Id
                FROM SalaryOnceOffItemVO as item
                JOIN item.SalaryOnceOff as salaryOnceOff
                LEFT JOIN item.Element as element
                WHERE item.SalaryCalcEmployee.Id IN (:ids)")
                .SetParameterList("ids", salaryCalcEmployeeIds)
                .SetReadOnly(true)
                .ListAsync();
            return new List<IList> { onceOffItems };
        }

        /// <summary>
        /// The search filter of the run lists and reports: the month range, the number range (when
        /// toCode is set), branch, code, the users who edited the run, note and departments; on
        /// employee rows also the employee, classification and default project.
        /// </summary>
        class RunFilter(DateTime from, DateTime to, int fromCode, int toCode, BranchVO branch, EmployeeVO employee,
            string code, IList<Guid> userIds, string note, IList<Guid> departmentIds, ClassificationVO classification = null, ProjectVO project = null)
        {
            /// <summary>
            /// Set by Conditions and read by Bind, so Conditions must run on the filter before
            /// Bind. It decides whether the department, classification and project clauses and
            /// parameters target the employee row.
            /// </summary>
            bool employeeRows;

            public string Conditions(bool onEmployeeRows)
            {
                employeeRows = onEmployeeRows;
                // The month range and the code text apply to every query, and BETWEEN includes
                // both ends.
                var conditions = @"salaryCalculation.SalaryMonth BETWEEN :from AND :to
                    AND (salaryCalculation.Code LIKE :code OR salaryCalculation.LocalName LIKE :code OR salaryCalculation.EnglishName LIKE :code)";
                // The number range is added only when toCode is positive, so fromCode alone
                // filters nothing.
                if (toCode > 0)
                    conditions += " AND salaryCalculation.Number BETWEEN :fromCode AND :toCode";
                if (branch != null)
                    conditions += " AND salaryCalculation.Branch.Id = :branchId";
                // A null or empty user list means no user filter, which also keeps an empty list
                // out of the IN clause.
                if (userIds != null && userIds.Count > 0)
                    conditions += " AND salaryCalculation.UserEdited.Id IN (:userIds)";
                // Note is matched only for non-empty text, while code is always matched, as '%%'
                // when empty.
                if (!string.IsNullOrEmpty(note))
                    conditions += " AND salaryCalculation.Note LIKE :note";
                // The alias salaryCalcEmployee exists only in employee-row queries, so there
                // departments are matched on the employee, and otherwise on the run.
                if (departmentIds != null && departmentIds.Count > 0)
                    conditions += employeeRows ? " AND salaryCalcEmployee.Employee.Department.Id IN (:departmentIds)" : " AND salaryCalculation.Department.Id IN (:departmentIds)";
                if (employeeRows && employee != null)
                    conditions += " AND salaryCalcEmployee.Employee.Id = :employeeId";
                if (employeeRows && classification != null)
                    conditions += " AND salaryCalcEmployee.Employee.Classification.Id = :classificationId";
                if (employeeRows && project != null)
                    conditions += " AND salaryCalcEmployee.Employee.DefaultProject.Id = :projectId";
                return conditions;
            }

            /// <summary>
            /// Each parameter is set under the same test that added its placeholder in Conditions;
            /// code and note are wrapped in % for substring matches.
            /// </summary>
            public IQuery Bind(IQuery query)
            {
                query.SetParameter("from", from).SetParameter("to", to).SetParameter("code", "%" + code + "%");
                if (toCode > 0)
                    query.SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
                if (branch != null)
                    query.SetParameter("branchId", branch.Id);
                if (userIds != null && userIds.Count > 0)
                    query.SetParameterList("userIds", userIds);
                if (!string.IsNullOrEmpty(note))
                    query.SetParameter("note", "%" + note + "%");
                if (departmentIds != null && departmentIds.Count > 0)
                    query.SetParameterList("departmentIds", departmentIds);
                // Unlike the other employee-row parameters this one ignores the flag, because the
                // run list's EXISTS clause also uses :employeeId.
                if (employee != null)
                    query.SetParameter("employeeId", employee.Id);
                // Classification and project are bound only in employee-row mode, matching the
                // clauses Conditions added.
                if (employeeRows && classification != null)
                    query.SetParameter("classificationId", classification.Id);
                if (employeeRows && project != null)
                    query.SetParameter("projectId", project.Id);
                return query;
            }
        }
    }
}
