/*
 * Loads and checks user records for login, user lookup dialogs, numbering and per-user settings,
 * mostly through HQL on the shared Session from RepositoryBase. Login goes through
 * GetUserBy(username, passwordEncrypt), which gives non-admin users the login menu items from
 * UserMenuDAO in place of the fetched menu. It also goes through GetUserLogin, which gathers
 * company, currency and branch settings into one positional list. Lookups in GetBy and GetUsers
 * narrow to the current user's branch whenever UserSessionManager.CurrentUser has one. The bulk
 * updates and GetUserLogin use sessions from GetSessionForAsyncOperation, and GetUserFormTabStatus
 * uses a stateless session scope.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.DAO.UserAccess;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.UserAccess;
using NHibernate;
using NHibernate.Criterion;

#endregion

namespace Data.DAO;

public class UserDAO : RepositoryBase
{
    /// <summary>Detaches the entity from the shared session, so later changes to it are not written.</summary>
    public static void Evict(object entity) => Session.Evict(entity);

    #region By Dialog

    /// <summary>
    /// Returns rows, not entities. Each row is an object array of user Id, Code, LocalName,
    /// EnglishName and UserName, followed by the branch LocalName and EnglishName, which are null
    /// for a user without a branch because of the left join.
    /// </summary>
    public async Task<IList> GetBy(string code)
    {
        var strQueryFilter = string.Empty;
        // A null or empty code adds no text filter, so only the branch filter applies, if there is
        // one.
        if (!string.IsNullOrEmpty(code))
            strQueryFilter =
                @"WHERE
                        u.UserName LIKE :code
                        OR u.UserName LIKE :code
                        OR u.Number LIKE :code
                        OR u.LocalName LIKE :code
                        OR u.EnglishName LIKE :code";
        // The branch filter opens the WHERE clause itself when no text filter was added; otherwise
        // it is joined with AND.
        if (UserSessionManager.CurrentUser.Branch != null)
            if (string.IsNullOrEmpty(strQueryFilter))
                strQueryFilter = "where branch.id = :branchId";
            else
                strQueryFilter += " AND branch.id = :branchId";
        var queryStr = $@"
            SELECT 
                u.Id
                ,u.Code
                ,u.LocalName
                ,u.EnglishName
                ,u.UserName
                ,branch.LocalName
                ,branch.EnglishName
			FROM UserVO as u
            LEFT JOIN u.Branch as branch
			{strQueryFilter}

			";

        var query = Session.CreateQuery(queryStr);

        // Each parameter is set only under the same condition that put its placeholder into the
        // query, since NHibernate rejects a named parameter that the query lacks.
        if (!string.IsNullOrEmpty(code)) query.SetParameter("code", $"%{code}%");
        if (UserSessionManager.CurrentUser.Branch != null)
            query.SetParameter("branchId", UserSessionManager.CurrentUser.Branch.Id);
        return await query.ListAsync();
    }

    #endregion

    /// <summary>
    /// Builds lightweight read-only UserVO objects that hold only the Id and the two names, for
    /// search lists.
    /// </summary>
    public static async Task<IList<UserVO>> GetAllUsersForSearch()
    {
        var results = await Session.CreateQuery(
            @"
            SELECT u.Id,u.LocalName,u.EnglishName
			FROM UserVO as u
            LEFT OUTER JOIN u.CashSale
            LEFT OUTER JOIN u.CashShortage
			").SetReadOnly(true).ListAsync();

        IList<UserVO> returnList = new List<UserVO>();
        // Each row is an object array in SELECT order. Convert.ToString turns a null name into an
        // empty string.
        foreach (object[] result in results)
        {
            var user = new UserVO();
            user.Id = (Guid)result[0];
            user.LocalName = Convert.ToString(result[1]);
            user.EnglishName = Convert.ToString(result[2]);

            returnList.Add(user);
        }

        return returnList;
    }

    /// <summary>
    /// Returns true when some other user, with a different Id, already has this Code. The user's
    /// own row is excluded, so saving an existing user with an unchanged Code does not count as a
    /// clash.
    /// </summary>
    public async Task<bool> checkCode(UserVO user)
    {
        var result = await Session.CreateQuery(
            @"
			SELECT COUNT (*) FROM UserVO as user
            WHERE user.Code= :code
            AND user.Id <> :userId
			")
            .SetParameter("code", user.Code)
            .SetParameter("userId", user.Id)
            .UniqueResultAsync<long>();
        if (result == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Returns the highest user Number plus one, e.g. 41 gives 42.
    /// </summary>
    public async Task<int> getLastNumber()
    {
        return await Session.CreateQuery(
                   @"
			SELECT MAX (u.Number) FROM UserVO as u

			")
                   .SetMaxResults(1).UniqueResultAsync<int>() + 1;
    }

    /// <summary>
    /// Returns the next number as text: "1" when there are no users, otherwise highest Number plus
    /// one, e.g. 41 gives "42". The loaded user keeps its own Number.
    /// </summary>
    public async Task<string> GetNewCode()
    {
        var lastUser = await Session.CreateQuery(
                           @"
			FROM UserVO as u
			Order BY u.Number DESC
			")
                           .SetMaxResults(1).UniqueResultAsync<UserVO>();

        return lastUser == null ? "1" : (lastUser.Number + 1).ToString();
    }

    /// <summary>
    /// The same check as checkCode but on UserName: true only if a user with another Id holds the
    /// name.
    /// </summary>
    public async Task<bool> IsUserNameIsExist(string userName, Guid userId)
    {
        var result = await Session.CreateQuery(
            @"
			SELECT COUNT (*) FROM UserVO as user
            WHERE user.UserName= :userName
            AND user.Id <> :userId
			")
            .SetParameter("userName", userName)
            .SetParameter("userId", userId)
            .SetMaxResults(1)
            .UniqueResultAsync<long>();
        if (result == 0)
            return false;
        return true;
    }

    /// <summary>
    /// Returns true when a user other than userId already has exactly this encrypted password
    /// string.
    /// </summary>
    public async Task<bool> IsPasswordIsExist(string passwordEncrypt, Guid userId)
    {
        var result = await Session.CreateQuery(
            @"
			SELECT COUNT (*) FROM UserVO as user
            WHERE user.PasswordEncrypt= :passwordEncrypt
            AND user.Id <> :userId
			")
            .SetParameter("passwordEncrypt", passwordEncrypt)
            .SetParameter("userId", userId)
            .SetMaxResults(1)
            .UniqueResultAsync<long>();
        if (result == 0)
            return false;
        return true;
    }

    /// <summary>
    /// CashSale and CashShortage are fetched in the same query, so they load together with the
    /// user.
    /// </summary>
    public async Task<UserVO> GetUserBy(string username)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserVO as u
            LEFT JOIN FETCH u.CashSale
            LEFT JOIN FETCH u.CashShortage
			WHERE u.UserName=:username
			")
                   .SetMaxResults(1)
                   .SetParameter("username", username)
                   .UniqueResultAsync<UserVO>();
    }

    /// <summary>
    /// The query is cached and read-only, and matches rows whose UserRealEstate association has the
    /// given user's Id.
    /// </summary>
    public async Task<IList<UserRealEsateVO>> GetUserRealEsates(UserVO user)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserRealEsateVO as userRealEsate
            LEFT JOIN FETCH userRealEsate.UserRealEstate as userRealEstate
            WHERE
            userRealEstate.Id= :userId
			").SetCacheable(true)
                   .SetReadOnly(true)
                   .SetParameter("userId", user.Id)
                   .ListAsync<UserRealEsateVO>();
    }

    /// <summary>
    /// Any exception during the query is swallowed and null is returned, so callers must handle
    /// null as well as an empty list.
    /// </summary>
    public async Task<IList<UserFormTabVO>> GetFormTabUser(Guid userId)
    {
        try
        {
            return await Session.CreateQuery(
                       @"
			FROM UserFormTabVO as userFormTab
			WHERE
            userFormTab.UserForm.Id=:userId
			")
                       .SetCacheable(true)
                       .SetParameter("userId", userId)
                       .ListAsync<UserFormTabVO>();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Only rows with IsShow false are returned, that is, the tabs hidden for this user on the form
    /// whose FormId matches.
    /// </summary>
    public async Task<IList<UserFormTabVO>> GetUserFormTab(string formId, Guid userId)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserFormTabVO as userFormTab
            WHERE
            userFormTab.UserForm.Id= :userId
            AND userFormTab.FormTabItem.Parent.FormId= :formId
            AND userFormTab.IsShow =:isShow
			")
                   .SetCacheable(true)
                   .SetReadOnly(true)
                   .SetParameter("userId", userId)
                   .SetParameter("formId", formId)
                   .SetParameter("isShow", false)
                   .ListAsync<UserFormTabVO>();
    }

    public async Task<bool> GetUserFormTabStatus(string formId, Guid userId, string tabId,
        bool defualtValue = true)
    {
        // The await using disposes the stateless scope when the method returns, after the query
        // has completed.
        await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
        return await scope.Session.CreateQuery(
                   @"
            SELECT userFormTab.IsShow
			FROM UserFormTabVO as userFormTab
            WHERE
            userFormTab.UserForm.Id= :userId
            AND userFormTab.FormTabItem.Parent.FormId= :formId
            AND userFormTab.FormTabItem.TabId= :tabId

			")
                   .SetReadOnly(true)
                   .SetParameter("userId", userId)
                   .SetParameter("formId", formId)
                   .SetParameter("tabId", tabId)
                   .UniqueResultAsync<bool>();
    }

    /// <summary>
    /// Follows the same pattern as GetFormTabUser: a failed query yields null instead of an
    /// exception.
    /// </summary>
    public async Task<IList<FormTabItemVO>> GetFormTab()
    {
        try
        {
            return await Session.CreateQuery(
                       @"
			FROM FormTabItemVO as formTab
			")
                       .SetCacheable(true)
                       .ListAsync<FormTabItemVO>();
        }
        catch (Exception)
        {
            return null;
        }
    }

    public async Task PersistUserInterface(Guid userId, UserVO.UserInterfaces userInterface)
    {
        // The using declaration disposes this separate session at the end of the method.
        using var session = await GetSessionForAsyncOperation();
        await session.CreateQuery("UPDATE UserVO SET UserInterface=:userInterface WHERE Id=:id")
            .SetParameter("userInterface", userInterface)
            .SetParameter("id", userId)
            .ExecuteUpdateAsync();
    }

    /// <summary>
    /// Projects the SeenUser of each follow-up row whose OwnerUser is currentUser.
    /// </summary>
    public async Task<IList<UserVO>> getSeenUser(UserVO currentUser)
    {
        return await Session.CreateQuery(
                   @"
            SELECT followupUser.SeenUser
			FROM FollowupUserVO as followupUser
            WHERE
            followupUser.OwnerUser.Id= :ownerUserId
			")
                   .SetParameter("ownerUserId", currentUser.Id)
                   .SetCacheable(true)
                   .ListAsync<UserVO>();
    }

    /// <summary>
    /// Bulk HQL update runs in its own async session, as PersistUserInterface does, so the shared
    /// session and what it has loaded stay as they were.
    /// </summary>
    public async Task PersistUserSkinName(Guid userId, string skinName)
    {
        using (var session = await GetSessionForAsyncOperation())
        {
            await session.CreateQuery("UPDATE UserVO SET SkinName=:skinName WHERE Id=:id")
                .SetParameter("skinName", skinName)
                .SetParameter("id", userId)
                .ExecuteUpdateAsync();
        }
    }

    /// <summary>
    /// Runs five single-row queries on one session and returns their first results in a fixed order
    /// that callers read by index. Index 0 is the company branch with its contact fields, 1 is
    /// IsAutoTranslater, 2 is the Fraction of the localCurrency currency, 3 is IsPost from the
    /// voucher settings, and 4 holds the user's own branch fields. An entry is null when its query
    /// finds no row.
    /// </summary>
    public async Task<IList> GetUserLogin(CurrencyVO.Types localCurrency, Guid userId)
    {
        var session = await GetSessionForAsyncOperation();

        // Only the branch whose Type is Company is read. Multi-column selects come back as object
        // arrays in SELECT order.
        var qFilters = session.CreateQuery(
            @"
    SELECT branch.Id,branch.Code,branch.Number,branch.LocalName,branch.EnglishName,branch.ImageIco,branch.HeaderFull,branch.TaxAgent,branch.TaxAgentNumber,branch.TaxNumber,
    branch.Contact.LocalName,branch.Contact.EnglishName,branch.Contact.HomeAdrees,branch.Contact.WorkAdrees,branch.Contact.LandPhone,
    branch.Contact.CellPhone,branch.Contact.Email,branch.Contact.Fax, branch.Contact.WebSite
    FROM BranchVO as branch
    WHERE branch.Type =:type
    ")
            .SetReadOnly(true).SetCacheable(true).SetMaxResults(1).SetParameter("type", BranchVO.Types.Company);
        var qIsAutoTranslater = session.CreateQuery(
            @"
    SELECT companySetting.IsAutoTranslater
    FROM CompanySettingVO as companySetting
    ")
            .SetReadOnly(true).SetCacheable(true).SetMaxResults(1);

        var qFraction = session.CreateQuery(
                @"
    SELECT Fraction FROM CurrencyVO as cur
    WHERE cur.Type =:type
    ")
            .SetReadOnly(true).SetCacheable(true).SetParameter("type", localCurrency).SetMaxResults(1);
        var qVoucherSettings = session.CreateQuery(
                @"
    SELECT u.IsPost
    FROM VoucherSettingsVO as u
    ")
            .SetReadOnly(true).SetCacheable(true).SetMaxResults(1);
        var qUserBranch = session.CreateQuery(
                @"
    SELECT branch.Id,branch.Code,branch.LocalName,branch.EnglishName,branch.ImageIco
    FROM UserVO as user
    LEFT JOIN user.Branch as branch
    WHERE user.Id =:userId
    ")
            .SetReadOnly(true).SetCacheable(true).SetMaxResults(1).SetParameter("userId", userId);

        // The queries run one after another in this order. FirstOrDefault keeps a slot even when a
        // query returns nothing, so the indexes stay stable.
        IList resultList = new List<object>();
        resultList.Add((await qFilters.ListAsync<object>()).FirstOrDefault());
        resultList.Add((await qIsAutoTranslater.ListAsync<object>()).FirstOrDefault());
        resultList.Add((await qFraction.ListAsync<object>()).FirstOrDefault());
        resultList.Add((await qVoucherSettings.ListAsync<object>()).FirstOrDefault());
        resultList.Add((await qUserBranch.ListAsync<object>()).FirstOrDefault());

        return resultList;
    }


    /// <summary>
    /// Matches the UserGroup's Id against the user's Id.
    /// </summary>
    public async Task<IList<UserItemGroupVO>> GetUserItemGroupBy(UserVO user)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserItemGroupVO as userItemGroup
			WHERE userItemGroup.UserGroup.Id=:userId
			")
                   .SetParameter("userId", user.Id)
                   .ListAsync<UserItemGroupVO>();
    }

    /// <summary>
    /// Returns null without querying when SessionFactoryGenerator has no session factory yet.
    /// </summary>
    public async Task<UserVO> GetUserBy(string username, string passwordEncrypt)
    {
        if (SessionFactoryGenerator.SessionFactory == null)
            return null;

        // DISTINCT keeps a single user when the join fetches produce repeated rows for the same
        // user. Both the username and the encrypted password must match.
        var user = await Session.CreateQuery(
                       @"
            SELECT DISTINCT u
			FROM UserVO as u
			LEFT JOIN FETCH u.UserMenu
            LEFT JOIN FETCH u.CashSale
            LEFT JOIN FETCH u.CashShortage
            LEFT JOIN FETCH u.Representative

			WHERE u.UserName=:username
			AND u.PasswordEncrypt=:passwordEncrypt
			")
                       .SetMaxResults(1)
                       .SetParameter("username", username)
                       .SetParameter("passwordEncrypt", passwordEncrypt)
                       .SetCacheable(true)
                       .UniqueResultAsync<UserVO>();

        // Admin users keep the fetched UserMenu. Any other user's UserMenu is replaced by the
        // items that UserMenuDAO.GetMenuItemsForLogIn returns for that user.
        if (user != null && user.UserType != UserVO.UserTypes.Admin)
            user.UserMenu = await new UserMenuDAO().GetMenuItemsForLogIn(user);

        return user;
    }

    /// <summary>
    /// Returns an unsaved UserVO carrying only the next Number and Code. For example, a last Number
    /// of 41 gives Number 42 and Code "0042"; with no users it gives Number 1 and Code "1".
    /// </summary>
    public async Task<UserVO> GetNewUser()
    {
        var lastUser = await Session.CreateQuery(
                           @"
			FROM UserVO as u
			Order BY u.Number DESC
			")
                           .SetMaxResults(1).UniqueResultAsync<UserVO>();
        var number = 0;
        var code = "";
        if (lastUser == null)
        {
            number = 1;
            code = "1";
        }
        else
        {
            number = lastUser.Number + 1;
            code = "00" + number;
        }

        // A fresh instance is created so the loaded last user is left unchanged.
        lastUser = new UserVO();

        lastUser.Code = code;
        lastUser.Number = number;

        return lastUser;
    }


    /// <summary>
    /// CashSale and CashShortage load with the user; the result is null when no user has this Id.
    /// </summary>
    public async Task<UserVO> GetUserById(Guid id)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserVO as u
            LEFT JOIN FETCH u.CashSale
            LEFT JOIN FETCH u.CashShortage
			WHERE
			u.Id = :id
			")
                   .SetParameter("id", id).SetMaxResults(1)
                   .UniqueResultAsync<UserVO>();
    }


    /// <summary>
    /// A cached lookup of the first user whose UserType is Admin, with no associations fetched.
    /// GetAdminUser also fetches the menu, cash and representative associations.
    /// </summary>
    public async Task<UserVO> GetUserAdmin()
    {
        return await Session.CreateQuery(
                   @"
			FROM UserVO as u
			WHERE
	        u.UserType = :kind
			")
                   .SetParameter("kind", UserVO.UserTypes.Admin)
                   .SetCacheable(true)
                   .SetMaxResults(1).UniqueResultAsync<UserVO>();
    }

    /// <summary>
    /// Unlike in GetBy, the text filter always applies here: a null or empty code becomes "%%",
    /// which matches every non-null value.
    /// </summary>
    public async Task<IList<UserVO>> GetUsers(string code)
    {
        var strQueryFilter = string.Empty;

        // The branch filter is added only when the current user belongs to a branch, and its
        // parameter below is set under the same condition.
        if (UserSessionManager.CurrentUser.Branch != null)
            strQueryFilter += " AND branch.id = :branchId";
        var queryStr =
            $@"
			FROM UserVO as u
                LEFT JOIN FETCH u.Branch as branch
			WHERE
            (
			u.UserName LIKE :code
			OR u.UserName LIKE :code
			OR u.Number LIKE :code
			OR u.LocalName LIKE :code
			OR u.EnglishName LIKE :code
            )
            {strQueryFilter}

			";

        var query = Session.CreateQuery(queryStr)
            .SetParameter("code", $"%{code}%");
        if (UserSessionManager.CurrentUser.Branch != null)
            query.SetParameter("branchId", UserSessionManager.CurrentUser.Branch.Id);
        return await query.ListAsync<UserVO>();
    }

    /// <summary>
    /// Finds a user with this encrypted password whose UserType is Admin or Supervisor; the result
    /// is null when none matches.
    /// </summary>
    public async Task<UserVO> GetAuthorisedForWholeSale(string passwordEncrypt)
    {
        return await Session.CreateQuery(
                   @"
			FROM UserVO as u
			WHERE
			u.PasswordEncrypt=:passwordEncrypt
			AND
			( u.UserType =: kind
			  OR u.UserType =: supervisor )
			")
                   .SetParameter("passwordEncrypt", passwordEncrypt)
                   .SetParameter("kind", UserVO.UserTypes.Admin)
                   .SetParameter("supervisor", UserVO.UserTypes.Supervisor)
                   .SetCacheable(true)
                   .SetMaxResults(1).UniqueResultAsync<UserVO>();
    }

    public async Task<UserVO> GetAdminUser()
    {
        return await Session.CreateQuery(
                   @"
			    FROM UserVO as u
			        LEFT JOIN FETCH u.UserMenu
                    LEFT JOIN FETCH u.CashSale
                    LEFT JOIN FETCH u.CashShortage
                    LEFT JOIN FETCH u.Representative
			    WHERE 
                    u.UserType = :userType
			    ")
                   .SetParameter("userType", UserVO.UserTypes.Admin)
                   .SetMaxResults(1).SetCacheable(true)
                   .UniqueResultAsync<UserVO>();
    }

    /// <summary>
    /// Returns true when a user with this encrypted password is the order's representative, or is
    /// an Admin or Supervisor. SELECT 1 returns a row only when there is at least one match.
    /// order.Representative must be set, because its Id is read before the query runs.
    /// </summary>
    public async Task<bool> CheckRepPassword(OrderVO order, string passwordEncrypt)
    {
        var rowCount = await Session.CreateQuery(
                           @"
            SELECT 1 FROM UserVO as u
            LEFT JOIN u.Representative as rep
            WHERE 
                u.PasswordEncrypt= :passwordEncrypt  
                AND
			    (rep.Id = :repId OR u.UserType = :userType OR u.UserType = :userType2)
			    ")
                           .SetParameter("passwordEncrypt", passwordEncrypt)
                           .SetParameter("repId", order.Representative.Id)
                           .SetParameter("userType", UserVO.UserTypes.Admin)
                           .SetParameter("userType2", UserVO.UserTypes.Supervisor)
                           .SetMaxResults(1)
                           .SetCacheable(true)
                           .UniqueResultAsync<int?>();
        return rowCount != null;
    }

    /// <summary>
    /// Returns object arrays of Id, Code, LocalName, EnglishName and Fingerprint for users that
    /// have a fingerprint stored.
    /// </summary>
    public async Task<IList> GetUserFingerprintList()
    {
        return await Session.CreateQuery(
                   @"
            SELECT u.Id , u.Code
                   ,u.LocalName,u.EnglishName
                   ,u.Fingerprint

            FROM UserVO as u
            WHERE u.Fingerprint IS NOT NULL
            ")
                   .SetCacheable(true)
                   .ListAsync();
    }
}
