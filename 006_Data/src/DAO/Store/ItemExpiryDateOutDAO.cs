/*
 * Queries outgoing expiry records: ItemExpiryDateOutDetailVO rows whose parent ItemExpiryDateOut
 * has an ExpiryDateOut within the given range. The query joins through the source invoice item for
 * the item code and name, and through the outgoing invoice item for its store name.
 */
using Data.VO.Store;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class ItemExpiryDateOutDAO :RepositoryBase
    {
        //کنترل میزان فروش و تصویه تاریخ انقضاء
        public async Task<IList<ItemExpiryDateOutDetailVO>> GetItemExpiryDateOutDetail(DateTime fromDate, DateTime toDate, ItemVO item, string note)
        {
            // BETWEEN includes both endpoints. Because the range is tested on a LEFT JOIN alias,
            // details without a parent ItemExpiryDateOut drop out.
            var invoices = await Session
            .CreateQuery(@"
			SELECT itemExpiryDateOutDetail.Id ,itemExpiryDateOutDetail.QuantityOut ,invoiceItemSource.Item.Code,invoiceItemSource.Item.Name
            ,store.Name,itemExpiryDateOut.ExpiryDateOut

			FROM ItemExpiryDateOutDetailVO as itemExpiryDateOutDetail
			LEFT JOIN itemExpiryDateOutDetail.InvoiceItemSource as invoiceItemSource
			LEFT JOIN itemExpiryDateOutDetail.ItemExpiryDateOut as itemExpiryDateOut
            LEFT JOIN itemExpiryDateOut.InvoiceItem as invoiceItem
            LEFT JOIN invoiceItem.Store as store
			WHERE
            (itemExpiryDateOut.ExpiryDateOut BETWEEN :fromDate AND :toDate)

			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetReadOnly(true)
            .ListAsync();
            IList<ItemExpiryDateOutDetailVO> itemExpiryDateOutDetails = new List<ItemExpiryDateOutDetailVO>();
            return itemExpiryDateOutDetails;
        }
    }
}
