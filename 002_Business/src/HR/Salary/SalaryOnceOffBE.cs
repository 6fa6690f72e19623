/*
 * Builds, prices, loads, saves and deletes one-off salary allowance and deduction documents, each
 * a header that holds item lines per employee and element. Manual entry starts from
 * GetNewSalaryOnceOff, which numbers a document and pre-fills one item per dictionary element;
 * items with an equation get their amount from AmountCalaculate, which replaces placeholders and
 * employee element values before evaluating. OnceOffCalculate walks unprocessed attendance
 * summaries per employee, picks a calculation setting by type and minute range, and creates or
 * extends a document linked to a timesheet log or attendance time record. Every save path passes
 * through validation, which first drops items lacking an amount or employee; Delete first unlinks
 * those log records.
 */
using Business.Commons;
using Business.Tools;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.HR;
using Data.DAO.HR.Attendance;
using Data.DAO.HR.HRCommon;
using Data.DAO.HR.Salary;
using Data.DAO.HR.Vacation;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Salary;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using static Data.VO.HR.Salary.SalaryOnceOffVO;

namespace Business.HR.Salary
{
    public class SalaryOnceOffBE
    {
        /// <summary>
        /// One DAO instance serves every method of this object for numbering, code checks, queries,
        /// merges and deletes.
        /// </summary>
        SalaryOnceOffDAO _dao = new SalaryOnceOffDAO();

        /// <summary>
        /// Returns an unsaved document of the given kind, numbered from the DAO, with one item per
        /// dictionary element of the matching once-off kind. The items carry the element's default
        /// Amount but no employee, so validation drops any left without one.
        /// </summary>
        public async Task<SalaryOnceOffVO> GetNewSalaryOnceOff(SalaryOnceOffVO.Kinds kind)
        {
            var salaryOnceOff = new SalaryOnceOffVO();
            // Number comes per kind from GetLastNumber, and Code is that number as text, so number
            // 57 gives code "57".
            salaryOnceOff.Number = await _dao.GetLastNumber(kind);
            salaryOnceOff.Code = salaryOnceOff.Number.ToString();
            salaryOnceOff.Kind = kind;

            IList<HRDictionaryVO> elementList;
            // Any kind other than OnceOffAllowance loads the deduction elements.
            if (kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                elementList = await new HRDictionaryDAO().GetBy(HRDictionaryVO.EntityKinds.OnceOffAllowance, "");
            }
            else
            {
                elementList = await new HRDictionaryDAO().GetBy(HRDictionaryVO.EntityKinds.OnceOffDeduction, "");
            }
            for (int i = 0; i < elementList.Count; i++)
            {
                SalaryOnceOffItemVO item = new SalaryOnceOffItemVO();
                // Each item points back at its header; validation throws ObjectDoesnotExsit when
                // an item has no header.
                item.SalaryOnceOff = salaryOnceOff;
                item.Element = elementList[i];
                // The element's Amount is only a starting value; the user or AmountCalaculate may
                // replace it.
                item.Amount = elementList[i].Amount;

                salaryOnceOff.SalaryOnceOffItems.Add(item);
            }
            return salaryOnceOff;
        }

        /// <summary>
        /// Works out an item's amount from its calculation setting's MathEquation. Nothing is
        /// computed unless the item has a setting, a Quantity above zero and an employee; then, or
        /// when the equation is empty, the current Amount comes back unchanged. Otherwise built-in
        /// placeholders become numbers, the remaining bracketed names get the employee's element
        /// amounts as variables, and the result times Quantity is stored on the item and returned.
        /// </summary>
        public async Task<decimal> AmountCalaculate(SalaryOnceOffItemVO salaryOnceOffItem)
        {
            if (salaryOnceOffItem.OnceOffCalculation != null && salaryOnceOffItem.Quantity > 0 && salaryOnceOffItem.Employee != null)
            {
                if (string.IsNullOrEmpty(salaryOnceOffItem.OnceOffCalculation.MathEquation))
                {
                    return salaryOnceOffItem.Amount;
                }

                var mathEquation = salaryOnceOffItem.OnceOffCalculation.MathEquation;
                // Every bracketed name in the original equation, built-in placeholders included,
                // is collected here and later sent to the employee amount lookup.
                IList<string> allowance_Deduction = salaryOnceOffItem.OnceOffCalculation.MathEquation.GetSubStrings("[", "]");

                // Each check reads the original equation while replacements build up in the local
                // copy, so these placeholder blocks can run in any order.
                if (salaryOnceOffItem.OnceOffCalculation.MathEquation.Contains("[Working Days (End Of Service)]"))
                {
                    // Replaced by the working-day count that EmployeeBE returns between the
                    // employee's joining date and service end date.
                    var totalDays = new EmployeeBE().getWorkingDays(salaryOnceOffItem.Employee.JoiningDate, salaryOnceOffItem.Employee.ServiceEndDate);

                    mathEquation = mathEquation.Replace(Convert.ToString("[Working Days (End Of Service)]"), Convert.ToString(totalDays));
                }

                if (salaryOnceOffItem.OnceOffCalculation.MathEquation.Contains("[Days Of The Month]"))
                {
                    // Replaced by the length of the month of the header's OnceOffDate, so a
                    // February in a leap year gives 29; the header must therefore be attached and
                    // dated before this runs.
                    var totalDays = System.DateTime.DaysInMonth(salaryOnceOffItem.SalaryOnceOff.OnceOffDate.Year, salaryOnceOffItem.SalaryOnceOff.OnceOffDate.Month);

                    mathEquation = mathEquation.Replace(Convert.ToString("[Days Of The Month]"), Convert.ToString(totalDays));
                }

                if (salaryOnceOffItem.OnceOffCalculation.MathEquation.Contains("[Deducted Days (End Of Service)]"))
                {
                    // Replaced by the sum of VacationDays over the employee's deducted vacation
                    // orders; no orders gives 0.
                    var totalDays = (await new VacationOrderDAO().getDeductedVacationOrders(salaryOnceOffItem.Employee.Id)).Sum(o => o.VacationDays);

                    mathEquation = mathEquation.Replace(Convert.ToString("[Deducted Days (End Of Service)]"), Convert.ToString(totalDays));
                }

                // The employee's amounts for the collected names are copied into a new dictionary;
                // names the DAO returns nothing for get no entry.
                var allowance_DeductionValues = new Dictionary<string, object>(await new SalaryElementDAO().GetAmounts_ForEmployee(allowance_Deduction, salaryOnceOffItem.Employee.Id));

                var formula = new Dictionary<string, object>();

                // The entries become the variable values the expression is evaluated against,
                // keyed by the names found between the brackets.
                if (allowance_DeductionValues.Count > 0)
                {
                    foreach (KeyValuePair<string, object> kvp in allowance_DeductionValues)
                    {
                        formula.Add(kvp.Key, kvp.Value);
                    }
                }

                if (mathEquation.Contains("[Quantity]"))
                {
                    // Quantity is written into the text as its decimal value, after the other
                    // placeholders have been replaced.
                    mathEquation = mathEquation.Replace("[Quantity]", $"{salaryOnceOffItem.Quantity}");
                }
                
                // Parsing ignores case; the variables come from formula, built above.
                var v = new Expressive.Expression(mathEquation, Expressive.ExpressiveOptions.IgnoreCaseForParsing).Evaluate(formula);
                // The evaluated value is multiplied by Quantity; a result of 2.5 with Quantity 4
                // stores an Amount of 10.
                salaryOnceOffItem.Amount = Convert.ToDecimal(v) * salaryOnceOffItem.Quantity;

                Console.WriteLine(v);
            }
            // Reached also when the preconditions fail, in which case the item's existing Amount
            // is returned.
            return salaryOnceOffItem.Amount;
        }

