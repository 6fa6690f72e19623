/*
 * Reads employee requests through the NHibernate session inherited from RepositoryBase. It loads
 * one request by id and returns a filtered list of projected rows. It also returns the names
 * behind drop-down values stored in dynamic controls, and for each request type the last code, the
 * next number and a code check. The filtered list adds its optional WHERE clauses in one place and
 * binds their parameters in another, each under the same test, so the two halves must change
 * together. Record navigation is passed through to generic helpers of the base class.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR.HRCommon
{
    public class EmployeeRequestDAO : RepositoryBase
    {
        public async Task<EmployeeRequestVO> GetEmployeeRequestByID(Guid employeeRequestID)
        {
            // GetAsync looks the request up by primary key and yields null when no request has
            // that id.
            return await Session.GetAsync<EmployeeRequestVO>(employeeRequestID);
        }

        /// <summary>
        /// Requests of the filter dated in the range. Rows: Id, Code, EnglishName, LocalName,
        /// Number, SpecialNumber, Description, Note, RequestDate, Status, the request type, and with
        /// withJsonData the stored dynamic-control JSON ("[]" when none). Empty texts are "".
        /// </summary>
        public async Task<IList> GetEmployeeRequestBy(DateTime fromDate, DateTime toDate, string name, string code, int fromNumber, int toNumber,
            string specialNumber, string description, string note, EmployeeRequestVO.Statuses? status, BranchVO branch, HRDictionaryVO department,
            EmployeeVO employee, EmployeeRequestPropertyVO property, bool withJsonData)
        {
            // Optional filters are appended here and bound further down under the very same tests;
            // keep both lists in step so that every placeholder added here gets its SetParameter
            // below.
            var conditions = "";
            // The number range applies only when toNumber is positive, so fromNumber alone filters
            // nothing; fromNumber 5 with toNumber 9 keeps numbers 5 through 9 inclusive.
            if (toNumber > 0)
                conditions += " AND request.Number BETWEEN :fromNumber AND :toNumber";
            if (status.HasValue)
                conditions += " AND request.Status = :status";
            if (branch != null)
                conditions += " AND request.Branch.Id = :branchId";
            if (department != null)
                conditions += " AND request.Department.Id = :departmentId";
            if (employee != null)
                conditions += " AND request.Employee.Id = :employeeId";
            if (property != null)
                conditions += " AND request.EmployeeRequestProperty.Id = :propertyId";
            // Column 10 is the joined request type entity itself, and the optional JSON column
            // makes each row 12 wide instead of 11. Text filters are wrapped in % below, so an
            // empty or null text becomes '%%' and matches everything. The COALESCE on each
            // filtered column lets rows with null values still match that; the name test uses the
            // explicit :name = '%%' escape instead, because its columns are not coalesced.
            var query = Session.CreateQuery($@"
                SELECT request.Id, COALESCE(request.Code, ''), COALESCE(request.EnglishName, ''), COALESCE(request.LocalName, ''), request.Number,
                    COALESCE(request.SpecialNumber, ''), COALESCE(request.Description, ''), COALESCE(request.Note, ''), request.RequestDate,
                    request.Status, property {(withJsonData ? ", COALESCE(request.JsonData, '[]')" : "")}
                FROM EmployeeRequestVO as request
                JOIN request.EmployeeRequestProperty as property
                WHERE request.RequestDate BETWEEN :fromDate AND :toDate
                    AND (request.LocalName LIKE :name OR request.EnglishName LIKE :name OR :name = '%%')
                    AND COALESCE(request.Code, '') LIKE :code
                    AND COALESCE(request.SpecialNumber, '') LIKE :specialNumber
                    AND COALESCE(request.Description, '') LIKE :description
                    AND COALESCE(request.Note, '') LIKE :note
                    {conditions}
                ORDER BY request.Number")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("name", "%" + name + "%")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("specialNumber", "%" + specialNumber + "%")
                .SetParameter("description", "%" + description + "%")
                .SetParameter("note", "%" + note + "%");
            if (toNumber > 0)
                query.SetParameter("fromNumber", fromNumber).SetParameter("toNumber", toNumber);
            if (status.HasValue)
                query.SetParameter("status", status.Value);
            if (branch != null)
                query.SetParameter("branchId", branch.Id);
            if (department != null)
                query.SetParameter("departmentId", department.Id);
            if (employee != null)
                query.SetParameter("employeeId", employee.Id);
            if (property != null)
                query.SetParameter("propertyId", property.Id);
            // Each element is an object[] in the SELECT's column order, sorted by request number.
            return await query.ListAsync();
        }

        /// <summary>
        /// Names of the entities chosen in drop-down controls: one row list (Id, EnglishName,
        /// LocalName) per kind of drop-down.
        /// </summary>
        public async Task<IList> GetEntitiesNamesById(List<DynamicControlData> controlsData)
        {
            // Holds one row list for each drop-down kind that yields at least one id, so an empty
            // input returns an empty list.
            var lists = new List<IList>();
            // Controls without a drop-down kind are ignored; grouping lets each entity be read
            // with a single IN query.
            foreach (var kind in controlsData.Where(o => o.DropDownKind.HasValue).GroupBy(o => o.DropDownKind.Value))
            {
                // The entity name goes straight into the HQL text, so it comes only from this
                // fixed switch; unmapped kinds get null and are skipped below.
                var entity = kind.Key switch
                {
                    EmployeeRequestPropertyDetailVO.DropDownKinds.Users => nameof(UserVO),
                    EmployeeRequestPropertyDetailVO.DropDownKinds.CustomerSupplier => "CustomerSupplierVO",
                    EmployeeRequestPropertyDetailVO.DropDownKinds.Branch => nameof(BranchVO),
                    EmployeeRequestPropertyDetailVO.DropDownKinds.Department => nameof(HRDictionaryVO),
                    EmployeeRequestPropertyDetailVO.DropDownKinds.Employee => nameof(EmployeeVO),
                    _ => null
                };
                // Stored values are turned into text and parsed as GUIDs; unparseable values and
                // Guid.Empty are dropped and duplicates collapse, so the same employee chosen in
                // two controls gives one id.
                var ids = kind.Select(o => Guid.TryParse(Convert.ToString(o.ControlData), out var id) ? id : Guid.Empty).Where(o => o != Guid.Empty).Distinct().ToList();
                if (entity == null || ids.Count == 0)
                    continue;
                // Rows are Id, EnglishName, LocalName, with null names as ''. Rows do not carry
                // their kind, and skipped kinds leave no placeholder, so list positions do not
                // follow a fixed order of kinds.
                lists.Add(await Session.CreateQuery($"SELECT entity.Id, COALESCE(entity.EnglishName, ''), COALESCE(entity.LocalName, '') FROM {entity} as entity WHERE entity.Id IN (:ids)")
                    .SetParameterList("ids", ids)
                    .ListAsync());
            }
            return lists;
        }

        /// <summary>
        /// The code of the type's highest-numbered request; null when the type has none.
        /// </summary>
        public async Task<string> GetEmployeeRequestCode(Guid propertyId)
        {
            // Descending Number with one result gives the code of the type's highest-numbered
            // request; UniqueResultAsync yields null when the type has none.
            return await Session.CreateQuery(@"
                SELECT request.Code FROM EmployeeRequestVO as request
                WHERE request.EmployeeRequestProperty.Id = :propertyId ORDER BY request.Number DESC")
                .SetParameter("propertyId", propertyId)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
        }

        /// <summary>
        /// The next request number of the type.
        /// </summary>
        public async Task<int> GetLastEmployeeRequestNumber(Guid propertyId)
        {
            // MAX over no rows is null, so a type's first request gets 1; with numbers 1, 2 and 7
            // the next is 8.
            return (await Session.CreateQuery("SELECT MAX(request.Number) FROM EmployeeRequestVO as request WHERE request.EmployeeRequestProperty.Id = :propertyId")
                .SetParameter("propertyId", propertyId)
                .UniqueResultAsync<int?>() ?? 0) + 1;
        }

        /// <summary>
        /// True when a request of the type already has the code.
        /// </summary>
        public async Task<bool> IsCodeExist(string code, Guid propertyId)
        {
            // Compares the exact code within one request type only; the same code under another
            // type does not count.
            return await Session.CreateQuery(@"
                SELECT COUNT(request.Id) FROM EmployeeRequestVO as request
                WHERE request.Code = :code AND request.EmployeeRequestProperty.Id = :propertyId")
                .SetParameter("code", code)
                .SetParameter("propertyId", propertyId)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// These navigation methods hand EmployeeRequestVO to the base class's generic helpers and
        /// return the Guid those helpers yield.
        /// </summary>
        public async Task<Guid> GetFirstEmployeeRequest() => await this.GetFirst<EmployeeRequestVO>();

        public async Task<Guid> GetLastEmployeeRequest() => await this.GetLast<EmployeeRequestVO>();

        public async Task<Guid> GetNextEmployeeRequest(int number) => await this.GetNext<EmployeeRequestVO>(number);

        public async Task<Guid> GetPreviousEmployeeRequest(int number) => await this.GetPrevious<EmployeeRequestVO>(number);
    }
}
