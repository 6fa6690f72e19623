/*
 * Builds the dated instalments of a recurring schedule, and saves or deletes schedules and their
 * tasks through the data-access classes. CreateTaskRecurring steps from the start date by the
 * schedule's kind and interval, skips dates already covered by saved tasks, splits the schedule
 * amount across the new tasks and chains their cheque numbers. Delete detaches a task from its
 * schedule and stores that state before removing the task. Persist saves a voucher's schedule and
 * links it to the voucher on its first save.
 */
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Business.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class ScheduleRecurringBE
    {
        /// <summary>
        /// Returns only the tasks still to be created, sorted by date, and also replaces the
        /// schedule's RecurringTasks with its saved entries. An OccurrenceNumber of one or less
        /// yields at most the start-date task.
        /// </summary>
        public async Task<IList<RecurringTaskVO>> CreateTaskRecurring(ScheduleRecurringVO scheduleRecurring)
        {
            CurrencyDAO currencyDAO = new CurrencyDAO();
            // A missing currency is filled with the local currency and written back to the
            // schedule before its fraction is read.
            if (scheduleRecurring.Currency == null)
                scheduleRecurring.Currency = await currencyDAO.GetCurrencyBy(CurrencyVO.Types.Local);

            CurrencyDAO currencyDAO1 = new CurrencyDAO();
            int Fraction = currencyDAO1.GetFraction(scheduleRecurring.Currency.Id);

            IList<RecurringTaskVO> remainingTasks = new List<RecurringTaskVO>();

            // Tasks with an empty Id are dropped, so only saved tasks remain to block dates below,
            // and unsaved ones are generated again.
            scheduleRecurring.RecurringTasks = scheduleRecurring.RecurringTasks
                .Where(o => o.Id != Guid.Empty)
                .ToList();

            // The first task always falls on StartDate itself, with no weekday, month-day or
            // yearly adjustment.
            RecurringTaskVO task = new RecurringTaskVO();
            task.TaskNumber = 1;
            task.TaskDate = scheduleRecurring.StartDate;
            task.ScheduleRecurring = scheduleRecurring;
            if (scheduleRecurring.RecurringTasks.Where(o => o.TaskDate.Date == task.TaskDate.Date).Count() == 0)
                remainingTasks.Add(task);

            var previousDate = task.TaskDate;

            // Each pass builds the next date from previousDate, which advances even when a date is
            // skipped as taken, so the sequence keeps its spacing.
            for (int i = 1; i < scheduleRecurring.OccurrenceNumber; i++)
            {
                task = new RecurringTaskVO();
                task.TaskNumber = i + 1;
                task.ScheduleRecurring = scheduleRecurring;

                if (scheduleRecurring.Kind == ScheduleRecurringVO.Kinds.Daily)
                {
                    task.TaskDate = previousDate.AddDays(scheduleRecurring.Every);
                }
                else if (scheduleRecurring.Kind == ScheduleRecurringVO.Kinds.WEEKLY)
                {
                   
                    int dayOfWeekNumber = getDayOfWeekNumber(scheduleRecurring);
                    // The number of days forward to the chosen weekday; further weeks are added for Every. For
                    // example, with a Monday target (1) and a Wednesday previous date (3), (1 - 3
                    // + 7) % 7 = 5.
                    int daysTillWeek = (dayOfWeekNumber - (int)previousDate.DayOfWeek + 7) % 7;
                    // When the target is the previous date's weekday, the step is Every whole
                    // weeks. Otherwise it is the partial week plus Every - 1 weeks, so Every 2 in
                    // the Wednesday-to-Monday case gives 5 + 7 = 12 days.
                    task.TaskDate = (daysTillWeek == 0 ? previousDate.AddDays(7 * scheduleRecurring.Every) : previousDate.AddDays(daysTillWeek + 7 * (scheduleRecurring.Every - 1)));
                }
                else if (scheduleRecurring.Kind == ScheduleRecurringVO.Kinds.MONTHLY)
                {
                    // The month is stepped first and then the day is set. MonthlyOnDay is clamped
                    // to the month's length, so 31 becomes 30 in a 30-day month. Without it, First
                    // picks day 1 and any other start type picks the last day.
                    previousDate = previousDate.AddMonths(scheduleRecurring.Every);
                    
                    if (scheduleRecurring.MonthlyOnDay > 0)
                    {
                        previousDate = new DateTime(previousDate.Year, previousDate.Month, Math.Min(scheduleRecurring.MonthlyOnDay, DateTime.DaysInMonth(previousDate.Year, previousDate.Month)));
                    }
                    else if (scheduleRecurring.MonthlyStartType == ScheduleRecurringVO.MonthlyStartTypes.First)
                    {
                        previousDate = new DateTime(previousDate.Year, previousDate.Month, 1);
                    }
                    else 
                    {
                        previousDate = new DateTime(previousDate.Year, previousDate.Month, DateTime.DaysInMonth(previousDate.Year, previousDate.Month));
                    }
                    task.TaskDate =  previousDate;

                }
                else if (scheduleRecurring.Kind == ScheduleRecurringVO.Kinds.YEARLY)
                {
                    task.TaskDate = previousDate.AddYears(scheduleRecurring.Every);
                     // The year comes from the step; the month and day come from
                     // YearlyOnDate, with the day clamped to the month's length.
                     task.TaskDate = new DateTime(task.TaskDate.Year, scheduleRecurring.YearlyOnDate.Month, Math.Min(scheduleRecurring.YearlyOnDate.Day, DateTime.DaysInMonth(task.TaskDate.Year, scheduleRecurring.YearlyOnDate.Month)));
                }
                // Dates are compared without their time part, so a saved task on the same day
                // suppresses the new one while its TaskNumber is still used up.
                if (scheduleRecurring.RecurringTasks.Where(o => o.TaskDate.Date == task.TaskDate.Date).Count() == 0)
                {
                    remainingTasks.Add(task);
                }
                previousDate = task.TaskDate;
            }

            task.ChequeNumber = scheduleRecurring.ChequeNumber;
            int Counter = 0;
            foreach (RecurringTaskVO t in remainingTasks)
            {
                // Each task gets the same share rounded to two places, so 100 over 3 tasks gives
                // 33.33 each; the last one is corrected below.
                t.Amount = Math.Round(scheduleRecurring.Amount / remainingTasks.Count,2);
                
                // Counter is the position in remainingTasks. Each cheque number is derived through
                // GetLastDigit from the one assigned just before it, and the first task takes the
                // schedule's cheque number.
                if (Counter > 0)
                {
                    t.ChequeNumber = remainingTasks[Counter-1].ChequeNumber.GetLastDigit();
                }
                else
                {
                    t.ChequeNumber = scheduleRecurring.ChequeNumber;
                }
                Counter +=1;
            }

            // Sorting comes after the cheque numbers are chained, so they follow creation order.
            remainingTasks = remainingTasks.OrderBy(o => o.TaskDate).ToList();

            if (remainingTasks.Count > 1)
            {
                // The last task absorbs the rounding difference so the total matches Amount: with
                // 100 over 3 tasks it becomes 100 - 66.66 = 33.34. A single task keeps its rounded
                // share.
                remainingTasks[remainingTasks.Count - 1].Amount = scheduleRecurring.Amount - remainingTasks.Select(x => x.Amount).Take(remainingTasks.Count - 1).Sum();
            }

            return remainingTasks;
        }

        /// <summary>
        /// Throws for a null task. A task attached to a schedule is first removed from that
        /// schedule's collection, its back-reference is cleared, and that unlinked state is
        /// persisted. The message from DeleteAsync is returned.
        /// </summary>
        public async Task<string> Delete(RecurringTaskVO recurringTask)
        {
            if (recurringTask is null)
            {
                throw new ArgumentNullException(nameof(recurringTask));
            }

            if (recurringTask.ScheduleRecurring is not null)
            {
                recurringTask.ScheduleRecurring.RecurringTasks.Remove(recurringTask);
                recurringTask.ScheduleRecurring = null;

                await new RecurringTaskDAO().PersistAsync(recurringTask);
            }

            return await new RecurringTaskDAO().DeleteAsync(recurringTask);
        }

        public async Task<string> Persist(VoucherVO voucher)
        {
            string msg = string.Empty;
            // A schedule that has no tasks and was never saved (empty Id) is skipped, and an empty
            // message is returned.
            if (voucher.ScheduleRecurring.RecurringTasks.Count == 0 && voucher.ScheduleRecurring.Id == Guid.Empty)
            {
                return msg;
            }

            ScheduleRecurringDAO scheduleRecurringDAO = new ScheduleRecurringDAO();
            // Read before PersistAsync so it reflects whether the schedule was new before this
            // save.
            bool isFirstTime = voucher.ScheduleRecurring.Id == Guid.Empty;

            msg = await scheduleRecurringDAO.PersistAsync(voucher.ScheduleRecurring);

            if (isFirstTime)
            {
                // Only on a first save is the voucher's ScheduleRecurring member updated with the
                // saved schedule. The result of that update is not returned.
                await scheduleRecurringDAO.UpdateAsync(voucher, nameof(voucher.ScheduleRecurring), voucher.ScheduleRecurring);
            }
            return msg;
        }

        /// <summary>
        /// Returns the first flagged day from Monday to Saturday as 1 to 6, matching DayOfWeek.
        /// Otherwise it returns 7, which the weekly formula treats like Sunday (0) because it works
        /// modulo 7. Only one weekday is used even if several are flagged.
        /// </summary>
        private int getDayOfWeekNumber(ScheduleRecurringVO scheduleRecurring)
        {
            if (scheduleRecurring.Monday == true)
                return 1;
            else if (scheduleRecurring.Tuesday == true)
                return 2;
            else if (scheduleRecurring.Wednesday == true)
                return 3;
            else if (scheduleRecurring.Thursday == true)
                return 4;
            else if (scheduleRecurring.Friday == true)
                return 5;
            else if (scheduleRecurring.Saturday == true)
                return 6;
            else
                return 7;
        }
    }
}
