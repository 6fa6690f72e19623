/*
 * Handles cost-center requests: fetch by code, a blank template, add, edit, delete and text
 * search, each gated by a PermissionHandler attribute on the item form with a View, Add, Edit or
 * Delete action. Lookups go through CostCenterDAO, always limited to the CostCenter object kind.
 * New records come from the business entity's GetNew, and writes go through its Persist or Delete.
 * Results are mapped to CostCenterDTO by the inherited mapper, and each write returns the business
 * entity's message with a model in a ResponseDTO.
 */
using Data.DAO.Accounts;
using Data.VO.Accounts;
using System.Collections.Generic;
using System.Threading.Tasks;
using DTO.Models;
using DTO.Models.Accounts;
using DTO.Common.Permission;

namespace DTO.Management.Accounts
{
    public class CostCenterManager : ManagerBase
    {
        /// <summary>
        /// One business entity instance per manager, shared by the template, add, edit and delete
        /// calls.
        /// </summary>
        private Business.Accounts.CostCenterBE _be = new Business.Accounts.CostCenterBE();

        #region get
        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.View)]
        public async Task<CostCenterDTO> GetCostCenterBy(CostCenterGet req)
        {
            // Unlike delete, there is no existence check here, so the DAO result is mapped exactly
            // as returned.
            var reg = await new CostCenterDAO().GetCostCenterByCode(req.Code, CostCenterVO.ObjectKinds.CostCenter);
            return mapper.Map<CostCenterDTO>(reg);
        }

        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.Add)]
        public async Task<CostCenterDTO> GetNewCostCenter()
        {
            // A null parent gives a parentless template, and nothing is persisted, so the caller
            // only gets default values to fill in.
            var nw = await _be.GetNew(null, CostCenterVO.ObjectKinds.CostCenter);
            return mapper.Map<CostCenterDTO>(nw);
        }
        #endregion

        #region add
        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewCostCenter(CostCenterAdd costCenterAdd)
        {
            CostCenterVO fathe = null;

            // A null or empty ParentCode leaves the parent null, so the record is created at the
            // top level, like the template.
            if (!string.IsNullOrEmpty(costCenterAdd.ParentCode))
                fathe = await new CostCenterDAO().GetCostCenterByCode(costCenterAdd.ParentCode, CostCenterVO.ObjectKinds.CostCenter);

            // GetNew builds the record under the looked-up parent, and the request fields below
            // overwrite its defaults.
            var reg = await _be.GetNew(fathe, CostCenterVO.ObjectKinds.CostCenter);

            reg.LocalName = costCenterAdd.LocalName;
            reg.EnglishName = costCenterAdd.EnglishName;
            // Code is overwritten only when supplied, so a blank code keeps the value GetNew
            // produced.
            if (!string.IsNullOrEmpty(costCenterAdd.Code))
                reg.Code = costCenterAdd.Code;
            reg.Note = costCenterAdd.Note;
            reg.Type = costCenterAdd.Type;
            reg.Manager = costCenterAdd.Manager;
            // Dates in year 2000 or earlier, including the default year 1, count as not supplied
            // and keep GetNew's value; for example, 0001-01-01 is skipped and 2001-03-05 is
            // assigned.
            if (costCenterAdd.StartDate.Year > 2000)
                reg.StartDate = costCenterAdd.StartDate;
            if (costCenterAdd.EndDate.Year > 2000)
                reg.EndDate = costCenterAdd.EndDate;
            reg.ApproximateCost = costCenterAdd.ApproximateCost;
            reg.SiteSupervisor = costCenterAdd.SiteSupervisor;
            reg.PhoneSiteSupervisor = costCenterAdd.PhoneSiteSupervisor;
            reg.City = costCenterAdd.City;
            reg.District = costCenterAdd.District;
            reg.Zone = costCenterAdd.Zone;
            reg.Plot = costCenterAdd.Plot;
            reg.Size = costCenterAdd.Size;
            reg.ActualDeliveryDate = costCenterAdd.ActualDeliveryDate;
            reg.AdditionalAmount = costCenterAdd.AdditionalAmount;
            reg.Reference = costCenterAdd.Reference;

            // The DTO is mapped after Persist, so any values Persist sets on reg appear in the
            // response.
            var sh = await _be.Persist(reg);
            var nw = mapper.Map<CostCenterDTO>(reg);
            return new ResponseDTO { Message = sh, Model = nw };
        }
        #endregion
        #region edit
        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditCostCenterBy(CostCenterEdit costCenterEdit)
        {
            // Code identifies the record, so edit cannot change it; Type and PhoneSiteSupervisor
            // are not copied here, unlike in add.
            var reg = await new CostCenterDAO().GetCostCenterByCode(costCenterEdit.Code, CostCenterVO.ObjectKinds.CostCenter);

            // An empty ParentCode keeps the stored parent instead of clearing it.
            if (!string.IsNullOrEmpty(costCenterEdit.ParentCode))
            {
                var p = await new CostCenterDAO().GetCostCenterByCode(costCenterEdit.ParentCode, CostCenterVO.ObjectKinds.CostCenter);
                reg.Parent = p;
            }

            reg.LocalName = costCenterEdit.LocalName;
            reg.EnglishName = costCenterEdit.EnglishName;
            reg.Note = costCenterEdit.Note;
            reg.Manager = costCenterEdit.Manager;
            // Same year-2000 rule as add: an earlier or default date keeps the stored value.
            if (costCenterEdit.StartDate.Year > 2000)
                reg.StartDate = costCenterEdit.StartDate;
            if (costCenterEdit.EndDate.Year > 2000)
                reg.EndDate = costCenterEdit.EndDate;
            reg.ApproximateCost = costCenterEdit.ApproximateCost;
            reg.SiteSupervisor = costCenterEdit.SiteSupervisor;
            reg.City = costCenterEdit.City;
            reg.District = costCenterEdit.District;
            reg.Zone = costCenterEdit.Zone;
            reg.Plot = costCenterEdit.Plot;
            reg.Size = costCenterEdit.Size;
            reg.ActualDeliveryDate = costCenterEdit.ActualDeliveryDate;
            reg.AdditionalAmount = costCenterEdit.AdditionalAmount;
            reg.Reference = costCenterEdit.Reference;

            var sh = await _be.Persist(reg);
            var nw = mapper.Map<CostCenterDTO>(reg);
            return new ResponseDTO { Message = sh, Model = nw };
        }

        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteCostCenterBy(CostCenterGet req)
        {
            var reg = await new CostCenterDAO().GetCostCenterByCode(req.Code, CostCenterVO.ObjectKinds.CostCenter);
            // A missing record stops the call here, before Delete runs.
            if (reg == null)
                throw new Business.BEException("Code : " + req.Code, Business.BEException.MessageNumber.ObjectDoesnotExsit);

            var st = await _be.Delete(reg);
            // Identifying fields are read from the in-memory record after deletion and echoed back
            // as the model.
            var nw = new
            {
                reg.Code,
                reg.EnglishName,
                reg.LocalName,
                reg.Name
            };

            return new ResponseDTO { Message = st, Model = nw };
        }

        #endregion

        #region search
        [PermissionHandler("frmCostCenterItem", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetCostCenterList(CostCenterSearch req)
        {
            // The DAO returns every match for Text; MapPagedResult then applies the paging
            // settings in req.
            IList<CostCenterVO> mixlst = await new CostCenterDAO().GetBy(req.Text, CostCenterVO.ObjectKinds.CostCenter);
            return mapper.MapPagedResult<CostCenterDTO, CostCenterVO>(mixlst, req);
        }
        #endregion

    }
}
