/*
 * Facade for menus. Saving and deleting a single MenuVO go through MenuBE and return its string
 * result, while fetching a menu by id reads directly from MenuDAO.
 */
namespace FDM.UserAccess
{
    using Business;
    using Business.UserAccess;
    using Data;
    using Data.DAO;
    using Data.DAO.UserAccess;
    using Data.VO.UserAccess;
    using System;
    using System.Threading.Tasks;
    public class MenuFDM : FDMBase
    {
        public async Task<string> Persist(MenuVO menu)
        {
            return await new MenuBE().Persist(menu);
        }
        public async Task<MenuVO> GetMenu(Guid menuId)
        {
            return await new MenuDAO().GetMenu(menuId);

        }
        public async Task<string> Delete(MenuVO menu)
        {
            return await new MenuBE().Delete(menu);
        }
    }
}
