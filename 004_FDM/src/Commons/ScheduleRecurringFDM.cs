/*
 * ScheduleRecurringBE turns a ScheduleRecurringVO into its recurring tasks, deletes a task and
 * saves a voucher. A schedule is read by id straight from ScheduleRecurringDAO. A new object is
 * made per call.
 */
using Business.Commons;
using Business.RealEstate;
using Data;
using Data.DAO.Commons;
using Data.Manager;
using Data.VO.Commons;
using Data.VO.Accounts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.Accounts;

namespace FDM.Commons
{
    public class ScheduleRecurringFDM:FDMBase
    {
        /// <summary>
        /// Returns the list of RecurringTaskVO that the business layer builds from the schedule.
        /// </summary>
        public async Task<IList<RecurringTaskVO>> CreateTaskRecurring(ScheduleRecurringVO scheduleRecurring)
        {
            return await new ScheduleRecurringBE().CreateTaskRecurring(scheduleRecurring);
        }

        public async Task<string> Delete(RecurringTaskVO recurringTask)
        {
            return await new ScheduleRecurringBE().Delete(recurringTask);
        }

        public async Task<ScheduleRecurringVO> GetScheduleRecurring(Guid id)
        {
            return await new ScheduleRecurringDAO().GetScheduleRecurring(id);
        }

        /// <summary>
        /// Takes a voucher, not a schedule or task, and returns the business layer's result string.
        /// </summary>
        public async Task<string> Persist(VoucherVO voucher)
        {
            return await new ScheduleRecurringBE().Persist(voucher);
        }
    }
}
