/*
 * Keeps track of how much of an item's store balance is placed on each shelf, and splits a
 * transaction quantity across those shelves. Rows come back from `ShelfDAO` as positional
 * `object[]` arrays, which the methods map by hand into `ShelfQuantityVO`, `ShelfQuantityItemVO`
 * and `StoreVO` graphs. Balances come from invoice item movements rather than from the shelf
 * records. `Persist` runs `Validation` first, which trims and back-links the item list before the
 * DAO sees it. `InitializeShelfTransaction` loads the balance and shelf rows, then hands off to
 * `AllocateShelfTransactionQuantities` for a greedy fill in list order.
 */
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.DAO.Store;
using Data.Search.Store;
using Data.VO.Store;
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Threading.Tasks;


namespace Business.Store
{
    public class ShelfBE
    {
        /// <summary>
        /// Shared by every shelf call in this instance; balance lookups create their own
        /// `InvoiceItemMovementDAO` per call instead.
        /// </summary>
        private ShelfDAO dao = new ShelfDAO();

        /// <summary>
        /// Builds an unsaved header with DAO-issued code and number, and an empty item list so
        /// callers can add shelf rows directly.
        /// </summary>
        public async Task<ShelfQuantityVO> GetNewShelfQuantity()
        {
            ShelfQuantityVO shelfQuantity = new ShelfQuantityVO();
            shelfQuantity.Code = await dao.GetNextUniqueCode(shelfQuantity);
            // `Code` is already set on the object passed here, so the number lookup receives a
            // header that carries its code.
            shelfQuantity.Number = await dao.GetNextUniqueNumber(shelfQuantity);
            shelfQuantity.ShelfQuantityItemList = new List<ShelfQuantityItemVO>();
            return shelfQuantity;
        }

        /// <summary>
        /// Column order per row is Id, Code, LocalName, EnglishName, Kind, Type, then optionally
        /// the same six columns for the parent; Kind comes before Type here, unlike the shelf-item
        /// queries.
        /// </summary>
        public async Task<IList<StoreVO>> GetShelfListBy(StoreVO store)
        {
            var result = await dao.GetShelfListBy(store);
            IList<StoreVO> storeList = new List<StoreVO>();
            int j = 0;
            foreach (object[] row in result)
            {
                // The index restarts for each row because every column is read by position.
                j = 0;
                StoreVO st = new StoreVO();
                st.Id = (Guid)row[j++];
                st.Code = Convert.ToString(row[j++]);
                st.LocalName = Convert.ToString(row[j++]);
                st.EnglishName = Convert.ToString(row[j++]);
                st.Kind = (StoreVO.Kinds)row[j++];
                st.Type = (StoreVO.NodeTypes)row[j++];
                // A null in the seventh column means the shelf has no parent; `Parent` then stays
                // unset and the remaining columns are not read.
                if (row[j] != null)
                {
                    st.Parent = new StoreVO();
                    st.Parent.Id = (Guid)row[j++];
                    st.Parent.Code = Convert.ToString(row[j++]);
                    st.Parent.LocalName = Convert.ToString(row[j++]);
                    st.Parent.EnglishName = Convert.ToString(row[j++]);
                    st.Parent.Kind = (StoreVO.Kinds)row[j++];
                    st.Parent.Type = (StoreVO.NodeTypes)row[j++];
                }
                storeList.Add(st);
            }
            return storeList;
        }

        /// <summary>
        /// `Balance` is recomputed from current item movements rather than read from the stored
        /// record, so `Validation` checks allocations against the live balance.
        /// </summary>
        public async Task<ShelfQuantityVO> GetShelfQuantityBy(Guid id)
        {
            var shelfQuantity = await dao.GetShelfQuantityBy(id);
            shelfQuantity.Balance = await GetItemBalanceBy(shelfQuantity.Item, shelfQuantity.Store);
            return shelfQuantity;
        }

        public async Task<decimal> GetItemBalanceBy(ItemVO item, StoreVO store)
        {
            // A missing item or store yields 0 without a database call.
            if (item == null || store == null)
            {
                return 0;
            }
            return await new InvoiceItemMovementDAO().GetItemBalanceBy(item, store);
        }

