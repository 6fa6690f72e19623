/*
 * Holds a repeat rule (kind, date range, interval count, weekday flags, monthly and yearly
 * options) for a voucher, cheque, fixed asset or amortization, and keeps the list of dated
 * RecurringTaskVO rows that follow from it.
 */
using System;
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.VO.FixedAsset;

namespace Data.VO.Commons
{
    /// <summary>When a voucher, cheque, depreciation or amortization repeats, and the dated tasks that follow from it.</summary>
    public class ScheduleRecurringVO : AppBaseEntity
    {
        /// <summary>
        /// Members carry 0 to 3 in the order written, so inserting or reordering them changes the
        /// number each one carries.
        /// </summary>
        public enum Kinds { Daily, WEEKLY, MONTHLY, YEARLY }
        public enum MonthlyStartTypes { First, Last }

        public virtual Kinds Kind { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
        public virtual int Every { get; set; }
        /// <summary>
        /// Seven separate flags, one per weekday, rather than one combined value.
        /// </summary>
        public virtual bool Monday { get; set; }
        public virtual bool Tuesday { get; set; }
        public virtual bool Wednesday { get; set; }
        public virtual bool Thursday { get; set; }
        public virtual bool Friday { get; set; }
        public virtual bool Saturday { get; set; }
        public virtual bool Sunday { get; set; }
        public virtual int MonthlyOnDay { get; set; }
        public virtual MonthlyStartTypes MonthlyStartType { get; set; }
        public virtual DateTime YearlyOnDate { get; set; }
        public virtual int OccurrenceNumber { get; set; }
        public virtual decimal Amount { get; set; }
        public virtual string ChequeNumber { get; set; }
        public virtual CurrencyVO Currency { get; set; }
        public virtual VoucherVO EntryVoucher { get; set; }
        public virtual VoucherChequeVO VoucherCheque { get; set; }
        public virtual FixedAssetVO FixedAsset { get; set; }
        public virtual AmortizationVO Amortization { get; set; }
        /// <summary>
        /// Starts as an empty list, so tasks can be added to a new schedule without a null check.
        /// </summary>
        public virtual IList<RecurringTaskVO> RecurringTasks { get; set; } = new List<RecurringTaskVO>();
    }
}
