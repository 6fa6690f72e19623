/*
 * Exposes real-estate unit operations as async methods that return DTOs, each tagged with a form
 * name and an action type through PermissionHandler. Reads go through RealEstateUnitDAO by code,
 * or through the business object by id, and every result is converted with the inherited mapper.
 * Add and edit turn optional real-estate and unit-type codes into entities, copy the request
 * fields onto a unit, persist it, and return the persist message together with the mapped unit. A
 * manager shares one RealEstateUnitBE instance across all its calls.
 */
using AutoMapper;
using Business.RealEstate;
using Data.DAO.RealEstate;
using Data.VO.RealEstate;
using Data.VO;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.RealEstate;
using System;
using System.Threading.Tasks;
using DTO.Common;
using Business.Commons;

namespace DTO.Management.RealEstate
{
    public class RealEstateUnitManager : ManagerBase
    {
        /// <summary>
        /// Business object reused across calls to build new units, load by id, persist and delete.
        /// </summary>
        RealEstateUnitBE _be = new RealEstateUnitBE();

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.Add)]
        public async Task<RealEstateUnitDTO> GetNewRealEstateUnit()
        {
            // The new unit is seeded from the first real estate the DAO returns, so callers get a
            // parent without choosing one.
            var realEstate = await new RealEstateDAO().GetFirstRealEstate();
            var info = await _be.GetNewRealEstateUnit(realEstate);
            return mapper.Map<RealEstateUnitDTO>(info);
        }

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.View)]
        public async Task<RealEstateUnitDTO> GetRealEstateUnitBy(RealEstateUnitGet req)
        {
            var info = await new RealEstateUnitDAO().GetRealEstateUnitByCode(req.Code);
            return mapper.Map<RealEstateUnitDTO>(info);
        }

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.View)]
        public async Task<RealEstateUnitDTO> GetRealEstateUnitById(Guid id)
        {
            var info = await _be.GetBy(id);
            return mapper.Map<RealEstateUnitDTO>(info);
        }

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewRealEstateUnit(RealEstateUnitAdd req)
        {
            RealEstateVO realEstate = null;
            // An empty or missing code leaves realEstate null, and that null is passed to
            // GetNewRealEstateUnit as the parent.
            if (!string.IsNullOrEmpty(req.RealEstateCode))
                realEstate = await CommonBE.GetEntityByCode<RealEstateVO>(req.RealEstateCode);
            RealEstateTemplateVO template = null;
            if (!string.IsNullOrEmpty(req.UnitTypeCode))
                template = await CommonBE.GetEntityByCode<RealEstateTemplateVO>(req.UnitTypeCode);

            // Request fields are copied only after the unit is built, so request values replace
            // whatever GetNewRealEstateUnit set.
            var info = await _be.GetNewRealEstateUnit(realEstate);
            info.LocalName = req.LocalName;
            info.EnglishName = req.EnglishName;
            info.Code = req.Code;
            info.Number = req.Number;
            info.Status = req.Status;
            // UnitType is assigned even when no code was given, so in that case it becomes null.
            info.UnitType = template;
            info.Note = req.Note;
            info.Photo = req.Photo;
            info.PeopleAllowed = req.PeopleAllowed;
            info.WaterMeterCode = req.WaterMeterCode;
            info.ElectricityMeterCode = req.ElectricityMeterCode;
            info.CreateCostCenter = req.CreateCostCenter;

            var msg = await _be.Persist(info);
            // Mapping happens after Persist, so the returned model reflects info as it stands once
            // Persist has run.
            var model = mapper.Map<RealEstateUnitDTO>(info);

            return new ResponseDTO()
            {
                Message = msg,
                Model = model
            };
        }

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditRealEstateUnitBy(RealEstateUnitEdit req)
        {
            // The request code is both the lookup key and the value written back below, so the
            // unit's code stays the same.
            var info = await new RealEstateUnitDAO().GetRealEstateUnitByCode(req.Code);
            if (!string.IsNullOrEmpty(req.RealEstateCode))
            {
                // realEstate points to the same unit object as info, so this line sets the unit's
                // parent real estate.
                var realEstate = info;
                realEstate.RealEstate = await CommonBE.GetEntityByCode<RealEstateVO>(req.RealEstateCode);
            }
            // Unlike add, an empty unit-type code keeps the unit's current type instead of
            // clearing it.
            if (!string.IsNullOrEmpty(req.UnitTypeCode))
            {
                info.UnitType = await CommonBE.GetEntityByCode<RealEstateTemplateVO>(req.UnitTypeCode);
            }

            info.LocalName = req.LocalName;
            info.EnglishName = req.EnglishName;
            info.Code = req.Code;
            info.Number = req.Number;
            info.Status = req.Status;
            info.Note = req.Note;
            info.Photo = req.Photo;
            info.PeopleAllowed = req.PeopleAllowed;
            info.WaterMeterCode = req.WaterMeterCode;
            info.ElectricityMeterCode = req.ElectricityMeterCode;
            info.CreateCostCenter = req.CreateCostCenter;

            var msg = await _be.Persist(info);
            var model = mapper.Map<RealEstateUnitDTO>(info);

            return new ResponseDTO()
            {
                Message = msg,
                Model = model
            };
        }

        [PermissionHandler("frmRealEstateUnit", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteRealEstateUnitBy(RealEstateUnitGet req)
        {
            var info = await new RealEstateUnitDAO().GetRealEstateUnitByCode(req.Code);
            // The unit is mapped after Delete, so the response carries info as it stands after the
            // delete call.
            var msg = await _be.Delete(info);
            var model = mapper.Map<RealEstateUnitDTO>(info);

            return new ResponseDTO()
            {
                Message = msg,
                Model = model
            };
        }

        [PermissionHandler("frmRealEstateUnitList", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetRealEstateUnitList(RealEstateUnitSearch req)
        {
            // Only the search text filters the units, and req goes to MapPagedResult together with
            // the VO list.
            var list = await new RealEstateBE().GetRealEstateUnit(req.Text);
            return mapper.MapPagedResult<RealEstateUnitDTO, RealEstateUnitVO>(list, req);
        }
    }
}
