/*
 * Holds one store item as an audited NHibernate entity: its codes, prices, tax settings, barcode
 * layout, special-offer and manufacturing data, and links to groups, attributes, units, balances,
 * taxes and ledger accounts. Most members are plain virtual properties, and the logic sits in a
 * few linked ones. SalePrice and PurchasePrice remember their first assigned value as the previous
 * price. TaxedPrice adds the item's own sale tax, or a default percentage read once through TaxDAO
 * and shared by every instance. SalePriceIncludeTax, Discount and SpecialNewSale are derived from
 * TaxedPrice, and Discount and SpecialNewSale write each other's backing field directly, so
 * setting one refreshes the other without re-entering its setter.
 */
using System;
using System.Collections.Generic;

namespace Data.VO.Store
{
    using VO.Accounts;
    using Data.VO.Resources;
    using Data.VO.Store.Manufacturing;
    using NHibernate.Envers.Configuration.Attributes;
    using DAO.Accounts;
    using DAO.Commons;
    using VO.Commons;
    using VO.RealEstate;
    /// <summary>
    /// Envers records a revision history for this entity, and its members are virtual so NHibernate
    /// can build proxies over them.
    /// </summary>
    [Audited]
    public class ItemVO : AppBaseEntity
    {

        /// <summary>
        /// Every field starts at its default, so TaxKind is Taxable and the first price assignments
        /// arm the previous-price snapshots below.
        /// </summary>
        public ItemVO()
        {
        }

        #region Properties

        public virtual string Code { get; set; }
        /// <summary>
        /// Reads return Code and writes are discarded, so assigning this never changes Code.
        /// </summary>
        public virtual string CodeDisplay
        {
            get{ return Code; }
            set { }
        }
        /// <summary>
        /// Concatenates with a char space, so Code "A1" and Name "Pen" give "A1 Pen"; a null Code
        /// or Name simply contributes nothing.
        /// </summary>
        public virtual string CodeName { get { return Code + ' ' + Name; } }

        public virtual string Number { get; set; }
        public virtual int ItemSequence { get; set; }
        public virtual string Description { get; set; }
        public virtual string Note { get; set; }
        public virtual bool NoteCompulsory { get; set; }
        public virtual bool CostCenterCompulsory { get; set; }
        public virtual bool QuantityLock { get; set; }
        public virtual bool ItemPriceLock { get; set; }
        public virtual bool NoDuplicateNote { get; set; }
        public virtual byte[] Photo { get; set; }
        public virtual bool UseColor { get; set; }
        public virtual bool UseSize { get; set; }
        public virtual bool NoSaleZeroBalance { get; set; }


        public virtual decimal CostPrice { get; set; }
        public virtual decimal AveragePrice { get; set; }
        public virtual decimal LastEntryPrice { get; set; }

        private decimal salePrice;
        private decimal previousSalePrice;
        /// <summary>
        /// Set by the first SalePrice assignment and never cleared in this class, so only that
        /// first assignment copies into previousSalePrice.
        /// </summary>
        private bool hasCopiedValue;

        /// <summary>
        /// Setting 10 and then 12 leaves SalePrice at 12 and PreviousSalePrice at 10. A value
        /// written to PreviousSalePrice before the first SalePrice assignment is overwritten by
        /// that assignment.
        /// </summary>
        public virtual decimal SalePrice
        {
            get
            {
                return salePrice;
            }
            set
            {
                if (!hasCopiedValue)
                {
                    salePrice = value;
                    previousSalePrice = value;
                    hasCopiedValue = true;
                }
                else
                {
                    salePrice = value;
                }
            }
        }

        private decimal _salePriceIncludeTax;
        /// <summary>
        /// The getter replaces the stored value with TaxedPrice on every read, so a value passed to
        /// the setter is never what a later read returns.
        /// </summary>
        public virtual decimal SalePriceIncludeTax
        {
            get
            {
                _salePriceIncludeTax = TaxedPrice;
                return _salePriceIncludeTax;
            }
            set
            {
                _salePriceIncludeTax = value;
            }
        }

