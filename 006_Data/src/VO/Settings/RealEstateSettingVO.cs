/*
 * Holds the real estate settings that govern how leases count days, assign cost centers, generate
 * invoices and recognise unearned revenue. It also carries the settlement rule and the voucher,
 * order and request properties the generated documents use, and maps them all to one cached table.
 */
using Data.Mapping;
using Data.VO.Accounts;
using Data.VO.RealEstate;
using Data.VO.Store;

namespace Data.VO.Settings
{
    /// <summary>How leases count days, recognise revenue and make their vouchers, orders and invoices.</summary>
    public class RealEstateSettingVO : AppBaseEntity
    {
        public enum DaysCalculationTypes { Normal, EndDateIncluded, EndDateNotIncluded, FirstDayInclude, PlusOne }
        public enum CostCenterCalculatings { Unit, ConstructionUnit }
        public enum InvoiceFlows { UsePosInvoiceGenerated, UseRequestInvoiceGenerated }
        public enum UnearnedRevenueKinds { NoUnearnedRevenue, FullLeaseRecognition, MonthlyRecognition, FinancialPeriodRecognition }

        public virtual DaysCalculationTypes DaysCalculationType { get; set; }
        public virtual CostCenterCalculatings CostCenterCalculating { get; set; }
        public virtual InvoiceFlows InvoiceFlow { get; set; }
        public virtual UnearnedRevenueKinds UnearnedRevenueKind { get; set; }
        public virtual LeaseVO.LeaseTypes DefaultLeaseType { get; set; }
        public virtual decimal CheckoutAdjustment { get; set; }
        public virtual bool DistributeManagementRevenue { get; set; }
        public virtual bool DistributeUnearnedRevenue { get; set; }
        public virtual bool MonthEndUnearnedRecognition { get; set; }
        public virtual bool EnableSettlement { get; set; }
        /// <summary>
        /// A plain amount, stored whether or not EnableSettlement is on.
        /// </summary>
        public virtual decimal SettlementLessThan { get; set; }
        public virtual AccountVO SettlementAccount { get; set; }
        /// <summary>
        /// The three voucher property references and the two order property references share a type
        /// but sit in separate columns, so each generated document kind can carry its own
        /// properties.
        /// </summary>
        public virtual VoucherPropertiesVO VoucherProperty { get; set; }
        public virtual VoucherPropertiesVO EntryVoucherProperty { get; set; }
        public virtual VoucherPropertiesVO EntryVoucherPropertyCheckOut { get; set; }
        public virtual OrderPropertiesVO OrderProperty { get; set; }
        public virtual OrderPropertiesVO RequestProperty { get; set; }
    }

    public class RealEstateSettingMap : EntityWithUserEditedMapping<RealEstateSettingVO>
    {
        public RealEstateSettingMap()
        {
            // Cached without locking, so after an update another session may briefly read the
            // earlier values.
            Cache.NonStrictReadWrite();
            Map(e => e.DaysCalculationType);
            Map(e => e.CostCenterCalculating);
            Map(e => e.InvoiceFlow);
            Map(e => e.UnearnedRevenueKind);
            Map(e => e.DefaultLeaseType);
            Map(e => e.CheckoutAdjustment);
            Map(e => e.DistributeManagementRevenue);
            Map(e => e.DistributeUnearnedRevenue);
            Map(e => e.MonthEndUnearnedRecognition);
            Map(e => e.EnableSettlement);
            Map(e => e.SettlementLessThan);
            // All six references use no cascade: the account and the property records are saved
            // and deleted separately, and this row only stores their keys.
            References(e => e.SettlementAccount, "SettlementAccount").Cascade.None();
            References(e => e.VoucherProperty, "VoucherProperty").Cascade.None();
            References(e => e.EntryVoucherProperty, "EntryVoucherProperty").Cascade.None();
            References(e => e.EntryVoucherPropertyCheckOut, "EntryVoucherPropertyCheckOut").Cascade.None();
            References(e => e.OrderProperty, "OrderProperty").Cascade.None();
            References(e => e.RequestProperty, "RequestProperty").Cascade.None();
        }
    }
}
