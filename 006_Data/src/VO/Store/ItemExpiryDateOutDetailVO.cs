/*
 * Audited entity for one part of an outgoing expiry-date record. It states how much quantity was
 * taken from a specific incoming expiry batch and which invoice line that batch came from. Its
 * mapping requires all three references.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class ItemExpiryDateOutDetailVO : AppBaseEntity
    {
        public virtual decimal QuantityOut { get; set; }

        public virtual ItemExpiryDateOutVO ItemExpiryDateOut { get; set; }

        /// <summary>
        /// المدخلات الموجود منها هذا النوع
        /// </summary>
        public virtual ItemExpiryDateInVO ItemExpiryDateInSource { get; set; }
        public virtual InvoiceItemVO InvoiceItemSource { get; set; }
    }

    public class ItemExpiryDateOuDetailtMap : EntityWithIdMapping<ItemExpiryDateOutDetailVO>
    {
        public ItemExpiryDateOuDetailtMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.QuantityOut);

            References(x => x.ItemExpiryDateOut, "ItemExpiryDateOut").Index("ItemExpiryDateOut").Not.Nullable().Cascade.None();
            // The incoming batch is loaded eagerly and merged along with this row. Changing this
            // reference takes part in the optimistic version check.
            References(x => x.ItemExpiryDateInSource, "ItemExpiryDateInSource").Not.Nullable().Not.LazyLoad().Index("ItemExpiryDateInSource").Cascade.Merge().OptimisticLock().Update();
            References(x => x.InvoiceItemSource, "InvoiceItemSource").Not.Nullable().Cascade.None();
        }
    }
}