        /// <summary>
        /// Static, so one cached percentage serves every ItemVO in the process and is not re-read
        /// once loaded.
        /// </summary>
        private static decimal? _defaultTaxPercentage = null;
        public virtual decimal DefaultTaxPercentage
        {
            get
            {
                // This code ensures no executions after the first time allowing
                //  subsequent access to the cached value
                // This code gets executed the first time this property is accessed
                if (!_defaultTaxPercentage.HasValue)
                {
                    // If this call throws, nothing is cached and the next read tries the DAO
                    // again.
                    _defaultTaxPercentage = new TaxDAO().GetDefaultTaxPercentage(TaxVO.TaxKinds.SaleTax);
                }

                return _defaultTaxPercentage.Value;
            }
        }

        private decimal _taxedPrice;
        /// <summary>
        /// Taxable items add a percentage to SalePrice, and NonTaxable items return SalePrice as
        /// is. The result is recomputed on every read, so it follows later changes to SalePrice,
        /// TaxKind or SaleTax.
        /// </summary>
        public virtual decimal TaxedPrice
        {
            get
            {
                if (TaxKind == TaxKinds.Taxable)
                {
                    // IsInitialized keeps this getter from triggering a lazy load of an unloaded
                    // SaleTax proxy; in that case the cached default percentage is used instead.
                    if (SaleTax != null && NHibernate.NHibernateUtil.IsInitialized(SaleTax))
                    {
                        // With SalePrice 100 and PercentageTax 15 this gives 15 * 100 / 100 + 100
                        // = 115.
                        _taxedPrice = SaleTax.PercentageTax * SalePrice / 100 + SalePrice;
                    }
                    else
                    {
                        _taxedPrice = DefaultTaxPercentage * SalePrice / 100 + SalePrice;
                    }
                }
                else
                {
                    _taxedPrice = SalePrice;
                }
                // Fills the include-tax field only while it is still zero, leaving a nonzero
                // stored value untouched.
                if (_salePriceIncludeTax == 0) _salePriceIncludeTax = _taxedPrice;
                return _taxedPrice;
            }
        }

        /// <summary>
        /// Holds the first SalePrice assigned unless set directly here.
        /// </summary>
        public virtual decimal PreviousSalePrice { get { return previousSalePrice; } set { previousSalePrice = value; } }

        private decimal purchasePrice;
        private decimal previousPurchasePrice;
        private bool PurchasehasCopiedValue;

        /// <summary>
        /// Mirrors SalePrice: the first assignment also fills previousPurchasePrice, and later ones
        /// change only purchasePrice.
        /// </summary>
        public virtual decimal PurchasePrice
        {
            get
            {
                return purchasePrice;
            }
            set
            {
                if (!PurchasehasCopiedValue)
                {
                    purchasePrice = value;
                    previousPurchasePrice = value;
                    PurchasehasCopiedValue = true;
                }
                else
                {
                    purchasePrice = value;
                }
            }
        }

        public virtual decimal PreviousPurchasePrice { get { return previousPurchasePrice; } set { previousPurchasePrice = value; } }
        public virtual decimal SpecialPrice { get; set; }
        public virtual decimal WholesalePrice { get; set; }
        public virtual decimal WholesalePriceHalf { get; set; }
        public virtual decimal ExportPrice { get; set; }
        public virtual decimal CommissionPrice { get; set; }
        public virtual decimal ManufacturingPrice { get; set; }

        public virtual bool IsPricePercentage { get; set; }
        public virtual decimal PricePercentage { get; set; }
        public virtual SalePricePolicies SalePricePolicy { get; set; }
        public virtual TaxKinds TaxKind { get; set; }
        public virtual bool TaxOnProfitSale { get; set; }
        public virtual bool TaxOnProfitPurchase { get; set; }

