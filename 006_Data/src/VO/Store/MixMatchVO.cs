using Data.Mapping;

namespace Data.VO.Store;

/// <summary>
/// A mix-and-match offer: buying the required items of the policy together sells them for
/// SetAmount, between FromDate and ToDate while active.
/// </summary>
public class MixMatchVO : AppBaseEntityWithCode
{
    public virtual bool IsActive { get; set; }
    public virtual DateTime? FromDate { get; set; }
    public virtual DateTime? ToDate { get; set; }
    public virtual int RequiredItemCount { get; set; }
    public virtual decimal SetAmount { get; set; }
    public virtual IList<MixMatchItemVO> PolicyItems { get; set; } = new List<MixMatchItemVO>();
}

public class MixMatchMap : EntityWithNameMapping<MixMatchVO>
{
    public MixMatchMap()
    {
        Map(e => e.Code).Index("MixMatchVO_Code");
        Map(e => e.Number);
        Map(e => e.IsActive);
        Map(e => e.FromDate);
        Map(e => e.ToDate);
        Map(e => e.RequiredItemCount);
        Map(e => e.SetAmount);
        HasMany(e => e.PolicyItems).KeyColumn("MixMatchPolicyId").Cascade.AllDeleteOrphan().Inverse().Not.LazyLoad();
    }
}
