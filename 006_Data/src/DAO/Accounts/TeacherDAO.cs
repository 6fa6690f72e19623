/*
 * Queries and maintains TeacherVO movement rows. Each row holds debit and credit amounts in local
 * and main currency, and in some reports another currency, and links to an account, customer,
 * voucher, invoice, cost center and project. Most methods run HQL through Session and return
 * either entities or raw object[] rows that callers must read by column position. The main report
 * path runs GetTeacherBy, which builds a filtered projection and maps it in getTeacherList, then
 * can add cheque numbers and invoice items to the mapped rows. GetFullFetchedTeacherBy gives the
 * same kind of list from fully fetched entities. GetAccountHasMovement is the one method here that
 * updates and deletes data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Construction;
using Data.VO.Commons;
using Data.VO.Store;

namespace Data.DAO.Accounts;

/// <summary>
/// Optional filters follow one of two patterns. In the first, a placeholder value is bound together
/// with an "OR 1 = :AllX" flag. In the second, a clause string is spliced into the query only when
/// the filter is given, and its parameter is bound only under the same test.
/// </summary>
public class TeacherDAO : RepositoryBase
{		

	public async System.Threading.Tasks.Task<System.Collections.Generic.IList<TeacherVO>> GetPreviousBalance(string code
		,System.Collections.Generic.IList<System.Guid> ids,System.Collections.Generic.IList<System.Guid> CustomerIds
		,DateTime? fromDate  , DateTime? ToDate, CurrencyVO Currency , int fromNo, int toNo, BranchVO branch,
		VoucherVO.VoucherKinds? voucherKind)
	{
		// An empty ids list binds a one-element list holding Guid.Empty, which keeps the IN list
		// non-empty, and binds AllIds = 1, so the OR branch is true and the filter drops out. A
		// non-empty list binds AllIds = 0, so only the IN test counts. Customers, branch and
		// voucher kind work the same way, with ChequeVoucher bound as the placeholder kind. A toNo
		// of 0 becomes int.MaxValue, which leaves the upper bound open. The code is wrapped in %
		// on both sides.
		var rows = await Session.CreateQuery(@"
			SELECT  SUM(t.LocalDebit), SUM(t.LocalCredit) , SUM(t.MainDebit), SUM(t.MainCredit)
			FROM TeacherVO as t
            left  join  t.Account acc
			left  join  t.Customer customer
			left  join  t.Voucher voucher
			left  join  t.Invoice invoice
            WHERE

            ( t.Account.Id IN (:ids) OR 1= :AllIds)
			AND ( customer.Id IN (:CustomerIds) OR 1= :AllCustomerIds)
            AND (t.MovementDate BETWEEN :fromDate AND :toDate)
			AND (t.MovementNumber BETWEEN :fromNo AND :toNo)
			AND ( voucher.Branch.Id = :branch OR invoice.Branch.Id = :branch OR 1= :AllBranch)
			AND ( voucher.VoucherKind =: voucherKind OR 1= :AllvoucherKind)
            AND
            (
            acc.LocalName Like : code
            OR acc.EnglishName Like : code
            OR t.LocalCredit Like : code
            OR t.LocalDebit Like : code
            )
            AND (t.LocalCredit + t.LocalDebit) > 0
			")
          .SetParameter("code" , "%" + code + "%")
          .SetParameter("fromDate", fromDate)
          .SetParameter("toDate", ToDate)
          .SetParameter("fromNo" , fromNo != 0 ? fromNo : 0)
          .SetParameter("toNo" , toNo != 0 ? toNo : int.MaxValue)
          .SetParameterList("ids", ids.Count == 0 ? new List<Guid>() { Guid.Empty } : ids).SetParameter("AllIds", ids.Count == 0 ? 1 : 0)
          .SetParameterList("CustomerIds", CustomerIds.Count == 0 ? new List<Guid>() { Guid.Empty } : CustomerIds).SetParameter("AllCustomerIds", CustomerIds.Count == 0 ? 1 : 0)
          .SetParameter("branch", branch != null ? branch.Id : Guid.Empty).SetParameter("AllBranch", branch == null ? 1 : 0)
          .SetParameter("voucherKind", voucherKind.HasValue ? voucherKind : VoucherVO.VoucherKinds.ChequeVoucher)
          .SetParameter("AllvoucherKind", !voucherKind.HasValue ? 1 : 0)
          .ListAsync();
		// Without GROUP BY the aggregate returns exactly one row, so the list normally holds a
		// single TeacherVO carrying the four totals.
		var result = new List<TeacherVO>();
		foreach (object[] v in rows)
		{
			// Convert.ToDecimal returns 0 for a null sum, so when nothing matches the result is
			// one row of zeros rather than an empty list.
			result.Add(new TeacherVO
			{
				LocalDebit = Convert.ToDecimal(v[0]),
				LocalCredit = Convert.ToDecimal(v[1]),
				MainDebit = Convert.ToDecimal(v[2]),
				MainCredit = Convert.ToDecimal(v[3])
			});
		}
		return result;
	}
	public async System.Threading.Tasks.Task<object[]> GetAccountSums(System.Guid id)
	{
		// Totals every row of one account; because there is no GROUP BY, the query yields a single
		// row.
		var result = await Session.CreateQuery(@"
			SELECT  SUM(t.LocalDebit), SUM(t.LocalCredit) , SUM(t.MainDebit), SUM(t.MainCredit)
			FROM TeacherVO as t
            left  join t.Account acc

            WHERE
            t.Account.Id =:id
			")
			.SetParameter("id",id)
			.ListAsync();
		 // Result positions are 0 local debit, 1 local credit, 2 main debit and 3 main credit.
		 // Null sums are replaced by decimal.Zero, so callers can cast each value without checking
		 // for null.
		 object[] sum = new object[4];
         foreach (object[] v in result)
         {
			sum[0] = (v[0] != null ? v[0] : decimal.Zero);
			sum[1] = (v[1] != null ? v[1] : decimal.Zero);
			sum[2] = (v[2] != null ? v[2] : decimal.Zero);
			sum[3] = (v[3] != null ? v[3] : decimal.Zero);
		}
		return sum;

	}
	public async System.Threading.Tasks.Task<IList<TeacherVO>> GetCustomerSupplierTeachersBy(Guid customerId)
	{
		// The stateless scope and its session are disposed when the block ends, after the list has
		// been materialized. The fetch join fills Customer in the same query, so the returned
		// entities already carry it.
		await using (var statelessScope = await StatelessSessionScope.CreateStatelessSessionScopeAsync())
		{
			return await statelessScope.Session.CreateQuery(@"
			FROM TeacherVO as t
            LEFT JOIN FETCH t.Customer customer
            WHERE
			t.Customer.Id = :customerId

			")
		.SetParameter("customerId", customerId)
		.ListAsync<TeacherVO>();

		}

	}

	/// <summary>
	/// Returns one object[] for each account that has rows: four sums, then the account Id at index
	/// 4. Accounts without rows are absent, so the result can be shorter than ids. The query is
	/// cacheable, and CacheMode.Get lets it read the query cache without adding new results to it.
	/// </summary>
	public async System.Threading.Tasks.Task<IList> GetAccountSums(List<System.Guid> ids)
	{
		var result = await Session.CreateQuery(@"
			SELECT  SUM(t.LocalDebit), SUM(t.LocalCredit) , SUM(t.MainDebit), SUM(t.MainCredit), t.Account.Id
			FROM TeacherVO as t
            left  join t.Account acc

            WHERE
            t.Account.Id IN(:ids)
			GROUP BY  t.Account.Id
			")
			.SetParameterList("ids", ids)
			.SetCacheable(true)
			.SetCacheMode(NHibernate.CacheMode.Get)
			.ListAsync();

		return result;
	}

	/// <summary>
	/// Rows are grouped by the (customer, account) pair. Each object[] holds four sums, then the
	/// customer Id at index 4 and the account Id at index 5. Either Id can be null for rows reached
	/// only through the other link.
	/// </summary>
	public async System.Threading.Tasks.Task<IList> GetAccountSumForCustomerSupply(List<Guid> idsCustomerSupply, List<Guid> accountIds, DateTime? toDate = null)
	{
		try
		{
			// A missing date, or one on or before 1900-01-01, removes the upper bound. For
			// example, 1899-12-31 becomes DateTime.MaxValue.
			if (toDate==null || toDate<=new DateTime(1900, 1, 1))
			{
				toDate = DateTime.MaxValue;
			}
			String strAccouned = string.Empty;
			if (accountIds.Count>0)
			{
				// The account alternative is spliced in only when account ids are given, and its
				// parameter is bound further down under the same test. NHibernate fails both when
				// a parameter is bound that the query lacks and when one the query uses is left
				// unbound.
				strAccouned = " OR account.Id IN(:accountIds) ";
			}
			// HAVING drops pairs whose local debit and credit both sum to zero.
			var query= Session.CreateQuery(@"
                SELECT  SUM(t.LocalDebit), SUM(t.LocalCredit) , SUM(t.MainDebit), SUM(t.MainCredit), customer.Id, account.Id
                FROM TeacherVO as t
                left join t.Customer customer
                left join t.Account account

                WHERE
                (customer.Id IN(:ids)
                "+ strAccouned + @")

                AND  ( t.MovementDate <= :toDate  )
                GROUP BY  customer.Id,account.Id
                HAVING (SUM(t.LocalDebit) + SUM(t.LocalCredit) > 0)
                ")
				.SetParameterList("ids", idsCustomerSupply)
				.SetParameter("toDate", toDate)
				.SetCacheable(true)
				.SetReadOnly(true)
				.SetCacheMode(NHibernate.CacheMode.Get);
			if (accountIds.Count>0)
			{
				query.SetParameterList("accountIds", accountIds);
			}

			return await query.ListAsync();
		}
		catch (Exception exception)
		{
			// Any failure returns null instead of a list, so callers must check for null.
			return null;
		}
	}

	/// <summary>
	/// Returns local debit minus local credit over the customer's rows, plus the rows of its linked
	/// account when it has one. Rows of voucher voucherId are left out, while rows with no voucher
	/// are kept. Example: rows with debit 100, credit 40, and a debit of 30 on voucherId give 100 -
	/// 40 = 60.
	/// </summary>
	public async System.Threading.Tasks.Task<decimal> GetCustomerSupplyBalance(CustomerSupplierVO customerSupplier,Guid voucherId)
	{
		try
		{
			var accountParam = string.Empty;
			if (customerSupplier.Account != null)
			{
				// The account clause is added only when the customer has an Account, and accountId
				// is bound under the same test below.
				accountParam = " OR account.Id =:accountId";
			}

			var query = (await GetSessionForAsyncOperation()).CreateQuery(@"
			SELECT  SUM(t.LocalDebit - t.LocalCredit)
            FROM TeacherVO as t
            left join t.Customer customer
			left join t.Account account
            LEFT JOIN t.Voucher voucher

            WHERE
            ( customer.Id =:id " + accountParam + @")
			AND (t.LocalDebit + t.LocalCredit > 0)
            AND (voucher.Id IS NULL OR voucher.Id <> :voucherId)
			")
		.SetParameter("id" , customerSupplier.Id)
		.SetParameter("voucherId", voucherId)
		.SetReadOnly(true);

			if (customerSupplier.Account != null)
			{
				query.SetParameter("accountId", customerSupplier.Account.Id);	
			}

			return await query.UniqueResultAsync<decimal>();
		}
		catch (Exception exception)
		{
			// Any exception returns 0, the same value as a settled balance.
			return default(decimal);
		}
	}
	/// <summary>
	/// Delegates to a new AccountDAO instance; no TeacherVO query runs here.
	/// </summary>
	public async Task<AccountVO> GetAccount_ForTeacherBy(Guid accountId)
	{
		var accountDAO = new AccountDAO();
		return await accountDAO.GetAccount_ForTeacherBy(accountId);
	}
	/// <summary>
	/// Returns its two sums through the ref arguments. The debit sum from column 0 goes to
	/// sumLocalDebit, even though that parameter is listed second.
	/// </summary>
	public void GetCustomerSupplyAccountBalance(CustomerSupplierVO customerSupplier, ref decimal sumLocalCredit, ref decimal sumLocalDebit)
	{
		// Any exception is swallowed. The ref arguments then keep either the caller's values or
		// whatever was assigned before the failure.
		try
		{
			// Without a linked account, accountId is bound to Guid.Empty, so only the customer
			// test can match.
			var result = Session.CreateQuery(@"
			SELECT  SUM(t.LocalDebit) , SUM(t.LocalCredit)
            FROM TeacherVO as t
            left join t.Customer customer
			left join t.Account account
            LEFT JOIN t.Voucher voucher

            WHERE
            (customer.Id =:id OR account.Id =:accountId)
			AND (t.LocalDebit + t.LocalCredit > 0)

			")
		.SetParameter("id", customerSupplier.Id)
		.SetParameter("accountId", customerSupplier.Account != null ? customerSupplier.Account.Id :Guid.Empty)
			.SetReadOnly(true)
		.List();
			 // The aggregate yields one row, and a null sum becomes zero.
			 foreach (object[] v in result)
			 {
                sumLocalDebit = (v[0] != null ? Convert.ToDecimal(v[0]) : decimal.Zero);
                sumLocalCredit =  (v[1] != null ? Convert.ToDecimal(v[1]) : decimal.Zero);
				
				
			}

		}
		catch (Exception exception)
		{
		
		}
	}
	/// <summary>
	/// Builds one projection query from optional clause strings and maps it through getTeacherList.
	/// It then optionally adds cheque numbers and invoice items. The SELECT column order is the
	/// contract with getTeacherList, which reads every value by position. Adding, removing or
	/// reordering a column therefore needs the same change in the mapping.
	/// </summary>
	public async System.Threading.Tasks.Task<IList<TeacherVO>> GetTeacherBy(string code
																			, System.Collections.Generic.IList<System.Guid> accountIds , System.Collections.Generic.IList<System.Guid> CustomerIds
																			, System.Collections.Generic.IList<System.Guid> costCenterIds, DateTime? fromDate
																			, DateTime? ToDate, CurrencyVO Currency, int fromNo,
	int toNo, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool aggregationAccounts,string note,
	string reference, Guid propertyID, string bookNumber = "", bool viewInvoiceDetails = false,
	IList<Guid> projectIds = null, bool showChequeNumbers = false, bool ignoreCostCenterInInvoiceVoucher = false)
	{
		var sumLocalDebitColumn = "LocalDebit";
		var sumLocalCreditColumn = "LocalCredit";
		var otherColumns = "";
		string conditionInvoiceCostCenter = string.Empty;
		string leftJoinInvoiceCostCenter = string.Empty;
		// For the main currency, the first two selected columns become MainDebit and MainCredit,
		// which getTeacherList still stores as LocalDebit and LocalCredit. For Other, the local
		// pair stays first and OtherDebit and OtherCredit are appended at positions 66 and 67.
		if (Currency.Type == CurrencyVO.Types.Main)
		{
			sumLocalDebitColumn = "MainDebit";
			sumLocalCreditColumn = "MainCredit";
		}
		else if (Currency.Type == CurrencyVO.Types.Other)
		{
			otherColumns = ",t.OtherDebit,t.OtherCredit";
		}

		// Empty note and reference are normalized to null, so both the clause and its binding
		// below are skipped.
		if (string.IsNullOrEmpty(note))
			note = null;
		if (string.IsNullOrEmpty(reference))
			reference = null;

		var noteCondition = string.Empty;
		if (!string.IsNullOrEmpty(note))
		{
			noteCondition = "AND t.Note LIKE :note";
		}

		var referenceCondition = string.Empty;
		if (!string.IsNullOrEmpty(reference))
		{
			referenceCondition = "AND t.Reference LIKE :reference";
		}

		var bookNumberCondition = string.Empty;
		if (!string.IsNullOrEmpty(bookNumber))
		{
			bookNumberCondition = @"AND ((voucher.BookNumber LIKE :bookNumber OR invoice.BookNumber LIKE :bookNumber ))";
		}

		var propertyIDCondition = string.Empty;
		if (propertyID != Guid.Empty)
		{
			// Property, branch, voucher kind and movement numbers are written into the query text
			// as quoted literals. No parameter binding corresponds to these clauses.
			propertyIDCondition = $@"AND ( (voucherProperty.Id = '{propertyID}' ) OR (invoiceProperty.Id = '{propertyID}' ))";
		}


		var branchCondition = string.Empty;
		if (branch != null)
		{
			// Branch filtering looks only at the voucher's branch here.
			branchCondition = $@"AND ( t.Voucher.Branch.Id = '{branch.Id}' )";
		}

		var voucherKindCondition = string.Empty;
		if (voucherKind.HasValue)
		{
			voucherKindCondition = $@"AND ( t.Voucher.VoucherKind = '{voucherKind}')";
		}

		var movementNumberCondition = string.Empty;
		// Movement numbers filter rows only when fromNo is positive. toNo is then used as given,
		// so it must be at least fromNo: fromNo 5 with toNo 0 selects nothing.
		if (fromNo > 0)
		{
			movementNumberCondition = $@"AND (t.MovementNumber BETWEEN '{fromNo}' AND '{toNo}')";
		}

		var costCenterCondition = string.Empty;
		
		// A row passes when its own cost center is in the list. Unless
		// ignoreCostCenterInInvoiceVoucher is set, it also passes when its voucher is tied through
		// an InvoiceVoucherVO to an invoice whose cost center is in the list. Both branches use
		// the single costCenterIds binding.
		if (costCenterIds.Count > 0)
		{
			var orInvoiceVoucherCondition=string.Empty;
			if (!ignoreCostCenterInInvoiceVoucher)
			{
				orInvoiceVoucherCondition = @"OR EXISTS (
                            SELECT 1
                            FROM InvoiceVoucherVO as invoiceVoucher 
                                LEFT JOIN invoiceVoucher.Voucher as invoiceVoucherVoucher
                                LEFT JOIN invoiceVoucher.Invoice as invoiceVoucherInvoice
                                LEFT JOIN invoiceVoucherInvoice.CostCenter as invoiceVoucherInvoiceCostCenter
                            WHERE 
                                invoiceVoucherVoucher.Id = voucher.Id
                                AND 
                                invoiceVoucherInvoiceCostCenter.Id IN (:costCenterIds)
                            )";
				
			}
			
			costCenterCondition = @"AND (costCenter.Id IN (:costCenterIds) 
                            "+orInvoiceVoucherCondition + @")";
			leftJoinInvoiceCostCenter = "LEFT OUTER JOIN invoice.CostCenter as invoiceCostCenter";
		}

		var customerCondition = string.Empty;
		if (CustomerIds.Count > 0)
		{
			// The customer test ends in AND and sits inside the same parentheses as the account
			// test. When customers are given, a row must match a listed customer and also pass the
			// account test, which is always true when no accounts are listed.
			customerCondition = "( customer.Id IN (:CustomerIds) ) AND";
		}

		var projectCondition = string.Empty;
		if (projectIds != null && projectIds.Count > 0)
		{
			projectCondition = "AND (project.Id IN (:projectIds) )";
		}

		var columnEnglishNameOrLocalName = "EnglishName";
		// Property names are read in the language that matches the layout: LocalName for
		// right-to-left, otherwise EnglishName.
		if (AppBaseEntity.RightToLeft)
		{
			columnEnglishNameOrLocalName = "LocalName";
		}
		// Only the dates, ids and AllIds are bound unconditionally; every other named parameter is
		// bound below under the same test that added its clause. The "(t.LocalCredit +
		// t.LocalDebit) > 0" filter always uses the local columns, even when main or other
		// currency amounts are selected.
		var statment = Session.CreateQuery($@"
			SELECT t.{sumLocalDebitColumn},t.{sumLocalCreditColumn},t.MovementDate,t.MovementNumber,t.MovementType,t.Note,t.Reference
			,account.Code,account.LocalName,account.EnglishName,account.Id
			,customer.LocalName,customer.EnglishName,customer.Code
			,voucher.Id,voucher.Code,voucher.SpecialNumber,voucher.VoucherKind
			,invoice.Id,invoice.SpecialNumber,invoice.Code
			,invoiceProperty.Id,invoiceProperty.IsPointOfSale,invoiceProperty.IsTouchScreen

			,costCenter.Code,costCenter.LocalName,costCenter.EnglishName,costCenter.ApproximateCost,costCenter.Id
            ,t.Id
            ,customerSupplier.LocalName,customerSupplier.EnglishName
            ,customerSupplier.Email
            ,voucher.Note
            ,invoice.Note
            ,t.ItemOrder
            ,voucher.BookNumber
            ,invoice.BookNumber
            ,voucher.Document
            ,invoice.Document
            ,voucher.VoucherType
            ,invoice.Type
            ,voucherBranch.Code,voucherBranch.LocalName,voucherBranch.EnglishName
            ,invoiceBranch.Code,invoiceBranch.LocalName,invoiceBranch.EnglishName
            ,beneficiary.LocalName,beneficiary.EnglishName
            ,voucherRepresentative.LocalName,voucherRepresentative.EnglishName
            ,invoiceRepresentative.LocalName,invoiceRepresentative.EnglishName
            ,voucherCurrency.Id,voucherCurrency.Code,voucherCurrency.LocalName,voucherCurrency.EnglishName
            ,project.Id,project.Code,project.LocalName,project.EnglishName
            ,invoiceProperty.{columnEnglishNameOrLocalName}
            ,voucherProperty.{columnEnglishNameOrLocalName}
            ,customer.Id
            ,invoice.DueDate
            {otherColumns}

			FROM TeacherVO as t
            LEFT JOIN t.Customer customer
            LEFT JOIN t.Account account
			LEFT JOIN t.Voucher voucher
			LEFT OUTER JOIN t.Invoice invoice

			LEFT JOIN invoice.InvoiceProperty as invoiceProperty
            LEFT outer JOIN invoice.CustomerSupplier as customerSupplier
			LEFT OUTER JOIN t.CostCenter costCenter
            LEFT OUTER JOIN t.Project project
            LEFT outer JOIN voucher.Currency as voucherCurrency
            LEFT outer JOIN voucher.Branch as voucherBranch
            LEFT outer JOIN invoice.Branch as invoiceBranch
            LEFT JOIN voucher.VoucherProperty voucherProperty
            LEFT OUTER JOIN voucher.Beneficiary as beneficiary
            LEFT OUTER JOIN voucher.Representative as voucherRepresentative
            LEFT OUTER JOIN invoice.Representative as invoiceRepresentative
            {leftJoinInvoiceCostCenter}

            WHERE
            ( t.MovementDate BETWEEN :fromDate AND :toDate  )
			{costCenterCondition}
			AND
			(
			{customerCondition}
			(account.Id IN (:ids) OR 1= :AllIds)
			)

            AND (t.LocalCredit + t.LocalDebit) > 0
			{movementNumberCondition}
            {branchCondition}
			{propertyIDCondition}
			{voucherKindCondition}
            {noteCondition}
            {referenceCondition}
            {bookNumberCondition}
            {projectCondition}
            ORDER BY t.MovementDate, t.MovementNumber , t.ItemOrder
			")
          .SetParameter("fromDate" , fromDate)
          .SetParameter("toDate", ToDate)
          .SetParameterList("ids" , accountIds.Count == 0 ? new List<Guid>() { Guid.Empty } : accountIds)
          .SetParameter("AllIds", accountIds.Count == 0 ? 1 : 0);

		if (costCenterIds.Count > 0)
		{
			statment.SetParameterList("costCenterIds", costCenterIds);
		}

		if (CustomerIds.Count > 0)
		{
			statment.SetParameterList("CustomerIds", CustomerIds);
		}

		if (projectIds != null && projectIds.Count > 0)
		{
			statment.SetParameterList("projectIds", projectIds);
		}

		if (!string.IsNullOrEmpty(note))
		{
			statment.SetParameter("note", "%" + note + "%");
		}

		if (!string.IsNullOrEmpty(reference))
		{
			statment.SetParameter("reference", "%" + reference + "%");
		}

		if (!string.IsNullOrEmpty(bookNumber))
		{
			statment.SetParameter("bookNumber", "%" + bookNumber + "%");
		}

		IList list = await statment.ListAsync();
		// Turns the positional rows into TeacherVO objects sorted by movement date.
		var teachers = await getTeacherList(list, aggregationAccounts);

		// Cheque numbers are set in place on the mapped objects, before any invoice items are
		// attached.
		if (showChequeNumbers)
		{
			await getChequeVoucherDetails(teachers);
		}

		if (viewInvoiceDetails==false)
		{
			return teachers;
		}
		// Attaches each row's invoice items; rows without an invoice get an empty list.
		teachers = await teacherViewInvoiceDetails(teachers);

		return teachers;

	}

	private async Task getChequeVoucherDetails(IList<TeacherVO> teachers)
	{
		List<Guid> voucherIds = new List<Guid>();

		// Collects the distinct voucher ids of rows that have a voucher. ToHashSet removes
		// repeats, so each voucher is queried once even when several rows share it.
		voucherIds = (from x in teachers where x.Voucher != null && x.Voucher.Id != System.Guid.Empty select x.Voucher.Id).ToHashSet().ToList();

		var voucherChequeDAO = new VoucherChequeDAO();
		System.Collections.Generic.Dictionary<Guid, List<string>> chequeNumbersByVoucher = await voucherChequeDAO.GetChequeNumbersByVoucherIds(voucherIds);
		// When no cheques are found, every row keeps its existing ChequeNumbers.
		if (chequeNumbersByVoucher == null || chequeNumbersByVoucher.Count == 0)
			return;

		// One builder is reused for all rows and cleared for each voucher.
		System.Text.StringBuilder chequeNumbers = new System.Text.StringBuilder();
		foreach (var teacher in teachers)
		{
			if (teacher.Voucher != null && chequeNumbersByVoucher.TryGetValue(teacher.Voucher.Id, out var chequeNumberList))
			{
				chequeNumbers.Clear(); // To avoid allocating a new StringBuilder.

				foreach (var chequeNumber in chequeNumberList)
				{
					chequeNumbers.Append(chequeNumber);
					chequeNumbers.Append(", ");
				}
				

				// Example: cheques 101 and 102 build "101, 102, ", and trimming two characters
				// leaves "101, 102".
				chequeNumbers.Length -= 2; // Remove the last 2 characters (", ").
				teacher.ChequeNumbers = chequeNumbers.ToString();
			}
		}
	}

	private async Task<IList<TeacherVO>> teacherViewInvoiceDetails(IList<TeacherVO> teachers)
	{

		List<Guid> invoiceIds = new List<Guid>();
		// An invoice id is added once per row, so it repeats when several rows share an invoice.
		// Repeats only lengthen the IN list.
		foreach (var teacher in teachers)
		{
			if (teacher.Invoice != null)
				invoiceIds.Add(teacher.Invoice.Id);
		}

		// Ids are queried in slices of 2000 to bound the IN list size. For example, 4500 ids run
		// three queries covering positions 0-1999, 2000-3999 and 4000-4499.
		int batchSize = 2000;
		System.Collections.Generic.IList<IList> invoiceItemBatches = new System.Collections.Generic.List<IList>();
		for (int index = 0; index < invoiceIds.Count; index += batchSize)
		{
			var batchIds = invoiceIds.Skip(index).Take(batchSize).ToList();

			var invoiceItems = await Session.CreateQuery(@"
            SELECT invoiceItem.Id,invoiceItem.ItemPrice, invoiceItem.DiscountedMoney, invoiceItem.DiscountPercentage, invoiceItem.Quantity, invoiceItem.TaxAmount, invoiceItem.PercentageTax, invoiceItem.Total
                     ,item.LocalName,item.EnglishName,item.Code
                     ,invoice.Id
                     ,invoiceItem.Store.LocalName,invoiceItem.Store.EnglishName
                     ,itemGroup.LocalName,itemGroup.EnglishName
                     ,unit.LocalName,unit.EnglishName
                     ,itemColor.LocalName,itemColor.EnglishName
                     ,itemSize.LocalName,itemSize.EnglishName
                     ,costCenter.Code,costCenter.LocalName,costCenter.EnglishName
                     ,tax.Code,tax.LocalName,tax.EnglishName

                     FROM InvoiceItemVO as invoiceItem
                     LEFT JOIN invoiceItem.Item AS item
                     LEFT JOIN item.ItemGroup  itemGroup
                     LEFT JOIN invoiceItem.Invoice AS invoice
                     LEFT JOIN invoiceItem.Unit  unit
                     LEFT outer JOIN invoiceItem.ItemColor AS itemColor
                     LEFT outer JOIN invoiceItem.ItemSize AS itemSize
                     LEFT outer JOIN invoiceItem.CostCenter AS costCenter
                     LEFT outer JOIN invoiceItem.Tax AS tax
                     LEFT outer JOIN invoice.CustomerSupplier as customerSupplier

                     LEFT outer JOIN invoice.AccountDebit as accountDebit
                     LEFT outer JOIN invoice.AccountCredit as accountCredit

                     WHERE
                     invoice.Id IN (:invoiceIds)
                     ORDER BY invoiceItem.ItemSequence
                ")
				.SetParameterList("invoiceIds", batchIds)
				.ListAsync();

			invoiceItemBatches.Add(invoiceItems);
		}

		// Each object[] is read in SELECT order through the running index i, so these assignments
		// must track that column list exactly. The (decimal) and (Guid) casts need non-null values
		// of exactly those types.
		System.Collections.Generic.IList<InvoiceItemVO> invoiceItemsList = new System.Collections.Generic.List<InvoiceItemVO>();
		foreach (var invoiceItems in invoiceItemBatches)
		{
			foreach (object[] obj in invoiceItems)
			{
				var i = 0;
				var invoiceItem = new InvoiceItemVO();
				invoiceItem.Id = (Guid)obj[i++];
				invoiceItem.ItemPrice = (decimal)obj[i++];
				invoiceItem.DiscountedMoney = (decimal)obj[i++];
				invoiceItem.DiscountPercentage = (string)obj[i++];
				invoiceItem.Quantity = (decimal)obj[i++];
				invoiceItem.TaxAmount = (decimal)obj[i++];
				invoiceItem.PercentageTax = (decimal)obj[i++];
				invoiceItem.Total = (decimal)obj[i++];

				invoiceItem.Item = new global::Data.VO.Store.ItemVO();
				invoiceItem.Item.LocalName = (string)obj[i++];
				invoiceItem.Item.EnglishName = (string)obj[i++];
				invoiceItem.Item.Code = (string)obj[i++];


				invoiceItem.Invoice = new InvoiceVO();
				invoiceItem.Invoice.Id = (Guid)obj[i++];

				invoiceItem.Store = new global::Data.VO.Store.StoreVO();
				invoiceItem.Store.LocalName = (string)obj[i++];
				invoiceItem.Store.EnglishName = (string)obj[i++];

				invoiceItem.Item.ItemGroup = new global::Data.VO.Store.StoreVO();
				invoiceItem.Item.ItemGroup.LocalName = (string)obj[i++];
				invoiceItem.Item.ItemGroup.EnglishName = (string)obj[i++];

				invoiceItem.Unit = new global::Data.VO.Store.ItemAttributeVO();
				invoiceItem.Unit.LocalName = (string)obj[i++];
				invoiceItem.Unit.EnglishName = (string)obj[i++];

				invoiceItem.ItemColor = new global::Data.VO.Store.ItemAttributeVO();
				invoiceItem.ItemColor.LocalName = (string)obj[i++];
				invoiceItem.ItemColor.EnglishName = (string)obj[i++];

				invoiceItem.ItemSize = new global::Data.VO.Store.ItemAttributeVO();
				invoiceItem.ItemSize.LocalName = (string)obj[i++];
				invoiceItem.ItemSize.EnglishName = (string)obj[i++];

				invoiceItem.CostCenter = new CostCenterVO();
				invoiceItem.CostCenter.Code = (string)obj[i++];
				invoiceItem.CostCenter.LocalName = (string)obj[i++];
				invoiceItem.CostCenter.EnglishName = (string)obj[i++];

				invoiceItem.Tax = new TaxVO();
				invoiceItem.Tax.Code = (string)obj[i++];
				invoiceItem.Tax.LocalName = (string)obj[i++];
				invoiceItem.Tax.EnglishName = (string)obj[i++];

				invoiceItemsList.Add(invoiceItem);

			}
		}

		// Items are grouped by invoice Id and keep their ItemSequence order within each batch.
		// Rows that share an invoice receive the same list instance, so changing one row's list
		// changes the others.
		var invoiceItemsGroup = invoiceItemsList.GroupBy(x => x.Invoice.Id)
		.ToDictionary(group => group.Key, group => group.ToList());

		foreach (var teacher in teachers)
		{
			if (teacher.Invoice != null && invoiceItemsGroup.ContainsKey(teacher.Invoice.Id))
			{
				teacher.InvoiceItemsList = invoiceItemsGroup[teacher.Invoice.Id];
			}
			else
			{
				teacher.InvoiceItemsList = new List<InvoiceItemVO>(); // Ensure not null
			}
		}
		return teachers;
	}

	/// <summary>
	/// Returns fetched TeacherVO entities rather than projections, adjusted in memory so that
	/// callers can read them like GetTeacherBy output.
	/// </summary>
	public async System.Threading.Tasks.Task<IList<TeacherVO>> GetFullFetchedTeacherBy(string code
		, System.Collections.Generic.IList<System.Guid> ids, System.Collections.Generic.IList<System.Guid> CustomerIds
		, System.Collections.Generic.IList<System.Guid> costCenterIds, DateTime? fromDate
		, DateTime? ToDate, CurrencyVO Currency, int fromNo, int toNo, BranchVO branch, VoucherVO.VoucherKinds? voucherKind, bool aggregationAccounts, string note,
		string reference, bool viewInvoiceDetails, bool showChequeNumbers)
	{
		if (string.IsNullOrEmpty(note))
			note = null;
		if (string.IsNullOrEmpty(reference))
			reference = null;

		System.Text.StringBuilder hql = new System.Text.StringBuilder();
		// WHERE 1=1 lets every optional filter below begin with AND, whichever of them apply.
		hql.Append(@"
FROM TeacherVO as t
LEFT JOIN FETCH t.Customer customer
LEFT JOIN FETCH t.Voucher voucher
LEFT JOIN FETCH t.Invoice invoice
LEFT JOIN FETCH invoice.InvoiceProperty as invoiceProperty
LEFT JOIN FETCH t.CostCenter costCenter
LEFT JOIN FETCH t.Account account
WHERE 1=1
");
		// Parameters are collected beside the clauses that use them and bound in one pass
		// afterwards, so each name always matches a clause present in the text.
		System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();

		if (costCenterIds?.Count > 0)
		{
			hql.Append(" AND t.CostCenter.Id IN (:costCenterIds)");
			parameters.Add("costCenterIds", costCenterIds);
		}

		if (CustomerIds?.Count > 0)
		{
			hql.Append(" AND t.Customer.Id IN (:CustomerIds)");
			parameters.Add("CustomerIds", CustomerIds);
		}

		if (ids?.Count > 0)
		{
			hql.Append(" AND t.Account.Id IN (:ids)");
			parameters.Add("ids", ids);
		}

		hql.Append(" AND t.MovementDate BETWEEN :fromDate AND :toDate");
		parameters.Add("fromDate", fromDate);
		parameters.Add("toDate", ToDate);

		hql.Append(" AND t.MovementNumber BETWEEN :fromNo AND :toNo");
		// A toNo of 0 means no upper bound (int.MaxValue). Unlike GetTeacherBy, this range filter
		// is always present.
		parameters.Add("fromNo", fromNo != 0 ? fromNo : 0);
		parameters.Add("toNo", toNo != 0 ? toNo : int.MaxValue);

		if (branch != null)
		{
			// Only the voucher's branch is checked.
			hql.Append(" AND t.Voucher.Branch.Id = :branch");
			parameters.Add("branch", branch.Id);
		}

		if (voucherKind.HasValue)
		{
			hql.Append(" AND t.Voucher.VoucherKind = :voucherKind");
			parameters.Add("voucherKind", voucherKind);
		}

		// The code search is added only for a non-empty code. It matches account names, or the
		// amount columns compared with LIKE.
		if (!string.IsNullOrEmpty(code))
		{
			hql.Append(@" AND (
        t.Account.LocalName LIKE :code OR
        t.Account.EnglishName LIKE :code OR
        t.LocalCredit LIKE :code OR
        t.LocalDebit LIKE :code)");
			parameters.Add("code", "%" + code + "%");
		}

		hql.Append(" AND (t.LocalCredit + t.LocalDebit) > 0");

		if (!string.IsNullOrEmpty(note))
		{
			hql.Append(" AND t.Note LIKE :note");
			parameters.Add("note", "%" + note + "%");
		}

		if (!string.IsNullOrEmpty(reference))
		{
			hql.Append(" AND t.Reference LIKE :reference");
			parameters.Add("reference", "%" + reference + "%");
		}


		hql.Append(" ORDER BY t.MovementDate, t.MovementNumber, t.ItemOrder");

		var query = Session.CreateQuery(hql.ToString());

		foreach (var param in parameters)
		{
			// Guid collections go to SetParameterList for the IN clauses. Everything else,
			// including the nullable voucher kind and the dates, is bound as a single value.
			if (param.Value is IEnumerable<Guid> idList)
			{
				query.SetParameterList(param.Key, idList);
			}
			else
			{
				query.SetParameter(param.Key, param.Value);
			}
		}

		// The read-only mode stops NHibernate from dirty-checking these entities, so the property
		// overwrites in the loop below stay in memory.
		IList<TeacherVO> teachers = await query.SetFetchSize(100).SetReadOnly(true).ListAsync<TeacherVO>();



		var count = teachers.Count;
		for (int i = 0; i < count; i++)
		{
			var teacher = teachers[i];
			// Uses the invoice's CustomerSupplier when the row has none of its own.
			if (teacher.CustomerSupplier == null && teacher.Invoice != null && teacher.Invoice.CustomerSupplier != null)
			{
				teacher.CustomerSupplier = teacher.Invoice.CustomerSupplier;
			}
			// Currency comes from the voucher when there is one, otherwise from the invoice.
			if (teacher.Voucher != null)
				teacher.Currency = teacher.Voucher.Currency;
			else if (teacher.Invoice != null)
				teacher.Currency = teacher.Invoice.Currency;
			// An empty row note is filled from the voucher note first, then from the invoice note.
			if (string.IsNullOrEmpty(teacher.Note))
			{
				if (teacher.Voucher != null && !string.IsNullOrEmpty(teacher.Voucher.Note))
				{
					teacher.Note = teacher.Voucher.Note;
				}
				else if (teacher.Invoice != null && !string.IsNullOrEmpty(teacher.Invoice.Note))
				{
					teacher.Note = teacher.Invoice.Note;
				}
			}
			if (showChequeNumbers && teacher.Voucher != null)
			{
				// Cheque numbers are joined from the voucher's own cheque collection rather than
				// through the batched lookup in getChequeVoucherDetails. A null collection gives
				// an empty string.
				teachers[i].ChequeNumbers = teacher.Voucher.VoucherCheques != null 
					? string.Join(", ", teacher.Voucher.VoucherCheques.Select(x => x.ChequeNumber)) 
					: "";
			}

			// The amounts of the chosen currency are copied into LocalDebit and LocalCredit, so
			// callers read one pair whatever the currency. For Main, a row with MainCredit 250
			// ends up with LocalCredit 250.
			if (Currency.Type == CurrencyVO.Types.Main)
			{
				teachers[i].LocalCredit = teachers[i].MainCredit;
				teachers[i].LocalDebit = teachers[i].MainDebit;
			}
			else if (Currency.Type == CurrencyVO.Types.Other)
			{
				teachers[i].LocalCredit = teachers[i].OtherCredit;
				teachers[i].LocalDebit = teachers[i].OtherDebit;
			}
		}

		if (viewInvoiceDetails == false)
		{
			return teachers;
		}

		// Items come from each invoice's InvoiceItems collection instead of a separate batched
		// query.
		teachers = await teacherViewInvoiceDetails_FromTeacher(teachers);

		return teachers;
	}

	/// <summary>
	/// Sorts each invoice's items by ItemSequence. Rows without an invoice keep their current
	/// InvoiceItemsList.
	/// </summary>
	private async Task<IList<TeacherVO>> teacherViewInvoiceDetails_FromTeacher(IList<TeacherVO> teacherList)
	{
		for (int i = 0; i < teacherList.Count; i++)
		{
			var teacher = teacherList[i];
			if (teacher.Invoice != null)
			{
				teacher.InvoiceItemsList =teacher.Invoice.InvoiceItems.OrderBy(o => o.ItemSequence).ToList();
			}
		}
		return teacherList;
	}
	/// <summary>
	/// Returns one object[] per group: the debit sum, the credit sum, then the group key at index
	/// 2.
	/// </summary>
	public async System.Threading.Tasks.Task<IList> GetPreviousBalance(string code, System.Collections.Generic.IList<System.Guid> ids, System.Collections.Generic.IList<System.Guid> CustomerIds,
		System.Collections.Generic.IList<System.Guid> costCenterIds, DateTime? fromDate, DateTime? ToDate, CurrencyVO Currency,
			int fromNo, int toNo, BranchVO branch, VoucherVO.VoucherKinds? voucherKind,bool isGroupByAccount,System.Collections.Generic.List<System.Guid> projectIds)
	{
		// The group key defaults to the account. When isGroupByAccount is false, it becomes the
		// cost center if any cost centers are given, otherwise the project if any projects are
		// given. More than one customer overrides all of this. Example: isGroupByAccount false,
		// one cost center and customers c1 and c2 give customer.Id.
		var groupBy = "account.Id";

		if (!isGroupByAccount)
		{
			if (costCenterIds.Count>0)
			{
				groupBy = "costCenter.Id";
			}
			else if (projectIds!=null && projectIds.Count>0)
			{
				groupBy = "project.Id";
			}
		}

		if (CustomerIds is not null && CustomerIds.Count > 1)
		{
			groupBy = "customer.Id";
		}

		// The summed pair follows the requested currency: local, main or other.
		var sumLocalDebitColumn = "LocalDebit";
		var sumLocalCreditColumn = "LocalCredit";
		if (Currency.Type == CurrencyVO.Types.Main)
		{
			sumLocalDebitColumn = "MainDebit";
			sumLocalCreditColumn = "MainCredit";
		}
		else if (Currency.Type == CurrencyVO.Types.Other)
		{
			sumLocalDebitColumn = "OtherDebit";
			sumLocalCreditColumn = "OtherCredit";
		}
		var code_condition = string.Empty;
		if (!string.IsNullOrEmpty(code))
		{
			code_condition = @"AND
                        (
                            t.Account.LocalName Like  :code
                            OR t.Account.EnglishName Like  :code
                            OR t.LocalCredit Like  :code
                            OR t.LocalDebit Like  :code
                        )";
		}

		var voucherKindCondition = string.Empty;
		if (voucherKind.HasValue)
		{
			// Voucher kind, branch and movement numbers are written as literals; the list filters
			// below are bound as parameters.
			voucherKindCondition = $@"AND ( voucher.VoucherKind = '{voucherKind}')";
		}

		var voucherBranchCondition = string.Empty;
		if (branch != null)
		{
			voucherBranchCondition = $@"AND ( voucher.Branch.Id = '{branch.Id}' )";
		}

		var movementNumberCondition = string.Empty;
		// The movement range applies only for a positive fromNo, and toNo is used as given.
		if (fromNo > 0)
			movementNumberCondition = $@"AND (t.MovementNumber BETWEEN '{fromNo}' AND '{toNo}')";

		var costCenterCondition = string.Empty;
		if (costCenterIds.Count>0)
		{
			costCenterCondition = @"AND (costCenter.Id IN (:costCenterIds) )";
		}

		var symbolCondition = string.Empty;
		if (ids.Count>0)
		{
			symbolCondition = @"AND (account.Id IN (:ids) )";
		}

		var customerCondition = string.Empty;
		if (CustomerIds.Count>0)
		{
			customerCondition = @"AND (customer.Id IN (:CustomerIds) )";
		}

		var projectCondition = string.Empty;
		if (projectIds!=null && projectIds.Count>0)
		{
			projectCondition = @"AND (project.Id IN (:projectIds) )";
		}

		// Each list and code parameter is bound below only when its clause was added above.
		var statment = Session.CreateQuery($@"
			SELECT SUM(t.{sumLocalDebitColumn}) , SUM(t.{sumLocalCreditColumn}),{groupBy}

			FROM TeacherVO as t
            LEFT JOIN t.Customer customer
			LEFT JOIN t.Voucher voucher
			LEFT JOIN t.Invoice invoice
			LEFT JOIN invoice.InvoiceProperty as invoiceProperty
			LEFT OUTER JOIN t.CostCenter costCenter
            left join t.Account account
            LEFT OUTER JOIN t.Project project
            WHERE
            ( t.MovementDate BETWEEN :fromDate AND :toDate )
            {costCenterCondition}
            {symbolCondition}
			{customerCondition}
            AND (t.LocalCredit + t.LocalDebit) > 0
			{movementNumberCondition}
			{voucherBranchCondition}
			{voucherKindCondition}
            {code_condition}
            {projectCondition}
            GROUP BY {groupBy}")
		  .SetParameter("fromDate", fromDate)
		  .SetParameter("toDate", ToDate)
			.SetReadOnly(true);

		if (!string.IsNullOrEmpty(code))
		{
			statment.SetParameter("code", "%" + code + "%");
		}

		if (costCenterIds.Count>0)
		{
			statment.SetParameterList("costCenterIds",costCenterIds);
		}
        if (ids.Count > 0)
        {
            statment.SetParameterList("ids",ids);
        }

        if (CustomerIds.Count > 0)
        {
            statment.SetParameterList("CustomerIds",CustomerIds);
        }

        if (projectIds!=null && projectIds.Count>0)
        {
	        statment.SetParameterList("projectIds",projectIds);
        }

        return await statment.ListAsync();
	}

	/// <summary>
	/// Maps the positional rows of GetTeacherBy into TeacherVO objects and fills related objects
	/// from their columns.
	/// </summary>
	private async Task<IList<TeacherVO>> getTeacherList(IList list, bool aggregationAccounts)
	{
		IList<TeacherVO> teachers = new System.Collections.Generic.List<TeacherVO>();
		// One instance is filled per row and a fresh one is created after each Add, so every list
		// entry is a distinct object.
		TeacherVO teacher = new TeacherVO();

		foreach (object[] obj in list)
		{
			// Positions 0 and 1 hold whichever debit and credit pair GetTeacherBy selected, local
			// or main. Both are stored as LocalDebit and LocalCredit.
			teacher.LocalDebit = (decimal)obj[0];
			teacher.LocalCredit = (decimal)obj[1];
			teacher.MovementDate = (DateTime)obj[2];
			teacher.MovementNumber = (int)obj[3];
			teacher.MovementType = (MovementTypes)obj[4];
			teacher.Note = (string)obj[5];
			teacher.Reference = (string)obj[6];
			// AccountVO
			teacher.Account = new AccountVO();
			teacher.Account.Code = (long)obj[7];
			teacher.Account.LocalName = obj[8]?.ToString();
			teacher.Account.EnglishName = obj[9]?.ToString();
			teacher.Account.Id = (Guid)obj[10];
			// CustomerSupplierVO
			teacher.Customer = new CustomerSupplierVO();
			teacher.Customer.LocalName = (string)obj[11];
			teacher.Customer.EnglishName = (string)obj[12];
			teacher.Customer.Code = Convert.ToString(obj[13]);

			// Customer is assigned just above, so this runs for every row. A row without a
			// customer gets its account name followed by "/" and nothing more: "Cash" becomes
			// "Cash/".
			if ((teacher.Customer != null))
			{
				teacher.Account.LocalName += "/" + teacher.Customer.LocalName;
				teacher.Account.EnglishName += "/" + teacher.Customer.EnglishName;
			}

			// VoucherVO
			teacher.Voucher = new VoucherVO();
			// A VoucherVO is created for every row before its fields are read.
			teacher.Voucher.Id = (Guid)obj[14];
			teacher.Voucher.Code = (int)obj[15];
			teacher.Voucher.SpecialNumber = (string)obj[16];
			teacher.Voucher.VoucherKind = (VoucherVO.VoucherKinds)obj[17];
			teacher.Voucher.Note = Convert.ToString(obj[33]);
			// The row's own note wins. When it is empty, the voucher note and then the invoice
			// note fill it in turn. Convert.ToString turns a null note into an empty string, which
			// still counts as empty for the next fallback.
			if (string.IsNullOrEmpty(teacher.Note))
				teacher.Note = Convert.ToString(obj[33]);

			// Book number and document start from the voucher columns and are replaced by the
			// invoice columns when the row has an invoice.
			teacher.BookNumber = Convert.ToString(obj[36]);
			teacher.Document = Convert.ToString(obj[38]);
			teacher.VoucherType = (VoucherVO.VoucherTypes)obj[40];
			teacher.Branch = new BranchVO();

			// The branch is taken from the voucher branch at 42-44, then overwritten by the
			// invoice branch at 45-47 when that one is present.
			if (obj[42] != null)
			{
				teacher.Branch.Code = Convert.ToString(obj[42]);
				teacher.Branch.LocalName = Convert.ToString(obj[43]);
				teacher.Branch.EnglishName = Convert.ToString(obj[44]);
			}
			// InvoiceVO
			if (obj[18] != null)
			{
				teacher.Invoice = new InvoiceVO();
				teacher.Invoice.Id = (Guid)obj[18];
				teacher.Invoice.SpecialNumber = Convert.ToString(obj[19]);
				teacher.Invoice.Code = Convert.ToString(obj[20]);
				teacher.Invoice.InvoiceProperty = new global::Data.VO.Store.InvoicePropertiesVO();
				teacher.Invoice.InvoiceProperty.Id = (Guid)obj[21];
				teacher.Invoice.InvoiceProperty.IsPointOfSale = Convert.ToBoolean(obj[22]);
				teacher.Invoice.InvoiceProperty.IsTouchScreen = Convert.ToBoolean(obj[23]);
				teacher.Invoice.Note = Convert.ToString(obj[34]);

				if (string.IsNullOrEmpty(teacher.Note))
					teacher.Note = Convert.ToString(obj[34]);
				teacher.BookNumber = Convert.ToString(obj[37]);
				teacher.Document = Convert.ToString(obj[39]);
				teacher.InvoiceType = (InvoiceVO.InvoiceTypes)obj[41];

			}
			// CostCenterVO
			if (obj[24] != null)
			{
				teacher.CostCenter = new CostCenterVO();
				teacher.CostCenter.Code = Convert.ToString(obj[24]);
				teacher.CostCenter.LocalName = Convert.ToString(obj[25]);
				teacher.CostCenter.EnglishName = Convert.ToString(obj[26]);
				teacher.CostCenter.ApproximateCost = Convert.ToDecimal(obj[27]);
				teacher.CostCenter.Id = (Guid)obj[28];
			}
			else
			{
				// Rows without a cost center still get an empty CostCenterVO, so CostCenter is
				// never null in this list.
				teacher.CostCenter = new CostCenterVO();
			}

			teacher.Id = (Guid)obj[29];
			// customerSupplier is joined through the invoice. A non-null name here therefore means
			// the row has an invoice, and teacher.Invoice was created above.
			if (obj[30] != null)
			{
				teacher.Invoice.CustomerSupplier = new CustomerSupplierVO();
				teacher.Invoice.CustomerSupplier.LocalName = (string)obj[30];
				teacher.Invoice.CustomerSupplier.EnglishName = (string)obj[31];
				teacher.Invoice.CustomerSupplier.Email = Convert.ToString(obj[32]);
				teacher.CustomerSupplier = teacher.Invoice.CustomerSupplier;
			}

			teacher.ItemOrder = Convert.ToInt32(obj[35]);


			if (obj[45] != null)
			{
				teacher.Branch.Code = Convert.ToString(obj[45]);
				teacher.Branch.LocalName = Convert.ToString(obj[46]);
				teacher.Branch.EnglishName = Convert.ToString(obj[47]);
			}

			// When the voucher has a beneficiary, it replaces the CustomerSupplier taken from the
			// invoice.
			if (obj[48] != null)
			{
				teacher.CustomerSupplier = new CustomerSupplierVO();
				teacher.CustomerSupplier.LocalName = (string)obj[48];
				teacher.CustomerSupplier.EnglishName = (string)obj[49];
			}
			if (obj[50] != null)
			{
				teacher.Representative = new global::Data.VO.Accounts.Representative.RepresentativeVO();
				teacher.Representative.LocalName = (string)obj[50];
				teacher.Representative.EnglishName = (string)obj[51];
			}
			// An invoice representative overrides a voucher representative when both exist.
			if (obj[52] != null)
			{
				teacher.Representative = new global::Data.VO.Accounts.Representative.RepresentativeVO();
				teacher.Representative.LocalName = (string)obj[52];
				teacher.Representative.EnglishName = (string)obj[53];
			}
			if (obj[54] != null)
			{
				teacher.Currency = new CurrencyVO();
				teacher.Currency.Id = (Guid)obj[54];
				teacher.Currency.Code = Convert.ToString(obj[55]);
				teacher.Currency.LocalName = Convert.ToString(obj[56]);
				teacher.Currency.EnglishName = Convert.ToString(obj[57]);
			}

			if (obj[58] != null)
			{
				teacher.Project = new ProjectVO();
				teacher.Project.Id = (Guid)obj[58];
				teacher.Project.Code = Convert.ToString(obj[59]);
				teacher.Project.LocalName = Convert.ToString(obj[60]);
				teacher.Project.EnglishName = Convert.ToString(obj[61]);
			}

			// MovementProperty prefers the invoice property name at 62 and falls back to the
			// voucher property name at 63. The SELECT always has at least 66 columns, so the
			// Length checks matter only for 66 and 67, which exist when Currency is Other.
			if (obj.Length > 62 && obj[62] != null)
			{
				teacher.MovementProperty = Convert.ToString(obj[62]);
			}
			else if (obj.Length > 63 && obj[63] != null)
			{
				teacher.MovementProperty = Convert.ToString(obj[63]);
			}

			if (obj.Length > 64 && obj[64] != null)
			{
				teacher.Customer.Id = (Guid)obj[64];
			}

			// A due date comes through the invoice join, so a value here implies teacher.Invoice
			// exists.
			if (obj.Length > 65 && obj[65] != null)
			{
				teacher.Invoice.DueDate = (DateTime)obj[65];
			}
			if (obj.Length>66 && obj[66] != null)
			{
				teacher.OtherDebit = Convert.ToDecimal(obj[66]);
            }
            if (obj.Length>67 && obj[67] != null)
            {
				teacher.OtherCredit = Convert.ToDecimal(obj[67]);
            }
			
            teachers.Add(teacher);
			teacher = new TeacherVO();
		}

		// OrderBy is stable, so rows on the same date keep the movement-number and item-order
		// sequence the query sorted them into.
		return teachers.OrderBy(o => o.MovementDate).ToList();
	}

	public async System.Threading.Tasks.Task<bool> GetAccountHasMovement(AccountVO account)
	{
		// Reads the movement number of one row of the account.
		var personnelAccountQuery = Session.CreateQuery(@"
                SELECT t.MovementNumber
                FROM TeacherVO as t
                WHERE t.Account.Id = :id
            ")
			.SetParameter("id", account.Id)
			.SetMaxResults(1);
		try
		{
			var movementNumber = await personnelAccountQuery.UniqueResultAsync<int>();
			// Only when that number is positive are the account's zero-amount rows removed, so the
			// method answers the question and also changes data.
			if (movementNumber > 0)
			{
				// Fetch the IDs of the TeacherVO records to be updated
				var teacherIds = await Session.CreateQuery(@"
                        SELECT t.Id FROM TeacherVO t
                        WHERE t.Account.Id = :id AND (t.LocalDebit + t.LocalCredit) = 0
                    ")
					.SetParameter("id", account.Id)
					.ListAsync<Guid>();

				if (teacherIds.Any())
				{
					// Both statements run in one transaction. The VoucherItemVO.TeacherCredit
					// references are cleared first, so no voucher item points at a row being
					// deleted. If Commit is not reached, disposing the transaction rolls it back.
					using (var tx = Session.BeginTransaction())
					{
						// Update related VoucherItemVO records
						await Session.CreateQuery(@"
                            UPDATE VoucherItemVO vi
                            SET vi.TeacherCredit = null
                            WHERE vi.TeacherCredit.Id IN (:ids)
                        ")
							.SetParameterList("ids", teacherIds)
							.ExecuteUpdateAsync();

						// Delete TeacherVO records
						await Session.CreateQuery(@"
                        DELETE FROM TeacherVO t
                        WHERE t.Id IN (:ids)
                        ")
							.SetParameterList("ids", teacherIds)
							.ExecuteUpdateAsync();

						tx.Commit();
					}
				}
			}

			return movementNumber > 0;
		}
		catch (Exception e)
		{
			throw;
		}
	}

	

	public async System.Threading.Tasks.Task<int> GetLastMovementNumber()
	{
		// Returns the highest movement number plus one, so a maximum of 41 gives 42. With no rows
		// the maximum is null, the int cast throws, and the catch returns 1, as it does for any
		// other failure.
		var lastNumberQuery = Session.CreateQuery(@"
	        SELECT max(t.MovementNumber)
	        FROM TeacherVO as t
		    ")
			.SetMaxResults(1)
			.SetReadOnly(true);
		try
		{
			var result = await (Task<object>)lastNumberQuery.UniqueResultAsync();
			return (int)result + 1;
		}
		catch (Exception exception)
		{
			return 1;
		}
	}

	public async System.Threading.Tasks.Task<int> GetMovementNumberByVoucherId(Guid voucherId)
	{
		// Returns the first matching row's movement number. MaxResults 1 keeps UniqueResultAsync
		// from failing when a voucher has several rows.
		return (int)await (Task<object>)Session.CreateQuery(@"
			SELECT t.MovementNumber
			FROM TeacherVO as t
			WHERE t.Voucher.Id = : id
			")
			.SetParameter("id", voucherId)
			.SetMaxResults(1)
			.SetReadOnly(true)
			.UniqueResultAsync();
	}

	/// <summary>
	/// Returns rows that have a cost center, ordered by cost center code, followed by one extra
	/// total row.
	/// </summary>
	public async System.Threading.Tasks.Task<System.Collections.Generic.IList<TeacherVO>> GetCostCenterBy(string code
		, System.Guid costCenterId, DateTime dateTime, DateTime dateTime_2)
	{
		// Guid.Empty for costCenterId sets AllCostCenter to 1, so every cost center matches.
		var Teacher = await Session.CreateQuery(@"
			FROM TeacherVO as t
            left  join fetch t.Account acc
            WHERE

            ( t.CostCenter.Id =: costCenterId OR 1=: AllCostCenter)
            AND t.CostCenter is NOT Null
            AND
            (
            acc.LocalName Like : code
            OR acc.EnglishName Like : code
            OR t.LocalCredit Like : code
            OR t.LocalDebit Like : code
            )
            ORDER By t.CostCenter.Code
			")
		.SetParameter("code", "%" + code + "%")
		.SetParameter("costCenterId", costCenterId)
		.SetParameter("AllCostCenter", costCenterId == Guid.Empty ? 1 : 0)
		.ListAsync<TeacherVO>();
		TeacherVO sumTeacher = new TeacherVO();
		// The total row is built after the query and appended last, so it is not counted in its
		// own sums. Its Account.LocalName is "Total" and only LocalCredit and LocalDebit are set.
		// Example: credits of 10 and 15 give a total credit of 25.
		sumTeacher = new global::Data.VO.Accounts.TeacherVO() { Account = new AccountVO() { LocalName = "Total" },

			LocalCredit = Teacher.Sum(o => o.LocalCredit),
			LocalDebit = Teacher.Sum(o => o.LocalDebit)
		};
		Teacher.Add(sumTeacher);
		return Teacher;
	}

	public async System.Threading.Tasks.Task<System.Collections.Generic.IList<TeacherVO>> GetZeroItems()
	{
		// Returns the rows whose local debit and local credit are both zero.
		return await Session.CreateQuery(@"
			FROM TeacherVO as t
            WHERE
            t.LocalCredit = 0
            AND t.LocalDebit = 0
			")
		  .ListAsync<TeacherVO>();
	}

	public async System.Threading.Tasks.Task<System.Collections.Generic.IList<TeacherVO>> GetTeacherBy(System.Int32 moveNumber)
	{
		// All rows share one movement number, so the effective order is ascending LocalCredit.
		return await Session.CreateQuery(@"
			FROM TeacherVO as t
            left  join fetch t.Account acc
            WHERE
            t.MovementNumber= :moveNumber
            AND (t.LocalCredit + t.LocalDebit) > 0
            ORDER By t.MovementNumber ASC,t.LocalCredit
			")
			  .SetParameter("moveNumber", moveNumber)
			  .ListAsync<TeacherVO>();
	}
	public async System.Threading.Tasks.Task<System.Collections.Generic.IList<TeacherVO>> GetByVoucherId(Guid voucherId)
	{
		// Guid.Empty for voucherId sets AllVouchers to 1 and returns the non-zero rows of every
		// voucher.
		return await Session.CreateQuery(@"
			FROM TeacherVO as t
            left  join fetch t.Account acc
            WHERE
            (t.Voucher.Id= :voucherId OR 1=:AllVouchers)
            AND (t.LocalCredit + t.LocalDebit) > 0
            ORDER By t.LocalCredit, t.LocalDebit ASC
			")
		.SetParameter("voucherId", voucherId)
		.SetParameter("AllVouchers", voucherId == System.Guid.Empty ? 1 : 0)
			  .ListAsync<TeacherVO>();
	}


	public async System.Threading.Tasks.Task<System.Collections.IList> GetAccountStatmentSummary(System.DateTime fromDate, System.DateTime toDate, AccountVO.AccountTypes accountType)
	{
		// fromDate is moved to 12:00 of its day. With a requested start of 08:30, a movement at
		// 10:00 that same day is excluded.
		fromDate = new System.DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 0, 0);
		// Each row holds the account type, the English name, and local debit minus local credit
		// for that group.
		return await Session.CreateQuery(@"
            SELECT
            account.AccountType,account.EnglishName,Sum(teacher.LocalDebit)- Sum(teacher.LocalCredit)
			FROM TeacherVO as teacher
            LEFT JOIN  teacher.Account as account
             WHERE
			(teacher.MovementDate BETWEEN :fromDate AND :toDate)
            AND ((account.AccountType = :accountType and isnull(:accountType,'')<>'')
or ((account.AccountType in('Income','Income') and isnull(:accountType,'')='')))
            GROUP BY  account.AccountType,account.EnglishName
			")
		  .SetParameter("fromDate", fromDate)
		  .SetParameter("toDate", toDate)
		  .SetParameter("accountType", accountType)
		.SetReadOnly(true)
		.SetCacheRegion("TeacherVO")				
		.ListAsync();
	}
	public async System.Threading.Tasks.Task<System.Collections.IList> GetRevenseIncomeSummary(System.DateTime fromDate, System.DateTime toDate)
	{
		// Uses the same noon adjustment of fromDate as GetAccountStatmentSummary.
		fromDate = new System.DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 0, 0);
		
		return await Session.CreateQuery(@"
            SELECT
            account.AccountType,account.EnglishName,Sum(teacher.LocalDebit)- Sum(teacher.LocalCredit)
			FROM TeacherVO as teacher
            LEFT JOIN  teacher.Account as account
             WHERE
			(teacher.MovementDate BETWEEN :fromDate AND :toDate)
            AND (account.AccountType in('Income','Expense'))
            GROUP BY  account.AccountType,account.EnglishName
			")
		  .SetParameter("fromDate", fromDate)
		  .SetParameter("toDate", toDate)
		.SetReadOnly(true)
		.SetCacheRegion("TeacherVO")		
		.ListAsync();
	}
	public async System.Threading.Tasks.Task<System.Collections.IList> GetCustomerSupplierBalance(System.DateTime fromDate, System.DateTime toDate, CustomerSupplierVO.Kinds kind)
	{
		fromDate = new System.DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 0, 0);

		// Groups by the exact MovementDate value and customer kind, so each distinct timestamp is
		// its own row of debit sum, credit sum, date and kind.
		return await Session.CreateQuery(@"
             SELECT  SUM(Teacher.LocalDebit), SUM(Teacher.LocalCredit),Teacher.MovementDate,Customer.Kind
             FROM TeacherVO as Teacher
             left join Teacher.Customer as Customer
             where
             Customer.Kind = :Kind
             and (Teacher.MovementDate BETWEEN :fromDate AND :toDate)
             GROUP BY (Teacher.MovementDate),Customer.Kind
			")
		  .SetParameter("fromDate", fromDate)
		  .SetParameter("toDate", toDate)
		  .SetParameter("Kind", kind)
		.SetReadOnly(true)
		.SetCacheRegion("TeacherVO")		
		.ListAsync();
	}

	public async Task<bool> IsCostCenterLinkedToTeacher(Guid id)
	{
		// An empty id answers false without querying, and any exception also answers false.
		if (id == Guid.Empty)
			return false;

		try
		{
			// COUNT(*) yields one row, and a count above zero means at least one row uses this
			// cost center. The query result is cacheable.
			return await Session.CreateQuery(@"
            SELECT COUNT(*) FROM TeacherVO as t
            WHERE t.CostCenter.Id = :id
            ")
			   .SetParameter("id", id).SetMaxResults(1).SetReadOnly(true).SetCacheable(true)
			   .UniqueResultAsync<long>() > 0;
		}
		catch (Exception)
		{
			return false;
		}

	}


}
