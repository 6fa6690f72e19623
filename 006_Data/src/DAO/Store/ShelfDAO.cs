/*
 * Queries shelf allocations of items within stores through the inherited NHibernate session.
 * Shelves are StoreVO nodes nested under a parent node that sits under the store. ShelfQuantityVO
 * ties an item to a store, and its ShelfQuantityItemVO rows hold the quantity allocated to each
 * shelf. The methods count, sum or list those rows, either for one item and store or for a search
 * built from optional id lists, and test whether an item already has a ShelfQuantity in a store.
 * Most results are read-only projections returned as untyped row lists.
 */
using Data.Search.Store;
using Data.VO.Store;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataCommon;

namespace Data.DAO.Store
{
    public class ShelfDAO : RepositoryBase
    {
        /// <summary>
        /// Counts allocation rows for an item in a store. When hasAllocatedQuantity is true, only
        /// rows with a positive AllocatedQuantity are counted.
        /// </summary>
        public async Task<Int64> GetShelfCountBy(ItemVO item, StoreVO store, bool hasAllocatedQuantity = false)
        {

            var allocatedQuantityCondition = string.Empty;

            if (hasAllocatedQuantity)
            {
                // Only a fixed literal is appended to the HQL, and the ids stay bound as
                // parameters.
                allocatedQuantityCondition += " AND shelfQuantityItem.AllocatedQuantity > 0";
            }


            var count = await Session.CreateQuery(@"
                SELECT COUNT(shelf.Id)
                FROM ShelfQuantityItemVO as shelfQuantityItem
                    LEFT JOIN shelfQuantityItem.Shelf as shelf
                    LEFT JOIN shelfQuantityItem.ShelfQuantity as ShelfQuantity
                    LEFT JOIN ShelfQuantity.Store as store
                    LEFT JOIN ShelfQuantity.Item as item
                WHERE
                    item.Id = :itemId
                    AND store.Id = :storeId
                    " + allocatedQuantityCondition + @"
            ")
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store.Id)

            .SetReadOnly(true)

            .UniqueResultAsync<Int64?>();

            // The result is read as nullable, and GetValueOrDefault turns a null into 0.
            return count.GetValueOrDefault();
        }

