using System;
using Data.DAO.Commons;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Maintenance;

namespace Data.DAO.Maintenance
{
    /// <summary>
    /// Data access for maintenance contract properties (the kinds of contract): the default one,
    /// search, duplicate checks and numbering.
    /// </summary>
    public class MaintenanceContractPropertyDAO : RepositoryBase
    {
        /// <summary>The property marked default, or null.</summary>
        public async Task<MaintenanceContractPropertyVO> GetMaintenanceContractDefault()
        {
            return await Session.CreateQuery("FROM MaintenanceContractPropertyVO as property WHERE property.IsDefault = 1 ORDER BY property.Number")
                .SetMaxResults(1)
                .UniqueResultAsync<MaintenanceContractPropertyVO>();
        }

        public async Task<MaintenanceContractPropertyVO> GetMaintenanceContractById(Guid id)
        {
            return await Session.GetAsync<MaintenanceContractPropertyVO>(id);
        }

        /// <summary>The properties whose code or name holds the text; every one for null or empty text.</summary>
        public async Task<IList<MaintenanceContractPropertyVO>> GetMaintenanceContractsBy(string text)
        {
            return await Session.CreateQuery(@"
            FROM MaintenanceContractPropertyVO as property
            WHERE property.Code LIKE :text OR property.LocalName LIKE :text OR property.EnglishName LIKE :text
            ORDER BY property.Number")
                .SetParameter("text", $"%{text}%")
                .ListAsync<MaintenanceContractPropertyVO>();
        }

        /// <summary>The property of the contract, or null.</summary>
        public async Task<MaintenanceContractPropertyVO> GetMaintenanceContractPropertyByContractId(Guid maintenanceContractId)
        {
            return await Session.CreateQuery("SELECT contract.MaintenanceContractProperty FROM MaintenanceContractVO as contract WHERE contract.Id = :id")
                .SetParameter("id", maintenanceContractId)
                .UniqueResultAsync<MaintenanceContractPropertyVO>();
        }

        /// <summary>
        /// The properties the user may use: those of the user's branch (every branch when the user
        /// has none) given to the user or to nobody; an admin gets all.
        /// </summary>
        public async Task<IList<MaintenanceContractPropertyVO>> GetMaintenanceContractProperty(UserVO currentUser)
        {
            if (currentUser.UserType == UserVO.UserTypes.Admin)
                currentUser = null;
            return await Session.CreateQuery(@"
                SELECT property
                FROM MaintenanceContractPropertyVO as property
                LEFT JOIN property.Branch as branch
                WHERE (branch.Id = :branchId OR 1 = :AllBranchs)
                    AND (property.Id IN (SELECT propertyUser.MaintenanceContractProperty.Id FROM PropertyUserVO as propertyUser WHERE propertyUser.UserProperty.Id = :user)
                        OR 1 = :AllUsers
                        OR (SELECT COUNT(*) FROM PropertyUserVO as propertyUser WHERE propertyUser.MaintenanceContractProperty.Id = property.Id) = 0)
                ORDER BY property.Number")
                .SetParameter("user", currentUser?.Id ?? Guid.Empty)
                .SetParameter("AllUsers", currentUser == null ? 1 : 0)
                .SetParameter("branchId", currentUser?.Branch?.Id ?? Guid.Empty)
                .SetParameter("AllBranchs", currentUser?.Branch == null ? 1 : 0)
                .ListAsync<MaintenanceContractPropertyVO>();
        }

        /// <summary>Whether another property holds the local name as its local or English name.</summary>
        public async Task<bool> IsExistName(MaintenanceContractPropertyVO property)
        {
            return await Session.CreateQuery(@"
            SELECT COUNT(property.Id) FROM MaintenanceContractPropertyVO as property
            WHERE (property.LocalName = :name OR property.EnglishName = :name) AND property.Id <> :id")
                .SetParameter("name", property.LocalName)
                .SetParameter("id", property.Id)
                .UniqueResultAsync<long>() > 0;
        }

        public Task<bool> isCodeExist(MaintenanceContractPropertyVO property) => this.IsCodeExist<MaintenanceContractPropertyVO>(property.Id, property.Code);

        public async Task<bool> isNumberExist(MaintenanceContractPropertyVO property)
        {
            return await Session.CreateQuery("SELECT COUNT(property.Id) FROM MaintenanceContractPropertyVO as property WHERE property.Number = :number AND property.Id <> :id")
                .SetParameter("number", property.Number)
                .SetParameter("id", property.Id)
                .UniqueResultAsync<long>() > 0;
        }

        /// <summary>The highest property number; 0 when there is none.</summary>
        public async Task<int> GetLastNumber()
        {
            return await Session.CreateQuery("SELECT MAX(property.Number) FROM MaintenanceContractPropertyVO as property").UniqueResultAsync<int>();
        }

        /// <summary>The next free IdNumber: the highest plus one, 1 when there is none.</summary>
        public async Task<int> getLastIdNumber()
        {
            return await Session.CreateQuery("SELECT MAX(property.IdNumber) FROM MaintenanceContractPropertyVO as property").UniqueResultAsync<int>() + 1;
        }
    }
}
