/*
 * Maps a lease request's code, number, tenant contact details, rental kind and date range. Its
 * real-estate unit link is optional, loads eagerly and is never cascaded.
 */
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LeaseRequestMap : EntityWithIdMapping<LeaseRequestVO>
    {
        public LeaseRequestMap()
        {
            Map(x => x.Code);
            Map(x => x.Number);
            Map(x => x.TenantName);
            Map(x => x.TenantCellPhone);
            Map(x => x.TenantEmail);
            Map(x => x.RentalKind);
            Map(x => x.StartDate);
            Map(x => x.EndDate);
            References(x => x.RealEstateUnit, "RealEstateUnit").Cascade.None().Not.LazyLoad();
        }
    }
}
