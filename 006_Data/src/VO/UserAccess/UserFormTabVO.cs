/*
 * Maps one user's choice for one form tab to a row. The user column must be set, and IsShow holds
 * the choice.
 */
using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>Whether one user sees one form tab.</summary>
    public class UserFormTabVO : AppBaseEntity
    {
        public virtual UserVO UserForm { get; set; }
        public virtual FormTabItemVO FormTabItem { get; set; }
        public virtual bool IsShow { get; set; }
    }

    public class UserFormTabMap : EntityWithIdMapping<UserFormTabVO>
    {
        public UserFormTabMap()
        {
            Map(e => e.IsShow);
            References(e => e.UserForm, "UserForm").Not.Nullable();
            // Fetched with the row, so the tab's FormId and TabId can be read without a later
            // load.
            References(e => e.FormTabItem, "FormTabItem").Not.LazyLoad();
        }
    }
}
