/*
 * Holds the invoice settings and the per-classification loyalty point rates, and maps both for
 * NHibernate. InvoiceSettingsVO carries the enums and values for the inventory system, stock
 * policy, profit policy, barcode length, special offers and loyalty points. It also owns a list of
 * LoyaltyPointSettingVO rows. Each row points back at its settings record through InvoiceSetting,
 * which is the key the list is read by, so a row must have its settings set before it is saved.
 */
using Data.Mapping;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Settings;

/// <summary>
/// The company-wide invoice settings: inventory system, stock and profit policies, special offers
/// and loyalty points. One row is kept.
/// </summary>
[Audited]
public class InvoiceSettingsVO : AppBaseEntity
{
    public enum InventorySystems { Perpetual = 0, Periodical, Periodic, PeriodicSystem, PerpetualSystem, Period, Miscellaneous }
    public enum StockPolicies
    {
        Average = 0, FIFO, LIFO, MovingAveragePrice, LastPurchase, LastPurchasePrice, LatestArrivalPrice, Cost, MainCost, MovingMedian,
        SpecificIdentification, Expired, CheckPerpetualStockAndAllowNegative, CheckPerpetualStockAndNotAllowNegative_Batch,
        CheckPerpetualStockAndNotAllowNegative_Serialized, CheckSpecialPerpetualStockAndAllowNegative,
        DoNotCheckPerpetualStockAndAllowNegative, DoNotCheckPerpetualStockAndNotAllowNegative
    }
    public enum ProfitCalculationPolicies { CostPrice = 0, LatestPrice, Average, LastEntryPrice }
    public enum PointCalculationTypes { ByInvoice = 0, ByItemProperty, ByItemsSum }

    public virtual InventorySystems InventorySystem { get; set; }
    public virtual StockPolicies StockPolicy { get; set; }
    public virtual ProfitCalculationPolicies ProfitCalculationPolicy { get; set; }
    /// <summary>
    /// A byte, so the stored length can only be 0 to 255.
    /// </summary>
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

/// <summary>The points a customer classification earns, in place of the general rate.</summary>
public class LoyaltyPointSettingVO : AppBaseEntity
{
    public virtual decimal EarnPoint { get; set; }
    public virtual decimal ForEachPoint { get; set; }
    public virtual ClassificationVO Classification { get; set; }
    public virtual InvoiceSettingsVO InvoiceSetting { get; set; }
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
        // Loyalty rows are fetched with the settings, saved and deleted with them, and deleted
        // once removed from the list. The InvoiceSetting column on each row, not this list, writes
        // the key.
        HasMany(e => e.LoyaltyPointSettings).KeyColumn("InvoiceSetting").Cascade.AllDeleteOrphan().Inverse().Not.LazyLoad();
    }
}

public class LoyaltyPointSettingMap : EntityWithIdMapping<LoyaltyPointSettingVO>
{
    public LoyaltyPointSettingMap()
    {
        Map(e => e.EarnPoint);
        Map(e => e.ForEachPoint);
        // The classification is loaded eagerly and is never saved through this row.
        References(e => e.Classification, "Classification").Not.LazyLoad().Cascade.None();
        // Not nullable, so a point row cannot exist without its settings record.
        References(e => e.InvoiceSetting, "InvoiceSetting").Not.Nullable();
    }
}
