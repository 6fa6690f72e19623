/*
 * Reads and writes UserTrackerVO audit rows. GetBy filters the log by date range, text, entity and
 * editing users, and getLastWorkingForms lists the latest entries. LogIn and LogOut each record a
 * row describing AppBaseEntity.Instance.UserCurrentStatic, with the machine name and the current
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.Emailing.Reminder;
using Data.VO;
using NHibernate;

namespace Data.DAO;

public class UserTrackerDAO : RepositoryBase
{
    #region By Dialog

    /// <summary>
    /// The date range is always applied, and BETWEEN includes both fromDate and toDate. The other
    /// filters are added only when given: a non-empty code searched in Comments and Changes, a
    /// non-empty entityId, and a non-empty UserIds list. Results come newest first.
    /// </summary>
    public async Task<IList<UserTrackerVO>> GetBy(string code, Guid entityId, DateTime fromDate,
        DateTime toDate, List<Guid> UserIds)
    {
        var query = new StringBuilder("FROM UserTrackerVO as u WHERE (u.EventDate BETWEEN :fromDate AND :toDate)");

        if (!string.IsNullOrEmpty(code)) query.Append(" AND (u.Comments LIKE :code OR u.Changes LIKE :code)");
        if (entityId != Guid.Empty) query.Append(" AND u.EntityId = :entityId");
        if (UserIds != null && UserIds.Count > 0) query.Append(" AND (u.UserEdited.Id IN (:userIds))");
        query.Append(" ORDER BY u.EventDate DESC");

        var qu = Session.CreateQuery(query.ToString());
        qu.SetParameter("fromDate", fromDate);
        qu.SetParameter("toDate", toDate);

        // Parameter binding mirrors the appended conditions one for one, so each placeholder in
        // the query text gets a value.
        if (!string.IsNullOrEmpty(code)) qu.SetParameter("code", $"%{code}%");
        if (entityId != Guid.Empty) qu.SetParameter("entityId", entityId);
        // SetParameterList expands the Id list into the IN clause.
        if (UserIds != null && UserIds.Count > 0) qu.SetParameterList("userIds", UserIds);

        return await qu.ListAsync<UserTrackerVO>();
    }

    #endregion

    /// <summary>
    /// Returns at most five rows, newest first, as object arrays in SELECT order. The Id that is
    /// bound comes from AppBaseEntity.Instance.UserCurrentStatic.
    /// </summary>
    public async Task<IList> getLastWorkingForms(UserVO currentUser)
    {
        var qlist = new List<(string, object)>();
        qlist.Add(("userEditedID", currentUser.Id));


        var qStr =
            $@"
			SELECT userTracker.EnglishName,userTracker.LocalName,userTracker.TransationType, userTracker.UserEdited
                , userTracker.EntityId, userTracker.ClassName, userTracker.Comments

			FROM UserTrackerVO as userTracker
            LEFT JOIN userTracker.UserEdited as userEdited

			WHERE 
                userEdited.Id = :userEditedID
            ORDER BY userTracker.EventDate DESC
			";


        return await Session.CreateQuery(qStr).SetParameter("userEditedID", AppBaseEntity.Instance.UserCurrentStatic.Id)
            .SetMaxResults(5).ListAsync();
    }


    public async Task LogIn()
    {
        var userTracker = new UserTrackerVO();

        userTracker.EntityId = AppBaseEntity.Instance.UserCurrentStatic.Id;
        userTracker.OwnerTypeName = AppBaseEntity.Instance.UserCurrentStatic.ToString();
        userTracker.Code = AppBaseEntity.Instance.UserCurrentStatic.Code;
        userTracker.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;
        userTracker.LocalName = "LogIn";
        userTracker.EnglishName = "LogIn";
        userTracker.ClassName = AppBaseEntity.Instance.UserCurrentStatic.GetType().Name;
        userTracker.Comments = $"LogIn {DateTime.Now}";
        userTracker.EventDate = DateTime.Now;
        userTracker.MachineName = System.Environment.MachineName;

        // The row is saved with MergeAsync before ReminderEmail.Reset runs, so the reset happens
        // only once the save has completed without throwing.
        await MergeAsync(userTracker);

        ReminderEmail.Reset();
    }

    public async Task LogOut()
    {
        // UserSessionManager.LogOut runs before the null check, so it happens even when there is
        // no current user and no row is written.
        UserSessionManager.LogOut();
        if (AppBaseEntity.Instance.UserCurrentStatic == null)
            return;
        var userTracker = new UserTrackerVO();

        userTracker.EntityId = AppBaseEntity.Instance.UserCurrentStatic.Id;
        userTracker.OwnerTypeName = AppBaseEntity.Instance.UserCurrentStatic.ToString();
        userTracker.Code = AppBaseEntity.Instance.UserCurrentStatic.Code;
        userTracker.UserEdited = AppBaseEntity.Instance.UserCurrentStatic;
        userTracker.LocalName = "LogOut";
        userTracker.EnglishName = "LogOut";
        userTracker.ClassName = AppBaseEntity.Instance.UserCurrentStatic.GetType().Name;
        userTracker.Comments = $"LogOut {DateTime.Now}";
        userTracker.EventDate = DateTime.Now;
        userTracker.MachineName = System.Environment.MachineName;
        // The LogOut row is saved with PersistAsync, whereas LogIn uses MergeAsync.
        await PersistAsync(userTracker);
    }
}
