/*
 * Maps each owner-to-seen-user link to a row holding two foreign keys to users, one row per pair.
 */
using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>A user whose follow-ups the owner user sees.</summary>
    public class FollowupUserVO : AppBaseEntity
    {
        public virtual UserVO OwnerUser { get; set; }
        public virtual UserVO SeenUser { get; set; }
    }

    public class FollowupUserMap : EntityWithIdMapping<FollowupUserVO>
    {
        public FollowupUserMap()
        {
            // A link row must name its owner. SeenUser may be null, and it is fetched when the row
            // loads rather than through a lazy proxy.
            References(e => e.OwnerUser, "OwnerUser").Not.Nullable();
            References(e => e.SeenUser, "SeenUser").Not.LazyLoad();
        }
    }
}
