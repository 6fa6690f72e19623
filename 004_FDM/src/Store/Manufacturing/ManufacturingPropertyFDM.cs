/*
 * Loads a manufacturing property by id straight from ManufacturingPropertyDAO. Creating a new
 * property and saving one go through ManufacturingPropertyBE. Each call builds its own helper
 * object.
 */
using Business.Store.Manufacturing;
using Data.DAO.Store.Manufacturing;
using Data.VO.Store.Manufacturing;
using System;
using System.Threading.Tasks;

namespace FDM.Store.Manufacturing
{
    public class ManufacturingPropertyFDM : FDMBase
    {
        async public Task<ManufacturingPropertyVO> GetManufacturingPropertyBy(Guid mpId)
        {
            return await new ManufacturingPropertyDAO().GetManufacturingPropertyBy(mpId);
        }

        async public Task<ManufacturingPropertyVO> GetNew()
        {
            return await new ManufacturingPropertyBE().GetNew();
        }

        async public Task<string> Persist(ManufacturingPropertyVO manufacturingProperty)
        {
            return await new ManufacturingPropertyBE().Persist(manufacturingProperty);
        }
    }
}
