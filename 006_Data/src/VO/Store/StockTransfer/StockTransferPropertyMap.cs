/*
 * Configures how StockTransferPropertyVO persists through Fluent NHibernate, building on
 * EntityWithNameMapping. It maps scalar settings columns and references to stores, accounts,
 * currency, branches and a customer or supplier, none of which cascade. Four child collections are
 * keyed on the StockTransferProperty column, each with its own loading and cascade rules.
 */
using Data.Mapping;
using Data.VO.Resources;

namespace Data.VO.Store.StockTransfer;

public class StockTransferPropertyMap : EntityWithNameMapping<StockTransferPropertyVO>
{
    public StockTransferPropertyMap()
    {
        // Non-strict read-write caching takes no locks, so a reader may see stale cached data just
        // after an update.
        Cache.NonStrictReadWrite();
        Map(e => e.Code).Index("StockTransferProperty_Code");
        Map(e => e.AutoNumber);
        Map(e => e.BookNumber);
        Map(e => e.SpecialNumber);
        Map(e => e.Document);
        Map(e => e.FormWidth);
        Map(e => e.FormHeight);
        Map(e => e.Note);
        Map(e => e.IsDefault);
        Map(e => e.IdNumber);
        // Maximum length keeps the stored value from being cut to the default column length.
        Map(e => e.ImageIco).Length(int.MaxValue);
        Map(e => e.PrintAfterSave);
        Map(e => e.PrintAfterSaveOnly);
        Map(e => e.IsWithVoucher);
        Map(e => e.PricePolicy);
        Map(e => e.AccountCreditHide);
        Map(e => e.AccountCreditLock);
        Map(e => e.AccountDebitHide);
        Map(e => e.AccountDebitLock);
        // Cascade.None means saving a property never saves or deletes the referenced stores.
        // Not.LazyLoad loads them together with the property.
        References(x => x.StoreFrom, "StoreFrom").Not.LazyLoad().Cascade.None();
        References(x => x.StoreTo, "StoreTo").Not.LazyLoad().Cascade.None();
        References(e => e.AccountDebit, "AccountDebit").Cascade.None().Not.LazyLoad();
        References(e => e.AccountCredit, "AccountCredit").Cascade.None().Not.LazyLoad();
        References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
        // Branch and ToBranch keep the default lazy loading, unlike the other references.
        References(e => e.Branch, "Branch").Cascade.None();
        References(e => e.ToBranch, "ToBranch").Cascade.None();
        References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None().Not.LazyLoad();
        // Inverse leaves the key column to the child side. AllDeleteOrphan deletes users removed
        // from the list. Extra-lazy loading lets count and contains checks query the database
        // without loading every item, and BatchSize loads these collections for up to 25 owners at
        // once.
        HasMany(e => e.PropertyUsers).KeyColumn("StockTransferProperty").Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable()
            .Not.KeyUpdate()
            .ExtraLazyLoad().Fetch.Select().BatchSize(25);
        // Grid rows are fetched by join in the same query that loads the property.
        HasMany(e => e.StockTransferPropertyGrids).KeyColumn("StockTransferProperty").Cascade.AllDeleteOrphan()
            .Inverse().Not.KeyNullable().Not.KeyUpdate().Not.LazyLoad().Fetch.Join();
        // This collection is not marked Inverse, so the key column is written from the property
        // side. It is loaded eagerly.
        HasMany(e => e.StoreListFrom).KeyColumn("StockTransferProperty").Not.LazyLoad().Cascade.AllDeleteOrphan()
                .Cascade.Merge();
        HasMany(e => e.StoreListTo).KeyColumn("StockTransferProperty").Not.LazyLoad().Cascade.AllDeleteOrphan()
                .Cascade.Merge();
    }
}
