using Data.Mapping;

namespace Data.VO.RealEstate
{
    /// <summary>The price of a unit for one rental period kind.</summary>
    public class RentPriceVO : AppBaseEntity
    {
        public enum RentalKinds
        {
            Daily, Weekly, Monthly, Quarterly, Semiannual, Yearly, YearlyNextYear,
            SemiAnnually, Annual, Annually
        }

        public virtual RealEstateUnitVO RealEstateUnit { get; set; }
        public virtual RentalKinds RentalKind { get; set; }
        public virtual decimal Price { get; set; }
    }

    public class RentPriceMap : EntityWithIdMapping<RentPriceVO>
    {
        public RentPriceMap()
        {
            Map(e => e.RentalKind);
            Map(e => e.Price);
            References(e => e.RealEstateUnit, "RealEstateUnit").Not.Nullable();
        }
    }
}
