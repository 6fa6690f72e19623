using Data.VO.UserAccess;
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Store.Manufacturing;

/// <summary>A stage of manufacturing that raw materials of an item are used in.</summary>
public class ManufacturingStageVO : AppBaseEntityWithCode
{
    public virtual IList<PropertyUserVO> PropertyUsers { get; set; } = new List<PropertyUserVO>();
}

public class ManufacturingStageMap : EntityWithNameAndUserEditedMapping<ManufacturingStageVO>
{
    public ManufacturingStageMap()
    {
        Map(e => e.Code).Index("ManufacturingStage_Code");
        Map(e => e.Number);
        HasMany(e => e.PropertyUsers).KeyColumn("ManufacturingStage").Cascade.AllDeleteOrphan().Inverse();
    }
}
