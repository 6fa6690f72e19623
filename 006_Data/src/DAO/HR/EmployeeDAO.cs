/*
 * Reads employees from the session, either as whole EmployeeVO entities or as read-only rows of
 * object arrays. Single lookups go through GetAsync or byProperty and give null when nothing
 * matches. The list queries splice listColumns and listJoins into HQL text, and GetEmployeeListBy
 * also appends optional condition fragments. A parameter is bound only under the same test that
 * added its fragment, so each test and its binding must change together. Most methods that take an
 * id or code list return an empty list without querying when the list is null or empty.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.HR;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR
{
    /// <summary>
    /// Session comes from RepositoryBase, and every query here runs on it.
    /// </summary>
    public class EmployeeDAO : RepositoryBase
    {
        /// <summary>
        /// Columns shared by the employee lists, in the order EmployeeBE reads them.
        /// </summary>
        const string listColumns = @"employee.Id, employee.EmployeeID, employee.Number, employee.Code, employee.Gender,
            employee.LocalName, employee.EnglishName, employee.DateOfBirth, employee.JoiningDate,
            profession.LocalName, profession.EnglishName, nationality.LocalName, nationality.EnglishName,
            contact.Photo, contact.Email";

        /// <summary>
        /// These are LEFT joins, so an employee with no profession, nationality or contact still
        /// gets a row, with nulls in those columns. Any query that uses listColumns must also
        /// include these joins, because they declare the profession, nationality and contact
        /// aliases.
        /// </summary>
        const string listJoins = @"LEFT JOIN employee.Profession as profession
            LEFT JOIN employee.Nationality as nationality
            LEFT JOIN employee.Contact as contact";

        public async Task<EmployeeVO> GetEmployeeBy(Guid id)
        {
            return await Session.GetAsync<EmployeeVO>(id);
        }

        /// <summary>
        /// Duplicate ids are removed before binding, so each employee comes back once. A null or
        /// empty list returns early, which avoids sending an empty IN list to the database.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeBy(IList<Guid> employeeIds)
        {
            if (employeeIds == null || employeeIds.Count == 0)
                return new List<EmployeeVO>();
            return await Session.CreateQuery("FROM EmployeeVO as employee WHERE employee.Id IN (:employeeIds)")
                .SetParameterList("employeeIds", employeeIds.Distinct().ToList())
                .ListAsync<EmployeeVO>();
        }

        /// <summary>
        /// The employee with everything a salary or vacation calculation reads.
        /// </summary>
        public async Task<EmployeeVO> GetEmployeeByForSalaryCalc(Guid employeeId)
        {
            return await Session.GetAsync<EmployeeVO>(employeeId);
        }

        public async Task<EmployeeVO> GetEmployeeByNumber(int number)
        {
            // Number is an int property, so it is passed as a boxed value to byProperty, which
            // binds it as a parameter.
            return await byProperty("Number", number);
        }

        /// <summary>
        /// Null when no employee has the code.
        /// </summary>
        public async Task<EmployeeVO> GetEmployeeByCode(string code)
        {
            return await byProperty("Code", code);
        }

        public async Task<IList<EmployeeVO>> GetEmployeeByCodes(List<string> codes)
        {
            if (codes == null || codes.Count == 0)
                return new List<EmployeeVO>();
            return await Session.CreateQuery("FROM EmployeeVO as employee WHERE employee.Code IN (:codes)")
                .SetParameterList("codes", codes)
                .ListAsync<EmployeeVO>();
        }

        public async Task<EmployeeVO> GetEmployeeFirst()
        {
            // Loads the full entity for whatever id GetFirst returns, through the same GetAsync as
            // GetEmployeeBy(Guid).
            return await GetEmployeeBy(await this.GetFirst<EmployeeVO>());
        }

        public async Task<EmployeeVO> GetEmployeeLast()
        {
            return await GetEmployeeBy(await this.GetLast<EmployeeVO>());
        }

        public async Task<IList<EmployeeVO>> GetEmployeeDepartmentBy(Guid departmentId)
        {
            // Rows are sorted by Number, not by name or code.
            return await Session.CreateQuery("FROM EmployeeVO as employee WHERE employee.Department.Id = :departmentId ORDER BY employee.Number")
                .SetParameter("departmentId", departmentId)
                .ListAsync<EmployeeVO>();
        }

        public async Task<string> GetEmployeeName(Guid employeeId)
        {
            var employee = await Session.GetAsync<EmployeeVO>(employeeId);
            // An unknown id gives a null entity, and the null-conditional turns that into a null
            // name instead of an exception.
            return employee?.Name;
        }

        /// <summary>
        /// The highest employee number, 0 when there is none.
        /// </summary>
        public async Task<int> GetLastEmployeeNumber()
        {
            // MAX over no rows yields null, which is read as int? and turned into 0. For example,
            // with numbers 3 and 7 the result is 7, and with no employees it is 0.
            return await Session.CreateQuery("SELECT MAX(employee.Number) FROM EmployeeVO as employee")
                .UniqueResultAsync<int?>() ?? 0;
        }

        /// <summary>
        /// True when another employee has the same EmployeeID.
        /// </summary>
        public async Task<bool> IsIDExist(EmployeeVO employee)
        {
            // The employee's own Id is excluded, so a record being saved unchanged does not count
            // as a clash with itself.
            return await Session.CreateQuery(@"
                SELECT COUNT(employee.Id) FROM EmployeeVO as employee
                WHERE employee.EmployeeID = :employeeID AND employee.Id <> :id")
                .SetParameter("employeeID", employee.EmployeeID)
                .SetParameter("id", employee.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// True when another employee has the same code.
        /// </summary>
        public async Task<bool> IsCodeExist(EmployeeVO employee) => await this.IsCodeExist<EmployeeVO>(employee.Id, employee.Code);

        /// <summary>
        /// True when another employee has the same number.
        /// </summary>
        public async Task<bool> IsNumberExist(EmployeeVO employee) => await this.IsNumberExist<EmployeeVO>(employee.Id, employee.Number);

        public async Task<List<Guid>> GetEmployeeIdsBy(HRDictionaryVO department)
        {
            // The department must not be null, because its Id is read directly while binding.
            return (await Session.CreateQuery("SELECT employee.Id FROM EmployeeVO as employee WHERE employee.Department.Id = :departmentId")
                .SetParameter("departmentId", department.Id)
                .ListAsync<Guid>()).ToList();
        }

        public async Task<List<Guid>> GetEmployeeIdsBy(BranchVO branch)
        {
            // The branch must not be null, for the same reason as the department overload.
            return (await Session.CreateQuery("SELECT employee.Id FROM EmployeeVO as employee WHERE employee.Branch.Id = :branchId")
                .SetParameter("branchId", branch.Id)
                .ListAsync<Guid>()).ToList();
        }

        public async Task<List<Guid>> GetAllEmployeeIds()
        {
            return (await Session.CreateQuery("SELECT employee.Id FROM EmployeeVO as employee").ListAsync<Guid>()).ToList();
        }

        /// <summary>
        /// Employees whose code, number, EmployeeID or name contains the text, optionally only those
        /// of the given branches, on vacation today, without a service end, or of a status. Rows:
        /// the list columns, then classification and branch names, IDExpiry and the default
        /// project's code and names.
        /// </summary>
        public async Task<IList> GetEmployeeListBy(string code, IList<Guid> branchIds, bool isInVacation, bool isActive, EmployeeVO.EmployeeStatuses? status)
        {
            // The fragments are HQL text appended after the search condition, and every one starts
            // with AND.
            var conditions = "";
            if (branchIds != null && branchIds.Count > 0)
                conditions += " AND branch.Id IN (:branchIds)";
            // An order counts while today lies between FromDate and ReturnDate, or ToDate when
            // ReturnDate is null. For example, with FromDate the 1st, ToDate the 20th and
            // ReturnDate the 10th, the employee is not matched on the 15th.
            if (isInVacation)
                conditions += @" AND EXISTS (FROM VacationOrderVO as vacationOrder WHERE vacationOrder.Employee = employee
                    AND vacationOrder.FromDate <= :today AND COALESCE(vacationOrder.ReturnDate, vacationOrder.ToDate) >= :today)";
            // isActive and status Employed both mean no ServiceEndDate. Status Left is only
            // applied when isActive is false.
            if (isActive || status == EmployeeVO.EmployeeStatuses.Employed)
                conditions += " AND employee.ServiceEndDate IS NULL";
            else if (status == EmployeeVO.EmployeeStatuses.Left)
                conditions += " AND employee.ServiceEndDate IS NOT NULL";
            // Row indexes: 0–14 are listColumns, 15–16 classification names, 17–18 branch names,
            // 19 IDExpiry, and 20–22 the project's code and names. An empty code becomes "%%",
            // which matches every non-null value. str() lets the number be searched as text.
            var query = Session.CreateQuery($@"
                SELECT {listColumns},
                    classification.LocalName, classification.EnglishName, branch.LocalName, branch.EnglishName, employee.IDExpiry,
                    project.Code, project.LocalName, project.EnglishName
                FROM EmployeeVO as employee
                {listJoins}
                LEFT JOIN employee.Classification as classification
                LEFT JOIN employee.Branch as branch
                LEFT JOIN employee.DefaultProject as project
                WHERE (employee.Code LIKE :code OR employee.EmployeeID LIKE :code OR str(employee.Number) LIKE :code
                    OR employee.LocalName LIKE :code OR employee.EnglishName LIKE :code)
                    {conditions}
                ORDER BY employee.Number")
                .SetParameter("code", "%" + code + "%");
            // The bindings mirror the conditions above, and the same tests decide both.
            if (branchIds != null && branchIds.Count > 0)
                query.SetParameterList("branchIds", branchIds);
            if (isInVacation)
                query.SetParameter("today", DateTime.Now.Date);
            return await query.SetReadOnly(true).ListAsync();
        }

        /// <summary>
        /// Rows of the list columns for the employees with these numbers.
        /// </summary>
        public async Task<IList> GetEmployeesByNumber(IList<int> employeeNumbers)
        {
            // Returns an empty row list without querying when there are no numbers. The rows are
            // in the same listColumns order as GetEmployeeListBy's first 15 columns.
            if (employeeNumbers == null || employeeNumbers.Count == 0)
                return new List<object[]>();
            return await Session.CreateQuery($@"
                SELECT {listColumns}
                FROM EmployeeVO as employee
                {listJoins}
                WHERE employee.Number IN (:numbers)")
                .SetParameterList("numbers", employeeNumbers)
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Rows: Id, Code, EmployeeID.
        /// </summary>
        public async Task<IList> GetEmployeeListByEmployeeID(IList<string> employeeIds)
        {
            return await Session.CreateQuery("SELECT employee.Id, employee.Code, employee.EmployeeID FROM EmployeeVO as employee WHERE employee.EmployeeID IN (:employeeIds)")
                .SetParameterList("employeeIds", employeeIds)
                .ListAsync();
        }

        /// <summary>
        /// Rows: Id, Code.
        /// </summary>
        public async Task<IList> GetEmployeeListByCode(IList<string> codes)
        {
            return await Session.CreateQuery("SELECT employee.Id, employee.Code FROM EmployeeVO as employee WHERE employee.Code IN (:codes)")
                .SetParameterList("codes", codes)
                .ListAsync();
        }

        async Task<EmployeeVO> byProperty(string property, object value)
        {
            // The property name is spliced into the HQL text, while the value is bound as a
            // parameter. SetMaxResults(1) means duplicate values give one match instead of failing
            // UniqueResultAsync.
            return await Session.CreateQuery($"FROM EmployeeVO as employee WHERE employee.{property} = :value")
                .SetParameter("value", value)
                .SetMaxResults(1)
                .UniqueResultAsync<EmployeeVO>();
        }
    }
}
