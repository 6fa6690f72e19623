/*
 * Gives access to maintenance job property records: list, read by id, create new, save and delete.
 * Writes and new records go through MaintenanceJobPropertyBE, and reads go through
 * MaintenanceJobPropertyDAO. Listing also seeds a default property when the lookup comes back
 * empty, so even a read call on an empty store can write data.
 */
using Business.Maintenance;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Maintenance;
using Data.VO.RealEstate;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Maintenance
{
    public class MaintenanceJobPropertyFDM : FDMBase
    {
        public async Task<string> DeleteBy(MaintenanceJobPropertyVO maintenanceJobProperty) {
            return await new MaintenanceJobPropertyBE().DeleteBy(maintenanceJobProperty);
        }

        public async Task<IList<MaintenanceJobPropertyVO>> GetMaintenanceJobsBy(Search search)
        {
            var retVal =
                await new MaintenanceJobPropertyDAO()
                .GetMaintenanceJobsBy(
                        search.Code);
            // Null and empty results are treated alike. Any empty result triggers
            // CreateDefaultProperty, including a code that simply matches nothing, and then the
            // same code is queried again. That second result is returned as-is, even if it is
            // still empty or null.
            if (retVal == null || retVal.Count == 0) {
                await new MaintenanceJobPropertyBE().CreateDefaultProperty();
                
                retVal = await new MaintenanceJobPropertyDAO()
                .GetMaintenanceJobsBy(
                        search.Code);
            }
            return retVal;
        }

        public async Task<MaintenanceJobPropertyVO> GetNew()
        {
            return await new MaintenanceJobPropertyBE().GetNew();
        }
        /// <summary>
        /// Reads one property straight from the DAO by id, without going through the BE.
        /// </summary>
        public async Task<MaintenanceJobPropertyVO> GetMaintenanceJobPropertyBy(
            Guid maintenanceJobPropertyId)
        {
            return await new MaintenanceJobPropertyDAO().GetMaintenanceJobById(maintenanceJobPropertyId);
        }

        public async Task<string> Persist(MaintenanceJobPropertyVO property)
        {
            return await new MaintenanceJobPropertyBE().Persist(property);
        }

        /// <summary>
        /// Of all these filters, GetMaintenanceJobsBy reads only Code, which is inherited from
        /// BaseFromToSearch.
        /// </summary>
        public class Search : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }

            public string Note { get; set; }

            #region Relations

            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO Customer { get; set; }

            public CustomerSupplierVO InsuranceCompany { get; set; }
            public CustomerSupplierVO MaintenanceCompany { get; set; }
            public RepresentativeVO Representative { get; set; }
            public virtual MaintenanceModuleVO MaintenanceElement { get; set; }
            public virtual MaintenanceModuleVO MaintenanceModel { get; set; }
            public RentPriceVO.RentalKinds? RentalKind { get; set; }
            public RealEstateUnitVO RealEstateUnit { get; set; }
            public LeaseVO.DateSearch DateSearch { get; set; }

            #endregion


        }



    }
}
