/*
 * Holds the settings for customers and suppliers and maps them column by column into one table
 * kept in the second-level cache. They run from search limits and cell phone rules through credit
 * limits to how account statements and aging are laid out.
 */
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Settings
{
    /// <summary>
    /// Customer and supplier settings, kept as a single row.
    /// </summary>
    public class CustomerSupplierSettingVO : AppBaseEntity
    {
        /// <summary>How many customers or suppliers a search shows; 0 shows all.</summary>
        public virtual int CustomerShowLimit { get; set; }
        public virtual int SupplierShowLimit { get; set; }
        public virtual bool AccountForeachCustomer { get; set; }
        public virtual bool AccountForeachSupplier { get; set; }
        public virtual bool IsCellPhoneMandatory { get; set; }
        public virtual bool IsCellPhoneUnique { get; set; }
        /// <summary>
        /// The two credit limit flags are separate, so a breached limit can warn, block, do both or
        /// do neither.
        /// </summary>
        public virtual bool CreditLimitShowMessage { get; set; }
        public virtual bool CreditLimitStopTransaction { get; set; }
        /// <summary>
        /// Each automatic credit limit flag has its own amount, and the amount is stored whether or
        /// not its flag is on.
        /// </summary>
        public virtual bool CustomerAutoCreditLimit { get; set; }
        public virtual decimal CustomerAutoCreditLimitAmount { get; set; }
        public virtual bool SupplierAutoCreditLimit { get; set; }
        public virtual decimal SupplierAutoCreditLimitAmount { get; set; }
        public virtual CommonVO.ToggleOption ShowBalance { get; set; }

        // Ledger (account statement) settings.
        public virtual bool GroupByDate { get; set; }
        public virtual bool PreviousBalance { get; set; }
        public virtual bool AggregationAccounts { get; set; }
        public virtual bool AggregationEntryVouchers { get; set; }
        public virtual bool EnableAging { get; set; }
        /// <summary>Aging columns: PeriodCount periods of PeriodDays days each.</summary>
        public virtual int PeriodCount { get; set; }
        /// <summary>
        /// With PeriodCount 4 and PeriodDays 30, the aging spans four 30-day periods, 120 days in
        /// all.
        /// </summary>
        public virtual int PeriodDays { get; set; }
        /// <summary>
        /// Nullable, unlike ShowBalance, so a row with no value stored reads back as null rather
        /// than as a toggle option.
        /// </summary>
        public virtual CommonVO.ToggleOption? FetchAll { get; set; }
    }

    public class CustomerSupplierSettingMap : EntityWithIdMapping<CustomerSupplierSettingVO>
    {
        public CustomerSupplierSettingMap()
        {
            // Cached without locking, so after an update a read can briefly return a stale copy.
            Cache.NonStrictReadWrite();
            Map(e => e.CustomerShowLimit);
            Map(e => e.SupplierShowLimit);
            Map(e => e.AccountForeachCustomer);
            Map(e => e.AccountForeachSupplier);
            Map(e => e.IsCellPhoneMandatory);
            Map(e => e.IsCellPhoneUnique);
            Map(e => e.CreditLimitShowMessage);
            Map(e => e.CreditLimitStopTransaction);
            Map(e => e.CustomerAutoCreditLimit);
            Map(e => e.CustomerAutoCreditLimitAmount);
            Map(e => e.SupplierAutoCreditLimit);
            Map(e => e.SupplierAutoCreditLimitAmount);
            Map(e => e.ShowBalance);
            Map(e => e.GroupByDate);
            Map(e => e.PreviousBalance);
            Map(e => e.AggregationAccounts);
            Map(e => e.AggregationEntryVouchers);
            Map(e => e.EnableAging);
            Map(e => e.PeriodCount);
            Map(e => e.PeriodDays);
            Map(e => e.FetchAll);
        }
    }
}
