/*
 * Creates and stores vacation redemption records for one employee and vacation type, optionally
 * together with a once-off salary allowance. getNewVacation fills a new record with a free code,
 * the next number and the current time. Persist validates the record, prepares the allowance for
 * new records, and then stores the record with PersistAsync.
 */
using System;
using System.Threading.Tasks;
using Business.HR.Salary;
using Business.Tools;
using Data.DAO.Commons;
using Data.DAO.HR.Vacation;
using Data.DAO.HR.Salary;
using Data.VO.HR.Vacation;
using Data.VO.HR.Salary;

namespace Business.HR.Vacation
{
    public class VacationRedemptionBE
    {
        private VacationRedemptionDAO _dao = new VacationRedemptionDAO();

        public async Task<VacationRedemptionVO> getNewVacation()
        {
            VacationRedemptionVO vacationRedemption = new VacationRedemptionVO();
            await getLastvacationRedemptionCodeNumber(vacationRedemption);
            // OrderDate is set to the current local time, including the time of day.
            vacationRedemption.OrderDate = DateTime.Now;
            return vacationRedemption;
        }
        public async Task<string> Persist(VacationRedemptionVO vacationRedemption)
        {
            await validate(vacationRedemption);

            // The allowance is prepared after validation and before the record is stored, so a
            // failure in its validation leaves nothing stored.
            await createSalaryOnceOffAllowance(vacationRedemption);

            return await _dao.PersistAsync(vacationRedemption);

        }
        private async Task createSalaryOnceOffAllowance(VacationRedemptionVO vacationRedemption)
        {
            // Only a new record that asks for the allowance gets a fresh once-off. Only the first
            // item of that once-off receives the employee and OnceOffAmount.
            if (vacationRedemption.CreateSalaryOnceOffAllowance && vacationRedemption.Id == Guid.Empty)
            {
                if (vacationRedemption.OnceOffCalculation == null)
                {
                    throw new BEException("Once Off Calculation", BEException.MessageNumber.FieldIsNull);
                }

                SalaryOnceOffBE salaryOnceOffBE = new SalaryOnceOffBE();

                if (vacationRedemption.Id == Guid.Empty)
                {
                    vacationRedemption.SalaryOnceOff = await salaryOnceOffBE.GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance);
                }

                if (vacationRedemption.SalaryOnceOff.SalaryOnceOffItems != null && vacationRedemption.SalaryOnceOff.SalaryOnceOffItems.Count > 0)
                {
                    vacationRedemption.SalaryOnceOff.SalaryOnceOffItems[0].Employee = vacationRedemption.Employee;
                    vacationRedemption.SalaryOnceOff.SalaryOnceOffItems[0].Amount = vacationRedemption.OnceOffAmount;
                }
                await salaryOnceOffBE.validation(vacationRedemption.SalaryOnceOff);

            }
        }

        private async Task validate(VacationRedemptionVO vacationRedemption)
        {

            // The code check runs before the null checks, so a duplicate code is reported even
            // when Vacation or Employee is missing.
            if (await _dao.IsCodeExist(vacationRedemption.GetType(), vacationRedemption.Id, vacationRedemption.Code, "Code"))
            {
                throw new BEException(vacationRedemption.Code, BEException.MessageNumber.CodeExist);
            }

            if (vacationRedemption.Vacation == null)
            {
                throw new BEException("Vacation", BEException.MessageNumber.FieldIsNull);
            }

            if (vacationRedemption.Employee == null)
            {
                throw new BEException("Employee", BEException.MessageNumber.FieldIsNull);
            }

            // Zero and negative numbers of days are rejected here.
            if (vacationRedemption.VacationDays <= 0)
            {
                throw new BEException($"VacationDays {vacationRedemption.VacationDays}", BEException.MessageNumber.MustBeGreaterThanZero);
            }
        }

        /// <summary>
        /// A code supplied by the caller is kept when it is free. Otherwise the code is passed
        /// through GetLastDigit again and again until IsCodeExist reports it unused. The number is
        /// fetched on its own, whatever code was chosen.
        /// </summary>
        private async Task getLastvacationRedemptionCodeNumber(VacationRedemptionVO vacationRedemption)
        {

            if (string.IsNullOrEmpty(vacationRedemption.Code))
            {
                vacationRedemption.Code = await _dao.GetLastCode(vacationRedemption.GetType());
                vacationRedemption.Code = Tools.StringLib.GetLastDigit(vacationRedemption.Code);
            }

            var exit = false;
            while (!exit)
            {
                if (await _dao.IsCodeExist(vacationRedemption.GetType(), vacationRedemption.Id, vacationRedemption.Code, "Code"))
                {
                    vacationRedemption.Code = Tools.StringLib.GetLastDigit(vacationRedemption.Code);
                }
                else
                {
                    exit = true;
                }
            }

            vacationRedemption.Number = await _dao.GetLastNumber(vacationRedemption.GetType());
        }
    }
}
