/*
 * Serves voucher requests: a blank voucher, add, edit, fetch, delete to recycle, and a paged
 * search, each carrying a PermissionHandler attribute that names a form and an action. Every
 * single-voucher method first turns the optional property code, filtered to the request's voucher
 * kind, into a properties record or null, and passes it to VoucherBE. Add and edit build or update
 * voucher, item and cheque objects from the request, persist them through the shared _be instance,
 * then map the voucher to a VoucherDTO with mapper. The search passes the request filters to _be
 * and maps the page it returns.
 */
using Business;
using Business.Accounts;
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.VO.Accounts;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Accounts;
using Data.DAO.Accounts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Attribute = System.Attribute;

namespace DTO.Management.Accounts
{
    public class VoucherManager : ManagerBase
    {
        /// <summary>
        /// One business object per manager, used by add, edit, delete and search; edit, fetch and
        /// delete load their voucher through a separate new VoucherBE.
        /// </summary>
        private VoucherBE _be = new VoucherBE();

        #region Get New Object
        [PermissionHandler("frmEntryVoucher", PermissionManager.ActionType.Add)]
        public async Task<VoucherDTO> GetNewVoucher(VoucherNew req)
        {
            // The filter embeds the voucher kind as its integer value, so a property code of
            // another kind does not match; when no id comes back, voucherProperties stays null and
            // GetNewVoucherBy receives null.
            var propertyId = await CommonBE.GetIdOptionalBy<VoucherPropertiesVO>(req.PropertyCode,nameof(req.PropertyCode), $"AND entity.VoucherKind = {(int)req.VoucherKind}","");
            var voucherProperties = propertyId .HasValue ? await new VoucherPropertiesDAO().GetBy(propertyId.Value) : null;

            //client application need to set Code and PropertyCode , specialNumber
            var voucher = await _be.GetNewVoucherBy(req.VoucherKind, voucherProperties);

            // The result is the mapped DTO of a voucher that has not been saved.
            var defaultMapper = mapper.Map<VoucherDTO>(voucher);
            mapper.Map<VoucherVO>(defaultMapper);

            return defaultMapper;
        }
        #endregion

