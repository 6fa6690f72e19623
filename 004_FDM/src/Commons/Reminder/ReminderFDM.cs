/*
 * Sends reminder work to ReminderBE for creating, saving, searching, deleting and adding
 * receivers, reads one reminder by id through ReminderDAO, and gets report data through
 * ReportingBE. Each call builds its own helper, so calls share no state.
 */
using Business.Commons;
using Business.Commons.Reminder;
using Data.DAO.Commons;
using Data.DAO.Commons.Reminder;
using Data.VO.Commons.Reminder;
using Data.VO.Commons;
using Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Commons.Reminder
{
    public class ReminderFDM : FDMBase
    {
        /// <summary>
        /// Runs synchronously; when no reminder is given, null is passed on to ReminderBE.
        /// </summary>
        public ReminderVO GetNewReminder(ReminderVO? reminder = null)
        {
            return new ReminderBE().GetNewReminder(reminder);
        }

        public async Task<ReminderVO> GetReminder(Guid id)
        {
            return await new ReminderDAO().GetReminder(id);
        }

        public async Task<String> Persist(ReminderVO reminder)
        {
            return await new ReminderBE().Persist(reminder); 
        }

        /// <summary>
        /// A null triggerKind is passed through unchanged, together with the search text.
        /// </summary>
        public async Task<IList<ReminderVO>> getReminders(String str, ReminderVO.TriggerKinds? triggerKind = null)
        {
            return await new ReminderBE().getReminders(str, triggerKind);
        }

        public async Task<String> Delete(ReminderVO reminder)
        {
            return await new ReminderBE().Delete(reminder);
        }

        public void AddReceiver(ReminderVO reminder, UserVO user)
        {
            new ReminderBE().AddReceiver(reminder, user);
        }

        /// <summary>
        /// Report data comes back from ReportingBE.GetReportData as an untyped Object.
        /// </summary>
        public async Task<Object> GetReportDataBy(ReminderVO reporting)
        {
            return await new ReportingBE().GetReportData(reporting);
        }
    }
}
