/*
 * Defines an audited, persisted reminder: what starts it (TriggerKind, optionally a ReportingKind
 * and Report), how it repeats, which channels and receivers it uses, and its Branch. ReminderMap
 * tells FluentNHibernate which of these properties become columns and how the Report, Branch,
 * receiver and recurrence associations load and cascade. TriggerKindDescription,
 * ReportingKindDescription, SendingTime and CronScheduleService are not mapped. The first three
 * are worked out on each read, and the schedule time is stored only through CronExpression.
 */
using Data.DAO.Commons;
using Data.Mapping;
using Data.Services.Common;
using Data.VO.Accounts;
using Data.VO.Resources;
using FluentNHibernate.Mapping;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using static Data.VO.Commons.Reminder.ReminderVO;

namespace Data.VO.Commons.Reminder;

[Audited]
public class ReminderVO : AppBaseEntity
{
    public virtual string EntityName { get; set; }
    public virtual string EntityKind { get; set; }
    public virtual string EntityType { get; set; }
    public virtual bool SendToCustomerSupplier { get; set; }
    public virtual bool SendToEmployee { get; set; }
    /// <summary>
    /// Defaults to true, so a newly built reminder is active unless a caller clears it.
    /// </summary>
    public virtual bool IsActive { get; set; } = true;
    public virtual byte Repetition { get; set; }
    public virtual bool InternallyReminder { get; set; }
    public virtual bool SMSReminder { get; set; }
    public virtual bool EmailReminder { get; set; }
    public virtual TriggerKinds TriggerKind { get; set; }
    public virtual ReoccurringKinds ReoccurringKind { get; set; }
    /// <summary>
    /// Computed on every read from TriggerKind and never stored, so it follows the current
    /// TriggerKind value.
    /// </summary>
    public virtual string TriggerKindDescription => TriggerKind.GetDescriptionResource();
    public virtual ReportingKinds? ReportingKind { get; set; }
    /// <summary>
    /// A null ReportingKind gives an empty string. Otherwise the result is the member name, for
    /// example InvoiceList gives "InvoiceList".
    /// </summary>
    public virtual string ReportingKindDescription => ReportingKind?.ToString() ?? "";
    /// <summary>
    /// Reads CronTime from the schedule service. If CronScheduleService has been set to null, the
    /// result is TimeSpan.Zero instead of an exception.
    /// </summary>
    public virtual TimeSpan SendingTime => CronScheduleService?.CronTime ?? TimeSpan.Zero;
    /// <summary>
    /// Every new instance starts with a schedule whose Time is 7 hours. ReminderMap does not map
    /// this property, so the persisted schedule is CronExpression.
    /// </summary>
    public virtual CronScheduleService CronScheduleService { get; set; } = new CronScheduleService() { Time = TimeSpan.FromHours(7) };
    public virtual string CronExpression { get; set; }
    /// <summary>
    /// Both collections start empty, so children can be added without a null check. The mapping
    /// makes the child side own the Reminder key.
    /// </summary>
    public virtual IList<ReminderReceiverVO> ReminderReceivers { get; set; } = new List<ReminderReceiverVO>();
    public virtual IList<ReminderRecurringVO> ReminderRecurrings { get; set; } = new List<ReminderRecurringVO>();
    public virtual ReportVO Report { get; set; }

    public virtual BranchVO Branch { get; set; }

    #region Enums
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum ReminderKinds
    {
        [DescriptionResourceKey("ReminderKinds_Internally")]
        Internally,
        [DescriptionResourceKey("ReminderKinds_Email")]
        Email,
        [DescriptionResourceKey("ReminderKinds_SMS")]
        SMS
    }
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum ReoccurringKinds
    {
        [DescriptionResourceKey("ReoccurringKinds_Specific")]
        Specific,
        [DescriptionResourceKey("ReoccurringKinds_Descending")]
        Descending,
        Day
    }
    /// <summary>
    /// These members carry no description attributes, so ReportingKindDescription shows the raw
    /// member name. Renaming a member changes that text.
    /// </summary>
    public enum ReportingKinds
    {
        GeneralInventory,
        InvoiceList,
        ItemInventory,
        ItemAnalysis,
        TrackPerpetualinvoice,
        StockAdjustment,
        StockTransferList,
        SerialNumberReport,
        ItemMovementDetails,
        TotalItemMovementReport,
        ItemBalance,
        SubscriptionReport,
        GeneralInventoryItemUnits,
        VoidedInvoiceItemList,
        InvoiceAdditionalCostReport,
        InvoiceVoucherReport,
        InvoiceOrderReport,
        InvoiceAgingReport,
        InvoicePaymentSummary,
        DeliveryNotes,
        GoodsReceiptNote,
        ItemExpiryDateReport,
        CashUpList,
        TrialBalanceReport,
        GeneralLedgerReport,
        BalanceSheetReport,
        VoucherFollowupReport,
        UserTracker,
        AccountAgingReport,
        CustomerSupplierBalancesReport,
        IncomeStatementReport,
        CashFlowReport,
        ItemTaxReturnReport,
        TaxReturnTotalReport,
        ReconciliationList
    }
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum TriggerKinds
    {
        [DescriptionResourceKey("TriggerKinds_Add")]
        Add,
        [DescriptionResourceKey("TriggerKinds_Edit")]
        Edit,
        [DescriptionResourceKey("TriggerKinds_Delete")]
        Delete,
        [DescriptionResourceKey("TriggerKinds_Date")]
        Date,
        /// <summary>
        /// Unlike the other members, this key has no "TriggerKinds_" prefix.
        /// </summary>
        [DescriptionResourceKey("Reporting")]
        Reporting
    }
    #endregion
}
public class ReminderMap : EntityWithNameMapping<ReminderVO>
{
    public ReminderMap()
    {
        // NonStrictReadWrite puts reminders in the second-level cache without locking. A
        // concurrent update can leave another session reading a stale copy for a short time.
        Cache.NonStrictReadWrite();
        Map(x => x.IsActive);
        Map(x => x.EntityName);
        Map(x => x.EntityKind);
        Map(x => x.TriggerKind);
        Map(x => x.EntityType);
        Map(x => x.ReoccurringKind);
        Map(x => x.InternallyReminder);
        Map(x => x.SMSReminder);
        Map(x => x.EmailReminder);
        Map(x => x.Repetition);
        Map(x => x.SendToCustomerSupplier);
        Map(x => x.SendToEmployee);
        Map(x => x.ReportingKind);
        Map(x => x.CronExpression);
        // Report and Branch load eagerly with the reminder. Cascade.None means saving or deleting
        // a reminder never saves or deletes them.
        References(x => x.Report, "Report").Not.LazyLoad().Cascade.None();
        References(x => x.Branch, "Branch").Not.LazyLoad().Cascade.None();
        // AllDeleteOrphan deletes a receiver row once it leaves this list. Inverse means each
        // child's own reference writes the non-nullable Reminder column, so that reference must be
        // set. BatchSize(25) fetches these collections for up to 25 reminders in one query.
        HasMany(e => e.ReminderReceivers).KeyColumn("Reminder").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
        HasMany(e => e.ReminderRecurrings).KeyColumn("Reminder").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
    }
}
