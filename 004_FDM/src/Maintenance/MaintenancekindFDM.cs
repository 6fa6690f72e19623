/*
 * Gives access to maintenance modules of a given module type, optionally nested under a parent,
 * along with their items. Lookups go to MaintenanceModuleDAO. Creating, saving and deleting
 * modules and items go through MaintenanceModuleBE.
 */
using Business.Maintenance;
using Data;
using Data.DAO.Maintenance;
using Data.VO.Accounts;
using Data.VO.Maintenance;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Maintenance
{
    public class MaintenancekindFDM : FDMBase
    {
        public async Task<string> Delete(MaintenanceModuleVO maintenanceModule) {
            return await new MaintenanceModuleBE().Delete(maintenanceModule);
        }

        public async Task<IList<MaintenanceModuleVO>> GetBy(
            string text, MaintenanceModuleVO.ModuleTypes moduleType) {
            // The third DAO argument is always null from this method.
            return await new MaintenanceModuleDAO().GetBy(text, moduleType, null);
        }

        public async Task<MaintenanceModuleVO> GetNew(
            MaintenanceModuleVO.ModuleTypes moduleType,
            MaintenanceModuleVO parent) {
            return await new MaintenanceModuleBE().GetNew(moduleType, parent);
        }
        public async Task<MaintenanceModuleVO> GetMaintenanceModuleById(Guid id)
        {
            return await new MaintenanceModuleDAO().GetMaintenanceModuleById(id);
        }

        public async Task<string> Persist(MaintenanceModuleVO maintenancekind)
        {
            return await new MaintenanceModuleBE().Persist(maintenancekind);
        }

        /// <summary>
        /// The source module is passed by ref through the static Instance, so any replacement
        /// object the BE assigns reaches the caller.
        /// </summary>
        public void AddNewmaintenanceModuleItem(MaintenanceModuleVO maintenanceModule_Item,
                                     ref MaintenanceModuleVO maintenanceModule_Source)
        {
            MaintenanceModuleBE.Instance.AddNewmaintenanceModuleItem(maintenanceModule_Item, ref maintenanceModule_Source);
        }

        /// <summary>
        /// The ref parameter goes to the BE by value, so this method never reassigns the caller's
        /// variable. Only changes the BE makes to the module object itself are visible to the
        /// caller.
        /// </summary>
        public string DeleteById(MaintenanceModuleItemVO maintenanceModuleItem, ref MaintenanceModuleVO maintenanceModule)
        {
            return new MaintenanceModuleBE().DeleteByMaintenanceModuleItemId(maintenanceModuleItem, maintenanceModule);
        }

        public class Search : BaseFromToSearch
        {

            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string Note { get; set; }

        }
    }
}
