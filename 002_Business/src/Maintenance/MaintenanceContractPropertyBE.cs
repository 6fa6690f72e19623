/*
 * Saves and supplies maintenance contract properties, the settings shared by all contracts of one
 * kind. Persist validates, may attach a root amortization, fills IdNumber when it is zero, and
 * merges. GetMaintenanceContractDefault creates and saves a default property the first time none
 * is found.
 */
using Business.FixedAsset;
using Data.VO.Commons;
using Data.DAO.Maintenance;
using Data.VO.Maintenance;
using System.Threading.Tasks;

namespace Business.Maintenance
{
    public class MaintenanceContractPropertyBE
    {
        MaintenanceContractPropertyDAO _dao = new MaintenanceContractPropertyDAO();
        async public Task<string> DeleteBy(MaintenanceContractPropertyVO maintenanceContractProperty)
        {
            return await _dao.DeleteAsync(maintenanceContractProperty);
        }

        /// <summary>
        /// IdNumber uses the DAO value exactly as returned, unlike GetNew, which adds one to the
        /// last number.
        /// </summary>
        async public Task<string> Persist(MaintenanceContractPropertyVO property)
        {
            await validate(property);
            await CreateRevenueAndExpenseAllocation(property);

            if (property.IdNumber == 0)
            {
                property.IdNumber = await _dao.getLastIdNumber();
            }

            return await _dao.MergeAsync(property);
        }

        /// <summary>
        /// Runs only when allocation is on and no amortization exists yet. It creates a Main-node
        /// amortization named after the property. MaintenanceContractBE.CreateAmortization hangs
        /// each contract's amortization under it.
        /// </summary>
        private async Task CreateRevenueAndExpenseAllocation(MaintenanceContractPropertyVO property)
        {
            if (property.EnableExpenseAndRevenueAllocation == CommonVO.ToggleOption.No
               || property.Amortization != null)
            {
                return;
            }

            property.Amortization = await new AmortizationBE().GetNewAmortization(null);
            property.Amortization.LocalName = property.LocalName;
            property.Amortization.EnglishName = property.EnglishName;
            property.Amortization.NodeType = Data.VO.FixedAsset.AmortizationVO.NodeTypes.Main;
        }

        /// <summary>
        /// LocalName must be set. A duplicate name, code or number each throws a BEException; the
        /// duplicate-name case uses the FieldIsNull message.
        /// </summary>
        async private Task validate(MaintenanceContractPropertyVO property)
        {
            if(string.IsNullOrEmpty(property.LocalName))
            {
                throw new BEException(property.Name, BEException.MessageNumber.FieldIsNull);
            }

            if (await _dao.IsExistName(property))
            {
                throw new BEException(property.Name, BEException.MessageNumber.FieldIsNull);
            }
            if (await _dao.isCodeExist(property))
            {
                throw new BEException(property.Code, BEException.MessageNumber.CodeExist);
            }
            if (await _dao.isNumberExist(property))
            {
                throw new BEException(property.Number.ToString(), BEException.MessageNumber.NumerExist);
            }
        }
        /// <summary>
        /// The code mirrors the number, so a last number of 7 gives Number 8 and Code "8".
        /// </summary>
        async public Task<MaintenanceContractPropertyVO> GetNew()
        {
            MaintenanceContractPropertyVO maintenanceContractProperty = new MaintenanceContractPropertyVO();
            maintenanceContractProperty.Number = await _dao.GetLastNumber() + 1;
            maintenanceContractProperty.Code = maintenanceContractProperty.Number.ToString();
            return maintenanceContractProperty;
        }

        async public Task<string> CreateDefaultProperty()
        {
            MaintenanceContractPropertyVO property = await GetNew();
            property.LocalName = "عقد صيانة";
            property.EnglishName = "Maintenance Contract";
            property.IsDefault = 1;
            return await Persist(property);
        }
        /// <summary>
        /// When no default exists, one is created and then read back, so the caller gets the stored
        /// copy.
        /// </summary>
        async public Task<MaintenanceContractPropertyVO> GetMaintenanceContractDefault()
        {
            MaintenanceContractPropertyVO maintenanceContractProperty = await _dao.GetMaintenanceContractDefault();

            if (maintenanceContractProperty == null)
            {
                await CreateDefaultProperty();
                maintenanceContractProperty = await _dao.GetMaintenanceContractDefault();
            }
            return maintenanceContractProperty;
        }
    }
}
