using System.Collections.Generic;
using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>The default menu rights of a user type, copied to each new user of that type.</summary>
    public class UserTypeMenuVO : AppBaseEntity
    {
        public virtual UserVO.UserTypes UserType { get; set; }
        public virtual IList<UserMenuVO> UserMenus { get; set; } = new List<UserMenuVO>();
    }

    public class UserTypeMenuMap : EntityWithNameMapping<UserTypeMenuVO>
    {
        public UserTypeMenuMap()
        {
            Map(e => e.UserType);
            HasMany(e => e.UserMenus).KeyColumn("UserTypeMenu").Inverse().Cascade.AllDeleteOrphan();
        }
    }
}
