/*
 * Manages maintenance-contract properties, whose ids the contract lookups use as a scope. Saving,
 * new records, deletion and creation of the default go through MaintenanceContractPropertyBE, and
 * lookups go to MaintenanceContractPropertyDAO. The search makes sure a default property exists:
 * an empty result triggers creation and one more query.
 */
using Business.Maintenance;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Maintenance;
using Data.VO.RealEstate;

namespace FDM.Maintenance
{
    public class MaintenanceContractPropertyFDM : FDMBase
    {
        public async Task<string> DeleteBy(MaintenanceContractPropertyVO maintenanceContractProperty)
        {
            return await new MaintenanceContractPropertyBE().DeleteBy(maintenanceContractProperty);
        }

        public class MaintenanceContractPropertySearch : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string? Note { get; set; }
            public CostCenterVO? CostCenter { get; set; }
            public CustomerSupplierVO? Customer { get; set; }
            public CustomerSupplierVO? InsuranceCompany { get; set; }
            public CustomerSupplierVO? MaintenanceCompany { get; set; }
            public RepresentativeVO? Representative { get; set; }
            public virtual MaintenanceModuleVO? MaintenanceElement { get; set; }
            public virtual MaintenanceModuleVO? MaintenanceModel { get; set; }
            public RentPriceVO.RentalKinds? RentalKind { get; set; }
            public RealEstateUnitVO? RealEstateUnit { get; set; }
            public LeaseVO.DateSearch DateSearch { get; set; }
        }
        /// <summary>
        /// Only search.Code reaches the DAO. When the first query returns null or zero rows,
        /// CreateDefaultProperty is awaited and the same query runs once more. For example, a store
        /// with no properties gives an empty list, the default is created, and the second query's
        /// result is returned as it is. There is no further retry, so that result can still be null
        /// or empty.
        /// </summary>
        public async Task<IList<MaintenanceContractPropertyVO>?> GetMaintenanceContractsBy(MaintenanceContractPropertySearch search)
        {

            var be = await new MaintenanceContractPropertyDAO().GetMaintenanceContractsBy(
                    search.Code);

            if (be == null || be.Count == 0)
            {
                await new MaintenanceContractPropertyBE().CreateDefaultProperty();

                be = await new MaintenanceContractPropertyDAO().GetMaintenanceContractsBy(
                    search.Code);
            }

            return be;
        }

        public async Task<MaintenanceContractPropertyVO> GetNew()
        {
            return await new MaintenanceContractPropertyBE().GetNew();
        }

        /// <summary>
        /// Looks the property up through the DAO's GetMaintenanceContractById, passing the
        /// property's id.
        /// </summary>
        public async Task<MaintenanceContractPropertyVO?> GetMaintenanceContractPropertyBy(Guid maintenanceContractPropertyId)
        {
            return await new MaintenanceContractPropertyDAO().GetMaintenanceContractById(maintenanceContractPropertyId);
        }

        public async Task<string> Persist(MaintenanceContractPropertyVO property)
        {
            return await new MaintenanceContractPropertyBE().Persist(property);
        }
    }
}
