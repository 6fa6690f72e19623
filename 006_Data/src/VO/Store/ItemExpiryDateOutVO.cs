/*
 * Audited entity for quantity leaving stock against one invoice line, split into detail rows that
 * each draw from an incoming expiry batch. The total is taken from the details when they are
 * loaded. The mapping persists that total and owns the detail collection.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class ItemExpiryDateOutVO : AppBaseEntity
    {
        private decimal _totalQuantityOut = 0;

        public virtual DateTime ExpiryDateOut { get; set; }

        /// <summary>
        /// Mapped, so the value saved is whatever the getter returns at flush time. With details of
        /// 3 and 2 it returns 5. An empty list gives 0. Only a null list falls back to the stored
        /// field, so a value set here is ignored while details exist.
        /// </summary>
        public virtual decimal TotalQuantityOut
        {
            get
            {
                if (ItemExpiryDateOutDetails != null)
                    return ItemExpiryDateOutDetails.Sum(o => o.QuantityOut);
                else
                    return _totalQuantityOut;
            }
            set
            {
                _totalQuantityOut = value;
            }
        }

        /// <summary>
        /// صنف الفاتورة
        /// </summary>
        public virtual InvoiceItemVO InvoiceItem { get; set; }

        /// <summary>
        /// المدخلات الموجود منها هذا النوع
        /// </summary>
        public virtual IList<ItemExpiryDateOutDetailVO> ItemExpiryDateOutDetails { get; set; }
    }

    public class ItemExpiryDateOutMap : EntityWithIdMapping<ItemExpiryDateOutVO>
    {
        public ItemExpiryDateOutMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ExpiryDateOut);
            Map(e => e.TotalQuantityOut);

            References(x => x.InvoiceItem, "InvoiceItem").Not.Nullable().Cascade.None();

            // This collection is inverse: the details' own ItemExpiryDateOut reference writes the
            // key. Details are loaded eagerly, 25 owners per batch.
            HasMany(x => x.ItemExpiryDateOutDetails).KeyColumn("ItemExpiryDateOut").Not
                .LazyLoad().Cascade.AllDeleteOrphan().Cascade.Merge().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
        }
    }
}
