/*
 * Business operations for maintenance modules. GetNew prepares a numbered module of a given type
 * under a parent, Persist validates and merges it, and Delete removes it through the data-access
 * object. Links between modules are kept on the source module's ModuleItems list:
 * AddNewmaintenanceModuleItem appends a link and DeleteByMaintenanceModuleItemId removes one, and
 * neither call writes to the store. Text search is handed to a shared indexed-object service.
 */
using Data.DAO.Maintenance;
using Data.VO.Maintenance;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Maintenance
{
    public class MaintenanceModuleBE
    {
        MaintenanceModuleDAO _dao = new MaintenanceModuleDAO();
        /// <summary>
        /// Each read of Instance returns a new object with its own data-access object, not a shared
        /// singleton.
        /// </summary>
        public static MaintenanceModuleBE Instance
        {
            get { return new MaintenanceModuleBE(); }
        }
        //---------------------------------------------------------
        public async Task<MaintenanceModuleVO> GetNew(MaintenanceModuleVO.ModuleTypes moduleType, MaintenanceModuleVO parent)
        {
            MaintenanceModuleVO maintenanceModule = new MaintenanceModuleVO();
            // The number is taken directly from GetLastNumber for the given type with no increment
            // here, and the code is that number as text.
            maintenanceModule.Number = await _dao.GetLastNumber(moduleType);
            maintenanceModule.Code = maintenanceModule.Number.ToString();
            maintenanceModule.Parent = parent;
            maintenanceModule.ModuleType = moduleType;
            return maintenanceModule;
        }
        //---------------------------------------------------------
        public async Task<string> Persist(MaintenanceModuleVO maintenancekind)
        {
            await validate(maintenancekind);
            return await _dao.MergeAsync(maintenancekind);
        }

        //---------------------------------------------------------
        async Task validate(MaintenanceModuleVO maintenancekind)
        {
            // A module cannot be its own parent; only the direct parent is compared, by Id.
            if (maintenancekind.Parent != null && maintenancekind.Id == maintenancekind.Parent.Id)
                throw new BEException(maintenancekind.Code.ToString(), BEException.MessageNumber.ParentCanNotBeTheSameItem);

            // An empty LocalName fails before any store query; each later check queries the store,
            // and the first failure throws.
            if (string.IsNullOrEmpty(maintenancekind.LocalName))
                throw new BEException(maintenancekind.Name, BEException.MessageNumber.NameIsExist);

            if (await _dao.isCodeExist(maintenancekind))
                throw new BEException(maintenancekind.Code, BEException.MessageNumber.CodeExist);

            if (await _dao.isNumberExist(maintenancekind))
                throw new BEException(maintenancekind.Number.ToString(), BEException.MessageNumber.CodeExist);

        }

        //---------------------------------------------------------
        public void AddNewmaintenanceModuleItem(MaintenanceModuleVO maintenanceModule_Item, ref MaintenanceModuleVO maintenanceModule_Source)
        {
            // A null source makes the call do nothing, and the list is created on first use so
            // that the Any and Add below can run.
            if (maintenanceModule_Source != null && maintenanceModule_Source.ModuleItems == null)
                maintenanceModule_Source.ModuleItems = new List<MaintenanceModuleItemVO>();

            // This skips linking a module to itself and skips duplicates: if the source already
            // holds an item pointing at Id X, adding module X again changes nothing. The ?.
            // operator allows entries whose MaintenanceModuleItem is null.
            if (maintenanceModule_Source != null && maintenanceModule_Source.Id != maintenanceModule_Item.Id &&
                !maintenanceModule_Source.ModuleItems.Any(o => o.MaintenanceModuleItem?.Id == maintenanceModule_Item.Id))
            {
                MaintenanceModuleItemVO maintenanceModuleItem = new MaintenanceModuleItemVO();
                // Each link records both ends, with the source as main and the added module as
                // item.
                maintenanceModuleItem.MaintenanceModuleMain = maintenanceModule_Source;
                maintenanceModuleItem.MaintenanceModuleItem = maintenanceModule_Item;
                maintenanceModule_Source.ModuleItems.Add(maintenanceModuleItem);
            }
        }
        //---------------------------------------------------------
        public string DeleteByMaintenanceModuleItemId(MaintenanceModuleItemVO maintenanceModuleItem, MaintenanceModuleVO maintenanceModule)
        {
            // Only the in-memory list changes; whether List.Remove found the item is not reported,
            // because the returned text is always "Deleted".
            maintenanceModule.ModuleItems.Remove(maintenanceModuleItem);
            return "Deleted";
        }
        //---------------------------------------------------------
        public async Task<string> Delete(MaintenanceModuleVO maintenanceModule)
        {
            // Deletion goes straight to the store with no validation step.
            return await _dao.DeleteAsync(maintenanceModule);
        }
        //---------------------------------------------------------

        /// <summary>Maintenance modules of every type whose code or name contains the text.</summary>
        public async Task<IList<MaintenanceModuleVO>> GetMaintenanceModuleBy(string searchText)
            => await Data.IndexedObjects.IndexedObjectServices<MaintenanceModuleVO>.GetBy(searchText);
    }
}