        /// <summary>
        /// Fills `ItemBalance` on each store in place; nothing is returned.
        /// </summary>
        public async Task GetStoreListItemBalance(IList<StoreVO> storeList, ItemVO item)
        {
            if (item == null)
            {
                // With no item, every store's balance is set to null rather than 0, so it reads as
                // unknown instead of empty.
                storeList.Modify(x => x.ItemBalance = null);
            }
            else
            {
                foreach (var store in storeList)
                {
                    // One awaited query per store, run one after another.
                    store.ItemBalance = await new InvoiceItemMovementDAO().GetItemBalanceBy(item, store);
                }
            }
        }

        /// <summary>
        /// Column order is shelf item Id and AllocatedQuantity; header Id, Code, Number; item Id,
        /// Code, LocalName, EnglishName; store Id, Code, LocalName, EnglishName, Type, Kind,
        /// ArgbColor; shelf Id, Code, LocalName, EnglishName, Type, Kind; then seven optional
        /// parent columns.
        /// </summary>
        public async Task<IList<ShelfQuantityItemVO>> GetShelfQuantityItemListBy(ShelfQuantitySH search)
        {
            var result = await dao.GetShelfQuantityItemListBy(search);
            IList<ShelfQuantityItemVO> itemList = new List<ShelfQuantityItemVO>();
            int j = 0;
            foreach (object[] row in result)
            {
                j = 0;
                ShelfQuantityItemVO item = new ShelfQuantityItemVO();
                item.Id = (Guid)row[j++];
                item.AllocatedQuantity = Convert.ToDecimal(row[j++]);
                // Each row gets its own header object even when several rows carry the same header
                // Id; the grouping below links them.
                item.ShelfQuantity = new ShelfQuantityVO();
                item.ShelfQuantity.Id = (Guid)row[j++];
                item.ShelfQuantity.Code = Convert.ToString(row[j++]);
                item.ShelfQuantity.Number = Convert.ToInt32(row[j++]);
                item.ShelfQuantity.Item = new ItemVO();
                item.ShelfQuantity.Item.Id = (Guid)row[j++];
                item.ShelfQuantity.Item.Code = Convert.ToString(row[j++]);
                item.ShelfQuantity.Item.LocalName = Convert.ToString(row[j++]);
                item.ShelfQuantity.Item.EnglishName = Convert.ToString(row[j++]);
                item.ShelfQuantity.Store = new StoreVO();
                item.ShelfQuantity.Store.Id = (Guid)row[j++];
                item.ShelfQuantity.Store.Code = Convert.ToString(row[j++]);
                item.ShelfQuantity.Store.LocalName = Convert.ToString(row[j++]);
                item.ShelfQuantity.Store.EnglishName = Convert.ToString(row[j++]);
                item.ShelfQuantity.Store.Type = (StoreVO.NodeTypes)row[j++];
                item.ShelfQuantity.Store.Kind = (StoreVO.Kinds)row[j++];
                item.ShelfQuantity.Store.ArgbColor = Convert.ToInt32(row[j++]);
                item.Shelf = new StoreVO();
                item.Shelf.Id = (Guid)row[j++];
                item.Shelf.Code = Convert.ToString(row[j++]);
                item.Shelf.LocalName = Convert.ToString(row[j++]);
                item.Shelf.EnglishName = Convert.ToString(row[j++]);
                item.Shelf.Type = (StoreVO.NodeTypes)row[j++];
                item.Shelf.Kind = (StoreVO.Kinds)row[j++];
                // A null in the parent-Id column means the shelf has no parent, and its seven
                // parent columns are skipped.
                if (row[j] != null)
                {
                    item.Shelf.Parent = new StoreVO()
                    {
                        Id = (Guid)row[j++],
                        Code = Convert.ToString(row[j++]),
                        LocalName = Convert.ToString(row[j++]),
                        EnglishName = Convert.ToString(row[j++]),
                        Type = (StoreVO.NodeTypes)row[j++],
                        Kind = (StoreVO.Kinds)row[j++],
                        ArgbColor = Convert.ToInt32(row[j++])
                    };
                }
                else
                {
                    // Moves the index past the seven parent columns so `j` ends at the same
                    // position whether or not a parent was present.
                    j += 7;
                }
                itemList.Add(item);
            }
            if (itemList != null && itemList.Count > 0)
            {
                // Rows are grouped by header Id, and each header object in a group gets the same
                // list. For example, if rows A and B share header X and row C has header Y, then
                // both of A's and B's header objects point to one list [A, B], and C's header
                // points to [C].
                foreach (var groupByshelfQuantity in itemList
                    .Where(x => x?.ShelfQuantity != null)
                    .GroupBy(x => x.ShelfQuantity.Id))
                {
                    List<ShelfQuantityItemVO> shelfQuantityItemList = groupByshelfQuantity.ToList();
                    foreach (var item in shelfQuantityItemList)
                    {
                        item.ShelfQuantity.ShelfQuantityItemList = shelfQuantityItemList;
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// `Validation` throws `BEException` on any rule failure. It also changes `shelfQuantity`
        /// by replacing its item list and setting back-references, so the DAO persists the adjusted
        /// object.
        /// </summary>
        public async Task<string> Persist(ShelfQuantityVO shelfQuantity)
        {
            await Validation(shelfQuantity);
            return await dao.PersistAsync(shelfQuantity);
        }

        /// <summary>
        /// Checks run in this order: item and store are required, no existing record may clash,
        /// rows without a shelf are dropped, at least one row must remain, and the allocated total
        /// must not exceed `Balance`.
        /// </summary>
        private async Task Validation(ShelfQuantityVO shelfQuantity)
        {
            if (shelfQuantity.Item == null)
            {
                throw new BEException("Item", BEException.MessageNumber.FieldIsRequired);
            }
            if (shelfQuantity.Store == null)
            {
                throw new BEException("Item", BEException.MessageNumber.FieldIsRequired);
            }
            // This duplicate check queries the database, so it runs only after both required
            // references are known to be present.
            if (await dao.IsShelfQuantityExist(shelfQuantity))
            {
                throw new BEException("shelfQuantity", BEException.MessageNumber.ItemOrStoreAlreadyExist);
            }
            // Replaces the caller's list with a new filtered one, so references to the old list no
            // longer match the object.
            shelfQuantity.ShelfQuantityItemList = shelfQuantity.ShelfQuantityItemList.Where(x => x.Shelf != null).ToList();
            if (shelfQuantity.ShelfQuantityItemList is { Count: > 0 })
            {
                // Equality is allowed. With a `Balance` of 10, allocations of 4 and 6 pass, while
                // 4 and 7 sum to 11 and throw.
                if(shelfQuantity.ShelfQuantityItemList.Sum(x => x.AllocatedQuantity) > shelfQuantity.Balance)
                {
                    throw new BEException("Total quantity in all shelf", BEException.MessageNumber.QuantityExceedsAvailable);
                }
                foreach (var item in shelfQuantity.ShelfQuantityItemList)
                {
                    // Points each row back to the header being saved, so every row refers to this
                    // instance.
                    item.ShelfQuantity = shelfQuantity;
                }
            }
            else
            {
                throw new BEException("shelf", BEException.MessageNumber.FieldIsRequired);
            }
        }

        /// <summary>
        /// Batch form of the balance lookup: one query for all distinct item and store Ids, then
        /// each row's header `Balance` is set from an (itemId, storeId) dictionary.
        /// </summary>
        public async Task GetItemListBalanceBy(IList<ShelfQuantityItemVO> shelfQuantityItemList)
        {
            if (shelfQuantityItemList is { Count: > 0 })
            {
                var itemIdList = shelfQuantityItemList
                    .Where(x => x?.ShelfQuantity?.Item != null && x.ShelfQuantity.Item.Id != Guid.Empty)
                    .Select(x => x.ShelfQuantity.Item.Id)
                    .Distinct()
                    .ToList();

                var storeIdList = shelfQuantityItemList
                    .Where(x => x?.ShelfQuantity?.Store != null && x.ShelfQuantity.Store.Id != Guid.Empty)
                    .Select(x => x.ShelfQuantity.Store.Id)
                    .Distinct()
                    .ToList();

                // When no usable item Id or store Id exists, the method returns early and leaves
                // every `Balance` unchanged.
                if (itemIdList.Count == 0 || storeIdList.Count == 0)
                {
                    return;
                }
                // The query receives separate item and store Id lists, so its results are matched
                // back by exact pair. Only the first entry returned for each pair is kept, so the
                // order of the returned rows decides which `BalanceAfter` is used.
                var latestBalances = (await new InvoiceItemMovementBE().GetItemListBalanceBy(itemIdList, storeIdList))
                    .Where(x=>  x?.Item != null && x.Item.Id != Guid.Empty
                            &&  x.Store != null && x.Store.Id != Guid.Empty)
                    .GroupBy(x => (x.Item.Id, x.Store.Id))
                    .ToDictionary(
                        g => g.Key,
                        g => g.First().BalanceAfter
                    );

                foreach (var row in shelfQuantityItemList)
                {
                    Guid itemId = row?.ShelfQuantity?.Item?.Id ?? Guid.Empty;
                    Guid storeId = row?.ShelfQuantity?.Store?.Id ?? Guid.Empty;

                    // Rows without a usable item or store Id are left untouched rather than set to
                    // 0.
                    if (itemId != Guid.Empty && storeId != Guid.Empty)
                    {
                        if (latestBalances.TryGetValue((itemId, storeId), out decimal balanceAfter))
                        {
                            row.ShelfQuantity.Balance = balanceAfter;
                        }
                        else
                        {
                            // A pair missing from the results has no movements, so its balance is
                            // 0.
                            row.ShelfQuantity.Balance = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the movement balance only when a shelf-quantity record exists for the pair;
        /// otherwise, or when either argument is null, it returns 0.
        /// </summary>
        public async Task<decimal> GetItemShelfQuantityBalanceBy(ItemVO item, StoreVO store)
        {
            if (item == null || store == null)
            {
                return 0;
            }
            if(await dao.IsShelfQuantityExist(item, store))
            {
                return await GetItemBalanceBy(item, store);
            }
            else
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Convenience overload that builds the transaction from its parts and then runs the full
        /// initialization.
        /// </summary>
        public async Task<ShelfTransactionVO> InitializeShelfTransaction(ItemVO item, StoreVO store, decimal quantity)
        {
            ShelfTransactionVO shelfTransaction = new ShelfTransactionVO();
            shelfTransaction.Item = item;
            shelfTransaction.Store = store;
            shelfTransaction.Quantity = quantity;
            await InitializeShelfTransaction(shelfTransaction);
            return shelfTransaction;
        }

        /// <summary>
        /// Shelves are listed in the order the DAO returns them, and that order sets which shelves
        /// fill first. Each shelf's `AllocatedQuantity` becomes its `AvailableQuantity`.
        /// </summary>
        public async Task InitializeShelfTransaction(ShelfTransactionVO shelfTransaction)
        {
            shelfTransaction.Balance = await GetItemBalanceBy(shelfTransaction.Item, shelfTransaction.Store);
            var shelfQuantityItemList = await GetShelfQuantityItemListBy(shelfTransaction.Item, shelfTransaction.Store);
            shelfTransaction.ShelfTransactionItemList = shelfQuantityItemList.Select(x => new ShelfTransactionItemVO
            {
                Shelf = x.Shelf,
                AvailableQuantity = x.AllocatedQuantity,
                Quantity = 0
            }).ToList();
            AllocateShelfTransactionQuantities(shelfTransaction);
        }

        /// <summary>
        /// Fills shelves greedily in list order. With a `Quantity` of 10 and shelves holding 4, 3
        /// and 5, the result is 4, 3, 3 with 0 unallocated. With a `Quantity` of 12 and shelves
        /// holding 4 and 3, the result is 4, 3 with 5 unallocated.
        /// </summary>
        public void AllocateShelfTransactionQuantities(ShelfTransactionVO shelfTransaction)
        {
            if (shelfTransaction == null)
            {
                throw new ArgumentNullException(nameof(shelfTransaction));
            }

            // With no shelves, the whole quantity is reported as unallocated, copied as-is without
            // clamping.
            if (shelfTransaction.ShelfTransactionItemList is not { Count: > 0 })
            {
                shelfTransaction.UnallocatedQuantity = shelfTransaction.Quantity;
                return;
            }

            // The loop below stops at the first item once nothing remains, so later items never
            // reach its reset; zeroing them all here prevents stale quantities from a previous
            // run.
            shelfTransaction.ShelfTransactionItemList.Modify(x => x.Quantity = 0);

            // A negative `Quantity` is treated as 0, so nothing is allocated.
            decimal remainingToAllocate = Math.Max(0, shelfTransaction.Quantity);

            foreach (var item in shelfTransaction.ShelfTransactionItemList)
            {
                item.Quantity = 0;
                if (remainingToAllocate <= 0)
                {
                    break;
                }

                // A negative availability counts as 0, so that shelf takes nothing.
                decimal available = Math.Max(0, item.AvailableQuantity);
                decimal allocate = Math.Min(available, remainingToAllocate);

                item.Quantity = allocate;
                remainingToAllocate -= allocate;
            }
            decimal allocatedAfterLoop = shelfTransaction.ShelfTransactionItemList.Sum(x => x.Quantity);
            // Any excess is trimmed from the last shelf backward, so earlier shelves keep their
            // share.
            if (allocatedAfterLoop > shelfTransaction.Quantity)
            {
                decimal excess = allocatedAfterLoop - shelfTransaction.Quantity;

                for (int i = shelfTransaction.ShelfTransactionItemList.Count - 1; i >= 0 && excess > 0; i--)
                {
                    var item = shelfTransaction.ShelfTransactionItemList[i];
                    decimal reduction = Math.Min(item.Quantity, excess);
                    item.Quantity -= reduction;
                    excess -= reduction;
                }
            }
            decimal totalAllocated = shelfTransaction.ShelfTransactionItemList.Sum(x => x.Quantity);
            // Clamped at 0, so a negative `Quantity` reports 0 unallocated here.
            shelfTransaction.UnallocatedQuantity = Math.Max(0, shelfTransaction.Quantity - totalAllocated);
        }

        /// <summary>
        /// The column layout differs from the search overload: there are no header, item or store
        /// columns, and a parent is always built. Each row must therefore carry all seven parent
        /// columns, starting with a non-null `Guid`.
        /// </summary>
        public async Task<IList<ShelfQuantityItemVO>> GetShelfQuantityItemListBy(ItemVO item, StoreVO store)
        {
            var result = await dao.GetShelfQuantityItemListBy(item,store);
            IList<ShelfQuantityItemVO> itemList = new List<ShelfQuantityItemVO>();
            int j = 0;
            foreach (object[] row in result)
            {
                j = 0;
                ShelfQuantityItemVO shelfQuantityItem = new ShelfQuantityItemVO();
                shelfQuantityItem.Id = (Guid)row[j++];
                shelfQuantityItem.AllocatedQuantity = Convert.ToDecimal(row[j++]);
                shelfQuantityItem.Shelf = new StoreVO();
                shelfQuantityItem.Shelf.Id = (Guid)row[j++];
                shelfQuantityItem.Shelf.Code = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.LocalName = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.EnglishName = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.Type = (StoreVO.NodeTypes)row[j++];
                shelfQuantityItem.Shelf.Kind = (StoreVO.Kinds)row[j++];
                shelfQuantityItem.Shelf.Parent = new StoreVO();
                shelfQuantityItem.Shelf.Parent.Id = (Guid)row[j++];
                shelfQuantityItem.Shelf.Parent.Code = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.Parent.LocalName = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.Parent.EnglishName = Convert.ToString(row[j++]);
                shelfQuantityItem.Shelf.Parent.Type = (StoreVO.NodeTypes)row[j++];
                shelfQuantityItem.Shelf.Parent.Kind = (StoreVO.Kinds)row[j++];
                shelfQuantityItem.Shelf.Parent.ArgbColor = Convert.ToInt32(row[j++]);
                itemList.Add(shelfQuantityItem);
            }
            return itemList;
        }

        /// <summary>
        /// A missing item or store yields 0 without a database call.
        /// </summary>
        public async Task<decimal> GetTotalShelfQuantityBy(ItemVO item, StoreVO store)
        {
            if(item == null || store == null)
            {
                return 0;
            }
            return await dao.GetTotalShelfQuantityBy(item, store);
        }

        /// <summary>
        /// Unlike the other lookups, missing arguments throw `BEException` here instead of
        /// returning 0.
        /// </summary>
        public async Task<long> GetShelfCountBy(ItemVO item, StoreVO store)
        {
            if (item == null || store == null)
            {
                throw new BEException("item and store", BEException.MessageNumber.FieldIsRequired);
            }
            return await dao.GetShelfCountBy(item, store, true);
        }
    }
}
