/*
 * Audited entity that describes one field of an item's QR layout: a field id, whether it is shown,
 * its order, a digit count, where reading starts, and a pattern. It points to an optional parent
 * item. The mapping adds the name columns through its base mapping.
 */
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Store
{
    [Audited]
    public class ItemQRVO : AppBaseEntity
    {
        public virtual string FieldId { get; set; }
        public virtual bool IsShow { get; set; }
        public virtual int SequenceOrder { get; set; }
        public virtual int DigitsCount { get; set; }
        public virtual string StartReadingFrom { get; set; }
        public virtual string QRPattern { get; set; }

        public virtual ItemVO ItemParent { get; set; }
    }

    public class ItemQRMap : EntityWithNameMapping<ItemQRVO>
    {
        public ItemQRMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.FieldId);
            Map(e => e.IsShow);
            Map(e => e.SequenceOrder);
            Map(e => e.DigitsCount);
            Map(e => e.StartReadingFrom);
            Map(e => e.QRPattern);

            // The parent may be null. An index on the column supports looking up all QR fields for
            // one item.
            References(x => x.ItemParent, "ItemParent").Nullable().LazyLoad().Index("ItemQR_ItemParent").Fetch.Join();
        }
    }
}
