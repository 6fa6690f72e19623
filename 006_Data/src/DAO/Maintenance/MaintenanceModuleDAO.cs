/*
 * Queries maintenance modules, each kept within its ModuleType. A cached text search builds partly
 * filled modules that carry only their parent's id. Code and number duplicate checks are limited
 * to the same type, GetMaintenanceModuleById loads the full module, and GetLastNumber gives the
 * next number for a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NHibernate.Criterion;
using NHibernate.Transform;
using System.Collections;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using static Data.VO.Accounts.AccountVO;

namespace Data.DAO.Maintenance
{
    public class MaintenanceModuleDAO : RepositoryBase
    {

        public async Task<IList<MaintenanceModuleVO>> GetBy(String text,  MaintenanceModuleVO.ModuleTypes moduleType,NodeTypes? nodeType= null)
        {
            if (!nodeType.HasValue)
                nodeType = NodeTypes.Main;

            IList maintenanceModules;
            // The text is wrapped in % on both sides so it matches anywhere in the name, code or
            // number. A null text concatenates to "%%" and matches everything. SetCacheable lets
            // repeated searches be answered from the query cache.
            maintenanceModules = await Session.CreateQuery(
                @"
            SELECT module.Id, module.Code, module.LocalName, module.EnglishName, module.NodeType, module.Photo,
            parent.Id
            FROM MaintenanceModuleVO as module
            left  join module.Parent as parent
            WHERE
            module.ModuleType =: moduleType
            AND
            (
                module.LocalName Like : code
                OR module.EnglishName Like : code
                OR module.Code Like : code
                OR module.Number Like : code
            )
            ")
               .SetParameter("code", "%" + text + "%")
               .SetParameter("moduleType", moduleType)
               .SetCacheable(true)
               .ListAsync();

            IList<MaintenanceModuleVO> maintenanceModuleList = new List<MaintenanceModuleVO>();

            MaintenanceModuleVO moduleVO = null;
            int i = 0;
            // Each row is an object array in SELECT order. The index i restarts at 0 per row, so
            // index 6 is the parent id.
            foreach (object[] mu in maintenanceModules)
            {
                i = 0;
                moduleVO = new MaintenanceModuleVO();
                moduleVO.Id = (Guid)mu[i++];
                moduleVO.Code = Convert.ToString(mu[i++]);
                moduleVO.LocalName = Convert.ToString(mu[i++]);
                moduleVO.EnglishName = Convert.ToString(mu[i++]);
                moduleVO.NodeType = (NodeTypes)mu[i++];
                moduleVO.Photo = (byte[])mu[i++];
                // The left join gives a null parent id for top-level modules, so Parent stays null
                // for them. Otherwise Parent is a new object holding only the Id, not a loaded
                // module.
                if (mu[i] != null)
                {
                    moduleVO.Parent = new MaintenanceModuleVO();
                    moduleVO.Parent.Id = (Guid)mu[i++];
                }
                maintenanceModuleList.Add(moduleVO);
            }
            return maintenanceModuleList;
        }

        /// <summary>
        /// The check is limited to the same ModuleType, so one code may repeat across types. The
        /// record's own Id is left out so an edit does not match itself.
        /// </summary>
        public async Task<bool> isCodeExist(MaintenanceModuleVO maintenanceModule)
        {
            bool list;
            //find records
            list = await Session.CreateQuery(
                @"

           SELECT COUNT (maintenanceModule.Id)
			FROM MaintenanceModuleVO as maintenanceModule

            WHERE maintenanceModule.Code= :code
            AND maintenanceModule.ModuleType= :moduleType
			AND maintenanceModule.Id <> :id
			")
               .SetParameter("code", maintenanceModule.Code)
               .SetParameter("moduleType", maintenanceModule.ModuleType)
               .SetParameter("id", maintenanceModule.Id)
               .UniqueResultAsync<long>()>0;
            return list;
        }


        /// <summary>
        /// Same rule as isCodeExist, applied to Number within the ModuleType.
        /// </summary>
        public async Task<bool> isNumberExist(MaintenanceModuleVO maintenanceModule)
        {
            bool list;
            //find records
            list = await Session.CreateQuery(
                @"
            SELECT COUNT (maintenanceModule.Id)
			FROM MaintenanceModuleVO as maintenanceModule

            WHERE maintenanceModule.Number= :number
            AND maintenanceModule.ModuleType= :moduleType
			AND maintenanceModule.Id <> :id
			")
               .SetParameter("number", maintenanceModule.Number)
               .SetParameter("moduleType", maintenanceModule.ModuleType)
               .SetParameter("id", maintenanceModule.Id)
               .UniqueResultAsync<long>() > 0;
            return list;
        }


        /// <summary>
        /// Loads Parent and ModuleItems eagerly with the module; returns null for an unknown id.
        /// </summary>
        public async Task<MaintenanceModuleVO> GetMaintenanceModuleById(Guid id)
        {
            MaintenanceModuleVO module = await
              Session.QueryOver<MaintenanceModuleVO>()
              .Where(o => o.Id == id)
              .Fetch(o => o.Parent).Eager
              .Fetch(o => o.ModuleItems).Eager
              .SingleOrDefaultAsync();

            return module;
        }

        //Auto generate module number
        public async Task<int> GetLastNumber(MaintenanceModuleVO.ModuleTypes moduleType)
        {
            // The +1 applies to the awaited maximum for this ModuleType: a highest number of 12
            // returns 13, and other types' numbers do not count.
            int maintenanceModuleNumber = await Session.QueryOver<MaintenanceModuleVO>()
                           .Where(o => o.ModuleType == moduleType)
                           .Select(Projections.Max("Number"))
                           .ReadOnly()
                           .SingleOrDefaultAsync<int>()+1;

            return maintenanceModuleNumber;
        }
    }
}
