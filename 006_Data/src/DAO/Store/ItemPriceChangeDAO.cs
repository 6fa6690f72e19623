/*
 * Reads scheduled item price changes: ItemPriceChangeVO headers whose ItemPriceChangeDetailVO
 * lines give an item's old and new sale price. The listing methods return raw IList rows of HQL
 * projections, so their column order is the contract with callers. GetItemPriceChangeByID returns
 * the header entity with its details fetched in the same query. GetLastItemPriceChangeCode and
 * isCodeExist look at codes across all headers. GetItemPriceTimeToChangeIt picks changes whose
 * effect date has arrived and whose status is still Scheduled or Partially.
 */
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Data.DAO.Store
{
    public class ItemPriceChangeDAO : RepositoryBase
    {
		public async Task<IList> GetItemPriceChangesByEffectDate(DateTime fromDate, DateTime toDate, ItemVO item)
        {
            // fromDate is moved to noon of its own day, so an input of 08:30 and an input of 18:00
            // both become 12:00 that day. Changes effective before noon on the first day fall
            // outside the range. toDate is used as given.
            fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day, 12, 0, 0);
            string cond = "";
            // The Code condition and its parameter are added under the same test. If one changes
            // without the other, NHibernate fails on an unset or undeclared named parameter.
            if (item?.Code != null)
            {
                cond = "AND item.Code = :Code";
            }
            // The query starts from detail rows, so a change with no details never appears, and
            // DISTINCT folds the detail rows of one change into a single row. The subquery counts
            // every detail of the change, so with a Code filter the count still covers all of its
            // items, not only the matched one.
            var query= Session
                .CreateQuery($@"
                                SELECT DISTINCT
                                    
                                    itemPrCh.Id,
                                    itemPrCh.Code,
                                    itemPrCh.Number,
                                    itemPrCh.EnglishName,
                                    itemPrCh.LocalName,
                                    itemPrCh.EffectDate,
                                    itemPrCh.ChangedDate,
                                    itemPrCh.Status,
                                    (SELECT COUNT(*) 
                                        from ItemPriceChangeDetailVO detail
                                        WHERE detail.ItemPriceChange.Id = itemPrCh.Id
                                    )
                                    
                                FROM ItemPriceChangeDetailVO itemPrChDetail
                                    LEFT JOIN itemPrChDetail.ItemPriceChange itemPrCh
                                    LEFT JOIN itemPrChDetail.Item item
                                WHERE 
                                    itemPrCh.EffectDate BETWEEN :fromDate AND :toDate
                                    {cond}
            ")
                .SetParameter("fromDate", fromDate)
                .SetParameter("toDate", toDate)
                .SetReadOnly(true);
            if (item?.Code != null)
            {
                query.SetParameter("Code", item.Code);
			}
			return await query
                .ListAsync();
		}
		public async Task<ItemPriceChangeVO> GetItemPriceChangeByID(Guid itemPriceChangeId)
		{
			// Loads the header by id and fills ItemPriceChangeDetails in the same round trip
			// through the fetch join. No match gives null.
			return await Session.CreateQuery(@"
			                    FROM ItemPriceChangeVO as itemPrCh
                                left join fetch itemPrCh.ItemPriceChangeDetails

			                    WHERE
			                        itemPrCh.Id =:  id
			")
				.SetParameter("id", itemPriceChangeId)
				.UniqueResultAsync<ItemPriceChangeVO>();
		}

		/// <summary>
		/// An empty result means no header has the Code of the given VO. Otherwise the list holds
		/// that code once, because of SetMaxResults(1).
		/// </summary>
		public async Task<IList> GetItemsPriceChangeByCode(ItemPriceChangeVO Code)
        {
            return await Session
                .CreateQuery(@"
                                SELECT 
                                    itemPrCh.Code
                                FROM ItemPriceChangeVO itemPrCh
                                WHERE 
                                    itemPrCh.Code = :Code
            ")
                .SetParameter("Code", Code.Code)
                .SetMaxResults(1)
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// Returns one row per detail of the price change whose Id is id. Each row holds Id,
        /// OldSalePrice, NewSalePrice, ItemSequence, then the item's code and names.
        /// </summary>
        public async Task<IList> GetItemsPriceChangeDetailByEffectDate(Guid id)
        {
            return await Session.
                CreateQuery(@"
                                SELECT 
                                    itemPrChDetail.Id,
                                    itemPrChDetail.OldSalePrice,
                                    itemPrChDetail.NewSalePrice,
                                    itemPrChDetail.ItemSequence,
                                    item.Code,
                                    item.EnglishName,
                                    item.LocalName
                                FROM ItemPriceChangeDetailVO itemPrChDetail
                                    LEFT JOIN itemPrChDetail.ItemPriceChange itemPrCh
                                    LEFT JOIN itemPrChDetail.Item item
                                Where
                                    itemPrCh.Id = :id
            ")
                .SetParameter("id", id)
                .SetReadOnly(true)
                .ListAsync();
        }

        public async Task<string> GetLastItemPriceChangeCode()
        {
            // MAX compares Code values in the database's ordering for that column. An empty table
            // gives null, which becomes "1". Otherwise the method returns the highest existing
            // code itself, not a next one.
            string lastCodeInt = await Session
                .CreateQuery($@"
                                            SELECT 
                                                MAX(iItemPriceChange.Code)
                                            FROM 
                                                ItemPriceChangeVO as iItemPriceChange

			")
                .UniqueResultAsync<string>();

            if (string.IsNullOrEmpty(lastCodeInt))
            {
                return "1";
            }
            return lastCodeInt;
        }

        public async Task<bool> isCodeExist(ItemPriceChangeVO itemPrCh)
        {
            // COUNT(*) comes back as a long. Any count above zero means the code is taken,
            // including by this same header if it is already saved, since its own Id is not
            // excluded.
            long count = await Session.CreateQuery(@"
                        SELECT COUNT(*) 
                        FROM ItemPriceChangeVO as itemPrCh
                        WHERE 
                            itemPrCh.Code= :code
            ")
                .SetParameter("code", itemPrCh.Code)
                .UniqueResultAsync<long>();

            if (count == 0)
            {
                return false;
            }
            return true;

        }
		public async Task<IList> GetItemPriceTimeToChangeIt()
		{
			// Picks changes whose status is Scheduled or Partially and whose EffectDate is at or
			// before the current local time from DateTime.Now. The LEFT JOIN gives one row per
			// detail, with the header columns repeated and the item's current SalePrice beside the
			// detail's old and new prices. A header with no details yields one row whose detail
			// and item columns are null.
			return await Session
				.CreateQuery(@"
                                SELECT DISTINCT
                                    itemPrCh.Id,
                                    itemPrCh.EffectDate,
                                    itemPrCh.ChangedDate,
                                    itemPrCh.Status,
                                    itemPrChDetail.Id,
                                    itemPrChDetail.OldSalePrice,
                                    itemPrChDetail.NewSalePrice,
                                    itemPrChDetail.Status,
                                    item.Id,
                                    item.SalePrice
                                FROM ItemPriceChangeVO itemPrCh  
                                    LEFT JOIN itemPrCh.ItemPriceChangeDetails itemPrChDetail
                                    LEFT JOIN itemPrChDetail.Item item 
                                WHERE 
                                    (itemPrCh.Status = :Scheduled OR itemPrCh.Status = :Partially)
                                    AND 
                                    itemPrCh.EffectDate <= :DateTime
            ")
                .SetParameter("DateTime", DateTime.Now)
                .SetParameter("Scheduled", ItemPriceChangeVO.Statuses.Scheduled)
				.SetParameter("Partially", ItemPriceChangeVO.Statuses.Partially)
				.SetReadOnly(true)
				.ListAsync();
		}

	}
}