        /// <summary>
        /// Creates automatic once-off documents from attendance summaries, with toDate as their
        /// effective date. Rows without an employee or already marked IsCalculated are ignored; the
        /// rest are grouped per employee, and an employee with no assigned calculation settings is
        /// skipped. Each row is judged by its day Kind, and the first setting whose type matches
        /// and whose range (FromMinute, ToMinute] holds the minute difference yields an allowance
        /// or deduction. Returns the completion message with the number of documents created or
        /// extended.
        /// </summary>
        public async Task<string> OnceOffCalculate(IList<AttendanceEmployeeSummaryVO> attendanceEmployeeSummaryList, DateTime toDate)
        {
            // Threaded through the helpers, which return it incremented only when they save
            // something.
            int calculationCounter = 0;
            // Shared by every check and row; each check sets it before reading it.
            double minutes = 0;
            IEnumerable<IGrouping<Guid, AttendanceEmployeeSummaryVO>> result = attendanceEmployeeSummaryList.Where(o => o.Employee != null && !o.IsCalculated).GroupBy(o => o.Employee.Id);
            foreach (IGrouping<Guid, AttendanceEmployeeSummaryVO> currentEmployee in result)
            {
                IList<OnceOffCalculationEmployeeVO> onceOffCalculationEmployeeList = await new OnceOffCalculationEmployeeDAO().GetEmployeeEquations(currentEmployee.Key);
                // Without settings none of this employee's rows can produce anything.
                if (onceOffCalculationEmployeeList.Count == 0) continue;

                // Same filter as the grouping, so this holds exactly the rows of the current
                // group.
                var attendanceEmployeeList = attendanceEmployeeSummaryList.Where(o => o.Employee != null && o.Employee.Id == currentEmployee.Key && !o.IsCalculated).ToList();
                foreach (AttendanceEmployeeSummaryVO currentAttendanceEmployee in attendanceEmployeeList)
                {
                    switch (currentAttendanceEmployee.Kind)
                    {
                        case AttendanceDayVO.Kinds.WorkingDay:
                            #region Early out
                            // When the actual log-out is later than the scheduled one, the extra
                            // minutes are matched against WorkingDays_Overtime_Checkout settings
                            // as an allowance. A scheduled 17:00 and actual 17:45 give 45 minutes,
                            // which matches a setting with FromMinute 30 and ToMinute 60.
                            if (currentAttendanceEmployee.ActualLogOut != null && currentAttendanceEmployee.AttendanceLogOutDate != null && currentAttendanceEmployee.ActualLogOutDate > currentAttendanceEmployee.AttendanceLogOutDate)
                            {
                                minutes = (currentAttendanceEmployee.ActualLogOutDate.Value - currentAttendanceEmployee.AttendanceLogOutDate.Value).TotalMinutes;
                                // The lower bound is exclusive and the upper inclusive, so exactly
                                // 30 minutes falls in a 0–30 range, not 30–60; with overlapping
                                // ranges the first setting in list order wins.
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.WorkingDays_Overtime_Checkout && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    // The employee is stored on the setting row so
                                    // initializeAutoOnceOffItem can copy it onto the new item; the
                                    // same setting object is reused for later rows and overwritten
                                    // each time.
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffAllowance, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            #region Over Time
                            // Checked independently of the checkout case, so one day can yield
                            // both a checkout and a total-hours allowance. ActualHours of 9:30
                            // against AttendanceHours of 8:00 give 90 minutes for
                            // WorkingDays_Overtime_TotalHours settings.
                            if (currentAttendanceEmployee.ActualLogOut != null && currentAttendanceEmployee.AttendanceLogOutDate != null && currentAttendanceEmployee.ActualHours > currentAttendanceEmployee.AttendanceHours)
                            {
                                minutes = (currentAttendanceEmployee.ActualHours.Value - currentAttendanceEmployee.AttendanceHours.Value).TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.WorkingDays_Overtime_TotalHours && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffAllowance, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            #region Absent
                            // Scheduled log-in with no actual log-in counts as absent; the late
                            // and partial-attendance branches below run only when this one does
                            // not.
                            if (currentAttendanceEmployee.AttendanceLogInDate != null && currentAttendanceEmployee.ActualLogInDate == null)
                            {
                                // Absence takes the first Absent setting with no minute range
                                // check.
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.Absent);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    // Absence goes through its own helper, which links to the
                                    // attendance time record instead of a timesheet log.
                                    calculationCounter = await createAutoOnceOff_Absent(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffDeduction, toDate, calculationCounter);
                                }
                            }
                            #endregion
                            #region Late
                            else if (currentAttendanceEmployee.AttendanceLogInDate < currentAttendanceEmployee.ActualLogInDate)
                            {
                                // Late arrival: 08:00 scheduled and 08:20 actual give 20 minutes,
                                // matched against Late settings as a deduction.
                                minutes = (currentAttendanceEmployee.ActualLogInDate.Value - currentAttendanceEmployee.AttendanceLogInDate.Value).TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.Late && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffDeduction, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            #region Partial Attendance
                            else if (currentAttendanceEmployee.ActualLogOut == null)
                            {
                            }                          
                            else if (currentAttendanceEmployee.AttendanceLogOutDate != null && currentAttendanceEmployee.ActualLogOutDate < currentAttendanceEmployee.AttendanceLogOutDate)
                            {
                                // Reached when not late and a log-out exists but falls before the
                                // schedule; 17:00 scheduled and 16:15 actual give 45 minutes for
                                // IncompleteDayCheckOut settings.
                                minutes = (currentAttendanceEmployee.AttendanceLogOutDate.Value - currentAttendanceEmployee.ActualLogOutDate.Value).TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.IncompleteDayCheckOut && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffDeduction, toDate, minutes, calculationCounter);
                                }
                            }
                            else if (currentAttendanceEmployee.AttendanceLogOutDate != null && currentAttendanceEmployee.ActualHours < currentAttendanceEmployee.AttendanceHours)
                            {
                                // Reached when the log-out is not early but total hours are short;
                                // 8:00 expected and 7:20 worked give 40 minutes for
                                // IncompleteDayTotalHours settings.
                                minutes = (currentAttendanceEmployee.AttendanceHours.Value - currentAttendanceEmployee.ActualHours.Value).TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.IncompleteDayTotalHours && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffDeduction, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            // Leaves the switch after all working-day checks; kinds with no case
                            // produce nothing.
                            break;

                        case AttendanceDayVO.Kinds.Holiday:
                            #region Over Time During Holiday
                            // On a holiday every worked minute counts, so 4 hours give 240 minutes
                            // matched against Holiday settings as an allowance.
                            if (currentAttendanceEmployee.ActualHours != null)
                            {
                                minutes = currentAttendanceEmployee.ActualHours.Value.TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.Holiday && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffAllowance, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            break;

                        case AttendanceDayVO.Kinds.DayOff:
                            #region Over Time During DayOff
                            // Days off work like holidays but use DayOff settings.
                            if (currentAttendanceEmployee.ActualHours != null)
                            {
                                minutes = currentAttendanceEmployee.ActualHours.Value.TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.DayOff && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffAllowance, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            break;

                        case AttendanceDayVO.Kinds.VacationDay:
                            #region Extra Day During Vacation
                            // Hours worked during vacation are matched against vacation_allowance
                            // settings as an allowance.
                            if (currentAttendanceEmployee.ActualHours != null)
                            {
                                minutes = currentAttendanceEmployee.ActualHours.Value.TotalMinutes;
                                var onceOffCalculationEmployee = onceOffCalculationEmployeeList.FirstOrDefault(o => o.OnceOffCalculationSetting.Type == OnceOffCalculationSettingVO.Types.vacation_allowance && minutes > o.OnceOffCalculationSetting.FromMinute && minutes <= o.OnceOffCalculationSetting.ToMinute);
                                if (onceOffCalculationEmployee != null)
                                {
                                    onceOffCalculationEmployee.Employee = attendanceEmployeeSummaryList.First(o => o.Employee.Id == currentEmployee.Key).Employee; ;
                                    calculationCounter = await createAutoOnceOff(currentAttendanceEmployee, onceOffCalculationEmployee, SalaryOnceOffVO.Kinds.OnceOffAllowance, toDate, minutes, calculationCounter);
                                }
                            }
                            #endregion
                            break;
                    }

                }
            }
            var messageDAO = new MessageDAO();
            // The stored completion message gets the count appended, so 3 saved documents give
            // "... for 3 Logs".
            return $"{messageDAO.GetMessage((int)BEException.MessageNumber.CalculationCompleted)} for {calculationCounter} Logs";
        }

        /// <summary>
        /// Handles an absent day by building a new one-item deduction document and linking it to
        /// the attendance time record. The record and the summary row are flagged before the amount
        /// check, but the record is saved only when at least one item has a positive amount and an
        /// employee; otherwise the counter comes back unchanged and nothing is persisted.
        /// </summary>
        private async Task<int> createAutoOnceOff_Absent(AttendanceEmployeeSummaryVO currentAttendanceEmployee, OnceOffCalculationEmployeeVO onceOffCalculationEmployee, SalaryOnceOffVO.Kinds kind, DateTime toDate, int calculationCounter)
        {
            // Minutes is passed as 1, so a non-fixed setting gets Quantity 1 and the note ends
            // with "for 1".
            SalaryOnceOffVO salaryOnceOff = await initializeAutoOnceOff(kind, toDate, onceOffCalculationEmployee, currentAttendanceEmployee, 1);

            var daoAttendanceEmployee = new AttendanceEmployeeDAO();
            AttendanceEmployeeTimeVO attendanceEmployeeTime = await daoAttendanceEmployee.GetAttendanceEmployeeTimeBy(currentAttendanceEmployee.AttendanceEmployeeTimeId);
            // These flags change in memory here; the record is persisted only by the merge further
            // down.
            currentAttendanceEmployee.DeductionIsCalculated = attendanceEmployeeTime.IsCalculated = true;

            // Uses the same filter as validation, so a zero amount returns quietly instead of
            // making validation throw.
            if (salaryOnceOff.SalaryOnceOffItems.Where(o => o.Amount > 0 && o.Employee != null).ToList().Count == 0)
            {
                return calculationCounter;
            }

            // Validation can still throw, for instance on an existing code, and the exception
            // leaves OnceOffCalculate and ends the run.
            await validation(salaryOnceOff);

            attendanceEmployeeTime.SalaryOnceOff = salaryOnceOff;
            // The document is not saved on its own here; it is attached to the record before the
            // record is merged.
            await daoAttendanceEmployee.MergeAsync(attendanceEmployeeTime);
            calculationCounter++;
            return calculationCounter;
        }

        /// <summary>
        /// Handles the timesheet-based cases. A summary row without a log returns the counter
        /// unchanged. If the log already holds a calculated document, the new item is appended to
        /// it, so several findings for one day collect on one document; otherwise a new document is
        /// created. The log and the summary flag for the kind are then marked, the document is
        /// validated and the log is merged.
        /// </summary>
        private async Task<int> createAutoOnceOff(AttendanceEmployeeSummaryVO currentAttendanceEmployee, OnceOffCalculationEmployeeVO onceOffCalculationEmployee, SalaryOnceOffVO.Kinds kind, DateTime toDate, double minutes, int calculationCounter)
        {
            var daoTimeSheetEmployee = new TimeSheetEmployeeDAO();
            var timeSheetEmployeeLog = await daoTimeSheetEmployee.GetTimeSheetEmployeeLogBy(currentAttendanceEmployee.TimeSheetEmployeeLogId, false);

            if (timeSheetEmployeeLog == null)
            {
                return calculationCounter;
            }
            SalaryOnceOffVO salaryOnceOff;
            if (timeSheetEmployeeLog.IsCalculated && timeSheetEmployeeLog.SalaryOnceOff != null)
            {
                salaryOnceOff = timeSheetEmployeeLog.SalaryOnceOff;
                await initializeAutoOnceOffItem(salaryOnceOff, onceOffCalculationEmployee, currentAttendanceEmployee, minutes);
            }
            else
            {
                salaryOnceOff = await initializeAutoOnceOff(kind, toDate, onceOffCalculationEmployee, currentAttendanceEmployee, minutes);
            }
            timeSheetEmployeeLog.SalaryOnceOff = salaryOnceOff;
            timeSheetEmployeeLog.IsCalculated = true;

            // Allowances and deductions are tracked by separate flags on the summary row.
            if (kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                currentAttendanceEmployee.AllowanceIsCalculated = timeSheetEmployeeLog.IsCalculated;
            }
            else
            {
                currentAttendanceEmployee.DeductionIsCalculated = timeSheetEmployeeLog.IsCalculated;
            }

            // If validation throws, the log is not merged, though the flags set above remain on
            // the in-memory objects.
            await validation(salaryOnceOff);

            await daoTimeSheetEmployee.MergeAsync(timeSheetEmployeeLog);
            calculationCounter++;
            return calculationCounter;
        }

        /// <summary>
        /// Starts from GetNewSalaryOnceOff, whose pre-filled element items have no employee and so
        /// are removed when validation filters the list; only the item added here survives.
        /// </summary>
        private async Task<SalaryOnceOffVO> initializeAutoOnceOff(SalaryOnceOffVO.Kinds kind, DateTime toDate, OnceOffCalculationEmployeeVO onceOffCalculationEmployee, AttendanceEmployeeSummaryVO currentAttendanceEmployee, double minutes )
        {
            var salaryOnceOff = await GetNewSalaryOnceOff(kind);
            salaryOnceOff.EffectiveDate = toDate;
            await initializeAutoOnceOffItem(salaryOnceOff, onceOffCalculationEmployee, currentAttendanceEmployee, minutes);
            return salaryOnceOff;
        }

        /// <summary>
        /// Builds one item from the setting and appends it to the document. Quantity comes from the
        /// minutes only for non-fixed settings; a fixed-amount setting leaves Quantity as the new
        /// item holds it. Amount is then computed through AmountCalaculate, and the item's note is
        /// appended to the header note.
        /// </summary>
        private async Task initializeAutoOnceOffItem(SalaryOnceOffVO salaryOnceOff, OnceOffCalculationEmployeeVO onceOffCalculationEmployee, AttendanceEmployeeSummaryVO currentAttendanceEmployee, double minutes)
        {
            SalaryOnceOffItemVO salaryOnceOffItem = new SalaryOnceOffItemVO();
            if (!onceOffCalculationEmployee.OnceOffCalculationSetting.IsFixedAmount)
            {
                // Convert.ToInt32 rounds a double to the nearest integer with halves going to
                // even, so 44.5 minutes become 44 and 45.5 become 46.
                salaryOnceOffItem.Quantity = Convert.ToInt32(minutes);
            }

            salaryOnceOffItem.OnceOffCalculation = onceOffCalculationEmployee.OnceOffCalculationSetting;
            salaryOnceOffItem.Element = onceOffCalculationEmployee.OnceOffCalculationSetting.Element;
            salaryOnceOffItem.Employee = onceOffCalculationEmployee.Employee;
            salaryOnceOffItem.SalaryOnceOff = salaryOnceOff;
            // Employee, setting and header must all be set before this call, since
            // AmountCalaculate needs them.
            salaryOnceOffItem.Amount = await AmountCalaculate(salaryOnceOffItem);
            // The minutes text is left out only when the caller passes 0.
            if (minutes == 0)
                salaryOnceOffItem.Note = $"on {currentAttendanceEmployee.AttendanceLogInDate} {onceOffCalculationEmployee.OnceOffCalculationSetting.TypeDescription}";
            else
                salaryOnceOffItem.Note = $"on {currentAttendanceEmployee.AttendanceLogInDate} {onceOffCalculationEmployee.OnceOffCalculationSetting.TypeDescription} for {minutes}";

            // A null header note still yields text, so the first note on a new document begins
            // with ", ".
            salaryOnceOff.Note += ", " + salaryOnceOffItem.Note;
            // The header note is cut to 255 characters, so notes of later items on a busy document
            // may be lost.
            if (salaryOnceOff.Note.Length > 255)
            {
                salaryOnceOff.Note = salaryOnceOff.Note.Remove(255);
            }

            salaryOnceOff.SalaryOnceOffItems.Add(salaryOnceOffItem);
        }

        /// <summary>
        /// Loads documents for a search. The DAO returns two result sets: index 0 holds header rows
        /// and index 1 item rows carrying the document id and employee names. Headers are built
        /// with branch names, total and calculated percentage, then lightweight items holding only
        /// employee names are attached by id; item rows whose id matches no header are dropped. A
        /// null result gives an empty list.
        /// </summary>
        public async Task<IList<SalaryOnceOffVO>> GetSalaryOnceOffListBy(DateTime from, DateTime to, int fromCode, int toCode, SalaryOnceOffVO.Kinds? kind, BranchVO branch, EmployeeVO employee, string note, List<Guid> userIds, bool isEffectiveDate)
        {
            var salaryOnceOffList = await _dao.GetSalaryOnceOffListBy(from, to, fromCode, toCode, kind, branch, employee, note, userIds, isEffectiveDate);

            IList<SalaryOnceOffVO> salaryOnceOffVOList = new List<SalaryOnceOffVO>();
            if (salaryOnceOffList != null)
            {
                // Columns are read by position: 0 id, 1 code, 2 number, 3 date, 4 effective date,
                // 5 note, 6 kind, 7–8 branch names, 9 total, 10–11 percentage counts, 12
                // multi-entry code.
                var householdItemList = ((IList)salaryOnceOffList[0]);
                foreach (object[] obj in householdItemList)
                {
                    SalaryOnceOffVO salaryOnceOff = new SalaryOnceOffVO();
                    salaryOnceOff.Id = (Guid)obj[0];
                    salaryOnceOff.Code = (string)obj[1];
                    salaryOnceOff.Number = (int)obj[2];
                    salaryOnceOff.OnceOffDate = (DateTime)obj[3];
                    salaryOnceOff.EffectiveDate = (DateTime)obj[4];
                    salaryOnceOff.Note = (string)obj[5];
                    salaryOnceOff.Kind = (Kinds)obj[6];
                    salaryOnceOff.Branch = new BranchVO()
                    {
                        LocalName = obj[7]?.ToString(),
                        EnglishName = obj[8]?.ToString()
                    };
                    salaryOnceOff.Total = Convert.ToDecimal(obj[9]);

                    // Percentage is column 11 over column 10 times 100, only when column 10 is
                    // positive; 3 of 4 gives 75.
                    if (Convert.ToDecimal(obj[10]) > 0)
                        salaryOnceOff.IsCalculatedPercentage = Convert.ToDecimal(obj[11]) / Convert.ToDecimal(obj[10]) * 100;

                    salaryOnceOff.SalaryOnceOffItems = new List<SalaryOnceOffItemVO>();
                    salaryOnceOff.MultiEntryCode = Convert.ToString(obj[12]);
                    salaryOnceOffVOList.Add(salaryOnceOff);
                }

                var householdMemberList = ((IList)salaryOnceOffList[1]);
                foreach (object[] obj in householdMemberList)
                {
                    SalaryOnceOffItemVO salaryOnceOffItem = new SalaryOnceOffItemVO();
                    salaryOnceOffItem.Employee = new EmployeeVO();
                    salaryOnceOffItem.Employee.LocalName = Convert.ToString(obj[2]);
                    salaryOnceOffItem.Employee.EnglishName = Convert.ToString(obj[3]);

                    // Each item row searches the header list by id.
                    if (salaryOnceOffVOList.FirstOrDefault(o => o.Id == (Guid)obj[1]) != null)
                        salaryOnceOffVOList.First(o => o.Id == (Guid)obj[1]).SalaryOnceOffItems.Add(salaryOnceOffItem);
                }
            }
            return salaryOnceOffVOList;
        }

        /// <summary>
        /// Loads a flat item list for a search. Each row holds header columns 0–11 followed by
        /// item, element, quantity, calculation and employee columns 12–24. Every item gets its own
        /// new header object, so items of one document do not share an instance. A null result
        /// gives an empty list.
        /// </summary>
        public async Task<IList<SalaryOnceOffItemVO>> GetByItemSearch(DateTime from, DateTime to, int fromCode, int toCode, SalaryOnceOffVO.Kinds? kind, BranchVO branch, EmployeeVO employee, string note, List<Guid> userIds, bool isEffectiveDate)
        {
            var salaryOnceOffList = await _dao.GetByItemSearch(from, to, fromCode, toCode, kind, branch, employee, note, userIds, isEffectiveDate);

            IList<SalaryOnceOffItemVO> salaryOnceOffVOList = new List<SalaryOnceOffItemVO>();
            if (salaryOnceOffList != null)
            {
                foreach (object[] row in salaryOnceOffList)
                {
                    SalaryOnceOffItemVO salaryOnceOffItem = new SalaryOnceOffItemVO();
                    salaryOnceOffItem.SalaryOnceOff = new SalaryOnceOffVO();
                    salaryOnceOffItem.Element = new HRDictionaryVO();
                    salaryOnceOffItem.OnceOffCalculation = new OnceOffCalculationSettingVO();
                    salaryOnceOffItem.Employee = new EmployeeVO();

                    salaryOnceOffItem.SalaryOnceOff.Id = (Guid)row[0];
                    salaryOnceOffItem.SalaryOnceOff.Code = (string)row[1];
                    salaryOnceOffItem.SalaryOnceOff.Number = (int)row[2];
                    salaryOnceOffItem.SalaryOnceOff.OnceOffDate = (DateTime)row[3];
                    salaryOnceOffItem.SalaryOnceOff.EffectiveDate = (DateTime)row[4];
                    salaryOnceOffItem.SalaryOnceOff.Note = (string)row[5];
                    salaryOnceOffItem.SalaryOnceOff.Kind = (Kinds)row[6];
                    salaryOnceOffItem.SalaryOnceOff.Branch = new BranchVO()
                    {
                        LocalName = row[7]?.ToString(),
                        EnglishName = row[8]?.ToString()
                    };
                    salaryOnceOffItem.SalaryOnceOff.Total = Convert.ToDecimal(row[9]);

                    // Same percentage rule as the header search: column 11 over column 10 times
                    // 100, skipped when column 10 is not positive.
                    if (Convert.ToDecimal(row[10]) > 0)
                        salaryOnceOffItem.SalaryOnceOff.IsCalculatedPercentage = Convert.ToDecimal(row[11]) / Convert.ToDecimal(row[10]) * 100;

                    salaryOnceOffItem.Id = (Guid)row[12];
                    salaryOnceOffItem.Amount = Convert.ToDecimal(row[13]);
                    salaryOnceOffItem.IsCalculated = Convert.ToBoolean(row[14]);

                    salaryOnceOffItem.Element.Code = (string)row[15];
                    salaryOnceOffItem.Element.LocalName = (string)row[16];
                    salaryOnceOffItem.Element.EnglishName = (string)row[17];

                    salaryOnceOffItem.Quantity = Convert.ToDecimal(row[18]);

                    salaryOnceOffItem.OnceOffCalculation.LocalName = Convert.ToString(row[19]);
                    salaryOnceOffItem.OnceOffCalculation.EnglishName = Convert.ToString(row[20]);
                    salaryOnceOffItem.OnceOffCalculation.Amount = Convert.ToDecimal(row[21]);

                    salaryOnceOffItem.Employee.Code = (string)row[22];
                    salaryOnceOffItem.Employee.LocalName = (string)row[23];
                    salaryOnceOffItem.Employee.EnglishName = (string)row[24];

                    salaryOnceOffVOList.Add(salaryOnceOffItem);
                }
            }
            return salaryOnceOffVOList;
        }

        /// <summary>
        /// Validation filters the caller's item list in place and may throw a BEException before
        /// anything is merged; the DAO's message is returned.
        /// </summary>
        public async Task<string> Persist(SalaryOnceOffVO salaryOnceOff)
        {
            await validation(salaryOnceOff);
            return await _dao.MergeAsync(salaryOnceOff);
        }

        /// <summary>
        /// Saves a multi-entry batch as one document per effective date, all sharing the main
        /// header's multi-entry code, date, note, kind and branch. A new batch (empty main Id) gets
        /// fresh codes; an existing one copies code and number from the main header. Every item is
        /// assigned the given employee. All documents are validated before any merge, so a
        /// validation failure saves none; the count of merged documents is returned.
        /// </summary>
        public async Task<string> Persist(SalaryOnceOffVO salaryOnceOffMain, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList, EmployeeVO employee)
        {
            // Grouping uses only the date part, so items at 10:00 and 15:00 of one day land in one
            // document; every item needs a header to read its EffectiveDate.
            var groupedByEffectiveDate = salaryOnceOffItemsList.GroupBy(item => item.SalaryOnceOff.EffectiveDate.Date).ToList();
            IList<SalaryOnceOffVO> salaryOnceOffList = new List<SalaryOnceOffVO>();
            if (salaryOnceOffMain.Id == Guid.Empty)
            {
                // Gives the main header its multi-entry code, which each per-date document copies
                // below.
                await getLastMultipleSalaryOnceOffCodeNumber(salaryOnceOffMain);
            }
            foreach (var group in groupedByEffectiveDate)
            {
                SalaryOnceOffVO salaryOnceOff = new SalaryOnceOffVO();
                salaryOnceOff.MultiEntryCode = salaryOnceOffMain.MultiEntryCode;
                salaryOnceOff.OnceOffDate = salaryOnceOffMain.OnceOffDate;
                salaryOnceOff.Note = salaryOnceOffMain.Note;
                salaryOnceOff.Kind = salaryOnceOffMain.Kind;
                salaryOnceOff.Branch = salaryOnceOffMain.Branch;
                salaryOnceOff.EffectiveDate = group.Key;
                salaryOnceOff.SalaryOnceOffItems = new List<SalaryOnceOffItemVO>();
                if (salaryOnceOffMain.Id == Guid.Empty)
                {
                    // Each new per-date document gets its own code and number from the DAO.
                    await getLastSalaryOnceOffCodeNumber(salaryOnceOff);
                }
                else
                {
                    salaryOnceOff.Code = salaryOnceOffMain.Code;
                    salaryOnceOff.Number = salaryOnceOffMain.Number;
                }
                foreach (var item in group)
                {
                    item.Employee = employee;
                    // New items are re-pointed to the group's document; an item from a saved
                    // document makes the group's document take that Id, so the merge updates the
                    // stored one.
                    if (item.SalaryOnceOff?.Id == Guid.Empty)
                    {
                        item.SalaryOnceOff = salaryOnceOff;
                    }
                    else
                    {
                        salaryOnceOff.Id = item.SalaryOnceOff.Id;
                    }
                    salaryOnceOff.SalaryOnceOffItems.Add(item);
                }
                if (salaryOnceOff.SalaryOnceOffItems.Count != 0)
                {
                    await validation(salaryOnceOff);
                    salaryOnceOffList.Add(salaryOnceOff);
                }
            }
            // Merges run one after another in group order.
            int count = 0;
            foreach (var salaryOnceOff in salaryOnceOffList)
            {
                await _dao.MergeAsync(salaryOnceOff);
                count++;
            }

            return $"{count} records has been saved";
        }

        /// <summary>
        /// Replaces the item list with only the items that have a positive Amount and an employee,
        /// then throws for the first rule broken: no items left, an item without a header, or a
        /// code the DAO reports as existing. Items with amounts 50, 0, and 20 with no employee
        /// leave just the 50. The caller's document is changed even when no exception is thrown.
        /// </summary>
        public async Task validation(SalaryOnceOffVO salaryOnceOff)
        {
            salaryOnceOff.SalaryOnceOffItems = salaryOnceOff.SalaryOnceOffItems.Where(o => o.Amount > 0 && o.Employee != null).ToList();
            if (salaryOnceOff.SalaryOnceOffItems.Count == 0)
            {
                throw new BEException("Amount ", BEException.MessageNumber.MustBeGreaterThanZero);
            }
            else if (salaryOnceOff.SalaryOnceOffItems.Any(o => o.SalaryOnceOff == null))
            {
                throw new BEException(salaryOnceOff.Code, BEException.MessageNumber.ObjectDoesnotExsit);
            }
            else if (await _dao.IsCodeExist(salaryOnceOff))
            {
                throw new BEException(salaryOnceOff.Code, BEException.MessageNumber.CodeExist);
            }
            else if (salaryOnceOff.SalaryOnceOffItems.Any(o => o.Employee == null))
            {
                throw new BEException(salaryOnceOff.Code, BEException.MessageNumber.NoEmployee);
            }
        }

        /// <summary>
        /// Checks and unlinks through validation_BeforeDeleting first; those unlinks are already
        /// persisted if the delete then fails.
        /// </summary>
        public async Task<string> Delete(SalaryOnceOffVO salaryOnceOff)
        {
            await validation_BeforeDeleting(salaryOnceOff);
            return await _dao.DeleteAsync(salaryOnceOff);
        }

        private async Task validation_BeforeDeleting(SalaryOnceOffVO salaryOnceOff)
        {
            // Any item flagged IsCalculated blocks deletion.
            if (salaryOnceOff.SalaryOnceOffItems.Any(o => o.IsCalculated))
            {
                throw new BEException(salaryOnceOff.Code, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }

            var daoTimeSheetEmployee = new TimeSheetEmployeeDAO();
            var daoAttendanceEmployee = new AttendanceEmployeeDAO();
            // Each item's header is looked up again, so items of one document repeat the same
            // lookup.
            foreach (SalaryOnceOffItemVO salaryOnceOffItem in salaryOnceOff.SalaryOnceOffItems)
            {
                if (salaryOnceOffItem.SalaryOnceOff != null)
                {
                    // A timesheet log is checked first and the attendance time record only when no
                    // log points at the document.
                    var timeSheetEmployeeLog = await daoTimeSheetEmployee.GetTimeSheetEmployeeLogBySalaryOnceOff(salaryOnceOffItem.SalaryOnceOff.Id);
                    if (timeSheetEmployeeLog == null)
                    {
                        var attendanceEmployeeTime = await daoAttendanceEmployee.GetAttendanceEmployeeTimeBySalaryOnceOff(salaryOnceOffItem.SalaryOnceOff.Id);
                        if (attendanceEmployeeTime != null)
                        {
                            attendanceEmployeeTime.IsCalculated = false;
                            attendanceEmployeeTime.SalaryOnceOff = null;
                            await daoAttendanceEmployee.PersistAsync(attendanceEmployeeTime);
                        }
                    }
                    else
                    {
                        // Clearing the link and flag makes a later calculation create a new
                        // document instead of appending to this one.
                        timeSheetEmployeeLog.SalaryOnceOff = null;
                        timeSheetEmployeeLog.IsCalculated = false;
                        await daoTimeSheetEmployee.PersistAsync(timeSheetEmployeeLog);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a two-entry list, cost centers first and projects second, converted from the
        /// DAO's first and second raw lists.
        /// </summary>
        public async Task<ArrayList> GetSalaryOnceOffObjects()
        {
            IList dataObjectList = await _dao.GetObjectsList();
            ArrayList returnList = new ArrayList();

            IList<CostCenterVO> CostCenterList = await Commons.CommonBE.GetCostCenters((IList)dataObjectList[0]);
            returnList.Add(CostCenterList);

            IList<ProjectVO> ProjectList = await Construction.ProjectBE.GetProjects((IList)dataObjectList[1]);
            returnList.Add(ProjectList);

            return returnList;
        }

        /// <summary>
        /// Returns a new header of the given kind with code, number and multi-entry code generated
        /// by getLastMultipleSalaryOnceOffCodeNumber.
        /// </summary>
        public async Task<SalaryOnceOffVO> GetNewMultipleDeductionsAndAllowances(SalaryOnceOffVO.Kinds kind, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList)
        {
            SalaryOnceOffVO salaryOnceOff = new SalaryOnceOffVO();
            salaryOnceOff.Kind = kind;
            await getLastMultipleSalaryOnceOffCodeNumber(salaryOnceOff);

            salaryOnceOffItemsList = new List<SalaryOnceOffItemVO>();
            IList<HRDictionaryVO> elementList;
            if (kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                elementList = await new HRDictionaryDAO().GetBy(HRDictionaryVO.EntityKinds.OnceOffAllowance, "");
            }
            else
            {
                elementList = await new HRDictionaryDAO().GetBy(HRDictionaryVO.EntityKinds.OnceOffDeduction, "");
            }
            for (int i = 0; i < elementList.Count; i++)
            {
                SalaryOnceOffItemVO item = new SalaryOnceOffItemVO();
                item.SalaryOnceOff = new SalaryOnceOffVO();
                item.Element = elementList[i];
                item.Amount = elementList[i].Amount;

                salaryOnceOffItemsList.Add(item);
            }
            return salaryOnceOff;
        }

        /// <summary>
        /// An empty code starts from the kind's last stored code passed through GetLastDigit; the
        /// code keeps being passed through GetLastDigit while the DAO reports it exists. Number is
        /// then taken from GetLastNumber, whatever the code path.
        /// </summary>
        private async Task getLastSalaryOnceOffCodeNumber(SalaryOnceOffVO salaryOnceOff)
        {
            if (string.IsNullOrEmpty(salaryOnceOff.Code))
            {
                salaryOnceOff.Code = await _dao.GetLastSalaryOnceOffCode(salaryOnceOff.Kind);
                salaryOnceOff.Code = Tools.StringLib.GetLastDigit(salaryOnceOff.Code);
            }
            while (await _dao.IsCodeExist(salaryOnceOff))
            {
                salaryOnceOff.Code = Tools.StringLib.GetLastDigit(salaryOnceOff.Code);
            }

            salaryOnceOff.Number = await _dao.GetLastNumber(salaryOnceOff.Kind);
        }

        /// <summary>
        /// Runs the code and number step first, then gives MultiEntryCode the same treatment
        /// against IsMultiEntryCodeExist.
        /// </summary>
        private async Task getLastMultipleSalaryOnceOffCodeNumber(SalaryOnceOffVO salaryOnceOff)
        {
            await getLastSalaryOnceOffCodeNumber(salaryOnceOff);

            if (string.IsNullOrEmpty(salaryOnceOff.MultiEntryCode))
            {
                salaryOnceOff.MultiEntryCode = await _dao.GetLastSalaryOnceOffMultiEntryCode(salaryOnceOff.Kind);
                salaryOnceOff.MultiEntryCode = Tools.StringLib.GetLastDigit(salaryOnceOff.MultiEntryCode);
            }

            while (await _dao.IsMultiEntryCodeExist(salaryOnceOff))
            {
                salaryOnceOff.MultiEntryCode = Tools.StringLib.GetLastDigit(salaryOnceOff.MultiEntryCode);
            }
        }

        /// <summary>
        /// Clears the caller's list and fills it with the items the DAO loads for the document.
        /// Returns the header of the last loaded item, or the passed header when none load; with
        /// items from several per-date documents, the last item decides.
        /// </summary>
        public async Task<SalaryOnceOffVO> GetMultipleDeductionsAndAllowancesById(SalaryOnceOffVO salaryOnceOff, IList<SalaryOnceOffItemVO> salaryOnceOffItemsList)
        {
            // The caller's list is filled with the loaded items.
            salaryOnceOffItemsList.Clear();
            foreach (var item in await new SalaryOnceOffDAO().GetMultipleDeductionsAndAllowancesById(salaryOnceOff))
                salaryOnceOffItemsList.Add(item);
            var multipleEntries = salaryOnceOffItemsList.LastOrDefault();
            if (multipleEntries != null)
            {
                salaryOnceOff = multipleEntries.SalaryOnceOff;
            }

            return salaryOnceOff;
        }

        /// <summary>
        /// Imports once-off documents from a table. Reference data for every code in the table is
        /// loaded once; rows with an empty Code are rejected, and the rest are grouped by Code into
        /// one document each. Header-level problems reject the whole group, row-level problems
        /// reject only that row, and a failure in Persist adds the group's rows with the exception
        /// message. Rejected rows are written to a separate workbook, and the returned count is
        /// total rows minus rejected rows.
        /// </summary>
        public async Task<string> ImportFromExcelSalaryOnceOff(SalaryOnceOffVO.Kinds kind, DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            //Importing all data that needed
            var empsCodeList = dataTable.AsEnumerable().Where(row => !string.IsNullOrEmpty(row["EmployeeCode"].ToString())).Select(row => row["EmployeeCode"].ToString()).Distinct().ToList();
            // Employees are fetched once for all distinct codes and matched by Code in memory
            // later; branches, cost centers and projects are handled the same way below.
            var employeeList = await new EmployeeBE().GetEmployeeListByCode(empsCodeList);
            var branchesCodeList = dataTable.AsEnumerable().Where(row => !string.IsNullOrEmpty(row["BranchCode"].ToString())).Select(row => row["BranchCode"].ToString()).Distinct().ToList();
            var branchList = await new Commons.BranchBE().GetBranchListBy(branchesCodeList);
            // Only elements of the import's kind are loaded, so an allowance file cannot use
            // deduction element codes.
            IList<HRDictionaryVO> ElementList = null;
            if (kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                ElementList = await new HRDictionaryBE().GetBy(HRDictionaryVO.EntityKinds.OnceOffAllowance, string.Empty);
            }
            else
            {
                ElementList = await new HRDictionaryBE().GetBy(HRDictionaryVO.EntityKinds.OnceOffDeduction, string.Empty);
            }
            // Calculation settings are also loaded by kind, matching the elements.
            IList<OnceOffCalculationSettingVO> onceOffEquoationList;
            if (kind == SalaryOnceOffVO.Kinds.OnceOffAllowance)
            {
                onceOffEquoationList = await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_AllowanceBy("");
            }
            else
            {
                onceOffEquoationList = await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_DeductionBy("");
            }
            var costCentersCodeList = dataTable.AsEnumerable().Where(row => !string.IsNullOrEmpty(row["CostCenterCode"].ToString())).Select(row => row["CostCenterCode"].ToString()).Distinct().ToList();
            var costCenterList = await new Accounts.CostCenterBE().GetCostCenterListBy(costCentersCodeList);
            var projectsCodeList = dataTable.AsEnumerable().Where(row => !string.IsNullOrEmpty(row["ProjectCode"].ToString())).Select(row => row["ProjectCode"].ToString()).Distinct().ToList();
            var projectList = await new Construction.ProjectBE().GetProjectListBy(projectsCodeList);

            //Adding rows that do not have 'Code' field to UnProcessRecords list
            var emptyRows = dataTable.AsEnumerable().Where(row => string.IsNullOrEmpty(row["Code"].ToString())).ToList();
            // Rows with no Code are reported here and left out of the grouping below.
            excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(emptyRows, "The 'Code' field for this record is empty.");

            //Grouping the records
            var records = dataTable.AsEnumerable().Where(row => !string.IsNullOrEmpty(row["Code"].ToString()))
                .GroupBy(row => row["Code"].ToString()).ToList();
            // Each group becomes one document; the outer catch turns any failure in it, Persist
            // included, into rejected rows for the group.
            foreach (var group in records)
            {
                try
                {
                    // The pre-filled element items are discarded when the item list is replaced
                    // below, and the generated code is replaced by the file's Code.
                    SalaryOnceOffVO salaryOnceOff = await GetNewSalaryOnceOff(kind);

                    //Checking the Code column
                    var code = Convert.ToString(group.Key);
                    if (string.IsNullOrEmpty(code))
                    {
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'Code' field for this record is empty.");
                        continue;
                    }
                    salaryOnceOff.Code = code;
                    // A code already in storage rejects the whole group.
                    if (await _dao.IsCodeExist(salaryOnceOff))
                    {
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'Code' already exists in the database.");
                        continue;
                    }
                    // Header values come from the first row only; Date, EffectiveDate and
                    // BranchCode in the group's other rows are ignored.
                    var row = group.First();

                    //Checking the Date column
                    if (string.IsNullOrEmpty(Convert.ToString(row["Date"])))
                    {
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'Date' field is required.");
                        continue;
                    }
                    // Text that is not a date throws here and is caught by the outer catch,
                    // rejecting the group.
                    salaryOnceOff.OnceOffDate = Convert.ToDateTime(row["Date"]);

                    //Checking EffectiveDate column
                    if (string.IsNullOrEmpty(Convert.ToString(row["EffectiveDate"])))
                    {
                        excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'EffectiveDate' field is required.");
                        continue;
                    }
                    salaryOnceOff.EffectiveDate = Convert.ToDateTime(row["EffectiveDate"]);

                    //Checking BranchCode column
                    string BranchCode = Convert.ToString(row["BranchCode"]);
                    // Branch is optional, but an unknown branch code rejects the group.
                    if (!string.IsNullOrEmpty(BranchCode))
                    {
                        salaryOnceOff.Branch = branchList.FirstOrDefault(x => x.Code == BranchCode);
                        if (salaryOnceOff.Branch == null)
                        {
                            excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, "The 'BranchCode' does not exist in the database.");
                            continue;
                        }
                    }


                    salaryOnceOff.SalaryOnceOffItems = new List<SalaryOnceOffItemVO>();
                    foreach (var item in group)
                    {
                        try
                        {
                            // Counted for every item row that reaches this loop, whether it is
                            // saved or not.
                            excelRecordMessages.CurrentRow++;
                            SalaryOnceOffItemVO salaryOnceOffItem = new SalaryOnceOffItemVO();
                            salaryOnceOffItem.SalaryOnceOff = salaryOnceOff;

                            //Checking EmployeeCode column
                            string EmployeeCode = Convert.ToString(item["EmployeeCode"]);
                            if (string.IsNullOrEmpty(EmployeeCode))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'EmployeeCode' field is required.");
                                continue;
                            }
                            // Employees come from the preloaded list, matched by Code.
                            salaryOnceOffItem.Employee = employeeList.FirstOrDefault(x => x.Code == EmployeeCode);
                            if (salaryOnceOffItem.Employee == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'EmployeeCode' does not exist in the database.");
                                continue;
                            }

                            //Checking OnceOffElementCode column
                            string OnceOffElementCode = Convert.ToString(item["OnceOffElementCode"]);
                            if (string.IsNullOrEmpty(OnceOffElementCode))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'OnceOffElementCode' field is required.");
                                continue;
                            }
                            salaryOnceOffItem.Element = ElementList.FirstOrDefault(x => x.Code == OnceOffElementCode);
                            if (salaryOnceOffItem.Element == null)
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'OnceOffElementCode' does not exist in the database.");
                                continue;
                            }

                            //Checking Quantity column
                            string Quantity = Convert.ToString(item["Quantity"]);
                            if (string.IsNullOrEmpty(Quantity))
                            {
                                excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'Quantity' field is required.");
                                continue;
                            }
                            // Text that is not a number throws here and is caught by the inner
                            // catch, rejecting only this row.
                            salaryOnceOffItem.Quantity = Convert.ToDecimal(Quantity);

                            //Checking OnceOffEquoationCode column and Amount column
                            string OnceOffEquoationCode = Convert.ToString(item["OnceOffEquoationCode"]);
                            var Amount = Convert.ToString(item["Amount"]);
                            // An equation code takes priority and the Amount column is then
                            // ignored; AmountCalaculate leaves the amount unchanged when Quantity
                            // is 0.
                            if (!string.IsNullOrEmpty(OnceOffEquoationCode))
                            {
                                salaryOnceOffItem.OnceOffCalculation = onceOffEquoationList.FirstOrDefault(x => x.Code == OnceOffEquoationCode);
                                if (salaryOnceOffItem.OnceOffCalculation == null)
                                {
                                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'OnceOffEquationCode' does not exist in the database.");
                                    continue;
                                }
                                // Employee and header date are set above, which [Days Of The
                                // Month] and the employee amount lookup need.
                                salaryOnceOffItem.Amount = await new SalaryOnceOffBE().AmountCalaculate(salaryOnceOffItem);
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(Amount))
                                {
                                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'Amount' field is required.");
                                    continue;
                                }
                                salaryOnceOffItem.Amount = Convert.ToDecimal(Amount);
                            }

                            //Getting Note column
                            salaryOnceOffItem.Note = Convert.ToString(item["Note"]);

                            //Checking CostCenterCode column
                            string CostCenterCode = Convert.ToString(item["CostCenterCode"]);
                            // Cost center and project are optional, but a code that matches
                            // nothing rejects the row.
                            if (!string.IsNullOrEmpty(CostCenterCode))
                            {
                                salaryOnceOffItem.CostCenter = costCenterList.FirstOrDefault(x => x.Code == CostCenterCode);
                                if (salaryOnceOffItem.CostCenter == null)
                                {
                                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'CostCenterCode' does not exist in the database.");
                                    continue;
                                }
                            }

                            //Checking ProjectCode column
                            string ProjectCode = Convert.ToString(item["ProjectCode"]);
                            if (!string.IsNullOrEmpty(ProjectCode))
                            {
                                salaryOnceOffItem.Project = projectList.FirstOrDefault(x => x.Code == ProjectCode);
                                if (salaryOnceOffItem.Project == null)
                                {
                                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, "The 'ProjectCode' does not exist in the database.");
                                    continue;
                                }
                            }

                            // Only rows that passed every check become items.
                            salaryOnceOff.SalaryOnceOffItems.Add(salaryOnceOffItem);
                        }
                        catch (Exception ex)
                        {
                            excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(item, ex.Message);
                        }
                    }
                    // Validation inside Persist drops items whose amount is not positive without
                    // reporting them, and throws when none are left.
                    await Persist(salaryOnceOff);
                }
                catch (Exception ex)
                {
                    excelRecordMessages.UnProcessRecords.AddToNewRecordToExcel(group, ex.Message);
                }
            }

            // The workbook is written only when some rows were rejected.
            if (excelRecordMessages.UnProcessRecords.Rows.Count > 0)
            {
                // Name parts are not zero-padded, so a time of 9:05:07 contributes "957".
                excelRecordMessages.UnProcessRecordsExcelFileName = $"UnSaved_Salary_{kind}_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                excelRecordMessages.UnProcessRecords.SaveDataTableToExcel(excelRecordMessages.UnProcessRecordsExcelFileName);
            }

            // Saved count is total table rows minus the rejected rows listed.
            return $"A total of {dataTable.Rows.Count - excelRecordMessages.UnProcessRecords.Rows.Count} records were saved successfully.";
        }

    }
}
