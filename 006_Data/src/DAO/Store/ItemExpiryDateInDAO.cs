/*
 * Reads per-item expiry batches: rows of ItemExpiryDateInVO, each holding a quantity received with
 * one expiry date and how much of it has been sold. Each method runs an HQL projection and copies
 * the returned object[] columns, by position, into new ItemExpiryDateInVO instances, so the column
 * order in a SELECT and the indices in its loop must change together. GetItemExpiryDate and
 * GetItemExpiryDateBy return only batches with stock left, where QuantityIn exceeds QuantitySold.
 * GetItemExpiryDateInList is a date-range listing with item, group and store names.
 * GetItemExpiryDateIns reloads chosen batches through its own stateless session instead of the
 * shared Session.
 */
using Data.VO.Store;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class ItemExpiryDateInDAO:RepositoryBase
    {
        // کنترل اینکه یک قلم کالا در چه تاریخی وارد شده به انبار
        //و چند تای آن فروخته شده و چقدر باقی مانده
        public async Task<IList<ItemExpiryDateInVO>> GetItemExpiryDate(Guid itemId, DateTime? expiryDateIn, decimal conversionRate)
        {
            IQuery query;

            // The two branches differ only in the ExpiryDate equality. With a null expiryDateIn,
            // every batch of the item that still has unsold stock is returned, ordered by expiry
            // date ascending.
            if (expiryDateIn != null)
            {
                // The invoice.IsDeleted test sits in the WHERE clause on a LEFT JOIN alias. A
                // batch whose invoice item or invoice is missing therefore has a null IsDeleted
                // and drops out, the same as a batch on a deleted invoice. SetCacheable lets
                // NHibernate keep the result in its query cache.
                query = Session.CreateQuery(@"
			SELECT itemExpiryDateIn.Id,itemExpiryDateIn.ExpiryDate, itemExpiryDateIn.QuantityIn , itemExpiryDateIn.QuantitySold
			FROM ItemExpiryDateInVO as itemExpiryDateIn
            LEFT JOIN  itemExpiryDateIn.InvoiceItem as invoiceItem
            LEFT JOIN  invoiceItem.Invoice as invoice
			WHERE
            itemExpiryDateIn.Item.Id= :itemId
			AND (itemExpiryDateIn.QuantityIn > itemExpiryDateIn.QuantitySold )
            AND (itemExpiryDateIn.ExpiryDate = :expiryDateIn)
            AND invoice.IsDeleted =: isDeleted
			Order BY itemExpiryDateIn.ExpiryDate
			")
            .SetParameter("itemId", itemId)
            .SetParameter("expiryDateIn", expiryDateIn.Value)
            .SetParameter("isDeleted", false)
            .SetCacheable(true);
            }
            else
            {
                query = Session.CreateQuery(@"
			SELECT itemExpiryDateIn.Id,itemExpiryDateIn.ExpiryDate, itemExpiryDateIn.QuantityIn , itemExpiryDateIn.QuantitySold
			FROM ItemExpiryDateInVO as itemExpiryDateIn
            LEFT JOIN  itemExpiryDateIn.InvoiceItem as invoiceItem
            LEFT JOIN  invoiceItem.Invoice as invoice
			WHERE
            itemExpiryDateIn.Item.Id= :itemId
			AND (itemExpiryDateIn.QuantityIn > itemExpiryDateIn.QuantitySold )
            AND invoice.IsDeleted =: isDeleted
			Order BY itemExpiryDateIn.ExpiryDate
			")
            .SetParameter("itemId", itemId)
            .SetParameter("isDeleted", false)
            .SetCacheable(true);
            }

            // Each row is an object[] in SELECT order: Id, ExpiryDate, QuantityIn, QuantitySold.
            var invoices = await query.ListAsync();

            IList<ItemExpiryDateInVO> itemExpiryDateIns = new List<ItemExpiryDateInVO>();

            foreach (object[] item in invoices)
            {
                ItemExpiryDateInVO itemExpiryDateIn = new ItemExpiryDateInVO();
                itemExpiryDateIn.Id = (Guid)item[0];
                itemExpiryDateIn.ExpiryDate = Convert.ToDateTime(item[1]);
                // Both quantities are divided by conversionRate. A stored QuantityIn of 120 with
                // conversionRate 12 comes back as 10, and a QuantitySold of 30 comes back as 2.5.
                // A conversionRate of zero makes the decimal division throw DivideByZeroException.
                // The other methods return the stored values undivided.
                itemExpiryDateIn.QuantityIn = Convert.ToDecimal(item[2]) / conversionRate;
                itemExpiryDateIn.QuantitySold = Convert.ToDecimal(item[3]) / conversionRate;
                itemExpiryDateIns.Add(itemExpiryDateIn);
            }


            return itemExpiryDateIns;
        }
        /// <summary>
        /// Looks up the batch of an item with exactly this expiry date that still has unsold stock.
        /// Unlike GetItemExpiryDate, it does not check invoice deletion and does not rescale
        /// quantities.
        /// </summary>
        public async Task<ItemExpiryDateInVO> GetItemExpiryDateBy(DateTime expiryDateIn, Guid itemId)
        {
            var invoices = await Session.CreateQuery(@"
			SELECT itemExpiryDateIn.Id,itemExpiryDateIn.ExpiryDate, itemExpiryDateIn.QuantityIn , itemExpiryDateIn.QuantitySold
			FROM ItemExpiryDateInVO as itemExpiryDateIn

			WHERE
            itemExpiryDateIn.Item.Id= :itemId
			AND (itemExpiryDateIn.QuantityIn > itemExpiryDateIn.QuantitySold )
            AND (itemExpiryDateIn.ExpiryDate = :expiryDateIn)

			")
            .SetParameter("itemId", itemId)
            .SetParameter("expiryDateIn", expiryDateIn)
            .SetReadOnly(true)
            .ListAsync();

            // With two or more matching batches the method returns null instead of choosing one.
            if (invoices.Count > 1)
            {
                return null;
            }
            // With zero rows the loop never runs, so the caller gets this new object with all
            // fields left at their defaults rather than null. Callers must tell that no-match
            // result apart from the null returned for several matches.
            ItemExpiryDateInVO itemExpiryDateIn = new ItemExpiryDateInVO();

            foreach (object[] item in invoices)
            {

                itemExpiryDateIn.Id = (Guid)item[0];
                itemExpiryDateIn.ExpiryDate = Convert.ToDateTime(item[1]);
                itemExpiryDateIn.QuantityIn = Convert.ToDecimal(item[2]);
                itemExpiryDateIn.QuantitySold = Convert.ToDecimal(item[3]);
            }


            return itemExpiryDateIn;
        }
        public async Task<IList<ItemExpiryDateInVO>> GetItemExpiryDateInList(DateTime fromDate, DateTime toDate, ItemVO item, string note)
        {
            // A null item binds allItem to 1, so 1 = :allItem holds and the item filter is
            // skipped; with an item, allItem is 0 and only that item's rows pass. The note is
            // wrapped in % for a substring match, and rows whose invoice item has no note also
            // pass. Unlike GetItemExpiryDate, this listing keeps fully sold batches and does not
            // filter out deleted invoices.
            IList invoices = await Session
            .CreateQuery(@"
			SELECT itemExpiryDateIn.Id,itemExpiryDateIn.ExpiryDate,itemExpiryDateIn.QuantityIn,itemExpiryDateIn.QuantitySold
            ,item.Code,item.LocalName,item.EnglishName
            ,itemGroup.Code,itemGroup.LocalName,itemGroup.EnglishName
            ,store.LocalName,store.EnglishName

			FROM ItemExpiryDateInVO as itemExpiryDateIn
            LEFT JOIN itemExpiryDateIn.InvoiceItem as invoiceItem
            LEFT JOIN invoiceItem.Item as item
            LEFT JOIN item.ItemGroup as itemGroup
            LEFT JOIN invoiceItem.Store as store
			WHERE
            (itemExpiryDateIn.ExpiryDate BETWEEN :fromDate AND :toDate)
            AND (invoiceItem.Note LIKE :note OR  invoiceItem.Note is NULL)
            AND (item.Id = :itemId OR 1=: allItem)
			Order BY itemExpiryDateIn.ExpiryDate
			")
            .SetParameter("fromDate", fromDate)
            .SetParameter("toDate", toDate)
            .SetParameter("note", "%" + note + "%")
            .SetParameter("itemId", item != null ? item.Id : Guid.Empty)
            .SetParameter("allItem", item == null ? 1 : 0)
            .SetReadOnly(true)
            .ListAsync();

            IList<ItemExpiryDateInVO> itemExpiryDateInPls = new List<ItemExpiryDateInVO>();
            foreach (object[] invoice in invoices)
            {
                ItemExpiryDateInVO itemExpiryDateIn = new ItemExpiryDateInVO();
                itemExpiryDateIn.Id = (Guid)invoice[0];
                itemExpiryDateIn.ExpiryDate = Convert.ToDateTime(invoice[1]);
                itemExpiryDateIn.QuantityIn = Convert.ToDecimal(invoice[2]);
                itemExpiryDateIn.QuantitySold = Convert.ToDecimal(invoice[3]);
                // The nested VOs are new objects filled only with the projected codes and names
                // from columns 4 to 11. Their Ids and all other fields stay unset.
                itemExpiryDateIn.InvoiceItem = new InvoiceItemVO();
                itemExpiryDateIn.InvoiceItem.Item = new ItemVO();
                itemExpiryDateIn.InvoiceItem.Item.Code = Convert.ToString(invoice[4]);
                itemExpiryDateIn.InvoiceItem.Item.LocalName = Convert.ToString(invoice[5]);
                itemExpiryDateIn.InvoiceItem.Item.EnglishName = Convert.ToString(invoice[6]);
                itemExpiryDateIn.InvoiceItem.Item.ItemGroup = new StoreVO();
                itemExpiryDateIn.InvoiceItem.Item.ItemGroup.Code = Convert.ToString(invoice[7]);
                itemExpiryDateIn.InvoiceItem.Item.ItemGroup.LocalName = Convert.ToString(invoice[8]);
                itemExpiryDateIn.InvoiceItem.Item.ItemGroup.EnglishName = Convert.ToString(invoice[9]);
                itemExpiryDateIn.InvoiceItem.Store = new StoreVO();
                itemExpiryDateIn.InvoiceItem.Store.LocalName = Convert.ToString(invoice[10]);
                itemExpiryDateIn.InvoiceItem.Store.EnglishName = Convert.ToString(invoice[11]);
                itemExpiryDateInPls.Add(itemExpiryDateIn);
            }
            return itemExpiryDateInPls;
        }
        public async Task<IList<ItemExpiryDateInVO>> GetItemExpiryDateIns(IList<Guid> itemExpiryDateInIds)
        {
            IList<ItemExpiryDateInVO> itemExpiryDateIns = new List<ItemExpiryDateInVO>();

            // Returning early means the IN clause never runs with an empty parameter list. Null
            // and empty input both yield an empty list.
            if (itemExpiryDateInIds == null || itemExpiryDateInIds.Count == 0)
            {
                return itemExpiryDateIns;
            }

            // The query runs in its own stateless session scope, which is disposed when the block
            // ends, rather than in the shared Session. Entities loaded through a stateless session
            // are not tracked.
            await using (var session = await StatelessSessionScope.CreateStatelessSessionScopeAsync())
            {
                var result = await session.Session.CreateQuery(@"
			SELECT itemExpiryDateIn.Id,itemExpiryDateIn.ExpiryDate,itemExpiryDateIn.QuantityIn,itemExpiryDateIn.QuantitySold,itemExpiryDateIn.InvoiceItem
			FROM ItemExpiryDateInVO as itemExpiryDateIn

			WHERE
            itemExpiryDateIn.Id IN (:itemExpiryDateInIds)
			AND itemExpiryDateIn.QuantityIn > itemExpiryDateIn.QuantitySold

			Order BY itemExpiryDateIn.ExpiryDate
			")
                .SetParameterList("itemExpiryDateInIds", itemExpiryDateInIds)
                .SetReadOnly(true)
                .ListAsync();

                foreach (object[] item in result)
                {
                    ItemExpiryDateInVO itemExpiryDateIn = new ItemExpiryDateInVO();
                    itemExpiryDateIn.Id = (Guid)item[0];
                    itemExpiryDateIn.ExpiryDate = Convert.ToDateTime(item[1]);
                    itemExpiryDateIn.QuantityIn = Convert.ToDecimal(item[2]);
                    itemExpiryDateIn.QuantitySold = Convert.ToDecimal(item[3]);
                    // Column 4 selects the whole InvoiceItem entity, so each result carries the
                    // loaded invoice item object, not only its id.
                    itemExpiryDateIn.InvoiceItem = (InvoiceItemVO)item[4];

                    itemExpiryDateIns.Add(itemExpiryDateIn);
                }


                // Returning inside the await using block disposes the stateless scope after the
                // list has been built.
                return itemExpiryDateIns;
            }
        }
    }
}
