/*
 * Reads salary elements and their items through NHibernate HQL and QueryOver on the session
 * inherited from RepositoryBase. A salary element is a numbered, coded, dated record for one
 * employee with an IsActive flag. An item is an amount tagged as an allowance or a deduction and
 * linked to an HR dictionary element. Some methods return mapped entities. Others project columns
 * into object arrays and rebuild partial value objects by position. GetSalaryElementsBy first
 * reads element headers, then calls GetSalaryElementItemsBy once for all of them and attaches the
 * items in memory. The remaining methods support navigation by Number and checks before saving:
 * duplicate code, same date, and whether any active element exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
namespace Data.DAO.HR
{
    /// <summary>
    /// The class has no fields of its own, so each call's result depends only on its arguments and
    /// on the data visible to the inherited Session.
    /// </summary>
    public class SalaryElementDAO : RepositoryBase
    {
        /// <summary>
        /// Returns the highest Number across all salary elements, whatever their IsActive flag or
        /// employee.
        /// </summary>
        public async System.Threading.Tasks.Task<int> GetLastNumber()
        {
            return await Session.CreateQuery(@"
			SELECt MAX (salaryElement.Number) FROM SalaryElementVO as salaryElement

			").SetMaxResults(1).UniqueResultAsync<int>();
        }

        /// <summary>
        /// Loads the full mapped entity by primary key, so the result is a session-managed entity
        /// rather than one of the partial objects built by the projection methods below.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetBy(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Id = :id
			")
                .SetParameter("id", id)
                .UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// SetMaxResults(1) makes a code shared by several elements, inactive ones included, return
        /// one of them instead of failing as a non-unique result. With no ORDER BY, which one comes
        /// back is not defined.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetByCode(string Code)
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Code = :Code
			")
                .SetParameter("Code", Code)
                .SetMaxResults(1).UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// Each optional filter has a matching flag parameter bound to 1 when the filter is unused.
        /// That turns "X = :value OR 1 = :AllX" into a condition that always passes, without
        /// changing the HQL text. Branch filters on the left-joined branch, so once a branch is
        /// given, elements whose employee has no branch drop out. Status Active binds isActive to
        /// true, All sets AllStatus to 1, and any other status binds false.
        /// </summary>
        public async System.Threading.Tasks.Task<IList> GetSalaryElementListBy(DateTime fromDate, DateTime toDate, int fromCode, int toCode, BranchVO branch, SalaryElementItemVO.ElementKinds? elementKind
           ,EmployeeVO employee, string note,IList<Guid> userIds,EmployeeVO.EmployeeStatuses employeeStatus, SalaryElementVO.ElementStatus elementStatus = SalaryElementVO.ElementStatus.All)
        {
            // The employee-status filter is appended to the end of the WHERE clause as raw HQL.
            // Employed means no ServiceEndDate and Left means one is set. Any other status adds
            // nothing, so current and former employees both pass.
            string employeeStatusSql = "";

            if (employeeStatus == EmployeeVO.EmployeeStatuses.Employed)
            {
                employeeStatusSql = "AND employee.ServiceEndDate IS NULL";
            }
            else if (employeeStatus == EmployeeVO.EmployeeStatuses.Left)
            {
                employeeStatusSql = "AND employee.ServiceEndDate IS NOT NULL";
            }


            // The name/number/code LIKE group is always bound to the wildcard-only pattern "%%",
            // so no caller text narrows rows there. When elementKind is null, Allowance is bound
            // only so the parameter has a value, and AllelementKind = 1 lets every element
            // through. When it is set, an element passes if any one of its items has that kind.
            try
            {
                // A zero upper bound is read as "no limit": fromCode 10 with toCode 0 searches
                // Numbers 10 through int.MaxValue.
                if (toCode == 0)
                {
                    toCode = int.MaxValue;
                }

                // Each row is an object[] in SELECT order: eight salary element columns, then six
                // employee columns, then three sums. The sums are basic-salary allowances,
                // allowances whose element kind is None, and deductions. After them come joining
                // date, branch, department and profession names, contact fields, nationality names
                // and default project. Anything reading rows by index depends on this order, so
                // inserting a column shifts every later position. A SUM over no matching items
                // yields null.
                return await Session.CreateQuery(@"
			            SELECT salaryElement.Id,salaryElement.Code, salaryElement.Number , salaryElement.ElementDate , salaryElement.LocalName , salaryElement.EnglishName , salaryElement.IsActive ,
			            salaryElement.Note,
			            employee.Code, employee.Number, employee.LocalName, employee.EnglishName, employee.ServiceEndDate, employee.DateOfBirth
                        , (SELECT SUM (salaryElementItem.Amount) FROM SalaryElementItemVO as salaryElementItem WHERE salaryElementItem.SalaryElement.Id = salaryElement.Id AND salaryElementItem.ElementKind = :AllowanceSum AND salaryElementItem.Element.SalaryElementKind= :salaryElementKind )
                        , (SELECT SUM (salaryElementItem.Amount) FROM SalaryElementItemVO as salaryElementItem WHERE salaryElementItem.SalaryElement.Id = salaryElement.Id AND salaryElementItem.ElementKind = :AllowanceSum AND salaryElementItem.Element.SalaryElementKind = :salaryElementKind_None )
                        , (SELECT SUM (salaryElementItem.Amount) FROM SalaryElementItemVO as salaryElementItem WHERE salaryElementItem.SalaryElement.Id = salaryElement.Id AND salaryElementItem.ElementKind = :DeductionSum)
                        , employee.JoiningDate
                        , branch.LocalName, branch.EnglishName
                        , department.LocalName, department.EnglishName
                        , profession.LocalName, profession.EnglishName
                        , contact.CellPhone, contact.Email, contact.HomeAdrees 
                        , nationality.LocalName, nationality.EnglishName
                        , defaultProject.Code,defaultProject.LocalName,defaultProject.EnglishName

                        FROM SalaryElementVO as salaryElement
			            LEFT JOIN salaryElement.Employee as employee
                        LEFT OUTER JOIN employee.Branch as branch
                        LEFT OUTER JOIN employee.Department as department
                        LEFT OUTER JOIN employee.Profession as profession
                        LEFT OUTER JOIN employee.Contact as contact
                        LEFT OUTER JOIN employee.Nationality as nationality
                        LEFT OUTER JOIN employee.DefaultProject as defaultProject

			            WHERE
			            (salaryElement.ElementDate BETWEEN :fromDate AND :toDate)
			            AND (branch.Id = :branch OR 1= :AllBranch)
			            AND (salaryElement.Number BETWEEN :fromCode AND :toCode)
			            AND ( salaryElement.Employee.Id =: employeeId OR 1=:AllEmployeeId )
			            AND ( :elementKind IN  (SELECT salaryElementItem.ElementKind FROM SalaryElementItemVO as salaryElementItem WHERE salaryElementItem.SalaryElement.Id = salaryElement.Id)  OR 1= :AllelementKind)
                        AND (salaryElement.IsActive =: isActive OR 1=:AllStatus)
			            AND
                        (
                            salaryElement.LocalName Like : code
			                OR salaryElement.EnglishName Like : code
                            OR salaryElement.Number Like : code
			                OR salaryElement.Code Like : code
                        )
                        " + employeeStatusSql + @"
			")
                    .SetParameter("fromDate", fromDate)
                    .SetParameter("toDate", toDate)
                    .SetParameter("code", "%%")
                    .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
                    .SetParameter("AllBranch", branch == null ? 1 : 0)
                    .SetParameter("fromCode", fromCode)
                    .SetParameter("toCode", toCode)
                    .SetParameter("employeeId", employee != null ? employee.Id : Guid.Empty)
                    .SetParameter("AllEmployeeId", employee == null ? 1 : 0)
                    .SetParameter("elementKind", elementKind.HasValue ? elementKind : SalaryElementItemVO.ElementKinds.Allowance)
                    .SetParameter("AllelementKind", !elementKind.HasValue ? 1 : 0)
                    .SetParameter("salaryElementKind", HRDictionaryVO.SalaryElementKinds.BasicSaraly)
                     .SetParameter("salaryElementKind_None", HRDictionaryVO.SalaryElementKinds.None)
                    .SetParameter("AllowanceSum", SalaryElementItemVO.ElementKinds.Allowance)
                    .SetParameter("DeductionSum", SalaryElementItemVO.ElementKinds.Deduction)
                    .SetParameter("isActive", (elementStatus == SalaryElementVO.ElementStatus.Active))
                    .SetParameter("AllStatus", (elementStatus == SalaryElementVO.ElementStatus.All)? 1 : 0)
                    .ListAsync();
            }
            catch (Exception ex)
            {
                // Any exception from building or running the query ends here, and the caller gets
                // null rather than an empty list, so null must be treated apart from "no matches".
                return null;
            }
        }

        /// <summary>
        /// Returns active elements for the given employees up to the end of a month, each filled
        /// with its active items.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<SalaryElementVO>> GetSalaryElementsBy
            (List<Guid> employeeIds,DateTime salaryMonth)
        {
            // Moves the cut-off to midnight of the month's last day: any day in a 30-day month
            // becomes day 30 at 00:00. Elements dated on or before that day qualify, but one
            // stored on the last day with a later time of day does not.
            salaryMonth = new DateTime(salaryMonth.Year, salaryMonth.Month, DateTime.DaysInMonth(salaryMonth.Year, salaryMonth.Month));
            // The IN filter on employee.Id drops elements without an employee despite the left
            // join. An employee with several active elements dated before the cut-off contributes
            // several entries, in no defined order.
            IList x = await Session.CreateQuery(@"
			SELECT salaryElement.Id,salaryElement.Code, salaryElement.Number , salaryElement.ElementDate , salaryElement.LocalName , salaryElement.EnglishName , salaryElement.IsActive
			, salaryElement.Note
			, employee.Id, employee.Code, employee.Number, employee.LocalName, employee.EnglishName
            , employee.JoiningDate
            , branch.LocalName, branch.EnglishName
            , department.LocalName, department.EnglishName
            , profession.LocalName, profession.EnglishName

            FROM SalaryElementVO as salaryElement
			LEFT JOIN salaryElement.Employee as employee
            LEFT OUTER JOIN employee.Branch as branch
            LEFT OUTER JOIN employee.Department as department
            LEFT OUTER JOIN employee.Profession as profession

			WHERE employee.Id IN (:employeeIds)
			AND salaryElement.IsActive = :isActive
            AND salaryElement.ElementDate <= : salaryMonth
			")
                .SetParameterList("employeeIds", employeeIds)
                .SetParameter("isActive", true)
                .SetParameter("salaryMonth", salaryMonth)
                .ListAsync();

            IList<SalaryElementVO> salaryElements = new List<SalaryElementVO>();

            int i = 0;

            // Positions must follow the SELECT list exactly, and i restarts at zero for each row.
            // Element and employee Id, Number and date use direct casts and need non-null values.
            // The joined branch, department, profession and joining date use Convert, which turns
            // null into an empty string or DateTime.MinValue.
            foreach (Object[] obj in x)
            {
                i = 0;
                SalaryElementVO it = new SalaryElementVO();

                it.Id = (Guid)obj[i++];
                it.Code = (String)obj[i++];
                it.Number = (int)obj[i++];
                it.ElementDate = (DateTime)obj[i++];
                it.LocalName = (String)obj[i++];
                it.EnglishName = (String)obj[i++];
                it.IsActive = (Boolean)obj[i++];
                it.Note = (String)obj[i++];
                // Employee, Branch, Department and Profession are new partial objects holding only
                // the selected columns. They are created even when the outer join found no row.
                it.Employee = new EmployeeVO
                {
                    Id = (Guid)obj[i++],
                    Code = (String)obj[i++],
                    Number = (int)obj[i++],
                    LocalName = (String)obj[i++],
                    EnglishName = (String)obj[i++],
                };
                it.Employee.JoiningDate = Convert.ToDateTime(obj[i++]);
                it.Employee.Branch = new BranchVO();
                it.Employee.Branch.LocalName = Convert.ToString(obj[i++]);
                it.Employee.Branch.EnglishName = Convert.ToString(obj[i++]);
                it.Employee.Department = new HRDictionaryVO();
                it.Employee.Department.LocalName = Convert.ToString(obj[i++]);
                it.Employee.Department.EnglishName = Convert.ToString(obj[i++]);
                it.Employee.Profession = new HRDictionaryVO();
                it.Employee.Profession.LocalName = Convert.ToString(obj[i++]);
                it.Employee.Profession.EnglishName = Convert.ToString(obj[i++]);

                salaryElements.Add(it);
            }

            // Items for all found elements are read in a single query instead of one per element.
            // The call is skipped when nothing was found, so the IN list it builds is never empty.
            var salaryElementIds = salaryElements.Select(o => o.Id).ToList();
            IList<SalaryElementItemVO> salaryElementItems = new List<SalaryElementItemVO>();

            if (salaryElementIds.Count > 0)
            {
                salaryElementItems = await GetSalaryElementItemsBy(salaryElementIds);

                foreach (var salaryElementCurrent in salaryElements)
                {
                    // Items are matched to their parent in memory by SalaryElement.Id. An element
                    // whose items are all missing gets an empty list rather than null.
                    salaryElementCurrent.SalaryElementItems =
                        salaryElementItems.Where(o => o.SalaryElement.Id == salaryElementCurrent.Id).ToList();
                }
            }

            return salaryElements;
        }

        /// <summary>
        /// Reads the items of the given elements in one query, keeping only items whose parent
        /// element is active.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<SalaryElementItemVO>> GetSalaryElementItemsBy
            (List<Guid> salaryElementIds)
        {
            IList x = await Session.CreateQuery(@"
            SELECT salaryElementItem.Id,salaryElementItem.Amount, salaryElementItem.ElementKind , salaryElementItem.Note
			,salaryElement.Id,salaryElement.LocalName,salaryElement.EnglishName,salaryElement.IsActive, salaryElement.ElementDate
            ,element.SalaryElementKind

			FROM SalaryElementItemVO as salaryElementItem
			LEFT JOIN salaryElementItem.SalaryElement salaryElement
			LEFT JOIN salaryElementItem.SalaryElement.Employee as employee
            LEFT JOIN salaryElementItem.Element as element
			WHERE
            salaryElement.Id IN (:salaryElementIds)
			AND salaryElement.IsActive= : isActive
			")
                .SetParameterList("salaryElementIds", salaryElementIds)
                .SetParameter("isActive", true)
                .ListAsync();

            IList<SalaryElementItemVO> salaryElementItems = new List<SalaryElementItemVO>();

            int i = 0;

            // Same positional rule as above. Each item's SalaryElement carries Id, names, active
            // flag and date, which is what GetSalaryElementsBy needs to match items by Id. Element
            // carries only its SalaryElementKind.
            foreach (Object[] obj in x)
            {
                i = 0;
                SalaryElementItemVO it = new SalaryElementItemVO();

                it.Id = (Guid)obj[i++];
                it.Amount = Convert.ToDecimal(obj[i++]);
                it.ElementKind = (SalaryElementItemVO.ElementKinds)obj[i++];
                it.Note = Convert.ToString(obj[i++]);
                it.SalaryElement = new SalaryElementVO();
                it.SalaryElement.Id = (Guid)obj[i++];
                it.SalaryElement.LocalName = Convert.ToString(obj[i++]);
                it.SalaryElement.EnglishName = Convert.ToString(obj[i++]);
                it.SalaryElement.IsActive = Convert.ToBoolean(obj[i++]);
                it.SalaryElement.ElementDate = Convert.ToDateTime(obj[i++]);
                it.Element = new HRDictionaryVO();
                it.Element.SalaryElementKind = (HRDictionaryVO.SalaryElementKinds)obj[i++];

                salaryElementItems.Add(it);
            }

            return salaryElementItems;
        }

        /// <summary>
        /// Picks the employee's newest inactive element by ElementDate, or null when there is none.
        /// Two elements on the same date come back in no defined order.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetPreviousInactiveSalaryElementsBy(Guid employeeId)
        {
            return await Session.QueryOver<SalaryElementVO>().Where(o=>o.Employee.Id == employeeId
            && o.IsActive == false).OrderBy(p=>p.ElementDate).Desc.Take(1).SingleOrDefaultAsync();
        }

        /// <summary>
        /// The only synchronous query here. It returns the basic-salary allowance amount from any
        /// active element of the employee. With several matching items, SetMaxResults(1) and the
        /// missing ORDER BY leave the chosen row undefined. SetCacheable lets NHibernate's query
        /// cache, when enabled, answer repeat calls for the same employee.
        /// </summary>
        public decimal GetBasicSalaryByEmployeeId(Guid employeeId)
        {
            return Session.CreateQuery(@"
			SELECt  salaryElementItem.Amount
			FROM SalaryElementItemVO as salaryElementItem
			WHERE
			salaryElementItem.ElementKind= :elementKind
			AND salaryElementItem.Element.SalaryElementKind= :salaryElementKind
			AND salaryElementItem.SalaryElement.IsActive = :isActive
			AND salaryElementItem.SalaryElement.Employee.Id = :employeeId
			")
                .SetMaxResults(1)
                .SetParameter("elementKind", SalaryElementItemVO.ElementKinds.Allowance)
                .SetParameter("salaryElementKind", HRDictionaryVO.SalaryElementKinds.BasicSaraly)
                .SetParameter("isActive", true)
                .SetParameter("employeeId", employeeId)
                .SetCacheable(true)
                .UniqueResult<decimal>();
        }


        /// <summary>
        /// Reads every item of every active element of one employee, including the element's local
        /// and English names. Unlike the list overload, the item's SalaryElement gets no names.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<SalaryElementItemVO>> GetSalaryElementByEmployee
            (Guid employeeId)
        {
            IList x = await Session.CreateQuery(@"
            SELECT salaryElementItem.Id,salaryElementItem.Amount, salaryElementItem.ElementKind , salaryElementItem.Note
			,salaryElement.Id,salaryElement.IsActive, salaryElement.ElementDate
            ,element.SalaryElementKind ,element.LocalName,element.EnglishName

			FROM SalaryElementItemVO as salaryElementItem
			LEFT JOIN salaryElementItem.SalaryElement salaryElement
			LEFT JOIN salaryElementItem.SalaryElement.Employee as employee
            LEFT JOIN salaryElementItem.Element as element
			WHERE employee.Id = :id
			AND salaryElement.IsActive= : isActive
			")
                .SetParameter("id", employeeId)
                .SetParameter("isActive", true)
                .ListAsync();

            IList<SalaryElementItemVO> salaryElementItems = new List<SalaryElementItemVO>();

            int i = 0;

            // Positional reading as in the other projections: the index order must follow this
            // query's SELECT list.
            foreach (Object[] obj in x)
            {
                i = 0;
                SalaryElementItemVO it = new SalaryElementItemVO();

                it.Id = (Guid)obj[i++];
                it.Amount = Convert.ToDecimal(obj[i++]);
                it.ElementKind = (SalaryElementItemVO.ElementKinds)obj[i++];
                it.Note = Convert.ToString(obj[i++]);
                it.SalaryElement = new SalaryElementVO();
                it.SalaryElement.Id = (Guid)obj[i++];
                it.SalaryElement.IsActive = Convert.ToBoolean(obj[i++]);
                it.SalaryElement.ElementDate = Convert.ToDateTime(obj[i++]);
                it.Element = new HRDictionaryVO();
                it.Element.SalaryElementKind = (HRDictionaryVO.SalaryElementKinds)obj[i++];
                it.Element.LocalName = Convert.ToString(obj[i++]);
                it.Element.EnglishName = Convert.ToString(obj[i++]);

                salaryElementItems.Add(it);
            }

            return salaryElementItems;

        }

        /// <summary>
        /// Substring search over both names and code. The text is wrapped in % signs, so empty text
        /// matches any element with a non-null name or code, and % or _ inside the text act as
        /// wildcards. Only one arbitrary match is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetSalaryElementBy(string text)
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.LocalName LIKE :code
			OR salaryElement.EnglishName LIKE :code
			OR salaryElement.Code LIKE :code

			")
                .SetMaxResults(1)
                .SetParameter("code", "%" + text + "%")
                .UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// Selects by the lowest Number among all elements, active or not. If several share that
        /// number, one of them is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetFirstSalaryElement()
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Number =
			(	SELECt MIN (salaryElement2.Number) FROM SalaryElementVO as salaryElement2	)

			").SetMaxResults(1).UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// Mirror of GetFirstSalaryElement using the highest Number.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetLastSalaryElement()
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Number =
			(	SELECt MAX (salaryElement2.Number) FROM SalaryElementVO as salaryElement2	)

			").SetMaxResults(1).UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// Looks for exactly Number minus one. When no element holds that number, the result is
        /// null, so a gap in the numbering ends navigation there. GetNextSalaryElement behaves the
        /// same way with plus one.
        /// </summary>
        public async System.Threading.Tasks.Task<SalaryElementVO> GetPreviousSalaryElement(int salaryElementNumber)
        {
            salaryElementNumber--;
            return await GetSalaryElementByNumber(salaryElementNumber);
        }

        public async System.Threading.Tasks.Task<SalaryElementVO> GetNextSalaryElement(int number)
        {
            number++;
            return await GetSalaryElementByNumber(number);
        }

        /// <summary>
        /// Shared by the previous and next lookups. It has no IsActive filter, so inactive elements
        /// are reached too.
        /// </summary>
        private async System.Threading.Tasks.Task<SalaryElementVO> GetSalaryElementByNumber(int salaryElementNumber)
        {
            return await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Number = :salaryElementNumber
			").SetMaxResults(1).SetParameter
                 ("salaryElementNumber", salaryElementNumber)
                 .UniqueResultAsync<SalaryElementVO>();
        }

        /// <summary>
        /// Returns true when another active element already uses this code. The element's own Id is
        /// excluded, so an element being edited does not collide with its stored copy. Inactive
        /// elements are ignored, so their codes can be taken again.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> IsCodeExist(SalaryElementVO salaryElement)
        {
            IList<SalaryElementVO> salaryElements = await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.Code = :code
			AND salaryElement.Id <> :id
			AND salaryElement.IsActive = :isActive
			")
                 .SetParameter("code", salaryElement.Code)
                 .SetParameter("id", salaryElement.Id)
                 .SetParameter("isActive", true)
                 .ListAsync<SalaryElementVO>();

            if (salaryElements.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns true when the employee has no active element and false when at least one exists.
        /// A caller testing for existence has to read the result that way round. The employee must
        /// not be null.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> HasAnyActiveSalaryElement(EmployeeVO employee)
        {
            IList<SalaryElementVO> salaryElements = await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE salaryElement.IsActive = :isActive
			AND salaryElement.Employee.Id = :id
			")
                 .SetParameter("isActive", true)
                 .SetParameter("id", employee.Id)
                 .ListAsync<SalaryElementVO>();

            if (salaryElements.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares ElementDate for equality, so a stored time of day must match exactly for two
        /// entries on the same date to be seen as duplicates. The element's own Id is excluded, as
        /// in the code check.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> HasAnySalaryElementSameDate(SalaryElementVO salaryElement)
        {
            // Reads salaryElement.Employee.Id while binding, so the element must have its Employee
            // set, or a NullReferenceException is thrown before the query runs.
            IList<SalaryElementVO> salaryElements = await Session.CreateQuery(@"
			FROM SalaryElementVO as salaryElement
			WHERE 
            salaryElement.IsActive = :isActive
			AND salaryElement.Employee.Id = :id
            AND salaryElement.ElementDate = :elementDate
			AND salaryElement.Id <> :salaryElementId
			")
                 .SetParameter("isActive", true)
                  .SetParameter("elementDate", salaryElement.ElementDate)
                 .SetParameter("id", salaryElement.Employee.Id)
                 .SetParameter("salaryElementId", salaryElement.Id)
                 .ListAsync<SalaryElementVO>();

            if (salaryElements.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Returns one amount per requested element name for an employee's active elements, keyed
        /// by the dictionary element's EnglishName.
        /// </summary>
        public async System.Threading.Tasks.Task<Dictionary<string,object>> GetAmounts_ForEmployee
            (IList<string> allowance_Deduction, Guid employeeId)
        {

            // An empty name list returns at once, which also keeps an empty IN list from reaching
            // the query.
            if( allowance_Deduction.Count == 0 )
            {
                return new Dictionary<string, object>();
            }



            // Names are compared with the dictionary element's EnglishName only, and only items of
            // the employee's active elements count.
            IList x = await Session.CreateQuery(@"
			SELECT element.EnglishName,salaryElementItem.Amount
			FROM SalaryElementItemVO as salaryElementItem
            LEFT JOIN  salaryElementItem.SalaryElement as salaryElement
            LEFT JOIN  salaryElementItem.Element as element
			WHERE
			element.EnglishName IN (:names)

            AND salaryElement.Employee.Id = :employeeId
            AND salaryElement.IsActive = :isActive
			")
                .SetParameterList("names", allowance_Deduction)
                .SetParameter("employeeId", employeeId)
                .SetParameter("isActive", true)
                .ListAsync();

            Dictionary<string ,object> amounts = new Dictionary<string, object>();

            // For names Housing and Transport, with rows Housing 500 and Housing 200, the loop
            // leaves Housing at 700 and the next loop adds Transport at 0.
            foreach (object[] obj in x)
            {
                // A name that comes back twice, such as from two active elements or two items
                // sharing an element name, has its amounts summed.
                string key = Convert.ToString($"{obj[0]}");
                amounts[key] = amounts.ContainsKey(key) ? Convert.ToDecimal(amounts[key]) + Convert.ToDecimal(obj[1]) : obj[1];
            }


            // Values differ in type: a name seen once keeps the raw amount object, summed names
            // hold a decimal, and missing names hold a boxed int 0, so readers should use
            // Convert.ToDecimal. A name listed twice in the input is added once, because the
            // ContainsKey check sees the first add.
            foreach(string Name in allowance_Deduction)
            {
                if (!amounts.ContainsKey(Name))
                {
                    amounts.Add(Name,0);
                }
            }








            return amounts;

        }

        /// <summary>
        /// Reads the items of one element, requiring both its Id and its employee's Id to match and
        /// the element to be active. The argument must have Employee set. Each item's SalaryElement
        /// gets names, flag and date but no Id.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<SalaryElementItemVO>> GetSalaryElementItemsBy
            (SalaryElementVO salaryElement)
        {
            IList x = await Session.CreateQuery(@"
            SELECT salaryElementItem.Id,salaryElementItem.Amount, salaryElementItem.ElementKind , salaryElementItem.Note
			,salaryElement.LocalName,salaryElement.EnglishName,salaryElement.IsActive, salaryElement.ElementDate
            ,element.SalaryElementKind

			FROM SalaryElementItemVO as salaryElementItem
			LEFT JOIN salaryElementItem.SalaryElement salaryElement
			LEFT JOIN salaryElementItem.SalaryElement.Employee as employee
            LEFT JOIN salaryElementItem.Element as element
			WHERE
            salaryElement.Id = :salaryElementId
            AND employee.Id = :id
			AND salaryElement.IsActive= : isActive
			")
                .SetParameter("id", salaryElement.Employee.Id)
                .SetParameter("salaryElementId", salaryElement.Id)
                .SetParameter("isActive", true)
                .ListAsync();

            IList<SalaryElementItemVO> salaryElementItems = new List<SalaryElementItemVO>();

            int i = 0;

            // Positional reading again: the index order must follow this query's SELECT list,
            // which differs from the other item projections.
            foreach (Object[] obj in x)
            {
                i = 0;
                SalaryElementItemVO it = new SalaryElementItemVO();

                it.Id = (Guid)obj[i++];
                it.Amount = Convert.ToDecimal(obj[i++]);
                it.ElementKind = (SalaryElementItemVO.ElementKinds)obj[i++];
                it.Note = Convert.ToString(obj[i++]);
                it.SalaryElement = new SalaryElementVO();
                it.SalaryElement.LocalName = Convert.ToString(obj[i++]);
                it.SalaryElement.EnglishName = Convert.ToString(obj[i++]);
                it.SalaryElement.IsActive = Convert.ToBoolean(obj[i++]);
                it.SalaryElement.ElementDate = Convert.ToDateTime(obj[i++]);
                it.Element = new HRDictionaryVO();
                it.Element.SalaryElementKind = (HRDictionaryVO.SalaryElementKinds)obj[i++];

                salaryElementItems.Add(it);
            }

            return salaryElementItems;
        }
    }
}