        /// <summary>
        /// Returns shelves two levels below the store (shelf, then parent node, then store) whose
        /// Kind is Shelf and Type is Sub. Each row holds six shelf columns (Id, Code, LocalName,
        /// EnglishName, Kind, Type) followed by the same six for the parent.
        /// </summary>
        public async Task<IList> GetShelfListBy(StoreVO store)
        {
            return await Session.CreateQuery(@"
            SELECT
                shelf.Id, shelf.Code, shelf.LocalName, shelf.EnglishName
                ,shelf.Kind, shelf.Type
                ,shelfParent.Id, shelfParent.Code, shelfParent.LocalName, shelfParent.EnglishName
                ,shelfParent.Kind, shelfParent.Type
			FROM StoreVO as shelf
                LEFT JOIN shelf.Parent as shelfParent
                LEFT OUTER JOIN shelfParent.Parent as store
			WHERE 
                store.Id = :id
                AND shelf.Kind = :shelfKind
                AND shelf.Type = :shelfType
			")
          .SetParameter("id", store.Id)
          .SetParameter("shelfKind", StoreVO.Kinds.Shelf)
          .SetParameter("shelfType", StoreVO.NodeTypes.Sub)
          .ListAsync();
        }

        /// <summary>
        /// Loads one ShelfQuantity by Id, or null when none matches.
        /// </summary>
        public async Task<ShelfQuantityVO> GetShelfQuantityBy(Guid id)
        {
            return await Session.CreateQuery(@"
			FROM ShelfQuantityVO as shelfQuantity
			WHERE shelfQuantity.Id = :id
			")
            .SetParameter("id", id)
            .SetMaxResults(1)
            .UniqueResultAsync<ShelfQuantityVO>();
        }

        /// <summary>
        /// Builds the WHERE clause only from the id lists that are non-null and non-empty, joined
        /// with AND. If all three are empty, no WHERE is added and every allocation row is
        /// returned.
        /// </summary>
        public async Task<IList> GetShelfQuantityItemListBy(ShelfQuantitySH search)
        {
            var conditions = string.Empty;
            if (search.ItemIdList?.Count > 0)
            {
                conditions += "item.Id IN (:itemIdList) ";
            }

            if (search.ShelfIdList?.Count > 0)
            {
                conditions += (string.IsNullOrWhiteSpace(conditions) ? "" : " AND ") + "shelf.Id IN (:shelfIdList) ";
            }

            if (search.StoreIdList?.Count > 0)
            {
                conditions += (string.IsNullOrWhiteSpace(conditions) ? "" : " AND ") + "store.Id IN (:storeIdList) ";
            }

            // For example, item and store lists with ids give "WHERE item.Id IN (:itemIdList) AND
            // store.Id IN (:storeIdList)".
            if (!string.IsNullOrWhiteSpace(conditions))
            {
                conditions = "WHERE " + conditions;
            }

            // Each row has 29 columns in groups: allocation (2), ShelfQuantity (3), item (4),
            // store (7), shelf (6) and shelf parent (7). Callers index rows by this order.
            var queryBuilder = Session.CreateQuery(@"
			SELECT 
                shelfQuantityItem.Id,shelfQuantityItem.AllocatedQuantity,
                ShelfQuantity.Id, ShelfQuantity.Code,ShelfQuantity.Number,
                item.Id,item.Code,item.LocalName,item.EnglishName,
                store.Id,store.Code,store.LocalName,store.EnglishName,store.Type,store.Kind,store.ArgbColor,
                shelf.Id,shelf.Code,shelf.LocalName,shelf.EnglishName,shelf.Type,shelf.Kind,
                shelfParent.Id,shelfParent.Code,shelfParent.LocalName,shelfParent.EnglishName,shelfParent.Type,shelfParent.Kind,shelfParent.ArgbColor

			FROM ShelfQuantityItemVO as shelfQuantityItem
                LEFT JOIN shelfQuantityItem.ShelfQuantity as ShelfQuantity
                LEFT JOIN ShelfQuantity.Store as store
                LEFT JOIN ShelfQuantity.Item as item
                LEFT JOIN shelfQuantityItem.Shelf as shelf
                LEFT JOIN shelf.Parent as shelfParent
			 
                " + conditions + @"
             Order By item.Code,item.LocalName,item.EnglishName,shelf.LocalName,shelf.EnglishName,store.LocalName,store.EnglishName
			")

            .SetReadOnly(true);


            // List parameters are bound under exactly the conditions that added them to the text.
            // Binding a name absent from the HQL, or leaving a present one unbound, would make the
            // query fail.
            if (search.ItemIdList?.Count > 0)
            {
                queryBuilder.SetParameterList("itemIdList", search.ItemIdList);
            }
            if (search.ShelfIdList?.Count > 0)
            {
                queryBuilder.SetParameterList("shelfIdList", search.ShelfIdList);
            }
            if (search.StoreIdList?.Count > 0)
            {
                queryBuilder.SetParameterList("storeIdList", search.StoreIdList);
            }

            return await queryBuilder.ListAsync();



        }

        /// <summary>
        /// Lists the allocations of one item in one store as 15-column rows: allocation (2), shelf
        /// (6) and shelf parent (7), ordered by shelf name then store name.
        /// </summary>
        public async Task<IList> GetShelfQuantityItemListBy(ItemVO item, StoreVO store)
        {
            return await Session.CreateQuery(@"
            SELECT 
                shelfQuantityItem.Id,shelfQuantityItem.AllocatedQuantity,
                shelf.Id,shelf.Code,shelf.LocalName,shelf.EnglishName,shelf.Type,shelf.Kind,
                shelfParent.Id,shelfParent.Code,shelfParent.LocalName,shelfParent.EnglishName,shelfParent.Type,shelfParent.Kind,shelfParent.ArgbColor
            FROM ShelfQuantityItemVO as shelfQuantityItem
                LEFT JOIN shelfQuantityItem.ShelfQuantity as ShelfQuantity
                LEFT JOIN ShelfQuantity.Store as store
                LEFT JOIN ShelfQuantity.Item as item
                LEFT JOIN shelfQuantityItem.Shelf as shelf
                LEFT JOIN shelf.Parent as shelfParent
            WHERE
                item.Id = :itemId
                AND store.Id = :storeId

             Order By shelf.LocalName,shelf.EnglishName,store.LocalName,store.EnglishName
            ")
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store.Id)
            .SetReadOnly(true)

            .ListAsync();

        }

        /// <summary>
        /// Sums AllocatedQuantity over all shelves for an item in a store. SUM yields null when no
        /// rows match, so the result falls back to 0.
        /// </summary>
        public async Task<decimal> GetTotalShelfQuantityBy(ItemVO item, StoreVO store)
        {
            var shelfQuantity = await Session.CreateQuery(@"
            SELECT SUM(shelfQuantityItem.AllocatedQuantity)
            FROM ShelfQuantityItemVO as shelfQuantityItem
                LEFT JOIN shelfQuantityItem.ShelfQuantity as ShelfQuantity
                LEFT JOIN ShelfQuantity.Store as store
                LEFT JOIN ShelfQuantity.Item as item
            WHERE
                item.Id = :itemId
                AND store.Id = :storeId
            ")
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store.Id)
            .SetReadOnly(true)

            .SetMaxResults(1)
            .UniqueResultAsync<decimal?>();

            return shelfQuantity.GetValueOrDefault();
        }

        /// <summary>
        /// Reports whether another ShelfQuantity already exists for the same item and store.
        /// Excluding the entity's own Id lets a saved record be checked without matching itself.
        /// The entity's Item and Store must be set.
        /// </summary>
        public async Task<bool> IsShelfQuantityExist(ShelfQuantityVO shelfQuantity)
        {
            var exist = await Session.CreateQuery(@"
            SELECT 1

			FROM ShelfQuantityVO as shelfQuantity
                LEFT JOIN shelfQuantity.Store as store
                LEFT JOIN shelfQuantity.Item as item
			WHERE 
                item.Id = :itemId
                AND store.Id = :storeId
                AND shelfQuantity.Id <> :id
			")
            .SetParameter("itemId", shelfQuantity.Item.Id)
            .SetParameter("storeId", shelfQuantity.Store.Id)
            .SetParameter("id", shelfQuantity.Id)

            .SetMaxResults(1)
            .SetReadOnly(true)

            .UniqueResultAsync<int?>();

            // The query selects the constant 1, so any matching row gives a non-null value.
            return exist != null;
        }

        /// <summary>
        /// Same check by item and store. When id is null, any existing record counts; otherwise
        /// that record is excluded.
        /// </summary>
        public async Task<bool> IsShelfQuantityExist(ItemVO item, StoreVO store, Guid? id = null)
        {
            var conditions = string.Empty;
            if (id != null)
            {
                conditions = " AND shelfQuantity.Id <> :id";
            }



            var queryBuilder = Session.CreateQuery(@"
			SELECT 1

			FROM ShelfQuantityVO as shelfQuantity
                LEFT JOIN shelfQuantity.Store as store
                LEFT JOIN shelfQuantity.Item as item
			WHERE 
                item.Id = :itemId
                AND store.Id = :storeId
                " + conditions + @"
			")
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store.Id)

            .SetMaxResults(1)
            .SetReadOnly(true);

            // The :id parameter exists in the HQL only when its condition was appended, so it is
            // bound under the same test.
            if (id != null)
            {
                queryBuilder.SetParameter("id", id.Value);
            }

            var exist = await queryBuilder.UniqueResultAsync<int?>();

            return exist != null;
        }
    }
}
