/*
 * Reads cash-up data through the inherited NHibernate Session: per-property numbering, live sales
 * totals for a cashier's open shift, filtered cash-up search rows, and single cash-up loads.
 * CashUpByCashier first asks GetLastDateCashUp where the cashier's open shift began. It then sends
 * four aggregate invoice queries in one multi-query round trip and copies their sums into a new,
 * unsaved CashUpVO. GetCashupBy builds its HQL text and its parameter bindings from the same
 * optional branch, so the two must be changed together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using Data.VO.Accounts.Cashup;
using Data.VO.Store;

namespace Data.DAO.Accounts.Cashup
{
    public class CashUpDAO : RepositoryBase
    {
        /// <summary>
        /// Numbering is kept separately per cash-up property: the highest Number within that
        /// property plus one, so a property whose last cash-up is 7 yields 8.
        /// </summary>
        public async System.Threading.Tasks.Task<int> getLastNumber(Guid cashUpPropertyId)
        {
            return await Session.CreateQuery(@"
			SELECT MAX (cashUp.Number)
            FROM CashUpVO as cashUp
            where cashUp.CashUpProperty.Id = :cashUpPropertyId
			")
                .SetMaxResults(1)
                .SetParameter("cashUpPropertyId", cashUpPropertyId)
                .UniqueResultAsync<int>() + 1;
        }

        /// <summary>
        /// Builds the totals for the cashier's shift from the last cash-up up to one hour past now,
        /// counting only posted invoices whose UserEdited is this cashier. Each of the four invoice
        /// types (cash, card, multi-payment, credit) gets its own count and sum. The result is not
        /// persisted, and only CashUpFrom plus the totals are filled in.
        /// </summary>
        public async System.Threading.Tasks.Task<CashUpVO> CashUpByCashier(UserVO cashier)
        {

            DateTime lastCashUp = await GetLastDateCashUp(cashier);

            // Batching the four queries sends them to the database in one round trip, and the
            // results come back in the order they were added.
            var mq = Session.CreateMultiQuery();
            var queryCash = Session.CreateQuery(@"
			SELECT  COUNT(*),SUM(inv.CashPaid)
			FROM InvoiceVO as inv

            WHERE
            inv.InvoiceDate BETWEEN :fromDate AND :toDate
			AND inv.Type =: type
			AND inv.UserEdited.Id =: cashierId
			AND inv.IsPost =: isPost
			")
                .SetParameter("fromDate", lastCashUp)
                .SetParameter("toDate", DateTime.Now.AddHours(1))
                .SetParameter("type", InvoiceVO.InvoiceTypes.Cash)
                .SetParameter("cashierId", cashier.Id)
                .SetParameter("isPost", true);

            var queryCard = Session.CreateQuery(@"
			SELECT  COUNT(*),SUM(inv.AmountCardPaid)
			FROM InvoiceVO as inv

            WHERE
            inv.InvoiceDate BETWEEN :fromDate AND :toDate
			AND inv.Type =: type
			AND inv.UserEdited.Id =: cashierId
			AND inv.IsPost =: isPost
			")
                .SetParameter("fromDate", lastCashUp)
                .SetParameter("toDate", DateTime.Now.AddHours(1))
                .SetParameter("type", InvoiceVO.InvoiceTypes.CreditCard)
                .SetParameter("cashierId", cashier.Id)
                .SetParameter("isPost", true);


            // Multi-payment invoices report their cash and card parts as two separate sums.
            var queryMulti = Session.CreateQuery(@"
			SELECT  COUNT(*),SUM(inv.CashPaid),SUM(inv.AmountCardPaid)
			FROM InvoiceVO as inv

            WHERE
            inv.InvoiceDate BETWEEN :fromDate AND :toDate
			AND inv.Type =: type
			AND inv.UserEdited.Id =: cashierId
			AND inv.IsPost =: isPost
			")
                .SetParameter("fromDate", lastCashUp)
                .SetParameter("toDate", DateTime.Now.AddHours(1))
                .SetParameter("type", InvoiceVO.InvoiceTypes.MultiPayment)
                .SetParameter("cashierId", cashier.Id)
                .SetParameter("isPost", true);

            var queryCredit = Session.CreateQuery(@"
			SELECT  COUNT(*),SUM(inv.InvoiceTotal)
			FROM InvoiceVO as inv

            WHERE
            inv.InvoiceDate BETWEEN :fromDate AND :toDate
			AND inv.Type =: type
			AND inv.UserEdited.Id =: cashierId
			AND inv.IsPost =: isPost
			")
                .SetParameter("fromDate", lastCashUp)
                .SetParameter("toDate", DateTime.Now.AddHours(1))
                .SetParameter("type", InvoiceVO.InvoiceTypes.Credit)
                .SetParameter("cashierId", cashier.Id)
                .SetParameter("isPost", true);


            mq.Add(queryCash);
            mq.Add(queryCard);
            mq.Add(queryMulti);
            mq.Add(queryCredit);

            // result[0] to result[3] follow the mq.Add order above: cash, card, multi, credit.
            IList result = await mq.ListAsync();


            CashUpVO cashUp = new CashUpVO();

            // Each aggregate query returns a single row. A SUM over no matching invoices gives
            // null, and Convert.ToDecimal turns null into 0, so an empty type shows as count 0 and
            // total 0.
            foreach (object[] obj in (IList)result[0])   // Cash
            {
                // The count is narrowed to Int16, so it must fit the range of short.
                cashUp.CashInvoiceCount = System.Convert.ToInt16(obj[0]);
                cashUp.CashTotal = System.Convert.ToDecimal(obj[1]);
            }

            foreach (object[] obj in (IList)result[1])  // Card
            {
                cashUp.CardInvoiceCount = System.Convert.ToInt16(obj[0]);
                cashUp.CardTotal = System.Convert.ToDecimal(obj[1]);
            }

            foreach (object[] obj in (IList)result[2]) // Multi
            {
                cashUp.MultiInvoiceCount = System.Convert.ToInt16(obj[0]);
                cashUp.MultiCashTotal = System.Convert.ToDecimal(obj[1]);
                cashUp.MultiCardTotal = System.Convert.ToDecimal(obj[2]);
            }

            foreach (object[] obj in (IList)result[3]) // Credit
            {
                cashUp.CreditInvoiceCount = System.Convert.ToInt16(obj[0]);
                cashUp.CreditTotal = System.Convert.ToDecimal(obj[1]);
            }
            // Records where the shift window started, so the caller can see the period the totals
            // cover.
            cashUp.CashUpFrom = lastCashUp;
            return cashUp;
        }

        public async System.Threading.Tasks.Task<CashUpVO> GetCashupByNumber(int number, Guid cashUpPropertyId)
        {
            return await Session.CreateQuery(@"
			FROM CashUpVO as cashup
            WHERE

			cashup.Number =:number
            AND cashup.CashUpProperty.Id = :cashUpPropertyId
			")
                .SetParameter("number", number)
                .SetParameter("cashUpPropertyId", cashUpPropertyId)
                .UniqueResultAsync<CashUpVO>();
        }

        /// <summary>
        /// Finds the start of the cashier's open shift as the CreatedDate of their latest cash-up.
        /// </summary>
        async System.Threading.Tasks.Task<DateTime> GetLastDateCashUp(UserVO cashier)
        {
            DateTime lastCashUp = await Session.CreateQuery(@"
			SELECT MAX (cashUp.CreatedDate) FROM CashUpVO as cashUp
			WHERE cashUp.Cashier.Id= :id
			")
                .SetMaxResults(1)
                .SetParameter("id", cashier.Id)
                .UniqueResultAsync<DateTime>();
            // A date before 2015 is replaced with two days before now. For example, a latest
            // cash-up from 2014 gives a window that starts 48 hours ago.
            if (lastCashUp.Year < 2015)
                lastCashUp = DateTime.Now.AddDays(-2);

            return lastCashUp;
        }

        /// <summary>
        /// Returns read-only rows, each an object array in the select order below, ending with the
        /// property Id. A cash-up matches when either its start or its end falls inside the date
        /// range.
        /// </summary>
        public async System.Threading.Tasks.Task<IList> GetCashupBy(DateTime fromDate, DateTime toDate, int fromNumber
            ,int toNumber, string code,IList<Guid> userIds, Data.VO.Commons.BranchVO branch)
        {
            string branchQuery = string.Empty;

            // A toNumber of 0 lifts the upper bound on Number.
            if (toNumber == 0)
                toNumber = int.MaxValue;

            // When the branch clause is appended here, the branchId parameter must also be bound
            // further down.
            if (branch != null)
                branchQuery += " AND branch.Id = :branchId ";


            var query = Session.CreateQuery(@"
                    SELECT cashup.Id,cashup.Number,cashup.Cashier.LocalName,cashup.Cashier.EnglishName,cashup.CashUpTo, cashup.CashUpFrom
                    ,cashup.CashNetTotal,cashup.AmountReceived,cashup.AmountShortage,cashup.AmountSurplus,cashup.CashTotal, cashup.ReceiptCashTotal, cashup.PaymentCashTotal
            

                    ,cashup.ReturnCashTotal,cashup.ReturnCashCount
                    ,cashup.ReturnCreditTotal,cashup.ReturnCreditCount
                    ,cashup.ReturnOrderTotal,cashup.ReturnOrderCount
                    ,cashup.ReturnWithoutVoucherCount,cashup.ReturnWithoutVoucherTotal

                    ,cashup.CardInvoiceCount,cashup.CardTotal
                    ,cashup.MultiInvoiceCount,cashup.MultiCashTotal
                    ,cashup.MultiCardTotal,cashup.CreditTotal
                    ,cashup.SalesTotal,cashup.SalesDiscount

                    ,supervisor.LocalName,supervisor.EnglishName
                    ,branch.LocalName,branch.EnglishName
                    ,representative.LocalName,representative.EnglishName
                    ,property.Id

			        FROM CashUpVO as cashup
                    LEFT JOIN cashup.Cashier as cashier
                    LEFT JOIN cashup.CashUpProperty as property
                    LEFT OUTER JOIN cashup.Branch as branch
                    LEFT OUTER JOIN cashup.Supervisor as supervisor
                    LEFT OUTER JOIN cashup.Representative as representative
                    WHERE
                    (
                    cashup.CashUpTo BETWEEN :fromDate AND :toDate
                    OR cashup.CashUpFrom BETWEEN :fromDate AND :toDate
                    )
                    AND(cashup.Number BETWEEN :fromNumber AND :toNumber)
                    AND ( cashier.Id IN (:userIds) OR 1= :AlluserIds)
                    AND
                    (
                        cashup.Note LIKE :code
			            OR cashier.LocalName LIKE :code
			            OR cashier.EnglishName LIKE :code
                    )
                    "+ branchQuery + @"
			    ")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetParameter("fromNumber", fromNumber)
                .SetParameter("toNumber", toNumber)
                .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid> { Guid.Empty } : userIds)
                .SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
             
            .SetReadOnly(true)
               ;

            // Binds branchId only when the clause exists, matching the condition that appended it.
            if (branch != null)
                query.SetParameter("branchId", branch.Id);

            return await query.ListAsync();
        }

        /// <summary>
        /// Loads the cash-up read-only, so NHibernate does not dirty-check it and does not flush
        /// changes made to it.
        /// </summary>
        public async System.Threading.Tasks.Task<CashUpVO> GetCashupBy(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM CashUpVO as cashup

            WHERE
			cashup.Id =:id
			")
                .SetParameter("id", id)
                    .SetReadOnly(true)
                .UniqueResultAsync<CashUpVO>();
        }

        public async System.Threading.Tasks.Task<CashUpVO> GetCashupById(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM CashUpVO as cashup
            WHERE
			cashup.Id =:id
			")
                .SetParameter("id", id)
                    .SetReadOnly(true)
                .UniqueResultAsync<CashUpVO>();
        }
    }
}
