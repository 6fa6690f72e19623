/*
 * Saves menu entries and assigns their numbers. The list Persist numbers pages, groups and items
 * in list order with running counters and saves each entry. The single Persist checks the parent
 * and FormID rules and numbers new menus from the store. MenuUpdate adds ribbon menus whose FormID
 * is not stored yet, and Delete refuses menus that have children.
 */
using Data;
using Data.DAO.UserAccess;
using Data.VO.UserAccess;

namespace Business.UserAccess
{
    public class MenuBE
    {
        /// <summary>
        /// Returns the status of the last saved menu, or an empty string for an empty list. Entries
        /// must come as a page, then its groups, each followed by its items, because every number
        /// is built from the counters earlier entries left.
        /// </summary>
        public async Task<string> Persist(IList<MenuVO> menuList)
        {

            string status = "";

            MenuDAO dao = new MenuDAO();

            int page = 1;
            int group = 0;
            int item = 0;

            foreach (MenuVO menu in menuList)
            {
                string lastPageName = "";
                string lastGroupName = "";
                if (menu.MenuType == MenuVO.MenuTypes.Page)
                {
                    if (lastPageName != menu.FormID)
                    {
                        menu.Number = page++;
                        lastPageName = menu.FormID;
                        group = 1;
                        item = 0;
                    }
                }
                else if (menu.MenuType == MenuVO.MenuTypes.Group)
                {
                    if (lastGroupName != menu.FormID)
                    {
                        int pageNumber = page - 1;
                        // Example: the first page gets 1 and leaves page at 2; its first group
                        // gets "1"+"0"+"1" = 101 and leaves group at 2.
                        menu.Number = Convert.ToInt32(pageNumber.ToString() + "0" + (group++).ToString());
                        lastGroupName = menu.FormID;
                        item = 0;
                    }
                }
                else if (menu.MenuType == MenuVO.MenuTypes.Item)
                {
                    // Uses the latest page and group: the first item under group 101 gets 10101,
                    // and the next one 10102.
                    menu.Number = Convert.ToInt32((page - 1).ToString() + "0" + (group - 1).ToString() + "0" + (++item).ToString());

                }

                status = await dao.PersistAsync(menu);
            }

            return status;

        }

        public async Task<string> Delete(MenuVO menu)
        {

            MenuDAO dao = new MenuDAO();

            if ((await dao.GetChildren(menu)).Count > 0)
            {
                throw new BEException(menu.Name, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }

            return await dao.DeleteAsync(menu);

        }

        public async Task<string> Persist(MenuVO menu)
        {

            MenuDAO dao = new MenuDAO();

            if (menu.MenuType != MenuVO.MenuTypes.Page && menu.Parent is null)
            {
                throw new BEException(menu.Name, BEException.MessageNumber.SelectParent);
            }

            // Pages and groups without a FormID take their Name, which MenuUpdate later matches
            // on.
            if (menu.MenuType != MenuVO.MenuTypes.Item)
            {
                if (menu.FormID == "")
                {
                    menu.FormID = menu.Name;
                }
            }

            // Only new menus get a number from the store; existing ones keep theirs.
            if (menu.Id == Guid.Empty)
            {
                menu.Number = await dao.getLastNumber();
            }

            return await dao.MergeAsync(menu);

        }

        public async Task<string> MenuUpdate(IList<MenuVO> riboonMenuList)
        {

            MenuDAO dao = new MenuDAO();
            UserMenuBE userMenuBE = new UserMenuBE();

            IList<MenuVO> menuList = await dao.GetMenu(false);

            foreach (MenuVO currentMenu in riboonMenuList)
            {

                // Matching is by FormID alone, so ribbon menus that are already stored are
                // skipped, not updated.
                if (menuList.Any(o => o.FormID == currentMenu.FormID) is false)
                {
                    if (currentMenu.Parent is not null)
                    {
                        // Swaps the ribbon's parent object for the stored menu with the same
                        // FormID before saving.
                        currentMenu.Parent = await dao.GetMenu(currentMenu.Parent.FormID);
                    }
                    await Persist(currentMenu);

                }

            }

            return "";

        }


    }

}
