/*
 * Reads, checks and steps through maintenance stage records with async NHibernate queries on the
 * session from RepositoryBase. Single-stage reads eagerly fetch PropertyUsers. getFirst, getLast,
 * getNext and getPrevious turn a number into a stage through the private lookup by number, and the
 * default stage reuses getFirst. The Exist checks compare Number, Code or the names against other
 * rows. The lookup-data query limits stages by the caller's user links only.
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
    public class MaintenanceStageDAO : RepositoryBase
    {

        #region Get

        public async Task<MaintenanceStageVO> GetMaintenanceStageDefault()
        {
            // The stage of the lowest number, the first one made (MaintenanceStageBE makes it when
            // there is none); null when there is none.
            return await getFirst();
        }

        /// <summary>
        /// Loads one stage by Id, with its linked users fetched eagerly, and returns null when
        /// there is no match.
        /// </summary>
        public async Task<MaintenanceStageVO> GetMaintenanceStageById(Guid maintenanceJobId)
        {
            return await Session.QueryOver<MaintenanceStageVO>().Where(o => o.Id == maintenanceJobId).Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();
        }

        /// <summary>
        /// The navigation methods share this lookup. It matches exactly this Number, or returns
        /// null.
        /// </summary>
        async Task<MaintenanceStageVO> GetMaintenanceStageByNumber(int number)
        {
            return await Session.QueryOver<MaintenanceStageVO>().Where(o => o.Number == number).Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();
        }

        /// <summary>
        /// A null code is replaced before the LIKE tests are built. A term such as "st" matches any
        /// stage whose local name, English name or code contains st. DistinctRootEntity removes the
        /// repeated roots that the PropertyUsers join produces.
        /// </summary>
        public async Task<IList<MaintenanceStageVO>> GetMaintenanceStagesBy(string code)
        {
            if (code == null)
            {
                code = "";
            }

            return await Session.QueryOver<MaintenanceStageVO>().Where(o => o.LocalName.IsLike(code, MatchMode.Anywhere) || o.EnglishName.IsLike(code, MatchMode.Anywhere) || o.Code.IsLike(code, MatchMode.Anywhere) ).Fetch(o => o.PropertyUsers).Eager.TransformUsing(Transformers.DistinctRootEntity).ListAsync();
        }

        #endregion

        #region Exist

        /// <summary>
        /// Counts other stages, those with a different Id, that have this Number. The stage being
        /// edited is never counted, and any count above zero means a clash.
        /// </summary>
        public async Task<bool> isNumberExist(MaintenanceStageVO maintenanceStage)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceStage.Id)
			FROM MaintenanceStageVO as maintenanceStage

            WHERE maintenanceStage.Number= :number
			AND maintenanceStage.Id <> :id
			");

            var obj = await query.SetParameter("number", maintenanceStage.Number).
                SetParameter("id", maintenanceStage.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same rule as isNumberExist, but on Code.
        /// </summary>
        public async Task<bool> isCodeExist(MaintenanceStageVO maintenanceStage)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceStage.Id)
			FROM MaintenanceStageVO as maintenanceStage

            WHERE maintenanceStage.Code= :code
			AND maintenanceStage.Id <> :id
			");

            var obj = await query.SetParameter("code", maintenanceStage.Code).
                SetParameter("id", maintenanceStage.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Numbers

        /// <summary>
        /// Takes the maximum Number over all stages; getLast uses it to find the newest-numbered
        /// stage.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            return await Session.QueryOver<MaintenanceStageVO>().Select(Projections.Max(Projections.Property(nameof(MaintenanceStageVO.Number)))).ReadOnly().SingleOrDefaultAsync<int>();
        }

        public async Task<int> GetFirstNumber()
        {
            return await Session.QueryOver<MaintenanceStageVO>().Select(Projections.Min(Projections.Property(nameof(MaintenanceStageVO.Number)))).ReadOnly().SingleOrDefaultAsync<int>();
        }

        public async Task<MaintenanceStageVO> getFirst()
        {
            var firstNumber = await GetFirstNumber();
            return await GetMaintenanceStageByNumber(firstNumber);
        }

        public async Task<MaintenanceStageVO> getLast()
        {
            var lastNumber = await GetLastNumber();
            return await GetMaintenanceStageByNumber(lastNumber);
        }

        /// <summary>
        /// Tries only number + 1, for example 9 gives 10. No stage with exactly that number means
        /// null.
        /// </summary>
        public async Task<MaintenanceStageVO> getNext(int number)
        {
            var nextNumber = ++number;
            return await GetMaintenanceStageByNumber(nextNumber);
        }

        /// <summary>
        /// Tries only number - 1, for example 9 gives 8, with the same null result when it is
        /// absent.
        /// </summary>
        public async Task<MaintenanceStageVO> getPrevious(int number)
        {
            var previousNumber = --number;
            return await GetMaintenanceStageByNumber(previousNumber);
        }

        /// <summary>
        /// The entity's LocalName alone is bound. It is compared with both name columns of every
        /// other stage.
        /// </summary>
        public async Task<bool> IsExistName(MaintenanceStageVO maintenanceStage)
        {

            var query = Session.CreateQuery(@"
            SELECT COUNT (maintenanceStage.Id)
			FROM MaintenanceStageVO as maintenanceStage

            WHERE
            ( maintenanceStage.LocalName= :name OR maintenanceStage.EnglishName= :name)
			AND maintenanceStage.Id <> :id
			");

            var obj = await query.SetParameter("name", maintenanceStage.LocalName).SetParameter("id", maintenanceStage.Id).UniqueResultAsync<long>();

            if (obj > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the highest IdNumber plus one, for example 12 becomes 13.
        /// </summary>
        public async Task<int> getLastIdNumber()
        {
            return await Session.QueryOver<MaintenanceStageVO>().Select(Projections.Max(Projections.Property(nameof(MaintenanceStageVO.IdNumber)))).ReadOnly().SingleOrDefaultAsync<int>() + 1;
        }

        #endregion

        #region Lookup Data

        /// <summary>
        /// currentUser must not be null, because UserType is read before anything else. An admin is
        /// replaced by null, which sets AllUsers to 1 so every stage passes.
        /// </summary>
        public async Task<IList<MaintenanceStageVO>> GetMaintenanceStageProperty(UserVO currentUser, string code)
        {
            if (currentUser.UserType == UserVO.UserTypes.Admin)
            {
                currentUser = null;
            }

            // Unlike the request property lookup, there is no branch test. A stage passes if it is
            // linked to this user, if AllUsers is 1, or if no PropertyUserVO refers to it. A
            // non-admin therefore sees unlinked stages and stages linked to them, but not stages
            // linked only to others.
            var list = await Session.CreateQuery(@"
            SELECT maintenanceStage.Id,maintenanceStage.Code,maintenanceStage.Number,maintenanceStage.LocalName,maintenanceStage.EnglishName
			FROM MaintenanceStageVO as maintenanceStage

			WHERE

            (
                maintenanceStage.Id IN (SELECT propertyUser.MaintenanceStage.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                OR 1 =:AllUsers
                OR
                (
                    (SELECT COUNT(*) from PropertyUserVO as propertyUser WHERE propertyUser.MaintenanceStage.Id = maintenanceStage.Id) = 0
                )
            )
			")
            .SetParameter("user", currentUser != null ? currentUser.Id : Guid.Empty)
            .SetParameter("AllUsers", currentUser == null ? 1 : 0)
            .SetReadOnly(true).ListAsync();

            var propertyUserList = new List<MaintenanceStageVO>();

            // Each row is an object array in SELECT order. Number is converted with
            // Convert.ToInt32, and only these five fields are set on each new stage object.
            foreach (dynamic item in list)
            {
                var propertyUser = new MaintenanceStageVO();

                propertyUser.Id = item[0];
                propertyUser.Code = Convert.ToString(item[1]);
                propertyUser.Number = Convert.ToInt32(item[2]);
                propertyUser.LocalName = Convert.ToString(item[3]);
                propertyUser.EnglishName = Convert.ToString(item[4]);

                propertyUserList.Add(propertyUser);
            }

            return propertyUserList;

        }

        #endregion

    }
}
