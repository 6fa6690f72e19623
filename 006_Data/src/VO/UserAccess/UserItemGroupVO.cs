using Data.Mapping;
using Data.VO.Store;

namespace Data.VO.UserAccess
{
    /// <summary>An item group a user may work with.</summary>
    public class UserItemGroupVO : AppBaseEntity
    {
        public virtual UserVO UserGroup { get; set; }
        public virtual InvoiceItemGroupVO ItemGroup { get; set; }
    }

    public class UserItemGroupMap : EntityWithIdMapping<UserItemGroupVO>
    {
        public UserItemGroupMap()
        {
            References(e => e.UserGroup, "UserGroup").Not.Nullable();
            References(e => e.ItemGroup, "ItemGroup").Not.LazyLoad();
        }
    }
}
