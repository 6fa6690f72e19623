/*
 * Front-end data access for salary elements. Single-record reads, first/previous/next/last
 * navigation, text lookup and the active-element check go directly to SalaryElementDAO. New-record
 * creation, listing, saving, deleting and Excel import go through SalaryElementBE. Each call
 * creates its own DAO or business object, so nothing is shared between calls. Navigation works by
 * the element's integer number, so a caller stepping through records passes the number of the
 * record currently shown.
 */
using Data;
using Data.DAO.HR;
using Data.VO.HR.Salary;
using Business.HR.Salary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using static Data.VO.HR.Salary.SalaryElementItemVO;
using static Data.VO.HR.EmployeeVO;

namespace FDM.HR.Salaray;

public class SalaryElementFDM : FDMBase
{
    public class Search : BaseFromToSearchWithEmployee
    {
        public IList<Guid> UserIds { get; set; } = new List<Guid>();
        public int FromCode { get; set; }
        public int ToCode { get; set; }
        public UserVO User { get; set; }
        /// <summary>
        /// ElementKind is nullable, but ElementStatus and EmployeeStatus are not. An unset search
        /// therefore still sends those two enums at their default values.
        /// </summary>
        public SalaryElementItemVO.ElementKinds? ElementKind { get; set; }
        public string Note { get; set; }
        public SalaryElementVO.ElementStatus ElementStatus { get; set; }
        public EmployeeStatuses EmployeeStatus { get; set; }
    }

    public async Task<SalaryElementVO?> GetBy(Guid id)
    {
        return await new SalaryElementDAO().GetBy(id);
    }

    public async Task<SalaryElementVO?> GetNewSalaryElement()
    {
        return await new SalaryElementBE().GetNewSalaryElement();
    }
    public async Task<String?> Delete(SalaryElementVO salaryElement)
    {
        return await new SalaryElementBE().Delete(salaryElement);
    }

    public async Task<IList<SalaryElementVO>> GetSalaryElementListBy(Search search)
    {

        // This is a positional call in which ElementKind sits between Branch and Employee, unlike
        // the field order of Search. Keep it in step with the business method's signature.
        return await new SalaryElementBE().GetSalaryElementListBy(search.From, search.To, search.FromCode, search.ToCode, search.Branch, search.ElementKind, search.Employee, search.Note, search.UserIds, search.ElementStatus, search.EmployeeStatus);
    }

    public async Task<string> Persist(SalaryElementVO salaryElement)
    {
        return await new SalaryElementBE().Persist(salaryElement); ;
    }
    public async Task<SalaryElementVO?> GetNextSalaryElement(int number)
    {
        return await new SalaryElementDAO().GetNextSalaryElement(number);
    }

    public async Task<SalaryElementVO?> GetFirstSalaryElement()
    {
        return await new SalaryElementDAO().GetFirstSalaryElement();
    }

    public async Task<SalaryElementVO?> GetPreviousSalaryElement(int salaryElementNumber)
    {
        return await new SalaryElementDAO().GetPreviousSalaryElement(salaryElementNumber);
    }

    public async Task<SalaryElementVO?> GetLastSalaryElement()
    {
        return await new SalaryElementDAO().GetLastSalaryElement();
    }
    public async Task<SalaryElementVO?> GetSalaryElementBy(string text)
    {
        return await new SalaryElementDAO().GetSalaryElementBy(text);
    }
    public async Task<bool> HasAnyActiveSalaryElement(Data.VO.HR.EmployeeVO employee)
    {
        return await new SalaryElementDAO().HasAnyActiveSalaryElement(employee);
    }

    public async Task<String?> ImportFromExcel(DataTable list, Data.CommonMethods.ExcelRecordMessages excelRecordMessages)
    {

        return await new SalaryElementBE().ImportFromExcel(list, excelRecordMessages);

    }
}
