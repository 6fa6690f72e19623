using System.Collections;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Commons;
using Data.VO.Store;
using Representative = Data.VO.Accounts.Representative;

namespace Data.DAO.Store
{
	/// <summary>The invoice queries of the cash-up and of moving a customer or supplier to another account.</summary>
	public partial class InvoiceDAO
	{
		/// <summary>
		/// The codes of the cashier's point-of-sale invoices, of any kind, that are on hold and fall in
		/// the cash-up, with the same cut-off as GetInvoicesByCashier.
		/// </summary>
		public async Task<IList> IsAnyInvoiceOnHold(UserVO cashier, bool isCashedUp, bool isCashUpToDateTime, DateTime cashUpToDateTime
			, BranchVO branch, Representative.RepresentativeVO representative = null)
		{
			var cashUpToDateTimeDate = cashUpToDateTime;
			if (!isCashUpToDateTime)
			{
				cashUpToDateTime = cashUpToDateTime.AddYears(5);
				cashUpToDateTimeDate = cashUpToDateTime.Date;
				cashUpToDateTime = cashUpToDateTime.Date.AddDays(1).AddSeconds(-1);
			}
			var query = Session.CreateQuery(@"
			SELECT invoice.Code
			FROM InvoiceVO as invoice
			LEFT JOIN invoice.InvoiceProperty AS invoiceProperty
			WHERE invoice.IsOnHold = :isOnHold
			AND invoice.IsCashedUp = :isCashedUp
			AND invoice.UserEdited.Id = :cashierId
			AND invoiceProperty.IsPointOfSale = :isPointOfSale
			AND (invoice.Branch.Id = :branch OR 1 = :allBranches)
			AND invoice.InvoiceDate <= :cashUpToDateTime
			AND invoice.InvoiceTime <= :upToTime
			" + (representative != null ? "AND invoice.Representative.Id = :representativeId" : "") + @"
			ORDER BY invoice.Code")
				.SetParameter("isOnHold", true)
				.SetParameter("isCashedUp", isCashedUp)
				.SetParameter("cashierId", cashier.Id)
				.SetParameter("isPointOfSale", true)
				.SetParameter("branch", branch?.Id ?? Guid.Empty)
				.SetParameter("allBranches", branch == null ? 1 : 0)
				.SetDateTime("cashUpToDateTime", cashUpToDateTimeDate)
				.SetParameter("upToTime", cashUpToDateTime);
			if (representative != null)
				query.SetParameter("representativeId", representative.Id);
			return await query.ListAsync();
		}

		/// <summary>The invoices a cash-up took in; with ignoreIsCashedUp false, only those still marked cashed up.</summary>
		public async Task<IList<InvoiceVO>> GetInvoicesBy(CashUpVO cashUp, bool ignoreIsCashedUp) =>
			await Session.CreateQuery(@"FROM InvoiceVO as invoice WHERE invoice.CashUp.Id = :cashUp
			AND (invoice.IsCashedUp = :isCashedUp OR 1 = :ignore) ORDER BY invoice.Number")
				.SetParameter("cashUp", cashUp.Id)
				.SetParameter("isCashedUp", true)
				.SetParameter("ignore", ignoreIsCashedUp ? 1 : 0)
				.ListAsync<InvoiceVO>();

		/// <summary>The sale returns a cash-up took in.</summary>
		public async Task<IList<InvoiceVO>> GetReturnInvoicesBy(CashUpVO cashUp) =>
			await Session.CreateQuery("FROM InvoiceVO as invoice WHERE invoice.ReturnSaleCashUp.Id = :cashUp ORDER BY invoice.Number")
				.SetParameter("cashUp", cashUp.Id)
				.ListAsync<InvoiceVO>();

		public async Task<List<Guid>> GetInvoiceIdsByCashUp(Guid cashUpId) =>
			(await Session.CreateQuery("SELECT invoice.Id FROM InvoiceVO as invoice WHERE invoice.CashUp.Id = :cashUp")
				.SetParameter("cashUp", cashUpId)
				.ListAsync<Guid>()).ToList();

		/// <summary>
		/// The item of each line of the invoices that is made from raw items: one entry a line, so an
		/// item sold on three lines comes three times.
		/// </summary>
		public async Task<IList<ItemVO>> GetManufacturedItemsByInvoiceIdsAsync(List<Guid> invoiceIds) =>
			await Session.CreateQuery(@"SELECT item FROM InvoiceItemVO as invoiceItem JOIN invoiceItem.Item as item
			WHERE invoiceItem.Invoice.Id IN (:ids) AND size(item.ItemRaws) > 0")
				.SetParameterList("ids", invoiceIds.Count > 0 ? invoiceIds : new List<Guid> { Guid.Empty })
				.ListAsync<ItemVO>();

		/// <summary>Id and kind of each invoice of the customer or supplier.</summary>
		public async Task<IList> GetInvoiceItemsBy(CustomerSupplierVO customerSupplier) =>
			await Session.CreateQuery("SELECT invoice.Id, invoice.Kind FROM InvoiceVO as invoice WHERE invoice.CustomerSupplier.Id = :customerSupplier")
				.SetParameter("customerSupplier", customerSupplier.Id)
				.ListAsync();
	}
}
