/*
 * Looks up online user accounts with the NHibernate session from RepositoryBase. The queries
 * eagerly fetch linked tenant, landlord and management records, so callers can read them without
 * further queries. The class covers credential lookup, a username uniqueness check, user listing
 * and a user's menu rows.
 */
namespace Data.DAO.Online;
using Data.VO.Online;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public class OnlineUserDAO: RepositoryBase
{
    /// <summary>
    /// Matches the username against an already encrypted password. The fetch joins load Tenant,
    /// Landlord, Management and Employee in the same query, and no match returns null.
    /// </summary>
    public async Task<OnlineUserVO> GetOnlineUserBy(string username, string passwordEncrypt)
    {
        return await Session.CreateQuery(
            @"
            FROM OnlineUserVO as user
                LEFT OUTER JOIN FETCH user.Tenant
                LEFT OUTER JOIN FETCH user.Landlord
                LEFT OUTER JOIN FETCH user.Management
                LEFT OUTER JOIN FETCH user.Employee
            WHERE 
                user.UserName = :username
                AND user.PasswordEncrypt = :passwordEncrypt
            ")
            .SetParameter("username", username)
            .SetParameter("passwordEncrypt", passwordEncrypt)
            .SetMaxResults(1)
            .UniqueResultAsync<OnlineUserVO>();
    }


    public async Task<bool> IsUserNameIsExist(string userName, Guid onlineUserId)
    {
        // SELECT 1 yields null when no other account has the name, so HasValue serves as the
        // existence test. The account's own Id is excluded, so keeping the current name passes.
        int? result= await Session.CreateQuery(
			    @"
			    SELECT 1 
                FROM OnlineUserVO as onlineUser
                WHERE onlineUser.UserName= :userName
                AND onlineUser.Id <> :onlineUserId
			")
            .SetParameter("userName", userName)
			.SetParameter("onlineUserId", onlineUserId)
            .SetMaxResults(1)
            .UniqueResultAsync<int?>();

        return result.HasValue;
    }

    public async Task<IList<OnlineUserVO>> GetOnlineUserListBy()
    {
        return await Session.CreateQuery(
            @"
            FROM OnlineUserVO as user
                LEFT OUTER JOIN FETCH user.Tenant
                LEFT OUTER JOIN FETCH user.Landlord
                LEFT OUTER JOIN FETCH user.Management
            ORDER BY user.UserName
        ")
            .ListAsync<OnlineUserVO>();
    }

    public async Task<OnlineUserVO> GetById(Guid id)
    {
        return await Session.CreateQuery(
            @"
            FROM OnlineUserVO as user
                LEFT OUTER JOIN FETCH user.Tenant
                LEFT OUTER JOIN FETCH user.Landlord
                LEFT OUTER JOIN FETCH user.Management
            WHERE user.Id = :id
        ")
            .SetParameter("id", id)
            .SetMaxResults(1)
            .UniqueResultAsync<OnlineUserVO>();
    }

    /// <summary>
    /// Loads the user's menu rows with each menu and its parent fetched, sorted by menu Code.
    /// </summary>
    public async Task<IList<OnlineUserWebMenuVO>> GetUserWebMenus(Guid onlineUserId)
    {
        return await Session.CreateQuery(
            @"
            FROM UserWebMenuVO as um
                LEFT OUTER JOIN FETCH um.WebMenu as wm
                LEFT OUTER JOIN FETCH wm.Parent
            WHERE um.OnlineUser.Id = :id
            ORDER BY wm.Code
        ")
            .SetParameter("id", onlineUserId)
            .ListAsync<OnlineUserWebMenuVO>();
    }
}
