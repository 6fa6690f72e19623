/*
 * Manages maintenance job property records through one data-access object. Persist validates a
 * record, fills a zero IdNumber from the store and then merges it, while GetNew gives a fresh
 * record the next number. The default property is created only when needed:
 * GetMaintenanceJobDefault and GetDefaultPropertyId query the store, and if nothing is found they
 * build a record through GetNew and Persist and then query again. Validation failures surface as
 * BEException, so any of these calls may throw before anything is written.
 */
using Data;
using Data.DAO;
using Data.DAO.Maintenance;
using Data.VO.Maintenance;
using NHibernate.Linq;
using System.Threading.Tasks;

namespace Business.Maintenance
{
    public class MaintenanceJobPropertyBE
    {
        /// <summary>
        /// Each instance of this class creates its own data-access object.
        /// </summary>
        MaintenanceJobPropertyDAO _dao = new MaintenanceJobPropertyDAO();
        //---------------------------------------------------------
        public async Task<string> DeleteBy(MaintenanceJobPropertyVO maintenanceJobProperty)
        {
            return await _dao.DeleteAsync(maintenanceJobProperty);
        }
        public async Task<string> Persist(MaintenanceJobPropertyVO property)
        {
            // Validation comes before numbering and merging, so a rejected record never reaches
            // the merge call.
            await validate(property);
            // Zero means the record has no IdNumber yet, and the value returned by getLastIdNumber
            // is assigned unchanged.
            if (property.IdNumber == 0)
                property.IdNumber = await _dao.getLastIdNumber();
            return await _dao.MergeAsync(property);
        }
        //---------------------------------------------------------
        async Task validate(MaintenanceJobPropertyVO property)
        {
            // Checks run in order and the first failure throws; an empty LocalName is rejected
            // before any store lookup.
            if (string.IsNullOrEmpty(property.LocalName))
                throw new BEException(property.Name, BEException.MessageNumber.NameIsExist);
            if (await _dao.IsExistName(property))
                throw new BEException(property.Name, BEException.MessageNumber.NameIsExist);
            if (await _dao.isCodeExist(property))
                throw new BEException(property.Code, BEException.MessageNumber.CodeExist);
            if (await _dao.isNumberExist(property))
                throw new BEException(property.Number.ToString(), BEException.MessageNumber.CodeExist);
        }

        //---------------------------------------------------------
        public async Task<MaintenanceJobPropertyVO> GetNew()
        {
            MaintenanceJobPropertyVO maintenanceJobProperty = new MaintenanceJobPropertyVO();
            // The new number follows the highest stored one: if the last number is 41, the record
            // gets number 42 and code "42".
            maintenanceJobProperty.Number = await _dao.GetLastNumber() + 1;
            maintenanceJobProperty.Code = maintenanceJobProperty.Number.ToString();
            return maintenanceJobProperty;
        }
        //---------------------------------------------------------
        public async Task<string> CreateDefaultProperty()
        {
            MaintenanceJobPropertyVO property = await GetNew();
            property.LocalName = "مهمة صيانة";
            property.EnglishName = "Maintenance Job";
            property.IsDefault = 1;
            // The default goes through Persist, so it is validated like any other record and
            // throws if its name, code or number collides with an existing one.
            return await Persist(property);
        }
        //---------------------------------------------------------
        public async Task<MaintenanceJobPropertyVO> GetMaintenanceJobDefault()
        {
            MaintenanceJobPropertyVO property = await _dao.GetMaintenanceJobDefault();
            if (property == null)
            {
                // The message returned by the creation is discarded, and the record is fetched
                // again so the caller receives the stored copy.
                await CreateDefaultProperty();
                property = await _dao.GetMaintenanceJobDefault();
            }
            return property;
        }
        //---------------------------------------------------------
        public async Task<System.Guid> GetDefaultPropertyId()
        {
            System.Guid id = await _dao.GetDefaultPropertyId();
            // Guid.Empty is the not-found signal here, in the same way that null is in
            // GetMaintenanceJobDefault.
            if (id == System.Guid.Empty)
            {
                await CreateDefaultProperty();
                id = await _dao.GetDefaultPropertyId();
            }
            return id;
        }
        //---------------------------------------------------------
    }
}
