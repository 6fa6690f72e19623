/*
 * Maps one row of menu rights. The row belongs either to a user (UserCurrent) or to a user type's
 * defaults (UserTypeMenu). The menu entry is fetched with the row.
 */
using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>What one user (or user type) may do on one menu entry.</summary>
    public class UserMenuVO : AppBaseEntity
    {
        public virtual UserVO UserCurrent { get; set; }
        public virtual UserTypeMenuVO UserTypeMenu { get; set; }
        public virtual MenuVO Menu { get; set; }
        public virtual bool IsShow { get; set; }
        /// <summary>Set, it gives every right below.</summary>
        public virtual bool AllowAll { get; set { field = value; if (value) AllowAdd = AllowEdit = AllowDelete = AllowPrint = AllowView = AllowTranslation = true; } }
        public virtual bool AllowAdd { get; set; }
        public virtual bool AllowEdit { get; set; }
        public virtual bool AllowDelete { get; set; }
        public virtual bool AllowPrint { get; set; }
        public virtual bool AllowView { get; set; }
        public virtual bool AllowTranslation { get; set; }
        /// <summary>Marks a row built in memory for the user's menu; not stored.</summary>
        public virtual int FetchUserMenu { get; set; }
    }

    public class UserMenuMap : EntityWithIdMapping<UserMenuVO>
    {
        public UserMenuMap()
        {
            Map(e => e.IsShow);
            // AllowAll has a column of its own beside the separate rights, so all seven flags are
            // stored.
            Map(e => e.AllowAll);
            Map(e => e.AllowAdd);
            Map(e => e.AllowEdit);
            Map(e => e.AllowDelete);
            Map(e => e.AllowPrint);
            Map(e => e.AllowView);
            Map(e => e.AllowTranslation);
            References(e => e.UserCurrent, "UserCurrent").Cascade.None();
            // This is the column that UserTypeMenuVO's inverse UserMenus list reads. Setting this
            // reference, not adding the row to that list, is what links the row to its type.
            References(e => e.UserTypeMenu, "UserTypeMenu").Cascade.None();
            References(e => e.Menu, "Menu").Cascade.None().Not.LazyLoad();
        }
    }
}
