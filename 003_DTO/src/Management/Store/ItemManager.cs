/*
 * Exposes item operations: a blank template, add, edit, view, delete and a paged search, each
 * gated by a PermissionHandler attribute that names a form and an action. Requests identify items
 * and groups by code, which is resolved to VOs through StoreDAO or CommonBE. Writes go through the
 * shared ItemBE instance, whose Persist or DeleteById result becomes the Message of a ResponseDTO.
 * Read results are mapped to ItemDTO, and a code that matches no item or group usually raises
 * BEException with ObjectDoesnotExsit.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Business;
using Business.Commons;
using Business.Store;
using Data;
using Data.CommonMethods;
using Data.DAO;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Store;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Store;
using FluentFTP;
using System.Collections;
using System.ComponentModel;
using System.Linq.Expressions;
using static Data.VO.Store.ItemVO;
using static Data.VO.Store.StoreVO;
using static DTO.Common.Permission.PermissionManager;

namespace DTO.Management.Store
{
    public class ItemManager : ManagerBase
    {
        /// <summary>
        /// A single ItemBE is created with the manager and used by all of its methods.
        /// </summary>
        Business.Store.ItemBE _be = new Business.Store.ItemBE();

        [PermissionHandler("frmItem", ActionType.Add)]
        public async Task<ItemDTO> GetNewItem(ItemNew req)
        {
            // An empty group code is rejected before any database lookup is made.
            if (string.IsNullOrEmpty(req.ItemGroupCode))
            {
                throw new BEException("ItemGroupCode",
                    BEException.MessageNumber.FieldIsRequired);
            }
            // The lookup is limited to the ItemGroup kind, so a code that belongs to another store
            // kind returns null and raises the error below.
            var itemGroupVO = await new StoreDAO().GetByCode(StoreVO.Kinds.ItemGroup, req.ItemGroupCode);
            if (itemGroupVO == null)
            {
                throw new BEException("ItemGroupCode : " + req.ItemGroupCode,
                    BEException.MessageNumber.ObjectDoesnotExsit);
            }

            // The template is built from the group's Id and mapped straight to a DTO; this method
            // never calls Persist.
            var vo = await _be.GetNewItem(itemGroupVO.Id);

            return mapper.Map<ItemDTO>(vo);
        }

        [PermissionHandler("frmItem", ActionType.Add)]
        public async Task<ResponseDTO> AddNewItem(ItemAdd req)
        {

            var gourpVO = await new StoreDAO().GetByCode(StoreVO.Kinds.ItemGroup, req.ItemGroupCode);
            if (gourpVO == null)
            {
                throw new BEException("Group code : " + req.ItemGroupCode,
                    BEException.MessageNumber.ObjectDoesnotExsit);
            }
            // This starts from the same template as GetNewItem, and the request fields then
            // overwrite it.
            var vo = await _be.GetNewItem(gourpVO.Id);
            // The request carries no opening balances: the blank row of each store is not kept.
            vo.ItemBalances.Clear();


            vo.Code = req.Code;
            // When the request omits Number, the template's value is kept.
            vo.Number = req.Number ?? vo.Number;
            vo.LocalName = req.LocalName;
            vo.EnglishName = req.EnglishName;

            // The group object already checked above is assigned, so no second lookup is needed.
            vo.ItemGroup = gourpVO;
            vo.SalePrice = req.SalePrice;
            vo.Description = req.Description;

            var message = await _be.Persist(vo);


            // Mapping happens after Persist, so the DTO shows the entity as it stands after
            // saving.
            var model = mapper.Map<ItemDTO>(vo);

            return new ResponseDTO
            {
                Message = message,
                Model = model
            };
        }

        [PermissionHandler("frmItem", ActionType.Edit)]
        public async Task<ResponseDTO> EditItemBy(ItemEdit req)
        {
            var vo = await CommonBE.GetEntityByCode<ItemVO>(req.Code);
            if (vo == null)
            {
                throw new BEException("Code : " + req.Code,
                    BEException.MessageNumber.ObjectDoesnotExsit);
            }
            // ReadApart runs on the loaded entity before any of its fields change.
            await ReadApart(vo);

            vo.Code = req.Code;
            // Unlike AddNewItem, Number is copied as sent, so a null here replaces the stored
            // value.
            vo.Number = req.Number;
            vo.LocalName = req.LocalName;
            vo.EnglishName = req.EnglishName;
            vo.SalePrice = req.SalePrice;
            vo.Description = req.Description;

            // The group is fetched again only when the code changes. With current group "A", a
            // request for "A" keeps the loaded object, while "B" loads B. An empty code clears the
            // group.
            if (!string.IsNullOrEmpty(req.ItemGroupCode))
            {
                if (vo.ItemGroup == null
                    || (vo.ItemGroup != null && vo.ItemGroup.Code != req.ItemGroupCode))
                {
                    vo.ItemGroup = await new StoreDAO().GetByCode(StoreVO.Kinds.ItemGroup, req.ItemGroupCode);
                }
            }
            else
            {
                vo.ItemGroup = null;
            }

            var message = await _be.Persist(vo);

            var model = mapper.Map<ItemDTO>(vo);

            return new ResponseDTO
            {
                Message = message,
                Model = model
            };
        }

        [PermissionHandler("frmItem", ActionType.View)]
        public async Task<ItemDTO> GetItemBy(ItemGet req)
        {
            var vo = await CommonBE.GetEntityByCode<ItemVO>(req.Code);
            if (vo == null)
            {
                throw new BEException("Code : " + req.Code,
                    BEException.MessageNumber.ObjectDoesnotExsit);
            }

            return mapper.Map<ItemDTO>(vo);
        }

        [PermissionHandler("frmItem", ActionType.Delete)]
        public async Task<ResponseDTO> DeleteItemBy(ItemGet req)
        {
            var vo = await CommonBE.GetEntityByCode<ItemVO>(req.Code);
            if (vo == null)
            {
                throw new BEException("Code : " + req.Code,
                    BEException.MessageNumber.ObjectDoesnotExsit);
            }

            var message = await _be.DeleteById(vo.Id);

            // The summary is built from values loaded before the delete.
            var model = new DeleteBaseWithName
            {
                Code = vo.Code,
                EnglishName = vo.EnglishName,
                LocalName = vo.LocalName,
                Name = vo.Name
            };

            return new ResponseDTO
            {
                Message = message,
                Model = model
            };
        }


        [PermissionHandler("frmItemIndex", ActionType.View)]
        public async Task<PagedResultDTO> GetItemListBy(ItemSearch req)
        {
            req.GroupCodeList.ClearIfSingleEmpty();

            // The group codes are resolved to Ids of stores with the ItemGroup kind, and the
            // list's name is passed along as the field name.
            IList<Guid> groupIdList = await CommonBE.GetIdListOptionalBy<StoreVO>(req.GroupCodeList, nameof(req.GroupCodeList)
                , $"AND entity.Kind = {(int)StoreVO.Kinds.ItemGroup}");

            var voList = await _be.GetItemListBy(groupIdList, req.Text, nameof(req.GroupCodeList));

            // MapPagedResult receives the request as well as the VO list.
            return mapper.MapPagedResult<ItemDTO, ItemVO>(voList, req);
        }


    }

}