        #region AddNewVoucher
        [PermissionHandler("frmEntryVoucher", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewVoucher(VoucherAdd req)
        {
            var propertyId = await CommonBE.GetIdOptionalBy<VoucherPropertiesVO>(req.PropertyCode,nameof(req.PropertyCode), $"AND entity.VoucherKind = {(int)req.VoucherKind}","");
            var voucherProperties = propertyId .HasValue ? await new VoucherPropertiesDAO().GetBy(propertyId.Value) : null;

            //client application need to set Code , specialNumber
            var voucher = await _be.GetNewVoucherBy(req.VoucherKind, voucherProperties);

            // Client-supplied Code, SpecialNumber and VoucherType overwrite whatever
            // GetNewVoucherBy put on the new voucher.
            voucher.Code = req.Code;
            voucher.SpecialNumber = req.SpecialNumber;
            voucher.VoucherType = req.VoucherType;

            // An empty or null beneficiary code clears Beneficiary explicitly, so no default from
            // GetNewVoucherBy survives.
            if (!string.IsNullOrEmpty(req.BeneficiaryCode))
                voucher.Beneficiary = await CommonBE.GetEntityByCodeOptional<CustomerSupplierVO>(req.BeneficiaryCode, nameof(req.BeneficiaryCode));
            else
                voucher.Beneficiary = null;

            //set voucher items
            foreach (var voucherItemAdd in req.VoucherItems)
            {
                // Each request line becomes a fresh VoucherItemVO, appended to the list
                // GetNewVoucherBy supplied, so that list must not be null.
                var voucherItem = new VoucherItemVO();
                voucherItem.InputCredit = voucherItemAdd.InputCredit;
                voucherItem.InputDebit = voucherItemAdd.InputDebit;
                voucherItem.Note = voucherItemAdd.Note;
                // The lookup is keyed by number with "Code" as the field name; AccountNumber 0
                // skips it and leaves Account unset, and the customer or supplier is likewise set
                // only for a non-empty code.
                if (voucherItemAdd.AccountNumber > 0) //0 mean not set
                    voucherItem.Account = await CommonBE.GetEntityByNumber<AccountVO>(voucherItemAdd.AccountNumber, nameof(AccountVO.Code));

                if (!string.IsNullOrEmpty(voucherItemAdd.CustomerSupplierCode))
                    voucherItem.CustomerSupplier = await CommonBE.GetEntityByCodeOptional<CustomerSupplierVO>(voucherItemAdd.CustomerSupplierCode, nameof(voucherItemAdd.CustomerSupplierCode));

                voucher.VoucherItems.Add(voucherItem);
            }

            //set voucher cheques
            if (req.VoucherCheques != null && req.VoucherCheques.Count > 0)
            {
                // The cheque list is replaced only when the request has at least one cheque;
                // otherwise the cheques from GetNewVoucherBy are kept.
                voucher.VoucherCheques = new List<VoucherChequeVO>();
                foreach (var item in req.VoucherCheques)
                {
                    var voucherCheque = new VoucherChequeVO();
                    voucherCheque.ChequeDate = item.ChequeDate;
                    voucherCheque.LocalAmount = item.LocalAmount;
                    voucherCheque.ChequeNumber = item.ChequeNumber;
                    voucher.VoucherCheques.Add(voucherCheque);
                }
            }

            // PersistVoucher returns the message sent back, and the in-memory voucher is mapped
            // directly without being read again.
            var saveMsg = await _be.PersistVoucher(voucher);
            var propertyVM = mapper.Map<VoucherDTO>(voucher);

            return new ResponseDTO{ Message = saveMsg, Model = propertyVM };
        }
        #endregion

        #region EditVoucher
        [PermissionHandler("frmEntryVoucher", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditVoucherBy(VoucherEdit req)
        {
            var propertyId = await CommonBE.GetIdOptionalBy<VoucherPropertiesVO>(req.PropertyCode, nameof(req.PropertyCode), $"AND entity.VoucherKind = {(int)req.VoucherKind}", "");
            var voucherProperties = propertyId.HasValue ? await new VoucherPropertiesDAO().GetBy(propertyId.Value) : null;

            // Code is converted to int for the lookup; the same property record resolved above
            // narrows which voucher matches.
            var voucher = await new VoucherBE().GetVoucherByCode(Convert.ToInt32(req.Code), req.VoucherKind , voucherProperties);
            // A missing voucher is reported with the requested code and the ObjectDoesnotExsit
            // message number.
            if (voucher == null) throw new BEException("Code : " + req.Code, BEException.MessageNumber.ObjectDoesnotExsit);

            voucher.SpecialNumber = req.SpecialNumber;

            if (!string.IsNullOrEmpty(req.BeneficiaryCode))
                voucher.Beneficiary = await CommonBE.GetEntityByCodeOptional<CustomerSupplierVO>(req.BeneficiaryCode, nameof(req.BeneficiaryCode));
            else
                voucher.Beneficiary = null;

            // Stored lines whose Id is absent from the request are dropped first; with stored
            // lines A, B, C and a request of A plus one line with an empty Id, B and C go, A
            // stays, and the new line is added below.
            voucher.VoucherItems = voucher.VoucherItems.Where(x => req.VoucherItems.Any(y=>y.Id == x.Id)).ToList();

            //set voucher items
            foreach (var voucherItemEdit in req.VoucherItems)
            {
                // Requiring a non-empty Id means a request line sent with Guid.Empty always
                // becomes a new VoucherItemVO.
                var voucherItem = voucher.VoucherItems.FirstOrDefault(x => x.Id != Guid.Empty && x.Id == voucherItemEdit.Id);
                if (voucherItem == null)
                    voucherItem = new VoucherItemVO();
                // Amounts and Note are always overwritten, but Account and CustomerSupplier change
                // only when a number or code is given, so a matched line keeps its previous
                // references otherwise.
                voucherItem.InputCredit = voucherItemEdit.InputCredit;
                voucherItem.InputDebit = voucherItemEdit.InputDebit;
                voucherItem.Note = voucherItemEdit.Note;
                if (voucherItemEdit.AccountNumber > 0) //0 mean not set
                    voucherItem.Account = await CommonBE.GetEntityByNumber<AccountVO>(voucherItemEdit.AccountNumber, nameof(AccountVO.Code));

                if (!string.IsNullOrEmpty(voucherItemEdit.CustomerSupplierCode))
                    voucherItem.CustomerSupplier = await CommonBE.GetEntityByCodeOptional<CustomerSupplierVO>(voucherItemEdit.CustomerSupplierCode, nameof(voucherItemEdit.CustomerSupplierCode));

                // An item keeps Guid.Empty only when no existing line matched its Id, so it is
                // appended; a matched line is written back at its own position. A new line appended
                // earlier in this loop keeps its empty Id and is never matched.
                if (voucherItem.Id == Guid.Empty)
                    voucher.VoucherItems.Add(voucherItem);
                else
                {
                    // The index is always found because voucherItem was taken from this same list.
                    var index = voucher.VoucherItems.ToList().FindIndex(x => x.Id == voucherItem.Id);
                    voucher.VoucherItems[index] = voucherItem;
                }
            }

            //set voucher cheques
            if(req.VoucherCheques!=null && req.VoucherCheques.Count>0)
            {
                // A loaded voucher without a cheque list gets an empty one so the filter and Add
                // below have a list to work on.
                if (voucher.VoucherCheques == null)
                    voucher.VoucherCheques = new List<VoucherChequeVO>();

                // As with items, stored cheques whose Id is absent from the request are removed
                // before matching.
                voucher.VoucherCheques = voucher.VoucherCheques.Where(x => req.VoucherCheques.Any(y => y.Id == x.Id)).ToList();

                foreach (var chequeEdit in req.VoucherCheques)
                {
                    // A cheque with no match is appended to the list at once and then filled in by
                    // the lines that follow.
                    var voucherCheque = voucher.VoucherCheques.FirstOrDefault(x => x.Id != Guid.Empty && x.Id == chequeEdit.Id);
                    if (voucherCheque == null)
                    {
                        voucherCheque = new VoucherChequeVO();
                        voucher.VoucherCheques.Add(voucherCheque);
                    }
                    voucherCheque.ChequeDate = chequeEdit.ChequeDate;
                    voucherCheque.LocalAmount = chequeEdit.LocalAmount;
                    voucherCheque.ChequeNumber = chequeEdit.ChequeNumber;
                }
            }
            else
            {
                // A request with a null or empty cheque list removes every cheque already on the
                // voucher.
                if(voucher.VoucherCheques!=null && voucher.VoucherCheques.Count > 0)
                {
                    //remove all cheques
                    voucher.VoucherCheques.Clear();
                }
            }

            // The reload that follows uses the voucher's own Code rather than the converted
            // request code.
            var saveMsg = await _be.PersistVoucher(voucher);
            // The lines kept from the loaded voucher hold account proxies that the save leaves
            // without a session, so the saved voucher is read again before it is mapped.
            voucher = await _be.GetVoucherByCode(voucher.Code, req.VoucherKind, voucherProperties);
            var propertyVM = mapper.Map<VoucherDTO>(voucher);

            return new ResponseDTO { Message = saveMsg, Model = propertyVM };
        }
        #endregion
        #region GetVoucherBy
        /// <summary>
        /// Fetching needs View on the entry form, while the list below checks the index form.
        /// </summary>
        [PermissionHandler("frmEntryVoucher", PermissionManager.ActionType.View)]
        public async Task<VoucherDTO> GetVoucherBy(VoucherGet req)
        {
            var propertyId = await CommonBE.GetIdOptionalBy<VoucherPropertiesVO>(req.PropertyCode, nameof(req.PropertyCode), $"AND entity.VoucherKind = {(int)req.VoucherKind}", "");
            var voucherProperties = propertyId.HasValue ? await new VoucherPropertiesDAO().GetBy(propertyId.Value) : null;

            var voucher = await new VoucherBE().GetVoucherByCode(Convert.ToInt32(req.Code), req.VoucherKind, voucherProperties);
            if (voucher == null) throw new BEException("Code : " + req.Code, BEException.MessageNumber.ObjectDoesnotExsit);

            // The lambda sets a cheque's VoucherMain to null before mapping; a voucher without a
            // cheque list skips the call through the null-conditional.
            voucher.VoucherCheques?.Modify(x=>x.VoucherMain = null);

            var defaultMapper = mapper.Map<VoucherDTO>(voucher);

            return defaultMapper;
        }
        #endregion

        #region DeleteVoucherBy
        [PermissionHandler("frmEntryVoucher", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteVoucherBy(VoucherGet req)
        {
            var propertyId = await CommonBE.GetIdOptionalBy<VoucherPropertiesVO>(req.PropertyCode, nameof(req.PropertyCode), $"AND entity.VoucherKind = {(int)req.VoucherKind}", "");
            var voucherProperties = propertyId.HasValue ? await new VoucherPropertiesDAO().GetBy(propertyId.Value) : null;

            // Unlike edit and fetch, the request code is passed as is, without Convert.ToInt32.
            var voucher = await new VoucherBE().GetVoucherByCode(req.Code, req.VoucherKind, voucherProperties);
            // A missing voucher is reported with its code.
            if (voucher == null) throw new BEException("Code : " + req.Code, BEException.MessageNumber.ObjectDoesnotExsit);

            // The flag passed as true goes to RemoveToRecycle, and its return value becomes the
            // response message.
            var deleteMsg = await _be.RemoveToRecycle(voucher, true);

            // IsDeleted is read from the voucher after RemoveToRecycle has run, and Code is
            // returned as a string.
            var deleteVm = new DeleteBaseWithIsDeleted { Code = voucher.Code.ToString(), IsDeleted = voucher.IsDeleted };

            return new ResponseDTO { Message = deleteMsg, Model = deleteVm };
        }
        #endregion

        #region GetVoucherList
        [PermissionHandler("frmVoucherIndex", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetVoucherList(VoucherSearch req)
        {
            // Both dates pass through the ValidatePast and ValidateFuture helpers with the limits
            // 20 and 10 before they reach the query.
            var fromDate = req.FromDate.ValidatePast(20, true);
            var toDate = req.ToDate.ValidateFuture(10, true);

            // User, properties, branch and beneficiary entity are passed as null, and the
            // user list is empty, so only the request filters narrow the list.
            var objects = await _be.GetVoucherListBy(code: req.Text, from: fromDate, to: toDate,
                fromCode: req.FromCode, toCode: req.ToCode, specialNumber: req.SpecialNumber, bookNumber: req.BookNumber,
                document: req.Document, user: null, voucherKind: req.VoucherKind, voucherType: req.VoucherType,
                isPosted: req.IsPosted, voucherProperty: null, branch: null,
                userIds: new List<Guid>(),
                beneficiaryName: req.BeneficiaryName,customerSupplier:null);

            // The page of VOs from GetVoucherListBy is mapped to DTOs together with the request.
            return mapper.MapPagedResult<VoucherDTO, VoucherVO>(objects, req);
        }
        #endregion
    }
}
