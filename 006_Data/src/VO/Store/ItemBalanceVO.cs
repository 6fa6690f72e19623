/*
 * Audited entity that records, for one item in one store, a starting balance, a total price,
 * minimum and maximum quantities and a purchase date. It can optionally point to an invoice. The
 * mapping loads the store in the same query and loads the invoice lazily.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class ItemBalanceVO : AppBaseEntity
    {
        public virtual decimal FirstBalance { get; set; }
        public virtual decimal TotalPrice { get; set; }
        public virtual decimal QuantityMinimum { get; set; }
        public virtual decimal QuantityMaximum { get; set; }
        public virtual DateTime PurchaseDate { get; set; }

        /// <summary>
        /// الـمـخـزن
        /// </summary>
        public virtual StoreVO Store { get; set; }

        /// <summary>
        /// الـصـنـف
        /// </summary>
        public virtual ItemVO Item { get; set; }

        /// <summary>
        /// الـفـاتـورة
        /// </summary>
        public virtual InvoiceVO Invoice { get; set; }
    }

    public class ItemBalanceMap : EntityWithIdMapping<ItemBalanceVO>
    {
        public ItemBalanceMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.FirstBalance);
            Map(e => e.TotalPrice);
            Map(e => e.QuantityMinimum);
            Map(e => e.QuantityMaximum);
            Map(e => e.PurchaseDate);

            // The store is joined into the entity's own select. Cascade none means saving a
            // balance never writes changes to the store.
            References(x => x.Store, "Store").Cascade.None().Not.LazyLoad().Fetch.Join();
            References(x => x.Item, "Item").Cascade.None();
            // The invoice is loaded only on first access. Merging a balance also merges the
            // attached invoice's state.
            References(x => x.Invoice, "Invoice").LazyLoad().Cascade.Merge();
        }
    }
}
