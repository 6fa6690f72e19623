/*
 * Reads one-off salary entries and their items through the NHibernate Session for search screens,
 * payroll runs, code checks and record navigation. The search methods share one filter pattern: a
 * zero upper code becomes Int32.MaxValue, the date filter uses either OnceOffDate or
 * EffectiveDate, and each optional branch, kind or employee filter is bound as a value plus a
 * match-all flag. GetSalaryOnceOffListBy batches an entry query and an item query into one
 * multi-query, while GetByItemSearch returns one flat row per item. Navigation and numbering
 * methods work on Number within a single kind. The two search methods return null on any
 * exception, while the other methods let errors reach the caller.
 */
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR
{
	public class SalaryOnceOffDAO : RepositoryBase
	{
		/// <summary>
		/// Returns a list holding two result lists. The first has one row per entry: Id, Code,
		/// Number, OnceOffDate, EffectiveDate, Note, Kind, branch names, item amount total, item
		/// count, calculated item count and MultiEntryCode. The second has one row per item: item
		/// Id, entry Id and employee names. The caller can pair them by entry Id. Any exception
		/// gives null instead of a list.
		/// </summary>
		public async Task<IList> GetSalaryOnceOffListBy(DateTime fromDate, DateTime toDate, int fromCode, int toCode, SalaryOnceOffVO.Kinds? kind, BranchVO branch, EmployeeVO employee, string note, List<Guid> userIds, bool isEffectiveDate)
		{
			try
			{
				// A toCode of 0 means no upper limit; for example, fromCode 5 and toCode 0 match
				// Numbers 5 through Int32.MaxValue.
				if (toCode == 0)
				{
					toCode = Int32.MaxValue;
				}

				// Only one of these two fixed property names is spliced into the query text; the
				// dates themselves are bound as parameters.
				string dateColumnName = "OnceOffDate";

				if (isEffectiveDate)
				{
					dateColumnName = "EffectiveDate";
				}

				// The correlated subqueries compute per-entry totals. The employee clause keeps an
				// entry when any of its items belongs to that employee. The text filter wraps note
				// in %, so "ab" matches any Code or Note containing "ab". A null note becomes
				// "%%", which matches any non-null Code or Note.
				IQuery itemQuery = Session.CreateQuery(@"
			SELECT salaryOnceOff.Id,salaryOnceOff.Code, salaryOnceOff.Number , salaryOnceOff.OnceOffDate ,salaryOnceOff.EffectiveDate,salaryOnceOff.Note,salaryOnceOff.Kind
			,branch.LocalName,branch.EnglishName
			,(SELECT SUM (salaryOnceOffItem.Amount) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id)

            ,(SELECT COUNT (salaryOnceOffItem.Id) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id)
            ,(SELECT COUNT (salaryOnceOffItem.Id) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id AND salaryOnceOffItem.IsCalculated)
            ,salaryOnceOff.MultiEntryCode

			FROM SalaryOnceOffVO as salaryOnceOff
			LEFT JOIN salaryOnceOff.Branch as branch
			WHERE
			(salaryOnceOff." + dateColumnName + @" BETWEEN :fromDate AND :toDate)
			AND (salaryOnceOff.Branch.Id = :branch OR 1= :AllBranch)
			AND (salaryOnceOff.Number BETWEEN :fromCode AND :toCode)
			AND (salaryOnceOff.Kind =:kind	OR 1= :AllKind)
			AND
			(
				salaryOnceOff.Code Like : code
				OR salaryOnceOff.Note Like : code
			)
            AND
            ( :employeeId IN
                (
                    SELECT employee.Id
                    FROM SalaryOnceOffItemVO as salaryOnceOffItem
                    LEFT JOIN salaryOnceOffItem.SalaryOnceOff as salaryOnceOff_Employee
                    LEFT JOIN salaryOnceOffItem.Employee as employee
                    WHERE salaryOnceOff_Employee.Id = salaryOnceOff.Id
                )
                    OR 1= :AllEmployeeId
            )

			");

				// Each optional filter takes a value and an "All" flag. A flag of 1 makes the "OR
				// 1=1" branch true, so the value (Guid.Empty or OnceOffAllowance) is bound but
				// does not filter. For example, a null branch binds branch=Guid.Empty and
				// AllBranch=1.
				itemQuery.SetParameter("fromDate", fromDate)
				.SetParameter("toDate", toDate)
				.SetParameter("code", @"%" + note + "%")
				.SetParameter("fromCode", fromCode)
				.SetParameter("toCode", toCode)
				.SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
				.SetParameter("AllBranch", branch == null ? 1 : 0)
				.SetParameter("kind", kind.HasValue ? kind : SalaryOnceOffVO.Kinds.OnceOffAllowance)
				.SetParameter("AllKind", !kind.HasValue ? 1 : 0)
				.SetParameter("employeeId", employee != null ? employee.Id : Guid.Empty)
				.SetParameter("AllEmployeeId", employee == null ? 1 : 0);

				// Applies the same filters at item level. Here the employee test is on each item's
				// own employee, so with an employee given only that employee's items are listed,
				// while the entry query still counts and sums all items of the entry.
				IQuery itemElementQuery = Session.CreateQuery(@"
			SELECT salaryOnceOffItem.Id,salaryOnceOff.Id
			,employee.LocalName,employee.EnglishName

			FROM SalaryOnceOffItemVO as salaryOnceOffItem
            LEFT JOIN salaryOnceOffItem.SalaryOnceOff as salaryOnceOff
			LEFT JOIN salaryOnceOffItem.Employee as employee

			WHERE
			(salaryOnceOff." + dateColumnName + @" BETWEEN :fromDate AND :toDate)
			AND (salaryOnceOff.Branch.Id = :branch OR 1= :AllBranch)
			AND (salaryOnceOff.Number BETWEEN :fromCode AND :toCode)
			AND (salaryOnceOff.Kind =:kind	OR 1= :AllKind)
            AND ( employee.Id = :employeeId  OR 1= :AllEmployeeId)
			AND
			(
				salaryOnceOff.Code Like : code
				OR salaryOnceOff.Note Like : code
			)

			");

				// These bindings must stay in step with itemQuery so that both lists cover the
				// same entries.
				itemElementQuery.SetParameter("fromDate", fromDate)
				.SetParameter("toDate", toDate)
				.SetParameter("code", @"%" + note + "%")
				.SetParameter("fromCode", fromCode)
				.SetParameter("toCode", toCode)
				.SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
				.SetParameter("AllBranch", branch == null ? 1 : 0)
				.SetParameter("kind", kind.HasValue ? kind : SalaryOnceOffVO.Kinds.OnceOffAllowance)
				.SetParameter("AllKind", !kind.HasValue ? 1 : 0)

				.SetParameter("employeeId", employee != null ? employee.Id : Guid.Empty)
				.SetParameter("AllEmployeeId", employee == null ? 1 : 0);


				// The multi-query sends both queries in one round trip. Results come back in the
				// order added: index 0 holds entry rows and index 1 holds item rows.
				IMultiQuery mq = Session.CreateMultiQuery();

				mq.Add(itemQuery);
				mq.Add(itemElementQuery);

				return await mq.ListAsync();
			}
			catch (Exception)
			{ return null; }
		}


		/// <summary>
		/// Returns one flat row per item, joined with its entry, branch, element, once-off
		/// calculation and employee. The entry totals repeat on every row of the same entry.
		/// Filters on date, branch, number range, kind and text. Any exception gives null.
		/// </summary>
		public async Task<IList> GetByItemSearch(DateTime fromDate, DateTime toDate, int fromCode, int toCode, SalaryOnceOffVO.Kinds? kind, BranchVO branch, EmployeeVO employee, string note, List<Guid> userIds, bool isEffectiveDate)
		{
			try
			{
				if (toCode == 0)
				{
					toCode = Int32.MaxValue;
				}

				string dateColumnName = "OnceOffDate";

				if (isEffectiveDate)
				{
					dateColumnName = "EffectiveDate";
				}

				// The query starts from items, so entries with no items never appear. Outer joins
				// keep items that lack an element, calculation or employee, with nulls in those
				// columns.
				return await Session.CreateQuery(@"
			SELECT salaryOnceOff.Id,salaryOnceOff.Code, salaryOnceOff.Number , salaryOnceOff.OnceOffDate ,salaryOnceOff.EffectiveDate,salaryOnceOff.Note,salaryOnceOff.Kind
			,branch.LocalName,branch.EnglishName

			,(SELECT SUM (salaryOnceOffItem.Amount) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id)
            ,(SELECT COUNT (salaryOnceOffItem.Id) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id)
            ,(SELECT COUNT (salaryOnceOffItem.Id) FROM SalaryOnceOffItemVO as salaryOnceOffItem WHERE salaryOnceOffItem.SalaryOnceOff.Id = salaryOnceOff.Id AND salaryOnceOffItem.IsCalculated)
            , salaryOnceOffItem.Id ,salaryOnceOffItem.Amount ,salaryOnceOffItem.IsCalculated
            , element.Code, element.LocalName, element.EnglishName
            , salaryOnceOffItem.Quantity
            , onceOffCalculation.LocalName, onceOffCalculation.EnglishName, onceOffCalculation.Amount
            , Employee.Code, Employee.LocalName, Employee.EnglishName

            FROM SalaryOnceOffItemVO as salaryOnceOffItem
			LEFT JOIN salaryOnceOffItem.SalaryOnceOff as salaryOnceOff
			LEFT JOIN salaryOnceOff.Branch as branch
            LEFT OUTER JOIN salaryOnceOffItem.Element as element
            LEFT OUTER JOIN salaryOnceOffItem.OnceOffCalculation as onceOffCalculation
            LEFT OUTER JOIN salaryOnceOffItem.Employee as Employee

			WHERE
			(salaryOnceOff." + dateColumnName + @" BETWEEN :fromDate AND :toDate)
			AND (salaryOnceOff.Branch.Id = :branch OR 1= :AllBranch)
			AND (salaryOnceOff.Number BETWEEN :fromCode AND :toCode)
			AND (salaryOnceOff.Kind =:kind	OR 1= :AllKind)
			AND
			(
				salaryOnceOff.Code Like : code
				OR salaryOnceOff.Note Like : code
			)

			")
				.SetParameter("fromDate", fromDate)
				.SetParameter("toDate", toDate)
				.SetParameter("code", @"%" + note + "%")
				.SetParameter("fromCode", fromCode)
				.SetParameter("toCode", toCode)
				.SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
				.SetParameter("AllBranch", branch == null ? 1 : 0)
				.SetParameter("kind", kind.HasValue ? kind : SalaryOnceOffVO.Kinds.OnceOffAllowance)
				.SetParameter("AllKind", !kind.HasValue ? 1 : 0)

				.ListAsync();
			}
			catch (Exception)
			{ return null; }
		}

		/// <summary>
		/// Builds partial item objects from a 13-column projection. Only the projected fields are
		/// set. Element and SalaryOnceOff are new objects that carry only their listed columns and
		/// no Id.
		/// </summary>
		public async Task<IList<SalaryOnceOffItemVO>> GetSalaryOnceOffByEmployee(Guid employeeId)
		{
			IList result = await Session.CreateQuery(@"
            SELECT salaryOnceOffItem.Id ,salaryOnceOffItem.Amount ,salaryOnceOffItem.Quantity,salaryOnceOffItem.IsCalculated,salaryOnceOffItem.Note,
            element.Code, element.LocalName, element.EnglishName,
            salaryOnceOff.Code ,salaryOnceOff.Number ,salaryOnceOff.Kind ,salaryOnceOff.EffectiveDate,salaryOnceOff.Note

			FROM SalaryOnceOffItemVO as salaryOnceOffItem
            LEFT OUTER JOIN salaryOnceOffItem.Element as element
            LEFT OUTER JOIN salaryOnceOffItem.SalaryOnceOff as salaryOnceOff

			WHERE salaryOnceOffItem.Employee.Id = :id

			")
		   .SetParameter("id", employeeId)
		   .ListAsync();



			IList<SalaryOnceOffItemVO> resultList = new List<SalaryOnceOffItemVO>();

			SalaryOnceOffItemVO o;

			// c is the column cursor. It is reset for each row and advanced in exactly the SELECT
			// order, so any change to the SELECT list needs the same change here.
			int c = 0;
			foreach (object[] item in result)
			{
				c = 0;
				o = new SalaryOnceOffItemVO();
				o.Id = (Guid)item[c++];
				o.Amount = Convert.ToDecimal(item[c++]);
				o.Quantity = Convert.ToDecimal(item[c++]);
				o.IsCalculated = Convert.ToBoolean(item[c++]);
				o.Note = Convert.ToString(item[c++]);

				o.Element = new HRDictionaryVO();
				{
					// When the element join finds nothing, these null columns become empty strings
					// through Convert.ToString.
					o.Element.Code = Convert.ToString(item[c++]);
					o.Element.LocalName = Convert.ToString(item[c++]);
					o.Element.EnglishName = Convert.ToString(item[c++]);
				}

				o.SalaryOnceOff = new SalaryOnceOffVO();
				{
					o.SalaryOnceOff.Code = Convert.ToString(item[c++]);
					o.SalaryOnceOff.Number = Convert.ToInt32(item[c++]);
					o.SalaryOnceOff.Kind = (SalaryOnceOffVO.Kinds)item[c++];
					o.SalaryOnceOff.EffectiveDate = Convert.ToDateTime(item[c++]);
					o.SalaryOnceOff.Note = Convert.ToString(item[c++]);
				}

				resultList.Add(o);
			}
			return resultList;

		}

		/// <summary>
		/// Loads the whole entity by Id; the result is null when no entry matches.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetBy(Guid id)
		{
			SalaryOnceOffVO result = await Session.CreateQuery(@"
			FROM SalaryOnceOffVO as salaryOnceOff
			WHERE salaryOnceOff.Id = :id

			")
		   .SetParameter("id", id)
		   .UniqueResultAsync<SalaryOnceOffVO>();
			return result;
		}

		/// <summary>
		/// Finds entries whose items are not yet calculated for the given employees and whose
		/// EffectiveDate is on or before the last day of the salary month. For example, a
		/// salaryMonthDate in February 2024 gives 29 Feb 2024. Any exception is passed to the caller.
		/// </summary>
		public async Task<IList<SalaryOnceOffVO>> GetSalaryOnceOffsBy(List<Guid> employeeIds, DateTime salaryMonthDate, bool ignorOnceOffAllowance, bool ignorOnceOffDeduction)
		{
			try
			{

				DateTime toDate = new DateTime(salaryMonthDate.Year, salaryMonthDate.Month, DateTime.DaysInMonth(salaryMonthDate.Year, salaryMonthDate.Month));


				IList<SalaryOnceOffVO> result = new List<SalaryOnceOffVO>();

				// With both kinds ignored, returns an empty list without querying.
				if (ignorOnceOffAllowance && ignorOnceOffDeduction)
					return result;
				else if (ignorOnceOffAllowance)
				{
					// Only the uncalculated-item and employee filters run in the database. The
					// date and kind checks run in memory after List. An entry with several
					// matching items comes back once per item, and Distinct reduces these to one.
					result = Session.QueryOver<SalaryOnceOffItemVO>()
							.Where(o => !o.IsCalculated && o.Employee != null)
							.AndRestrictionOn(o => o.Employee.Id).IsIn(employeeIds)
							.Select(x => x.SalaryOnceOff).List<SalaryOnceOffVO>()
							.Where(o => o.EffectiveDate.Date <= toDate.Date && o.Kind != SalaryOnceOffVO.Kinds.OnceOffAllowance)
							.ToList()
							.Distinct()
							.ToList();
				}

				else if (ignorOnceOffDeduction)
				{
					// Same as above, but drops OnceOffDeduction entries instead.
					result = Session.QueryOver<SalaryOnceOffItemVO>()
							.Where(o => !o.IsCalculated && o.Employee != null)
							.AndRestrictionOn(o => o.Employee.Id).IsIn(employeeIds)
							.Select(x => x.SalaryOnceOff).List<SalaryOnceOffVO>()
							.Where(o => o.EffectiveDate.Date <= toDate.Date && o.Kind != SalaryOnceOffVO.Kinds.OnceOffDeduction)
							.ToList()
							.Distinct()
							.ToList();
				}
				else
				{
					// With neither kind ignored, keeps every kind and applies only the date limit.
					result = Session.QueryOver<SalaryOnceOffItemVO>()
							.Where(o => !o.IsCalculated && o.Employee != null)
							.AndRestrictionOn(o => o.Employee.Id).IsIn(employeeIds)
							.Select(x => x.SalaryOnceOff).List<SalaryOnceOffVO>()
							.Where(o => o.EffectiveDate.Date <= toDate.Date)
							.ToList()
							.Distinct()
							.ToList();
				}

				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns entries that have at least one uncalculated item for the employee, with no date
		/// limit. Duplicates are removed in memory after loading.
		/// </summary>
		public async Task<IList<SalaryOnceOffVO>> GetAllSalaryOnceOffsBy(Guid employeeId)
		{
			return (await Session.QueryOver<SalaryOnceOffItemVO>()
		   .Where(o => !o.IsCalculated && o.Employee != null && o.Employee.Id == employeeId)
		   .Select(x => x.SalaryOnceOff).ListAsync<SalaryOnceOffVO>()).Distinct().ToList();


		}

		/// <summary>
		/// Returns true when another entry of the same kind already uses this Code. Excluding the
		/// entry's own Id lets an edited entry keep its code. The same code may appear under a
		/// different kind.
		/// </summary>
		public async Task<bool> IsCodeExist(SalaryOnceOffVO salaryOnceOff)
		{
			long count = await Session.CreateQuery(@"
            SELECT COUNT(*) 
            FROM SalaryOnceOffVO as s
            WHERE 
                s.Code= :code
                AND s.Kind =:kind
                AND s.Id <> :Id
            ")
			.SetParameter("code", salaryOnceOff.Code)
			.SetParameter("kind", salaryOnceOff.Kind)
			.SetParameter("Id", salaryOnceOff.Id)
			.UniqueResultAsync<long>();
			if (count == 0)
			{
				return false;
			}
			return true;

		}

		/// <summary>
		/// Same check as IsCodeExist, applied to MultiEntryCode within the kind.
		/// </summary>
		public async Task<bool> IsMultiEntryCodeExist(SalaryOnceOffVO salaryOnceOff)
		{
			long count = await Session.CreateQuery(@"
            SELECT COUNT(*) 
            FROM SalaryOnceOffVO as s
            WHERE 
                s.MultiEntryCode= :MultiEntryCode
                AND s.Kind =:kind
                AND s.Id <> :Id
            ")
			.SetParameter("MultiEntryCode", salaryOnceOff.MultiEntryCode)
			.SetParameter("kind", salaryOnceOff.Kind)
			.SetParameter("Id", salaryOnceOff.Id)
			.UniqueResultAsync<long>();
			if (count == 0)
			{
				return false;
			}
			return true;

		}

		/// <summary>
		/// Gives the next Number for a kind as the current maximum plus one; for example, a maximum
		/// of 41 yields 42.
		/// </summary>
		public async Task<int> GetLastNumber(SalaryOnceOffVO.Kinds kind)
		{

			return (await Session.CreateQuery(@"
			SELECt MAX (salaryOnceOff.Number)
			FROM SalaryOnceOffVO as salaryOnceOff
			WHERE
			salaryOnceOff.Kind =:kind
			")
		   .SetMaxResults(1)
		   .SetParameter("kind", kind)
			.UniqueResultAsync<int>()) + 1;
		}

		/// <summary>
		/// Returns the first entry whose LocalName, EnglishName, Code or Number text starts with
		/// text. For example, "12" matches Numbers 12, 120 and 1250. The query sets no order, so it
		/// does not fix which of several matches is returned.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetSalaryOnceOffBy(string text)
		{
			return await Session.Query<SalaryOnceOffVO>().Where(o => o.LocalName.StartsWith(text) || o.EnglishName.StartsWith(text) || o.Code.StartsWith(text) || o.Number.ToString().StartsWith(text)).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Returns null when the kind has no entries. SetMaxResults(1) keeps UniqueResult from
		/// failing if two entries of the kind share the top Number.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetLastSalaryOnceOff(SalaryOnceOffVO.Kinds kind)
		{
			// Gets the entry of the kind with the highest Number; numbers are given per kind.
			return await Session.CreateQuery(@"
			FROM SalaryOnceOffVO as salaryOnceOff
			WHERE salaryOnceOff.Kind =:kind AND salaryOnceOff.Number =
			(	SELECt MAX (salaryOnceOff2.Number) FROM SalaryOnceOffVO as salaryOnceOff2 WHERE salaryOnceOff2.Kind =:kind	)

			")
		   .SetMaxResults(1)
		   .SetParameter("kind", kind)
		   .UniqueResultAsync<SalaryOnceOffVO>();
		}

		/// <summary>
		/// Looks up exactly Number minus one in the same kind; for example, 10 looks up 9. A gap in
		/// numbering gives null rather than the next lower existing entry.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetPreviousSalaryOnceOff(int number, SalaryOnceOffVO.Kinds kind)
		{
			number = number - 1;
			return await GetSalaryOnceOffByNumber(number, kind);

		}

		/// <summary>
		/// FirstOrDefault gives null when no entry has that number and kind.
		/// </summary>
		private async Task<SalaryOnceOffVO> GetSalaryOnceOffByNumber(int number, SalaryOnceOffVO.Kinds kind)
		{
			return await Session.Query<SalaryOnceOffVO>().Where(o => o.Number == number && o.Kind == kind).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Mirrors GetLastSalaryOnceOff, using the lowest Number of the kind.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetFirstSalaryOnceOff(SalaryOnceOffVO.Kinds kind)
		{
			return await Session.CreateQuery(@"
			FROM SalaryOnceOffVO as salaryOnceOff
			WHERE salaryOnceOff.Kind =:kind AND salaryOnceOff.Number =
			(	SELECt MIN (salaryOnceOff2.Number) FROM SalaryOnceOffVO as salaryOnceOff2 WHERE salaryOnceOff2.Kind =:kind	)

			")
		   .SetMaxResults(1)
		   .SetParameter("kind", kind)
		   .UniqueResultAsync<SalaryOnceOffVO>();
		}

		/// <summary>
		/// Looks up exactly Number plus one; for example, 10 looks up 11. Null is returned past the
		/// last entry or at a gap.
		/// </summary>
		public async Task<SalaryOnceOffVO> GetNextSalaryOnceOff(int number, SalaryOnceOffVO.Kinds kind)
		{
			number = number + 1;
			return await GetSalaryOnceOffByNumber(number, kind);
		}

		/// <summary>
		/// Batches a cost-center query from CommonDAO and a project query from ProjectDAO into one
		/// round trip. Index 0 of the result holds cost centers and index 1 holds projects.
		/// </summary>
		public async Task<IList> GetObjectsList()
		{
			IMultiQuery mq = Session.CreateMultiQuery();

			{
				IQuery salaryCostCenterQuery = await Data.DAO.Commons.CommonDAO.GetCostCenters(Data.VO.Accounts.VoucherPropertiesVO.CostCenterKinds.CostCenter, false, Data.VO.Store.InvoiceVO.Kinds.Purchase
					, false, false);
				mq.Add(salaryCostCenterQuery);
			}

			// GetProjects supplies query text, which is turned into a query on this Session.
			IQuery projectQ = Session.CreateQuery(await Data.DAO.Construction.ProjectDAO.GetProjects());
			mq.Add(projectQ);

			return await mq.ListAsync();
		}

		/// <summary>
		/// Returns the Code of the entry with the highest Number in the kind, or null when the kind
		/// has none.
		/// </summary>
		public async Task<string> GetLastSalaryOnceOffCode(SalaryOnceOffVO.Kinds kind)
		{
			return await Session.CreateQuery(@"
            SELECT s.Code
            FROM SalaryOnceOffVO as s
            WHERE
			s.Kind =:kind
            ORDER BY s.Number DESC
			")
			.SetParameter("kind", kind)
			.SetMaxResults(1)
			.UniqueResultAsync<string>();

		}


		/// <summary>
		/// Returns the MultiEntryCode of the entry with the highest Number in the kind, or null
		/// when the kind has none.
		/// </summary>
		public async Task<string> GetLastSalaryOnceOffMultiEntryCode(SalaryOnceOffVO.Kinds kind)
		{
			return await Session.CreateQuery(@"
            SELECT s.MultiEntryCode
            FROM SalaryOnceOffVO as s
            WHERE
			s.Kind =:kind
            ORDER BY s.Number DESC
			")
			.SetParameter("kind", kind)
			.SetMaxResults(1)
			.UniqueResultAsync<string>();

		}

		/// <summary>
		/// Returns every item of all entries that share this MultiEntryCode and Kind. The entry and
		/// element are fetched in the same query, so reading them later needs no extra loads. The
		/// query is marked cacheable for NHibernate's query cache.
		/// </summary>
		public async Task<IList<SalaryOnceOffItemVO>> GetMultipleDeductionsAndAllowancesById(SalaryOnceOffVO salaryOnceOff)
		{
			return await Session.CreateQuery(@"
			FROM SalaryOnceOffItemVO as salaryOnceOffItem
            LEFT JOIN Fetch salaryOnceOffItem.SalaryOnceOff as salaryOnceOff
            LEFT JOIN Fetch salaryOnceOffItem.Element as element
			WHERE
			salaryOnceOff.MultiEntryCode = :MultiEntryCode
			AND
            salaryOnceOff.Kind = :Kind
			")
			.SetParameter("MultiEntryCode", salaryOnceOff.MultiEntryCode)
			.SetParameter("Kind", salaryOnceOff.Kind)
			.SetCacheable(true)
			.ListAsync<SalaryOnceOffItemVO>();

		}

	}
}
