/*
 * Serves add, view, edit, delete, list and linked-account requests for customer and supplier
 * records. Requests identify records by code plus Kind (and NodeType for existing records). Each
 * method turns that into a loaded record through CommonBE or CustomerSupplierDAO and throws
 * BEException when nothing matches. The shared CustomerSupplierBE instance does the building,
 * saving and deleting, and the inherited mapper turns the results into DTOs. Parent lookups always
 * filter on the request's Kind, so a parent is only found among records of that same Kind.
 */
using AutoMapper;
using Business;
using Business.Accounts;
using Business.Commons;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Accounts;
using DTO.Models.Commons;
using static DTO.Common.Permission.PermissionManager;

namespace DTO.Management.Accounts
{
    public class CustomerSupplierManager : ManagerBase
    {
        /// <summary>
        /// One business-object instance, shared by every method here except
        /// GetCustomerSupplierList, which creates its own.
        /// </summary>
        CustomerSupplierBE _be = new CustomerSupplierBE();
        [PermissionHandler("frmCustomerSupplier", ActionType.Add)]
        public async Task<CustomerSupplierDTO> GetNewCustomerSupplier(CustomerSupplierNew req)
        {
            // The parent must exist with the requested Kind, or the call throws under the
            // ParentCode field name.
            var parent = await CommonBE.GetEntityOrThrowByCode<CustomerSupplierVO>(req.ParentCode, nameof(req.ParentCode), nameof(CustomerSupplierVO.Code), $"AND entity.Kind = {(int)req.Kind}");
            // Only Main nodes may hold children, so a parent of any other node type is rejected
            // before a template is built.
            if (parent.NodeType != CustomerSupplierVO.NodeTypes.Main)
            {
                throw new BEException(nameof(req.ParentCode), BEException.MessageNumber.ParentMustBeMain);
            }
            // Builds a record under the parent without saving it, so the client receives prefilled
            // defaults for a new entry.
            var req1 = await _be.GetNewCustSupp(parent, req.Kind);
            return mapper.Map<CustomerSupplierDTO>(req1);
        }
        [PermissionHandler("frmCustomerSupplier", ActionType.Add)]
        public async Task<ResponseDTO> AddNewCustomerSupplier(CustomerSupplierAdd req)
        {
            var parent = await CommonBE.GetEntityOrThrowByCode<CustomerSupplierVO>(req.ParentCode, nameof(req.ParentCode), nameof(CustomerSupplierVO.Code), $"AND entity.Kind = {(int)req.Kind}");
            if (parent.NodeType != CustomerSupplierVO.NodeTypes.Main)
            {
                throw new BEException(nameof(req.ParentCode), BEException.MessageNumber.ParentMustBeMain);
            }
            // Starts from the same template GetNewCustomerSupplier returns, so generated defaults
            // survive unless the request overwrites them below.
            var vo = await _be.GetNewCustSupp(parent, req.Kind);
            vo.Code = req.Code;
            vo.Number = req.Number;
            vo.LocalName = req.LocalName;
            vo.EnglishName = req.EnglishName;
            vo.TaxNumber = req.TaxNumber;
            vo.CellPhone = req.CellPhone;
            vo.HomeAdrees = req.HomeAdrees;
            vo.WorkAdrees = req.WorkAdrees;
            // Whether an account is also created comes from the record's own AddAcountByDefault
            // flag. Persist returns the message that is sent back with the mapped record.
            var msg = await _be.Persist(vo, vo.AddAcountByDefault);
            var model = mapper.Map<CustomerSupplierDTO>(vo);
            return new ResponseDTO { Message = msg, Model = model };
        }
        [PermissionHandler("frmCustomerSupplier", ActionType.View)]
        public async Task<CustomerSupplierDTO> GetCustomerSupplierBy(CustomerSupplierGet req)
        {
            // Kind and NodeType are part of the filter, so a code that exists only under another
            // kind or node type gives null and the exception below.
            Guid? id = await CommonBE.GetIdBy<CustomerSupplierVO>(req.Code, "", $"AND entity.Kind = {(int)req.Kind} AND entity.NodeType = {(int)req.NodeType}", "", nameof(CustomerSupplierVO.Code), "");
            if (id == null)
            {
                throw new BEException($"Code : {req.Code}", BEException.MessageNumber.ObjectDoesnotExsit);
            }
            // The record is loaded separately by id, and a missing result raises the same
            // not-found error.
            var vo = await new CustomerSupplierDAO().GetCustomerSupplierBy(id.Value);
            if (vo == null)
            {
                throw new BEException($"Code : {req.Code}", BEException.MessageNumber.ObjectDoesnotExsit);
            }
            return mapper.Map<CustomerSupplierDTO>(vo);
        }
        [PermissionHandler("frmCustomerSupplier", ActionType.Edit)]
        public async Task<ResponseDTO> EditCustomerSupplierBy(CustomerSupplierEdit req)
        {
            var vo = await new CustomerSupplierDAO().GetBy(req.Kind, req.NodeType, req.Code);
            if (vo == null)
            {
                throw new BEException($"Code : {req.Code}", BEException.MessageNumber.ObjectDoesnotExsit);
            }
            // A non-empty ParentCode re-resolves the parent only when it differs from the current
            // one, which avoids a lookup when the parent is unchanged.
            if (!string.IsNullOrEmpty(req.ParentCode))
            {
                if (vo!.Parent == null || (vo!.Parent != null && vo!.Parent.Code != req.ParentCode))
                {
                    vo!.Parent = await CommonBE.GetEntityOrThrowByCode<CustomerSupplierVO>(req.ParentCode, nameof(req.ParentCode), nameof(CustomerSupplierVO.Code), $"AND entity.Kind = {(int)req.Kind}");
                }
            }
            else
            {
                // An empty or null ParentCode detaches the record from any parent.
                vo!.Parent = null;
            }
            vo.Code = req.Code;
            vo.Number = req.Number;
            vo.LocalName = req.LocalName;
            vo.EnglishName = req.EnglishName;
            vo.TaxNumber = req.TaxNumber;
            vo.CellPhone = req.CellPhone;
            vo.HomeAdrees = req.HomeAdrees;
            vo.WorkAdrees = req.WorkAdrees;
            // The edited record is saved through the same Persist path as a new one.
            var msg = await _be.Persist(vo, vo.AddAcountByDefault);
            var model = mapper.Map<CustomerSupplierDTO>(vo);
            return new ResponseDTO { Message = msg, Model = model };
        }
        [PermissionHandler("frmCustomerSupplier", ActionType.Delete)]
        public async Task<ResponseDTO> DeleteCustomerSupplierBy(CustomerSupplierGet req)
        {
            var vo = await new CustomerSupplierDAO().GetBy(req.Kind, req.NodeType, req.Code);
            if (vo == null)
            {
                throw new BEException($"Code : {req.Code}", BEException.MessageNumber.ObjectDoesnotExsit);
            }
            var msg = await _be.Delete(vo);
            // The response model is filled from the in-memory record after Delete has run.
            var model = new DeleteBaseWithName
            {
                Code = vo.Code,
                EnglishName = vo.EnglishName,
                LocalName = vo.LocalName,
                Name = vo.Name
            };
            return new ResponseDTO { Message = msg, Model = model };
        }
        [PermissionHandler("CustSuppIndex", ActionType.View)]
        public async Task<PagedResultDTO> GetCustomerSupplierList(CustomerSupplierSearch req)
        {
            // When ParentCode matches no Main node of this Kind, id is null. For example, an
            // unknown code "X" gives null, and the next line replaces it with Guid.Empty.
            var id = await CommonBE.GetIdBy<CustomerSupplierVO>(req.ParentCode, "", $"AND entity.Kind = {(int)req.Kind} AND entity.NodeType = {(int)CustomerSupplierVO.NodeTypes.Main}", null, nameof(CustomerSupplierVO.Code), nameof(req.ParentCode));
            var from = id != null ? id : Guid.Empty;
            // GetAll receives the current local time and an empty id list.
            var date = DateTime.Now;
            var ids = new List<Guid>();
            var vos = await new CustomerSupplierBE().GetAll(req.Text, from!.Value, req.Kind, date, ids);
            // Paging of the mapped result uses the values carried by the search request.
            return mapper.MapPagedResult<CustomerSupplierDTO, CustomerSupplierVO>(vos, req);
        }
        public async Task<AccountDTO> GetCustomerSupplierAccount(CustomerSupplierGet req)
        {
            // GetIdOrExceptionBy throws when the code is not found, which is why id is
            // dereferenced without a null check.
            Guid? id = await CommonBE.GetIdOrExceptionBy<CustomerSupplierVO>(req.Code, nameof(req.Code), $"AND entity.Kind = {(int)req.Kind} AND entity.NodeType = {(int)req.NodeType}");
            var vo = await new CustomerSupplierDAO().GetCustomerSupplierBy(id!.Value);
            if (vo == null)
            {
                throw new BEException($"Code : {req.Code}", BEException.MessageNumber.ObjectDoesnotExsit);
            }
            // GetAccountBy returns a tuple, and only its first item, the account, is mapped.
            var account = (await _be.GetAccountBy(vo)).Item1;
            return mapper.Map<AccountDTO>(account);
        }
    }
}
