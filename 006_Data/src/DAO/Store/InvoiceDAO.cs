/*
 * Reads invoices and invoice items through the NHibernate session inherited from RepositoryBase,
 * using QueryOver, HQL strings and one multi-query. Most single-invoice lookups splice the shared
 * FROM-and-fetch block from getInvoiceLeftJoinFetch into their HQL, so the invoice comes back with
 * its accounts, users, property, representative and voucher currency loaded, and their WHERE
 * clauses depend on the aliases invoice and invoiceProperty declared there. Item queries return
 * either mapped entities or raw object[] rows that callers must index by column position. The
 * numbering and uniqueness helpers are scoped to one invoice property, while the last method
 * copies chaining values from the latest stored invoice into the one passed in.
 */
using Data.VO.Store;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public partial class InvoiceDAO : RepositoryBase
    {
        /// <summary>
        /// Returns the lowest-numbered invoice sharing the given invoice's property, or null when
        /// there is none, because Take(1) with FutureValue yields at most one row. Voucher is
        /// excluded with SelectMode.Skip, while accounts, users, the property with its children,
        /// representative and currency are fetched in the same select. invoice.InvoiceProperty must
        /// not be null or the lambda's Id read fails before any query runs.
        /// </summary>
        public async Task<InvoiceVO> GetFirstInvoice(InvoiceVO invoice)
        {
            return await Session.QueryOver<InvoiceVO>()
                             .Where(o => o.InvoiceProperty.Id == invoice.InvoiceProperty.Id)
                             .OrderBy(o => o.Number).Asc
                             .Fetch(SelectMode.Skip, o => o.Voucher)
                             .Fetch(SelectMode.Fetch, o => o.AccountCardDebit)
                             .Fetch(SelectMode.Fetch, o => o.AccountCredit)
                             .Fetch(SelectMode.Fetch, o => o.AccountDebit)
                             .Fetch(SelectMode.Fetch, o => o.AccountDiscount)
                             .Fetch(SelectMode.Fetch, o => o.UserEdited)
                             .Fetch(SelectMode.Fetch, o => o.UserHolding)
                             .Fetch(SelectMode.Fetch, o => o.InvoiceProperty)
                             .Fetch(SelectMode.ChildFetch, o => o.InvoiceProperty)
                             .Fetch(SelectMode.Fetch, o => o.Representative)
                             .Fetch(SelectMode.Fetch, o => o.Currency)
                             .Fetch(SelectMode.ChildFetch)
                             .Take(1)
             .FutureValue()
             .GetValueAsync();
        }

        /// <summary>
        /// UniqueResultAsync gives null when the property has no invoices yet.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceByProperty(Guid invoicePropertyId)
        {
            // SetMaxResults(1) with the descending order picks the one with the highest number.
            return await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoiceProperty.Id= :propertyId

			ORDER BY invoice.Number DESC
			")
           .SetParameter("propertyId", invoicePropertyId)
            .SetMaxResults(1)
              .UniqueResultAsync<InvoiceVO>();
        }
        /// <summary>
        /// LoadAsync can hand back an uninitialized proxy without querying, so a missing id is only
        /// reported when the proxy is first read, not here.
        /// </summary>
        public async Task<InvoiceItemVO> LoadInvoiceItemBy(Guid invoiceItemId)
        {
            return await Session.LoadAsync<InvoiceItemVO>(invoiceItemId);
        }

        /// <summary>
        /// Same proxy behaviour as LoadInvoiceItemBy; use GetInvoiceById when a null result for a
        /// missing id is needed.
        /// </summary>
        public async Task<InvoiceVO> LoadInvoiceBy(Guid invoiceId)
        {
            return await Session.LoadAsync<InvoiceVO>(invoiceId);
        }

        /// <summary>
        /// Picks the highest-numbered posted invoice of the property on exactly this date. The date
        /// is compared by equality, so any time part in invoiceDate must match the stored value or
        /// nothing is found.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceBy(DateTime invoiceDate, InvoicePropertiesVO invoiceProperty)
        {
            return await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoiceProperty.Id= :propertyId
            AND  invoice.InvoiceDate=:invoiceDate
            AND  invoice.IsPost=:isPost
			ORDER BY invoice.Number DESC
			")
           .SetParameter("propertyId", invoiceProperty.Id)
           .SetParameter("invoiceDate", invoiceDate)
           .SetParameter("isPost", true)
            .SetMaxResults(1)
              .UniqueResultAsync<InvoiceVO>();
        }

        /// <summary>
        /// Returns the property's invoice with this number, or the passed Orginalinvoice unchanged
        /// when no such invoice exists, so the result is non-null whenever Orginalinvoice is. The
        /// descending order plus SetMaxResults(1) keeps UniqueResult from throwing if a number
        /// appears twice.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceBy(InvoiceVO Orginalinvoice, int number, Guid propertyId)
        {
            InvoiceVO invoice = await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoiceProperty.Id= :propertyId
            AND  invoice.Number=:number
			ORDER BY invoice.Number DESC
			")
           .SetParameter("propertyId", propertyId)
           .SetParameter("number", number)
            .SetMaxResults(1)
              .UniqueResultAsync<InvoiceVO>();

            if (invoice != null)
            {
                return invoice;
            }
            else
            {
                return Orginalinvoice;
            }

        }

        /// <summary>
        /// Same pattern filtered by Code; when several invoices of the property share a code, the
        /// one with the highest Number wins.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceByCode(string code, InvoicePropertiesVO invoiceProperty)
        {


            return await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoiceProperty.Id= :propertyId
            AND  invoice.Code=:code
			ORDER BY invoice.Number DESC
			")
           .SetParameter("code", code)
           .SetParameter("propertyId", invoiceProperty.Id)
            .SetMaxResults(1)
              .UniqueResultAsync<InvoiceVO>();

        }

        /// <summary>
        /// Returns null when no invoice has this id; the fetched associations come back
        /// initialized.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceById(Guid invoiceId)
        {
            return await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoice.Id= :invoiceId
			")
           .SetParameter("invoiceId", invoiceId)

              .UniqueResultAsync<InvoiceVO>();
        }
        /// <summary>
        /// Same as GetInvoiceById, but the subquery counts ItemExpiryDateOutVO rows that reach this
        /// invoice through their invoice item, and the invoice is returned only when that count is
        /// above zero; otherwise the result is null.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceById_ForRSD(Guid invoiceId)
        {
            return await Session.CreateQuery(@"
            " + await getInvoiceLeftJoinFetch() + @"

			WHERE invoice.Id= :invoiceId
            AND (SELECT COUNT (invoiceOut.Id)
            FROM ItemExpiryDateOutVO itemExpiryDateOut
            LEFT JOIN itemExpiryDateOut.InvoiceItem InvoiceItemOut
            LEFT JOIN InvoiceItemOut.Invoice invoiceOut
            WHERE invoiceOut.Id=:invoiceId
            ) > 0
			")
           .SetParameter("invoiceId", invoiceId)

              .UniqueResultAsync<InvoiceVO>();
        }

        /// <summary>
        /// Reads MainQuantity, ItemPrice and DiscountedMoney for the line holding this item in this
        /// invoice. The loop overwrites the three locals on every row, so the last row wins, and
        /// with no rows all three stay 0. Each row is an object[] in SELECT order.
        /// </summary>
        public async Task<Tuple<decimal, decimal, decimal>> GetinvoiceItem(InvoiceItemVO invoiceItem)
        {


            IList result = await Session.CreateQuery(@"
			SELECT
            invoiceItem.MainQuantity, invoiceItem.ItemPrice, invoiceItem.DiscountedMoney

			FROM InvoiceItemVO as invoiceItem,ItemUnitVO as itemUnit

			WHERE invoiceItem.Invoice.Id =:invoiceId
            AND invoiceItem.Item.Id =:itemId

			")
            .SetParameter("invoiceId", invoiceItem.Invoice.Id)
            .SetParameter("itemId", invoiceItem.Item.Id)
              .SetReadOnly(true)
            .ListAsync();
            decimal balance = 0;
            decimal itemPrice = 0;
            decimal DiscountedMoney = 0;

            foreach (object[] link in result)
            {
                balance = (decimal)link[0];
                itemPrice = (decimal)link[1];
                DiscountedMoney = (decimal)link[2];

            }
            return Tuple.Create(balance, itemPrice, DiscountedMoney);

        }
        public async Task<Tuple<decimal, decimal>> GetItemValueAndBalanceBeforeEdit(InvoiceItemVO invoiceItem)
        {


            IList result = await Session.CreateQuery(@"
			SELECT
            SUM ((invoiceItem.MainQuantity *  invoiceItem.ItemPrice) - invoiceItem.DiscountedMoney)
            ,SUM (invoiceItem.MainQuantity )

			FROM InvoiceItemVO as invoiceItem

			WHERE invoiceItem.Invoice.Id =:invoiceId
            AND invoiceItem.Item.Id =:itemId

			")
            .SetParameter("invoiceId", invoiceItem.Invoice.Id)
            .SetParameter("itemId", invoiceItem.Item.Id)
              .SetReadOnly(true)
            .ListAsync();

            decimal value = 0;
            decimal quantity = 0;

            foreach (object[] link in result)
            {
                value = Convert.ToDecimal(link[0]);
                quantity = Convert.ToDecimal(link[1]);

            }
            return Tuple.Create(value, quantity);

        }

        /// <summary>
        /// Returns the conversion rate of this item–unit pair; if several ItemUnitVO rows match the
        /// pair, UniqueResult throws instead of choosing one.
        /// </summary>
        public async Task<decimal> GetItemConversionRate(Guid itemId, Guid unitId)
        {
            return await Session.CreateQuery(@"
			SELECT itemUnit.ConversionRate
			FROM ItemUnitVO as itemUnit

			WHERE
            itemUnit.Item.Id =:itemId
            AND itemUnit.Unit.Id =:unitId
			")
            .SetParameter("itemId", itemId)
            .SetParameter("unitId", unitId)
              .SetReadOnly(true)
              .UniqueResultAsync<decimal>();
        }

        /// <summary>
        /// Uses the session from GetSessionForAsyncOperation instead of Session, and marks the
        /// query cacheable. The third value is the line total: price 5, quantity 4, tax 3, discount
        /// 2 gives (5 × 4 + 3) − 2 = 21.
        /// </summary>
        public async Task<Tuple<decimal, decimal, decimal>> GetInvoiceItemQuantity(Guid invoiceItemId)
        {
            var session = await GetSessionForAsyncOperation();

            object[]? result = await session
                .CreateQuery(@"
        SELECT 
            invoiceItem.Quantity, 
            invoiceItem.MainQuantity, 
            (( (invoiceItem.ItemPrice * invoiceItem.Quantity) + invoiceItem.TaxAmount) - invoiceItem.DiscountedMoney)
        FROM InvoiceItemVO invoiceItem
        WHERE invoiceItem.Id = :sourceInvoiceItemId
    ")
                .SetParameter("sourceInvoiceItemId", invoiceItemId)
                .SetReadOnly(true)
                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResultAsync<object[]>();

            // A missing item yields a null result, which fails this pattern test and falls through
            // to three zeros.
            if (result is object[] data)
            {
                return Tuple.Create((decimal)data[0],
                                    (decimal)data[1],
                                    (decimal)data[2]);
            }

            return Tuple.Create(decimal.Zero, decimal.Zero, decimal.Zero);
        }

        /// <summary>
        /// An empty itemIds means all items of the invoice. An IN list cannot be bound empty, so a
        /// list holding only Guid.Empty is sent and AllitemIds is set to 1, making 1 = :AllitemIds
        /// true for every row; with ids given, AllitemIds is 0 and only the IN test filters.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItems(Guid invoiceId, IList<Guid> itemIds)
        {
            IList<InvoiceItemVO> list = await Session.CreateQuery(@"
			FROM InvoiceItemVO as invItem
			LEFT JOIN FETCH invItem.InvoiceItemMovement
			LEFT JOIN FETCH invItem.OrderItemSource
            LEFT JOIN FETCH invItem.Item
			WHERE invItem.Invoice.Id= :id
            AND ( invItem.Item.Id IN (:itemIds) OR 1= :AllitemIds)
			ORDER BY invItem.ItemSequence ASC
			")
            .SetParameter("id", invoiceId)
            .SetParameterList("itemIds", itemIds.Count == 0 ? new List<Guid> { Guid.Empty } : itemIds)
            .SetParameter("AllitemIds", (itemIds.Count == 0 ? 1 : 0))
            .ListAsync<InvoiceItemVO>();
            // Copying InvoiceItemSources into InvoiceItemSourcesList reads the collection here,
            // while the session is still open, so callers can use the list afterwards.
            foreach (InvoiceItemVO item in list)
            {
                item.InvoiceItemSourcesList = item.InvoiceItemSources.ToList();
            }
            return list;
        }
        /// <summary>
        /// Same fetches and ordering as the filtered overload, but with no item filter, and
        /// InvoiceItemSourcesList is left unset.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItems(Guid invoiceId)
        {
            return await Session.CreateQuery(@"
			FROM InvoiceItemVO as invItem
			LEFT JOIN FETCH invItem.InvoiceItemMovement
			LEFT JOIN FETCH invItem.OrderItemSource
            LEFT JOIN FETCH invItem.Item
			WHERE invItem.Invoice.Id= :id
			ORDER BY invItem.ItemSequence ASC
			")
            .SetParameter("id", invoiceId)
            .ListAsync<InvoiceItemVO>();

        }

        /// <summary>
        /// Returns null both for a null or empty id list and for any exception thrown by the query,
        /// while a valid list with no matching rows gives an empty list. Each row is an object[]
        /// starting with invoiceItem.Id at index 0. The outer joins keep items whose optional
        /// color, size, cost center, account, representative or cash-up is missing, with nulls in
        /// those columns.
        /// </summary>
        public async Task<IList> GetInvoiceItemsBy(string code, List<Guid> invoiceIds)
        {
            try
            {
                if (invoiceIds == null || invoiceIds.Count == 0)
                {
                    return null;
                }

                return await Session.CreateQuery(@"
			SELECT invoiceItem.Id,invoiceItem.ItemPrice, invoiceItem.DiscountedMoney, invoiceItem.Quantity, invoiceItem.TaxAmount, invoiceItem.Total
            ,item.LocalName,item.EnglishName,item.Code
            
            ,invoiceItem.Store.LocalName,invoiceItem.Store.EnglishName
            ,itemGroup.LocalName,itemGroup.EnglishName
            ,unit.LocalName,unit.EnglishName
            ,itemColor.LocalName,itemColor.EnglishName
            ,itemSize.LocalName,itemSize.EnglishName

            ,costCenter.Code,costCenter.LocalName,costCenter.EnglishName
            ,itemAccount.Code,itemAccount.LocalName,itemAccount.EnglishName
            ,invoice.Id,invoice.Code
            ,invoice.InvoiceDate,invoice.InvoiceTime
            ,representative.LocalName, representative.EnglishName
            ,invoice.InvoiceTotal, invoice.DiscountedMoney, invoice.Type
            ,invoice.CashPaid, invoice.AmountCardPaid, invoice.AmountCreditPaid
            , cashUp.Id, cashUp.Number, cashUp.CashUpTo , cashUp.CashUpFrom
            , cashUp.CashTotal, cashUp.MultiCashTotal, cashUp.CardTotal, cashUp.MultiCardTotal
            , cashUp.SalesTotal, cashUp.ReturnInvoicesTotal
            ,invoiceCostCenter.Id, invoiceCostCenter.Code, invoiceCostCenter.LocalName, invoiceCostCenter.EnglishName

			FROM InvoiceItemVO as invoiceItem
            LEFT JOIN invoiceItem.Item AS item
            LEFT JOIN item.ItemGroup  itemGroup
            LEFT JOIN invoiceItem.Invoice AS invoice
            Left OUTER JOIN invoice.Representative AS representative
            LEFT OUTER JOIN invoice.CashUp AS cashUp
            LEFT OUTER JOIN invoice.CostCenter AS invoiceCostCenter
            LEFT JOIN invoiceItem.Unit  unit
            LEFT outer JOIN invoiceItem.ItemColor AS itemColor
            LEFT outer JOIN invoiceItem.ItemSize AS itemSize

            LEFT outer JOIN invoiceItem.CostCenter AS costCenter
            LEFT outer JOIN invoiceItem.ItemAccount AS itemAccount

            WHERE
            invoiceItem.Invoice.Id IN (:invoiceIds)
			")
            .SetParameterList("invoiceIds", invoiceIds)
            .ListAsync();

            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Returns the ClientName of some invoice with this phone, or null when none has it. With
        /// no ORDER BY, which invoice supplies the name is left to the database.
        /// </summary>
        public async Task<string> GetClientByPhone(string clientPhone)
        {

            return await Session.CreateQuery(@"
			SELECT invoice.ClientName
            FROM InvoiceVO as invoice
            WHERE
            invoice.ClientPhone =:clientPhone
            ")
            .SetParameter("clientPhone", clientPhone).SetMaxResults(1)
            .UniqueResultAsync<string>();
        }
        /// <summary>
        /// Counts invoices with the same phone but a different Code, across all properties, so an
        /// invoice matches only others and never itself.
        /// </summary>
        public async Task<bool> isClientPhoneExist(InvoiceVO invoice)
        {

            long count = await Session.CreateQuery(@"
			SELECT COUNT(*)
            FROM InvoiceVO as invoice
            WHERE
            invoice.Code <> :code
            AND invoice.ClientPhone =:clientPhone
			")
            .SetParameter("code", invoice.Code)
            .SetParameter("clientPhone", invoice.ClientPhone)
              .SetReadOnly(true)
            .UniqueResultAsync<long>();

            if (count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rows follow the same positional layout idea as GetInvoiceItemsBy; index 27 holds the
        /// total already returned against the item, null when there are no returns, and index 28
        /// holds item.Id. Unlike that method, an empty or null id list is not guarded here.
        /// </summary>
        public async Task<IList> GetInvoiceItemsForReturn(string code, List<Guid> invoiceIds)
        {

            return await Session.CreateQuery(@"

            SELECT invoiceItem.Id,invoiceItem.ItemPrice, invoiceItem.DiscountedMoney, invoiceItem.Quantity, invoiceItem.TaxAmount, invoiceItem.Total
            ,item.LocalName,item.EnglishName,item.Code
            ,invoice.Id,invoice.Code
            ,invoiceItem.Store.LocalName,invoiceItem.Store.EnglishName
            ,itemGroup.LocalName,itemGroup.EnglishName
            ,unit.LocalName,unit.EnglishName
            ,itemColor.LocalName,itemColor.EnglishName
            ,itemSize.LocalName,itemSize.EnglishName

            ,costCenter.Code,costCenter.LocalName,costCenter.EnglishName
            ,itemAccount.Code,itemAccount.LocalName,itemAccount.EnglishName
            ,(SELECT  SUM (QuantityReturned) FROM InvoiceItemReturnVO as invoiceItemReturn WHERE invoiceItemReturn.InvoiceItemSource.Id = invoiceItem.Id)
            ,item.Id

			FROM InvoiceItemVO as invoiceItem
            LEFT JOIN invoiceItem.Item AS item
            LEFT JOIN item.ItemGroup  itemGroup
            LEFT JOIN invoiceItem.Invoice AS invoice
            LEFT JOIN invoiceItem.Unit  unit
            LEFT outer JOIN invoiceItem.ItemColor AS itemColor
            LEFT outer JOIN invoiceItem.ItemSize AS itemSize

            LEFT outer JOIN invoiceItem.CostCenter AS costCenter
            LEFT outer JOIN invoiceItem.ItemAccount AS itemAccount

            WHERE
            invoiceItem.Invoice.Id IN (:invoiceIds)

			")
            .SetParameterList("invoiceIds", invoiceIds)
            .ListAsync();
        }

        /// <summary>
        /// Runs both queries in one round trip. The first sums Quantity of the source item, but
        /// only when its invoice is posted. The second sums QuantityReturned of returns pointing at
        /// that source from items other than invoiceItemId, so the item being edited does not count
        /// against itself. Example: 10 sold and 3 returned elsewhere gives 7.
        /// </summary>
        public async Task<decimal> GetSumItemQuantityReturned(Guid invoiceItemId, Guid sourceInvoiceItemId)
        {
            IMultiQuery multiQuery = Session.CreateMultiQuery();
            IQuery Equery = Session.CreateQuery(@"
            SELECT  SUM(invoiceItem.Quantity)
            FROM InvoiceItemVO as invoiceItem
            WHERE
            invoiceItem.Invoice.IsPost = :post
            AND invoiceItem.Id = :sourceInvoiceItemId
			")
            .SetParameter("sourceInvoiceItemId", sourceInvoiceItemId)
              .SetParameter("post", true).SetReadOnly(true);
            multiQuery.Add(Equery);
            IQuery eQuery = Session.CreateQuery(@"
            SELECT  SUM (invoiceItemReturn.QuantityReturned)

            FROM InvoiceItemReturnVO as invoiceItemReturn
            LEFT OUTER JOIN invoiceItemReturn.InvoiceItem as invoiceItem
            WHERE
            invoiceItemReturn.InvoiceItemSource.Id = :sourceInvoiceItemId
            AND invoiceItem.Id <> :invoiceItemId
            ")
            .SetParameter("sourceInvoiceItemId", sourceInvoiceItemId)
            .SetParameter("invoiceItemId", invoiceItemId).SetReadOnly(true);
            multiQuery.Add(eQuery);
            IList resultList = await multiQuery.ListAsync();
            decimal quanitity = 0;
            decimal quanitityReturned = 0;

            // Each aggregate query yields exactly one row; a null SUM from no rows converts to 0.
            foreach (object link in (IList)resultList[0])
            {
                quanitity = Convert.ToDecimal(link);

            }
            // The subtraction uses quanitity from the first loop, so the two loops must run in
            // this order.
            foreach (object link in (IList)resultList[1])
            {
                quanitityReturned = quanitity - Convert.ToDecimal(link);

            }
            return quanitityReturned;

        }
        /// <summary>
        /// An empty invoiceId returns an empty list without querying. Otherwise it returns the
        /// invoice's items except those in invoiceItemIds, loaded read-only so changes to them are
        /// not flushed.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItemsBy(Guid invoiceId, List<Guid> invoiceItemIds)
        {
            if (invoiceId == Guid.Empty)
            {
                return new List<InvoiceItemVO>();
            }
            return await Session.CreateQuery(@"
			FROM InvoiceItemVO as invoiceItem
            LEFT JOIN FETCH invoiceItem.Item AS item
            LEFT JOIN FETCH item.ItemGroup  itemGroup
            LEFT JOIN  FETCH invoiceItem.Invoice AS invoice
            LEFT JOIN FETCH invoiceItem.Unit  unit

            WHERE
            invoiceItem.Id NOT IN (:invoiceItemIds)
            AND invoice.Id =: invoiceId
			")
            .SetParameterList("invoiceItemIds", invoiceItemIds)
             .SetParameter("invoiceId", invoiceId)
                  .SetReadOnly(true)
            .ListAsync<InvoiceItemVO>();
        }
        /// <summary>
        /// Loads the listed items with item, group, invoice and unit fetched, read-only, in
        /// whatever order the database returns them.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItemsBy(List<Guid> invoiceItemIds)
        {
            return await Session.CreateQuery(@"
			FROM InvoiceItemVO as invoiceItem
            LEFT JOIN FETCH invoiceItem.Item AS item
            LEFT JOIN FETCH item.ItemGroup  itemGroup
            LEFT JOIN  FETCH invoiceItem.Invoice AS invoice
            LEFT JOIN FETCH invoiceItem.Unit  unit

            WHERE
            invoiceItem.Id IN (:invoiceItemIds)
			")
            .SetParameterList("invoiceItemIds", invoiceItemIds)
                  .SetReadOnly(true)
            .ListAsync<InvoiceItemVO>();
        }

        /// <summary>
        /// Counts InvoiceItemSourceVO rows that name this item as their source, which tells how
        /// many times it has been used as one.
        /// </summary>
        public async Task<long> GetInvoiceItemSourceCountBy(InvoiceItemVO invItem)
        {
            return await Session.CreateQuery(@"
			SELECT COUNT (*) FROM InvoiceItemSourceVO as invItemSource
			WHERE invItemSource.InvoiceItemSource.Id = :invItemId
			")
            .SetParameter("invItemId", invItem.Id)
            .UniqueResultAsync<long>();
        }

        /// <summary>
        /// Returns only the FROM clause with its fetch joins; callers append WHERE and ORDER BY and
        /// may use the aliases invoice, invoiceProperty and voucher it declares.
        /// </summary>
        public async Task<string> getInvoiceLeftJoinFetch()
        {
            return @"
			FROM InvoiceVO as invoice
			LEFT JOIN FETCH invoice.AccountDebit
			LEFT JOIN FETCH invoice.AccountCredit
			LEFT JOIN FETCH invoice.AccountDiscount
			LEFT JOIN FETCH invoice.UserEdited
			LEFT JOIN FETCH invoice.UserHolding
			LEFT JOIN FETCH invoice.InvoiceProperty as invoiceProperty
			LEFT JOIN FETCH invoiceProperty.AccountCost
			LEFT JOIN FETCH invoiceProperty.AccountStock

			LEFT JOIN FETCH invoice.Representative

			LEFT JOIN FETCH invoice.Voucher as voucher
			LEFT JOIN FETCH voucher.Currency

" + "";
        }

            /// <summary>The next invoice number of the property: the highest one plus 1, or 1.</summary>
        public async Task<int> GetLastInvoiceNumber(Guid invoicePropertyId)
        {
            // MAX over a property with no invoices is null, so the result is 1; a maximum of 41
            // gives 42.
            var last = await Session.CreateQuery(@"
			SELECT MAX(invoice.Number) FROM InvoiceVO as invoice
			WHERE invoice.InvoiceProperty.Id = :propertyId")
                .SetParameter("propertyId", invoicePropertyId)
                .UniqueResultAsync<int?>();
            return (last ?? 0) + 1;
        }

        /// <summary>The special number of the property's latest invoice, or null when it has none.</summary>
        public async Task<string> GetLastSpecialNumber(Guid invoicePropertyId)
        {
            // Latest means highest InvoiceTime here, not highest Number.
            return await Session.CreateQuery(@"
			SELECT invoice.SpecialNumber FROM InvoiceVO as invoice
			WHERE invoice.InvoiceProperty.Id = :propertyId
			ORDER BY invoice.InvoiceTime DESC")
                .SetParameter("propertyId", invoicePropertyId)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
        }

        /// <summary>True when another invoice of the same property has this invoice's code.</summary>
        public async Task<bool> isCodeExist(InvoiceVO invoice)
        {
            // The Id exclusion keeps an already saved invoice from matching its own code when
            // re-checked.
            return await Session.CreateQuery(@"
			SELECT COUNT(*) FROM InvoiceVO as invoice
			WHERE invoice.Code = :code AND invoice.InvoiceProperty.Id = :propertyId AND invoice.Id <> :id")
                .SetParameter("code", invoice.Code)
                .SetParameter("propertyId", invoice.InvoiceProperty.Id)
                .SetParameter("id", invoice.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// True when another invoice of the same property already has this invoice's special
        /// number, which the caller refuses.
        /// </summary>
        public async Task<bool> IsSpecialNumberTaken(InvoiceVO invoice)
        {
            // Same self-exclusion by Id as isCodeExist, applied to SpecialNumber.
            return await Session.CreateQuery(@"
			SELECT COUNT(*) FROM InvoiceVO as invoice
			WHERE invoice.SpecialNumber = :specialNumber AND invoice.InvoiceProperty.Id = :propertyId AND invoice.Id <> :id")
                .SetParameter("specialNumber", invoice.SpecialNumber)
                .SetParameter("propertyId", invoice.InvoiceProperty.Id)
                .SetParameter("id", invoice.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>
        /// Chains the invoice onto the e-invoice reported last: it takes that invoice's hash as
        /// the previous hash and the next counter value.
        /// </summary>
        public async Task GetLastPihZATCA(InvoiceVO invoice)
        {
            // Searches all invoices, not only this property's, for the one with the highest ICV
            // that has a PihZATCA, excluding this invoice itself. When none is found the invoice
            // is left unchanged; otherwise a stored ICV of 57 gives this invoice 58.
            var last = await Session.CreateQuery(@"
			SELECT invoice.PihZATCA, invoice.ICV FROM InvoiceVO as invoice
			WHERE invoice.PihZATCA IS NOT NULL AND invoice.Id <> :id
			ORDER BY invoice.ICV DESC")
                .SetParameter("id", invoice.Id)
                .SetMaxResults(1)
                .UniqueResultAsync<object[]>();
            if (last == null) return;
            invoice.PihZATCA = (string)last[0];
            invoice.ICV = Convert.ToInt32(last[1]) + 1;
        }

    }
}
