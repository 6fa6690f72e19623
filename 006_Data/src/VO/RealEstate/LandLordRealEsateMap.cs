/*
 * Maps a landlord-estate pairing: its required landlord and real-estate links plus an indexed
 * IsShow flag.
 */
using System;
using System.Linq;
using Data.Mapping;

namespace Data.VO.RealEstate
{
    public class LandLordRealEsateMap : EntityWithIdMapping<LandlordRealEstateVO>
    {
        public LandLordRealEsateMap()
        {
            Map(e => e.IsShow).Index("LandLordRealEsate_IsShow");
            // The landlord loads lazily, while the real estate loads together with the row.
            References(x => x.Landlord, "Landlord").Not.Nullable().LazyLoad();
            References(x => x.RealEstate, "RealEstate").Not.Nullable().Not.LazyLoad();
        }
    }
}
