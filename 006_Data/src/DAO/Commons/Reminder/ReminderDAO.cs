/*
 * Queries reminders and their receivers with HQL through the repository session. Most lookups
 * cross-join CompanySettingVO and test its email or SMS credential lengths, so they return nothing
 * unless those credentials are filled in. IsSMSSetup and IsEmailSetup store their first answer in
 * public nullable fields on the DAO instance and return it on later calls without querying again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Commons.Reminder;
using NHibernate;
using NHibernate.Cache;
using NHibernate.Linq;
using Data.VO.Commons;

namespace Data.DAO.Commons.Reminder
{
	/// <summary>
	/// <em>ReminderDAO</em>
	/// </summary>
	public class ReminderDAO : RepositoryBase
	{

		/// <summary>
		/// UniqueResultAsync yields null when no reminder has the id and throws when more than one
		/// row matches.
		/// </summary>
		public async Task<ReminderVO> GetReminder(Guid id)
		{
			return await Session.CreateQuery(@"
			FROM ReminderVO as reminder
			WHERE
			reminder.Id =: id
			")
			.SetParameter ("id", id)
			.UniqueResultAsync<ReminderVO>();
		}

		/// <summary>
		/// str is matched as a substring of any of the three names; a null str concatenates to
		/// "%%", which matches every non-null name.
		/// </summary>
		public async Task<IList<ReminderVO>> getReminders(string str, ReminderVO.TriggerKinds? triggerKind )
		{

            var triggerKindCode = "";
            // The clause and its parameter are added under the same condition, because binding a
            // parameter the query text lacks makes NHibernate throw.
            if (triggerKind.HasValue)
            {
				triggerKindCode += " AND reminder.TriggerKind = :triggerKind";
            }
			var query=  Session.CreateQuery(@"
			    FROM ReminderVO as reminder
			    WHERE

			    (reminder.EntityName LIKE :code
			    OR reminder.LocalName LIKE :code
		        OR reminder.EnglishName LIKE :code)
                "+ triggerKindCode + @"
             

			")
            .SetParameter("code", "%" + str + "%");
            if (triggerKind.HasValue)
            {
				query.SetParameter("triggerKind", triggerKind);
            }

			return await query.ListAsync<ReminderVO>();
		}


		/// <summary>
		/// All four filters are exact, so passing false for a flag selects only reminders whose
		/// flag is false. Read-only results are not dirty-checked on flush.
		/// </summary>
		public async Task<IList<ReminderVO>> getActieReminders(ReminderVO.TriggerKinds triggerKind,bool isEmailReminder,bool isSMSReminder)
		{

			return await Session.CreateQuery(@"
			FROM ReminderVO as reminder
			WHERE
			reminder.IsActive = :isActive
            AND reminder.TriggerKind= :TriggerKind
            AND reminder.EmailReminder = :EmailReminder
            AND reminder.SMSReminder = :SMSReminder
			")
            .SetParameter("isActive", true)
            .SetParameter("TriggerKind", triggerKind)
            .SetParameter("EmailReminder", isEmailReminder)
            .SetParameter("SMSReminder", isSMSReminder)
			.SetReadOnly(true)
			.ListAsync<ReminderVO>();
		}

		/// <summary>
		/// Excluding the reminder's own Id keeps a saved reminder from counting itself. The result
		/// is true when any other reminder shares the same name, kind, trigger and type.
		/// </summary>
		public async Task<bool> checkEntityName(ReminderVO reminder)
		{
			var reminderCount=await Session.CreateQuery( @"
			SELECT COUNT(*) FROM ReminderVO as reminder

            WHERE reminder.EntityName= :entityName
            AND reminder.EntityKind= :EntityKind
            AND reminder.TriggerKind= :TriggerKind
            AND reminder.EntityType= :entityType

            AND reminder.Id <> :id
			")
			.SetParameter("id", reminder.Id)
			.SetParameter("entityName", reminder.EntityName)
			.SetParameter("EntityKind", reminder.EntityKind)
			.SetParameter("TriggerKind", reminder.TriggerKind)
			.SetParameter("entityType", reminder.EntityType)
			.UniqueResultAsync<long>();
			if (reminderCount == 0)
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Once set, IsSMSSetup returns this value for the life of the DAO even if settings change;
        /// setting it back to null forces a new query.
        /// </summary>
        public bool? _isSMSSetup;

		public async Task<bool> IsSMSSetup()
		{
            if (_isSMSSetup.HasValue)
            {
                return _isSMSSetup.Value;
            }

            // The stateless session scope is disposed when the method returns, through await
            // using.
            await using var scope = await StatelessSessionScope.CreateStatelessSessionScopeAsync();
            // The count covers reminder and setting pairs, so only its being above zero matters.
            // It is zero whenever no company setting has both SMS credentials non-empty.
            var reminderSMSSetupCount = await scope.Session.CreateQuery(@"
			SELECT COUNT(*)
            FROM ReminderVO as reminder, CompanySettingVO as companySetting

            WHERE
            (
            reminder.SendToCustomerSupplier = 1
            OR reminder.SendToEmployee = 1
            OR (SELECT COUNT(*) FROM reminder.ReminderReceivers) > 0
            )
            AND Length (companySetting.SmsUserName ) > 0
            AND Length (companySetting.SmsPassword ) > 0
            AND reminder.SMSReminder = :sMSReminder
			")
			.SetParameter("sMSReminder", true)
			.SetCacheable(true)
			.SetReadOnly(true)
			.UniqueResultAsync<Int64>();

			if (reminderSMSSetupCount > 0)
			{
                _isSMSSetup = true;
				return true;
			}
			else
			{
                _isSMSSetup = false;
				return false;
			}
		}

        /// <summary>
        /// Caches IsEmailSetup's answer the same way _isSMSSetup caches IsSMSSetup's.
        /// </summary>
        public bool? _isEmailSetup;

		public async Task<bool> IsEmailSetup()
		{
            if (_isEmailSetup.HasValue)
            {
                return _isEmailSetup.Value;
            }

            // Unlike IsSMSSetup, no per-reminder flag is checked: any reminder with a recipient
            // source counts once the email credentials exist.
            var reminderEmailSetupCount = await (await GetSessionForAsyncOperation()).CreateQuery(@"
			SELECT COUNT(*)
            FROM ReminderVO as reminder, CompanySettingVO as companySetting
            LEFT JOIN reminder.ReminderReceivers as reminderReceivers
            WHERE
            (
            reminder.SendToCustomerSupplier = 1
            OR reminder.SendToEmployee = 1
            OR (SELECT COUNT(*) FROM reminderReceivers) > 0
            )
            AND Length (companySetting.Email ) > 0
            AND Length (companySetting.EmailPassword ) > 0
			")
			.SetReadOnly(true)
			.SetCacheable(true)
			.UniqueResultAsync<Int64>();

			if (reminderEmailSetupCount > 0)
			{
                _isEmailSetup = true;
				return true;
			}
			else
			{
                _isEmailSetup = false;
				return false;
			}

		}

		/// <summary>
		/// Returns untyped rows of object[] {Id, SendToCustomerSupplier, SendToEmployee}. Each of
		/// entityKind and entityType filters only when non-empty, and then also accepts reminders
		/// whose column is null. For example, kind "Sales" matches reminders with kind Sales or
		/// with no kind.
		/// </summary>
		public async Task<IList> GetReminderEntity(string name, string entityKind, string entityType, ReminderVO.TriggerKinds triggerKind, bool isActive)
		{
            string entityKindCode = "";
            string entityTypeCode = "";

			if ( ! string.IsNullOrEmpty(entityKind))
			{
				entityKindCode += " AND ( reminder.EntityKind= :EntityKind OR reminder.EntityKind IS NULL)";
			}
			if (!string.IsNullOrEmpty(entityType))
			{
				entityTypeCode += " AND ( reminder.EntityType= :entityType OR reminder.EntityType IS NULL)";
			}

            IQuery query= Session.CreateQuery(@"
			SELECT reminder.Id, reminder.SendToCustomerSupplier, reminder.SendToEmployee
            FROM ReminderVO as reminder, CompanySettingVO as companySetting

            WHERE reminder.EntityName= :entityName
            " + entityKindCode + entityTypeCode+ @"
            AND (reminder.TriggerKind= :TriggerKind)            
            AND reminder.IsActive = :isActive
            AND
            (
            reminder.SendToCustomerSupplier = 1
            OR reminder.SendToEmployee = 1
            OR (SELECT COUNT(*) FROM reminder.ReminderReceivers) > 0
            )
            AND Length (companySetting.Email ) > 0
            AND Length (companySetting.EmailPassword ) > 0
			")
			.SetParameter("isActive", isActive)
            .SetParameter("entityName", name)
            .SetParameter("TriggerKind", triggerKind)
			.SetCacheable(true)
			.SetReadOnly(true);
			// Parameters are bound under the same tests that added their clauses, keeping the text
			// and the bindings in step.
			if (!string.IsNullOrEmpty(entityKind))
			{
				query.SetParameter("EntityKind",entityKind);
			}
			if (!string.IsNullOrEmpty(entityType))
			{
				query.SetParameter("entityType", entityType);
			}
			return await query.ListAsync();

		}

		/// <summary>
		/// Length &gt; 1 requires an address of at least two characters; the query returns only the
		/// email strings.
		/// </summary>
		public async Task<IList> GetReceiversEmail(Guid reminderId, bool isActive)
		{

			return await Session.CreateQuery(@"
			SELECT userReceiver.Email
            FROM ReminderReceiverVO as reminderReceiver
            LEFT JOIN  reminderReceiver.Reminder as reminder
            LEFT JOIN  reminderReceiver.UserReceiver as userReceiver

            WHERE
            reminder.Id= :reminderId
            AND reminder.IsActive = :isActive
            AND Length (userReceiver.Email ) > 1
            AND reminder.EmailReminder = :emailReminder
			")
			.SetParameter("isActive", isActive)
			.SetParameter("reminderId", reminderId)
			.SetParameter("emailReminder", true)
			.SetCacheable(true)
			.SetReadOnly(true)
			.ListAsync();

		}

		/// <summary>
		/// Rows are returned only when the company SMS credentials are set; empty cell phone values
		/// are not filtered out.
		/// </summary>
		public async Task<IList> GetReceiversCellPhone(Guid reminderId, bool isActive)
		{

			return await Session.CreateQuery(@"
			SELECT userReceiver.CellPhone
            FROM ReminderReceiverVO as reminderReceiver , CompanySettingVO as companySetting
            LEFT JOIN  reminderReceiver.Reminder as reminder
            LEFT JOIN  reminderReceiver.UserReceiver as userReceiver

            WHERE
            reminder.Id= :reminderId
            AND reminder.IsActive = :isActive
            AND Length (companySetting.SmsUserName ) > 0
            AND Length (companySetting.SmsPassword ) > 0
            AND reminder.SMSReminder = :SMSReminder
			")
			.SetParameter("isActive", isActive)
			.SetParameter("reminderId", reminderId)
			.SetParameter("SMSReminder", true)
			.SetCacheable(true)
			.SetReadOnly(true)
			.ListAsync();

		}

		/// <summary>
		/// Both kind and type always filter here, each also accepting reminders where that column
		/// is null.
		/// </summary>
		public async Task<IList> GetReminderEntitySMS(string name, string entityKind, string entityType, ReminderVO.TriggerKinds triggerKind, bool isActive)
		{
			return await Session.CreateQuery(@"
			SELECT reminder.Id, reminder.SendToCustomerSupplier, reminder.SendToEmployee
            FROM ReminderVO as reminder, CompanySettingVO as companySetting

            WHERE reminder.EntityName= :entityName
            AND ( reminder.EntityKind= :EntityKind OR reminder.EntityKind IS NULL)
            AND (reminder.TriggerKind= :TriggerKind)
            AND ( reminder.EntityType= :entityType OR reminder.EntityType IS NULL)
            AND reminder.IsActive = :isActive
            AND reminder.SMSReminder = :sMSReminder
            AND
            (
            reminder.SendToCustomerSupplier = 1
            OR reminder.SendToEmployee = 1
            OR (SELECT COUNT(*) FROM reminder.ReminderReceivers) > 0
            )
            AND Length (companySetting.SmsUserName ) > 0
            AND Length (companySetting.SmsPassword ) > 0
			")
			.SetParameter("isActive", isActive)
			.SetParameter("entityName", name)
			.SetParameter("EntityKind", entityKind)
			.SetParameter("TriggerKind", triggerKind)
			.SetParameter("entityType", entityType)
			.SetParameter("sMSReminder", true)
			.SetCacheable(true)
			.SetReadOnly(true)
			.ListAsync();

		}
	}
}
