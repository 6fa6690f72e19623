/*
 * Maps menu entries to rows whose Parent column points at another entry, so the whole menu is read
 * back as a tree through that self-reference.
 */
using System;
using Data.Mapping;

namespace Data.VO.UserAccess
{
    /// <summary>An entry of the desktop menu tree: a group, a form, a page or a report.</summary>
    public class MenuVO : AppBaseEntity
    {
        public enum MenuTypes { Group, Item, Page, Report }

        public virtual int Number { get; set; }
        public virtual MenuTypes MenuType { get; set; }
        public virtual string FormID { get; set; }
        /// <summary>
        /// These are plain nullable Guid columns rather than references, so loading a menu loads no
        /// entity for them.
        /// </summary>
        public virtual Guid? PropertyID { get; set; }
        public virtual Guid? ReportId { get; set; }
        public virtual MenuVO Parent { get; set; }
    }

    public class MenuMap : EntityWithNameMapping<MenuVO>
    {
        public MenuMap()
        {
            Map(e => e.Number);
            Map(e => e.MenuType);
            // Indexed so that looking up the entry of a given form is quick.
            Map(e => e.FormID).Index("Menu_FormID");
            Map(e => e.PropertyID);
            Map(e => e.ReportId);
            References(e => e.Parent, "Parent").Cascade.None();
        }
    }
}
