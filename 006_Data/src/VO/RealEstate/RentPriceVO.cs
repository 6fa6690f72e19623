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
        public virtual string RentalKindDescription => DAO.Commons.DataHelper.GetDescriptionResource(RentalKind);
        public virtual decimal Price { get; set; }
        /// <summary>The lowest and highest rent the unit may be let for under this rental kind.</summary>
        public virtual decimal MinPrice { get; set; }
        public virtual decimal MaxPrice { get; set; }
    }

    public class RentPriceMap : EntityWithIdMapping<RentPriceVO>
    {
        public RentPriceMap()
        {
            Map(e => e.RentalKind);
            Map(e => e.Price);
            Map(e => e.MinPrice).Not.Nullable().Default("0");
            Map(e => e.MaxPrice).Not.Nullable().Default("0");
            References(e => e.RealEstateUnit, "RealEstateUnit").Not.Nullable();
        }
    }
}
