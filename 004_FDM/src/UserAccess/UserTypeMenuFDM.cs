/*
 * Facade for menus by user type. Reads by id or by UserVO.UserTypes go straight to
 * UserTypeMenuDAO, while creating a new record and persisting one go through UserTypeMenuBE. Each
 * call uses a new object and returns its awaited result.
 */
namespace FDM.UserAccess
{
    using Business;
    using System.Threading.Tasks;

    using Data;
    using Data.VO.UserAccess;
    using System;
    using Business.UserAccess;
    using Data.VO;
	using Data.DAO.UserAccess;
	public class UserTypeMenuFDM : FDMBase
    {
		public async Task<UserTypeMenuVO> GetById(Guid UserTypeMenuId)
        {
            return await new UserTypeMenuDAO().GetById(UserTypeMenuId);
        }
		public async Task<UserTypeMenuVO> GetNew()
        {
            return await new UserTypeMenuBE().GetNew();
        }
		public async Task<string> Persist(UserTypeMenuVO userTypeMenu)
        {
            return await  new UserTypeMenuBE().Persist(userTypeMenu);
        }
		public async Task<UserTypeMenuVO> GetBy(UserVO.UserTypes userType)
        {
            return await new UserTypeMenuDAO().GetBy(userType);
        }
	
	}
}
