/*
 * Exposes employee read, template, create, edit, delete and search operations, each guarded by a
 * PermissionHandler attribute on the same form key with a different action type. Requests identify
 * employees by Code, which CommonBE resolves to a stored entity or Id. One EmployeeBE instance
 * loads, builds, persists or deletes the employee record. The inherited mapper turns the record
 * into an EmployeeDTO. Write operations return the business layer's message together with a model
 * in a ResponseDTO.
 */
namespace DTO.Management.HR
{
    using Common;
    using DTO.Common.Permission;
    using Data.VO.HR;
    using DTO.Models;
    using DTO.Models.HR;
    using System;

    public class EmployeeManager : ManagerBase
    {
        #region ----------------- Constructors --------------------


        public EmployeeManager() : base() { }

        #endregion


        /// <summary>
        /// Created once per manager instance, so every method on one manager goes through this same
        /// EmployeeBE.
        /// </summary>
        private Business.HR.EmployeeBE _be = new Business.HR.EmployeeBE();

        #region -------------------- Api Soap ---------------------

        #region --------------- Get Employee --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.View)]
        public async Task<EmployeeDTO> GetEmployeeBy(EmployeeGet req)
        {
            // Only the Id of this lookup is used: the employee is reloaded through EmployeeBE
            // below, and only that reloaded object is mapped.
            var BO = await Business.Commons.CommonBE.GetEntityOrThrowByCode<EmployeeVO>(req.Code, "Code", "Code");

            // A null lookup result makes the method return null to the caller instead of a DTO.
            if (BO == null)
            {
                return null;
            }

            BO = await _be.GetEmployeeBy(BO.Id);

            var model = mapper.Map<EmployeeDTO>(BO);

            return model;
        }

        #endregion

        #region --------------- Get NewEmployee --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.Add)]
        public async Task<EmployeeDTO> GetNewEmployee()
        {
            // No Persist call happens here, so the mapped template employee is not saved.
            EmployeeVO BO = await _be.GetNewEmployee(null);

            var model = mapper.Map<EmployeeDTO>(BO);

            return model;
        }

        #endregion

        #region --------------- AddNewEmployee --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.Add)]
        public async Task<ResponseDTO> AddNewEmployee(EmployeeAdd employeeAdd)
        {
            // Starts from the same template GetNewEmployee returns, so any field not set below
            // keeps its template value.
            var EmployeeBO = await _be.GetNewEmployee(null);

            // Code and Number override the template only when supplied; an empty code or a Number
            // of 0 or less, e.g. -1, leaves the template's value in place.
            if (!string.IsNullOrEmpty(employeeAdd.Code))
            {
                EmployeeBO.Code = employeeAdd.Code;
            }
            if (employeeAdd.Number > 0)
            {
                EmployeeBO.Number = employeeAdd.Number;
            }

            // These fields are copied unconditionally, so a null in the request becomes null on
            // the new employee.
            EmployeeBO.LocalName = employeeAdd.LocalName;
            EmployeeBO.EnglishName = employeeAdd.EnglishName;
            EmployeeBO.EmployeeID = employeeAdd.EmployeeID;
            EmployeeBO.IDExpiry = employeeAdd.IDExpiry;
            EmployeeBO.SurName = employeeAdd.SurName;
            EmployeeBO.Note = employeeAdd.Note;
            EmployeeBO.MaritalStatus = employeeAdd.MaritalStatus;
            EmployeeBO.Gender = employeeAdd.Gender;
            EmployeeBO.DateOfBirth = employeeAdd.DateOfBirth;
            EmployeeBO.JoiningDate = employeeAdd.JoiningDate;
            EmployeeBO.IBAN = employeeAdd.IBAN;
            EmployeeBO.BankAccountNumber = employeeAdd.BankAccountNumber;

            // The department is looked up by code among dictionary entries of the Department kind
            // only; a blank code keeps the template's department.
            if (!string.IsNullOrEmpty(employeeAdd.DepartmentCode))
            {
                EmployeeBO.Department = await Business.Commons.CommonBE.GetEntityOrThrowByCode<HRDictionaryVO>(employeeAdd.DepartmentCode, "Code", "Code", $"AND entity.EntityKind = {(int)HRDictionaryVO.EntityKinds.Department}");
            }

            var message = await _be.Persist(EmployeeBO);

            // Mapping after Persist builds the model from the object as it stands once Persist
            // returns.
            var model = mapper.Map<EmployeeDTO>(EmployeeBO);

            var response = new ResponseDTO
            {
                Message = message,
                Model = model
            };

            return response;
        }

