/*
 * Pairs an item-group node of the store tree with a user; both links are required, and saving or
 * deleting a pairing never touches the linked group or user.
 */
using Data.Mapping;

namespace Data.VO.Store;

/// <summary>An item group a user may see and sell from.</summary>
public class UserItemGroupVO : AppBaseEntity
{
    public virtual StoreVO ItemGroup { get; set; }
    public virtual UserVO UserGroup { get; set; }
}

public class UserItemGroupMap : EntityWithIdMapping<UserItemGroupVO>
{
    public UserItemGroupMap()
    {
        // The item group is loaded with the row itself, not on first access.
        References(e => e.ItemGroup, "ItemGroup").Not.Nullable().Not.LazyLoad().Cascade.None();
        References(e => e.UserGroup, "UserGroup").Not.Nullable().Cascade.None();
    }
}
