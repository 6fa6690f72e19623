/*
 * Front-end data access for salary calculation runs. Each method builds a fresh
 * SalaryCalculationBE or SalaryCalculationDAO for the single call and returns its awaited result,
 * so the class keeps no state of its own between calls. Reads by id or code go straight to the
 * DAO. Listing, reports, saving, deleting, calculating, voucher creation and employee handling go
 * through the business layer. The nested Search object carries the filters, and each query method
 * unpacks a different subset of it into positional arguments.
 */
using Data;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Business.HR.Salary;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.HR.Salaray;

public class SalaryCalculationFDM : FDMBase
{


    /// <summary>
    /// Filter bag shared by the list, employee and monthly report queries. The list query ignores
    /// Classification, Project and ShowZeroSalary, and only the employee query passes
    /// ShowZeroSalary. No method here passes User.
    /// </summary>
    public class Search : BaseFromToSearchWithEmployee
    {
        /// <summary>
        /// Both id lists start empty rather than null, so callers can add to them without creating
        /// a list first.
        /// </summary>
        public IList<Guid> UserIds { get; set; } = new List<Guid>();
        public IList<Guid> DepartmentIds { get; set; } = new List<Guid>();
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public UserVO User { get; set; }
        public string Note { get; set; }
        public Data.VO.Construction.ProjectVO? Project { get; set; }
        public Data.VO.Commons.ClassificationVO? Classification { get; set; }
        public Data.VO.Commons.CommonVO.ToggleOption ShowZeroSalary { get; set; }
    }

    public async Task<IList<SalaryCalculationVO>> GetSalaryCalculationListBy(Search search)
    {
        // The arguments are positional, so their order must match the business method's parameter
        // order exactly. From/To and FromCode/ToCode travel as two separate ranges.
        return await new SalaryCalculationBE().GetSalaryCalculationListBy(search.From, search.To, search.FromCode, search.ToCode, search.Branch, search.Employee, search.Code, search.UserIds, search.Note, search.DepartmentIds);
    }
    public async Task<SalaryCalculationVO?> GetById(Guid salaryCalculationId)
    {
        return await new Data.DAO.HR.SalaryCalculationDAO().GetById(salaryCalculationId);
    }
    public async Task<string?> Delete(SalaryCalculationVO salaryCalculation)
    {
        return await new SalaryCalculationBE().Delete(salaryCalculation);
    }
    public async Task<String?> Persist(SalaryCalculationVO salaryCalculation)
    {
        return await new SalaryCalculationBE().Persist(salaryCalculation);
    }

    /// <summary>
    /// A null employeeIds_Include is passed through unchanged to the business layer, and the result
    /// may itself be null.
    /// </summary>
    public async Task<SalaryCalculationVO?> CalculateSalary(SalaryCalculationVO salaryCalculation, List<Guid>? employeeIds_Include)
    {

        return await new SalaryCalculationBE().CalculateSalary(salaryCalculation, employeeIds_Include);
    }

    public async Task<SalaryCalculationVO?> GetSalaryCalculationBy(string code)
    {
        return await new Data.DAO.HR.SalaryCalculationDAO().GetSalaryCalculationBy(code);
    }
    public async Task<string> createSalaryEntryVoucher(SalaryCalculationVO salaryCalculation)
    {
        return await new SalaryCalculationBE().createSalaryEntryVoucher(salaryCalculation);
    }
    public async Task<IList<SalaryCalcEmployeeVO>> GetSalaryCalcEmployeeBy(Search search)
    {
        return await new SalaryCalculationBE().GetSalaryCalcEmployeeBy(search.From, search.To, search.FromCode, search.ToCode, search.Branch, search.Employee, search.Code, search.UserIds, search.Note, search.DepartmentIds, search.Classification, search.Project, search.ShowZeroSalary);
    }
    public async Task<IList<SalaryMonthlyReportVO>> GetSalaryMonthlyReport(Search search)
    {
        return await new SalaryCalculationBE().GetSalaryMonthlyReport(search.From, search.To, search.FromCode, search.ToCode, search.Branch, search.Employee, search.Code, search.UserIds, search.Note, search.DepartmentIds, search.Classification, search.Project);
    }
    public async Task<IList<SalaryCalcEmployeeVO>> GetEmployeesFor(IList<SalaryCalcEmployeeVO>? salaryCalcEmployeeList)
    {
        return await new SalaryCalculationBE().GetEmployeesFor(salaryCalcEmployeeList);
    }
    /// <summary>
    /// The argument is passed by ref, so the business method can replace the caller's reference and
    /// not only change its fields. Callers should read their variable again after the call.
    /// </summary>
    public void NoteUpdate(ref SalaryCalculationVO salaryCalculation)
    {
        new SalaryCalculationBE().NoteUpdate(ref salaryCalculation);
    }
    public async Task<IList<HRDictionaryVO>> GetHRDictionaryDepartmentListBy(HRDictionaryVO.EntityKinds department)
    {
        return await new Data.DAO.HR.HRDictionaryDAO().GetList(HRDictionaryVO.EntityKinds.Department, null);
    }
    public void AddEmployee(SalaryCalculationVO salaryCalculation, EmployeeVO employee)
    {
        new SalaryCalculationBE().AddEmployee(salaryCalculation, employee);
    }
}
