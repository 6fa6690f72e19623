/*
 * Manages stores and shelf items. It creates stores of a given kind under an optional parent, and
 * saves, deletes and loads them by id. It lists main stores by code and kind, and it lists, loads
 * and saves shelf item quantities. Reads mostly go to StoreDAO, while writes and new-object
 * creation go to StoreBE.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Store;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.Search.Store;
using Data.VO.Store;

namespace FDM.Store
{
    public class StoreFDM : FDMBase
    {
        /// <summary>
        /// Only the search's Code is used, together with the separate Kind argument.
        /// </summary>
        async public Task<IList<StoreVO>> GetMainBy(Search search, StoreVO.Kinds Kind)
        {
            return await new StoreDAO().GetMainBy(search.Code, Kind);
        }

        async public Task<string> Delete(StoreVO store)
        {
            return await new StoreBE().Delete(store);
        }

        async public Task<string> Persist(StoreVO store)
        {
            return await new StoreBE().Persist(store);
        }

        /// <summary>
        /// parent is optional and defaults to null.
        /// </summary>
        async public Task<StoreVO> GetNewStore(StoreVO.Kinds kind, StoreVO parent = null)
        {
            return await new StoreBE().GetNewStore(kind, parent);
        }

        async public Task<StoreVO> GetBy(Guid id)
        {
            return await new StoreDAO().GetBy(id);

        }

        async public Task<IList<ShelfItemVO>> GetShelfQuantityListBy(ShelfQuantitySH search)
        {
            return await new StoreBE().GetShelfQuantityListBy(search);
        }

        /// <summary>
        /// Overload picked by argument type: a ShelfItemVO goes to StoreBE's shelf item Persist,
        /// not the store one.
        /// </summary>
        async public Task<string> Persist(ShelfItemVO shelfItem)
        {
            return await new StoreBE().Persist(shelfItem);
        }

        /// <summary>
        /// Loads a shelf item through StoreDAO's generic GetEntityById, typed as ShelfItemVO.
        /// </summary>
        async public Task<ShelfItemVO> getShelfItemBy(Guid id)
        {
            return await new StoreDAO().GetEntityById<ShelfItemVO>(id);
        }

        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
        }
    }
}
