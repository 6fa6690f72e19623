using Data.VO.HR.HRCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Data.DAO.HR.HRCommon
{
    /// <summary>
    /// Employee request types (the forms a request is filled in on).
    /// </summary>
    public class EmployeeRequestPropertyDAO : RepositoryBase
    {
        public async Task<EmployeeRequestPropertyVO> GetEmployeeRequestPropertyByID(Guid id)
        {
            return await Session.GetAsync<EmployeeRequestPropertyVO>(id);
        }

        public async Task<EmployeeRequestPropertyVO> GetEmployeeRequestPropertyBy(Guid id)
        {
            return await Session.GetAsync<EmployeeRequestPropertyVO>(id);
        }

        /// <summary>
        /// The types the user may use: of the user's branch (or all for a user without branch),
        /// and linked to the user or to no user at all. An admin gets every type.
        /// </summary>
        public async Task<IList<EmployeeRequestPropertyVO>> GetEmployeeRequestProperty(UserVO currentUser)
        {
            if (currentUser.UserType == UserVO.UserTypes.Admin)
                currentUser = null;
            return await Session.CreateQuery(@"
                SELECT property
                FROM EmployeeRequestPropertyVO as property
                LEFT JOIN property.Branch as branch
                WHERE (branch.Id = :branchId OR 1 = :AllBranchs)
                    AND (property.Id IN (SELECT propertyUser.EmployeeRequestProperty.Id FROM PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                        OR 1 = :AllUsers
                        OR (SELECT COUNT(*) FROM PropertyUserVO as propertyUser WHERE propertyUser.EmployeeRequestProperty.Id = property.Id) = 0)
                ORDER BY property.Number")
                .SetParameter("user", currentUser?.Id ?? Guid.Empty)
                .SetParameter("AllUsers", currentUser == null ? 1 : 0)
                .SetParameter("branchId", currentUser?.Branch?.Id ?? Guid.Empty)
                .SetParameter("AllBranchs", currentUser?.Branch == null ? 1 : 0)
                .ListAsync<EmployeeRequestPropertyVO>();
        }

        /// <summary>
        /// Types whose code or name contains the text. Rows: Id, Code, Number, EnglishName,
        /// LocalName, Note, CreatedDate.
        /// </summary>
        public async Task<IList> GetPropertyBy(string name)
        {
            return await Session.CreateQuery(@"
                SELECT property.Id, property.Code, property.Number, property.EnglishName, property.LocalName, property.Note, property.CreatedDate
                FROM EmployeeRequestPropertyVO as property
                WHERE property.Code LIKE :name OR property.LocalName LIKE :name OR property.EnglishName LIKE :name
                ORDER BY property.Number")
                .SetParameter("name", "%" + name + "%")
                .SetReadOnly(true)
                .ListAsync();
        }

        /// <summary>
        /// The code of the highest-numbered type, "0" when there is none.
        /// </summary>
        public async Task<string> GetEmployeeRequestPropertyCode()
        {
            return await Session.CreateQuery("SELECT property.Code FROM EmployeeRequestPropertyVO as property ORDER BY property.Number DESC")
                .SetMaxResults(1)
                .UniqueResultAsync<string>() ?? "0";
        }

        /// <summary>
        /// The next type number.
        /// </summary>
        public async Task<int> getLastEmployeeRequestPropertyNumber()
        {
            return (await Session.CreateQuery("SELECT MAX(property.Number) FROM EmployeeRequestPropertyVO as property")
                .UniqueResultAsync<int?>() ?? 0) + 1;
        }

        public async Task<bool> IsCodeExist(string code)
        {
            return await Session.CreateQuery("SELECT COUNT(property.Id) FROM EmployeeRequestPropertyVO as property WHERE property.Code = :code")
                .SetParameter("code", code)
                .UniqueResultAsync<long>() > 0;
        }
    }
}
