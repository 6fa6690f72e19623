/*
 * Maps account requests to stored account records and back, with each public method guarded by a
 * PermissionHandler attribute for "frmAccountIndex" and the View, Add, Edit or Delete action.
 * Lookups go through CommonBE.GetEntityByNumber, which matches the request's number against the
 * record's Code property. Creation and editing copy request fields onto an AccountVO, call
 * _be.Persist, and wrap the returned message and the mapped AccountDTO in a ResponseDTO. Deletion
 * does the same through _be.Delete, but throws when the record is not found.
 */
using Business;
using Business.Accounts;
using Business.Commons;
using Data.DAO.Accounts;
using Data.VO;
using Data.VO.Accounts;
using DTO.Common.Permission;
using DTO.Models;
using DTO.Models.Accounts;
using System;

using System.Linq.Expressions;
using System.Threading.Tasks;

using static DTO.Management.Accounts.AccountManager;

namespace DTO.Management.Accounts
{
    public class AccountManager : ManagerBase
    {
        /// <summary>
        /// One AccountBE instance per manager, shared by every method here for creating, listing,
        /// persisting and deleting records.
        /// </summary>
        private Business.Accounts.AccountBE _be = new Business.Accounts.AccountBE();



        #region Queries

        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.View)]
        public async Task<AccountDTO> GetAccountBy(AccountGet req)
        {
            new AccountDAO();

            // nameof keeps the lookup column string tied to the Code property, so renaming Code
            // also updates the key used to search.
            var entity = await CommonBE.GetEntityByNumber<AccountVO>(req.Number, nameof(AccountVO.Code));



            // Mapper AutoMapper for check Databinding 

            var dtoEntity = mapper.Map<AccountDTO>(entity);
            var voEntity = mapper.Map<AccountVO>(dtoEntity);

            return dtoEntity;
        }

        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.Add)]
        public async Task<AccountDTO> GetNewAccount()
        {
            // ต้องเข้ามาใน VO ก่อน => ที่ VO ต้อง=null หมด เพื่อแสดงถึง ข้อมูลใหม่
            AccountVO nullVO = await _be.GetNewAccount(null);
            AccountVO vo = nullVO;
            // Parent gets a second record from GetNewAccount(null), so the mapped DTO carries a
            // parent object alongside the new account.
            vo.Parent = await _be.GetNewAccount(null);

            var dtoEntity = mapper.Map<AccountDTO>(vo);

            vo = null;


            return dtoEntity;
        }


        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewAccount(AccountAdd accountAdd)
        {
            AccountVO vo = null;

            // A ParentNumber above zero loads that parent and passes it to GetNewAccount; zero or
            // a negative number creates the account with a null parent.
            if (accountAdd.ParentNumber > 0)
            {
                var voParent = await CommonBE.GetEntityByNumber<AccountVO>(accountAdd.ParentNumber, nameof(AccountVO.Code));
                vo =await _be.GetNewAccount(voParent);
            }
            else
            {
                vo = await _be.GetNewAccount(null);
            }

            

            // properties
            vo.LocalName = accountAdd.LocalName;
            vo.EnglishName = accountAdd.EnglishName;
            // Code takes the request's Number, the same value later lookups match on, so Get, Edit
            // and Delete with that number find this record.
            vo.Code = accountAdd.Number;
            vo.AccountCode = accountAdd.AccountCode;
            vo.AccountType = accountAdd.AccountType;
            vo.Type = accountAdd.Type;
            vo.CashFlow = accountAdd.CashFlow;
            vo.Budget = accountAdd.Budget;
            vo.Note = accountAdd.Note;

            // database
            string _string = await _be.Persist(vo);
            // Mapping runs after Persist, so the DTO reflects the record's state once Persist has
            // returned.
            var customDTO = mapper.Map<AccountDTO>(vo);


            // Response
            ResponseDTO result = new()
            {
                Message = _string ,
                Model = customDTO 
            };

            return result;
        }


        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditAccountBy(AccountEdit accountEdit)
        {
            var entity = await CommonBE.GetEntityByNumber<AccountVO>(accountEdit.Number, nameof(AccountVO.Code));

            // The parent is replaced only for a positive ParentNumber; with zero or less, the
            // loaded record keeps whatever parent it already had.
            if (accountEdit.ParentNumber>0 )
            {
                var entityParent = await CommonBE.GetEntityByNumber<AccountVO>(accountEdit.ParentNumber, nameof(AccountVO.Code));
                entity.Parent = entityParent;
            }




            entity.LocalName = accountEdit.LocalName;
            entity.EnglishName= accountEdit.EnglishName;
            entity.Code = accountEdit.Number;
            entity.AccountCode = accountEdit.AccountCode;
            entity.AccountType = accountEdit.AccountType;
         
            entity.CashFlow = accountEdit.CashFlow;
            entity.Budget = accountEdit.Budget;
            entity.IsAccountAllocation = accountEdit.IsAccountAllocation;
            entity.Note = accountEdit.Note;

            string _string = await _be.Persist(entity);

            var customDTO = mapper.Map<AccountDTO>(entity);

            // Response
            ResponseDTO result = new()
            {
                Message = _string,
                Model = customDTO
            };

            return result;
        }



        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO>  GetAccountList(AccountSearch req)
        {
            // The text filter picks the records, and req is also passed to MapPagedResult, which
            // builds the paged result from that request.
            var entities = await _be.GetAccountListBy(req.Text);

            var customDTO = mapper.MapPagedResult<AccountDTO, AccountVO>(entities, req);

            return customDTO;
        }

        #endregion



        #region Batch / Cmd

        [PermissionHandler("frmAccountIndex", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteAccountBy(AccountGet req)
        {
            // A missing record raises BEException with ObjectDoesnotExsit and a message such as
            // "Number : 42" for a request number of 42.
            var entity = await CommonBE.GetEntityByNumber<AccountVO>(req.Number, nameof(AccountVO.Code))
                         ?? throw new BEException("Number : " + req.Number, BEException.MessageNumber.ObjectDoesnotExsit);

            string _string = await _be.Delete(entity);

            // The anonymous model is built from the in-memory entity after Delete, returning only
            // its code and name fields.
            var customDTO = new
            {
                entity.Code,
                entity.EnglishName,
                entity.LocalName,
                entity.Name
            };

            // Response
            ResponseDTO result = new()
            {
                Message = _string,
                Model = customDTO
            };

            return result;

        }


        #endregion

    }
}
