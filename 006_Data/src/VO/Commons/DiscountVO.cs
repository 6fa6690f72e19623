using Data.Mapping;
using Data.VO.Store;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons;

/// <summary>
/// A named discount, an amount or a percentage, for a whole invoice or for the item groups it
/// lists; ApprovalNeeded asks for an authorised user before it applies.
/// </summary>
[Audited]
public class DiscountVO : AppBaseEntityWithCode
{
    public enum DiscountTypes { Invoice = 0, ForCategories }

    public virtual decimal Amount { get; set; }
    public virtual decimal Percentage { get; set; }
    public virtual DiscountTypes DiscountType { get; set; }
    public virtual bool ApprovalNeeded { get; set; }
    public virtual IList<DiscountItemGroupVO> DiscountItemGroups { get; set; } = new List<DiscountItemGroupVO>();
}

/// <summary>An item group a discount of kind ForCategories applies to.</summary>
public class DiscountItemGroupVO : AppBaseEntity
{
    public virtual DiscountVO Discount { get; set; }
    public virtual StoreVO ItemGroup { get; set; }
}

public class DiscountMap : EntityWithNameAndUserEditedCreatedDateMapping<DiscountVO>
{
    public DiscountMap()
    {
        Map(e => e.Code).Index("DiscountVO_Code");
        Map(e => e.Number);
        Map(e => e.Amount);
        Map(e => e.Percentage);
        Map(e => e.DiscountType);
        Map(e => e.ApprovalNeeded);
        HasMany(e => e.DiscountItemGroups).KeyColumn("Discount").Cascade.AllDeleteOrphan().Inverse().Not.LazyLoad();
    }
}

public class DiscountItemGroupMap : EntityWithIdMapping<DiscountItemGroupVO>
{
    public DiscountItemGroupMap()
    {
        References(e => e.Discount, "Discount").Not.Nullable();
        References(e => e.ItemGroup, "ItemGroup").Not.Nullable().Not.LazyLoad().Cascade.None();
    }
}
