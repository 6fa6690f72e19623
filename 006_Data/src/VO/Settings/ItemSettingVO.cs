using Data.Mapping;
using Data.VO.Store;

namespace Data.VO.Settings
{
    /// <summary>How items are shown, priced and checked, and the default invoice properties of a sale and a purchase.</summary>
    public class ItemSettingVO : AppBaseEntity
    {
        public virtual bool ShowItemPrices { get; set; }
        public virtual bool ShowSalePrice { get; set; }
        public virtual bool ShowItemBalance { get; set; }
        public virtual int ItemShowLimit { get; set; }
        public virtual bool SkipPricePolicyIfPriorityIsZero { get; set; }
        public virtual bool EnforceSalePriceMoreCost { get; set; }
        public virtual bool NoDuplicateItemName { get; set; }
        public virtual bool NoSaleZeroBalance { get; set; }
        public virtual ItemVO.SalePricePolicies SalePricePolicy { get; set; }
        public virtual ItemVO.SalePricePolicies PurchasePricePolicy { get; set; }
        public virtual InvoicePropertiesVO InvoiceSale { get; set; }
        public virtual InvoicePropertiesVO InvoicePurchase { get; set; }
    }

    public class ItemSettingMap : EntityWithUserEditedMapping<ItemSettingVO>
    {
        public ItemSettingMap()
        {
            Cache.NonStrictReadWrite();
            Map(e => e.ShowItemPrices);
            Map(e => e.ShowSalePrice);
            Map(e => e.ShowItemBalance);
            Map(e => e.ItemShowLimit);
            Map(e => e.SkipPricePolicyIfPriorityIsZero);
            Map(e => e.EnforceSalePriceMoreCost);
            Map(e => e.NoDuplicateItemName);
            Map(e => e.NoSaleZeroBalance);
            Map(e => e.SalePricePolicy);
            Map(e => e.PurchasePricePolicy);
            References(e => e.InvoiceSale, "InvoiceSale").Cascade.None();
            References(e => e.InvoicePurchase, "InvoicePurchase").Cascade.None();
        }
    }
}
