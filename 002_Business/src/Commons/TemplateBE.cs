/*
 * Manages templates on top of TemplateDAO: lookup by kind, numbering and code assignment,
 * validated saving one at a time or in bulk, deletion by id, and text search. Both lookups seed a
 * default record named after the kind when the query returns nothing, then query again. When
 * isEditable is set, both also append ten blank, unsaved templates of the requested kind to the
 * returned list.
 */
using Data;
using Data.DAO;
using Data.DAO.Commons;
using Data.VO.Commons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class TemplateBE
    {
        /// <summary>
        /// Shared by every method except Delete, which creates its own DAO.
        /// </summary>
        TemplateDAO dao = new TemplateDAO();
        /// <summary>
        /// The record is loaded first so the returned message can include its name.
        /// </summary>
        public async Task<string> Delete(Guid id)
        {
            var dao = new TemplateDAO();
            var vo = await dao.GetById(id);
            await dao.DeleteAsync(vo);
            return vo.Name + " was deleted";
        }

        /// <summary>
        /// When nothing matches, a template whose LocalName is the kind's name is built, persisted
        /// and then re-read. For example, an empty result for kind X leads to a save of a template
        /// with LocalName "X".
        /// </summary>
        public async Task <IList<TemplateVO>> GetBy(string str, TemplateVO.Kinds kind, bool isEditable)
        {
            var list = await dao.GetByKind(str, kind);
            if (list.Count == 0)
            {
                var temp = await GetNew();
                temp.Kind = kind;
                temp.LocalName = kind.ToString();
                await Persist(temp);

                list =await dao.GetByKind(str, kind);
            }

            if (isEditable)
            {
                for (int i = 0; i < 10; i++)
                    list.Add(new TemplateVO() { Kind = kind });
            }
            return list;
        }

        /// <summary>
        /// Code is set to the DAO's last number converted to text; this method does not save the
        /// template.
        /// </summary>
        public async Task <TemplateVO> GetNew()
        {
            var temp = new TemplateVO();
            temp.Code = Convert.ToString(await dao.GetLastNumber());
            return temp;
        }

        /// <summary>
        /// Seeds and pads the list the same way as GetBy, but the first lookup uses
        /// GetFloorPlanTable_ByBranch while the re-query after seeding uses GetByKind.
        /// </summary>
        public async Task <IList<TemplateVO>> GetFloorPlanTable_ByBranch(string str, 
            TemplateVO.Kinds kind, 
            bool isEditable)
        {
            var list =await dao.GetFloorPlanTable_ByBranch(kind);
            if (list.Count == 0)
            {
                var temp = await GetNew();
                temp.Kind = kind;
                temp.LocalName = kind.ToString();

                await Persist(temp);

                list =await dao.GetByKind(str, kind);
            }

            if (isEditable)
            {
                for (int i = 0; i < 10; i++)
                    list.Add(new TemplateVO() { Kind = kind });
            }
                return list;
        }

        public async Task<string> Persist(TemplateVO template)
        {
            await validate(template);

            // Only new templates, those with an empty Id, get a number; existing templates keep
            // theirs.
            if (template.Id == Guid.Empty)
                template.Number = await dao.GetLastNumber();
            return await dao.PersistAsync(template);
        }

      

        /// <summary>
        /// Code must be unique among records of the same type, with the template's own Id excluded
        /// from the check, and Name must not be empty.
        /// </summary>
        private async Task validate(TemplateVO template)
        {
            if (await dao.IsCodeExist(template.GetType(), template.Id, template.Code, nameof(template.Code)))
                throw new BEException(template.Code + "", BEException.MessageNumber.CodeExist);

            if (string.IsNullOrEmpty(template.Name))
                throw new BEException(template.Name, BEException.MessageNumber.FieldIsNull);

        }
        /// <summary>
        /// Rows with an empty LocalName, such as the blank editable rows, are dropped before
        /// saving. Items are saved one at a time, and the first validation failure stops the
        /// remaining saves.
        /// </summary>
        public async Task<string> Persist(IList<TemplateVO> list)
        {
            list = list.Where(o => string.IsNullOrEmpty(o.LocalName) == false).ToList();

            foreach (var item in list)
            {
                await Persist(item);
            }
            return "Saved";
        }
    
        /// <summary>The templates of every kind (Sub nodes) whose code, number or name contains the text.</summary>
        public async Task<IList<TemplateVO>> GetTemplateBy(string text)
        {
            return await dao.GetTemplateBy(text, Data.VO.Accounts.AccountVO.NodeTypes.Sub);
        }
}
}
