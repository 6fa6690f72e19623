/*
 * Reads bank reconciliation data through NHibernate. It loads one reconciliation with its teacher
 * lines, looks records up by code or number, steps between records by their Number, lists
 * reconciliations by filter, finds teacher movements that can still be reconciled, and reads the
 * last ending balance for an account. Most queries are HQL projections that return object[] rows,
 * which are copied into VO objects by position, so each reader's indexes must follow its SELECT
 * order. The first, previous, next and last methods all go through GetReconciliationBy(int), and
 * GetLast also uses getLastNumber. Every query runs on the inherited Session except the candidate
 * search, which opens and disposes its own stateless session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NHibernate.SqlCommand;
using NHibernate.Criterion;
using System.Threading.Tasks;
using Data.VO.Commons;
namespace Data.DAO.BankReconciliation
{
    public class ReconciliationDAO : RepositoryBase
    {
      

        /// <summary>
        /// Loads one reconciliation and its teacher lines as a flat join, with one row per
        /// reconciliation teacher and cheque pair. It returns null when no row matches. The
        /// reconciliation header is rebuilt on every row, so the returned object holds the values
        /// of the last row, which are the same on every row because all rows share one
        /// reconciliation Id.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetReconciliationBy(Guid reconciliationId)
        {
            IList list =await Session.CreateQuery(@"
            SELECT reconciliation.Id,reconciliation.Code,reconciliation.Number,reconciliation.ReconciliationDate
            ,reconciliation.BeginningBalance,reconciliation.EndingBalance
            ,reconciliationTeacher.Id,reconciliationTeacher.IsReconciled
            ,account.Id,account.LocalName, account.EnglishName
            ,teacher.Id,teacher.MovementDate,teacher.Note,teacher.LocalDebit,teacher.LocalCredit
            ,teacher.MovementNumber,teacher.MovementType
            ,teacher.Reference
            ,voucherCheque.ChequeNumber

            FROM ReconciliationTeacherVO as reconciliationTeacher
            LEFT JOIN reconciliationTeacher.Teacher as teacher
            LEFT JOIN reconciliationTeacher.Reconciliation as reconciliation
            LEFT JOIN reconciliation.Account as account
            LEFT JOIN teacher.Voucher as voucher
            LEFT OUTER JOIN voucher.VoucherCheques as voucherCheque

            WHERE reconciliation.Id =:reconciliationId
            ").SetReadOnly(true).SetParameter<Guid>("reconciliationId", reconciliationId).ListAsync();

            IList<VO.BankReconciliation.ReconciliationTeacherVO> reconciliationTeachers = new List<VO.BankReconciliation.ReconciliationTeacherVO>();
            VO.BankReconciliation.ReconciliationTeacherVO reconciliationTeacher = null;
            VO.BankReconciliation.ReconciliationVO reconciliation = null;
            int i = 0;
            // Columns are read in SELECT order: 0–5 reconciliation, 6–7 reconciliation teacher,
            // 8–10 account, 11–15 teacher. Adding or moving a column in the query shifts every
            // index after it.
            foreach (object[] data in list)
            {
                i = 0;
                reconciliation = new VO.BankReconciliation.ReconciliationVO();
                reconciliationTeacher = new VO.BankReconciliation.ReconciliationTeacherVO();
                reconciliationTeacher.Reconciliation = new VO.BankReconciliation.ReconciliationVO();

                reconciliation.Id = reconciliationTeacher.Reconciliation.Id = (Guid)data[i++];
                reconciliation.Code = System.Convert.ToString(data[i++]);
                reconciliation.Number = System.Convert.ToInt32(data[i++]);
                reconciliation.ReconciliationDate = System.Convert.ToDateTime(data[i++]);
                reconciliation.BeginningBalance = System.Convert.ToDecimal(data[i++]);
                reconciliation.EndingBalance = System.Convert.ToDecimal(data[i++]);

                reconciliationTeacher.Id = (Guid)data[i++];
                reconciliationTeacher.IsReconciled = System.Convert.ToBoolean(data[i++]);

                reconciliation.Account = new VO.Accounts.AccountVO();
                reconciliation.Account.Id = (Guid)data[i++];
                reconciliation.Account.LocalName = System.Convert.ToString(data[i++]);
                reconciliation.Account.EnglishName = System.Convert.ToString(data[i++]);

                reconciliationTeacher.Teacher = new VO.Accounts.TeacherVO();
                reconciliationTeacher.Teacher.Id = (Guid)data[i++];
                reconciliationTeacher.Teacher.MovementDate = System.Convert.ToDateTime(data[i++]);
                reconciliationTeacher.Teacher.Note = System.Convert.ToString(data[i++]);
                reconciliationTeacher.Teacher.LocalDebit = System.Convert.ToDecimal(data[i++]);
                reconciliationTeacher.Teacher.LocalCredit = System.Convert.ToDecimal(data[i++]);


                // The outer join to voucher cheques gives one row per cheque, so a teacher line
                // with two cheques arrives twice; only its first row is kept.
                if (reconciliationTeachers.Any(o => o.Id == reconciliationTeacher.Id))
                    continue;
                reconciliationTeachers.Add(reconciliationTeacher);
            }
            // This stays null only when the query returned no rows, because each row assigns a new
            // object.
            if (reconciliationTeacher == null)
                return null;

            reconciliation.ReconciliationTeachers = reconciliationTeachers;
            return reconciliation;
        }
        /// <summary>
        /// Take(1) limits the result to one row, so SingleOrDefaultAsync returns the first match
        /// instead of failing on duplicate codes, or null when nothing matches.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetReconciliationBy(string code)
        {
            return await
            Session.QueryOver<VO.BankReconciliation.ReconciliationVO>()
               .Where(o => o.Code == code)
               .Take(1)
               .SingleOrDefaultAsync();
        }
        public async Task<VO.BankReconciliation.ReconciliationVO> GetReconciliationBy(int number)
        {
            return await
            Session.QueryOver<VO.BankReconciliation.ReconciliationVO>()
               .Where(o => o.Number== number)
               .Take(1)
               .SingleOrDefaultAsync();
        }
        /// <summary>
        /// Returns one more than the highest Number stored. For example, with numbers 1, 2 and 5
        /// the result is 6. GetLast subtracts the 1 again to find the highest record.
        /// </summary>
        public async Task<int> getLastNumber()
        {
            return await Session.QueryOver<VO.BankReconciliation.ReconciliationVO>()
                         .Select(Projections.Max<VO.BankReconciliation.ReconciliationVO>(o => o.Number)
                         ).SingleOrDefaultAsync<int>() + 1;
        }
        /// <summary>
        /// Finds teacher movements that are available for reconciliation. Each list filter uses a
        /// pair of parameters: an empty list binds a single Guid.Empty plus a flag of 1, so "OR 1 =
        /// :All…" lets every row pass. A non-empty list binds the list with a flag of 0, so only
        /// its members match. The result also leaves out zero-amount movements and any teacher
        /// already marked as reconciled in any reconciliation.
        /// </summary>
        public async Task<IList<VO.Accounts.TeacherVO>> GetReconciliationTeacherBy(string code, List<Guid> accountIds, List<Guid> CustomerIds, List<Guid> costCenterIds, DateTime? fromDate, DateTime? ToDate, BranchVO branch, VO.Accounts.VoucherVO.VoucherKinds? voucherKind
            , List<Guid>? teacherExcludedIds = null)
        {
            // معالجة حالة القائمة الفارغة
            string teacherExcludedIdsCondition = "";
            // The clause is added here and its parameter list is bound further down, both under
            // the same condition, so they always appear together.
            if (teacherExcludedIds != null && teacherExcludedIds.Count > 0)
            {
                teacherExcludedIdsCondition = "AND t.Id NOT IN (:teacherExcludedIds)";
            }



            // The scope is released in the finally block, so it is disposed even when the query or
            // the mapping throws.
            var session = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
            try
            {
                // The search text is wrapped in % and compared against both account names and the
                // string form of the credit and debit amounts. An empty code gives "%%", which
                // does not narrow the result. The order of the 23 selected columns is the index
                // layout that getTeacherList reads.
                var baseQuery = session.Session.CreateQuery(@"
			SELECT t.LocalDebit,t.LocalCredit,t.MovementDate,t.MovementNumber,t.MovementType,t.Note,t.Reference
			,t.Account.Code,t.Account.LocalName,t.Account.EnglishName,t.Account.Id
			,customer.LocalName,customer.EnglishName
			,voucher.Id,voucher.Code,voucher.SpecialNumber,voucher.VoucherKind
			,invoice.Id,invoice.SpecialNumber,invoice.Code
			,invoiceProperty.Id,invoiceProperty.IsPointOfSale
            ,t.Id

			FROM TeacherVO as t
            LEFT JOIN t.Customer customer
			LEFT JOIN t.Voucher voucher
			LEFT JOIN t.Invoice invoice
			LEFT JOIN invoice.InvoiceProperty as invoiceProperty
			LEFT JOIN t.CostCenter costCenter
            WHERE

			 ( t.CostCenter.Id IN (:costCenterIds) OR 1= :AllcostCenter)
			AND
			(
		    ( t.Customer.Id IN (:CustomerIds) OR 1= :AllCustomerIds )
			AND  ( t.Account.Id IN (:ids) OR 1= :AllIds)
			)
            AND  ( t.MovementDate BETWEEN :fromDate AND :toDate )
			AND ( t.Voucher.Branch.Id = :branch OR 1= :AllBranch)

			AND ( t.Voucher.VoucherKind =: voucherKind OR 1= :AllvoucherKind)
            AND
            (
            t.Account.LocalName Like : code
            OR t.Account.EnglishName Like : code
            OR str(t.LocalCredit) Like : code
            OR str(t.LocalDebit) Like : code
            )
            AND (t.LocalCredit + t.LocalDebit) > 0
            AND t.Id NOT IN
            (
                SELECT reconciliationTeacher.Teacher.Id FROM ReconciliationTeacherVO as reconciliationTeacher
                WHERE reconciliationTeacher.IsReconciled= 1
            )
            " + teacherExcludedIdsCondition + @"
            ORDER BY t.MovementDate, t.MovementNumber
			")
                    .SetParameter<string>("code", "%" + code + "%")
                    .SetParameter<DateTime?>("fromDate", fromDate)
                    .SetParameter<DateTime?>("toDate", ToDate)
                    .SetParameterList("ids", accountIds.Count == 0 ? new List<Guid> { Guid.Empty } : accountIds)
                    .SetParameter<int>("AllIds", accountIds.Count == 0 ? 1 : 0)
                    .SetParameterList("CustomerIds", CustomerIds.Count == 0 ? new List<Guid> { Guid.Empty } : CustomerIds)
                    .SetParameter<int>("AllCustomerIds", CustomerIds.Count == 0 ? 1 : 0)
                    .SetParameterList("costCenterIds", costCenterIds.Count == 0 ? new List<Guid> { Guid.Empty } : costCenterIds)
                    .SetParameter<int>("AllcostCenter", costCenterIds.Count == 0 ? 1 : 0)
                    .SetParameter<Guid>("branch", branch != null ? branch.Id : Guid.Empty)
                    .SetParameter<int>("AllBranch", branch == null ? 1 : 0)
                    .SetParameter<VO.Accounts.VoucherVO.VoucherKinds?>("voucherKind", voucherKind != null ? voucherKind : VO.Accounts.VoucherVO.VoucherKinds.ChequeVoucher)
                    .SetParameter<int>("AllvoucherKind", voucherKind == null ? 1 : 0)
                    .SetReadOnly(true);

                // إضافة المعامل فقط إذا كان غير فارغ
                if (teacherExcludedIds != null && teacherExcludedIds.Count > 0)
                {
                    // Kept inside the same test that added the NOT IN clause, so the parameter is
                    // never bound without its clause.
                    baseQuery.SetParameterList("teacherExcludedIds", teacherExcludedIds);
                }

                IList list = await baseQuery.ListAsync();

                // getTeacherList turns the raw rows into TeacherVO objects and re-sorts them by
                // movement date.
                return await getTeacherList(list);
            }
            finally
            {
                if (session != null)
                    await session.DisposeAsync();
            }
        }

        /// <summary>
        /// Lists reconciliations that match every given filter, ordered by date. Empty customer or
        /// user lists, Guid.Empty for the account and a null branch each set an "All" flag of 1,
        /// which switches that filter off. The customer filter uses EXISTS, so a reconciliation
        /// matches when at least one of its teacher lines belongs to a listed customer.
        /// </summary>
        public async Task<IList<VO.BankReconciliation.ReconciliationVO>> GetReconciliationBy(DateTime fromDate, DateTime toDate, int fromCode, int toCode
            , Guid accountId, BranchVO branch, List<Guid> customerIds, List<Guid> userIds, string note)
        {

            // Reconciliations with a null Note always pass the note filter; any other Note must
            // contain the given text.
            IList list = await Session.CreateQuery(@"
			SELECT reconciliation.Id,reconciliation.Code,reconciliation.ReconciliationDate,reconciliation.BeginningBalance,reconciliation.EndingBalance
            ,reconciliation.DebitSum,reconciliation.CreditSum
            ,account.LocalName,account.EnglishName

			FROM ReconciliationVO as reconciliation
            LEFT JOIN reconciliation.Account account
            WHERE

            ( EXISTS (SELECT reconciliationTeacher.Id FROM ReconciliationTeacherVO as reconciliationTeacher WHERE reconciliationTeacher.Reconciliation.Id = reconciliation.Id AND reconciliationTeacher.Teacher.Customer.Id IN (:CustomerIds))  OR 1= :AllCustomerIds )

            AND  ( reconciliation.Account.Id = :ids OR 1= :AllIds)
            AND  ( reconciliation.Number BETWEEN :fromCode AND :toCode)
            AND  ( reconciliation.UserEdited.Id IN (:userIds) OR 1= :AllUserIds)
            AND  ( reconciliation.ReconciliationDate BETWEEN :fromDate AND :toDate )
			AND ( reconciliation.Branch.Id = :branch OR 1= :AllBranch)

            AND
            (
                reconciliation.Note Like : code
                OR reconciliation.Note IS NULL
            )

            ORDER BY reconciliation.ReconciliationDate
			")
                   .SetParameter<string>("code", "%" + note + "%")
                   .SetParameter<DateTime>("fromDate", fromDate)
                   .SetParameter<DateTime>("toDate", toDate)
                   .SetParameter<Guid>("ids", accountId != Guid.Empty ? accountId : Guid.Empty)
                   .SetParameter<int>("AllIds", accountId != Guid.Empty ? 0 : 1)
                   .SetParameter<int>("fromCode", fromCode)
                   .SetParameter<int>("toCode", toCode == 0 ? int.MaxValue : toCode)
                   .SetParameterList("userIds", userIds.Count == 0 ? new List<Guid> { Guid.Empty } : userIds)
                   .SetParameter<int>("AllUserIds", userIds.Count == 0 ? 1 : 0)
                   .SetParameterList("CustomerIds", customerIds.Count == 0 ? new List<Guid> { Guid.Empty } : customerIds)
                   .SetParameter<int>("AllCustomerIds", customerIds.Count == 0 ? 1 : 0)
                   .SetParameter<Guid>("branch", branch != null ? branch.Id : Guid.Empty)
                   .SetParameter<int>("AllBranch", branch == null ? 1 : 0)
                   .ListAsync();
            // Rows are mapped by position into summary objects: reconciliation fields 0–6, then
            // account names 7–8.
            return await populateReconciliationList(list);
        }
        /// <summary>
        /// Builds summary ReconciliationVO objects holding only the listed columns. Their Account
        /// has names but no Id. The direct (decimal) casts need the balance and sum columns to be
        /// non-null.
        /// </summary>
        async Task<IList<VO.BankReconciliation.ReconciliationVO>> populateReconciliationList(IList list)
        {
            IList<VO.BankReconciliation.ReconciliationVO> locTransfer = new List<VO.BankReconciliation.ReconciliationVO>();
            VO.BankReconciliation.ReconciliationVO d = null;
            byte i = 0;

            foreach (object[] data in list)
            {
                i = 0;
                d = new VO.BankReconciliation.ReconciliationVO();
                d.Id = (System.Guid)data[i++];
                d.Code = System.Convert.ToString(data[i++]);
                d.ReconciliationDate = System.Convert.ToDateTime(data[i++]);
                d.BeginningBalance = (decimal)data[i++];
                d.EndingBalance = (decimal)data[i++];
                d.DebitSum = (decimal)data[i++];
                d.CreditSum = (decimal)data[i++];
                d.Account = new VO.Accounts.AccountVO
                {
                    LocalName = System.Convert.ToString(data[i++]),
                    EnglishName = System.Convert.ToString(data[i++]),
                };

                locTransfer.Add(d);
            }
            return locTransfer;
        }
        /// <summary>
        /// Goes by Number, not by date or code. If the number just below is missing, for example 4
        /// when stepping back from 5, the result is null rather than the record before the gap.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetPrevious(int number)
        {

            number = number - 1;

            return await GetReconciliationBy(number);
        }
        /// <summary>
        /// Like GetPrevious, this returns null when the next Number is not in use. It does not skip
        /// forward to the next existing record.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetNext(int number)
        {

            number = number + 1;

            return await GetReconciliationBy(number);
        }
        /// <summary>
        /// The highest Number is recovered as getLastNumber() minus 1. For example, a maximum of 7
        /// gives 8, then 7, which is then loaded.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetLast()
        {
            int count = await getLastNumber();
            int lastNumber = count - 1;
            return await GetReconciliationBy(lastNumber);
        }
        /// <summary>
        /// Loads the record with the smallest Number, whatever its date.
        /// </summary>
        public async Task<VO.BankReconciliation.ReconciliationVO> GetFirst()
        {
            int firstNumber = await Session.QueryOver<VO.BankReconciliation.ReconciliationVO>()
                        .Select(Projections.Min<VO.BankReconciliation.ReconciliationVO>(o => o.Number)
                        ).SingleOrDefaultAsync<int>();
            return await GetReconciliationBy(firstNumber);
        }
        /// <summary>
        /// Maps candidate teacher rows by fixed index, matching the SELECT in
        /// GetReconciliationTeacherBy. Customer, voucher and invoice are created only when their
        /// first column (11, 13 or 17) is non-null. Their other fields are cast directly, so an
        /// invoice row needs a non-null InvoiceProperty Id and IsPointOfSale.
        /// </summary>
        async Task<IList<VO.Accounts.TeacherVO>> getTeacherList(IList list)
        {


            IList<VO.Accounts.TeacherVO> locTransfer = new List<VO.Accounts.TeacherVO>();
            // A single instance is filled for each row and replaced right after it is added, so
            // each list entry is a separate object.
            VO.Accounts.TeacherVO d = new VO.Accounts.TeacherVO();
            foreach (object[] data in list)
            {
                d.LocalDebit = (decimal)data[0];
                d.LocalCredit = (decimal)data[1];

                d.MovementDate = (DateTime)data[2];
                d.MovementNumber = (int)data[3];
                d.MovementType = (VO.Accounts.MovementTypes)data[4];
                d.Note = (string)data[5];
                d.Reference = (string)data[6];

                d.Account = new VO.Accounts.AccountVO();
                d.Account.Code = (long)data[7];
                d.Account.LocalName = data[8]?.ToString();
                d.Account.EnglishName = data[9]?.ToString();
                d.Account.Id = (Guid)data[10];

                if (data[11] != null)
                {
                    d.Customer = new VO.Accounts.CustomerSupplierVO();
                    d.Customer.LocalName = (string)data[11];
                    d.Customer.EnglishName = (string)data[12];
                }
                if (data[13] != null)
                {
                    d.Voucher = new VO.Accounts.VoucherVO();
                    d.Voucher.Id = (Guid)data[13];
                    d.Voucher.Code = (int)data[14];
                    d.Voucher.SpecialNumber = (string)data[15];
                    d.Voucher.VoucherKind = (VO.Accounts.VoucherVO.VoucherKinds)data[16];
                }
                if (data[17] != null)
                {
                    d.Invoice = new VO.Store.InvoiceVO
                    {
                        Id = data[17] != null ? (Guid)data[17] : Guid.Empty,
                        SpecialNumber = data[18]?.ToString(),
                        Code = data[19]?.ToString(),
                        InvoiceProperty = new VO.Store.InvoicePropertiesVO
                        {
                            Id = (Guid)data[20],
                            IsPointOfSale = (bool)data[21]

                        }
                    };
                }

                // The teacher Id is the last column (22) in the SELECT.
                d.Id = (Guid)data[22];
                locTransfer.Add(d);
                d = new VO.Accounts.TeacherVO();
            }
            // The query already orders by date and movement number. OrderBy is a stable sort, so
            // rows on the same date keep their movement-number order.
            return locTransfer.OrderBy(o => o.MovementDate).ToList();
        }

        /// <summary>
        /// Returns the EndingBalance of the highest-numbered reconciliation for the same account.
        /// It reads reconciliation.Account.Id, so Account must be set. When the account has no
        /// reconciliation, SingleOrDefaultAsync gives the default decimal, 0.
        /// </summary>
        public async Task<decimal> GetLastEndingBalance(VO.BankReconciliation.ReconciliationVO reconciliation)
        {
            return await Session.QueryOver<VO.BankReconciliation.ReconciliationVO>()
                .Where(o => o.Account.Id == reconciliation.Account.Id)
                .OrderBy(o=>o.Number).Desc
                .Select(o => o.EndingBalance)
                .Take(1)
               .SingleOrDefaultAsync<decimal>();
        }

    }
}
