/*
 * Gives access to maintenance stages: list, read by id, create new, save and delete. Writes go
 * through MaintenanceStageBE, and reads go through MaintenanceStageDAO. Listing seeds a default
 * entry when the lookup comes back empty.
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
    public class MaintenanceStageFDM : FDMBase
    {
        public async Task<string> DeleteBy(MaintenanceStageVO maintenanceStage) {
            return await new MaintenanceStageBE().DeleteBy(maintenanceStage);
        }

        public async Task<IList<MaintenanceStageVO>> GetMaintenanceStagesBy(Search search)
        {
            var retVal =
                await new MaintenanceStageDAO()
                .GetMaintenanceStagesBy(
                        search.Code);
            // A null or empty answer triggers CreateDefaultProperty and one repeat query with the
            // same code. That repeat result is returned unchecked, so it may still be empty.
            if (retVal == null || retVal.Count == 0) {
                await new MaintenanceStageBE().CreateDefaultProperty();
                
                retVal = await new MaintenanceStageDAO()
                .GetMaintenanceStagesBy(
                        search.Code);
            }
            return retVal;
        }

        public async Task<MaintenanceStageVO> GetNew()
        {
            return await new MaintenanceStageBE().GetNew();
        }
        /// <summary>
        /// Reads one stage straight from the DAO by id, without going through the BE.
        /// </summary>
        public async Task<MaintenanceStageVO> GetMaintenanceStageBy(
            Guid maintenanceStageId)
        {
            return await new MaintenanceStageDAO().GetMaintenanceStageById(maintenanceStageId);
        }

        public async Task<string> Persist(MaintenanceStageVO Stage)
        {
            return await new MaintenanceStageBE().Persist(Stage);
        }

        /// <summary>
        /// GetMaintenanceStagesBy reads only the inherited Code from this filter.
        /// </summary>
        public class Search : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string Note { get; set; }

        }
    }
}
