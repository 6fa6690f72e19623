/*
 * Defines the audited item attribute entity, which is a colour, size, unit or item classification
 * chosen by Kind, together with its subscription, manufacturing and price-effect settings and its
 * Fluent NHibernate mapping. The Audited attribute makes NHibernate Envers keep a revision history
 * of changes to the entity. The map class decides which properties become columns, gives some of
 * them named indexes and turns on second-level caching. The nested enums name resource keys so
 * that each member can be shown with a localized description.
 */
using Data.Mapping;
using Data.VO.Commons;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
namespace Data.VO.Store
{
    [Audited]
    public class ItemAttributeVO : AppBaseEntity
    {

        /// <summary>
        /// Each property is virtual so that NHibernate can create lazy-loading proxies of this
        /// entity. A non-virtual public member would make proxy generation fail.
        /// </summary>
        public virtual int Code { get; set; }
        public virtual decimal ConversionRate { get; set; }
        public virtual string BarCode { get; set; }
        public virtual Kinds Kind { get; set; }
        public virtual string Note { get; set; }
        public virtual bool StockEffect { get; set; }
        public virtual bool IsManufacturing { get; set; }
        public virtual bool IsLiveManufacturing { get; set; }
        public virtual bool Subscription { get; set; }
        public virtual bool SubscriptionDateTime { get; set; }
        public virtual int SubscriptionDays { get; set; }
        public virtual string? ISOCode { get; set; }
        public virtual SubscriptionEffectKinds SubscriptionEffectKind { get; set; }
        public virtual ItemPriceEffectKinds ItemPriceEffectKind { get; set; }
        public virtual CommonVO.ToggleOption AutoManufacturing { get; set; }
        /// <summary>
        /// NHibernate creates instances through this parameterless constructor when it loads rows.
        /// </summary>
        public ItemAttributeVO()
        {

        }

        /// <summary>
        /// nameof ties each key to a member that exists on LocalResources, so renaming or removing
        /// a resource string breaks the build instead of the displayed text.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SubscriptionEffectKinds
        {

            [DescriptionResourceKey(nameof(LocalResources.AccountVO_CashFlows_None))]
            None = 0,
            [DescriptionResourceKey(nameof(LocalResources.SubscriptionEffectKinds_Count))]
            Count = 1,
            [DescriptionResourceKey(nameof(LocalResources.SubscriptionEffectKinds_Quantity))]
            Quantity = 2
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ItemPriceEffectKinds
        {

            [DescriptionResourceKey(nameof(LocalResources.AccountVO_CashFlows_None))]
            None = 0,
            [DescriptionResourceKey(nameof(LocalResources.IgnoreCalcCount))]
            IgnoreCalcCount = 1,
            [DescriptionResourceKey(nameof(LocalResources.IgnoreCalcQuantity))]
            IgnoreCalcQuantity = 2
        }

        /// <summary>
        /// Kind picks the sort of attribute a row describes. The numbers are set explicitly, so
        /// reordering the members does not change them.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey(nameof(LocalResources.Color))]
            Color = 0, // رنگ
            [DescriptionResourceKey(nameof(LocalResources.Size))]
            Size = 1, // سایز
            [DescriptionResourceKey(nameof(LocalResources.Unit))]
            Unit = 2, // واحد
            [DescriptionResourceKey(nameof(LocalResources.ItemClass))]
            ItemClass = 3 // طبفه بندی کالا
        }
    }

    public class ItemAttributeMap : EntityWithNameMapping<ItemAttributeVO>
    {

        public ItemAttributeMap()
        {
            // Non-strict read-write caching does not lock cache entries, so a concurrent update
            // can briefly leave a stale cached copy.
            Cache.NonStrictReadWrite();

            Map(e => e.Code);

            Map(x => x.Note);

            Map(x => x.Kind).Index("ItemAttributeVO_Kind");

            Map(x => x.StockEffect).Index("ItemAttributeVO_StockEffect");

            Map(x => x.SubscriptionEffectKind);
            
            Map(x => x.IsManufacturing).Index("ItemAttribute_IsManufacturing");
            
            Map(x => x.IsLiveManufacturing);
            
            Map(x => x.AutoManufacturing);
            
            Map(x => x.ISOCode);
            
            Map(x => x.Subscription);
            
            Map(x => x.SubscriptionDateTime);
            
            Map(x => x.SubscriptionDays);
            
            Map(x => x.ItemPriceEffectKind);


        }
    }
}
