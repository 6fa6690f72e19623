/*
 * Finds serial-numbered units: ItemSerialNumberVO rows linked to the invoice item that brought
 * them in (InvoiceItemIn) and, once taken out, to the outgoing one (InvoiceItemOut). In the lookup
 * methods, a null InvoiceItemOut is the test for an available unit. GetItemSerialNumberBySearch
 * instead lets its status argument choose available, sold or both. Several methods take a list of
 * serial ids to leave out of the result, and isSerialNumberExist checks serials against those
 * recorded by other inbound invoice items.
 */
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class ItemSerialNumberDAO : RepositoryBase
    {
        public async Task<IList<ItemSerialNumberVO>> GetItemSerialNumbersForSale(string text, Guid itemId, List<Guid> serialNumberIds)
        {
            // NOT IN cannot take an empty list, so a fresh random Guid is added that no stored id
            // is expected to match. This changes the caller's list too, so a reused list keeps the
            // extra entry.
            if (serialNumberIds.Count == 0)
            {
                serialNumberIds.Add(Guid.NewGuid());
            }
            // Returns the item's unsold units whose serial contains text. A null text concatenates
            // to "%%", which matches every non-null serial.
            return await Session.CreateQuery(@"
			FROM ItemSerialNumberVO as itemSerialNumber
			WHERE
			itemSerialNumber.Item.Id =: itemId

			AND itemSerialNumber.InvoiceItemOut IS NULL

			AND itemSerialNumber.Id NOT IN (:serialNumberIds)
			AND (itemSerialNumber.SerialNumber LIKE : text)
			")
            .SetParameter("itemId", itemId)
            .SetParameterList("serialNumberIds", serialNumberIds)
            .SetParameter("text", "%" + text + "%")
            .ListAsync<ItemSerialNumberVO>();
        }
        public async Task<IList<ItemSerialNumberVO>> GetItemSerialNumbersForSale(IList<string> serialNumberList)
        {
            // Null or empty input returns an empty list without querying. Otherwise serials must
            // match exactly, any item qualifies, and only unsold units are kept.
            if (serialNumberList == null || serialNumberList.Count <= 0)
            {
                return new List<ItemSerialNumberVO>();
            }
            return await Session.CreateQuery(@"
			FROM ItemSerialNumberVO as itemSerialNumber
			WHERE
                itemSerialNumber.InvoiceItemOut IS NULL
                AND itemSerialNumber.SerialNumber IN (:serialNumberList)
			")
            .SetParameterList("serialNumberList", serialNumberList)
            .ListAsync<ItemSerialNumberVO>();
        }
        public async Task<bool> isSerialNumberExist(Guid invoiceItemId, List<string> itemSerialNumbers)
        {
            // The guard returns false without querying for an unset invoiceItemId or an empty
            // list. Otherwise the method returns true when any given serial is already recorded
            // against an inbound invoice item other than invoiceItemId. Serials belonging to that
            // invoice item itself do not count.
            if (invoiceItemId == Guid.Empty || itemSerialNumbers.Count == 0)
            {
                return false;
            }
            var count = await Session.CreateQuery(@"
			SELECT COUNT(*)
			FROM ItemSerialNumberVO as itemSerialNumber
            WHERE
			itemSerialNumber.SerialNumber IN (:itemSerialNumbers)
            AND itemSerialNumber.InvoiceItemIn.Id <> :invoiceItemId
			")
            .SetParameterList("itemSerialNumbers", itemSerialNumbers)
            .SetParameter("invoiceItemId", invoiceItemId)
            .SetReadOnly(true)
            .SetMaxResults(1)
            .UniqueResultAsync<long>();

            if (count == 0)
            {
                return false;
            }
            return true;
        }

        public async Task<ItemSerialNumberVO> GetSerialNumber(string serialNumber, List<Guid> serialNumberIds)
        {
            // Any exception, whether from the query or from a null serialNumberIds, is caught and
            // returned as null, the same value that means no match.
            try
            {
                // Same placeholder id as in GetItemSerialNumbersForSale, so the NOT IN list is
                // never empty; it also mutates the caller's list.
                if (serialNumberIds.Count == 0)
                {
                    serialNumberIds.Add(Guid.NewGuid());
                }

                return await Session.CreateQuery(@"
			FROM ItemSerialNumberVO as itemSerialNumber
			WHERE
			itemSerialNumber.SerialNumber = : serialNumber
			AND itemSerialNumber.InvoiceItemOut IS NULL

			AND itemSerialNumber.Id NOT IN (:serialNumberIds)

			")
                .SetParameter("serialNumber", serialNumber)
                .SetParameterList("serialNumberIds", serialNumberIds)
                .SetMaxResults(1)
                .UniqueResultAsync<ItemSerialNumberVO>();
            }
            catch (Exception)
            {
                return null;

            }
        }
		public async Task<IList> GetItemSerialNumberBySearch(
		DateTime fromDate,
		DateTime toDate,
		InvoiceVO.Kinds? kind,
		IList<Guid> itemIds,
		string clientName,
		string note,
		IList<Guid> userIds,
		ItemSerialNumberVO.Statuses status)
		{
			// kind only chooses which invoice's date the range applies to. Sale, ReturnPurchase
			// and DeliveryNote use the outgoing invoice; every other kind, and null, use the
			// incoming one. When the outgoing date is used, units never taken out have a null
			// invoiceOut and drop out of the result.
			string invoiceAlias = "invoiceIn";
			if (kind == InvoiceVO.Kinds.Sale ||
				kind == InvoiceVO.Kinds.ReturnPurchase ||
				kind == InvoiceVO.Kinds.DeliveryNote)
			{
				invoiceAlias = "invoiceOut";
			}

			// شرط وضعیت
			string statusCondition = string.Empty;
			// Any status other than AvailableOnly or Sold adds no condition, so both available and
			// sold units are listed.
			if (status == ItemSerialNumberVO.Statuses.AvailableOnly)
			{
				statusCondition = "AND itemSerialNumber.InvoiceItemOut IS NULL";
			}
			else if (status == ItemSerialNumberVO.Statuses.Sold)
			{
				statusCondition = "AND itemSerialNumber.InvoiceItemOut IS NOT NULL";
			}

			// Each optional fragment and its parameter in the list below are guarded by the same
			// test, because the query text and the bound parameters must agree. The user, client
			// name and note filters all look at the incoming invoice. The client name and note
			// filters also let through invoices whose field is null.
			string itemCondition = itemIds.Count > 0 ? "AND item.Id IN (:itemIds)" : string.Empty;
			string userCondition = userIds.Count > 0 ? "AND invoiceIn.UserEdited.Id IN (:userIds)" : string.Empty;
			string clientNameCondition = string.Empty;
			string noteCondition = string.Empty;

			if (!string.IsNullOrWhiteSpace(clientName))
			{
				clientNameCondition = "AND (invoiceIn.ClientName LIKE :clientName OR invoiceIn.ClientName IS NULL)";
			}
			if (!string.IsNullOrWhiteSpace(note))
			{
				noteCondition = "AND (invoiceIn.Note LIKE :note OR invoiceIn.Note IS NULL)";
			}

			// Rows come back as object[] with 27 columns in this order, from index 0, the serial
			// id, to index 26, the outgoing client name. The outgoing columns are null for unsold
			// units. The deleted check on invoiceIn applies whatever kind is chosen, and rows are
			// ordered by incoming invoice number.
			string queryHql = $@"
                SELECT itemSerialNumber.Id,
                       itemSerialNumber.SerialNumber,
                       item.Id,
                       item.Code,
                       item.LocalName,
                       item.EnglishName,
                       itemGroup.Id,
                       itemGroup.LocalName,
                       itemGroup.EnglishName,
                       itemColorIn.Id,
                       itemColorIn.LocalName,
                       itemColorIn.EnglishName,
                       itemSizeIn.Id,
                       itemSizeIn.LocalName,
                       itemSizeIn.EnglishName,
                       invoiceItemIn.Id,
                       invoiceItemIn.ItemPrice,
                       invoiceIn.Id,
                       invoiceIn.Code,
                       invoiceIn.InvoiceDate,
                       invoiceIn.ClientName,
                       invoiceItemOut.Id,
                       invoiceItemOut.ItemPrice,
                       invoiceOut.Id,
                       invoiceOut.Code,
                       invoiceOut.InvoiceDate,
                       invoiceOut.ClientName
                FROM ItemSerialNumberVO AS itemSerialNumber
                LEFT JOIN itemSerialNumber.Item AS item
                LEFT JOIN item.ItemGroup AS itemGroup
                LEFT JOIN itemSerialNumber.ItemColorIn AS itemColorIn
                LEFT JOIN itemSerialNumber.ItemSizeIn AS itemSizeIn
                LEFT JOIN itemSerialNumber.InvoiceItemIn AS invoiceItemIn
                LEFT JOIN invoiceItemIn.Invoice AS invoiceIn
                LEFT JOIN itemSerialNumber.InvoiceItemOut AS invoiceItemOut
                LEFT JOIN invoiceItemOut.Invoice AS invoiceOut
                WHERE invoiceIn.IsDeleted = :isDeleted
                  AND ({invoiceAlias}.InvoiceDate BETWEEN :fromDate AND :toDate)
                  {itemCondition}
                  {statusCondition}
                  {userCondition}
                  {clientNameCondition}
                  {noteCondition}
                ORDER BY invoiceIn.Number ASC";

			// fromDate, toDate and isDeleted appear in every form of the query, so they are always
			// bound; the other parameters are added only together with their fragments.
			var parameters = new List<(string key, object value)>
				{
					("fromDate", fromDate),
					("toDate", toDate),
					("isDeleted", false)
				};

			if (itemIds.Count > 0) parameters.Add(("itemIds", itemIds));
			if (userIds.Count > 0) parameters.Add(("userIds", userIds));
			if (!string.IsNullOrWhiteSpace(clientName)) parameters.Add(("clientName", "%" + clientName + "%"));
			if (!string.IsNullOrWhiteSpace(note)) parameters.Add(("note", "%" + note + "%"));

			return await RunHQLAsync(queryHql, parameters);
		}
        public async Task<ItemVO> GetItemSerialNumberBySerailNumber(string code)
        {
            // Returns the Item of an unsold unit with this serial, with its stock, cost and sale
            // accounts and its ItemClass fetched in the same query. No match gives null.
            return await Session.CreateQuery(@"
            SELECT itemSerialNumber.Item
            FROM ItemSerialNumberVO as itemSerialNumber
            LEFT JOIN FETCH itemSerialNumber.Item.StockAccount
            LEFT JOIN FETCH itemSerialNumber.Item.CostAccount
            LEFT JOIN FETCH itemSerialNumber.Item.SaleAccount
            LEFT JOIN FETCH itemSerialNumber.Item.ItemClass
            WHERE

            itemSerialNumber.SerialNumber = :code
            AND itemSerialNumber.InvoiceItemOut IS NULL
            ")
            .SetParameter("code", code)
            .SetMaxResults(1)
            .UniqueResultAsync<ItemVO>();
        }

        public async Task<ItemSerialNumberVO> GetItemSerialNumber(string code)
        {
            // Does the same exact-serial lookup of an unsold unit as GetSerialNumber, but with no
            // exclusion list and no exception handling. SetMaxResults(1) keeps UniqueResultAsync
            // from failing when several unsold rows share the serial.
            return await Session.CreateQuery(@"
			FROM ItemSerialNumberVO as itemSerialNumber
			WHERE
			itemSerialNumber.SerialNumber = : serialNumber
			AND itemSerialNumber.InvoiceItemOut IS NULL
			")
            .SetParameter("serialNumber", code)
            .SetMaxResults(1)
            .UniqueResultAsync<ItemSerialNumberVO>();
        }
    }
}
