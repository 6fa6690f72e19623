/*
 * Reads maintenance job property records through the NHibernate Session inherited from
 * RepositoryBase. Single-record lookups by default flag, id or number load Branch and
 * PropertyUsers eagerly. Alongside them sit a text search, duplicate checks that leave out the
 * record's own Id, and min/max number projections. The navigation methods first work out a number
 * and then load that exact number through the private GetMaintenanceJobByNumber.
 * GetMaintenanceJobProperty builds partly filled records from a projection, filtered by the
 * caller's branch and user assignments unless the caller is an admin.
 */
using Data.VO;
using Data.VO.Maintenance;
using NHibernate.Criterion;
using NHibernate.Transform;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.Maintenance.MaintenanceJobPropertyVO;

namespace Data.DAO.Maintenance
{
    public class MaintenanceJobPropertyDAO : RepositoryBase
    {
        /// <summary>
        /// Picks the record whose IsDefault equals 1 and returns null when no record carries the
        /// flag.
        /// </summary>
        public async Task<MaintenanceJobPropertyVO> GetMaintenanceJobDefault()
        {
            MaintenanceJobPropertyVO job = await
              Session.QueryOver<MaintenanceJobPropertyVO>()
              .Where(o => o.IsDefault == 1)
              .Fetch(o=>o.Branch).Eager
              .Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();

            return job;
        }
        /// <summary>
        /// Projects only the Id column, so the caller gets a Guid value instead of a record; with
        /// no default record it is the Guid default value, not null.
        /// </summary>
        public async Task<Guid> GetDefaultPropertyId()
        {
            Guid ProperyId = await
               Session.QueryOver<MaintenanceJobPropertyVO>()
              .Where(o => o.IsDefault == 1)
              .Select(x => x.Id)
               .SingleOrDefaultAsync<Guid>();

            return ProperyId;
        }
        public async Task<MaintenanceJobPropertyVO> GetMaintenanceJobById(Guid maintenanceJobId)
        {
            MaintenanceJobPropertyVO job = await
              Session.QueryOver<MaintenanceJobPropertyVO>()
              .Where(o => o.Id == maintenanceJobId)
              .Fetch(o => o.Branch).Eager
              .Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();

            return job;
        }
        /// <summary>
        /// Shared by getFirst, getLast, getNext and getPrevious; it matches the number exactly and
        /// returns null when no record has it.
        /// </summary>
        async Task<MaintenanceJobPropertyVO> GetMaintenanceJobByNumber(int number)
        {
            MaintenanceJobPropertyVO job = await
              Session.QueryOver<MaintenanceJobPropertyVO>()
              .Where(o => o.Number == number)
              .Fetch(o => o.Branch).Eager
              .Fetch(o => o.PropertyUsers).Eager.SingleOrDefaultAsync();

            return job;
        }

        public async Task<IList<MaintenanceJobPropertyVO>> GetMaintenanceJobsBy(string code)
        {
            // A null search text becomes "" so that MatchMode.Anywhere builds a pattern matching
            // every record instead of failing on null.
            if (code == null) code = "";
            // The eager join on PropertyUsers returns one row per assigned user, so
            // DistinctRootEntity collapses them; a job with three users would otherwise appear
            // three times.
            IList<MaintenanceJobPropertyVO> jobList = await
                Session.QueryOver<MaintenanceJobPropertyVO>()
                .Where(o =>
                o.LocalName.IsLike(code, NHibernate.Criterion.MatchMode.Anywhere) ||
                o.EnglishName.IsLike(code, NHibernate.Criterion.MatchMode.Anywhere) ||
                o.Code.IsLike(code, NHibernate.Criterion.MatchMode.Anywhere))
                .Fetch(o => o.Branch).Eager
               .Fetch(o => o.PropertyUsers).Eager
                .TransformUsing(Transformers.DistinctRootEntity)
                .ListAsync();
            return jobList;
        }

