/*
 * Manages maintenance request property records by validating and merging them, deleting them, and
 * preparing a new one numbered after the last. It also makes sure a default property exists. The
 * two default lookups read the default through the DAO, and when none is found they build one
 * through GetNew and Persist, so it gets the next number and the same validation. They then read
 * it again.
 */
using Data.VO.Maintenance;
using Data.DAO.Maintenance;
using System;
using System.Threading.Tasks;
using static Business.BEException;

namespace Business.Maintenance
{
    public class MaintenanceRequestPropertyBE
    {
        MaintenanceRequestPropertyDAO _dao = new MaintenanceRequestPropertyDAO();

        public async Task<string> DeleteBy(MaintenanceRequestPropertyVO maintenanceRequestProperty)
        {
            return await _dao.DeleteAsync(maintenanceRequestProperty);
        }

        /// <summary>
        /// Validation runs first. An IdNumber of 0 is then filled from the DAO's getLastIdNumber.
        /// </summary>
        public async Task<string> Persist(MaintenanceRequestPropertyVO property)
        {
            await validate(property);

            if (property.IdNumber == 0)
            {
                property.IdNumber = await _dao.getLastIdNumber();
            }
            return await _dao.MergeAsync(property);
        }

        /// <summary>
        /// Rejects an empty local name, and any name, code or number the DAO reports as already
        /// used, throwing at the first failure.
        /// </summary>
        private async Task validate(MaintenanceRequestPropertyVO property)
        {
            if (string.IsNullOrEmpty(property.LocalName))
            {
                throw new BEException(property.Name, MessageNumber.NameIsExist);
            }

            if (await _dao.IsExistName(property))
            {
                throw new BEException(property.Name, MessageNumber.NameIsExist);
            }

            if (await _dao.isCodeExist(property))
            {
                throw new BEException(property.Code, MessageNumber.NumerExist);
            }

            if (await _dao.isNumberExist(property))
            {
                throw new BEException(property.Number.ToString(), MessageNumber.NumerExist);
            }
        }

        public async Task<MaintenanceRequestPropertyVO> GetNew()
        {
            MaintenanceRequestPropertyVO maintenanceRequestProperty = new MaintenanceRequestPropertyVO();
            // The code is the new number as text, so a last number of 7 gives Number 8 and Code
            // "8".
            maintenanceRequestProperty.Number = await _dao.GetLastNumber() + 1;
            maintenanceRequestProperty.Code = maintenanceRequestProperty.Number.ToString();
            return maintenanceRequestProperty;
        }

        public async Task<string> CreateDefaultProperty()
        {
            MaintenanceRequestPropertyVO maintenanceRequestProperty = await GetNew();

            maintenanceRequestProperty.LocalName = "طلب صيانة";
            maintenanceRequestProperty.EnglishName = "Maintenance Request";
            maintenanceRequestProperty.IsDefault = 1;
            return await Persist(maintenanceRequestProperty);
        }

        public async Task<MaintenanceRequestPropertyVO> GetMaintenanceRequestDefault()
        {
            MaintenanceRequestPropertyVO maintenanceRequestProperty = await _dao.GetMaintenanceRequestDefault();

            // When no default exists, one is created and read back. If Persist rejects it, the
            // BEException reaches the caller.
            if(maintenanceRequestProperty == null)
            {
                await CreateDefaultProperty();
                maintenanceRequestProperty = await _dao.GetMaintenanceRequestDefault();
            }

            return maintenanceRequestProperty;
        }
        
        public async Task<Guid> GetDefaultMaintenanceRequestPropertyId()
        {
            Guid currentCulture = await _dao.GetDefaultMaintenanceRequestPropertyId();
            // Guid.Empty from the DAO means no default exists yet, which triggers the same
            // create-and-reread step.
            if (currentCulture == Guid.Empty)
            {
                await CreateDefaultProperty();
                currentCulture = await _dao.GetDefaultMaintenanceRequestPropertyId();
            }

            return currentCulture;
        }

        /// <summary>Maintenance request properties whose code or name contains the text.</summary>
        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestPropertyBy(string searchText)
            => await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestsBy(searchText ?? string.Empty);
    }
}
