/*
 * Calculates, validates, stores and deletes vacation-entitlement batches, each a header with a
 * vacation type and a list of per-employee detail rows. CalculateVacationEmployee picks the
 * employees and gives each a row whose start date follows that employee's last stored record, or
 * their joining date, and whose days come from CalculateVacationDays. Persist runs validate, which
 * drops rows with no positive days and links the remaining rows back to the header, and then
 * merges through the DAO. GetNewVacationCalculation returns an empty header carrying the next
 * number and code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.HR.Vacation;
using Data.VO.HR;
using Data.VO.HR.Vacation;

namespace Business.HR.Vacation
{
    public class VacationEmployeeBE
    {
        /// <summary>
        /// All header reads and writes go through this one DAO instance, created with the business
        /// object.
        /// </summary>
        private VacationEmployeeDAO _dao = new VacationEmployeeDAO();

        public async Task<string> Persist(VacationEmployeeVO vacationEmployee)
        {
            // validate also changes the object by filtering the detail rows and setting their
            // back-references, so it must finish before the merge; any BEException it throws stops
            // the save.
            await validate(vacationEmployee);

            return await _dao.MergeAsync(vacationEmployee);
        }

        /// <summary>
        /// The emptiness of the detail list is checked twice: a list made only of zero-day rows
        /// passes the first check but fails at the second one, after filtering, with
        /// MustBeGreaterThanZero.
        /// </summary>
        private async Task validate(VacationEmployeeVO vacationEmployee)
        {
            if (vacationEmployee.Vacation == null)
            {
                throw new BEException("\n there is no Vacation", BEException.MessageNumber.FieldIsNull);
            }

            if (vacationEmployee.VacationEmployeeDetails == null || vacationEmployee.VacationEmployeeDetails.Count == 0)
            {
                throw new BEException("\n Employee", BEException.MessageNumber.FieldIsNull);
            }

            // Each check passes the value of the field it checks against.
            if (await _dao.IsCodeExist(vacationEmployee.GetType(), vacationEmployee.Id, vacationEmployee.Code, "Code"))
            {
                throw new BEException(vacationEmployee.Code, BEException.MessageNumber.CodeExist);
            }
            // The uniqueness check takes a string value and a field name, so Number is converted
            // with ToString before the lookup.
            if (await _dao.IsCodeExist(vacationEmployee.GetType(), vacationEmployee.Id, vacationEmployee.Number.ToString(), "Number"))
            {
                throw new BEException(vacationEmployee.Number.ToString(), BEException.MessageNumber.NumerExist);
            }

            //Delete Empty Row.
            vacationEmployee.VacationEmployeeDetails = vacationEmployee.VacationEmployeeDetails
                .Where(o => o.VacationDays > 0).ToList();


            // For example, rows with 0, 0 and 2.5 days leave a single row, while rows that all
            // have 0 days throw here.
            if (vacationEmployee.VacationEmployeeDetails.Count == 0)
            {
                throw new BEException("Vacation Days > 0", BEException.MessageNumber.MustBeGreaterThanZero);
            }

            foreach (var o in vacationEmployee.VacationEmployeeDetails)
            {
                o.VacationEmployee = vacationEmployee;
            }
        }



        public async Task<string> Delete(VacationEmployeeVO vacationEmployee)
        {
            // The caller's object is replaced by the stored one, so the rows checked and deleted
            // are the rows in the database and not the ones the caller holds.
            vacationEmployee = await _dao.getById(vacationEmployee.Id);
            foreach (VacationEmployeeDetailVO vacationEmployeeDetail in vacationEmployee.VacationEmployeeDetails)
            {
                // One matching row aborts the whole delete before DeleteAsync runs, so nothing is
                // removed.
                if (await _dao.IsLastValidation(vacationEmployeeDetail.Employee.Id, vacationEmployeeDetail.CalculateTo))
                {
                    throw new BEException("", BEException.MessageNumber.DeleteMustBeDoneByDescendingOrder);
                }
            }
            return await _dao.DeleteAsync(vacationEmployee);
        }

        public async Task<VacationEmployeeVO> GetNewVacationCalculation()
        {
            VacationEmployeeVO vacationEmployee = new VacationEmployeeVO();
            // Number and Code are fetched separately, and the code is then passed through
            // GetLastDigit.
            vacationEmployee.Number = await _dao.GetLastNumber(vacationEmployee.GetType());
            vacationEmployee.Code = await _dao.GetLastCode(vacationEmployee.GetType());
            vacationEmployee.Code = Tools.StringLib.GetLastDigit(vacationEmployee.Code);
            vacationEmployee.VacationEmployeeDetails = new List<VacationEmployeeDetailVO>();
            return vacationEmployee;
        }


        /// <summary>
        /// Nothing is saved here, and the returned string is always "Done". The result is the new
        /// detail list placed on vacationEmployee, which the caller must pass to Persist.
        /// </summary>
        public async Task<string> CalculateVacationEmployee(VacationEmployeeVO vacationEmployee)
        {
            if (vacationEmployee.Vacation == null)
            {
                throw new BEException("\n there is no Vacation", BEException.MessageNumber.FieldIsNull);
            }

            List<Guid> employeeIds = new List<Guid>();
            EmployeeDAO daoEmployee = new EmployeeDAO();

            // A single employee takes precedence over a department, and a department takes
            // precedence over all employees.
            if (vacationEmployee.Employee != null)
            {
                employeeIds.Add(vacationEmployee.Employee.Id);
            }
            else if (vacationEmployee.Department != null)
            {
                employeeIds = await daoEmployee.GetEmployeeIdsBy(vacationEmployee.Department);
            }
            else
            {
                employeeIds = await daoEmployee.GetAllEmployeeIds();
            }



            // An empty department, or no employees at all, ends here with NoEmployee.
            if (employeeIds.Count == 0)
            {
                throw new BEException("\n there is no employee", BEException.MessageNumber.NoEmployee);
            }
            vacationEmployee.VacationEmployeeDetails = new List<VacationEmployeeDetailVO>();
            foreach (Guid employeeId in employeeIds)
            {
                EmployeeVO employee = await daoEmployee.GetEmployeeByForSalaryCalc(employeeId);
                VacationEmployeeDetailVO vacationEmployeeDetail = new VacationEmployeeDetailVO();
                if (await _dao.IsEmployeeHasRecord(employeeId, vacationEmployee.Vacation.Id))
                {
                    // The new row starts the day after the date returned for this employee and
                    // vacation.
                    vacationEmployeeDetail.CalculateFrom = (await _dao.GetLastCalculateFromForEmployee(employee.Id, vacationEmployee.Vacation.Id)).AddDays(1);
                }
                else
                {
                    // An employee with no earlier record for this vacation is counted from the
                    // joining date, with the time of day removed.
                    vacationEmployeeDetail.CalculateFrom = employee.JoiningDate.Date;
                }

                vacationEmployeeDetail.Employee = employee;
                vacationEmployeeDetail.CalculateTo = vacationEmployee.CalculateTo.Date;

       
                // ref is not needed for the result, because the method only sets fields on the
                // detail object.
                CalculateVacationDays(vacationEmployee, ref vacationEmployeeDetail);

                // Rows whose start date is after CalculateTo get negative days and are skipped.
                // Zero-day rows are kept here but are removed later by validate when the batch is
                // persisted.
                if (vacationEmployeeDetail.VacationDays >= 0)
                {
                    vacationEmployeeDetail.VacationEmployee = vacationEmployee;
                    vacationEmployee.VacationEmployeeDetails.Add(vacationEmployeeDetail);
                }
            }

            return "Done";
        }

        /// <summary>
        /// Calculation kind prorates the entitlement over inclusive days. For example, 30 vacation
        /// days for 1 year give 30/365, about 0.0822 per day, and 365 inclusive days give 30. A
        /// ForYears of 0 makes the divisor zero, and decimal division by zero throws. Fixed kind
        /// grants the whole entitlement regardless of the dates.
        /// </summary>
        private void CalculateVacationDays(VacationEmployeeVO vacationEmployee, ref VacationEmployeeDetailVO vacationEmployeeDetail)
        {
            if (vacationEmployee.Vacation.CalculationKind== VacationVO.CalculationKinds.Calculation)
            {
                vacationEmployeeDetail.CalculationDays = (vacationEmployee.CalculateTo.Date - vacationEmployeeDetail.CalculateFrom.Date).Days + 1;
                vacationEmployeeDetail.VacationDaysPerDay = (decimal)vacationEmployee.Vacation.VacationDays / (365 * vacationEmployee.Vacation.ForYears);
                vacationEmployeeDetail.VacationDays = vacationEmployeeDetail.VacationDaysPerDay * vacationEmployeeDetail.CalculationDays;
            }
            else if (vacationEmployee.Vacation.CalculationKind == VacationVO.CalculationKinds.Fixed)
            {
                vacationEmployeeDetail.VacationDays = vacationEmployee.Vacation.VacationDays;
            }
        }
    }
}
