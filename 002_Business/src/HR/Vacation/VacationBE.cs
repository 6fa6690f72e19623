/*
 * Maintains vacation types. A new record takes the next number and a code derived from the last
 * one, Persist rejects duplicate codes and names before saving, and Delete passes straight to the
 * DAO. It also works out a once-off amount for one employee by handing a temporary once-off item
 * to SalaryOnceOffBE, and searches vacation types, optionally for one employee.
 */
using System;
using System.Threading.Tasks;
using Business.HR.Salary;
using Data.DAO.Commons;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;

namespace Business.HR.Vacation;

public class VacationBE
{
    VacationDAO _dao = new VacationDAO();

    public async Task<VacationVO> getNewVacation()
    {
        VacationVO vacation = new VacationVO();
        vacation.Number = await _dao.GetLastNumber(vacation.GetType());
        vacation.Code = await _dao.GetLastCode(vacation.GetType());
        // The last stored code is passed through StringLib.GetLastDigit to form the new code.
        vacation.Code = Tools.StringLib.GetLastDigit(vacation.Code);
        return vacation;
    }


    public async Task<string> Persist(VacationVO vacation)
    {
        await validate(vacation);
        return await _dao.PersistAsync(vacation);
    }
    private async Task validate(VacationVO vacation)
    {

        // The code check passes the record's own Id, while the name check is given the whole
        // record.
        if (await _dao.IsCodeExist(vacation.GetType(), vacation.Id, vacation.Code))
            throw new BEException(vacation.Code, BEException.MessageNumber.CodeExist);

        if (await _dao.IsNameExist(vacation))
            throw new BEException(vacation.NameDisplay, BEException.MessageNumber.NameIsExist);
    }

    public async Task<string> Delete(VacationVO vacation)
    {
        return await _dao.DeleteAsync(vacation);
    }
    /// <summary>
    /// Builds an unsaved once-off item, under a header of today's date, so the salary once-off
    /// calculation can be reused for one employee and one setting.
    /// </summary>
    public async Task<decimal> AmountCalaculate(OnceOffCalculationSettingVO onceOffCalculation, EmployeeVO employee)
    {
        // If either argument is null, FieldIsNull is thrown with empty text.
        if (employee == null || onceOffCalculation == null)
            throw new BEException("", BEException.MessageNumber.FieldIsNull);

        SalaryOnceOffItemVO salaryOnceOffItem = new SalaryOnceOffItemVO()
        {
            Employee = employee,
            OnceOffCalculation = onceOffCalculation,
            SalaryOnceOff = new SalaryOnceOffVO(),
        };
        SalaryOnceOffBE salaryOnceOffBE = new SalaryOnceOffBE();
        return await salaryOnceOffBE.AmountCalaculate(salaryOnceOffItem);
    }

    /// <summary>
    /// Vacation types whose code or name contains the text; with an employee, those whose balance has
    /// been calculated for the employee.
    /// </summary>
    public async Task<IList<VacationVO>> GetVacationBy(string searchText, Guid employeeId = default)
        => await Data.IndexedObjects.IndexedObjectServices<VacationVO>.GetBy(searchText, condition: @"AND (1 = :allEmployees OR entity.Id IN
            (SELECT detail.VacationEmployee.Vacation.Id FROM VacationEmployeeDetailVO as detail WHERE detail.Employee.Id = :employeeId))",
            parameters: new (string, object)[] { ("employeeId", employeeId), ("allEmployees", employeeId == Guid.Empty ? 1 : 0) });
}
