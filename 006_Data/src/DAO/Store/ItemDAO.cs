/*
 * Loads, searches, checks and updates item records and their related rows (QR entries, add-ons,
 * special offers, user item-group links) through NHibernate HQL, LINQ and one native SQL update.
 * The search methods build query text from optional fragments: getFilterCaluse adds the filter and
 * active-item test, UserGroupClause adds item-group limits, and ItemFetch adds fetch joins. Each
 * named parameter is bound only when its fragment was added, so the text and the bindings must
 * change together. Single-item lookups try Code or Number first and then the names, and finish by
 * filling Units through LoadItemUnitsAsync. Long id or code lists are queried in batches of 2000.
 */
using System;
using NHibernate;
using System.Collections;
using System.Collections.Generic;
using Data.VO.Store;
using Data.VO.Accounts;
using System.Threading.Tasks;
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.RealEstate;
using NHibernate.Linq;
using NHibernate.Transform;
using Data.DAO.Settings;
using Data.VO;
using System.Text;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace Data.DAO.Store
{
    /// <summary>
    /// The class declares no fields of its own. Session and the helpers ExecuteWithSessionAsync,
    /// RunHQLAsync and RunMultipleHQLAsync are not declared here, so they come through
    /// RepositoryBase. The only other state read is AppBaseEntity (current user, text direction).
    /// </summary>
    public class ItemDAO : RepositoryBase
    {

        /// <summary>
        /// Returns scalar rows (object[]), not entities, in this column order: Id, Code, LocalName,
        /// EnglishName, eleven prices from CostPrice to ManufacturingPrice, group Id, Code and
        /// ServiceOption, Photo, group ArgbColor, TotalBalance, TaxKind. Callers read the rows by
        /// position, so adding or moving a column shifts every later index. code must not be null,
        /// because Contains is called on it; an empty code turns off the text search.
        /// </summary>
        public async Task<IList> GetBy(Guid groupId, string code, bool getAll = false, ItemVO.Filters filter = ItemVO.Filters.None, IList<InvoiceItemGroupVO> invoiceItemGroups = null, IList<OrderItemGroupVO> orderItemGroups = null, StoreVO.ServiceOptions? serviceOption = null, bool? enableShelf = null, IList<Guid> excludeIds = null)
        {
            string whereClause = string.Empty;
            // Without getAll the row count is capped by the configured show limit; with getAll the
            // cap is int.MaxValue, which means no real cap.
            int maxResults = int.MaxValue;
            if (!getAll)
            {
                maxResults = await new ItemSettingDAO().getItemShowLimit();
            }

            // A code with no comma keeps the single empty entry. "A1,B2" becomes ["A1","B2"], and
            // "A1," becomes ["A1",""], which still has a non-empty first part. ",A1" has an empty
            // first part, so only the LIKE search runs for it.
            var codes = new string[] { "" };

            if (code.Contains(","))
            {
                codes = code.Split(',');
            }

            // The returned clause always starts with AND and ends with the inactive-item test. It
            // therefore has to follow the group clause, never lead the WHERE.
            string filterClause = await getFilterCaluse(filter);

            string cluseGroupId = string.Empty;
            // The group clause is the one predicate with no leading AND. Every other fragment in
            // the query text begins with AND and hangs off it.
            if (groupId != Guid.Empty)
            {
                cluseGroupId = $"itemGroup.Id ='{groupId}'";
            }
            else
            {
                // With no group given, this still supplies a leading predicate so the AND
                // fragments stay valid. Because the test is applied after the LEFT JOIN, items
                // with no group are left out of the result.
                cluseGroupId = "itemGroup.Id IS NOT NULL";
            }

            string likeClause = string.Empty;
            var codesClause = string.Empty;

            // The exact-code list is used only when code was actually split, so at least two parts
            // exist and the first is not empty. It is one more alternative inside the LIKE group.
            if (codes != null && codes.Length > 1 && !string.IsNullOrEmpty(codes[0]))
            {
                codesClause = "OR item.Code IN (:codes)";
            }

            // The alternatives are wrapped in parentheses so their ORs stay inside one AND term.
            // Without them an OR would widen the whole WHERE and bypass the group and filter
            // tests.
            if (code != string.Empty)
            {
                likeClause = $@"AND
            (
                item.LocalName LIKE :code
                OR item.EnglishName LIKE :code
                OR item.Code LIKE :code
                OR item.Number LIKE :code
                OR linkedBarcode.BarCode LIKE :code
                {codesClause}
            )
            
            ";
            }
            // This goes into filterClause rather than whereClause only for placement; both end up
            // in the same WHERE as AND terms.
            if (serviceOption != null )
            {
                filterClause += " AND itemGroup.ServiceOption = :serviceOption";
            }
            if(enableShelf != null)
            {
                whereClause += " AND item.EnableShelf = :enableShelf";
            }
            if (excludeIds != null && excludeIds.Count > 0)
            {
                 whereClause += " AND item.Id NOT IN (:excludeIds)";
            }

            // Sorting follows the display language: with right-to-left set, rows sort by
            // LocalName, otherwise by EnglishName, always after the group code.
            string orderByName = AppBaseEntity.RightToLeft ? "item.LocalName" : "item.EnglishName";
            return await ExecuteWithSessionAsync(async (session) =>
            {
                // DISTINCT is needed because the join to LinkedBarcodeList yields one row per
                // barcode. An item with three barcodes would otherwise appear three times, since
                // no barcode column is selected to tell the rows apart.
                var queryText = @$"
            SELECT DISTINCT item.Id, item.Code, item.LocalName, item.EnglishName
            , item.CostPrice, item.AveragePrice, item.LastEntryPrice, item.SalePrice
            , item.SpecialPrice, item.PurchasePrice, item.WholesalePrice, item.WholesalePriceHalf
            , item.ExportPrice , item.CommissionPrice , item.ManufacturingPrice
            , itemGroup.Id, itemGroup.Code, itemGroup.ServiceOption, item.Photo, itemGroup.ArgbColor, item.TotalBalance
            , item.TaxKind            

            FROM ItemVO as item
            LEFT JOIN item.ItemClass as itemClass
            LEFT JOIN item.ItemGroup as itemGroup
            LEFT JOIN item.LinkedBarcodeList as linkedBarcode
            WHERE
            {cluseGroupId}
            {await UserGroupClause(invoiceItemGroups, orderItemGroups)}
            {filterClause}

            {likeClause}
            {whereClause}
            Order BY itemGroup.Code, {orderByName} ASC
            ";
                // The row cap set earlier is applied here, and the query is marked cacheable.
                var query = session.CreateQuery(queryText).SetMaxResults(maxResults).SetCacheable(true);

                // Each binding below repeats the exact condition that added its fragment.
                // NHibernate rejects a parameter name that is missing from the query text, and it
                // also fails on a named parameter left unbound, so the two conditions must stay
                // identical.
                if (code != string.Empty)
                {
                    // The whole input, commas included, is used as a substring pattern: "A1,B2"
                    // searches "%A1,B2%" alongside the exact IN list.
                    query.SetParameter("code", "%" + code + "%");
                }
                if (codes != null && codes.Length > 1 && !string.IsNullOrEmpty(codes[0]))
                {
                    query.SetParameterList("codes", codes);
                }
                if (serviceOption != null)
                {
                    query.SetParameter("serviceOption", serviceOption);
                }
                if (enableShelf != null)
                {
                    query.SetParameter("enableShelf", enableShelf.Value);
                }
                if (excludeIds != null && excludeIds.Count > 0)
                {
                    query.SetParameterList("excludeIds", excludeIds);
                }

                return await query.ListAsync();
            });
        }

        /// <summary>
        /// Returns only top-level QR entries (no ItemParent) in SequenceOrder, as read-only
        /// entities. Unlike the overloads below, this query is not marked cacheable.
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQR()
        {
            var result = await Session.CreateQuery(@"
			FROM ItemQRVO as itemQR
            where itemQR.ItemParent IS NULL
            ORDER BY itemQR.SequenceOrder
			").SetReadOnly(true).ListAsync<ItemQRVO>();
            return result;
        }

        /// <summary>
        /// Same top-level QR selection as GetItemQR, narrowed to the given IsShow value and marked
        /// cacheable.
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQRBy(bool isShow)
        {
            var result = await Session.CreateQuery(@"
			FROM ItemQRVO as itemQR
            WHERE
            itemQR.IsShow =:isShow
            AND itemQR.ItemParent IS NULL
            ORDER BY itemQR.SequenceOrder
			")
                .SetParameter("isShow", isShow)
                .SetCacheable(true)
                .ListAsync<ItemQRVO>();
            return result;
        }
        /// <summary>
        /// Returns the visible QR entries whose parent item has the given code. The query text and
        /// bindings match GetItemQRListBy.
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQRBy(string itemCode)
        {
            var result = await Session.CreateQuery(@"
			FROM ItemQRVO as itemQR
            WHERE
            itemQR.IsShow =:isShow
            AND itemQR.ItemParent.Code = :itemCode
            
            ORDER BY itemQR.SequenceOrder
			")
                .SetParameter("isShow", true)
                .SetParameter("itemCode", itemCode)
                .SetCacheable(true)
                .ListAsync<ItemQRVO>();
            return result;
        }
        /// <summary>
        /// Returns bare FieldId values rather than entities, across all QR rows with the given
        /// IsShow whatever their parent, in SequenceOrder.
        /// </summary>
        public async Task<IList> GetItemQRFileds(bool isShow)
        {
            var result = await Session.CreateQuery(@"
            SELECT itemQR.FieldId
			FROM ItemQRVO as itemQR
            WHERE
            itemQR.IsShow =:isShow
            ORDER BY itemQR.SequenceOrder
			")
                .SetParameter("isShow", isShow)
                .SetCacheable(true)
                .ListAsync();
            return result;
        }


        /// <summary>
        /// Get a list of items by group id, sorted by group code and item code
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy(Guid groupId)
        {
            // "1=:allItem" is how an empty group id means all groups. With Guid.Empty, allItem is
            // 1 and the OR is always true; with a real id, allItem is 0 and only the group test
            // decides. UserGroupClause may still narrow the result.
            var result = await Session.CreateQuery(@$"
			FROM ItemVO as item

			WHERE
			( item.ItemGroup.Id =:  groupId OR 1=: allItem)
            {await UserGroupClause()}

			Order BY item.ItemGroup.Code,item.Code ASC
			")
                .SetParameter("groupId", groupId != Guid.Empty ? groupId : Guid.Empty)
                .SetParameter("allItem", groupId == Guid.Empty ? 1 : 0)
                .SetReadOnly(true)
                .ListAsync<ItemVO>();
            return result;
        }

        /// <summary>
        /// Get a list of items of a group with only their ids loaded
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy_ReadyOnly(Guid groupId)
        {
            // A stateless session is used for this id-only read. The finally block disposes the
            // scope whether the query succeeds or throws.
            var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
            try
            {
                var result = await scope.Session.CreateQuery(@"
            Select item.Id
			FROM ItemVO as item
			WHERE
			item.ItemGroup.Id = :groupId
			")
                    .SetParameter("groupId", groupId)
                    .ListAsync();

                // The ItemVO objects are built here and only Id is set. They are not loaded from
                // the session, so every other property holds its default.
                IList<ItemVO> items = new List<ItemVO>();

                // A single-column select returns plain values rather than arrays, so each entry
                // unboxes straight to Guid.
                foreach (var result_id in result)
                {
                    ItemVO item = new ItemVO();
                    item.Id = (Guid)result_id;
                    items.Add(item);
                }

                return items;
            }
            finally
            {
                if (scope != null)
                {
                    await scope.DisposeAsync();
                }
            }
        }

        /// <summary>
        /// Returns (SalePrice, PurchasePrice, LastEntryPrice, CostPrice, TotalBalance) in that
        /// order, or null when no item has the id. Each column is unboxed straight to decimal, so a
        /// null in any of them would throw.
        /// </summary>
        public async Task<Tuple<decimal, decimal, decimal, decimal, decimal>> getItemPrices(Guid itemId)
        {
            var result = await Session.CreateQuery(@"
			SELECT item.SalePrice,item.PurchasePrice,item.LastEntryPrice,item.CostPrice,item.TotalBalance
			FROM ItemVO as item
			WHERE
			item.Id = :itemId
			")
                .SetParameter("itemId", itemId)
                .SetMaxResults(1)
                .SetCacheable(true)
                .ListAsync<object[]>();

            // With at most one row, the loop body runs at most once; it returns the first row's
            // tuple.
            foreach (var item in result)
            {
                return new Tuple<decimal, decimal, decimal, decimal, decimal>((decimal)item[0], (decimal)item[1], (decimal)item[2], (decimal)item[3], (decimal)item[4]);
            }

            return null;
        }

        /// <summary>
        /// Takes the greatest Number in the group among numbers that no other item shares; a Number
        /// used by two items is skipped. Returns null when the group has no such item. Number is
        /// compared as a string, so "9" ranks above "10".
        /// </summary>
        public async Task<string> GetLastNumberByGroup(Guid groupId)
        {
            var result = await Session.CreateQuery(@"
			SELECT Max(item.Number)
            FROM ItemVO AS item
            WHERE item.ItemGroup.Id = :groupId
            AND NOT EXISTS (
                SELECT 1
                FROM ItemVO AS subItem
                WHERE subItem.Number = item.Number
                AND subItem.Id != item.Id
            )
			")
                .SetParameter("groupId", groupId)
                .SetMaxResults(1)
                .UniqueResultAsync<string>();
            return result;
        }

        public async Task<bool> isFirstItemInGroup(Guid groupId)
        {
            // The count covers every item linked to the group, active or not. Zero means the group
            // is still empty.
            var result = await Session.CreateQuery(@"
			SELECT COUNT (*) FROM ItemVO as item
			WHERE item.ItemGroup.Id = :groupId
			")
                .SetParameter("groupId", groupId)
                .UniqueResultAsync<long>();
            if (result == 0)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the Code, not the Number, of the group's item with the greatest Number. When
        /// several items share that Number, the one with the highest ItemSequence wins. group must
        /// not be null.
        /// </summary>
        public async Task<string> GetLastItemNumberByGroup(StoreVO group)
        {
            var result = await Session.CreateQuery(@"
                SELECT item.Code
                FROM ItemVO as item
                LEFT JOIN item.ItemGroup as grop
                WHERE
                    grop.Id = :groupId
                    AND item.Number = (
                        SELECT MAX(entity2.Number)
                        FROM ItemVO as entity2
                        LEFT JOIN entity2.ItemGroup as grop2
                        WHERE grop2.Id = :groupId
                    )
                ORDER BY item.ItemSequence DESC
			")
                .SetMaxResults(1)

                .SetParameter("groupId", group.Id)
                .UniqueResultAsync<string>();

            return result;
        }

        /// <summary>
        /// Loads full items for a code list in batches of 2000 codes, each with the same fetch
        /// joins. For example, 4500 codes run three queries covering 0–1999, 2000–3999 and
        /// 4000–4499. An empty list runs no query and returns an empty list.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy(IList<string> itemCodes, string cluseWhere = "")
        {
            List<ItemVO> items = new List<ItemVO>();
            int count = 0;

            while (count < itemCodes.Count)
            {
                // cluseWhere is pasted after the IN test as it stands. It must be empty or begin
                // with AND or OR, and it may use the aliases item and itemClass.
                var subset = await Session.CreateQuery(@$"
			FROM ItemVO as item

            left join fetch item.Store
            left join fetch item.ItemGroup
            left join fetch item.Color
            left join fetch item.Size
            left join fetch item.PurchaseAccount
            left join fetch item.PurchaseReturnAccount
            left join fetch item.SaleAccount
            left join fetch item.SaleReturnAccount
            left join fetch item.CostAccount
            left join fetch item.StockAccount
            left join fetch item.PurchaseTax
            left join fetch item.SaleTax
            left join fetch item.ItemClass as itemClass

			WHERE
			item.Code IN (:itemCodes)
            {cluseWhere}
			")
                    .SetParameterList("itemCodes", itemCodes.Skip(count).Take(2000).ToList())
                    .ListAsync<ItemVO>();
                // Add the items from this subset to the main list
                items.AddRange(subset);
                // Move to the next batch
                count += 2000;
            }

            return items;
        }


        /// <summary>
        /// Loads one item with its accounts, taxes, store, group, color and size in a single query.
        /// Then, only when found, it fills ItemBalances from ItemBalanceDAO and Units from
        /// ItemUnitDAO. A missing id returns null and skips both follow-up calls.
        /// </summary>
        public async Task<ItemVO> GetBy(Guid id)
        {
            var item = await Session.CreateQuery(@"
			FROM ItemVO as item

            left join fetch item.Store
            left join fetch item.ItemGroup
            left join fetch item.Color
            left join fetch item.Size
            left join fetch item.PurchaseAccount
            left join fetch item.PurchaseReturnAccount
            left join fetch item.SaleAccount
            left join fetch item.SaleReturnAccount
            left join fetch item.CostAccount
            left join fetch item.StockAccount
            left join fetch item.PurchaseTax
            left join fetch item.SaleTax

			WHERE
			item.Id =:  id
			")
                .SetParameter("id", id)
                .UniqueResultAsync<ItemVO>();

            if (item != null)
            {
                item.ItemBalances = await new ItemBalanceDAO().GetItemBalance(item.Id);
                await LoadItemUnitsAsync(item);
            }
            return item;
        }


        /// <summary>
        /// Returns the highest ItemSequence plus one as the next sequence to use; if the highest is
        /// 41, the result is 42.
        /// </summary>
        public async Task<int> GetLastItemSequence()
        {
            Session.Dispose();
            return await Session.CreateQuery("Select ItemSequence FROM ItemVO as item Order BY item.ItemSequence DESC").SetMaxResults(1).UniqueResultAsync<int>() + 1;
        }

        /// <summary>
        /// Matches an item when its LocalName, EnglishName, Number or Code contains the text, or
        /// when its Code is one of the comma-separated parts. Results are capped at 150, sorted by
        /// Code, and the Units collection is fetched with them. An empty groupId searches every
        /// group that UserGroupClause allows.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsByCode(string code, Guid groupId)
        {
            // Here the codes list is always bound. With no comma in the input, the IN test
            // compares Code with the empty string, so items whose Code is empty also match.
            var codes = new string[] { "" };

            if (code.Contains(","))
            {
                codes = code.Split(',');
            }

            var result = await Session.CreateQuery(@$"
			FROM ItemVO as item
            LEFT JOIN FETCH item.Units as units
			WHERE
			(item.ItemGroup.Id = :groupId OR 1=: AllGroup)
            {await UserGroupClause()}
			AND
            (
            item.LocalName LIKE :code
			OR item.EnglishName LIKE :code
            OR item.Number LIKE :code
            OR item.Code LIKE :code
            OR item.Code IN (:codes)
            )

			Order BY item.Code ASC
			")
                .SetParameter("code", "%" + code + "%")
                .SetParameter("groupId", groupId != Guid.Empty ? groupId : Guid.Empty)
                .SetParameter("AllGroup", groupId == Guid.Empty ? 1 : 0)
                .SetMaxResults(150)
                .SetParameterList("codes", codes)
                .SetReadOnly(true)
                .SetCacheable(true)
                .ListAsync<ItemVO>();
            return result;
        }

        /// <summary>
        /// Returns the item-group ids linked to the user id stored as current. Any exception from
        /// the query is swallowed and turned into a null result.
        /// </summary>
        public async Task<IList<Guid>> GetItemGroupIds()
        {
            try
            {
                return await Session.CreateQuery($@"SELECT userItemGroup.ItemGroup.Id
            FROM UserItemGroupVO as userItemGroup
            WHERE
            userItemGroup.UserGroup.Id = '{AppBaseEntity.Instance.UserCurrentStatic.Id.ToString()}'").SetReadOnly(true).SetCacheable(true).ListAsync<Guid>();
            }

            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Builds AND fragments that use the alias item. Invoice groups and order groups each add
        /// an IN list of quoted Guid literals; when both are given both apply, so only their
        /// overlap remains. When no restriction applies the result is an empty string. Example: two
        /// invoice groups give "AND item.ItemGroup.Id IN ('g1','g2')".
        /// </summary>
        public async Task<string> UserGroupClause(IList<InvoiceItemGroupVO> invoiceItemGroups = null, IList<OrderItemGroupVO> orderItemGroups = null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if ((invoiceItemGroups?.Count ?? 0) > 0)
            {
                List<Guid> itemGroupIds = invoiceItemGroups.Select(x => x.ItemGroup.Id).ToList();
                var itemGroupIdsString = string.Join(",", itemGroupIds.Select(x => $"'{x}'"));
                stringBuilder.Append($"AND item.ItemGroup.Id IN ({itemGroupIdsString})");
            }
            if ((orderItemGroups?.Count ?? 0) > 0)
            {
                List<Guid> itemGroupIds = orderItemGroups.Select(x => x.ItemGroup.Id).ToList();
                var itemGroupIdsString = string.Join(",", itemGroupIds.Select(x => $"'{x}'"));
                stringBuilder.Append($"AND item.ItemGroup.Id IN ({itemGroupIdsString})");
            }

            // The fetched ids only decide whether a restriction is added. When the list is
            // non-empty, the restriction itself is written as a subquery on the user link rather
            // than as these ids.
            var userItemGroupIds = await GetItemGroupIds();
            if (userItemGroupIds.Count == 0)
                return stringBuilder.ToString();
            stringBuilder.Append($@"AND item.ItemGroup.Id IN (SELECT userItemGroup.ItemGroup.Id FROM UserItemGroupVO as userItemGroup WHERE
            userItemGroup.UserGroup.Id = '{AppBaseEntity.Instance.UserCurrentStatic.Id}')");

            return stringBuilder.ToString();
        }


        /// <summary>
        /// Reports movement when any invoice line references the item. The order-line count runs
        /// only when there are no invoice lines, so an item with invoices costs one query.
        /// </summary>
        public async Task<bool> ItemHasMovement(Guid itemId)
        {
            var invoiceItemCount = await Session.CreateQuery(@"
			SELECT COUNT(*)
            FROM InvoiceItemVO as invoiceItem
            WHERE
            invoiceItem.Item.Id = :itemId
			")
                .SetParameter("itemId", itemId)
                .UniqueResultAsync<long>();

            if (invoiceItemCount == 0)
            {
                var orderItemCount = await Session.CreateQuery(@"
            SELECT COUNT(*)
            FROM OrderItemVO as orderItem
            WHERE
            orderItem.Item.Id = :itemId
			")
            .SetParameter("itemId", itemId)
            .UniqueResultAsync<long>();

                if (orderItemCount == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The three LINQ lookups below order or match on ItemSequence. Each returns null when
        /// nothing matches.
        /// </summary>
        public async Task<ItemVO> GetLastItem()
        {
            return await Session.Query<ItemVO>().OrderByDescending(x => x.ItemSequence).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The number argument is matched against ItemSequence, not against the Number property.
        /// </summary>
        public async Task<ItemVO> GetItemByNumber(int number)
        {
            return await Session.Query<ItemVO>().Where(x => x.ItemSequence == number).FirstOrDefaultAsync();
        }

        public async Task<ItemVO> GetFirstItem()
        {
            return await Session.Query<ItemVO>().OrderBy(x => x.ItemSequence).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Looks an item up by exact Code or Number, then falls back to an exact LocalName or
        /// EnglishName match. Units are filled on whichever item is found. The filter clause may
        /// refer to itemClass, which the ItemFetch joins define.
        /// </summary>
        public async Task<ItemVO> GetItemByCode(string code, ItemVO.Filters filter = ItemVO.Filters.None)
        {
            string filterClause = await getFilterCaluse(filter);
            string itemFetch = await ItemFetch();

            // First, try to retrieve the item using the 'Code' field
            var item = await Session.CreateQuery($@"
            FROM ItemVO as item
            {itemFetch}
            WHERE
            (item.Code = :code OR item.Number = :number)
            {filterClause}
            ORDER BY
            CASE
                WHEN item.Code = :code THEN 0
                ELSE 1
            END,
            item.Code ASC
            ")
                .SetParameter("code", code)
                .SetParameter("number", code)

                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResultAsync<ItemVO>();

            if (item != null)
            {
                await LoadItemUnitsAsync(item);
                return item;
            }

            // The name fallback has no ORDER BY. When several items share the name, which one
            // comes back is up to the database.
            item = await Session.CreateQuery($@"
			FROM ItemVO as item
			{itemFetch}
			WHERE
			(item.LocalName = :name OR item.EnglishName = :name)
            {filterClause}
			")

                .SetParameter("name", code)

                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResultAsync<ItemVO>();

            if (item != null)
            {
                await LoadItemUnitsAsync(item);
            }
            return item;
        }

        /// <summary>
        /// Same lookup order as GetItemByCode, but it reads a flat projection and builds ItemVO and
        /// its related objects by hand. The add-ons come from a second query sent in the same
        /// RunMultipleHQLAsync call. The filter clause is added to both queries; the add-on query
        /// joins itemClass so a ManufacturingOnly filter can resolve there.
        /// </summary>
        public async Task<ItemVO> GetItemByCode_Select(string code, ItemVO.Filters filter = ItemVO.Filters.None)
        {
            string filterClause = await getFilterCaluse(filter);

            string hqlQuery = @"
SELECT 
	item.Id, item.Code, item.Number, item.LocalName, item.EnglishName,
	item.CostPrice, item.PurchasePrice, item.SalePrice, item.SpecialPrice, item.WholesalePrice,
	item.AveragePrice, item.LastEntryPrice, item.ManufacturingPrice, item.TaxKind, item.SalePricePolicy,
	item.TotalBalance, item.WholesalePriceHalf, item.CommissionPrice, item.EnableBarcodeFormat,
	item.NoteCompulsory, item.CostCenterCompulsory, item.QuantityLock, item.ItemPriceLock, item.NoDuplicateNote,
	item.UseColor, item.UseSize, item.NoSaleZeroBalance, item.IsPricePercentage, item.PricePercentage,
	item.TaxOnProfitSale, item.TaxOnProfitPurchase, item.LastPurchaseQuantity, item.LastPurchaseDate,
	item.CommissionApply, item.CommissionKind, item.Favorite, item.IsSerialNumberActive, item.IsAccount,
	item.Discount, item.SpecialNewSale, item.ManufacturingCountry, item.LatestSupplier, item.PerpetualItemAccount,
	item.ShowUnits, item.Markup, item.QuantityIsInteger, item.PriceDigits, item.PriceDecimal,
	item.PriceDigitStart, item.PriceMultiplication, item.PriceDivision, item.QuantityDigits, item.QuantityDecimal,
	item.QuantityDigitStart, item.QuantityMultiplication, item.QuantityDivision, item.ExpiryDateDigits,
	item.ExpiryDateDigitStart, item.UseExpiryDate, item.SalePriceFormula, item.IsSpecialOfferEnable,
	item.SpecialFromDate, item.SpecialToDate, item.SpecialOfferKind, item.SpecialQuantityKind, item.SpecialQuantity,
	item.IsAutoInsertItem, item.ColorSpecialOffer, item.HideSpecialOfferInInvoice, item.HideSpecialOfferInPrint,
	item.IsLoyaltyPointsEnabled, item.EarnPoint, item.IsSpecialQuantityCollect, item.BarCodePriceType,
	item.ItemSequence, item.Description, item.Note, item.Photo, item.ExportPrice,

	stockAccount.Id, stockAccount.Code, stockAccount.LocalName, stockAccount.EnglishName,
	purchaseAccount.Id, purchaseAccount.Code, purchaseAccount.LocalName, purchaseAccount.EnglishName,
	saleAccount.Id, saleAccount.Code, saleAccount.LocalName, saleAccount.EnglishName,
	costAccount.Id, costAccount.Code, costAccount.LocalName, costAccount.EnglishName,
	saleReturnAccount.Id, saleReturnAccount.Code, saleReturnAccount.LocalName, saleReturnAccount.EnglishName,
	purchaseReturnAccount.Id, purchaseReturnAccount.Code, purchaseReturnAccount.LocalName, purchaseReturnAccount.EnglishName,

	costCenter.Id, costCenter.Code, costCenter.LocalName, costCenter.EnglishName,
	brand.Id, brand.Code, brand.LocalName, brand.EnglishName,
	itemGroupRoot.Id, itemGroupRoot.Code, itemGroupRoot.LocalName, itemGroupRoot.EnglishName,
	supplier.Id, supplier.Code, supplier.LocalName, supplier.EnglishName,

	purchaseTax.Id, purchaseTax.Code, purchaseTax.LocalName, purchaseTax.EnglishName, purchaseTax.PercentageTax, purchaseTax.TaxCategory,
	saleTax.Id, saleTax.Code, saleTax.LocalName, saleTax.EnglishName, saleTax.PercentageTax, saleTax.TaxCategory,

	itemGroup.Id, itemGroup.Code, itemGroup.LocalName, itemGroup.EnglishName, itemGroup.ServiceOption,

	color.Id, color.LocalName, color.EnglishName,
	itemClass.Id, itemClass.LocalName, itemClass.EnglishName, itemClass.IsManufacturing, itemClass.StockEffect

FROM ItemVO as item
LEFT JOIN item.ItemGroup as itemGroup
LEFT OUTER JOIN item.Color as color
LEFT JOIN item.Size as size
LEFT OUTER JOIN item.ItemClass as itemClass
LEFT OUTER JOIN item.SaleTax as saleTax
LEFT OUTER JOIN item.StockAccount as stockAccount
LEFT OUTER JOIN item.PurchaseAccount as purchaseAccount
LEFT OUTER JOIN item.SaleAccount as saleAccount
LEFT OUTER JOIN item.CostAccount as costAccount
LEFT OUTER JOIN item.SaleReturnAccount as saleReturnAccount
LEFT OUTER JOIN item.PurchaseReturnAccount as purchaseReturnAccount
LEFT OUTER JOIN item.CostCenter as costCenter
LEFT OUTER JOIN item.Brand as brand
LEFT OUTER JOIN item.ItemGroupRoot as itemGroupRoot
LEFT OUTER JOIN item.Supplier as supplier
LEFT OUTER JOIN item.PurchaseTax as purchaseTax

WHERE
(item.Code = :code OR item.Number = :number)
" + filterClause + @"
ORDER BY
CASE
	WHEN item.Code = :code THEN 0
	ELSE 1
END,
item.Code ASC
";
            // In this query the alias item is the add-on's parent item. That lets the same WHERE
            // text and filterClause pick the add-ons of the item found by the first query, in
            // add-on ItemSequence order.
            string addonQuery = @"
SELECT 
	addon.Id, addon.Quantity, addon.ItemPrice, addon.ItemPriceIncludeTax, addon.ItemSequence, addon.Kind,
	addonItem.Id, addonItem.Code, addonItem.LocalName, addonItem.EnglishName,
	addonUnit.Id, addonUnit.LocalName, addonUnit.EnglishName,
	item.Id
FROM AddOnsVO as addon
LEFT JOIN addon.Item as addonItem
LEFT JOIN addon.ItemUnit as addonUnit
LEFT JOIN addon.ItemParent as item
LEFT JOIN item.ItemClass as itemClass
WHERE (item.Code = :code OR item.Number = :number)
" + filterClause + @"
ORDER BY addon.ItemSequence ASC
";

            // Both queries use :code and :number, so one parameter list serves both. Number is
            // compared with the same input string.
            var parameters = new List<(string Name, object Value)>
{
	(Name: "code", Value: code),
	(Name: "number", Value: code)
};

            var results = await RunMultipleHQLAsync<ItemVO>(
    new List<(string Query, List<(string Name, object Value)> Parameters)>
    {
					(Query: hqlQuery, Parameters: parameters),
					(Query: addonQuery, Parameters: parameters)
            }
);
            // Result sets come back in the order the queries were listed: index 0 holds item rows
            // and index 1 holds add-on rows.
            var result = results[0];
            var addOns = results[1];

            if (result == null || result.Count == 0)
            {
                // The name fallback is made by text replacement. It only works while the WHERE and
                // CASE lines in the queries above match these search strings exactly; if that text
                // changes, Replace leaves the query as it was.
                string hqlQueryLocal = hqlQuery
    .Replace("(item.Code = :code OR item.Number = :number)", "(item.LocalName = :name OR item.EnglishName = :name)")
    .Replace("WHEN item.Code = :code", "WHEN item.LocalName = :name OR item.EnglishName = :name");

                string addonQueryLocal = addonQuery
                    .Replace("(item.Code = :code OR item.Number = :number)", "(item.LocalName = :name OR item.EnglishName = :name)");

                // The list is rebuilt with only :name, because the rewritten queries no longer
                // contain :code or :number.
                parameters = new List<(string Name, object Value)>
    {
        (Name: "name", Value: code)
    };

                var local = await RunMultipleHQLAsync<ItemVO>(
                    new List<(string Query, List<(string Name, object Value)> Parameters)>
                    {
            (Query: hqlQueryLocal, Parameters: parameters),
            (Query: addonQueryLocal, Parameters: parameters)
                    }
                );
                result = local[0];
                addOns = local[1];
            }

            if (result != null && result.Count > 0)
            {
                // Only the first row is used. Its columns follow the select list: 0–78 are item
                // scalars, then blocks of four for each account (79–102), cost center, brand,
                // group root and supplier (103–118), six per tax (119–130), five for the group
                // (131–135), three for color (136–138) and five for item class (139–143).
                var row = (object[])result[0];

                // Convert.ToDecimal, ToBoolean and ToInt32 turn a null column into 0 or false, and
                // Convert.ToString turns it into an empty string. The direct casts used for the
                // Guid, enum and long columns need non-null values.
                var item = new ItemVO
                {
                    Id = (Guid)row[0],
                    Code = Convert.ToString(row[1]),
                    Number = Convert.ToString(row[2]),
                    LocalName = Convert.ToString(row[3]),
                    EnglishName = Convert.ToString(row[4]),
                    CostPrice = Convert.ToDecimal(row[5]),
                    PurchasePrice = Convert.ToDecimal(row[6]),
                    SalePrice = Convert.ToDecimal(row[7]),
                    SpecialPrice = Convert.ToDecimal(row[8]),
                    WholesalePrice = Convert.ToDecimal(row[9]),
                    AveragePrice = Convert.ToDecimal(row[10]),
                    LastEntryPrice = Convert.ToDecimal(row[11]),
                    ManufacturingPrice = Convert.ToDecimal(row[12]),
                    TaxKind = (ItemVO.TaxKinds)row[13],
                    SalePricePolicy = (ItemVO.SalePricePolicies)row[14],
                    TotalBalance = Convert.ToDecimal(row[15]),
                    WholesalePriceHalf = Convert.ToDecimal(row[16]),
                    CommissionPrice = Convert.ToDecimal(row[17]),
                    EnableBarcodeFormat = Convert.ToBoolean(row[18]),
                    NoteCompulsory = Convert.ToBoolean(row[19]),
                    CostCenterCompulsory = Convert.ToBoolean(row[20]),
                    QuantityLock = Convert.ToBoolean(row[21]),
                    ItemPriceLock = Convert.ToBoolean(row[22]),
                    NoDuplicateNote = Convert.ToBoolean(row[23]),
                    UseColor = Convert.ToBoolean(row[24]),
                    UseSize = Convert.ToBoolean(row[25]),
                    NoSaleZeroBalance = Convert.ToBoolean(row[26]),
                    IsPricePercentage = Convert.ToBoolean(row[27]),
                    PricePercentage = Convert.ToDecimal(row[28]),
                    TaxOnProfitSale = Convert.ToBoolean(row[29]),
                    TaxOnProfitPurchase = Convert.ToBoolean(row[30]),
                    LastPurchaseQuantity = Convert.ToDecimal(row[31]),
                    LastPurchaseDate = (DateTime?)row[32],
                    CommissionApply = Convert.ToBoolean(row[33]),
                    CommissionKind = (RealEstateVO.ManagementRevenueKinds)row[34],
                    Favorite = (ItemVO.Favorites)row[35],
                    IsSerialNumberActive = Convert.ToBoolean(row[36]),
                    IsAccount = Convert.ToBoolean(row[37]),
                    Discount = Convert.ToString(row[38]),
                    SpecialNewSale = Convert.ToDecimal(row[39]),
                    ManufacturingCountry = Convert.ToString(row[40]),
                    LatestSupplier = Convert.ToString(row[41]),
                    PerpetualItemAccount = Convert.ToBoolean(row[42]),
                    ShowUnits = Convert.ToBoolean(row[43]),
                    Markup = Convert.ToString(row[44]),
                    QuantityIsInteger = (CommonVO.ToggleOption)row[45],
                    PriceDigits = Convert.ToInt32(row[46]),
                    PriceDecimal = Convert.ToInt32(row[47]),
                    PriceDigitStart = Convert.ToInt32(row[48]),
                    PriceMultiplication = Convert.ToInt32(row[49]),
                    PriceDivision = Convert.ToInt32(row[50]),
                    QuantityDigits = Convert.ToInt32(row[51]),
                    QuantityDecimal = Convert.ToInt32(row[52]),
                    QuantityDigitStart = Convert.ToInt32(row[53]),
                    QuantityMultiplication = Convert.ToInt32(row[54]),
                    QuantityDivision = Convert.ToInt32(row[55]),
                    ExpiryDateDigits = Convert.ToInt32(row[56]),
                    ExpiryDateDigitStart = Convert.ToInt32(row[57]),
                    UseExpiryDate = Convert.ToBoolean(row[58]),
                    SalePriceFormula = Convert.ToString(row[59]),
                    IsSpecialOfferEnable = Convert.ToBoolean(row[60]),
                    SpecialFromDate = row[61] != null ? (DateTime?)row[61] : null,
                    SpecialToDate = row[62] != null ? (DateTime?)row[62] : null,
                    SpecialOfferKind = (ItemVO.SpecialOfferKinds)Convert.ToInt32(row[63]),
                    SpecialQuantityKind = (ItemVO.SpecialQuantityKinds)Convert.ToInt32(row[64]),
                    SpecialQuantity = Convert.ToDecimal(row[65]),
                    IsAutoInsertItem = Convert.ToBoolean(row[66]),
                    ColorSpecialOffer = Convert.ToBoolean(row[67]),
                    HideSpecialOfferInInvoice = Convert.ToBoolean(row[68]),
                    HideSpecialOfferInPrint = Convert.ToBoolean(row[69]),
                    IsLoyaltyPointsEnabled = Convert.ToBoolean(row[70]),
                    EarnPoint = Convert.ToInt32(row[71]),
                    IsSpecialQuantityCollect = Convert.ToBoolean(row[72]),
                    BarCodePriceType = (ItemVO.BarCodePriceTypes)Convert.ToInt32(row[73]),
                    ItemSequence = Convert.ToInt32(row[74]),
                    Description = Convert.ToString(row[75]),
                    Note = Convert.ToString(row[76]),
                    Photo = (byte[])row[77],
                    ExportPrice = Convert.ToDecimal(row[78])
                };

                // An outer join with no match leaves the whole block null. Each related object is
                // therefore created only when its Id column is non-null, and otherwise stays
                // unset.
                if (row[79] != null) item.StockAccount = new AccountVO
                {
                    Id = (Guid)row[79],
                    Code = (long)row[80],
                    LocalName = Convert.ToString(row[81]),
                    EnglishName = Convert.ToString(row[82])
                };
                if (row[83] != null) item.PurchaseAccount = new AccountVO
                {
                    Id = (Guid)row[83],
                    Code = (long)row[84],
                    LocalName = Convert.ToString(row[85]),
                    EnglishName = Convert.ToString(row[86])
                };
                if (row[87] != null) item.SaleAccount = new AccountVO
                {
                    Id = (Guid)row[87],
                    Code = (long)row[88],
                    LocalName = Convert.ToString(row[89]),
                    EnglishName = Convert.ToString(row[90])
                };
                if (row[91] != null) item.CostAccount = new AccountVO
                {
                    Id = (Guid)row[91],
                    Code = (long)row[92],
                    LocalName = Convert.ToString(row[93]),
                    EnglishName = Convert.ToString(row[94])
                };
                if (row[95] != null) item.SaleReturnAccount = new AccountVO
                {
                    Id = (Guid)row[95],
                    Code = (long)row[96],
                    LocalName = Convert.ToString(row[97]),
                    EnglishName = Convert.ToString(row[98])
                };
                if (row[99] != null) item.PurchaseReturnAccount = new AccountVO
                {
                    Id = (Guid)row[99],
                    Code = (long)row[100],
                    LocalName = Convert.ToString(row[101]),
                    EnglishName = Convert.ToString(row[102])
                };
                if (row[103] != null) item.CostCenter = new CostCenterVO
                {
                    Id = (Guid)row[103],
                    Code = Convert.ToString(row[104]),
                    LocalName = Convert.ToString(row[105]),
                    EnglishName = Convert.ToString(row[106])
                };
                if (row[107] != null) item.Brand = new ClassificationVO
                {
                    Id = (Guid)row[107],
                    Code = Convert.ToString(row[108]),
                    LocalName = Convert.ToString(row[109]),
                    EnglishName = Convert.ToString(row[110])
                };
                if (row[111] != null) item.ItemGroupRoot = new StoreVO
                {
                    Id = (Guid)row[111],
                    Code = Convert.ToString(row[112]),
                    LocalName = Convert.ToString(row[113]),
                    EnglishName = Convert.ToString(row[114])
                };
                if (row[115] != null) item.Supplier = new CustomerSupplierVO
                {
                    Id = (Guid)row[115],
                    Code = Convert.ToString(row[116]),
                    LocalName = Convert.ToString(row[117]),
                    EnglishName = Convert.ToString(row[118])
                };
                if (row[119] != null) item.PurchaseTax = new TaxVO
                {
                    Id = (Guid)row[119],
                    Code = Convert.ToString(row[120]),
                    LocalName = Convert.ToString(row[121]),
                    EnglishName = Convert.ToString(row[122]),
                    PercentageTax = Convert.ToDecimal(row[123]),
                    TaxCategory = Convert.ToString(row[124])
                };
                if (row[125] != null) item.SaleTax = new TaxVO
                {
                    Id = (Guid)row[125],
                    Code = Convert.ToString(row[126]),
                    LocalName = Convert.ToString(row[127]),
                    EnglishName = Convert.ToString(row[128]),
                    PercentageTax = Convert.ToDecimal(row[129]),
                    TaxCategory = Convert.ToString(row[130])
                };
                if (row[131] != null) item.ItemGroup = new StoreVO
                {
                    Id = (Guid)row[131],
                    Code = Convert.ToString(row[132]),
                    LocalName = Convert.ToString(row[133]),
                    EnglishName = Convert.ToString(row[134]),
                    ServiceOption = (StoreVO.ServiceOptions)row[135]
                };
                if (row[136] != null) item.Color = new ItemAttributeVO
                {
                    Id = (Guid)row[136],
                    LocalName = Convert.ToString(row[137]),
                    EnglishName = Convert.ToString(row[138])
                };
                if (row[139] != null) item.ItemClass = new ItemAttributeVO
                {
                    Id = (Guid)row[139],
                    LocalName = Convert.ToString(row[140]),
                    EnglishName = Convert.ToString(row[141]),
                    IsManufacturing = Convert.ToBoolean(row[142]),
                    StockEffect = Convert.ToBoolean(row[143])
                };

                // Each add-on row is mapped with the item built here as its parent, so ItemParent
                // points to this instance rather than to a new id-only stub.
                if (addOns != null)
                {
                    foreach (var ol in addOns)
                    {
                        item.ItemAddOnList.Add(MapAddOn((object[])ol, item));
                    }
                }

                // Units are filled last, on the fully built item, the same way as in the other
                // single-item lookups.
                await LoadItemUnitsAsync(item);
                return item;
            }

            return null; // If no item was found
        }

        /// <summary>
        /// Maps an add-on row in the column order of addonQuery: 0–5 add-on scalars, 6–9 the add-on
        /// item, 10–12 the unit, 13 the parent id. Id and Kind are direct casts and must not be
        /// null.
        /// </summary>
        private AddOnsVO MapAddOn(object[] ol, ItemVO parent = null)
        {
            var addon = new AddOnsVO
            {
                Id = (Guid)ol[0],
                Quantity = Convert.ToDecimal(ol[1]),
                ItemPrice = Convert.ToDecimal(ol[2]),
                ItemPriceIncludeTax = Convert.ToDecimal(ol[3]),
                ItemSequence = Convert.ToInt32(ol[4]),
                Kind = (AddOnsVO.Kinds)ol[5]
            };

            if (ol[6] != null) addon.Item = new ItemVO
            {
                Id = (Guid)ol[6],
                Code = Convert.ToString(ol[7]),
                LocalName = Convert.ToString(ol[8]),
                EnglishName = Convert.ToString(ol[9])
            };
            if (ol[10] != null) addon.ItemUnit = new ItemAttributeVO
            {
                Id = (Guid)ol[10],
                LocalName = Convert.ToString(ol[11]),
                EnglishName = Convert.ToString(ol[12])
            };

            // A passed parent takes precedence over the row's parent id. The Length check lets
            // rows without column 13 go through, leaving ItemParent unset.
            if (parent != null)
            {
                // Use the current item itself as the parent reference
                addon.ItemParent = parent;
            }
            else if (ol.Length > 13 && ol[13] != null)
            {
                // Use the Id from the select as the parent reference
                addon.ItemParent = new ItemVO
                {
                    Id = (Guid)ol[13]
                };
            }

            return addon;
        }

        /// <summary>
        /// Loads one item with the ItemFetch joins and fills Units. Unlike GetBy(Guid), it does not
        /// load ItemBalances and uses a smaller fetch set.
        /// </summary>
        public async Task<ItemVO> GetItemById(Guid itemId)
        {
            string itemFetch = await ItemFetch();
            var result = await Session.CreateQuery($@"
			FROM ItemVO as item
            {itemFetch}
			WHERE
			item.Id = :itemId
			")
                .SetParameter("itemId", itemId)
                .SetMaxResults(1)
                .UniqueResultAsync<ItemVO>();

            if (result != null)
                await LoadItemUnitsAsync(result);


            return result;
        }

        /// <summary>
        /// Every result begins with AND and ends with the inactive-item test, so a filter only adds
        /// terms. For example, HasInternalSerial gives "AND item.IsSerialNumberActive = 1 AND
        /// (item.InActive = 0 OR item.InActive is NULL)". None, or a value not listed in the
        /// switch, yields only the inactive test. ManufacturingOnly refers to itemClass, so callers
        /// must join that alias.
        /// </summary>
        private async Task<string> getFilterCaluse(ItemVO.Filters filter)
        {
            string filterClause = string.Empty;
            switch (filter)
            {
                case ItemVO.Filters.None:
                    filterClause = string.Empty;
                    break;
                case ItemVO.Filters.ManufacturingOnly:
                    filterClause = "AND itemClass.IsManufacturing = 1 AND itemClass.IsManufacturing IS NOT NULL AND (item.InActive = 0 OR item.InActive is NULL)";
                    break;
                // Sale items are goods and sellable items; services and labour are the items of
                // service-centre groups; the serial filter keeps the items that carry serial numbers.
                case ItemVO.Filters.SaleItems:
                    filterClause = $"AND item.ItemGroup.ServiceOption IN ({(int)StoreVO.ServiceOptions.Goods}, {(int)StoreVO.ServiceOptions.Sellable}) ";
                    break;
                case ItemVO.Filters.Services:
                case ItemVO.Filters.Labor:
                    filterClause = $"AND item.ItemGroup.ServiceOption = {(int)StoreVO.ServiceOptions.ServiceCenter} ";
                    break;
                case ItemVO.Filters.HasInternalSerial:
                    filterClause = "AND item.IsSerialNumberActive = 1 ";
                    break;
            }
            filterClause += "AND (item.InActive = 0 OR item.InActive is NULL)";
            return filterClause;
        }

        /// <summary>
        /// Returns up to 50 items with the given Favorite value, ordered by Code.
        /// </summary>
        public async Task<IList<ItemVO>> GetFavoriteItemBy(ItemVO.Favorites favorite)
        {
            var result = await Session.CreateQuery(@"
			FROM ItemVO as item
			WHERE

			item.Favorite =: favorite

			Order BY item.Code ASC
			")
                .SetParameter("favorite", favorite)
                .SetMaxResults(50)
                .ListAsync<ItemVO>();
            return result;
        }

        /// <summary>
        /// Returns true when some other item already uses this code, meaning it is taken. The
        /// item's own row is excluded by id, so re-saving an unchanged code is allowed; with
        /// Guid.Empty every existing match counts.
        /// </summary>
        public async Task<bool> checkCode(Guid itemId, string itemCode)
        {
            var result = await Session.CreateQuery(@"
			SELECT COUNT(*) FROM ItemVO as item

            WHERE item.Code= :code
            AND item.Id <> :itemId
			")
                .SetParameter("code", itemCode)
                .SetParameter("itemId", itemId)
                .UniqueResultAsync<long>();

            if (result == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Same rule as checkCode, applied to Number: true means another item already holds this
        /// number.
        /// </summary>
        public async Task<bool> CheckNumber(Guid itemId, string itemNumber)
        {
            var result = await Session.CreateQuery(@"
			SELECT COUNT(*) FROM ItemVO as item

            WHERE item.Number= :itemNumber
            AND item.Id <> :itemId
			")
                .SetParameter("itemNumber", itemNumber)
                .SetParameter("itemId", itemId)
                .UniqueResultAsync<long>();

            if (result == 0)
            {
                return false;
            }

            return true;
        }

        public async Task<IList<ItemVO>> getAllStockItems()
        {
            // The WHERE test on itemClass drops items with no class despite the LEFT JOIN, because
            // a null StockEffect never equals true.
            var result = await Session.CreateQuery(@"
			FROM ItemVO as item
            LEFT JOIN FETCH item.Units
            LEFT JOIN FETCH item.StockAccount
            LEFT JOIN FETCH item.CostAccount
            LEFT JOIN FETCH item.Color
            LEFT JOIN FETCH item.Size
			LEFT JOIN FETCH item.ItemClass as itemClass
			WHERE

			itemClass.StockEffect = :stockEffect

			")
                .SetParameter("stockEffect", true)
                .ListAsync<ItemVO>();
            return result;
        }

        /// <summary>
        /// Returns a fixed fetch-join fragment for queries whose root alias is item. It is the
        /// fragment that defines the itemClass alias that filter clauses refer to.
        /// </summary>
        public async Task<string> ItemFetch()
        {
            return @"
            LEFT JOIN FETCH item.StockAccount
            LEFT JOIN FETCH item.CostAccount
            LEFT JOIN FETCH item.SaleAccount
            LEFT JOIN FETCH item.Color
            LEFT JOIN FETCH item.Size
            LEFT JOIN FETCH item.ItemClass as itemClass

            LEFT JOIN FETCH item.Store
            LEFT JOIN FETCH item.ItemGroup

            LEFT JOIN FETCH item.PurchaseTax
            LEFT JOIN FETCH item.SaleTax
            ";
        }

        /// <summary>
        /// Replaces item.Units with what ItemUnitDAO returns for the item; a null item is ignored.
        /// </summary>
        private async Task LoadItemUnitsAsync(ItemVO item)
        {
            if (item == null)
                return;


            item.Units = await new ItemUnitDAO().GetUnitsSelect(item);
        }

        public async Task<ItemVO> GetItemBybarcodeFormat(string barCodeFormat)
        {
            // An input shorter than the configured format length cannot hold a code prefix, so
            // null is returned without a query.
            if (barCodeFormat.Length < DataHelper.BarcodeFormatLength)
            {
                return null;
            }

            // Only the leading part is matched, exactly, against Code among items with
            // EnableBarcodeFormat set. With a length of 6, "2001234567890" would look up Code
            // "200123".
            barCodeFormat = barCodeFormat.Substring(0, DataHelper.BarcodeFormatLength);
            string itemFetch = await ItemFetch();
            var result = await Session.CreateQuery($@"
			FROM ItemVO as item
            {itemFetch}
			WHERE

			item.EnableBarcodeFormat =:enableBarcodeFormat
            AND
            (
            item.Code = :code1
            )
			")
                .SetParameter("code1", barCodeFormat)
                .SetParameter("enableBarcodeFormat", true)
                .SetCacheable(true)
                .SetMaxResults(1)
                .UniqueResultAsync<ItemVO>();

            if (result != null)
                await LoadItemUnitsAsync(result);

            return result;
        }

        /// <summary>
        /// Despite the name, ids are matched against itemGroup.Id. The result is scalar rows:
        /// identity, class names, balance and prices, the sale tax percentage, a unit count and
        /// group fields, in select order. A list holding only Guid.Empty is cleared here, which
        /// also empties the caller's list, and then means all groups.
        /// </summary>
        public async Task<IList> GetItemListBy(IList<Guid> ids, string unitBarCode)
        {
            if (ids.Count == 1 && ids[0] == Guid.Empty)
            {
                ids.Clear();
            }

            // An empty list is replaced by a single Guid.Empty so the IN list is never empty;
            // allItem = 1 then makes the group test pass for every group.
            var parameters = new List<(string Name, object Value)>
            {
                (Name: "ids", Value: ids.Count == 0 ? new[] { Guid.Empty } : ids),
             (Name: "allItem", Value: ids.Count == 0 ? 1 : 0)
            };
            string whereClause = string.Empty;
            if (!string.IsNullOrEmpty(unitBarCode))
            {
                // The unit barcode is a substring match over the item's units, for example "123"
                // finds "A1234".
                whereClause = " AND unit.BarCode LIKE :unitBarCode";
                parameters.Add((Name: "unitBarCode", Value: "%" + unitBarCode + "%"));
            }

            // The inner joins drop items that have no unit, class or group. They also yield one
            // row per unit, which DISTINCT collapses because no unit column is selected.
            string queryAsync = @$"
			SELECT DISTINCT item.Id,item.Code,item.Number,item.LocalName,item.EnglishName
            ,itemClass.LocalName,itemClass.EnglishName, item.TotalBalance, item.PurchasePrice
            , item.SalePrice , item.CostPrice, item.LastEntryPrice, item.AveragePrice, item.SpecialPrice
            , item.WholesalePrice, item.WholesalePriceHalf, item.CommissionPrice, item.SalePricePolicy
            , item.EnableBarcodeFormat , saleTax.PercentageTax
            ,(SELECT COUNT(itemUnit.Id) FROM ItemUnitVO as itemUnit WHERE itemUnit.Item.Id = item.Id)
            ,itemGroup.Code,itemGroup.LocalName,itemGroup.EnglishName,itemGroup.Type

			FROM ItemVO as item
            INNER JOIN item.Units as unit
            INNER JOIN item.ItemClass as itemClass
            INNER JOIN item.ItemGroup as itemGroup
            LEFT OUTER JOIN item.SaleTax as saleTax
			WHERE
			( itemGroup.Id IN (:ids) OR 1=: allItem)
            {await UserGroupClause()}
			{whereClause}
			Order BY itemGroup.Code,item.Code ASC
			";
            return await RunHQLAsync(queryAsync, parameters);
        }

        /// <summary>
        /// Get a list of items by list of item ids 
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public async Task<IList<ItemVO>> GetBy(IList<Guid> ids)
        {
            List<ItemVO> items = new List<ItemVO>();

            for (int count = 0; count < ids.Count; count += 2000)
            {
                var subset = await Session.CreateQuery(@"
			    FROM ItemVO as item

                left join fetch item.Store
                left join fetch item.ItemGroup
                left join fetch item.Color
                left join fetch item.Size
                left join fetch item.PurchaseAccount
                left join fetch item.PurchaseReturnAccount
                left join fetch item.SaleAccount
                left join fetch item.SaleReturnAccount
                left join fetch item.CostAccount
                left join fetch item.StockAccount
                left join fetch item.PurchaseTax
                left join fetch item.SaleTax

			    WHERE
			    item.Id IN (:ids)
			")
                    .SetParameterList("ids", ids.Skip(count).Take(2000).ToList())
                    .ListAsync<ItemVO>();

                //Add the items from this subset to the main list
                items.AddRange(subset);
            }

            return items;
        }

        /// <summary>
        /// Unlike GetBy(IList&lt;Guid&gt;), this sends all ids in one IN list and loads items
        /// without any fetch joins.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy(List<Guid> currentIds)
        {
            return await Session.CreateQuery($@"
            FROM ItemVO as item
            WHERE
            item.Id IN (:ids)
            ")
                .SetParameterList("ids", currentIds)
                .ListAsync<ItemVO>();
        }

        /// <summary>
        /// Walks the Parent chain from the item's group and returns the topmost ancestor. For group
        /// C under B under A it collects [B, A] and returns A. It returns null when the item has no
        /// group, or when its group has no parent; the group itself is never returned. The walk
        /// ends only when the chain reaches a group without a parent.
        /// </summary>
        public async Task<StoreVO> GetMainParent(ItemVO item)
        {
            if (item.ItemGroup == null)
            {
                return null;
            }
            Guid currentParentId = item.ItemGroup.Id;
            List<Guid> parentIds = new();
            while (currentParentId != Guid.Empty)
            {
                string query = $@"SELECT parent.Id
                FROM StoreVO as s
                Left Join s.Parent as parent
                WHERE s.Id = '{currentParentId}'";
                // A group without a parent yields Guid.Empty here, which ends the loop without
                // adding to the list.
                currentParentId = await Session.CreateQuery(query).UniqueResultAsync<Guid>();
                if (currentParentId != Guid.Empty)
                {
                    parentIds.Add(currentParentId);
                }
            }
            if (parentIds.Count == 0)
            {
                return null;
            }
            Guid mainParentId = parentIds.Last();
            StoreVO result = await Session.GetAsync<StoreVO>(mainParentId);
            return result;
        }

        /// <summary>
        /// Each entry is put into the select list as HQL text, so it must be a path on the alias
        /// item that yields a decimal, such as "item.SalePrice". Values are keyed by the same text
        /// in the same order. A repeated entry would make Add throw, and an empty list returns an
        /// empty dictionary without a query.
        /// </summary>
        public async Task<Dictionary<string, decimal>> GetAmounts(IList<string> priceProperties, ItemVO item)
        {
            if (priceProperties.Count == 0)
            {
                return new Dictionary<string, decimal>();
            }
            string priceStrings = string.Join(",", priceProperties);
            var result = await Session.CreateQuery(@"
			SELECT " + priceStrings + @"
			FROM ItemVO as item
			WHERE
			item.Id =:itemId
			")
                .SetParameter("itemId", item.Id)
                .ListAsync();
            Dictionary<string, decimal> values = new Dictionary<string, decimal>();
            int index = 0;
            foreach (object row in result)
            {
                // With a single selected column NHibernate returns plain values rather than
                // arrays, so each row is wrapped to be read the same way.
                object[] res = row as object[] ?? new[] { row };
                for (index = 0; index < res.Length; index++)
                {
                    values.Add(priceProperties[index], (decimal)res[index]);
                }
            }

            return values;
        }

        /// <summary>
        /// Sets AveragePrice only for items that have purchase invoice lines; the EXISTS test
        /// leaves the others untouched. It returns a fixed message.
        /// </summary>
        public async Task<string> CalculateAveragePrice()
        {
            // MainQuantity / Quantity is the unit factor, and price × CurrencyEquivalent / factor
            // is the price per main unit; lines are weighted by MainQuantity. Example: 2 boxes =
            // 24 pieces at 120 per box gives 10 per piece, weight 240; 10 pieces at 13 gives 130.
            // The average is 370 / 34 ≈ 10.88. NULLIF turns a zero Quantity or MainQuantity into a
            // null term, which SUM skips.
            string hqlQuery = @"
    UPDATE ItemVO item
    SET item.AveragePrice = (
        SELECT
            SUM(
                ii.MainQuantity *
                (
                    (ii.ItemPrice * ii.Invoice.CurrencyEquivalent)
                    / NULLIF(ii.MainQuantity / NULLIF(ii.Quantity, 0), 0)
                )
            )
            / SUM(ii.MainQuantity)
        FROM InvoiceItemVO ii
        WHERE ii.Item.Id = item.Id
          AND ii.Invoice.InvoiceProperty.InvoiceKind = :invoiceKind
    )
    WHERE EXISTS (
        SELECT 1
        FROM InvoiceItemVO ii
        WHERE ii.Item.Id = item.Id
          AND ii.Invoice.InvoiceProperty.InvoiceKind = :invoiceKind
    )";
            Session.CreateQuery(hqlQuery)
                .SetParameter("invoiceKind", InvoiceVO.Kinds.Purchase)
                .ExecuteUpdate();
            return "Average price calculation is done successfully";
        }

        /// <summary>
        /// className is inserted as the entity name. It must be a mapped entity whose instances are
        /// of type T; the lookup returns at most one row, or null.
        /// </summary>
        public async Task<T> getOneRecordById<T>(Guid id, string className) where T : AppBaseEntity
        {
            var result = await Session.CreateQuery($@"
                FROM {className} as entity
                WHERE
                    entity.Id = :id
                ")
                .SetMaxResults(1)
                .SetParameter("id", id)
                .UniqueResultAsync<T>();

            return result;
        }

        public async Task ItemCardBalanceRecalculation(Guid id, decimal balance)
        {
            // This is native SQL, so ItemVO and its columns here are database table and column
            // names rather than mapped properties. It writes TotalBalance for the one row with the
            // given id.
            await Session.CreateSQLQuery(@"
            UPDATE ItemVO
                SET TotalBalance = :balance
                WHERE Id = :id

                            ")
                .SetParameter("id", id)
                .SetParameter("balance", balance)
                .SetCacheable(true)
                .ExecuteUpdateAsync();
        }

        /// <summary>
        /// Returns every special offer whose ItemParent is the given item, with that parent fetched
        /// in the same query.
        /// </summary>
        public async Task<IList<ItemSpecialOfferVO>> GetSpecialOffersBy(Guid itemId)
        {
            return await Session.CreateQuery($@"
                FROM ItemSpecialOfferVO as specialOffer
                    LEFT JOIN FETCH specialOffer.ItemParent item
                WHERE
                    item.Id = :id
                ")
                            .SetParameter("id", itemId)
                            .ListAsync<ItemSpecialOfferVO>();
        }
        /// <summary>
        /// Returns true when the current user is linked to at least one of the given groups, not
        /// necessarily to all of them.
        /// </summary>
        public async Task<bool> UserHasPermissionForItemGroup(IList<Guid> groupIdList)
        {
            var result = await Session.CreateQuery(@"
                    SELECT Count(userItemGroup.Id)
                    FROM UserItemGroupVO as userItemGroup
                        LEFT JOIN userItemGroup.UserGroup user
                        LEFT JOIN userItemGroup.ItemGroup itemGroup    
                    WHERE
                        (user.Id = :userId AND itemGroup.Id IN(:groupIdList)) 
                           
                
            ")
                .SetParameter("userId", AppBaseEntity.Instance.UserCurrentStatic.Id)
                .SetParameterList("groupIdList", groupIdList)
                .SetMaxResults(1)
                .UniqueResultAsync<long>();

            return result > 0;
        }
        /// <summary>
        /// Returns the ids of every item group linked to the current user. The user id is bound as
        /// a parameter, and unlike GetItemGroupIds there is no catch around the query.
        /// </summary>
        public async Task<IList<Guid>> GetUserItemGroupIdList()
        {
            var result = await Session.CreateQuery(@"
                    SELECT itemGroup.Id
                    FROM UserItemGroupVO as userItemGroup
                        LEFT JOIN userItemGroup.UserGroup user
                        LEFT JOIN userItemGroup.ItemGroup itemGroup    
                    WHERE
                        user.Id = :userId
            ")
                .SetParameter("userId", AppBaseEntity.Instance.UserCurrentStatic.Id)
                .ListAsync<Guid>();

            return result;
        }

        /// <summary>
        /// Returns the visible QR entries under the item with this code, in SequenceOrder; the
        /// query matches GetItemQRBy(string).
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQRListBy(string itemCode)
        {
            var result = await Session.CreateQuery(@"
			FROM ItemQRVO as itemQR
            WHERE
            itemQR.IsShow =:isShow
            AND itemQR.ItemParent.Code= :itemCode
            ORDER BY itemQR.SequenceOrder
			")
                .SetParameter("isShow", true)
                .SetParameter("itemCode", itemCode)
                .SetCacheable(true)
                .ListAsync<ItemQRVO>();
            return result;
        }

        /// <summary>The items whose code or name matches the text, as GetItemsByCode finds them in every group.</summary>
        public Task<IList<ItemVO>> GetItemBy(string text) => GetItemsByCode(text, Guid.Empty);
    }
}
