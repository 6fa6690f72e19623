/*
 * Builds vacation balance reports from three sources (entitlement detail rows, vacation orders and
 * vacation redemptions), each fetched by its own HQL query. Each public method adds its queries to
 * one NHibernate multi-query, so they run together and come back as a list of result sets in the
 * order they were added. GetVacationBalanceBy returns one report row per movement through
 * VacationOrderList. The two summary methods return totals per employee and vacation type through
 * VacationOrderSummaryList. The mapping methods read columns by position, so the SELECT column
 * order and the order of the mq.Add calls must stay in step with them.
 */
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.HR.Vacation
{
    /// <summary>
    /// Every query here runs on the Session inherited from RepositoryBase.
    /// </summary>
    public class VacationBalanceReportDAO : RepositoryBase
    {
        /// <summary>
        /// Lists every single movement in a date and number range. Entitlement details are dated by
        /// their header's CalculationDate, and orders and redemptions by OrderDate. All three
        /// queries share the same filters and parameter values. The result is the three sets joined
        /// in that order, each sorted newest first within itself but not merged by date.
        /// </summary>
        public async Task<IList<VacationBalanceReportVO>> GetVacationBalanceBy(string code, DateTime fromDate, DateTime toDate,
          int fromCode, int toCode, IList<Guid> userIds, IList<Guid> employeeIds, BranchVO branch, VacationVO vacation)
        {
            // A toCode of 0 means no upper bound: fromCode 5 with toCode 0 filters Number BETWEEN
            // 5 AND int.MaxValue.
            if (toCode == 0)
            {
                toCode = int.MaxValue;
            }
            // Queries added to the multi-query run together, and ListAsync returns one result list
            // per query, indexed in Add order.
            IMultiQuery mq = Session.CreateMultiQuery();
            // Each optional filter uses the pattern "x IN (:list) OR 1 = :flag". With no userIds,
            // the list is bound as [Guid.Empty] so the IN clause still has a value, and AllUserIds
            // is 1 so the OR makes the clause true for every row. With userIds {A, B} the flag is
            // 0 and only rows edited by A or B pass. The vacation filter works the same way with a
            // single id.
            IQuery query = Session.CreateQuery(@"
			SELECT vacationEmployeeDetail.CalculateFrom,vacationEmployeeDetail.CalculateTo,vacationEmployeeDetail.VacationDays
            ,employee.Code,employee.LocalName,employee.EnglishName
            ,vacationEmployee.Id,vacationEmployee.Code,vacationEmployee.Number,vacationEmployee.CalculationDate,vacationEmployee.Note
            ,vacation.Code,vacation.LocalName,vacation.EnglishName,vacation.VacationKind

            FROM VacationEmployeeDetailVO as vacationEmployeeDetail
            LEFT JOIN vacationEmployeeDetail.Employee as employee
            LEFT JOIN vacationEmployeeDetail.VacationEmployee as vacationEmployee
            LEFT JOIN vacationEmployee.Vacation as vacation

			WHERE
            (vacationEmployee.CalculationDate BETWEEN :fromDate AND :toDate)
            AND (vacationEmployee.Number BETWEEN :fromCode AND :toCode)
			AND (vacationEmployee.UserEdited.Id IN (:userIds) OR 1=: AllUserIds)
            AND (vacationEmployeeDetail.Employee.Id IN (:employeeIds) OR 1=: AllEmployeeIds)
            AND (vacation.Id =:vacationId OR 1=: AllVacationIds)
            ORDER BY vacationEmployee.CalculationDate DESC
			")
           .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode)
           .SetParameter("fromDate", fromDate).SetParameter("toDate", toDate)
           .SetParameterList("userIds", userIds.Count == 0 ? [Guid.Empty] : userIds).SetParameter("AllUserIds", (userIds.Count == 0 ? 1 : 0))
           .SetParameterList("employeeIds", employeeIds.Count == 0 ? [Guid.Empty] : employeeIds).SetParameter("AllEmployeeIds", (employeeIds.Count == 0 ? 1 : 0))
           .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty).SetParameter("AllVacationIds", vacation == null ? 1 : 0);
            // Added first, so its rows are result set 0, read by the first loop of
            // VacationOrderList.
            mq.Add(query);

            // Orders are filtered by OrderDate and by the order's own Number and UserEdited, with
            // the same parameter values as the detail query; the column order matches the second
            // loop of VacationOrderList.
            query = Session.CreateQuery(@"
			SELECT vacationOrder.Id,vacationOrder.Code,vacationOrder.Number,vacationOrder.OrderDate,vacationOrder.FromDate,vacationOrder.ToDate
            ,vacationOrder.VacationDays,vacationOrder.Note
            ,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Code,vacation.LocalName,vacation.EnglishName,vacation.VacationKind

            FROM VacationOrderVO as vacationOrder
            LEFT JOIN vacationOrder.Employee as employee
            LEFT JOIN vacationOrder.Vacation as vacation

			WHERE
            (vacationOrder.OrderDate BETWEEN :fromDate AND :toDate)
            AND (vacationOrder.Number BETWEEN :fromCode AND :toCode)
			AND (vacationOrder.UserEdited.Id IN (:userIds) OR 1=: AllUserIds)
            AND (vacationOrder.Employee.Id IN (:employeeIds) OR 1=: AllEmployeeIds)
            AND (vacationOrder.Vacation.Id =:vacationId OR 1=: AllVacationIds)
            ORDER BY vacationOrder.OrderDate DESC
			")
           .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode)
           .SetParameter("fromDate", fromDate).SetParameter("toDate", toDate)
           .SetParameterList("userIds", userIds.Count == 0 ? [Guid.Empty] : userIds).SetParameter("AllUserIds", (userIds.Count == 0 ? 1 : 0))
           .SetParameterList("employeeIds", employeeIds.Count == 0 ? [Guid.Empty] : employeeIds).SetParameter("AllEmployeeIds", (employeeIds.Count == 0 ? 1 : 0))
           .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty).SetParameter("AllVacationIds", vacation == null ? 1 : 0);
            // Result set 1.
            mq.Add(query);

            // A redemption has one OrderDate and no from/to range; these rows become result set 2.
            query = Session.CreateQuery(@"
            SELECT vacationRedemption.Id,vacationRedemption.Code,vacationRedemption.Number,vacationRedemption.OrderDate
            ,vacationRedemption.VacationDays,vacationRedemption.Note
            ,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Code,vacation.LocalName,vacation.EnglishName,vacation.VacationKind
            
            FROM VacationRedemptionVO as vacationRedemption 
            LEFT JOIN vacationRedemption.Employee as employee
            LEFT JOIN vacationRedemption.Vacation as vacation

            WHERE
            (vacationRedemption.OrderDate BETWEEN :fromDate AND :toDate)
            AND (vacationRedemption.Number BETWEEN :fromCode AND :toCode)
			AND (vacationRedemption.UserEdited.Id IN (:userIds) OR 1=: AllUserIds)
            AND (employee.Id IN (:employeeIds) OR 1=: AllEmployeeIds)
            AND (vacation.Id =:vacationId OR 1=: AllVacationIds)
            ORDER BY vacationRedemption.OrderDate DESC
")
           .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode)
           .SetParameter("fromDate", fromDate).SetParameter("toDate", toDate)
           .SetParameterList("userIds", userIds.Count == 0 ? [Guid.Empty] : userIds).SetParameter("AllUserIds", (userIds.Count == 0 ? 1 : 0))
           .SetParameterList("employeeIds", employeeIds.Count == 0 ? [Guid.Empty] : employeeIds).SetParameter("AllEmployeeIds", (employeeIds.Count == 0 ? 1 : 0))
           .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty).SetParameter("AllVacationIds", vacation == null ? 1 : 0);
            mq.Add(query);
            // Runs all three queries together; response[0], [1] and [2] hold the detail, order and
            // redemption rows as object arrays.
            IList response = await mq.ListAsync();
            // VacationOrderList turns the raw rows into report rows.
            return await VacationOrderList(response);

        }


        /// <summary>
        /// Returns totals per employee and vacation type as of toDate, with no lower date bound.
        /// Days due come from detail rows; days collected come from orders plus redemptions.
        /// Filters are appended to the HQL only when given, rather than using the flag pattern of
        /// GetVacationBalanceBy.
        /// </summary>
        public async Task<IList<VacationBalanceReportVO>> GetVacationSummaryBalanceBy(string code, DateTime toDate
          , int fromCode, int toCode, IList<Guid> userIds, List<Guid> employeeIds, BranchVO branch, VacationVO vacation)
        {
            // Three WHERE fragments are built side by side, one per query, because each query
            // reaches Number, UserEdited, Employee and Vacation through a different alias.
            string husWhere = string.Empty;
            string formOrderWhere = string.Empty;
            string formRedemptionWhere = string.Empty;
            // The number range applies only when fromCode is above 0, so a toCode alone with
            // fromCode 0 adds no range filter. With fromCode 5 and toCode 0 the range becomes 5 to
            // int.MaxValue.
            if (fromCode > 0)
            {
                toCode = toCode == 0 ? int.MaxValue : toCode;
                husWhere += " AND (vacationEmployee.Number BETWEEN :fromCode AND :toCode)";
                formOrderWhere += " AND (vacationOrder.Number BETWEEN :fromCode AND :toCode)";
                formRedemptionWhere += " AND (vacationRedemption.Number BETWEEN :fromCode AND :toCode)";
            }
            // An empty list adds no clause, so every user matches.
            if (userIds.Count > 0)
            {
                husWhere += " AND (vacationEmployee.UserEdited.Id IN (:userIds))";
                formOrderWhere += " AND (vacationOrder.UserEdited.Id IN (:userIds))";
                formRedemptionWhere += " AND (vacationRedemption.UserEdited.Id IN (:userIds))";
            }
            if (employeeIds.Count > 0)
            {
                husWhere += " AND (vacationEmployeeDetail.Employee.Id IN (:employeeIds))";
                formOrderWhere += " AND (vacationOrder.Employee.Id IN (:employeeIds))";
                formRedemptionWhere += " AND (vacationRedemption.Employee.Id IN (:employeeIds))";
            }
            if (vacation != null)
            {
                husWhere += " AND (vacation.Id =:vacationId)";
                formOrderWhere += " AND (vacationOrder.Vacation.Id =:vacationId)";
                formRedemptionWhere += " AND (vacationRedemption.Vacation.Id =:vacationId)";
            }
            // Branch is matched through each row's employee, not the document itself.
            if (branch != null)
            {
                husWhere += " AND (vacationEmployeeDetail.Employee.Branch.Id =:branchId)";
                formOrderWhere += " AND (vacationOrder.Employee.Branch.Id =:branchId)";
                formRedemptionWhere += " AND (vacationRedemption.Employee.Branch.Id =:branchId)";
            }
            IMultiQuery mq = Session.CreateMultiQuery();
            // Grouping by employee and vacation sums VacationDays per pair: two detail rows of 15
            // days for the same employee and vacation give one row with 30.
            IQuery query = Session.CreateQuery(@"
			    SELECT
                employee.Id,employee.Code,employee.LocalName,employee.EnglishName
                ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
                ,SUM(vacationEmployeeDetail.VacationDays)

                FROM VacationEmployeeDetailVO as vacationEmployeeDetail
                LEFT JOIN vacationEmployeeDetail.Employee as employee
                LEFT JOIN vacationEmployeeDetail.VacationEmployee as vacationEmployee
                LEFT JOIN vacationEmployee.Vacation as vacation

			    WHERE
                (vacationEmployee.CalculationDate <= :toDate)
                " + husWhere + @"

                GROUP BY employee.Code,employee.LocalName,employee.EnglishName
                ,vacation.Code,vacation.LocalName,vacation.EnglishName,employee.Id,vacation.Id
                ORDER BY employee.Code
			    ")
           .SetParameter("toDate", toDate);
            // Each parameter is bound under the same condition that appended its placeholder, so
            // every placeholder in the built HQL gets a value and no name is bound that the HQL
            // lacks.
            if (fromCode > 0)
            {
                query
               .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            }
            if (userIds.Count > 0)
            {
                query.SetParameterList("userIds", userIds);

            }
            if (employeeIds.Count > 0)
            {
                query.SetParameterList("employeeIds", employeeIds);

            }
            if (vacation != null)
            {
                query.SetParameter("vacationId", vacation.Id);
            }

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }
            // Result set 0: days due per employee and vacation.
            mq.Add(query);

            // Order totals up to toDate become result set 1, read as VacationDaysCollected.
            query = Session.CreateQuery(@"
			    SELECT
                employee.Id,employee.Code,employee.LocalName,employee.EnglishName
                ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
                ,SUM(vacationOrder.VacationDays)
                    

                FROM VacationOrderVO as vacationOrder
                LEFT JOIN vacationOrder.Employee as employee
                LEFT JOIN vacationOrder.Vacation as vacation

			    WHERE
                (vacationOrder.OrderDate <= :toDate)
                " + formOrderWhere + @"

                GROUP BY employee.Code,employee.LocalName,employee.EnglishName
                ,vacation.Code,vacation.LocalName,vacation.EnglishName,employee.Id,vacation.Id
                ORDER BY employee.Code
			    ")
           .SetParameter("toDate", toDate);
            if (fromCode > 0)
            {
                query
               .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            }
            if (userIds.Count > 0)
            {
                query.SetParameterList("userIds", userIds);

            }
            if (employeeIds.Count > 0)
            {
                query.SetParameterList("employeeIds", employeeIds);

            }
            if (vacation != null)
            {
                query.SetParameter("vacationId", vacation.Id);
            }

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }
            mq.Add(query);

            // Redemption totals become result set 2; they are added to the order days collected
            // for the same employee and vacation.
            query = Session.CreateQuery(@"
                SELECT 
                    employee.Id,employee.Code,employee.LocalName,employee.EnglishName
                    ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
                    ,SUM (vacationRedemption.VacationDays)
                    FROM VacationRedemptionVO as vacationRedemption 
                    LEFT JOIN vacationRedemption.Vacation as vacation
                    LEFT JOIN vacationRedemption.Employee as employee
                    
			    WHERE
                        vacationRedemption.OrderDate <= :toDate
                        " + formRedemptionWhere + @"

                    GROUP BY 
                    employee.Id,employee.Code,employee.LocalName,employee.EnglishName
                    ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
                ORDER BY employee.Code
            ")
           .SetParameter("toDate", toDate);
            if (fromCode > 0)
            {
                query
               .SetParameter("fromCode", fromCode).SetParameter("toCode", toCode);
            }
            if (userIds.Count > 0)
            {
                query.SetParameterList("userIds", userIds);

            }
            if (employeeIds.Count > 0)
            {
                query.SetParameterList("employeeIds", employeeIds);

            }
            if (vacation != null)
            {
                query.SetParameter("vacationId", vacation.Id);
            }

            if (branch != null)
            {
                query.SetParameter("branchId", branch.Id);
            }
            mq.Add(query);
            IList list = await mq.ListAsync();
            // VacationOrderSummaryList merges the three grouped sets into one row per employee and
            // vacation pair.
            return VacationOrderSummaryList(list);
        }


        /// <summary>
        /// Gives totals for one employee over all dates with no other filters, from the same three
        /// grouped queries merged by VacationOrderSummaryList. It runs synchronously and returns
        /// null if any exception is raised, so callers must tell null apart from an empty list.
        /// </summary>
        public IList<VacationBalanceReportVO> GetVacationSummaryBalanceByEmployeeId(Guid employeeId)
        {
            try
            {
                IMultiQuery mq = Session.CreateMultiQuery();
                // Result set 0: days due for this employee, one row per vacation type.
                var query = Session.CreateQuery(@"
			SELECT
            employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
            ,SUM(vacationEmployeeDetail.VacationDays)

            FROM VacationEmployeeDetailVO as vacationEmployeeDetail
            LEFT JOIN vacationEmployeeDetail.Employee as employee
            LEFT JOIN vacationEmployeeDetail.VacationEmployee as vacationEmployee
            LEFT JOIN vacationEmployee.Vacation as vacation

			WHERE
            (employee.Id =:employeeId)

            GROUP BY employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName

			")
               .SetParameter("employeeId", employeeId).SetReadOnly(true);
                mq.Add(query);

                // This query has column 8 for the summed order days and column 9 for the
                // correlated redemption total. VacationOrderSummaryList reads only up to index 8,
                // so the redemption column is not read; redemption totals come from the third
                // result set added below.
                query = Session.CreateQuery(@"
			SELECT employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id, vacation.Code,vacation.LocalName,vacation.EnglishName
            , SUM(vacationOrder.VacationDays)
            , (SELECT SUM (vacationRedemption.VacationDays)
                        FROM VacationRedemptionVO as vacationRedemption 
                            LEFT JOIN vacationRedemption.Employee as emp
                        WHERE emp.Id = employee.Id) as VacationRedemptionDays

            FROM VacationOrderVO as vacationOrder
            LEFT JOIN vacationOrder.Employee as employee
            LEFT JOIN vacationOrder.Vacation as vacation

            WHERE
            (employee.Id =:employeeId)

            GROUP BY employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName

			")
                .SetParameter("employeeId", employeeId).SetReadOnly(true);
                mq.Add(query);

                // Grouped the same way as the order query, so its rows match set 1 rows by
                // employee and vacation Id.
                query = Session.CreateQuery(@"
			SELECT employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName
            ,SUM(vacationRedemption.VacationDays)

            FROM VacationRedemptionVO as vacationRedemption
            LEFT JOIN vacationRedemption.Employee as employee
            LEFT JOIN vacationRedemption.Vacation as vacation

            WHERE
            (employee.Id =:employeeId)

            GROUP BY employee.Id,employee.Code,employee.LocalName,employee.EnglishName
            ,vacation.Id,vacation.Code,vacation.LocalName,vacation.EnglishName

			")
                .SetParameter("employeeId", employeeId).SetReadOnly(true);
                mq.Add(query);

                // Synchronous List, unlike the async methods above.
                IList list = mq.List();
                return VacationOrderSummaryList(list);
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Merges grouped result sets keyed by employee Id at column 0 and vacation Id at column 4.
        /// Set 0 creates one row per pair with VacationDaysDue. Set 1 sets VacationDaysCollected on
        /// the matching row or adds a new row, and set 2 adds its days to VacationDaysCollected.
        /// Sets must be processed in this order because set 1 assigns collected days while set 2
        /// adds to them. Example: set 0 (E1, V1, 30), set 1 (E1, V1, 10) and set 2 (E1, V1, 2) give
        /// one row with 30 due and 12 collected.
        /// </summary>
        private IList<VacationBalanceReportVO> VacationOrderSummaryList(IList list)
        {
            IList<VacationBalanceReportVO> response = new List<VacationBalanceReportVO>();
            int i = 0;
            // Column layout for every set: 0-3 are employee Id, Code, LocalName and EnglishName;
            // 4-7 are vacation Id, Code, LocalName and EnglishName; 8 is the summed days.
            foreach (object[] obj in (IList)list[0])
            {
                i = 0;
                VacationBalanceReportVO vacationEmployeeRows = new VacationBalanceReportVO();
                vacationEmployeeRows.Employee = new EmployeeVO();
                vacationEmployeeRows.Employee.Id = (Guid)obj[i++];
                vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation = new VacationVO();
                vacationEmployeeRows.Vacation.Id = (Guid)obj[i++];
                vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);

                vacationEmployeeRows.VacationDaysDue = Convert.ToDecimal(obj[i++]);//SUM(vacationEmployeeDetail.VacationDays)
                response.Add(vacationEmployeeRows);
            }

            foreach (object[] obj in (IList)list[1])
            {
                i = 0;

                // A linear search by employee and vacation Id, so merging costs the rows of set 0
                // times the rows of set 1.
                var vacationEmployeeRows = response.FirstOrDefault(o => o.Employee.Id.Equals((Guid)obj[0]) && o.Vacation.Id.Equals((Guid)obj[4]));
                // A pair with orders but no due days gets a new row that carries only collected
                // days.
                if (vacationEmployeeRows == null)
                {

                    vacationEmployeeRows = new VacationBalanceReportVO();
                    vacationEmployeeRows.Employee = new EmployeeVO();
                    vacationEmployeeRows.Employee.Id = (Guid)obj[i++];
                    vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                    vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                    vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                    vacationEmployeeRows.Vacation = new VacationVO();
                    vacationEmployeeRows.Vacation.Id = (Guid)obj[i++];
                    vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                    vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                    vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);

                    vacationEmployeeRows.VacationDaysCollected = Convert.ToDecimal(obj[i++]);
                    response.Add(vacationEmployeeRows);
                }
                else
                {
                    // IndexOf finds this same object, so response[index] is vacationEmployeeRows;
                    // its Employee and Vacation are replaced with fresh objects holding the same
                    // Ids and this row's codes and names.
                    int index = response.IndexOf(vacationEmployeeRows);
                    response[index].Employee = new EmployeeVO();
                    response[index].Employee.Id = (Guid)obj[i++];
                    response[index].Employee.Code = Convert.ToString(obj[i++]);
                    response[index].Employee.LocalName = Convert.ToString(obj[i++]);
                    response[index].Employee.EnglishName = Convert.ToString(obj[i++]);
                    response[index].Vacation = new VacationVO();
                    response[index].Vacation.Id = (Guid)obj[i++];
                    response[index].Vacation.Code = Convert.ToString(obj[i++]);
                    response[index].Vacation.LocalName = Convert.ToString(obj[i++]);
                    response[index].Vacation.EnglishName = Convert.ToString(obj[i++]);
                    // Assigned rather than added, since set 0 never sets this field.
                    response[index].VacationDaysCollected = Convert.ToDecimal(obj[i++]);
                }

            }

            // There is a third result set when redemption totals are queried; both summary
            // methods add it.
            if (list.Count > 2)
            {
                foreach (object[] obj in (IList)list[2])
                {
                    i = 0;

                    // Same pair lookup as for set 1, now also matching rows that set 1 added.
                    var vacationEmployeeRows = response.FirstOrDefault(o => o.Employee.Id.Equals((Guid)obj[0]) && o.Vacation.Id.Equals((Guid)obj[4]));
                    if (vacationEmployeeRows == null)
                    {

                        vacationEmployeeRows = new VacationBalanceReportVO();
                        vacationEmployeeRows.Employee = new EmployeeVO();
                        vacationEmployeeRows.Employee.Id = (Guid)obj[i++];
                        vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                        vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                        vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                        vacationEmployeeRows.Vacation = new VacationVO();
                        vacationEmployeeRows.Vacation.Id = (Guid)obj[i++];
                        vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                        vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                        vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);

                        // A redemption with no due or order total becomes a row holding only the
                        // redeemed days as collected.
                        vacationEmployeeRows.VacationDaysCollected = Convert.ToDecimal(obj[i++]);
                        response.Add(vacationEmployeeRows);
                    }
                    else
                    {
                        int index = response.IndexOf(vacationEmployeeRows);
                        response[index].Employee = new EmployeeVO();
                        response[index].Employee.Id = (Guid)obj[i++];
                        response[index].Employee.Code = Convert.ToString(obj[i++]);
                        response[index].Employee.LocalName = Convert.ToString(obj[i++]);
                        response[index].Employee.EnglishName = Convert.ToString(obj[i++]);
                        response[index].Vacation = new VacationVO();
                        response[index].Vacation.Id = (Guid)obj[i++];
                        response[index].Vacation.Code = Convert.ToString(obj[i++]);
                        response[index].Vacation.LocalName = Convert.ToString(obj[i++]);
                        response[index].Vacation.EnglishName = Convert.ToString(obj[i++]);
                        // Redeemed days are added to the order days already stored: 10 from orders
                        // plus 2 redeemed gives 12.
                        response[index].VacationDaysCollected = Convert.ToDecimal(obj[i++]) + response[index].VacationDaysCollected;
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Flattens the three detail result sets of GetVacationBalanceBy into one list in set
        /// order: detail rows, then orders, then redemptions. Each loop reads columns in its
        /// query's SELECT order. Employee and vacation Ids are not selected there, so only codes
        /// and names are filled.
        /// </summary>
        private async Task<IList<VacationBalanceReportVO>> VacationOrderList(IList list)
        {
            var retList = new List<VacationBalanceReportVO>();
            int i = 0;

            // Detail rows supply entitlement. CalculateFrom and CalculateTo become FromDate and
            // ToDate, VacationDays becomes VacationDaysDue, and the header's CalculationDate
            // becomes MovementDate; MovmenetKind is not set in this loop.
            foreach (object[] obj in (IList)list[0])
            {
                VacationBalanceReportVO vacationEmployeeRows = new VacationBalanceReportVO();
                i = 0;
                vacationEmployeeRows.FromDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.ToDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.VacationDaysDue = Convert.ToDecimal(obj[i++]);
                vacationEmployeeRows.Employee = new EmployeeVO();
                vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Id = (Guid)obj[i++];
                vacationEmployeeRows.Code = Convert.ToString(obj[i++]);
                // Direct unboxing needs the value to come back as a boxed int; the other two loops
                // go through Convert.ToInt32 instead.
                vacationEmployeeRows.Number = (int)obj[i++];
                vacationEmployeeRows.MovementDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.Note = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation = new VacationVO();
                vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);
                // VacationKind is unboxed straight to the enum, so the column must come back as
                // that enum or its underlying type.
                vacationEmployeeRows.Vacation.VacationKind = (VacationVO.VacationKinds)obj[i++];
                retList.Add(vacationEmployeeRows);
            }
            // Orders count as collected days, keep their own FromDate and ToDate, and use
            // OrderDate as MovementDate.
            foreach (object[] obj in (IList)list[1])
            {
                VacationBalanceReportVO vacationEmployeeRows = new VacationBalanceReportVO();
                i = 0;
                vacationEmployeeRows.Id = (Guid)obj[i++];
                vacationEmployeeRows.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Number = Convert.ToInt32(obj[i++]);
                vacationEmployeeRows.MovementDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.FromDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.ToDate = Convert.ToDateTime(obj[i++]);
                vacationEmployeeRows.VacationDaysCollected = Convert.ToDecimal(obj[i++]);
                vacationEmployeeRows.Note = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee = new EmployeeVO();
                vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation = new VacationVO();
                vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.MovmenetKind = VacationBalanceReportVO.MovmenetKinds.VacationCollected;
                retList.Add(vacationEmployeeRows);
            }

            // Redemptions also count as collected days but are tagged VacationRedemption.
            foreach (object[] obj in (IList)list[2])
            {
                VacationBalanceReportVO vacationEmployeeRows = new VacationBalanceReportVO();
                i = 0;
                vacationEmployeeRows.Id = (Guid)obj[i++];
                vacationEmployeeRows.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Number = Convert.ToInt32(obj[i++]);
                // A redemption has only one date, so OrderDate fills MovementDate, FromDate and
                // ToDate alike.
                vacationEmployeeRows.MovementDate = vacationEmployeeRows.FromDate = vacationEmployeeRows.ToDate = Convert.ToDateTime(obj[i++]);

                vacationEmployeeRows.VacationDaysCollected = Convert.ToDecimal(obj[i++]);
                vacationEmployeeRows.Note = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee = new EmployeeVO();
                vacationEmployeeRows.Employee.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Employee.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation = new VacationVO();
                vacationEmployeeRows.Vacation.Code = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.LocalName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.Vacation.EnglishName = Convert.ToString(obj[i++]);
                vacationEmployeeRows.MovmenetKind = VacationBalanceReportVO.MovmenetKinds.VacationRedemption;


                retList.Add(vacationEmployeeRows);
            }
            return retList;
        }




    }
}
