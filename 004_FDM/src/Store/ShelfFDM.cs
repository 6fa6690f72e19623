/*
 * Shelf-level stock facade. Each instance creates one ShelfBE when it is built and routes balance
 * queries, shelf lists, new or persisted shelf quantities and transaction setup and allocation
 * through it. Deletion goes straight to ShelfDAO, and the store list comes from a store lookup
 * that returns Main-kind stores.
 */
using System;
using System.Collections.Generic;
using Business.Store;
using Data.DAO.Store;
using Data.VO.Store;
using System.Threading.Tasks;
using Data.DAO;
using Data.Search.Store;

namespace FDM.Store
{
    public class ShelfFDM:FDMBase
    {
        #region variables

        /// <summary>
        /// Created with each ShelfFDM and reused by every method except Delete and getStoreList.
        /// </summary>
        ShelfBE be=new ShelfBE();

        #endregion
        #region ShelfQuantity



        public async Task<string> Delete(ShelfQuantityVO shelfQuantity)
        {
            return await new ShelfDAO().DeleteAsync(shelfQuantity);

        }

        /// <summary>
        /// Takes the Item and Store from the shelf quantity; a null argument throws
        /// NullReferenceException before ShelfBE is reached.
        /// </summary>
        public async Task<decimal> GetItemBalanceBy(ShelfQuantityVO shelfQuantity)
        {
            return await be.GetItemBalanceBy(shelfQuantity.Item, shelfQuantity.Store);
        }

        /// <summary>
        /// Both balance methods return no value; they only hand the given store list, item or item
        /// list to ShelfBE.
        /// </summary>
        public async Task GetStoreListItemBalance(IList<StoreVO> storeList, ItemVO item)
        {
            await be.GetStoreListItemBalance(storeList, item);
        }
        public async Task GetItemListBalanceBy(IList<ShelfQuantityItemVO> shelfQuantityItemList)
        {
            await be.GetItemListBalanceBy(shelfQuantityItemList);
        }

        public async Task<ShelfQuantityVO> GetNewShelfQuantity()
        {
            return await be.GetNewShelfQuantity();
        }

        public async Task InitializeShelfTransaction(ShelfTransactionVO shelfTransaction)
        {
            await be.InitializeShelfTransaction(shelfTransaction);
        }

        #endregion


        public async Task<IList<StoreVO>> GetShelfListBy(StoreVO store)
        {
            return await be.GetShelfListBy(store);
        }
        public async Task<ShelfQuantityVO> GetShelfQuantityBy(Guid id)
        {
            return await be.GetShelfQuantityBy(id);
        }

        public async Task<IList<ShelfQuantityItemVO>> GetShelfQuantityListBy(ShelfQuantitySH search)
        {
            return await be.GetShelfQuantityItemListBy(search);
        }

        /// <summary>
        /// Asks for Main-kind stores with the second flag set to true.
        /// </summary>
        public async Task<IList<StoreVO>> getStoreList()
        {
            return await getStoreGroupBy(StoreVO.Kinds.Main, true);
        }

        public async Task<string> Persist(ShelfQuantityVO shelfQuantity)
        {
            return await be.Persist(shelfQuantity);
        }

        /// <summary>
        /// Synchronous, unlike the other members.
        /// </summary>
        public void AllocateShelfTransactionQuantities(ShelfTransactionVO shelfTransaction)
        {
            be.AllocateShelfTransactionQuantities(shelfTransaction);
        }
      
    }
}
