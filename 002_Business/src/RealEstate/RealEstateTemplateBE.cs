/*
 * Creates, saves and deletes real-estate templates, using a new DAO in each method. New templates
 * get their code from the DAO's last number, and a number is assigned only on first save.
 */
using Data.DAO.RealEstate;
using Data.VO.RealEstate;

namespace Business.RealEstate
{
    public class RealEstateTemplateBE
    {

        /// <summary>
        /// Loads the template by id and then deletes the loaded object. The outcome for an unknown
        /// id depends on the DAO.
        /// </summary>
        public async Task<string> Delete(Guid id)
        {
            RealEstateTemplateDAO dao = new RealEstateTemplateDAO();
            RealEstateTemplateVO template =
                await dao.GetById(id);
            return await dao.DeleteAsync(template);
        }

        public async Task<RealEstateTemplateVO> GetNew(RealEstateTemplateVO.Kinds kind)
        {
            RealEstateTemplateDAO dao = new RealEstateTemplateDAO();
            RealEstateTemplateVO tem = new RealEstateTemplateVO();
            // Number is not set here. Persist fills it with a separate GetLastNumber call.
            tem.Code = Convert.ToString(await dao.GetLastNumber());
            tem.Kind = kind;
            return tem;
        }

        public async Task<string> Persist(RealEstateTemplateVO template)
        {
            RealEstateTemplateDAO dao = new RealEstateTemplateDAO();
            // An empty Id marks an unsaved template, so only the first save assigns a number and
            // later saves keep it.
            if (template.Id == Guid.Empty)
                template.Number = await dao.GetLastNumber();
            return await dao.PersistAsync(template);
        }

        /// <summary>Contract templates whose code or name contains the text.</summary>
        public async Task<IList<RealEstateTemplateVO>> GetRealEstateTemplateBy(string searchText)
            => await new RealEstateTemplateDAO().GetBy(searchText ?? string.Empty);
    }
}