        public virtual decimal TotalBalance { get; set; }
        public virtual decimal LastPurchaseQuantity { get; set; }
        public virtual DateTime? LastPurchaseDate { get; set; }
        public virtual bool CommissionApply { get; set; }
        public virtual RealEstateVO.ManagementRevenueKinds CommissionKind { get; set; }


        /// <summary>
        /// Values run 0, 1, 2, 4, 5, so 3 is unused, and the numbers must stay stable for data
        /// already stored.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Favorites
        {
            [DescriptionResourceKey("ItemVO_Favorites_Favorite1")]
            Favorite1,
            [DescriptionResourceKey("ItemVO_Favorites_Favorite2")]
            Favorite2,
            [DescriptionResourceKey("ItemVO_Favorites_Favorite3")]
            Favorite3,
            [DescriptionResourceKey("ItemVO_Favorites_Favorite4")]
            Favorite4 = 4,
            [DescriptionResourceKey("ItemVO_Favorites_Favorite5")]
            Favorite5 = 5,
        }

        public virtual Favorites Favorite { get; set; }

        public virtual bool IsSerialNumberActive { get; set; }
        public virtual bool IsAccount { get; set; }
        public virtual int ItemGroupArgbColor { get; set; }



        /// <summary>Which items a lookup lists; the lookups test the last ones as flags.</summary>
        [Flags]
        public enum Filters
        {
            None,
            /// <summary>
            /// Implicit values make ManufacturingOnly 1 and SaleItems 2, so every nonzero member is
            /// a distinct bit and members can be combined.
            /// </summary>
            ManufacturingOnly,
            SaleItems,
            Services = 4,
            Labor = 8,
            HasInternalSerial = 16,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum BarCodePriceTypes
        {
            /// <summary>
            /// Implicit values run from 0 to 3 in declaration order, with ItemPriceExcludingVAT as
            /// the default.
            /// </summary>
            [DescriptionResourceKey("ItemPriceExcludingVAT")]
            ItemPriceExcludingVAT,
            [DescriptionResourceKey("ItemPriceIncludingVAT")]
            ItemPriceIncludingVAT,
            [DescriptionResourceKey("TotalExcludingVAT")]
            TotalExcludingVAT,
            [DescriptionResourceKey("TotalIncludingVAT")]
            TotalIncludingVAT,
        }

        #region barcode, price, quantity formatting
        /// <summary>
        /// Not stored per item: read from DataHelper on every access, so every item reports the
        /// same length.
        /// </summary>
        public virtual int BarcodeDigits { get { return DataHelper.BarcodeFormatLength; } }

        /// <summary>
        /// Fixed at 1 for every item and has no setter.
        /// </summary>
        public virtual int BarcodeDigitStart { get { return 1; } }

        public virtual int PriceDigits { get; set; }
        public virtual int PriceDecimal { get; set; }
        public virtual int PriceDigitStart { get; set; }
        public virtual int PriceMultiplication { get; set; }
        public virtual int PriceDivision { get; set; }

        public virtual int QuantityDigits { get; set; }
        public virtual int QuantityDecimal { get; set; }
        public virtual int QuantityDigitStart { get; set; }
        public virtual int QuantityMultiplication { get; set; }
        public virtual int QuantityDivision { get; set; }

        public virtual int ExpiryDateDigits { get; set; }
        public virtual int ExpiryDateDigitStart { get; set; }
        public virtual bool UseExpiryDate { get; set; }

        public virtual string SalePriceFormula { get; set; }

        #endregion
        #region Special Offer
        public virtual bool IsSpecialOfferEnable { get; set; }
        public virtual DateTime? SpecialFromDate { get; set; }
        public virtual DateTime? SpecialToDate { get; set; }
        public virtual SpecialOfferKinds SpecialOfferKind { get; set; }
        /// <summary>
        /// Looked up from the resource key attached to the current SpecialOfferKind on each read.
        /// </summary>
        public virtual string SpecialOfferKindDescription { get { return DataHelper.GetDescriptionResource(SpecialOfferKind); } }

