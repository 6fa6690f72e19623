/*
 * Audited entity for a special offer between two items. It holds a discount text, a discounted
 * amount, a quantity, and a sale price with a kind that says whether that price applies. The
 * mapping requires both items and loads them in the same query as the offer.
 */
using Data.Mapping;
using Data.VO.Resources;
using NHibernate.Envers.Configuration.Attributes;
using System.Xml.Serialization;

namespace Data.VO.Store
{
    /// <summary>
    /// عرض الأسعار الخاصة
    /// </summary>
    [Audited]
    public class ItemSpecialOfferVO : AppBaseEntity
    {
        /// <summary>
        /// Display labels come from LocalResources. A new offer starts as None with SalePrice 0.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SalePriceKinds
        {
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_None")]
            None,
            [DescriptionResourceKey("RealEstateVO_ManagementRevenueKinds_Amount")]
            Amount,
        }

        /// <summary>
        /// Stored as free text, separately from the decimal DiscountedMoney. Nothing here parses
        /// it.
        /// </summary>
        public virtual string Discount { get; set; }
        public virtual decimal DiscountedMoney { get; set; }
        public virtual decimal Quantity { get; set; }
        public virtual decimal SalePrice { get; set; } = 0;
        public virtual SalePriceKinds SalePriceKind { get; set; } = SalePriceKinds.None;

        /// <summary>
        /// الصنف المسبب
        /// </summary>
        public virtual ItemVO ItemParent { get; set; }

        /// <summary>
        /// الصنف الـمـسـتـفـيد
        /// </summary>
        public virtual ItemVO ItemSpecial { get; set; }
    }

    public class ItemSpecialOfferMap : EntityWithIdMapping<ItemSpecialOfferVO>
    {
        public ItemSpecialOfferMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.Discount);
            Map(e => e.DiscountedMoney);
            Map(e => e.Quantity);
            Map(e => e.SalePrice);
            Map(e => e.SalePriceKind);

            // Both item references are non-nullable, so both must be set before saving. Each is
            // joined into the offer's select, so reading an offer always brings the two items with
            // it.
            References(x => x.ItemParent, "ItemParent").Not.Nullable().Not.LazyLoad().Fetch.Join();
            References(x => x.ItemSpecial, "ItemSpecial").Not.Nullable().Not.LazyLoad().Fetch.Join();
        }
    }
}
