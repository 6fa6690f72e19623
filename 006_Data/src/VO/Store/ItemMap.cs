/*
 * Maps the stock item entity to its table for the FluentNHibernate mapping layer. Scalar settings
 * such as prices, digit layouts, tax and special offer flags become plain columns. Lookups such as
 * store, group, accounts and taxes become foreign keys that are never saved through the item. The
 * item owns its units, raw materials, add-ons, barcodes, QR fields and special offers. Those
 * children carry the key back to the item and are written through their own reference to it.
 * Balances stay read-only from the item's side.
 */
using Data.Mapping;

namespace Data.VO.Store;

public class ItemMap : EntityWithNameAndUserEditedCreatedDateMapping<ItemVO>
{
    public ItemMap()
    {
        // Items go in the second-level cache without locking, so another session can read a stale
        // copy for a short time after an update.
        Cache.NonStrictReadWrite();
        // The named index serves lookups by code.
        Map(e => e.Code).Index("ItemVO_Code");
        Map(e => e.Number);
        Map(e => e.ItemSequence);
        Map(e => e.Description);
        Map(e => e.Note);
        Map(e => e.NoteCompulsory);
        Map(e => e.CostCenterCompulsory);
        Map(e => e.QuantityLock);
        Map(e => e.ItemPriceLock);
        Map(e => e.NoDuplicateNote);
        // The maximum length makes the photo column a large-object column instead of a short
        // default-length field.
        Map(e => e.Photo).Length(int.MaxValue);
        Map(e => e.UseColor);
        Map(e => e.UseSize);
        Map(e => e.NoSaleZeroBalance);
        Map(e => e.CostPrice);
        Map(e => e.TotalBalance);
        Map(e => e.AveragePrice);
        Map(e => e.LastEntryPrice);
        Map(e => e.SalePrice);
        Map(e => e.PurchasePrice);
        Map(e => e.SpecialPrice);
        Map(e => e.WholesalePrice);
        Map(e => e.WholesalePriceHalf);
        Map(e => e.ExportPrice);
        Map(e => e.CommissionPrice);
        Map(e => e.ManufacturingPrice);
        Map(e => e.IsPricePercentage);
        Map(e => e.PricePercentage);
        Map(e => e.SalePricePolicy);
        Map(e => e.TaxKind);
        Map(e => e.TaxOnProfitSale);
        Map(e => e.TaxOnProfitPurchase);
        Map(e => e.LastPurchaseQuantity);
        Map(e => e.LastPurchaseDate);
        Map(e => e.CommissionApply);
        Map(e => e.CommissionKind);
        Map(e => e.Favorite);
        Map(e => e.IsSerialNumberActive);
        Map(e => e.IsAccount);
        Map(e => e.PriceDigits);
        Map(e => e.PriceDecimal);
        Map(e => e.PriceDigitStart);
        Map(e => e.PriceMultiplication);
        Map(e => e.PriceDivision);
        Map(e => e.QuantityDigits);
        Map(e => e.QuantityDecimal);
        Map(e => e.QuantityDigitStart);
        Map(e => e.QuantityMultiplication);
        Map(e => e.QuantityDivision);
        Map(e => e.ExpiryDateDigits);
        Map(e => e.ExpiryDateDigitStart);
        Map(e => e.UseExpiryDate);
        Map(e => e.SalePriceFormula);
        Map(e => e.IsSpecialOfferEnable);
        Map(e => e.SpecialFromDate);
        Map(e => e.SpecialToDate);
        Map(e => e.SpecialOfferKind);
        Map(e => e.SpecialQuantityKind);
        Map(e => e.SpecialQuantity);
        Map(e => e.ColorSpecialOffer);
        Map(e => e.HideSpecialOfferInInvoice);
        Map(e => e.HideSpecialOfferInPrint);
        Map(e => e.IsLoyaltyPointsEnabled);
        Map(e => e.EarnPoint);
        Map(e => e.IsSpecialQuantityCollect);
        Map(e => e.BarCodePriceType);
        Map(e => e.IsConsignment);
        Map(e => e.InActive);
        Map(e => e.EnableQRCode);
        Map(e => e.EnableShelf);
        Map(e => e.IsAutoInsertItem);
        Map(e => e.ManufacturingCountry);
        Map(e => e.LatestSupplier);
        Map(e => e.PerpetualItemAccount);
        Map(e => e.ShowUnits);
        Map(e => e.Markup);
        Map(e => e.QuantityIsInteger);
        Map(e => e.CostingSheetItem);
        Map(e => e.NonProfitItem);
        Map(e => e.EnableBarcodeFormat);

        // Cascade.None on every lookup means saving or deleting an item never writes the store,
        // group, tax or account rows; they must already exist when the item is saved.
        References(e => e.Store, "Store").Cascade.None();
        // The group is indexed and fetched together with the item, so it can be read after the
        // session closes without a lazy-load error.
        References(e => e.ItemGroup, "ItemGroup").Index("ItemVO_ItemGroup").Not.LazyLoad().Cascade.None();
        References(e => e.ItemGroupRoot, "ItemGroupRoot").Cascade.None();
        References(e => e.Color, "Color").Cascade.None();
        References(e => e.Size, "Size").Cascade.None();
        References(e => e.ItemClass, "ItemClass").Cascade.None();
        References(e => e.Supplier, "Supplier").Cascade.None();
        References(e => e.PurchaseTax, "PurchaseTax").Cascade.None();
        References(e => e.SaleTax, "SaleTax").Cascade.None();
        References(e => e.StockAccount, "StockAccount").Cascade.None();
        References(e => e.PurchaseAccount, "PurchaseAccount").Cascade.None();
        References(e => e.SaleAccount, "SaleAccount").Cascade.None();
        References(e => e.CostAccount, "CostAccount").Cascade.None();
        References(e => e.SaleReturnAccount, "SaleReturnAccount").Cascade.None();
        References(e => e.PurchaseReturnAccount, "PurchaseReturnAccount").Cascade.None();
        References(e => e.CostCenter, "CostCenter").Cascade.None();
        References(e => e.Brand, "Brand").Cascade.None();

        // The units, raw materials, add-ons, barcodes, QR fields and special offers of an item
        // are saved and deleted with it.
        HasMany(e => e.Units).KeyColumn("Item").Cascade.AllDeleteOrphan().Inverse().LazyLoad().BatchSize(50);
        // Inverse means the row's own ItemParent sets the key column. ItemRawMap makes ItemParent
        // not nullable, so a raw row added to ItemRaws without ItemParent set fails on insert.
        HasMany(e => e.ItemRaws).KeyColumn("ItemParent").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        HasMany(e => e.ItemAddOnList).KeyColumn("ItemParent").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        // Barcodes join on the Item column, which LinkedBarcodeMap leaves nullable. Orphan
        // deletion removes a barcode dropped from this list.
        HasMany(e => e.LinkedBarcodeList).KeyColumn("Item").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        HasMany(e => e.ItemQRList).KeyColumn("ItemParent").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        HasMany(e => e.ItemSpecialOffers).KeyColumn("ItemParent").Cascade.AllDeleteOrphan().Inverse().LazyLoad();
        // Balances are only read through the item: Cascade.None means saving or deleting the item
        // never writes or removes balance rows.
        HasMany(e => e.ItemBalances).KeyColumn("Item").Cascade.None().Inverse().LazyLoad();
    }
}
