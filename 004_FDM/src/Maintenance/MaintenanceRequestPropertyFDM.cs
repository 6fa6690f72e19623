/*
 * Gives access to maintenance request properties: list, read by id, create new, save and delete.
 * New records and writes use MaintenanceRequestPropertyBE, and reads use
 * MaintenanceRequestPropertyDAO. Listing seeds a default property when its lookup returns nothing,
 * so a read call can write to the store.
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
    public class MaintenanceRequestPropertyFDM : FDMBase
    {
        public async Task<string> DeleteBy(MaintenanceRequestPropertyVO maintenanceRequestProperty) {
            return await new MaintenanceRequestPropertyBE().DeleteBy(maintenanceRequestProperty);
        }

        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestsBy(Search search)
        {
            var retVal =
                await new MaintenanceRequestPropertyDAO()
                .GetMaintenanceRequestsBy(
                        search.Code);
            // Null and empty results are handled the same way. CreateDefaultProperty runs for any
            // empty answer, including a code that matches no row, and then the lookup is repeated
            // with the same code. The second result is returned unchecked, so it may still be
            // empty or null.
            if (retVal == null || retVal.Count == 0) {
                await new MaintenanceRequestPropertyBE().CreateDefaultProperty();
                
                retVal = await new MaintenanceRequestPropertyDAO()
                .GetMaintenanceRequestsBy(
                        search.Code);
            }
            return retVal;
        }

        public async Task<MaintenanceRequestPropertyVO> GetNew()
        {
            return await new MaintenanceRequestPropertyBE().GetNew();
        }
        /// <summary>
        /// Reads one property straight from the DAO by id, without going through the BE.
        /// </summary>
        public async Task<MaintenanceRequestPropertyVO> GetMaintenanceRequestPropertyBy(
            Guid maintenanceRequestPropertyId)
        {
            return await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestById(maintenanceRequestPropertyId);
        }

        public async Task<string> Persist(MaintenanceRequestPropertyVO property)
        {
            return await new MaintenanceRequestPropertyBE().Persist(property);
        }

        /// <summary>
        /// Of these filters, GetMaintenanceRequestsBy reads only the inherited Code.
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
