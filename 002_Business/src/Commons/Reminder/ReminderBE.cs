/*
 * Validates reminders and passes them to ReminderDAO for listing, saving and deleting. It also
 * prepares data for editing: a blank or prefilled reminder, a fixed catalogue of entities a
 * reminder can track, and receiver entries. Persist always runs validation first, and validation
 * applies one rule set to Reporting reminders and another to every other trigger kind. For
 * Reporting reminders, validation also copies the cron expression from the reminder's schedule
 * service onto the reminder, so the saved record carries the expression current at that moment.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.DAO.Commons.Reminder;
using Data.VO.Commons.Reminder;
using static Data.VO.Commons.Reminder.ReminderVO;
using Data;
using System;

namespace Business.Commons.Reminder
{
    public class ReminderBE
    {
        /// <summary>
        /// A single DAO instance is shared by every call made through this object.
        /// </summary>
        ReminderDAO _dao = new ReminderDAO();

       
        public async Task<IList<ReminderVO>> getReminders(string str, TriggerKinds? triggerKind = null)
        {

            return await _dao.getReminders(str, triggerKind);

        }

        /// <summary>
        /// With no source the result is an empty reminder. Given a source, the copy is set to the
        /// Reporting trigger and takes the source's branch, report and reporting kind, leaving
        /// name, receivers and schedule unset.
        /// </summary>
        public ReminderVO GetNewReminder(ReminderVO reminder = null)
        {
            var res = new ReminderVO();
            if (reminder != null)
            {
                res.TriggerKind = TriggerKinds.Reporting;
                res.Branch = reminder.Branch;
                res.Report = reminder.Report;
                res.ReportingKind = reminder.ReportingKind;

            }
            return res;


        }
        /// <summary>
        /// Validation throws BEException before any database call, so a rejected reminder is never
        /// merged. The DAO's string result is returned unchanged.
        /// </summary>
        public async Task<string> Persist(ReminderVO reminder)
        {
            validation(reminder);
            return await _dao.MergeAsync(reminder);
        }
        private void validation(ReminderVO reminder)
        {
            // Reporting reminders need a local name, a reporting kind, a report, at least one
            // receiver and a cron expression. The checks run in that order and stop at the first
            // failure.
            if (reminder.TriggerKind == TriggerKinds.Reporting)
            {


                if (string.IsNullOrEmpty(reminder.LocalName))
                    throw new BEException("LocalName", BEException.MessageNumber.FieldIsNull);

                if (reminder.ReportingKind == null)
                    throw new BEException("ReportingKind", BEException.MessageNumber.FieldIsRequired);

                if (reminder.Report == null)
                    throw new BEException("Report", BEException.MessageNumber.FieldIsRequired);

                if (reminder.ReminderReceivers == null || reminder.ReminderReceivers.Count <= 0)
                    throw new BEException("Receivers", BEException.MessageNumber.FieldIsRequired);

                // The schedule service's expression replaces whatever the reminder held, so the
                // following check tests the value just copied.
                reminder.CronExpression = reminder.CronScheduleService.CronExpression;

                if (string.IsNullOrEmpty(reminder.CronExpression))
                    throw new BEException("CronExpression", BEException.MessageNumber.FieldIsRequired);
            }
            else
            {
                // Every non-Reporting trigger needs an entity name, and Date triggers also need at
                // least one recurring entry.
                if (string.IsNullOrEmpty(reminder.EntityName))
                    throw new BEException((reminder.EntityName), BEException.MessageNumber.FieldIsRequired);

                if (reminder.TriggerKind == TriggerKinds.Date && reminder.ReminderRecurrings.Count == 0)
                    throw new BEException((reminder.EntityName), BEException.MessageNumber.FieldIsRequired);

                // Days before and days after are capped at 255 for every recurrence: a DaysAfter
                // of 300 is rejected, while 255 passes.
                if (reminder.ReminderRecurrings.Any(o => o.DaysBefore > 255 || o.DaysAfter > 255))
                    throw new BEException(reminder.EntityName + " > 255", BEException.MessageNumber.NumberDaysMustNotBeLonger);

            }
        }

        public async Task<string> Delete(ReminderVO reminder)
        {
            return await _dao.DeleteAsync(reminder);
        }

        /// <summary>
        /// Builds a new list on each call with eight fixed entries. Each entry pairs a local label
        /// and an English label with the class name produced by nameof, which is stored as
        /// EntityName.
        /// </summary>
        public IList<Data.VO.Commons.Reminder.ReminderEntityVO> GetReminderEntity(string text)
        {
            var list = new List<Data.VO.Commons.Reminder.ReminderEntityVO>();

            var entity = new ReminderEntityVO();
            entity.LocalName = "السندات";
            entity.EnglishName = "Voucher";
            entity.EntityName = nameof(Data.VO.Accounts.VoucherVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "الفواتير";
            entity.EnglishName = "Invoice";
            entity.EntityName = nameof(Data.VO.Store.InvoiceVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "الطلبيات";
            entity.EnglishName = "Order";
            entity.EntityName = nameof(Data.VO.Store.OrderVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "العملاء & الموردين";
            entity.EnglishName = "Customer & Supplier";
            entity.EntityName = nameof(Data.VO.Accounts.CustomerSupplierVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "الموظفين";
            entity.EnglishName = "Employee";
            entity.EntityName = nameof(Data.VO.HR.EmployeeVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "الوثائق";
            entity.EnglishName = "Document";
            entity.EntityName = nameof(Data.VO.HR.HRCommon.DocumentVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "إحتساب الرواتب";
            entity.EnglishName = "Salary Calculation";
            entity.EntityName = nameof(Data.VO.HR.Salary.SalaryCalculationVO);
            list.Add(entity);
            entity = new ReminderEntityVO();
            entity.LocalName = "العقود";
            entity.EnglishName = "Leases";
            entity.EntityName = nameof(Data.VO.RealEstate.LeaseVO);
            list.Add(entity);

            return list;
        }

        /// <summary>
        /// A null user is ignored, and so is a user whose Id already appears among the receivers,
        /// so adding the same user twice leaves one receiver. The new receiver also points back to
        /// its reminder.
        /// </summary>
        public void AddReceiver(ReminderVO reminder, Data.UserVO user)
        {
            if (user == null ||
                reminder.ReminderReceivers.Any(o => o.UserReceiver.Id == user.Id))
                return;


            var receiver = new ReminderReceiverVO();
            receiver.UserReceiver = user;
            receiver.Reminder = reminder;

            reminder.ReminderReceivers.Add(receiver);

        }
    }
}
