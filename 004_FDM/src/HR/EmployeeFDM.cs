/*
 * Gives callers one place to read, save, delete and import employee records and to fetch an
 * employee's salary, vacation and document data. Each method hands its arguments to a business
 * (BE) or data-access (DAO) object and returns that object's result unchanged, so validation and
 * storage rules live there. Most calls create a fresh BE or DAO for each call. Delete and
 * GetNewEmployee use the static EmployeeBE.Instance member instead. No state is kept between
 * calls.
 */
using Business.HR;
using Business.HR.HRCommon;
using Data;
using Data.DAO.HR;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace FDM.HR
{
    public class EmployeeFDM : FDMBase
    {
        public async Task<string> Delete(EmployeeVO employee)
        {
            return await EmployeeBE.Instance
                 .Delete(employee);
        }
        /// <summary>
        /// Passes false for both boolean arguments the BE method takes, so callers cannot set them
        /// from here. The status filter goes through as given.
        /// </summary>
        public async Task<IList<EmployeeVO>> GetEmployeeListBy(string code,
            IList<Guid> ids, EmployeeVO.EmployeeStatuses status)
        {
            return await new EmployeeBE()
              .GetEmployeeListBy(code, ids, false, false, status);
        }

        public async Task<EmployeeVO> GetEmployeeBy(Guid id)
        {
            return
                 await new EmployeeBE().GetEmployeeBy(
                        id
                     );
        }

        public async Task<EmployeeVO> GetNewEmployee(EmployeeVO employee)
        {
            return await EmployeeBE.Instance
                .GetNewEmployee(employee);
        }

        public async Task<string> Persist(
            EmployeeVO employee)
        {
            return await new EmployeeBE()
                 .Persist(
                         employee
                         );
        }

        /// <summary>
        /// The result is chosen by the kind alone: only that argument reaches HRDictionaryBE.GetBy.
        /// </summary>
        public async Task<IList<HRDictionaryVO>> GeDepartmentBy(
            HRDictionaryVO.EntityKinds department,
            string empty)
        {
            return await new HRDictionaryBE()
                .GetBy(department);
        }

        /// <summary>
        /// The salary and vacation lookups read straight from their DAOs without going through a
        /// BE. They return whatever list the DAO builds for the employee id.
        /// </summary>
        public async Task<IList<SalaryOnceOffItemVO>> GetSalaryOnceOffByEmployee(Guid employeeId)
        {
            return await new SalaryOnceOffDAO().GetSalaryOnceOffByEmployee(employeeId);
        }

        public async Task<IList<SalaryElementItemVO>> GetSalaryElementByEmployee(Guid employeeId)
        {
            return await new SalaryElementDAO()
                .GetSalaryElementByEmployee(employeeId);
        }

        public async Task<IList<VacationOrderVO>> GetVacationOrdersByEmployee(Guid employeeId)
        {
            return await new VacationOrderDAO()
                .GetVacationOrdersByEmployee(employeeId);
        }

        public async Task<string> DeleteDocument(DocumentVO document)
        {
            return await new DocumentBE().Delete(document);
        }

        public async Task<EmployeeVO> GetDataFromIdReader(EmployeeVO employee)
        {
            return await new EmployeeBE().GetDataFromIdReader(employee);
        }

        /// <summary>
        /// The number, first and last lookups query EmployeeDAO directly rather than EmployeeBE.
        /// </summary>
        public async Task<EmployeeVO> GetEmployeeByNumber(int number)
        {
            return
                 await new EmployeeDAO().GetEmployeeByNumber(number);
        }

        public async Task<EmployeeVO> GetEmployeeFirst()
        {
            return
                 await new EmployeeDAO().GetEmployeeFirst();
        }

        public async Task<EmployeeVO> GetEmployeeLast()
        {
            return
                 await new EmployeeDAO().GetEmployeeLast();
        }

        /// <summary>
        /// The DataTable and the message object go to EmployeeBE unchanged. The returned string is
        /// whatever the BE reports for the import.
        /// </summary>
        public async Task<string> ImportFromExcel(DataTable list,
                                                       Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
        {
            return await new EmployeeBE()
                .ImportFromExcel(
                    list, excelRecordMessages);
        }

        public async Task<IList<EmployeeVO>> GetEmployeesBy(IList<Guid> employeeIds)
        {
            return await new EmployeeDAO().GetEmployeeBy(employeeIds);
        }

        /// <summary>
        /// This method is synchronous, like AddEmployeeSkills below. A null serviceEndDate is
        /// passed through for the BE to handle.
        /// </summary>
        public string getWorkingDays_Words(DateTime joiningDate, DateTime? serviceEndDate)
        {
            return new EmployeeBE().getWorkingDays_Words(joiningDate, serviceEndDate);
        }

        /// <summary>
        /// Returns nothing, so whatever the BE does with the employee and the skill list is the
        /// only outcome.
        /// </summary>
        public void AddEmployeeSkills(EmployeeVO employee, IList<HRDictionaryVO> skillList)
        {
            new EmployeeBE().AddEmployeeSkills(employee, skillList);
        }
    }
}
