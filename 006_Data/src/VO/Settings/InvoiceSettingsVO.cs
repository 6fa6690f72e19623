using System.Collections.Generic;
using Data.Mapping;
using Data.VO.Commons;

namespace Data.VO.Settings
{
    /// <summary>How invoices keep stock, price their cost and give loyalty points.</summary>
    public class InvoiceSettingsVO : AppBaseEntity
    {
        public enum InventorySystems { Perpetual, Periodic, Period, PeriodicSystem, PerpetualSystem, Miscellaneous }
        public enum StockPolicies
        {
            DoNotCheckPerpetualStockAndAllowNegative, DoNotCheckPerpetualStockAndNotAllowNegative,
            CheckPerpetualStockAndAllowNegative, CheckSpecialPerpetualStockAndAllowNegative,
            CheckPerpetualStockAndNotAllowNegative_Batch, CheckPerpetualStockAndNotAllowNegative_Serialized,
            Average, Cost, MainCost, LastPurchase, LastPurchasePrice, LatestArrivalPrice, MovingMedian, SpecificIdentification, Expired
        }
        public enum ProfitCalculationPolicies { Average, CostPrice, LastEntryPrice }
        public enum PointCalculationTypes { ByInvoice, ByItemsSum, ByItemProperty }

        public virtual InventorySystems InventorySystem { get; set; }
        public virtual StockPolicies StockPolicy { get; set; }
        public virtual ProfitCalculationPolicies ProfitCalculationPolicy { get; set; }
        public virtual byte BarcodeFormatLength { get; set; }
        public virtual bool IsSpecialOfferEnable { get; set; }
        public virtual bool ShowSpecialOfferNotification { get; set; }
        public virtual bool IsLoyaltyPointsEnabled { get; set; }
        public virtual PointCalculationTypes PointCalculationType { get; set; }
        public virtual decimal EarnPoint { get; set; }
        public virtual decimal ForAmount { get; set; }
        public virtual decimal RedeemRate { get; set; }
        public virtual IList<LoyaltyPointSettingVO> LoyaltyPointSettings { get; set; } = new List<LoyaltyPointSettingVO>();
    }

    public class InvoiceSettingsMap : EntityWithUserEditedMapping<InvoiceSettingsVO>
    {
        public InvoiceSettingsMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.InventorySystem);
            Map(e => e.StockPolicy);
            Map(e => e.ProfitCalculationPolicy);
            Map(e => e.BarcodeFormatLength);
            Map(e => e.IsSpecialOfferEnable);
            Map(e => e.ShowSpecialOfferNotification);
            Map(e => e.IsLoyaltyPointsEnabled);
            Map(e => e.PointCalculationType);
            Map(e => e.EarnPoint);
            Map(e => e.ForAmount);
            Map(e => e.RedeemRate);
            HasMany(e => e.LoyaltyPointSettings).KeyColumn("InvoiceSetting").Inverse().Cascade.AllDeleteOrphan();
        }
    }

    /// <summary>The loyalty point rates of one customer classification.</summary>
    public class LoyaltyPointSettingVO : AppBaseEntity
    {
        public virtual InvoiceSettingsVO InvoiceSetting { get; set; }
        public virtual ClassificationVO Classification { get; set; }
        public virtual decimal EarnPoint { get; set; }
        public virtual decimal ForEachPoint { get; set; }
    }

    public class LoyaltyPointSettingMap : EntityWithIdMapping<LoyaltyPointSettingVO>
    {
        public LoyaltyPointSettingMap()
        {
            Map(e => e.EarnPoint);
            Map(e => e.ForEachPoint);
            References(e => e.InvoiceSetting, "InvoiceSetting").Not.Nullable();
            References(e => e.Classification, "Classification").Not.LazyLoad();
        }
    }
}
