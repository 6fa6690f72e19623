namespace Data.VO.Store;

/// <summary>An item of a mix-and-match policy and the quantity of it the offer needs.</summary>
public class MixMatchItemVO : AppBaseEntity
{
    public virtual decimal RequiredQuantity { get; set; }
    public virtual MixMatchVO Policy { get; set; }
    public virtual ItemVO Item { get; set; }
}
