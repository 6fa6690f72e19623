/*
 * Reads vacation orders and vacation redemptions for the HR module through the NHibernate Session
 * inherited from RepositoryBase, using HQL queries. Most readers select fixed column lists and
 * build a new VacationOrderVO from each object[] row by position, so each SELECT and its mapper
 * must keep the same column order: getVacationOrderFields feeds VacationOrderList and the first
 * loop of VacationOrderRedemptionList, and the two per-employee projections feed
 * EmployeeVacationOrderList. Other methods return whole entities, counts or a maximum date.
 * GetVacationBy walks an employee's salary-excluding orders to count the vacation days inside one
 * salary month and explain the count. Several readers catch every exception and return null or the
 * current time instead.
 */
using Data.VO.Commons;
using Data.VO.HR.Vacation;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.HR.Vacation.VacationOrderVO;

namespace Data.DAO.HR.Vacation
{
    /// <summary>
    /// Data access for VacationOrderVO. Every query runs on the inherited Session, so results
    /// belong to whatever session RepositoryBase supplies when a method is called.
    /// </summary>
    public class VacationOrderDAO : RepositoryBase
    {
        /// <summary>
        /// Loads one whole VacationOrderVO entity by its Id. UniqueResultAsync gives null when no
        /// row matches.
        /// </summary>
        public async Task<VacationOrderVO> GetById(Guid vacationOrderId)
        {
            return await Session.CreateQuery(@"
			FROM VacationOrderVO as vacationOrder
			WHERE
			vacationOrder.Id =: vacationOrderId
			")
            .SetParameter("vacationOrderId", vacationOrderId)
            .UniqueResultAsync<VacationOrderVO>();
        }

        /// <summary>
        /// Returns vacation orders and vacation redemptions together, both filtered by a date
        /// range, a Number range, editing users, employees, one vacation and a search text. userIds
        /// and employeeIds must not be null because their Count is read. An empty list means "no
        /// filter" on that field, and a null vacation means every vacation.
        /// </summary>
        public async Task<IList<VacationOrderVO>> GetVacationOrderListBy(string code, DateTime fromDate, DateTime toDate, int fromCode, int toCode,
            IList<Guid> userIds, IList<Guid> employeeIds, Data.VO.Commons.BranchVO branch, Data.VO.HR.Vacation.VacationVO vacation, Data.VO.HR.Vacation.VacationOrderVO.VacationDateTypes dateTypes)
        {
            // Picks the order column that the date range tests: OrderDate by default, FromDate for
            // StartDate and ToDate for EndDate. The name is concatenated into the HQL, so only
            // these three fixed strings may reach it.
            string strDateType = "OrderDate";
            switch (dateTypes)
            {
                case VacationDateTypes.StartDate:
                    strDateType = "FromDate";
                    break;
                case VacationDateTypes.EndDate:
                    strDateType = "ToDate";
                    break;
            }

            // A toCode of 0 means there is no upper bound. With fromCode 5 and toCode 0 the range
            // becomes 5 to Int32.MaxValue.
            if (toCode == 0)
            {
                toCode = Int32.MaxValue;
            }

            // Both queries go into one multi-query so they run in a single round trip. list[0]
            // then holds the order rows and list[1] the redemption rows, which is the order
            // VacationOrderRedemptionList reads.
            IMultiQuery mq = Session.CreateMultiQuery();


            // The shared SELECT and joins come from getVacationOrderFields. The WHERE relies on
            // its aliases, including vacation for the name search. Each list filter pairs an IN
            // list with a flag: an empty list is replaced by a one-element list of Guid.Empty, and
            // the flag set to 1 makes "1 = flag" true so the IN test no longer restricts rows.
            // Code is wrapped as "%code%", so "12" matches any code or name containing 12, and a
            // null code becomes "%%".
            var q = Session.CreateQuery(@"
			" + await getVacationOrderFields() + @"
			WHERE
            (vacationOrder." + strDateType + @" BETWEEN :fromDate AND :toDate)
            AND (vacationOrder.Number BETWEEN :fromCode AND :toCode)
			AND (vacationOrder.UserEdited.Id IN (:userIds) OR 1=: AllUserIds)
            AND (vacationOrder.Employee.Id IN (:employeeIds) OR 1=: AllEmployeeIds)
            AND (vacationOrder.Vacation.Id =:vacationId OR 1=: AllVacationIds)
			AND
			(
				vacationOrder.Code LIKE :code
				OR vacationOrder.Number LIKE :code
				OR vacation.LocalName LIKE :code
				OR vacation.EnglishName LIKE :code
			)
			")
            .SetParameter("fromCode", fromCode)
             .SetParameter("toCode", toCode)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
            .SetParameter("AllUserIds", userIds.Count == 0 ? 1 : 0)
             .SetParameterList("employeeIds", employeeIds.Count == 0 ? new List<Guid>() { Guid.Empty } : employeeIds)
             .SetParameter("AllEmployeeIds", employeeIds.Count == 0 ? 1 : 0)
            .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty)
            .SetParameter("AllVacationIds", vacation == null ? 1 : 0)
            .SetParameter("code", "%" + code + "%");
            mq.Add(q);


            // Same filters against VacationRedemptionVO, except the date range always tests
            // OrderDate whatever dateTypes says, and the text search covers only Code and Number.
            // Its 21 columns, with no FromDate, ToDate, Note or return fields, are what the second
            // mapper loop reads.
            var q1 = Session.CreateQuery(@"
            SELECT vacationRedemption.Id,vacationRedemption.Code,vacationRedemption.Number,vacationRedemption.OrderDate
            ,vacationRedemption.VacationDays,vacationRedemption.Balance ,vacationRedemption.Remaining
            ,employee.Code,employee.LocalName,employee.EnglishName
            ,profession.Code,profession.LocalName,profession.EnglishName
            ,department.Code,department.LocalName,department.EnglishName
            ,contact.WorkAdrees
            ,vacation.Code,vacation.LocalName,vacation.EnglishName,vacation.VacationKind

            FROM VacationRedemptionVO as vacationRedemption

            LEFT JOIN vacationRedemption.Employee as employee
            LEFT OUTER JOIN employee.Profession as profession
            LEFT OUTER JOIN employee.Contact as contact
            LEFT OUTER JOIN employee.Department as department
            LEFT JOIN vacationRedemption.Vacation as vacation
            WHERE
                (vacationRedemption.OrderDate BETWEEN :fromDate AND :toDate)
                AND (vacationRedemption.Number BETWEEN :fromCode AND :toCode)
			    AND (vacationRedemption.UserEdited.Id IN (:userIds) OR 1=: AllUserIds)
                AND (vacationRedemption.Employee.Id IN (:employeeIds) OR 1=: AllEmployeeIds)
                AND (vacationRedemption.Vacation.Id =:vacationId OR 1=: AllVacationIds)
			    AND
			    (
				    vacationRedemption.Code LIKE :code
				    OR vacationRedemption.Number LIKE :code
			    )

			")
            .SetParameter("fromCode", fromCode)
             .SetParameter("toCode", toCode)
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>() { Guid.Empty } : userIds)
            .SetParameter("AllUserIds", userIds.Count == 0 ? 1 : 0)
             .SetParameterList("employeeIds", employeeIds.Count == 0 ? new List<Guid>() { Guid.Empty } : employeeIds)
             .SetParameter("AllEmployeeIds", employeeIds.Count == 0 ? 1 : 0)
            .SetParameter("vacationId", vacation != null ? vacation.Id : Guid.Empty)
            .SetParameter("AllVacationIds", vacation == null ? 1 : 0)
            .SetParameter("code", "%" + code + "%");
            mq.Add(q1);

            // Both result sets come back together in one list, and the mapping step is awaited in
            // place.
            var list = await mq.ListAsync();
            return await VacationOrderRedemptionList(list);
        }

        /// <summary>
        /// Maps the multi-query result into one list with orders first, then redemptions. Each row
        /// is read by a running index k that is reset per row, so a column added or removed in
        /// either SELECT shifts every later field.
        /// </summary>
        private async Task<IList<VacationOrderVO>> VacationOrderRedemptionList(IList list)
        {
            IList<VacationOrderVO> hrVacationList = new List<VacationOrderVO>();
            int k = 0;
            //for the VacationOrder
            foreach (object[] q in ((IList)list[0]))
            {
                // Order rows follow the getVacationOrderFields column order: 12 order columns,
                // then employee, profession, department, contact and vacation columns. Columns
                // missing through a LEFT JOIN come back null, and Convert.ToString turns them into
                // empty strings.
                VacationOrderVO vacationOrder = new VacationOrderVO();
                k = 0;
                vacationOrder.Id = (Guid)q[k++];
                vacationOrder.Code = Convert.ToString(q[k++]);
                vacationOrder.Number = Convert.ToInt32(q[k++]);
                vacationOrder.OrderDate = Convert.ToDateTime(q[k++]);
                vacationOrder.FromDate = Convert.ToDateTime(q[k++]);
                vacationOrder.ToDate = Convert.ToDateTime(q[k++]);
                vacationOrder.VacationDays = Convert.ToInt32(q[k++]);
                vacationOrder.Balance = Convert.ToDecimal(q[k++]);
                vacationOrder.Remaining = Convert.ToDecimal(q[k++]);
                vacationOrder.Note = Convert.ToString(q[k++]);
                // Convert.ToDateTime turns a null ReturnDate into DateTime.MinValue, year 1. The
                // year test below turns that back into null so an unreturned order keeps no return
                // date.
                vacationOrder.ReturnDate = Convert.ToDateTime(q[k++]);
                if (vacationOrder.ReturnDate.Value.Year < 20) vacationOrder.ReturnDate = null;
                vacationOrder.ReturnNote = Convert.ToString(q[k++]);

                vacationOrder.Employee = new VO.HR.EmployeeVO();
                vacationOrder.Employee.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Profession.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Department.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Contact = new VO.Commons.ContactVO();
                vacationOrder.Employee.Contact.WorkAdrees = Convert.ToString(q[k++]);
                vacationOrder.Vacation = new VacationVO();
                vacationOrder.Vacation.Code = Convert.ToString(q[k++]);
                vacationOrder.Vacation.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Vacation.EnglishName = Convert.ToString(q[k++]);
                // Tags the row as an order so callers can tell it from redemptions in the combined
                // list.
                vacationOrder.VacationType = VacationTypes.Order;
                hrVacationList.Add(vacationOrder);
            }
            //for the VacationRedemption
            foreach (object[] q in ((IList)list[1]))
            {
                // Redemption rows have no FromDate, ToDate, Note or return columns, so those
                // properties keep their defaults. From index 7 on, the employee, profession,
                // department, contact and vacation columns come in the same order as in order
                // rows.
                VacationOrderVO vacationOrder = new VacationOrderVO();
                k = 0;
                vacationOrder.Id = (Guid)q[k++];
                vacationOrder.Code = Convert.ToString(q[k++]);
                vacationOrder.Number = Convert.ToInt32(q[k++]);
                vacationOrder.OrderDate = Convert.ToDateTime(q[k++]);
                vacationOrder.VacationDays = Convert.ToInt32(q[k++]);
                vacationOrder.Balance = Convert.ToDecimal(q[k++]);
                vacationOrder.Remaining = Convert.ToDecimal(q[k++]);
                vacationOrder.Employee = new VO.HR.EmployeeVO();
                vacationOrder.Employee.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Profession.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Department.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Contact = new VO.Commons.ContactVO();
                vacationOrder.Employee.Contact.WorkAdrees = Convert.ToString(q[k++]);
                vacationOrder.Vacation = new VacationVO();
                vacationOrder.Vacation.Code = Convert.ToString(q[k++]);
                vacationOrder.Vacation.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Vacation.EnglishName = Convert.ToString(q[k++]);
                // Tags the row as a redemption. Its Id is a VacationRedemptionVO id, not a
                // vacation order id.
                vacationOrder.VacationType = VacationTypes.Redemption;
                hrVacationList.Add(vacationOrder);
            }


            return hrVacationList;
        }

        /// <summary>
        /// Returns the projection and joins that several queries share, ending just before WHERE so
        /// callers append their own conditions. LEFT joins keep orders with no employee,
        /// profession, contact, department or vacation. The aliases vacationOrder, employee,
        /// profession, contact, department and vacation are what appended clauses must use. The
        /// column order is what VacationOrderList and VacationOrderRedemptionList read by position.
        /// </summary>
        private async Task<string> getVacationOrderFields()
        {
            return @"
			SELECT vacationOrder.Id,vacationOrder.Code,vacationOrder.Number,vacationOrder.OrderDate,vacationOrder.FromDate,vacationOrder.ToDate
            ,vacationOrder.VacationDays,vacationOrder.Balance ,vacationOrder.Remaining ,vacationOrder.Note
            ,vacationOrder.ReturnDate,vacationOrder.ReturnNote
            ,employee.Code,employee.LocalName,employee.EnglishName
            ,profession.Code,profession.LocalName,profession.EnglishName
            ,department.Code,department.LocalName,department.EnglishName
            ,contact.WorkAdrees
            ,vacation.Code,vacation.LocalName,vacation.EnglishName,vacation.VacationKind

            FROM VacationOrderVO as vacationOrder

            LEFT JOIN vacationOrder.Employee as employee
            LEFT OUTER JOIN employee.Profession as profession
            LEFT OUTER JOIN employee.Contact as contact
            LEFT OUTER JOIN employee.Department as department
            LEFT JOIN vacationOrder.Vacation as vacation";
        }
        /// <summary>
        /// Lists an employee's orders whose vacation is marked DeductFromEndOfService. Rows are
        /// read-only projections mapped by VacationOrderList, so VacationType is left at its
        /// default.
        /// </summary>
        public async Task<IList<VacationOrderVO>> getDeductedVacationOrders(Guid employeeId
        )
        {
            IList q;
            q = await Session.CreateQuery(@"
			" + await getVacationOrderFields() + @"

			WHERE
            (vacationOrder.Employee.Id =:employeeId)
			AND vacation.EndOfServiceEffect= :endOfServiceEffect
			")
            .SetParameter("employeeId", employeeId)
            .SetParameter("endOfServiceEffect", VacationVO.EndOfServiceEffects.DeductFromEndOfService)
            .SetReadOnly(true)
            .ListAsync();
            return await VacationOrderList(q);
        }

        /// <summary>
        /// Maps getVacationOrderFields rows by position. It reads the same columns as the order
        /// loop in VacationOrderRedemptionList but does not set VacationType. ReturnDate again goes
        /// from DateTime.MinValue to null through the year test.
        /// </summary>
        private async Task<IList<VacationOrderVO>> VacationOrderList(IList list)
        {
            IList<VacationOrderVO> accVacationList = new List<VacationOrderVO>();

            int k = 0;
            foreach (object[] q in list)
            {
                VacationOrderVO vacationOrder = new VacationOrderVO();
                k = 0;
                vacationOrder.Id = (Guid)q[k++];
                vacationOrder.Code = Convert.ToString(q[k++]);
                vacationOrder.Number = Convert.ToInt32(q[k++]);
                vacationOrder.OrderDate = Convert.ToDateTime(q[k++]);
                vacationOrder.FromDate = Convert.ToDateTime(q[k++]);
                vacationOrder.ToDate = Convert.ToDateTime(q[k++]);
                vacationOrder.VacationDays = Convert.ToInt32(q[k++]);
                vacationOrder.Balance = Convert.ToDecimal(q[k++]);
                vacationOrder.Remaining = Convert.ToDecimal(q[k++]);
                vacationOrder.Note = Convert.ToString(q[k++]);
                vacationOrder.ReturnDate = Convert.ToDateTime(q[k++]);
                if (vacationOrder.ReturnDate.Value.Year < 20) vacationOrder.ReturnDate = null;
                vacationOrder.ReturnNote = Convert.ToString(q[k++]);

                vacationOrder.Employee = new VO.HR.EmployeeVO();
                vacationOrder.Employee.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Profession.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Profession.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department = new VO.HR.HRDictionaryVO();
                vacationOrder.Employee.Department.Code = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Department.EnglishName = Convert.ToString(q[k++]);
                vacationOrder.Employee.Contact = new VO.Commons.ContactVO();
                vacationOrder.Employee.Contact.WorkAdrees = Convert.ToString(q[k++]);
                vacationOrder.Vacation = new VacationVO();
                vacationOrder.Vacation.Code = Convert.ToString(q[k++]);
                vacationOrder.Vacation.LocalName = Convert.ToString(q[k++]);
                vacationOrder.Vacation.EnglishName = Convert.ToString(q[k++]);
                accVacationList.Add(vacationOrder);
            }



            return accVacationList;
        }

        /// <summary>
        /// Lists all of an employee's orders as a 13-column projection built for
        /// EmployeeVacationOrderList. Any exception, from the query or the mapping, gives null
        /// rather than an empty list, so callers must check for null.
        /// </summary>
        public async Task<IList<VacationOrderVO>> GetVacationOrdersByEmployee(Guid employeeId
        )
        {
            try
            {
                IList q;

                q = await Session.CreateQuery(@"
                 SELECT vacationOrder.Id,vacationOrder.Code,vacationOrder.Number,vacationOrder.OrderDate,vacationOrder.FromDate,vacationOrder.ToDate
                ,vacationOrder.VacationDays,vacationOrder.Balance ,vacationOrder.Remaining ,vacationOrder.Note,vacation.Code,vacation.LocalName,vacation.EnglishName

                FROM VacationOrderVO as vacationOrder
                LEFT JOIN vacationOrder.Employee as employee
                LEFT JOIN vacationOrder.Vacation as vacation

                WHERE (vacationOrder.Employee.Id =: employeeId)

                ")
                .SetParameter("employeeId", employeeId)
               .SetReadOnly(true)
                .ListAsync();
                return await EmployeeVacationOrderList(q);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns up to two whole orders for an employee: the one with the latest ToDate over all
        /// vacations, and, when a vacation is given, the one with the latest ToDate for that
        /// vacation. A null employee or any query error gives null through the catch.
        /// </summary>
        public async Task<IList<VacationOrderVO>> getLastVacationOrders(VO.HR.EmployeeVO employee, VacationVO vacation
        )
        {
            try
            {
                VacationOrderVO vacationOrder;
                IList<VacationOrderVO> vacationOrders = new List<VacationOrderVO>();

                var multi = Session.CreateMultiQuery();


                // SetMaxResults(1) together with ORDER BY ToDate DESC keeps only the latest order.
                // FETCH joins load Employee and Vacation with the order, so Vacation.Id is read
                // below without another query.
                var q = Session.CreateQuery(@"
                FROM VacationOrderVO as vacationOrder
                LEFT JOIN FETCH vacationOrder.Employee as employee
                LEFT JOIN FETCH vacationOrder.Vacation as vacation

                WHERE (vacationOrder.Employee.Id =: employeeId)

                ORDER BY vacationOrder.ToDate DESC
                ")
                .SetParameter("employeeId", employee.Id)
                .SetMaxResults(1)
               .SetReadOnly(true);
                multi.Add(q);

                // With no vacation the multi-query holds only the first query, so the result has
                // at most one order.
                if (vacation != null)
                {
                    var q1 = Session.CreateQuery(@"
                FROM VacationOrderVO as vacationOrder
                LEFT JOIN FETCH vacationOrder.Employee as employee
                LEFT JOIN FETCH vacationOrder.Vacation as vacation

                WHERE
                (vacationOrder.Vacation.Id =: vacationId)
                AND (vacationOrder.Employee.Id =: employeeId)
                ORDER BY vacationOrder.ToDate DESC
                ")
                .SetParameter("vacationId", vacation.Id)
                .SetParameter("employeeId", employee.Id)
                .SetMaxResults(1)
               .SetReadOnly(true);
                    multi.Add(q1);
                }

                var list = await multi.ListAsync();

                // Empty result sets are skipped. An order is added only when no kept order has the
                // same Vacation.Id. If the latest order overall already belongs to the requested
                // vacation, the second result adds nothing and the list has one entry.
                foreach (IList l in list)
                {
                    if (l.Count != 0)
                    {
                        vacationOrder = (VacationOrderVO)l[0];
                        if (!vacationOrders.Any(o => o.Vacation.Id == vacationOrder.Vacation.Id))
                        {
                            vacationOrders.Add(vacationOrder);
                        }
                    }
                }

                return vacationOrders;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same projection as GetVacationOrdersByEmployee, limited to orders with no ReturnDate,
        /// which are the ones still open for a return. Errors give null.
        /// </summary>
        public async Task<IList<VacationOrderVO>> GetVacationOrdersForReturnByEmployee(Guid employeeId
        )
        {
            try
            {
                IList q;

                q = await Session.CreateQuery(@"
                 SELECT vacationOrder.Id,vacationOrder.Code,vacationOrder.Number,vacationOrder.OrderDate,vacationOrder.FromDate,vacationOrder.ToDate
                ,vacationOrder.VacationDays,vacationOrder.Balance ,vacationOrder.Remaining ,vacationOrder.Note,vacation.Code,vacation.LocalName,vacation.EnglishName

                FROM VacationOrderVO as vacationOrder
                LEFT JOIN vacationOrder.Employee as employee
                LEFT JOIN vacationOrder.Vacation as vacation

                WHERE (vacationOrder.Employee.Id =: employeeId) AND (vacationOrder.ReturnDate IS NULL)

                ")
                .SetParameter("employeeId", employeeId)
               .SetReadOnly(true)
                .ListAsync();
                return await EmployeeVacationOrderList(q);
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Maps the 13-column per-employee projection. Column 10, vacation.Code, is skipped by k++,
        /// and Vacation.Code is set from the order's own Code. Local and English display names
        /// combine the order's start date with the vacation name. For an order starting 5 March
        /// whose vacation is named Annual, LocalName is the short date of 5 March, then ", Annual".
        /// The vacation name is stored on the nested Vacation in the same expression.
        /// </summary>
        private async Task<IList<VacationOrderVO>> EmployeeVacationOrderList(IList list)
        {

            IList<VacationOrderVO> accVacationList = new List<VacationOrderVO>();

            int k = 0;
            foreach (object[] q in list)
            {
                VacationOrderVO vacationOrder = new VacationOrderVO();
                k = 0;
                vacationOrder.Id = (Guid)q[k++];
                vacationOrder.Code = Convert.ToString(q[k++]);
                vacationOrder.Number = Convert.ToInt32(q[k++]);
                vacationOrder.OrderDate = Convert.ToDateTime(q[k++]);
                vacationOrder.FromDate = Convert.ToDateTime(q[k++]);
                vacationOrder.ToDate = Convert.ToDateTime(q[k++]);
                vacationOrder.VacationDays = Convert.ToInt32(q[k++]);
                vacationOrder.Balance = Convert.ToDecimal(q[k++]);
                vacationOrder.Remaining = Convert.ToDecimal(q[k++]);
                vacationOrder.Note = Convert.ToString(q[k++]);
                vacationOrder.Vacation = new VacationVO();
                k++;
                vacationOrder.Vacation.Code = vacationOrder.Code;
                vacationOrder.LocalName = vacationOrder.FromDate.ToShortDateString() + ", " + (vacationOrder.Vacation.LocalName = Convert.ToString(q[k++]));
                vacationOrder.EnglishName = vacationOrder.FromDate.ToShortDateString() + ", " + (vacationOrder.Vacation.EnglishName = Convert.ToString(q[k++]));
                accVacationList.Add(vacationOrder);
            }
            return accVacationList;
        }

        /// <summary>
        /// Returns true when another order of the same employee shares a day with this order's
        /// FromDate–ToDate range, with both ends inclusive. The order's own Id is excluded so that
        /// saving an existing order does not match itself.
        /// </summary>
        public async Task<bool> AnyIntersection(VacationOrderVO vacationOrder)
        {

            // Two inclusive ranges overlap when each one starts no later than the other one ends.
            // An existing order from the 15th to the 20th and a new one from the 10th to the 15th
            // give 15 <= 15 and 20 >= 10, so the count is 1. One from the 16th to the 20th gives
            // 16 <= 15, which is false, so the count is 0.
            Int64 rowCount = await Session.CreateQuery(@"

         SELECT COUNT (*)
			FROM VacationOrderVO as vacationOrder
			WHERE
			vacationOrder.Employee.Id =: employeeId
            AND vacationOrder.Id <>: vacationOrderId
            AND
            (
                    vacationOrder.FromDate <= :toDate AND vacationOrder.ToDate >= :fromDate
            )
			")
            .SetParameter("employeeId", vacationOrder.Employee.Id)
            .SetParameter("vacationOrderId", vacationOrder.Id)
            .SetParameter("fromDate", vacationOrder.FromDate)
            .SetParameter("toDate", vacationOrder.ToDate)
            .SetReadOnly(true)
            .UniqueResultAsync<Int64>();

            if (rowCount == 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns true when at least one order of this employee for this vacation has a ToDate
        /// strictly after the given toDate, and false when none does. An order ending exactly on
        /// toDate is not counted.
        /// </summary>
        public async Task<bool> IsLastVacationOrder(Guid employeeId, DateTime toDate, Guid vacationId
        )
        {

            Int64 rowCount = await Session.CreateQuery(@"
            SELECT COUNT (*)
			FROM VacationOrderVO as vacationOrder
			WHERE
			vacationOrder.Employee.Id =: employeeId
			AND vacationOrder.ToDate >: toDate
            AND vacationOrder.Vacation.Id = :vacationId
			")
            .SetParameter("toDate", toDate)
             .SetParameter("employeeId", employeeId)
                    .SetParameter("vacationId", vacationId)
             .SetReadOnly(true)
                .UniqueResultAsync<Int64>();
            if (rowCount == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the latest ToDate among the employee's orders. A maximum on or before 1 January
        /// 1850 is treated as "no order" and gives DateTime.Now. Any exception also gives
        /// DateTime.Now, so callers cannot tell "no orders" from a failure.
        /// </summary>
        public async Task<DateTime> GetLastVacationOrderToDate(Guid employeeId)
        {
            try
            {

                DateTime lastVacationOrderDate = await Session.CreateQuery(@"
            SELECT MAX (vacationOrder.ToDate)
			FROM VacationOrderVO as vacationOrder
			WHERE
			vacationOrder.Employee.Id =: employeeId
			")
               .SetParameter("employeeId", employeeId)
             .SetReadOnly(true)
                .UniqueResultAsync<DateTime>();

                if (lastVacationOrderDate > new DateTime(1850, 1, 1))
                {
                    return lastVacationOrderDate;
                }
                else
                {
                    return DateTime.Now;
                }


            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Counts how many days of the month containing salaryMonth fall inside vacations whose
        /// SalaryEffect is ExcludeFromCalculation, and returns that count with an English
        /// explanation built up case by case. It returns (0, empty) when no order matches the
        /// query.
        /// </summary>
        public async Task<(int, string)> GetVacationBy(Guid employeeId, DateTime salaryMonth
        )
        {
            // fromDate starts as the first day of the salary month and toDate as the last day of
            // the same month three years later. For salaryMonth in February 2024 the window is 1
            // Feb 2024 to 28 Feb 2027. Both variables are later reused for each row's own dates.
            int daysInMonth = DateTime.DaysInMonth(salaryMonth.Year, salaryMonth.Month);
            DateTime fromDate = new DateTime(salaryMonth.Year, salaryMonth.Month, 1);
            DateTime toDate;
            DateTime? returnDate = null;

            int heigherDaysInMonth = DateTime.DaysInMonth(salaryMonth.Year + 3, salaryMonth.Month);
            toDate = new DateTime(salaryMonth.Year + 3, salaryMonth.Month, heigherDaysInMonth);

            string vacationDaysExplanation = string.Empty;

            // An order is taken when it starts or ends inside the window, or starts before it.
            // Rows are ordered by ToDate ascending, and the branches below depend on that order
            // through the days == 0 tests and the early return.
            IList q = await Session.CreateQuery(@"
                SELECT vacationOrder.FromDate,vacationOrder.ToDate
                ,vacationOrder.ReturnDate

                FROM VacationOrderVO as vacationOrder
                LEFT OUTER JOIN vacationOrder.Employee as employee
                LEFT OUTER JOIN vacationOrder.Vacation as vacation

                WHERE
                employee.Id =: employeeId

                AND (
                        vacationOrder.FromDate BETWEEN :fromDate AND :toDate
                        OR
                        (vacationOrder.ToDate BETWEEN :fromDate AND :toDate)
                        OR (vacationOrder.FromDate < :fromDate  )
                    )
                AND vacation.SalaryEffect= :salaryEffect

                ORDER BY vacationOrder.ToDate ASC
                ")
               .SetParameter("employeeId", employeeId)
               .SetParameter("fromDate", fromDate)
               .SetParameter("toDate", toDate)
               .SetParameter("salaryEffect", VacationVO.SalaryEffects.ExcludeFromCalculation)
               .SetReadOnly(true)
               .ListAsync();

            if (q.Count > 0)
            {
                int days = 0;
                // Each row is [FromDate, ToDate, ReturnDate]. Branches are tried in order, and a
                // matching branch either adds days or returns at once. Some of them continue to
                // the next row and others fall through to the end of the loop body, which has the
                // same effect.
                foreach (object[] row in q)
                {
                    fromDate = Convert.ToDateTime(row[0]);
                    toDate = Convert.ToDateTime(row[1]);

                    // With a return date, only its calendar day is kept, and nothing is counted
                    // unless the return falls in the salary year.
                    if (row[2] != null)
                    {
                        returnDate = Convert.ToDateTime(row[2]);
                        returnDate = new DateTime(returnDate.Value.Year, returnDate.Value.Month, returnDate.Value.Day);
                        if (salaryMonth.Year == returnDate.Value.Year)
                        {
                            // First counted row, starting and returning in the salary month. Days
                            // run from start up to but not including the return day: a start on
                            // the 5th and a return on the 12th give 7. Only the month of fromDate
                            // is compared here, not its year.
                            if (days == 0 && fromDate.Month == salaryMonth.Month)
                            {
                                if (salaryMonth.Month == returnDate.Value.Month)
                                {
                                    days += (returnDate.Value - fromDate).Days;
                                    vacationDaysExplanation += $"Vacation start {fromDate.ToShortDateString()} and return {returnDate.Value.ToShortDateString()} are in the same month. ";
                                    continue;
                                }
                            }
                            // First counted row starting in the salary month with a return later
                            // than salaryMonth. It counts from the start day through the month
                            // end. In a 30-day month a start on the 20th gives 30 - 20 + 1 = 11.
                            if (days == 0 && fromDate.Month == salaryMonth.Month && salaryMonth < returnDate.Value)
                            {
                                days += daysInMonth - fromDate.Day + 1;
                                vacationDaysExplanation += $"Vacation starts {fromDate.ToShortDateString()} in the month and return {returnDate.Value.ToShortDateString()} is in the future. ";

                            }
                            else if (days == 0 && fromDate.Month != salaryMonth.Month && salaryMonth.Month == returnDate.Value.Month)
                            {
                                if (salaryMonth.Year == returnDate.Value.Year)
                                {
                                    days += returnDate.Value.Day - 1;
                                    vacationDaysExplanation += $"Vacation returned in the current month on {returnDate.Value.ToShortDateString()}. ";
                                    continue;
                                }
                            }
                            else if (days == 0 && fromDate.Month != salaryMonth.Month && salaryMonth.Month < returnDate.Value.Month && salaryMonth.Year == returnDate.Value.Year && await IsSalaryMonthWithinRange(salaryMonth, fromDate, returnDate))
                            {
                                days += daysInMonth;
                                vacationDaysExplanation += $"Vacation covers the entire month. ";
                            }
                            else if (fromDate.Month == salaryMonth.Month && salaryMonth.Month < returnDate.Value.Month && salaryMonth.Year == returnDate.Value.Year)
                            {
                                days += daysInMonth - fromDate.Day + 1;
                                vacationDaysExplanation += $"Vacation starts {fromDate.ToShortDateString()} in the month and return {returnDate.Value.ToShortDateString()} is in the future. ";
                                continue;
                            }
                            else if (fromDate.Month == salaryMonth.Month && toDate.Month == salaryMonth.Month && !returnDate.HasValue)
                            {
                                days += (toDate - fromDate).Days + 1;
                                vacationDaysExplanation += $"Vacation period {fromDate.ToShortDateString()} to {toDate.ToShortDateString()} is in the month. ";

                            }
                            else if (fromDate.Month == salaryMonth.Month && toDate.Month == salaryMonth.Month && salaryMonth.Year == fromDate.Year && returnDate.HasValue)
                            {
                                days += (returnDate.Value - fromDate).Days;
                                vacationDaysExplanation += $"Vacation start {fromDate.ToShortDateString()} and return {returnDate.Value.ToShortDateString()} are in the same month. ";
                            }

                        }
                    } // if there is no return date
                    else if (days == 0 && fromDate.Year == salaryMonth.Year && fromDate.Month == salaryMonth.Month)
                    {
                        days += daysInMonth - (fromDate.Day - 1);
                        vacationDaysExplanation += $"Vacation starts {fromDate.ToShortDateString()} in the month. ";

                    }
                    else if (days > 0 && fromDate.Year == salaryMonth.Year && fromDate.Month == salaryMonth.Month)
                    {
                        days += daysInMonth - (fromDate.Day - 1);
                        vacationDaysExplanation += $"Another vacation starts {fromDate.ToShortDateString()} in the month. ";
                    }
                    else if (salaryMonth > fromDate)
                    {
                        vacationDaysExplanation += $"Vacation started before the current month. ";
                        return (daysInMonth, vacationDaysExplanation);
                    }
                    else if (fromDate.Year == salaryMonth.Year && fromDate.Month == salaryMonth.Month && toDate.Month > salaryMonth.Month)
                    {
                        days += daysInMonth - fromDate.Day;
                        vacationDaysExplanation += $"Vacation starts {fromDate.ToShortDateString()} and ends in a future month. ";
                    }
                    else if (toDate.Year == salaryMonth.Year && toDate.Month == salaryMonth.Month && fromDate.Month < salaryMonth.Month)
                    {
                        days += daysInMonth - (toDate).Day;
                        vacationDaysExplanation += $"Vacation ends {toDate.ToShortDateString()} in the current month. ";
                    }

                }
                return (days, vacationDaysExplanation);
            }

            return (0, string.Empty);
        }

        /// <summary>
        /// Compares only years and months. It is true when the salary month is in the same year as
        /// fromDate, not earlier than fromDate's month, and either there is no returnDate or
        /// returnDate is in that same year with a month not earlier than the salary month. For
        /// fromDate January 2024, returnDate April 2024 and salaryMonth March 2024 the result is
        /// true. Any year difference gives false, for example fromDate December 2023 with
        /// salaryMonth January 2024.
        /// </summary>
        public async Task<bool> IsSalaryMonthWithinRange(DateTime salaryMonth, DateTime fromDate, DateTime? returnDate)
        {
            int salaryMonthYear = salaryMonth.Year;
            int salaryMonthMonth = salaryMonth.Month;

            int fromDateYear = fromDate.Year;
            int fromDateMonth = fromDate.Month;

            int? returnDateYear = returnDate?.Year;
            int? returnDateMonth = returnDate?.Month;

            if (salaryMonthYear == fromDateYear && salaryMonthMonth >= fromDateMonth)
            {
                if (returnDateYear != null && salaryMonthYear == returnDateYear && salaryMonthMonth <= returnDateMonth)
                {
                    // Salary month is on or after fromDate and on or before returnDate
                    return true;
                }
                else if (returnDateYear == null)
                {
                    // Salary month is on or after fromDate and there is no returnDate
                    return true;
                }
            }
            return false;
        }

        #region constructor
        public VacationOrderDAO()
        {
        }
        #endregion constructor
    }
}
