using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.RealEstate
{
    /// <summary>A feature (a classification) that a unit has.</summary>
    public class UnitFeatureVO : AppBaseEntity
    {
        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual ClassificationVO UnitFeature { get; set; }
        /// <summary>Whether the unit has the feature; every feature is listed, the selected ones are the unit's.</summary>
        public virtual bool IsSelected { get; set; }
        public virtual string Description { get; set; }
        public virtual decimal Quantity { get; set; }
    }

    public class UnitFeatureMap : EntityWithIdMapping<UnitFeatureVO>
    {
        public UnitFeatureMap()
        {
            References(e => e.RealEstateUnit, "RealEstateUnit").Not.Nullable();
            References(e => e.UnitFeature, "UnitFeature").Cascade.None();
            Map(e => e.IsSelected);
            Map(e => e.Description);
            Map(e => e.Quantity);
        }
    }
}