        public virtual SpecialQuantityKinds SpecialQuantityKind { get; set; }
        public virtual decimal SpecialQuantity { get; set; }
        public virtual bool ColorSpecialOffer { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new item can be iterated or added to without a null check.
        /// </summary>
        public virtual IList<ItemSpecialOfferVO> ItemSpecialOffers { get; set; } = new List<ItemSpecialOfferVO>();
        public virtual bool HideSpecialOfferInInvoice { get; set; }
        public virtual bool HideSpecialOfferInPrint { get; set; }
        #endregion
        public virtual bool IsLoyaltyPointsEnabled { get; set; }
        public virtual int EarnPoint { get; set; }
        public virtual bool IsSpecialQuantityCollect { get; set; }
        #region Item Use
        public virtual BarCodePriceTypes BarCodePriceType { get; set; }
        public virtual bool IsConsignment { get; set; }
        #endregion

        #region Manufacturing
        public virtual IList<ItemRawVO> ItemRaws { get; set; } = new List<ItemRawVO>();
        public virtual IList<AddOnsVO> ItemAddOnList { get; set; } = new List<AddOnsVO>();
        #endregion Manufacturing
        #endregion Properties
        public virtual bool InActive { get; set; }

        public virtual IList<LinkedBarcodeVO> LinkedBarcodeList { get; set; } = new List<LinkedBarcodeVO>();
        public virtual IList<ItemQRVO> ItemQRList { get; set; } = new List<ItemQRVO>();
        public virtual StoreVO Store { get; set; }
        public virtual StoreVO ItemGroup { get; set; }
        public virtual StoreVO ItemGroupRoot { get; set; }
        public virtual ItemAttributeVO Color { get; set; }
        public virtual ItemAttributeVO Size { get; set; }
        public virtual ItemAttributeVO ItemClass { get; set; }
        public virtual VO.Accounts.CustomerSupplierVO Supplier { get; set; }

        public virtual int UnitsCount { get; set; }
        /// <summary>
        /// Unlike the other collections this one has no initializer and is null on a new instance
        /// until assigned.
        /// </summary>
        public virtual IList<ItemUnitVO> Units { get; set; }

        private IList<ItemBalanceVO> _itemBalances = new List<ItemBalanceVO>();
        /// <summary>
        /// Backed by a field that starts as an empty list; the setter accepts null.
        /// </summary>
        public virtual IList<ItemBalanceVO> ItemBalances { get { return _itemBalances; } set { _itemBalances = value; } }

        public virtual TaxVO PurchaseTax { get; set; }
        public virtual TaxVO SaleTax { get; set; }

        public virtual bool EnableQRCode { get; set; }
        public virtual bool EnableShelf { get; set; }
        /// <summary>
        /// Defaults to true on a new instance, unlike the other flags.
        /// </summary>
        public virtual bool IsAutoInsertItem { get; set; } = true;
        /// <summary>
        /// Stores the text, then, if it parses as a decimal after trailing percent signs are
        /// trimmed, sets SpecialNewSale's field to TaxedPrice less that percentage, rounded to two
        /// places. For TaxedPrice 115 and "10%" this gives 115 - 11.5 = 103.5. Null or unparsable
        /// text changes only the stored string. Parsing uses the current culture.
        /// </summary>
        public virtual string Discount { get { return _discount; } set { _discount = value; decimal specialPrice; if (_discount != null && decimal.TryParse(_discount.TrimEnd('%'), out specialPrice)) { specialPrice = specialPrice / 100; _specialNewSale = TaxedPrice - TaxedPrice * specialPrice; _specialNewSale = Math.Round(_specialNewSale, 2); } } }

        private decimal _specialNewSale = 0;
        /// <summary>
        /// When both TaxedPrice and the new value are positive, rewrites the discount text as the
        /// percentage off TaxedPrice, rounded to two places: 115 and 103.5 give 10 followed by "%".
        /// A zero or negative value leaves the discount text as it was.
        /// </summary>
        public virtual decimal SpecialNewSale { get { return _specialNewSale; } set { _specialNewSale = value; if (TaxedPrice > 0 && _specialNewSale > 0) { decimal discountPercent = ((TaxedPrice - _specialNewSale) / TaxedPrice) * 100; discountPercent = Math.Round(discountPercent, 2); _discount = $"{discountPercent}%"; } } }
        public virtual string ManufacturingCountry { get; set; }
        public virtual string LatestSupplier { get; set; }
        private string _discount;
        public virtual bool PerpetualItemAccount { get; set; }
        public virtual bool ShowUnits { get; set; }
        public virtual string Markup { get; set; }
        public virtual CommonVO.ToggleOption QuantityIsInteger { get; set; }
        public virtual CommonVO.ToggleOption CostingSheetItem { get; set; }
        public virtual bool NonProfitItem { get; set; }
        public virtual AccountVO StockAccount { get; set; }
        public virtual AccountVO PurchaseAccount { get; set; }
        public virtual AccountVO SaleAccount { get; set; }
        public virtual AccountVO CostAccount { get; set; }
        public virtual AccountVO SaleReturnAccount { get; set; }
        public virtual AccountVO PurchaseReturnAccount { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual ClassificationVO Brand { get; set; }
        public virtual bool EnableBarcodeFormat { get; set; }

        #region Item attr
        /// <summary>
        /// SalePrice is 0 and SpecialPrice is set to 2, so 1 is unused and the later members count
        /// on from 3 up to LastEntryPrice at 9. Several members use resource keys named after other
        /// classes.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SalePricePolicies
        {
            [DescriptionResourceKey("ItemVO_SalePricePolicy_SalePrice")]
            SalePrice,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_SpecialPrice")]
            SpecialPrice = 2,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_WholesalePrice")]
            WholesalePrice,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_WholesalePriceHalf")]
            WholesalePriceHalf,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_PurchasePrice")]
            PurchasePrice,
            [DescriptionResourceKey("InvoiceSettingsVO_ProfitCalculationPolicies_CostPrice")]
            CostPrice,
            [DescriptionResourceKey("CustomerSupplierVO_PricePolicies_None")]
            None,
            [DescriptionResourceKey("InvoiceSettingsVO_StockPolicies_Average")]
            Average,
            [DescriptionResourceKey("ItemVO_SalePricePolicy_LastEntryPrice")]
            LastEntryPrice,
        }

        /// <summary>
        /// Taxable is 0 and so the default, which makes TaxedPrice add tax unless NonTaxable is
        /// chosen.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum TaxKinds
        {
            [DescriptionResourceKey("ItemVO_TaxKinds_Taxable")]
            Taxable,
            [DescriptionResourceKey("ItemVO_TaxKinds_NonTaxable")]
            NonTaxable
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SpecialOfferKinds
        {
            [DescriptionResourceKey("ItemVO_SpecialOfferKinds_Special")]
            Special,
            [DescriptionResourceKey("ItemVO_SpecialOfferKinds_Alternative")]
            Alternative,
            [DescriptionResourceKey("ItemVO_SpecialOfferKinds_Discount")]
            Discount,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum SpecialQuantityKinds
        {
            /// <summary>
            /// Equal is 0 and so the default for a new item.
            /// </summary>
            [DescriptionResourceKey("ItemVO_SpecialQuantityKinds_Equal")]
            Equal,
            [DescriptionResourceKey("ItemVO_SpecialQuantityKinds_Every")]
            Every,
        }
        #endregion
    }
}
