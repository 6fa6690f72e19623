/*
 * Handles manufacturing stages: creating, loading, listing by code, saving and deleting them. It
 * also lists and deletes manufacturing properties. Lookup by id reads ManufacturingStageDAO
 * directly; the other stage calls go through ManufacturingStageBE, and property calls through
 * ManufacturingPropertyBE. Each method awaits one call on a newly built helper and returns its
 * result unchanged.
 */
using Business.Store.Manufacturing;
using Data.DAO.Store.Manufacturing;
using Data.VO.Store.Manufacturing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Store.Manufacturing
{
    public class ManufacturingStageFDM : FDMBase
    {
        async public Task<string> Delete(ManufacturingStageVO manufacturingStage)
        {
            return await new ManufacturingStageBE().Delete(manufacturingStage);
        }

        async public Task<string> Persist(ManufacturingStageVO manufacturingStage)
        {
            return await new ManufacturingStageBE().Persist(manufacturingStage);
        }

        async public Task<ManufacturingStageVO> GetManufacturingStageBy(Guid manufacturingStageId)
        {
            return await new ManufacturingStageDAO().GetManufacturingStageBy(manufacturingStageId);
        }

        async public Task<ManufacturingStageVO> GetNew()
        {
            return await new ManufacturingStageBE().GetNew();
        }

        async public Task<IList<ManufacturingStageVO>> GetManufacturingStagesBy(string code)
        {
            return await new ManufacturingStageBE().GetManufacturingStagesBy(code);
        }

        async public Task<IList<ManufacturingPropertyVO>> GetManufacturingProperties()
        {
            return await new ManufacturingPropertyBE().GetManufacturingProperties();
        }

        /// <summary>
        /// Property deletion sits beside the stage operations but uses ManufacturingPropertyBE, not
        /// a stage object.
        /// </summary>
        async public Task<string> DeleteManufacturingProperty(ManufacturingPropertyVO mp)
        {
            return await new ManufacturingPropertyBE().Delete(mp);
        }
    }
}
