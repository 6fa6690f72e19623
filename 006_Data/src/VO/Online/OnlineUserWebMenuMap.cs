/*
 * Maps OnlineUserWebMenuVO to a table row that links one online user to one web menu and stores
 * its show and allow flags as columns.
 */
using System;
using Data.Mapping;

namespace Data.VO.Online
{
    public class OnlineUserWebMenuMap : EntityWithNameMapping<OnlineUserWebMenuVO>
    {
        public OnlineUserWebMenuMap()
        {
            // OnlineUserDAO queries these rows as UserWebMenuVO.
            ImportType<OnlineUserWebMenuVO>().As("UserWebMenuVO");
            Map(e => e.IsShow).Index("UserMenu_IsShow"); 
            Map(e => e.AllowAll);
            Map(e => e.AllowAdd); 
            Map(e => e.AllowDelete); 
            Map(e => e.AllowEdit); 
            Map(e => e.AllowPrint); 
            Map(e => e.AllowTranslation); 
            // Both references load together with the row instead of lazily, and neither foreign
            // key column may be null.
            References(x => x.OnlineUser,"OnlineUser").Not.LazyLoad().Not.Nullable(); 
            // The menu column gets its own named index.
            References(x => x.WebMenu,"WebMenu").Index("OnlineUserWebMenu_Menu").Not.LazyLoad().Not.Nullable(); 
        }
    }
}
