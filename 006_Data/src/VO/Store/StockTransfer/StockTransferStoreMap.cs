/*
 * Maps StockTransferStoreVO with caching; the parent property link loads lazily, while both store
 * references load eagerly.
 */
using Data.Mapping;

namespace Data.VO.Store.StockTransfer;

public class StockTransferStoreMap : EntityWithIdMapping<StockTransferStoreVO>
{
    public StockTransferStoreMap()
    {
        Cache.NonStrictReadWrite();
        References(e => e.StockTransferProperty, "StockTransferProperty").LazyLoad();
        References(x => x.StoreFrom, "StoreFrom").Not.LazyLoad();
        References(x => x.StoreTo, "StoreTo").Not.LazyLoad();

    }
}
