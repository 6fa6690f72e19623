/*
 * Maps a user-to-property link as two foreign keys, one row for each property a user may work
 * with.
 */
using Data.Mapping;
using Data.VO.RealEstate;

namespace Data.VO.UserAccess
{
    /// <summary>A property a user may work with.</summary>
    public class UserRealEsateVO : AppBaseEntity
    {
        public virtual UserVO UserRealEstate { get; set; }
        public virtual RealEstateVO RealEstate { get; set; }
    }

    public class UserRealEsateMap : EntityWithIdMapping<UserRealEsateVO>
    {
        public UserRealEsateMap()
        {
            // The user must be set, and the property is fetched with the row.
            References(e => e.UserRealEstate, "UserRealEstate").Not.Nullable();
            References(e => e.RealEstate, "RealEstate").Not.LazyLoad();
        }
    }
}
