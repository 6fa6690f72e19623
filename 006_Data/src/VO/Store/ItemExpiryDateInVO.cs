/*
 * Audited entity for a quantity of an item received with one expiry date. It is tied to the
 * invoice line that brought the quantity in. The remaining quantity is computed from the amount
 * received minus the amount sold. The item is not stored independently: it is read from the linked
 * invoice line.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class ItemExpiryDateInVO : AppBaseEntity
    {
        private decimal _quantitySold;
        private ItemVO _item;

        public virtual DateTime ExpiryDate { get; set; }
        public virtual decimal QuantityIn { get; set; } = 0;
        public virtual decimal QuantitySold
        {
            get { return _quantitySold; }
            set { _quantitySold = value; }
        }
        /// <summary>
        /// Not mapped, and worked out on each read. For example, 10 in and 4 sold gives 6. If more
        /// was sold than received, the result is negative.
        /// </summary>
        public virtual decimal QuantityLeft
        {
            get { return QuantityIn - QuantitySold; }
        }
        /// <summary>
        /// The getter always derives the item from InvoiceItem and ignores what was set. When
        /// NHibernate saves, the mapped Item column therefore follows the invoice line. The getter
        /// returns null when no line is attached.
        /// </summary>
        public virtual ItemVO Item
        {
            get { return InvoiceItem?.Item; }
            set { _item = value; }
        }

        /// <summary>
        ///  صنف الفاتورة
        /// </summary>
        public virtual InvoiceItemVO InvoiceItem { get; set; }
    }

    public class ItemExpiryDateMap : EntityWithIdMapping<ItemExpiryDateInVO>
    {
        public ItemExpiryDateMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ExpiryDate);
            Map(e => e.QuantityIn);
            Map(e => e.QuantitySold);

            References(x => x.Item, "Item").Not.Nullable().Cascade.None().Index("ItemExpiry");
            References(x => x.InvoiceItem, "InvoiceItem").Not.LazyLoad().Not.Nullable().Cascade.None();
        }
    }
}
