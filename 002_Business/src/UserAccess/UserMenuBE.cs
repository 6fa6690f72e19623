/*
 * Builds a user's menu permission rows and adds a new menu to many users. GetMenuItems tries the
 * user's own rows, then the user type's template, then every menu with full access, and stops at
 * the first source that is not empty. Own rows are padded with hidden rows for the menus they
 * lack. PersistMenuForAllUsers uses that list to give each user full access to a menu they don't
 * have yet, then saves the user.
 */
using Data;
using Data.DAO.UserAccess;
using Data.VO.UserAccess;

namespace Business.UserAccess
{

    public class UserMenuBE
    {
        public async Task<IList<UserMenuVO>> GetMenuItems(UserVO user)
        {

            UserMenuDAO dao = new UserMenuDAO();

            IList<UserMenuVO> menuItems = await dao.GetMenuItems(user, false);

            if (menuItems.Count > 0)
            {
                // Padding makes the list cover every stored menu: a user with rows for menus A and
                // B gets hidden, no-permission rows for all the rest.
                await UserMenuAppend(menuItems, user);
            }


            // Reached only when the user has no rows of their own, since the padding above never
            // empties the list.
            if (menuItems.Count == 0)
            {
                UserTypeMenuDAO typeMenuDao = new UserTypeMenuDAO();
                UserTypeMenuVO typeMenu = await typeMenuDao.GetBy(user.UserType);

                // A user type with no template leaves the list empty, which passes control to the
                // next fallback.
                if (typeMenu is not null)
                {
                    foreach (UserMenuVO userMenu in typeMenu.UserMenus)
                    {
                        menuItems.Add(new UserMenuVO()
                        {
                            UserCurrent = user,
                            Menu = userMenu.Menu,
                            IsShow = userMenu.IsShow,
                            AllowAdd = userMenu.AllowAdd,
                            AllowAll = userMenu.AllowAll,
                            AllowDelete = userMenu.AllowDelete,
                            AllowEdit = userMenu.AllowEdit,
                            AllowPrint = userMenu.AllowPrint,
                            AllowView = userMenu.AllowView,
                            AllowTranslation = userMenu.AllowTranslation,
                        });
                    }
                }
            }

            // Last fallback: every stored menu is shown with AllowAll, and the other permission
            // flags stay at their defaults.
            if (menuItems.Count == 0)
            {

                MenuDAO menuDao = new MenuDAO();

                foreach (MenuVO menu in await menuDao.GetMenu(false))
                {
                    menuItems.Add(new UserMenuVO()
                    {
                        UserCurrent = user,
                        Menu = menu,
                        IsShow = true,
                        AllowAll = true
                    });
                }

            }

            return menuItems;

        }

        private async Task UserMenuAppend(IList<UserMenuVO> menuItems, UserVO user)
        {

            MenuDAO menuDao = new MenuDAO();

            foreach (MenuVO currentMenu in await menuDao.GetMenu(false))
            {
                // Rows without a Menu never match, so they don't keep a stored menu from being
                // padded.
                if (menuItems.Any(o => o.Menu is not null && o.Menu.Id == currentMenu.Id) is false)
                {
                    menuItems.Add(new UserMenuVO()
                    {
                        UserCurrent = user,
                        Menu = currentMenu,
                        IsShow = false,
                        AllowAll = false,
                        AllowAdd = false,
                        AllowDelete = false,
                        AllowEdit = false,
                        AllowPrint = false,
                        AllowView = false
                    });
                }
            }

        }

        public async Task PersistMenuForAllUsers(IList<UserVO> userList, MenuVO currentMenu)
        {

            UserBE userBE = new UserBE();

            foreach (UserVO currentUser in userList)
            {

                UserMenuVO userMenu = new UserMenuVO
                {
                    UserCurrent = currentUser,
                    Menu = currentMenu,
                    IsShow = true,
                    AllowAll = true,
                    FetchUserMenu = 1
                };

                currentUser.UserMenu = await GetMenuItems(currentUser);
                // The user's own stored rows are the ones with an Id; the padding and the user
                // type's or full menu's rows are new.
                IList<UserMenuVO> ownMenus = currentUser.UserMenu.Where(o => o.Id != Guid.Empty).ToList();
                // A user with no own rows is checked against the type template or full-menu rows
                // instead.
                IList<UserMenuVO> checkedMenus = ownMenus.Count > 0 ? ownMenus : currentUser.UserMenu;

                // Example: a user has own rows for A and B, and the new menu is C. Padding added a
                // hidden C, but ownMenus lacks C, so that row is swapped for a full-access one and
                // the user is saved. With no own rows and C already in the full-menu fallback,
                // nothing is saved.
                if (checkedMenus.Any(o => o.Menu is not null && o.Menu.Id == currentMenu.Id) is false)
                {
                    // Removing the padded row first keeps the list from holding two rows for the
                    // same menu.
                    foreach (UserMenuVO padded in currentUser.UserMenu.Where(o => o.Menu is not null && o.Menu.Id == currentMenu.Id).ToList())
                    {
                        currentUser.UserMenu.Remove(padded);
                    }
                    currentUser.UserMenu.Add(userMenu);
                    await userBE.Persist(currentUser, null);
                }

            }
        }

    }

}