        #endregion

        #region --------------- EditEmployee --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.Edit)]
        public async Task<ResponseDTO> EditEmployeeBy(EmployeeEdit employeeEdit)
        {
            // A code that resolves to no Id throws ObjectDoesnotExsit with the code in its
            // message.
            Guid? Id = await Business.Commons.CommonBE.GetIdOrExceptionBy<EmployeeVO>(employeeEdit.Code, "Code", "", "", "Code");

            if (Id == null)
            {
                throw new Business.BEException("Code : " + employeeEdit.Code, Business.BEException.MessageNumber.ObjectDoesnotExsit);
            }

            var employeeBO = await _be.GetEmployeeBy(Id.Value);

            // Each listed field is overwritten with the request value, even when null; Code and
            // Number are never changed by an edit.
            employeeBO.LocalName = employeeEdit.LocalName;
            employeeBO.EnglishName = employeeEdit.EnglishName;
            employeeBO.EmployeeID = employeeEdit.EmployeeID;
            employeeBO.IDExpiry = employeeEdit.IDExpiry;
            employeeBO.SurName = employeeEdit.SurName;
            employeeBO.Note = employeeEdit.Note;
            employeeBO.MaritalStatus = employeeEdit.MaritalStatus;
            employeeBO.Gender = employeeEdit.Gender;
            employeeBO.DateOfBirth = employeeEdit.DateOfBirth;
            employeeBO.JoiningDate = employeeEdit.JoiningDate;
            employeeBO.IBAN = employeeEdit.IBAN;
            employeeBO.BankAccountNumber = employeeEdit.BankAccountNumber;

            if (!string.IsNullOrEmpty(employeeEdit.DepartmentCode))
            {
                employeeBO.Department = await Business.Commons.CommonBE.GetEntityOrThrowByCode<HRDictionaryVO>(employeeEdit.DepartmentCode, "Code", "Code", $"AND entity.EntityKind = {(int)HRDictionaryVO.EntityKinds.Department}");
            }
            else
            {
                // Unlike AddNewEmployee, an empty DepartmentCode here clears the employee's
                // department.
                employeeBO.Department = null;
            }

            var message = await _be.Persist(employeeBO);

            var model = mapper.Map<EmployeeDTO>(employeeBO);

            var response = new ResponseDTO
            {
                Message = message,
                Model = model
            };

            return response;
        }

        #endregion

        #region --------------- DeleteEmployee --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.Delete)]
        public async Task<ResponseDTO> DeleteEmployeeBy(EmployeeGet req)
        {
            Guid? Id = await Business.Commons.CommonBE.GetIdOrExceptionBy<EmployeeVO>(req.Code, "Code", "", "", "Code");

            if (Id == null)
            {
                throw new Business.BEException("Code : " + req.Code, Business.BEException.MessageNumber.ObjectDoesnotExsit);
            }

            // The employee is loaded before deletion so the response can still echo its Code and
            // names afterwards.
            var EmployeeBO = await _be.GetEmployeeBy(Id.Value);

            var message = await _be.Delete(EmployeeBO);

            // The model here is an anonymous object with four fields, not an EmployeeDTO.
            var response = new ResponseDTO
            {
                Message = message,
                Model = new
                {
                    EmployeeBO.Code,
                    EmployeeBO.EnglishName,
                    EmployeeBO.LocalName,
                    EmployeeBO.Name
                }
            };

            return response;
        }

        #endregion

        #region --------------- GetEmployeeList --------------

        [PermissionHandler("frmEmployeeItem", PermissionManager.ActionType.View)]
        public async Task<PagedResultDTO> GetEmployeeList(EmployeeSearch req)
        {
            // Only the search text is passed, with an empty Guid list; req itself goes to
            // MapPagedResult along with the returned list.
            var list = await _be.GetEmployeeListBy(req.Text, new List<Guid>());
            return AutoMapperExtension.MapPagedResult<EmployeeDTO, EmployeeVO>(mapper, list, req);
        }

        #endregion

        #endregion
    }
}
