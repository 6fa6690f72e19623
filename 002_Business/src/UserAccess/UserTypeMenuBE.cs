/*
 * Prepares and saves user-type menu templates, which are the rows GetMenuItems copies when a user
 * has none of their own.
 */
using Data;
using Data.DAO.UserAccess;
using Data.VO.UserAccess;

namespace Business.UserAccess
{
    public class UserTypeMenuBE
    {
        /// <summary>
        /// A new template lists every stored menu as shown with AllowAll, with no user or type link
        /// set yet.
        /// </summary>
        public async Task<UserTypeMenuVO> GetNew()
        {

            UserTypeMenuVO usreTypeMenu = new UserTypeMenuVO();
            MenuDAO dao = new MenuDAO();

            IList<UserMenuVO> userMenus = new List<UserMenuVO>();
            foreach (MenuVO menu in await dao.GetMenu(false))
            {
                userMenus.Add(new UserMenuVO()
                {
                    Menu = menu,
                    IsShow = true,
                    AllowAll = true,
                });
            }

            usreTypeMenu.UserMenus = userMenus;

            return usreTypeMenu;

        }

        public async Task<string> Persist(UserTypeMenuVO userTypeMenu)
        {

            UserTypeMenuDAO dao = new UserTypeMenuDAO();

            // Links each row back to its template before the template is handed to the DAO.
            foreach (UserMenuVO userMenu in userTypeMenu.UserMenus)
            {
                userMenu.UserTypeMenu = userTypeMenu;
            }

            return await dao.PersistAsync(userTypeMenu);

        }

    }

}
