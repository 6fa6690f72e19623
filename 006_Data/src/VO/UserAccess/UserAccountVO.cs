/*
 * Maps a user-to-account link as two foreign keys. The user column must be set, and the hidden
 * account is fetched with the row, not through a proxy.
 */
using Data.Mapping;
using Data.VO.Accounts;

namespace Data.VO.UserAccess
{
    /// <summary>An account hidden from a user.</summary>
    public class UserAccountVO : AppBaseEntity
    {
        public virtual UserVO UserCurrent { get; set; }
        public virtual AccountVO Account { get; set; }
    }

    public class UserAccountMap : EntityWithIdMapping<UserAccountVO>
    {
        public UserAccountMap()
        {
            References(e => e.UserCurrent, "UserCurrent").Not.Nullable();
            References(e => e.Account, "Account").Not.LazyLoad();
        }
    }
}