        /// <summary>
        /// Counts other records with the same Number; excluding the record's own Id keeps an edited
        /// record from colliding with itself.
        /// </summary>
        public async Task<bool> isNumberExist(MaintenanceJobPropertyVO maintenanceJobProperty)
        {
            bool list;

            list = await Session.CreateQuery(
                @"
            SELECT COUNT (maintenanceJobProperty.Id)
			FROM MaintenanceJobPropertyVO as maintenanceJobProperty

            WHERE maintenanceJobProperty.Number= :number
			AND maintenanceJobProperty.Id <> :id
			")
               .SetParameter("number", maintenanceJobProperty.Number)
               .SetParameter("id", maintenanceJobProperty.Id)
               .UniqueResultAsync<long>() > 0;
            return list;
        }
        /// <summary>
        /// Same pattern as isNumberExist, applied to Code.
        /// </summary>
        public async Task<bool> isCodeExist(MaintenanceJobPropertyVO maintenanceJobProperty)
        {
            bool list;

            list = await Session.CreateQuery(
                @"
            SELECT COUNT (maintenanceJobProperty.Id)
			FROM MaintenanceJobPropertyVO as maintenanceJobProperty

            WHERE maintenanceJobProperty.Code= :code
			AND maintenanceJobProperty.Id <> :id
			")
               .SetParameter("code", maintenanceJobProperty.Code)
               .SetParameter("id", maintenanceJobProperty.Id)
               .UniqueResultAsync<long>() > 0;
            return list;
        }
        /// <summary>
        /// Returns the highest Number as it stands, without adding one.
        /// </summary>
        public async Task<int> GetLastNumber()
        {
            int maintenanceJobPropertyNumberLast = await Session.QueryOver<MaintenanceJobPropertyVO>()

              .Select(Projections.Max("Number"))
              .ReadOnly()
              .SingleOrDefaultAsync<int>();

            return maintenanceJobPropertyNumberLast;

        }
        public async Task<int> GetFirstNumber()
        {

            int maintenanceJobPropertyNumberFirst = await Session.QueryOver<MaintenanceJobPropertyVO>()

            .Select(Projections.Min("Number"))
            .ReadOnly()
            .SingleOrDefaultAsync<int>();

            return maintenanceJobPropertyNumberFirst;

        }

        /// <summary>
        /// The lowest Number is looked up first and then loaded, so this takes two queries.
        /// </summary>
        public async Task<MaintenanceJobPropertyVO> getFirst()
        {
            int number = await GetFirstNumber();
            return await GetMaintenanceJobByNumber(number);
        }
        public async Task<MaintenanceJobPropertyVO> getLast()
        {
            int number = await GetLastNumber();
            return await GetMaintenanceJobByNumber( number);

        }
        /// <summary>
        /// Steps exactly one number forward: from 7 it loads 8, and if no record has 8 the result
        /// is null even when 9 exists.
        /// </summary>
        public async Task<MaintenanceJobPropertyVO> getNext(int number)
        {
            number  += 1;
            return await GetMaintenanceJobByNumber( number);

        }

        /// <summary>
        /// Steps exactly one number back, with the same null result when that number is missing.
        /// </summary>
        public async Task<MaintenanceJobPropertyVO> getPrevious(int number)
        {
            number -= 1;
            return await GetMaintenanceJobByNumber( number);

        }
        /// <summary>
        /// Only LocalName is bound to :name and compared against both name columns. A LocalName of
        /// "Pump" therefore matches another record whose LocalName or EnglishName is "Pump".
        /// </summary>
        public async Task<bool> IsExistName(MaintenanceJobPropertyVO maintenanceJobProperty)
        {
            bool list;

            list = await Session.CreateQuery(
                @"
            SELECT COUNT (maintenanceJobProperty.Id)
			FROM MaintenanceJobPropertyVO as maintenanceJobProperty

            WHERE
            ( maintenanceJobProperty.LocalName= :name OR maintenanceJobProperty.EnglishName= :name)
			AND maintenanceJobProperty.Id <> :id
			")
               .SetParameter("name", maintenanceJobProperty.LocalName)
               .SetParameter("id", maintenanceJobProperty.Id)
               .UniqueResultAsync<long>() > 0;
            return list;
        }
        /// <summary>
        /// Adds one to the highest IdNumber to give the next value: a maximum of 41 returns 42.
        /// </summary>
        public async Task<int> getLastIdNumber()
        {
            int maintenanceJobPropertyIdNumberLast = await Session.QueryOver<MaintenanceJobPropertyVO>()

             .Select(Projections.Max("IdNumber"))
             .ReadOnly()
             .SingleOrDefaultAsync<int>();

            return maintenanceJobPropertyIdNumberLast + 1;
        }

        public async Task<IList<MaintenanceJobPropertyVO>> GetMaintenanceJobProperty(UserVO currentUser)
        {
            // An admin is replaced by null, which sets AllUsers and AllBranchs to 1 below, so both
            // filters accept every record.
            if (currentUser.UserType == UserVO.UserTypes.Admin)
                currentUser = null;
            // A record passes when it matches the user's branch (or branches are not filtered) and
            // when it is assigned to the user, users are not filtered, or it has no assignments at
            // all. Guid.Empty fills the id parameters when their flag disables the filter.
            IList list = await Session.CreateQuery(
                @"
            SELECT maintenanceJobProperty.Id,maintenanceJobProperty.LocalName,maintenanceJobProperty.EnglishName,maintenanceJobProperty.ImageIco
			FROM MaintenanceJobPropertyVO as maintenanceJobProperty

            LEFT JOIN maintenanceJobProperty.Branch as branch

			WHERE
            (branch.Id= :branchId OR 1=:AllBranchs)
            AND
            (
                maintenanceJobProperty.Id IN (SELECT propertyUser.MaintenanceJobProperty.Id from PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                OR 1 =:AllUsers
                OR
                (
                    (SELECT COUNT(*) from PropertyUserVO as propertyUser WHERE propertyUser.MaintenanceJobProperty.Id = maintenanceJobProperty.Id) = 0
                )
            )
			")

                .SetParameter("user", currentUser != null ? currentUser.Id : Guid.Empty)
               .SetParameter("AllUsers", currentUser == null ? 1 : 0)
               .SetParameter("branchId", currentUser != null && currentUser.Branch != null ? currentUser.Branch.Id : Guid.Empty)
               .SetParameter("AllBranchs", currentUser != null && currentUser.Branch != null ? 0 : 1)
               .SetReadOnly(true)
               .ListAsync();



            IList<MaintenanceJobPropertyVO> propertyList = new List<MaintenanceJobPropertyVO>();

            MaintenanceJobPropertyVO property;
            // Each row is a list in SELECT column order: Id, LocalName, EnglishName, ImageIco.
            foreach (IList singleData in list)
            {

                // Only four fields are filled; Branch and PropertyUsers stay unset on these
                // records.
                property = new MaintenanceJobPropertyVO();
                property.Id = (Guid)singleData[0];
                property.LocalName = Convert.ToString(singleData[1]);
                property.EnglishName = Convert.ToString(singleData[2]);
                property.ImageIco = (byte[])singleData[3];


                propertyList.Add(property);
            }

            return propertyList;
        }


    }
}
