/*
 * Runs HQL queries over invoices and invoice items, and either returns their rows raw or copies
 * the selected columns into InvoiceVO objects. Optional filters mostly pair a value parameter with
 * an All flag: a missing filter binds Guid.Empty plus a flag of 1, so "x = :v OR 1 = :AllX" holds
 * for every row. Other filters are spliced into the query text as fragments whose parameters are
 * bound later under the same test, so fragment and binding must change together. Projected rows
 * are read by position, so each SELECT order and its mapping indices are coupled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Representative = Data.VO.Accounts.Representative;

namespace Data.DAO.Store
{
	public partial class InvoiceDAO : RepositoryBase
	{
		/// <summary>
		/// Returns untyped rows of 35 columns for invoice items created from an order item, and the
		/// caller reads them by position. Indices 0–5 hold invoice item values, 6–8 item names and
		/// code, 9–12 invoice id, code, date and kind, 25–28 order item quantities and price, and
		/// 29–34 the parent order. userIds must not be null because its Count is read. itemIds may
		/// be null. A null or empty list means no restriction.
		/// </summary>
		public async Task<IList> GetInvoiceOrderReport(DateTime fromDate, DateTime toDate, IList<Guid> itemIds, Guid? store, Guid? itemGroup, Guid? itemClass, InvoiceVO.Kinds? invoiceKind, BranchVO branch, Guid? currencyId, CostCenterVO costCenter, string clientName, string bookNumber, string document, string note, IList<Guid> userIds, InvoicePropertiesVO invoiceProperty, OrderVO.OrderTypes? orderType, OrderVO.Statuses? orderStatus)
		{
			// The store and item class filters pass when the value appears on any item of the same
			// invoice, while item group and item ids test the row's own item. Dates are inclusive
			// at both ends. Text filters wrap the value in %, so a null value matches any non-null
			// text, and invoices whose book number, document, note or client name is null always
			// pass. An empty id list is bound as one Guid.Empty so the IN list is never empty. Its
			// All flag is then 1, so the placeholder does not narrow the result.
			var query = Session.CreateQuery(@"
			SELECT invoiceItem.Id,invoiceItem.ItemPrice, invoiceItem.DiscountedMoney, invoiceItem.Quantity, invoiceItem.TaxAmount, invoiceItem.Total
            ,item.LocalName,item.EnglishName,item.Code
            ,invoice.Id,invoice.Code,invoice.InvoiceDate,invoice.Kind
            ,customerSupplier.LocalName,customerSupplier.EnglishName
            ,invoiceItem.Store.LocalName,invoiceItem.Store.EnglishName
            ,itemGroup.LocalName,itemGroup.EnglishName
            ,unit.LocalName,unit.EnglishName
            ,itemColor.LocalName,itemColor.EnglishName
            ,itemSize.LocalName,itemSize.EnglishName
            ,orderItemSource.Quantity,orderItemSource.QuantityDelivered,orderItemSource.QuantityLeft,orderItemSource.ItemPrice
            ,orderParent.Id,orderParent.Code,orderParent.OrderDate,orderParent.Kind,orderParent.OrderType,orderParent.Status

			FROM InvoiceItemVO as invoiceItem
            LEFT JOIN invoiceItem.Item AS item
            LEFT JOIN item.ItemGroup  itemGroup
            LEFT JOIN invoiceItem.Invoice AS invoice
            LEFT JOIN invoice.CustomerSupplier as customerSupplier
            LEFT JOIN invoiceItem.Unit  unit
            LEFT outer JOIN invoiceItem.ItemColor AS itemColor
            LEFT outer JOIN invoiceItem.ItemSize AS itemSize
            LEFT outer JOIN invoiceItem.OrderItemSource as orderItemSource
            LEFT outer JOIN orderItemSource.OrderParent as orderParent
            WHERE
            orderItemSource IS NOT NULL
            AND (invoice.InvoiceDate BETWEEN :fromDate AND :toDate)
            AND (invoice.Currency.Id = :currencyId OR 1 = :AllCurrency)
            AND (  invoice.Branch.Id = :branch OR 1= :AllBranch)
            AND (  invoice.CostCenter.Id = :costCenter OR 1= :AllcostCenter)
            AND ( invoice.InvoiceProperty.Id = :invoiceProperty OR 1=:AllInvoiceProperty )
            AND (  invoice.Kind = :kind OR 1= :AllKind)
            AND ( invoice.UserEdited.Id IN (:userIds) OR 1= :AlluserIds)
            AND invoice.Code LIKE :code
            AND (invoice.BookNumber LIKE :bookNumber OR invoice.BookNumber IS NULL)
            AND (invoice.Document LIKE :document OR invoice.Document IS NULL)
            AND (invoice.Note LIKE :note OR invoice.Note IS NULL)
            AND (invoice.ClientName LIKE :clientName OR invoice.ClientName is NULL)
            AND ( :store IN  (SELECT invoiceItem.Store.Id FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Invoice.Id = invoice.Id)  OR 1= :Allstore )
            AND ( itemGroup.Id = :itemGroup  OR 1= :AllitemGroup )
            AND ( :itemClass IN (SELECT invoiceItem.Item.ItemClass.Id FROM InvoiceItemVO as invoiceItem WHERE invoiceItem.Invoice.Id = invoice.Id) OR 1= :AllitemClass )

            AND (item.Id IN (:itemIds) OR 1= :AllitemIds)
            AND (orderParent.OrderType = :orderType OR 1= :allOrderType)
            AND (orderParent.Status = :orderStatus OR 1= :allOrderStatus)
            ORDER BY invoice.Number ASC
			")
			.SetParameter("fromDate", fromDate)
			.SetParameter("toDate", toDate)
			.SetParameter("currencyId", currencyId.HasValue ? currencyId : Guid.Empty)
			.SetParameter("AllCurrency", currencyId == null ? 1 : 0)
			.SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
			.SetParameter("AllBranch", branch == null ? 1 : 0)
			.SetParameter("costCenter", costCenter != null ? costCenter.Id : Guid.Empty)
			.SetParameter("AllcostCenter", costCenter == null ? 1 : 0)
			.SetParameter("invoiceProperty", invoiceProperty != null ? invoiceProperty.Id : Guid.Empty)
			.SetParameter("AllInvoiceProperty", invoiceProperty == null ? 1 : 0)
			.SetParameter("code", "%" + string.Empty + "%")
			.SetParameter("clientName", "%" + clientName + "%")
			.SetParameter("bookNumber", "%" + bookNumber + "%")
			.SetParameter("document", "%" + document + "%")
			.SetParameter("note", "%" + note + "%")			
			.SetParameter("kind", invoiceKind == null ? invoiceKind : invoiceKind)
			.SetParameter("AllKind", invoiceKind == null ? 1 : 0)
			.SetParameterList("userIds", userIds.Count == 0 ? new List<Guid>{ Guid.Empty} : userIds)
			.SetParameter("AlluserIds", userIds.Count == 0 ? 1 : 0)
			.SetParameter("store", store.HasValue ? store : Guid.Empty)
			.SetParameter("Allstore", store == null ? 1 : 0)
			.SetParameter("itemGroup", itemGroup.HasValue ? itemGroup : Guid.Empty)
			.SetParameter("AllitemGroup", itemGroup == null ? 1 : 0)
			.SetParameter("itemClass", itemClass.HasValue ? itemClass : Guid.Empty)
			.SetParameter("AllitemClass", itemClass == null ? 1 : 0)			
			.SetParameterList("itemIds", itemIds == null || itemIds.Count == 0 ? new List<Guid>{ Guid.Empty} : itemIds)
			.SetParameter("AllitemIds", itemIds == null || itemIds.Count == 0 ? 1 : 0)
			.SetParameter("orderType", orderType == null ? orderType : orderType)
			.SetParameter("allOrderType", orderType == null ? 1 : 0)
			.SetParameter("orderStatus", orderStatus == null ? orderStatus : orderStatus)
			.SetParameter("allOrderStatus", orderStatus == null ? 1 : 0);
			
			// The rows come back as object arrays, ordered by invoice number.
			return await query.ListAsync();
		}

		/// <summary>
		/// Lists non-deleted invoices whose code contains the given text, ordered by number. A null
		/// code becomes the pattern %% and matches every non-null code.
		/// </summary>
		public async Task<IList<InvoiceVO>> GetInvoicesBy(string code)
		{
			var query = await Session.CreateQuery(@"
			SELECT invoice.Code, invoice.BookNumber, invoice.InvoiceDate, invoice.InvoiceTotal, invoice.DiscountedMoney, invoice.InvoiceTotalNet
			, invoice.Kind, invoice.Type, invoice.IsPost,invoice.Id,invoice.InvoiceProfit
			FROM InvoiceVO as invoice

			WHERE invoice.Code LIKE :code
            AND invoice.IsDeleted =: isDeleted
			ORDER BY invoice.Number ASC
			")
			.SetParameter("code", "%" + code + "%")
			.SetParameter("isDeleted",false)
			.ListAsync();
			
			// Columns are copied in SELECT order. The Convert calls turn a null column into an
			// empty string, zero or the minimum date, but the direct casts for kind, type, posted
			// flag, id and profit need non-null values.
			IList<InvoiceVO> invoices = new List<InvoiceVO>();
			foreach (object[] item in query)
			{
				var newItem = new InvoiceVO();
				newItem.Code = Convert.ToString(item[0]);
				newItem.BookNumber = Convert.ToString(item[1]);
				newItem.InvoiceDate = Convert.ToDateTime(item[2]);
				newItem.InvoiceTotal = Convert.ToDecimal(item[3]);
				newItem.DiscountedMoney = Convert.ToDecimal(item[4]);
				newItem.InvoiceTotalNet = Convert.ToDecimal(item[5]);
				newItem.Kind = (InvoiceVO.Kinds)item[6];
				newItem.Type = (InvoiceVO.InvoiceTypes)item[7];
				newItem.IsPost = (bool)item[8];
				newItem.Id = (Guid)item[9];
				newItem.InvoiceProfit = (decimal)item[10];
				
				invoices.Add(newItem);
			}
			return invoices;
		}
		
		/// <summary>
		/// Lists invoices of one kind and import state that fall within an inclusive date range and
		/// whose code contains code, ordered by number. With isInvoiceOnHold, only unposted
		/// invoices marked on hold are returned. Otherwise only posted invoices are returned,
		/// whatever their hold flag. A null customerSupplier, a null or Guid.Empty property id, a
		/// null branch and a blank itemCode each remove their filter. Non-administrators see only
		/// invoices they edited.
		/// </summary>
		public async Task<IList<InvoiceVO>> GetInvoicesBy(InvoiceVO.Kinds kind, bool isImported, DateTime fromDate, DateTime toDate
		                                                  , CustomerSupplierVO customerSupplier, string code, bool isInvoiceOnHold, Guid? InvoicePropertyId
		                                                  , BranchVO branch, string itemCode)
		{
			// Both stay empty unless a branch is given. The join and the condition are added
			// together because the condition uses the branch alias.
			var whereClause = string.Empty;
			var leftJoinClause = string.Empty;

			var isOnHoldParam = "";
			if (isInvoiceOnHold)
			{
				isOnHoldParam = "AND (invoice.InvoiceOnHold = :invoiceOnHold)";
			}

			
			// This is null for administrators or when there is no current user, which leaves the
			// user condition out.
			var userId = await getUserId_InvoiceFilter(); 
			var userIdParam = "";
			if (userId != null)
			{
				userIdParam = "AND (userEdited.Id = :userId)";
			}

			if (branch != null)
			{
				whereClause = "AND (branch.Id = :branchId)";
				leftJoinClause = "LEFT OUTER JOIN invoice.Branch as branch";
			}

			//ItemCode
			var itemCodeParam = string.Empty;
			if (!string.IsNullOrWhiteSpace(itemCode))
			{
				// Keeps invoices with at least one item whose item code starts with the search
				// text. The value bound below is the trimmed text followed by %, so this is a
				// prefix match, unlike the contains match on invoice code.
				itemCodeParam = "AND EXISTS (\r\n        SELECT 1\r\n        FROM InvoiceItemVO as invoiceItemSearch\r\n        LEFT JOIN invoiceItemSearch.Item as itemSearch\r\n        WHERE invoiceItemSearch.Invoice.Id = invoice.Id\r\n          AND itemSearch.Code LIKE :itemCode\r\n    )";
			}
			
			// The customer supplier is outer joined, so with no customer given (All flag 1),
			// invoices without one are kept. When a customer is given, they fail the equality and
			// drop out.
			var query = Session.CreateQuery($@"
            SELECT invoice.Id,invoice.Code, invoice.InvoiceDate, invoice.InvoiceTotal
			,invoice.SpecialNumber,
            invoiceProperty.LocalName,invoiceProperty.EnglishName,
            customerSupplier.LocalName,customerSupplier.EnglishName

			FROM InvoiceVO as invoice
            LEFT JOIN invoice.UserEdited as userEdited
            LEFT JOIN invoice.InvoiceProperty as invoiceProperty
            LEFT OUTER JOIN invoice.CustomerSupplier as customerSupplier
            {leftJoinClause}

			WHERE invoice.Kind = :kind
            AND invoice.IsDeleted =: isDeleted
			AND invoice.IsImported =: isImported
            AND invoice.IsPost =: isPost
            AND (invoice.InvoiceDate BETWEEN :fromDate AND :toDate)
            AND (customerSupplier.Id= :customerSupplierId OR 1= :AllCustomerSupplier)
            AND (invoice.InvoiceProperty.Id= :InvoicePropertyId OR 1= :AllInvoicePropertyId)
            {isOnHoldParam}
            {userIdParam}
            {whereClause}
{itemCodeParam}
            AND invoice.Code LIKE :code
			ORDER BY invoice.Number ASC
			")
			                .SetParameter("kind", kind)
			                .SetParameter("isDeleted", false)
			                .SetParameter("isImported", isImported)
			                .SetParameter("fromDate", fromDate)
			                .SetParameter("toDate", toDate)
			                .SetParameter("code", "%" + code + "%")
			                .SetParameter("customerSupplierId", customerSupplier != null ? customerSupplier.Id : Guid.Empty)
			                .SetParameter("AllCustomerSupplier", customerSupplier == null ? 1 : 0)
			                .SetParameter("InvoicePropertyId", InvoicePropertyId.HasValue && InvoicePropertyId.Value != Guid.Empty ? InvoicePropertyId : Guid.Empty)
			                .SetParameter("AllInvoicePropertyId", InvoicePropertyId.HasValue && InvoicePropertyId.Value != Guid.Empty ? 0 : 1);
			// Each optional parameter is bound only when its fragment was added, using the same
			// test as above.
			if (userId != null)
			{
				query.SetParameter("userId", userId.Value);
			}

			// :isPost is always in the query, so it is bound on both branches: false for on-hold
			// listings and true otherwise.
			if (isInvoiceOnHold)
			{
				query.SetParameter("invoiceOnHold", isInvoiceOnHold);
				query.SetParameter("isPost", false);
			}
			else
			{
				query.SetParameter("isPost", true);
			}

			if (branch != null)
			{
				query.SetParameter("branchId", branch.Id);
			}

			if (!string.IsNullOrWhiteSpace(itemCode))
			{
				query.SetParameter("itemCode", itemCode.Trim()+"%");
			}

			var list = await query.ListAsync();

			IList<InvoiceVO> retList = new List<InvoiceVO>();
			// The column walk is 0 id, 1 code, 2 date, 3 total, 4 special number, 5–6 property
			// names and 7–8 customer names. i is reset for each row and advanced after each read,
			// so inserting a SELECT column shifts every later read.
			int i = 0;
			foreach (object[] element in list)
			{
				i = 0;
				var fetchedInvoice = new InvoiceVO();
				fetchedInvoice.Id = (Guid)element[i++];
				fetchedInvoice.Code = element[i++].ToString();
				fetchedInvoice.InvoiceDate = (DateTime)element[i++];
				fetchedInvoice.InvoiceTotal = (decimal)element[i++];
				fetchedInvoice.SpecialNumber= (string)element[i++];
				// A property object is always created, with empty names when the invoice has none,
				// because Convert.ToString maps null to an empty string.
				fetchedInvoice.InvoiceProperty = new InvoicePropertiesVO
				{
					LocalName = Convert.ToString(element[i++]),
					EnglishName = Convert.ToString(element[i++]),
				};
				
				//CustomerSupplier
				if (element[i] != null)
				{
					// The customer is set only when the local name column (index 7) is non-null.
					// Otherwise CustomerSupplier keeps its default and index 8 is not read.
					fetchedInvoice.CustomerSupplier = new CustomerSupplierVO
					{
						LocalName = Convert.ToString(element[i++]),
						EnglishName = Convert.ToString(element[i++]),
					};
				}
				retList.Add(fetchedInvoice);
			}
			return retList;
		}
		
		/// <summary>
		/// Loads whole InvoiceVO entities for the given ids in no stated order, unlike the overload
		/// below, which copies four columns.
		/// </summary>
		public async Task<IList<InvoiceVO>> GetInvoicesByAsync(List<Guid> invoiceIds)
		{
			var query = await Session.CreateQuery(@"
			FROM InvoiceVO as invoice
			WHERE
            invoice.Id IN(:invoiceIds)
			")
			                         .SetParameterList("invoiceIds", invoiceIds)
			                         .ListAsync<InvoiceVO>();
			return query;
		}
		
		
		
		/// <summary>
		/// Returns light invoices holding only id, code, special number and cashed-up flag for the
		/// given ids. Code must be non-null because ToString is called on it. A null cashed-up
		/// column becomes false through Convert.ToBoolean.
		/// </summary>
		public async Task<IList<InvoiceVO>> GetInvoicesBy(List<Guid> invoiceIds)
		{
			var query = await Session.CreateQuery(@"
            SELECT invoice.Id ,invoice.Code ,invoice.SpecialNumber  ,invoice.IsCashedUp

			FROM InvoiceVO as invoice
            LEFT OUTER JOIN invoice.ReturnSaleCashUp as returnSaleCashUp
            LEFT OUTER JOIN invoice.CashUp as cashUp
			WHERE
            invoice.Id IN(:invoiceIds)
			")
			                         .SetParameterList("invoiceIds", invoiceIds)
			                         .ListAsync();
			IList<InvoiceVO> list = new List<InvoiceVO>();
			InvoiceVO invoice = null;
			foreach (object[] element in query)
			{
				invoice = new InvoiceVO();
				invoice.Id = (Guid)element[0];
				invoice.Code = element[1].ToString();
				invoice.SpecialNumber = Convert.ToString(element[2]);
				invoice.IsCashedUp = Convert.ToBoolean(element[3]);
				list.Add(invoice);
			}
			return list;
		}

		
		/// <summary>
		/// Lists posted invoices of one kind edited by the cashier, ordered by number. Each must
		/// have a cashed-up flag equal to isCashedUp, an invoice property with the requested
		/// point-of-sale flag, and a date on or before the cutoff. cashier must not be null.
		/// Invoices without an invoice property fail the point-of-sale comparison and are excluded.
		/// A null branch or representative removes that filter.
		/// </summary>
		public async Task<IList<InvoiceVO>> GetInvoicesByCashier(UserVO cashier, bool isCashedUp, bool isCashUpToDateTime
		                                                         , DateTime cashUpToDateTime, BranchVO branch, InvoiceVO.Kinds kind
		                                                         ,bool isPointOfSale = true, Representative.RepresentativeVO representative = null)
		{
			// With isCashUpToDateTime, the cutoff is used as given for both the InvoiceDate and
			// InvoiceTime bounds. Otherwise a cutoff at day D 14:30 moves to D plus five years.
			// InvoiceDate is then compared with that day at midnight and InvoiceTime with that day
			// at 23:59:59.
			var cashUpToDateTimeDate = cashUpToDateTime;
			if (isCashUpToDateTime == false)
			{
				cashUpToDateTime =cashUpToDateTime.AddYears(5);
				cashUpToDateTimeDate = cashUpToDateTime.Date;
				cashUpToDateTime = new DateTime(cashUpToDateTime.Year, cashUpToDateTime.Month, cashUpToDateTime.Day, 23, 59, 59);
			}

			// The representative condition is appended to the text only when a representative is
			// given. Its parameter is bound under the same test further down.
			var representativeCondition = ""; 
			if (representative != null)
			{
				representativeCondition = "AND invoice.Representative.Id = :representativeId";
			}
			
			var cashierQuery = Session.CreateQuery(@"
            SELECT invoice.Id ,invoice.Code ,invoice.Type ,invoice.CustomerCashTaken ,invoice.AmountCardPaid ,invoice.AmountCreditPaid ,invoice.InvoiceTotal,invoice.DiscountedMoney,invoice.InvoiceTotalNet ,invoice.InvoiceDate
            ,invoice.CashPaid

			FROM InvoiceVO as invoice
            LEFT JOIN invoice.InvoiceProperty AS invoiceProperty
            LEFT OUTER JOIN invoice.UserEdited as userEdited
            LEFT OUTER JOIN invoice.Branch as branch

			WHERE
            invoice.IsCashedUp =: isCashedUp
            AND userEdited.Id =: cashierId
            AND invoice.IsPost =: isPost
            AND invoice.Kind= :kind
            AND invoiceProperty.IsPointOfSale =: isPointOfSale
            AND (branch.Id = :branch OR 1= :AllBranch)
            AND (invoice.InvoiceDate <= :cashUpToDateTime)
            AND (invoice.InvoiceTime <= :upToTime )
            "+representativeCondition+@"
			ORDER BY invoice.Number ASC
			")
			
			                         .SetParameter("isCashedUp", isCashedUp)
			                         .SetParameter("cashierId", cashier.Id)
			                         .SetParameter("kind", kind)
			                         .SetParameter("isPost", true)
			                         .SetDateTime("cashUpToDateTime", cashUpToDateTimeDate)
			                         .SetParameter("upToTime", cashUpToDateTime)
			                         .SetParameter("branch", branch != null ? branch.Id : Guid.Empty)
			                         .SetParameter("AllBranch", branch == null ? 1 : 0)
			                         .SetParameter("isPointOfSale", isPointOfSale)
			                         .SetReadOnly(true);
			if (representative != null)
			{
				cashierQuery.SetParameter("representativeId", representative.Id);
			}
			var query = await cashierQuery.ListAsync();
			
			// Columns are read in SELECT order. The direct decimal, enum, Guid and DateTime casts
			// need non-null values, while CashPaid goes through Convert.ToDecimal and becomes zero
			// when null.
			IList<InvoiceVO> invoices = new List<InvoiceVO>();
			InvoiceVO fetchedInvoice = null;
			foreach (object[] element in query)
			{
				fetchedInvoice = new InvoiceVO();
				fetchedInvoice.Id = (Guid)element[0];
				fetchedInvoice.Code = element[1].ToString();
				fetchedInvoice.Type = (InvoiceVO.InvoiceTypes)element[2];
				fetchedInvoice.CustomerCashTaken = (decimal)element[3];
				fetchedInvoice.AmountCardPaid = (decimal)element[4];
				fetchedInvoice.AmountCreditPaid = (decimal)element[5];
				fetchedInvoice.InvoiceTotal = (decimal)element[6];
				fetchedInvoice.DiscountedMoney = (decimal)element[7];
				fetchedInvoice.InvoiceTotalNet = (decimal)element[8];
				fetchedInvoice.InvoiceDate = (DateTime)element[9];
				fetchedInvoice.CashPaid = Convert.ToDecimal(element[10]);
				invoices.Add(fetchedInvoice);
			}
			return invoices;
		}

		/// <summary>
		/// Returns an HQL fragment, not a result: a leading comma and a correlated subquery, to be
		/// appended to a SELECT list whose invoice alias is named invoice. It sums price times
		/// quantity over that invoice's items, so items 2 × 10 and 3 × 5 give 35. An invoice with
		/// no items yields null. Nothing is awaited, so the task completes at once.
		/// </summary>
		public async Task<string> GetTotalGross_Query()
		{
			var query = $@",(
                SELECT SUM(invoiceItem.ItemPrice * invoiceItem.Quantity)
                FROM InvoiceItemVO as invoiceItem
                WHERE invoiceItem.Invoice.Id = invoice.Id
            )";
			
			return query;
		}
		
	
		/// <summary>
		/// The id of the current user when the invoice lists are limited to the invoices that user
		/// edited: every user who is not an administrator; null (no limit) for administrators.
		/// </summary>
		private static Task<Guid?> getUserId_InvoiceFilter()
		{
			var user = CommonMethods.UserSessionManager.CurrentUser;
			// Any of these five user types counts as an administrator. Every other type is limited
			// to the invoices it edited.
			var admins = new[] { UserVO.UserTypes.Admin, UserVO.UserTypes.Administrator, UserVO.UserTypes.SuperAdmin, UserVO.UserTypes.System_Admin, UserVO.UserTypes.AdminLogin };
			// A missing current user also yields null, so no user filter applies. The value is
			// wrapped in a completed task because nothing is awaited.
			return Task.FromResult(user == null || admins.Contains(user.UserType) ? null : (Guid?)user.Id);
		}
	}
}
