/*
 * Loads a user's menu items through UserMenuBE and saves a whole list of MenuVO through MenuBE,
 * returning that call's string result. Nothing is kept between calls.
 */
namespace FDM.UserAccess
{
    using Business;
    using Business.UserAccess;
    using Data;
    using Data.VO.UserAccess;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Data.VO;

    public class UserMenuFDM : FDMBase
    {
        public async Task<IList<UserMenuVO>> GetMenuItems(UserVO user)
        {
            return await new UserMenuBE().GetMenuItems(user);
        }
        public async Task<String> Persist(IList<MenuVO> menuList)
        {
            return await new MenuBE().Persist(menuList);
        }
    }
}
