/*
 * Forwards real-estate template queries to RealEstateTemplateDAO and creation, saving and deletion
 * to RealEstateTemplateBE. A new helper is built for each call.
 */
using Business.RealEstate;
using Data.DAO.RealEstate;
using Data.VO.RealEstate;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.RealEstate
{
    public class RealEstateTemplateFDM : FDMBase
    {
        /// <summary>
        /// Passes the string filter unchanged to the DAO.
        /// </summary>
        public async Task<IList<RealEstateTemplateVO>> GetBy(string str) => await new RealEstateTemplateDAO().GetBy(str);

        /// <summary>
        /// Deletes by id alone, unlike most Delete members here, which take the whole record.
        /// </summary>
        public async Task<String> Delete(Guid id) => await new RealEstateTemplateBE().Delete(id);

        public async Task<RealEstateTemplateVO> GetById(Guid id) => await new RealEstateTemplateDAO().GetById(id);

        public async Task<RealEstateTemplateVO> GetNew(RealEstateTemplateVO.Kinds kind) => await new RealEstateTemplateBE().GetNew(kind);

        public async Task<String> Persist(RealEstateTemplateVO template) => await new RealEstateTemplateBE().Persist(template);
    }
}
