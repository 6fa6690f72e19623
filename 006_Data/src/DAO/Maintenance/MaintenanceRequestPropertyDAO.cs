/*
 * Reads, checks and steps through maintenance request property records with async NHibernate
 * queries on the session from RepositoryBase. Single-record reads eagerly fetch Branch and
 * PropertyUsers. Navigation works on the Number column: GetFirstNumber and GetLastNumber take the
 * min and max, and getFirst, getLast, getNext and getPrevious all pass a number to the private
 * lookup by number. The Exist checks count other rows that share a value. The lookup-data query
 * limits results by the caller's branch and user links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.VO.Maintenance;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

namespace Data.DAO.Maintenance
{
    public class MaintenanceRequestPropertyDAO : RepositoryBase
    {

        #region Get

        /// <summary>
        /// Returns the single row flagged IsDefault = 1, with its branch and users. Returns null
        /// when no row is flagged.
        /// </summary>
        public async Task<MaintenanceRequestPropertyVO> GetMaintenanceRequestDefault()
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Where(o => o.IsDefault == 1).Fetch(o => o.Branch).Eager.Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();
        }

        /// <summary>
        /// Projects only the Id of the default row, so the entity is not loaded.
        /// </summary>
        public async Task<Guid> GetDefaultMaintenanceRequestPropertyId()
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Where(o => o.IsDefault == 1)
                .Select(o => o.Id).SingleOrDefaultAsync<Guid>();
        }

        public async Task<MaintenanceRequestPropertyVO> GetMaintenanceRequestById(Guid maintenanceRequestId)
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Where(o => o.Id == maintenanceRequestId).Fetch(o => o.Branch).Eager.Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();
        }

        /// <summary>
        /// The navigation methods share this lookup. It finds the row with exactly this number, or
        /// null.
        /// </summary>
        async Task<MaintenanceRequestPropertyVO> GetMaintenanceRequestByNumber(int number)
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Where(o => o.Number == number).Fetch(o => o.Branch).Eager.Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();
        }
      
        /// <summary>
        /// A null code is replaced before the LIKE tests are built. MatchMode.Anywhere wraps the
        /// term in wildcards, so "ab" matches any local name, English name or code that contains
        /// ab.
        /// </summary>
        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestsBy(string code)
        {
            if (code == null)
            {
                code = "";
            }

            // Eager-fetching the PropertyUsers collection yields one joined row per linked user.
            // DistinctRootEntity folds those rows back into one entity each.
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Where(o => o.LocalName.IsLike(code, MatchMode.Anywhere) || o.EnglishName.IsLike(code, MatchMode.Anywhere) || o.Code.IsLike(code, MatchMode.Anywhere)).Fetch(o => o.Branch).Eager.Fetch(o => o.PropertyUsers).Eager.TransformUsing(Transformers.DistinctRootEntity).ListAsync();
        }

        #endregion

        #region Exist

        /// <summary>
        /// Counts rows with the same Number but a different Id, so the record being edited never
        /// clashes with itself. Any count above zero means the number is taken.
        /// </summary>
        public async Task<bool> isNumberExist(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceRequestProperty.Id)
			FROM MaintenanceRequestPropertyVO as maintenanceRequestProperty

            WHERE maintenanceRequestProperty.Number= :number
			AND maintenanceRequestProperty.Id <> :id
			");

            var obj = await query.SetParameter("number", maintenanceRequestProperty.Number).
                SetParameter("id", maintenanceRequestProperty.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same test as isNumberExist, but on Code.
        /// </summary>
        public async Task<bool> isCodeExist(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceRequestProperty.Id)
			FROM MaintenanceRequestPropertyVO as maintenanceRequestProperty

            WHERE maintenanceRequestProperty.Code= :code
			AND maintenanceRequestProperty.Id <> :id
			");

            var obj = await query.SetParameter("code", maintenanceRequestProperty.Code).
                SetParameter("id", maintenanceRequestProperty.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Numbers

        public async Task<int> GetLastNumber()
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Select(Projections.Max(Projections.Property(nameof(MaintenanceRequestPropertyVO.Number)))).ReadOnly().SingleOrDefaultAsync<int>();
        }

        public async Task<int> GetFirstNumber()
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Select(Projections.Min(Projections.Property(nameof(MaintenanceRequestPropertyVO.Number)))).ReadOnly().SingleOrDefaultAsync<int>();
        }

        public async Task<MaintenanceRequestPropertyVO> getFirst()
        {
            var firstNumber = await GetFirstNumber();
            return await GetMaintenanceRequestByNumber(firstNumber);
        }

        public async Task<MaintenanceRequestPropertyVO> getLast()
        {
            var lastNumber = await GetLastNumber();
            return await GetMaintenanceRequestByNumber(lastNumber);
        }

        /// <summary>
        /// Tries only number + 1, for example 5 gives 6. If no row has exactly that number, the
        /// result is null.
        /// </summary>
        public async Task<MaintenanceRequestPropertyVO> getNext(int number)
        {
            var nextNumber = ++number;
            return await GetMaintenanceRequestByNumber(nextNumber);
        }

        /// <summary>
        /// Tries only number - 1, for example 5 gives 4, and also yields null when that number is
        /// absent.
        /// </summary>
        public async Task<MaintenanceRequestPropertyVO> getPrevious(int number)
        {
            var previousNumber = --number;
            return await GetMaintenanceRequestByNumber(previousNumber);
        }

        /// <summary>
        /// Only the entity's LocalName is bound to :name. It is compared with both the LocalName
        /// and the EnglishName of every other row.
        /// </summary>
        public async Task<bool> IsExistName(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceRequestProperty.Id)
			FROM MaintenanceRequestPropertyVO as maintenanceRequestProperty

            WHERE
            ( maintenanceRequestProperty.LocalName= :name OR maintenanceRequestProperty.EnglishName= :name)
			AND maintenanceRequestProperty.Id <> :id
			");

            var obj = await query.SetParameter("name", maintenanceRequestProperty.LocalName).SetParameter("id", maintenanceRequestProperty.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the highest IdNumber plus one, so a maximum of 41 returns 42.
        /// </summary>
        public async Task<int> getLastIdNumber()
        {
            return await Session.QueryOver<MaintenanceRequestPropertyVO>().Select(Projections.Max(Projections.Property(nameof(MaintenanceRequestPropertyVO.IdNumber)))).ReadOnly().SingleOrDefaultAsync<int>() + 1;
        }

        #endregion

        #region Lookup Data

        /// <summary>
        /// currentUser must not be null, because UserType is read first. An admin is replaced by
        /// null, which sets both AllUsers and AllBranchs to 1 and lifts both filters. A non-admin
        /// with no branch also gets AllBranchs = 1.
        /// </summary>
        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestProperty(UserVO currentUser)
        {
            if (currentUser.UserType == UserVO.UserTypes.Admin)
            {
                currentUser = null;
            }

            // The LEFT JOIN keeps properties that have no branch, but they pass only when
            // AllBranchs is 1. A property passes the user test if it is linked to this user, if
            // AllUsers is 1, or if no PropertyUserVO points at it. For a non-admin in branch B, a
            // property of B linked only to other users is dropped, while an unlinked property of B
            // is kept.
            var list = await Session.CreateQuery(@"
            SELECT maintenanceRequestProperty.Id,maintenanceRequestProperty.LocalName,maintenanceRequestProperty.EnglishName,maintenanceRequestProperty.ImageIco
			FROM MaintenanceRequestPropertyVO as maintenanceRequestProperty

            LEFT JOIN maintenanceRequestProperty.Branch as branch

			WHERE
            (branch.Id= :branchId OR 1=:AllBranchs)
            AND
            (
                maintenanceRequestProperty.Id IN (SELECT propertyUser.MaintenanceRequestProperty.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                OR 1 =:AllUsers
                OR
                (
                    (SELECT COUNT(*) from PropertyUserVO as propertyUser WHERE propertyUser.MaintenanceRequestProperty.Id = maintenanceRequestProperty.Id) = 0
                )
            )
			")
            .SetParameter("user", currentUser != null ? currentUser.Id : Guid.Empty)
            .SetParameter("AllUsers", currentUser == null ? 1 : 0)
            .SetParameter("branchId",currentUser != null && currentUser.Branch != null ? currentUser.Branch.Id : Guid.Empty)
            .SetParameter("AllBranchs",currentUser != null && currentUser.Branch != null ? 0 : 1)
            .SetReadOnly(true).ListAsync();

            var propertyUserList = new List<MaintenanceRequestPropertyVO>();

            // Each row is an object array in SELECT order. Only Id, the two names and ImageIco are
            // set on the new objects; every other member keeps its default.
            foreach (dynamic item in list)
            {
                var propertyUser = new MaintenanceRequestPropertyVO();

                propertyUser.Id = item[0];
                propertyUser.LocalName = Convert.ToString(item[1]);
                propertyUser.EnglishName = Convert.ToString(item[2]);
                propertyUser.ImageIco = item[3];

                propertyUserList.Add(propertyUser);
            }

            return propertyUserList;

        }
        #endregion
    }
}
