/*
 * Handles online-user sign-in, lookup, menus and saving by forwarding each call to a new
 * OnlineUserBE; unlike the maintenance FDMs, it has no base class.
 */
using Data.VO.Online;
using Business.Online;

namespace FDM.Online
{
    public class OnlineUserFDM
    {
        /// <summary>
        /// A login that succeeds (its user's session now set) is recorded in the user tracker.
        /// </summary>
        public async Task<OnlineUserVO> LogIn(string username, string password)
        {
            // The tracker call runs only after the BE login returns, and it is awaited before the
            // user is handed back; if the BE throws, the tracker is never reached.
            var onlineUser = await new OnlineUserBE().LogIn(username, password);
            await new Data.DAO.UserTrackerDAO().LogIn();
            return onlineUser;
        }
        /// <summary>
        /// Takes an optional user id rather than credentials, and a null id is passed to the BE
        /// unchanged.
        /// </summary>
        public async Task<OnlineUserVO> LogInPublic(Guid? userId)
        {
            return await new OnlineUserBE().LogInPublic(userId);
        }

        public async Task<IList<OnlineUserVO>> GetOnlineUserListBy()
        {
            return await new OnlineUserBE().GetOnlineUserListBy();
        }

        public async Task<OnlineUserVO> GetOnlineUserById(Guid id)
        {
            return await new OnlineUserBE().GetOnlineUserById(id);
        }

        public async Task<IList<OnlineUserWebMenuVO>> GetOnlineUserMenus(Guid onlineUserId)
        {
            return await new OnlineUserBE().GetOnlineUserMenus(onlineUserId);
        }

        public async Task<string> Persist(OnlineUserVO onlineUser)
        {
            return await new OnlineUserBE().Persist(onlineUser);
        }
    }
}
