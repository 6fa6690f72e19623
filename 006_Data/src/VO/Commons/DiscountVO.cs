using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Store;

namespace Data.VO.Commons
{
    /// <summary>A named discount by amount or percentage, on an invoice or on chosen item groups.</summary>
    public class DiscountVO : AppBaseEntityWithCode
    {
        public enum DiscountTypes { Invoice, ForCategories }

        public virtual decimal Amount { get; set; }
        public virtual decimal Percentage { get; set; }
        public virtual DiscountTypes DiscountType { get; set; }
        public virtual bool ApprovalNeeded { get; set; }
        public virtual IList<DiscountItemGroupVO> DiscountItemGroups { get; set; } = new List<DiscountItemGroupVO>();
    }

    public class DiscountMap : EntityWithNameAndUserEditedCreatedDateMapping<DiscountVO>
    {
        public DiscountMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.Amount);
            Map(e => e.Percentage);
            Map(e => e.DiscountType);
            Map(e => e.ApprovalNeeded);
            HasMany(e => e.DiscountItemGroups).KeyColumn("Discount").Inverse().Cascade.AllDeleteOrphan();
        }
    }

    /// <summary>An item group a discount applies to.</summary>
    public class DiscountItemGroupVO : AppBaseEntity
    {
        public virtual DiscountVO Discount { get; set; }
        public virtual StoreVO ItemGroup { get; set; }
    }

    public class DiscountItemGroupMap : EntityWithIdMapping<DiscountItemGroupVO>
    {
        public DiscountItemGroupMap()
        {
            References(e => e.Discount, "Discount").Not.Nullable();
            References(e => e.ItemGroup, "ItemGroup").Not.LazyLoad();
        }
    }
}
