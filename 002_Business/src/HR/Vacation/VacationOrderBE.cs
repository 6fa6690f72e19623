/*
 * Handles vacation orders, each of which takes vacation days of one type for one employee between
 * two dates. VacationOrderCalculataion removes the time from both dates, counts the days
 * inclusively, runs the same checks Persist uses and, for calendar-day vacations, builds one
 * detail row per day. Persist validates the order, rejects overlapping orders and insufficient
 * balance, prepares a once-off salary allowance for new orders when asked, merges, and then marks
 * the order saved. The balance is computed by getBalanceOfVacation as entitled days minus ordered
 * and requested days. Delete refuses while a vacation return exists and clears the links from
 * earlier orders before deleting.
 */
using Business.HR.Salary;
using Business.Tools;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.HR.Attendance;
using Data.DAO.HR.Salary;
using Data.DAO.HR.Vacation;
using Data.DAO.Settings;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.HR.Vacation;
using Data.VO.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.HR.Vacation
{
    public class VacationOrderBE
    {

        private VacationOrderDAO _dao = new VacationOrderDAO();


        public async Task<string> Persist(VacationOrderVO vacationOrder)
        {
            // validate runs first because validateOrderCalculataion dereferences Employee and
            // Vacation, which validate has already checked for null.
            await validate(vacationOrder);
            await validateOrderCalculataion(vacationOrder);

            // This runs before the merge so that the prepared SalaryOnceOff is already on the
            // order when it is merged.
            await createSalaryOnceOffAllowance(vacationOrder);

            string ret = await _dao.MergeAsync(vacationOrder);
            vacationOrder.IsSaved = true;
            // The Id is read from the static AuditableListener.entityId field and not from the
            // merge's return value.
            vacationOrder.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
            return ret;

        }
        private async Task createSalaryOnceOffAllowance(VacationOrderVO vacationOrder)
        {
            // The allowance is prepared only when it was requested and the order is new; an
            // existing order keeps its current SalaryOnceOff.
            if (vacationOrder.CreateSalaryOnceOffAllowance && vacationOrder.Id == Guid.Empty)
            {
                if (vacationOrder.OnceOffCalculation == null)
                {
                    throw new BEException("Once Off Calculation", BEException.MessageNumber.FieldIsNull);
                }

                SalaryOnceOffBE salaryOnceOffBE = new SalaryOnceOffBE();

                if (vacationOrder.Id == Guid.Empty)
                {
                    vacationOrder.SalaryOnceOff = await salaryOnceOffBE.GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds.OnceOffAllowance);
                }

    
                // Only the first item receives the employee and the amount. If the new once-off
                // has no items, it is validated as it stands.
                if (vacationOrder.SalaryOnceOff.SalaryOnceOffItems != null && vacationOrder.SalaryOnceOff.SalaryOnceOffItems.Count > 0)
                {
                    vacationOrder.SalaryOnceOff.SalaryOnceOffItems[0].Employee = vacationOrder.Employee;
                    vacationOrder.SalaryOnceOff.SalaryOnceOffItems[0].Amount = vacationOrder.OnceOffAmount;
                }
                // A validation failure throws here, so the order is never merged.
                await salaryOnceOffBE.validation(vacationOrder.SalaryOnceOff);

            }
        }
        public async Task<string> Delete(VacationOrderVO vacationOrder)
        {

            // The return check uses the caller's object, before the stored order is reloaded.
            if (await new ReturnVacationDAO().HasVacationReturn(vacationOrder))
            {
                throw new BEException("It Has Vacation Return", BEException.MessageNumber.DeleteMustBeDoneByDescendingOrder);
            }

            // The order is reloaded so that Employee, Vacation, ToDate and the linked earlier
            // orders come from the database.
            vacationOrder = await _dao.GetById(vacationOrder.Id);

            if (await _dao.IsLastVacationOrder(vacationOrder.Employee.Id, vacationOrder.ToDate, vacationOrder.Vacation.Id))
            {
                throw new BEException("", BEException.MessageNumber.DeleteMustBeDoneByDescendingOrder);
            }

            // Earlier orders are detached from this parent and the order is merged first, so they
            // no longer reference the order being deleted.
            if (vacationOrder.LastVacationOrders != null && vacationOrder.LastVacationOrders.Count > 0)
            {
                foreach (VacationOrderVO vo in vacationOrder.LastVacationOrders)
                {
                    vo.LastVacationOrderParent = null;
                }
                await _dao.MergeAsync(vacationOrder);
            }

            return await _dao.DeleteAsync(vacationOrder);
        }

        public async Task<VacationOrderVO> GetNewVacationOrder()
        {
            VacationOrderVO vacationOrder = new VacationOrderVO();
            // The number and the code come from separate lookups, and the code is then passed
            // through GetLastDigit.
            vacationOrder.Number = await _dao.GetLastNumber(vacationOrder.GetType());
            vacationOrder.Code = await _dao.GetLastCode(vacationOrder.GetType());
            vacationOrder.Code = Tools.StringLib.GetLastDigit(vacationOrder.Code);
            vacationOrder.VacationOrderDetails = new List<VacationOrderDetailVO>();
            return vacationOrder;

        }

        /// <summary>
        /// The checks run in this order: days, vacation, employee, code and number uniqueness
        /// excluding the order's own Id, and finally the parent links.
        /// </summary>
        private async Task validate(VacationOrderVO vacationOrder)
        {
            if (vacationOrder.VacationDays == 0)
            {
                throw new BEException($"\n Vacation Days", BEException.MessageNumber.MustBeGreaterThanZero);
            }

            if (vacationOrder.Vacation == null)
            {
                throw new BEException("\n there is no Vacation", BEException.MessageNumber.FieldIsNull);
            }

            if (vacationOrder.Employee == null)
            {
                throw new BEException("\n there is no Employee", BEException.MessageNumber.NoEmployee);
            }

            if (await _dao.IsCodeExist(vacationOrder.GetType(), vacationOrder.Id, vacationOrder.Code, "Code"))
            {
                throw new BEException(vacationOrder.Code, BEException.MessageNumber.CodeExist);
            }
            if (await _dao.IsCodeExist(vacationOrder.GetType(), vacationOrder.Id, vacationOrder.Number.ToString(), "Number"))
            {
                throw new BEException(vacationOrder.Number.ToString(), BEException.MessageNumber.NumerExist);
            }
            // Each earlier order is linked to this order as its parent, which is the link that
            // Delete later clears.
            if (vacationOrder.LastVacationOrders != null)
            {
                foreach (VacationOrderVO vo in vacationOrder.LastVacationOrders)
                {
                    vo.LastVacationOrderParent = vacationOrder;
                }
            }
        }

        /// <summary>
        /// When isReturnVacation is true, the balance check accepts a balance of exactly zero.
        /// </summary>
        public async Task VacationOrderCalculataion(VacationOrderVO vacationOrder, bool isReturnVacation = false)
        {
        

            // The time of day is removed from both dates so that it cannot change the day count.
            vacationOrder.ToDate = vacationOrder.ToDate.Date;
            vacationOrder.FromDate = vacationOrder.FromDate.Date;

            if (vacationOrder.ToDate != vacationOrder.FromDate)
            {
                // Both dates are whole days at this point, so a difference below 1 means ToDate is
                // before FromDate. For example, FromDate on the 5th and ToDate on the 3rd give -2
                // and throw. The message shows Balance, not the day count.
                if ((vacationOrder.ToDate - vacationOrder.FromDate).Days < 1)
                {
                    throw new BEException($"Vacation Days = {Decimal.Round(vacationOrder.Balance,2)}", BEException.MessageNumber.MustBeGreaterThanZero);
                }
            }
            // The count is inclusive: the 1st to the 5th gives 5 days, and equal dates give 1.
            vacationOrder.VacationDays = (vacationOrder.ToDate - vacationOrder.FromDate).Days + 1;
            await validate(vacationOrder);
            await validateOrderCalculataion(vacationOrder, isReturnVacation);

            // The detail list is always rebuilt. For a calendar-day vacation of 5 days, the rows
            // run from FromDate to FromDate plus 4.
            vacationOrder.VacationOrderDetails = new List<VacationOrderDetailVO>();
            if (vacationOrder.Vacation.VacationKind == (VacationVO.VacationKinds.CalendarDay))
            {
                for (int i = 0; i < vacationOrder.VacationDays; i++)
                {
                    VacationOrderDetailVO vacationOrderDetail = new VacationOrderDetailVO();
                    vacationOrderDetail.VacationDate = vacationOrder.FromDate.AddDays(i);
                    vacationOrderDetail.VacationOrder = vacationOrder;
                    vacationOrder.VacationOrderDetails.Add(vacationOrderDetail);
                }
            }
            else if (vacationOrder.Vacation.VacationKind == (VacationVO.VacationKinds.WorkingDays))
            {
                AttendanceEmployeeDAO daoAttendanceEmployee = new AttendanceEmployeeDAO();
            }
        }


        /// <summary>
        /// Balance is stored on the order here. For example, a balance of 10 with 4 days gives
        /// Remaining 6, and 12 days gives -2, which throws unless IgnoreVacationOrderBalance is
        /// set. Overlapping dates throw NoDuplicate before any balance is read.
        /// </summary>
        private async Task validateOrderCalculataion(VacationOrderVO vacationOrder, bool isReturnVacation = false)
        {


            if (await _dao.AnyIntersection(vacationOrder))
            {
                throw new BEException(vacationOrder.FromDate.ToShortDateString() + " AND " + vacationOrder.ToDate.ToShortDateString(), BEException.MessageNumber.NoDuplicate);
            }
   
            vacationOrder.Balance = await getBalanceOfVacation(vacationOrder.Employee.Id, vacationOrder.Vacation.Id);

            SalaryCalcSettingDAO daoSalaryCalcSetting = new SalaryCalcSettingDAO();
            SalaryCalcSettingVO salaryCalcSetting = await daoSalaryCalcSetting.GetSalaryCalcSetting();
            if (!salaryCalcSetting.IgnoreVacationOrderBalance)
            {
                if (isReturnVacation)
                {
                    if (vacationOrder.Balance < 0)
                    {
                        throw new BEException($"Vacation Days = {Decimal.Round(vacationOrder.Balance, 2)}", BEException.MessageNumber.MustBeGreaterThanZero);
                    }
                }
                else if (vacationOrder.Balance <= 0)
                {
                    throw new BEException($"Vacation Days = {Decimal.Round(vacationOrder.Balance, 2)}", BEException.MessageNumber.MustBeGreaterThanZero);
                }
            }
            // Remaining is computed only for new orders. An edited order keeps its stored
            // Remaining but still goes through the balance check above.
            if (vacationOrder.Id == Guid.Empty)
            {
                vacationOrder.Remaining = vacationOrder.Balance - vacationOrder.VacationDays;

                if (!salaryCalcSetting.IgnoreVacationOrderBalance)
                {
                    if (vacationOrder.Remaining < 0)
                    {
                        throw new BEException($"Remaining Days = {Decimal.Round(vacationOrder.Remaining, 2)}", BEException.MessageNumber.MustBeGreaterThanZero);
                    }
                }
            }
        }
        /// <summary>
        /// The DAO result must have at least three entries, each a list whose first element is a
        /// total. For example, 30 entitled days, 8 ordered and 2 requested give 20. A shorter or
        /// null result throws a plain Exception rather than a BEException.
        /// </summary>
        public async Task<decimal> getBalanceOfVacation(Guid EmployeeId, Guid VacationId)
        {

            IList list = await new VacationEmployeeDAO().getVacationBalance(EmployeeId, VacationId);

            if (list == null || list.Count < 3)
            {
                throw new Exception("Some thing wronge with fetching data. Data must contain at least three elements.");
            }

            // Directly convert to decimal.
            decimal VacationDaysTotal = Convert.ToDecimal(((IList)list[0])[0]);
            decimal VacationOrderTotal = Convert.ToDecimal(((IList)list[1])[0]);
            decimal VacationRequestTotal = Convert.ToDecimal(((IList)list[2])[0]);

            return VacationDaysTotal - (VacationOrderTotal + VacationRequestTotal);
        }






    }
}
