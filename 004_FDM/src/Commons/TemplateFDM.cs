/*
 * Handles templates: listing, creating, deleting and saving go through a new TemplateBE on each
 * call, while fetching a single template by id reads TemplateDAO directly.
 */
using Business.Accounts;
using Business.Commons;
using Data;
using Data.DAO.Accounts;
using Data.DAO.BankReconciliation;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.BankReconciliation;
using Data.VO.Commons;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class TemplateFDM
    {
        /// <summary>
        /// When only the text is given, kind defaults to Kinds.All and isEditable to false, and
        /// these values reach TemplateBE.GetBy unchanged.
        /// </summary>
        public async Task<IList<TemplateVO>> GetBy(String str, TemplateVO.Kinds kind = TemplateVO.Kinds.All, Boolean isEditable = false)
        {
            return await new TemplateBE().GetBy(str, kind, isEditable);
        }

        public async Task<String> Delete(Guid id)
        {
            return await new TemplateBE().Delete(id);
        }

        public async Task<TemplateVO> GetById(Guid id)
        {
            return await new TemplateDAO().GetById(id);
        }

        public async Task<TemplateVO> GetNew()
        {
            return await new TemplateBE().GetNew();
        }

        public async Task<String> Persist(TemplateVO template)
        {
            return await new TemplateBE().Persist(template);
        }

        /// <summary>
        /// Passes the whole list to TemplateBE in one call rather than looping here, unlike the
        /// single-template overload above.
        /// </summary>
        public async Task<String> Persist(IList<TemplateVO> list)
        {
            return await new TemplateBE().Persist(list);
        }
    }
}
