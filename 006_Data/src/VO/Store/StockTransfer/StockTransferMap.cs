/*
 * Maps the stock transfer entity to its table with FluentNHibernate: plain columns, references to
 * stores, accounts, branches, currency and voucher, and a list of transfer items. Every reference
 * loads eagerly. Only the voucher and the items cascade, so saving a transfer never writes the
 * other linked rows.
 */
using FluentNHibernate.Mapping;
using System;
using System.Linq;
using Data.VO.Accounts;
using Data.VO.Commons;
namespace Data.VO.Store.StockTransfer
{
    public class StockTransferMap : EntityBaseMapping<StockTransferVO>
    {
        public StockTransferMap()
        {
            Map(e => e.Code).Index("ItemTransferVO_Code");
            Map(e => e.Number);
            Map(e => e.TransferDate);
            Map(e => e.Note);
            Map(e => e.SpecialNumber);
            Map(e => e.BookNumber);
            Map(e => e.Document);
            Map(e => e.CurrencyEquivalent);
            Map(e => e.Total);
            Map(e => e.IsPost).Index("StockTransfer_Post");
            Map(e => e.IsWithVoucher);
            References(x => x.StoreFrom, "StoreFrom").Not.LazyLoad().Cascade.None();
            References(x => x.StoreTo, "StoreTo").Not.LazyLoad().Cascade.None();
            References(e => e.AccountDebit, "AccountDebit").Cascade.None().Not.LazyLoad();
            References(e => e.AccountCredit, "AccountCredit").Cascade.None().Not.LazyLoad();
            References(e => e.Branch, "Branch").Cascade.None().Not.LazyLoad().Index("Branch");
            References(e => e.ToBranch, "ToBranch").Cascade.None().Not.LazyLoad();
            References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
            // Saving or deleting a transfer also saves or deletes its voucher.
            References(e => e.Voucher, "Voucher").Cascade.All().Not.LazyLoad();
            References(e => e.StockTransferProperty, "StockTransferProperty").Cascade.None().Not.LazyLoad().Not.Nullable();
            References(e => e.CustomerSupplier, "CustomerSupplier").Cascade.None().Not.LazyLoad();
            // Inverse leaves the StockTransfer key column to each item's own mapping. Items
            // removed from the list are deleted. Subselect fetch loads the items of all loaded
            // transfers in one extra query.
            HasMany(e => e.TransferItems).KeyColumn("StockTransfer").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(256).Fetch.Subselect();
        }
    }
}
