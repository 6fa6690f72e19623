using Data.VO.Store;

namespace Data.DAO.Store;

/// <summary>Reads the opening balances and limits of items per store.</summary>
public class ItemBalanceDAO : RepositoryBase
{
    public async Task<IList<ItemBalanceVO>> GetItemBalance(Guid itemId)
    {
        return await Session.CreateQuery(@"
            FROM ItemBalanceVO as itemBalance
            LEFT JOIN FETCH itemBalance.Store
            WHERE itemBalance.Item.Id = :itemId")
            .SetParameter("itemId", itemId)
            .ListAsync<ItemBalanceVO>();
    }

    public Task<IList<ItemBalanceVO>> GetItemBalancesByItemId(Guid itemId) => GetItemBalance(itemId);

    /// <summary>The item's balance row of the store, or null when the store has none.</summary>
    public async Task<ItemBalanceVO> GetItemBalanceByStore(StoreVO store, ItemVO item, bool readOnly)
    {
        return await Session.CreateQuery(@"
            FROM ItemBalanceVO as itemBalance
            WHERE itemBalance.Item.Id = :itemId AND itemBalance.Store.Id = :storeId")
            .SetParameter("itemId", item.Id)
            .SetParameter("storeId", store.Id)
            .SetReadOnly(readOnly)
            .SetMaxResults(1)
            .UniqueResultAsync<ItemBalanceVO>();
    }

    /// <summary>As GetItemBalanceByStore, but a store without a row gets a new, unsaved one.</summary>
    public async Task<ItemBalanceVO> GetItemBalanceByStoreSelect(StoreVO store, ItemVO item, bool readOnly)
    {
        return await GetItemBalanceByStore(store, item, readOnly) ?? new ItemBalanceVO { Store = store, Item = item };
    }
}
