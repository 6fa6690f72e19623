using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.RealEstate
{
    /// <summary>A feature (a classification) that a unit has.</summary>
    public class UnitFeatureVO : AppBaseEntity
    {
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual ClassificationVO UnitFeature { get; set; }
    }

    public class UnitFeatureMap : EntityWithIdMapping<UnitFeatureVO>
    {
        public UnitFeatureMap()
        {
            References(e => e.RealEstateUnit, "RealEstateUnit").Not.Nullable();
            References(e => e.UnitFeature, "UnitFeature").Cascade.None();
        }
    }
}
