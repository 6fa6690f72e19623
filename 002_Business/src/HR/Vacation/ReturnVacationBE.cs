/*
 * Records an employee's return from a vacation and writes the return date and note onto the linked
 * vacation order. When the return falls on or before the order's end date, the end date is
 * shortened, and the order is then recalculated through VacationOrderBE. The two-argument Persist
 * handles an extension: it closes the current return on the day after its expected date, then
 * saves a second return tied to a newly saved order. Delete clears the order's return fields
 * before removing the return.
 */
using Data.DAO.Commons;
using Data.DAO.Settings;
using Data.VO;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Vacation;
using System;
using System.Threading.Tasks;

namespace Business.HR.Vacation;


public class ReturnVacationBE
{
    Data.DAO.HR.Vacation.ReturnVacationDAO _dao = new Data.DAO.HR.Vacation.ReturnVacationDAO();


    public async Task<string> Persist(ReturnVacationVO returnVacation)
    {
        await validate(returnVacation);
        // The order is reloaded by Id before its return fields are set, so the recalculation and
        // the merge work on the DAO's copy.
        returnVacation.VacationOrder = await _dao.GetVacationOrderBy(returnVacation.VacationOrder.Id, returnVacation);
        returnVacation.VacationOrder.ReturnDate = returnVacation.ReturnDate;
        returnVacation.VacationOrder.ReturnNote = returnVacation.Note;
        await setVacationOrderToDate(returnVacation);
        return await _dao.MergeAsync(returnVacation);
    }

    public async Task<string> Persist(ReturnVacationVO returnVacation, VacationOrderVO newVacationOrder)
    {
        validate_ReturnVacation_VacationOrder(returnVacation, newVacationOrder);
        //persist the current return vacation vacation to extend it to the new date
        var newReturnDate = returnVacation.ReturnDate;
        await PersistReturnVacation(returnVacation, newReturnDate);
        ReturnVacationVO newReturnVacation = await GetNewCode(null);
        if (newReturnVacation == null)
            throw new Exception("Error in new return vacation.");

        newReturnVacation.Employee = newVacationOrder.Employee;
        newReturnVacation.VacationOrder = newVacationOrder;
        newReturnVacation.ExpectedDate = newReturnDate;
        newReturnVacation.ReturnDate = newReturnDate;
        newReturnVacation.Note = $"Extend Return Vacation" +
            $"{returnVacation.VacationOrder.FromDate.ToShortDateString()} " +
            $"TO {returnVacation.VacationOrder.ToDate.ToShortDateString()} By Vacation Order.";
        return "\n" + await Persist(newReturnVacation);
    }

    private async Task PersistReturnVacation(ReturnVacationVO returnVacation, DateTime returnDate)
    {
        // ExpectedDate must have a value here, or .Value throws.
        returnVacation.ReturnDate = returnVacation.ExpectedDate.Value.AddDays(1);
        returnVacation.Note += " Extend Return Vacation To " + returnDate.ToString("d");
        await Persist(returnVacation);
    }

    private void validate_ReturnVacation_VacationOrder(ReturnVacationVO returnVacation, VacationOrderVO newVacationOrder)
    {
        if (newVacationOrder == null || !newVacationOrder.IsSaved)
            throw new Exception("New vacation oreder doesn't saved.");

        if (newVacationOrder.Employee.Id != returnVacation.Employee.Id)
            throw new Exception($"New vacation oreder doesn't found for {returnVacation.Employee.Name}.");

        // Only the dates are compared, so the new order must start on a later day than the
        // expected return.
        if (newVacationOrder.FromDate.Date <= returnVacation.ExpectedDate.Value.Date)
            throw new Exception($"New vacation oreder From Date {newVacationOrder.FromDate.ToString("d")}" +
                $" must be greater than {returnVacation.VacationOrder.ToDate.ToString("d")}.");
    }

    private async Task setVacationOrderToDate(ReturnVacationVO returnVacation)
    {
        // The time of day is dropped before the comparison. With ToDate on the 15th and a return
        // on the 12th, ToDate becomes the 11th and the note names the 15th. A return on the 16th
        // leaves ToDate as it is but is still recalculated.
        if (new DateTime(returnVacation.ReturnDate.Year, returnVacation.ReturnDate.Month, returnVacation.ReturnDate.Day)
                       <= returnVacation.VacationOrder.ToDate)
        {
            returnVacation.VacationOrder.ReturnNote +=
                "The approved vacation date should be on " + returnVacation.VacationOrder.ToDate.ToShortDateString();
            returnVacation.VacationOrder.ToDate = returnVacation.ReturnDate.AddDays(-1);
        }
        var businessLayer = new VacationOrderBE();

        var vacationOrder = returnVacation.VacationOrder;        
        await businessLayer.VacationOrderCalculataion(vacationOrder, true);
        returnVacation.VacationOrder = vacationOrder;
    }

    async Task validate(ReturnVacationVO returnVacation)
    {
        // The code is replaced by the result of StringLib.GetLastDigit until IsCodeExist finds no
        // other record using it.
        while (await _dao.IsCodeExist(returnVacation.GetType(), returnVacation.Id, returnVacation.Code))
        {
            returnVacation.Code = Tools.StringLib.GetLastDigit(returnVacation.Code);

        }

        if (returnVacation.VacationOrder == null)
            throw new BEException(returnVacation.Code, BEException.MessageNumber.FieldIsNull);

        // Only a new return (Id empty) is checked for an existing return on the same vacation
        // order.
        bool isVacationOrderExist = returnVacation.Id == Guid.Empty;
        if (isVacationOrderExist)
            isVacationOrderExist =
            await _dao.GetReturnVacationByVactionOrder(returnVacation.VacationOrder.Id) != null;
        if (isVacationOrderExist)
            throw new BEException(returnVacation.Code, BEException.MessageNumber.NameIsExist);

        // Unless the salary settings ignore return delay, a return more than one day late is
        // rejected: with the 10th expected, the 11th passes and the 12th throws. With no
        // ExpectedDate the lifted comparison is false and nothing is thrown.
        if (!(await new SalaryCalcSettingDAO().GetSalaryCalcSetting()).IgnoreVacationReturnDelay
            &&
            returnVacation.ReturnDate.Date > returnVacation.ExpectedDate?.AddDays(1).Date)
            throw new BEException(returnVacation.ExpectedDate?.ToString("d"), BEException.MessageNumber.DateLessThan);
    }

    public async Task<string> Delete(ReturnVacationVO returnVacation)
    {
        // The order's return fields are cleared and merged before the return is deleted.
        returnVacation.VacationOrder.ReturnDate = null;
        returnVacation.VacationOrder.ReturnNote = null;
        await _dao.MergeAsync(returnVacation);
        return await _dao.DeleteAsync(returnVacation);
    }

    public async Task<ReturnVacationVO> GetNewCode(ReturnVacationVO returnVacation)
    {
        ReturnVacationVO returnVacationVO = new ReturnVacationVO();
        // Convert.ToInt32 needs the code to be numeric text. ReturnDate starts at the current
        // time.
        returnVacationVO.Code = Convert.ToString(await _dao.GetLastCode<ReturnVacationVO>());
        returnVacationVO.Number = Convert.ToInt32(returnVacationVO.Code);
        returnVacationVO.ReturnDate = DateTime.Now;
        return returnVacationVO;
    }
}
