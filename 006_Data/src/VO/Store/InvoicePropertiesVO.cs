/*
 * Holds the settings for one invoice type as an audited NHibernate entity, with no behaviour of
 * its own. It is made of nested enums, virtual scalar settings, and references to accounts, taxes,
 * stores, customers and other configuration entities. Every member is virtual, as NHibernate needs
 * in order to proxy lazily loaded entities. Most members take their type's default on
 * construction; the few exceptions have initializers. Two references, InvoiceReturnProperty and
 * CostingSheetProperty, point to other instances of this same class, so settings can link to
 * further settings.
 */
using System.Collections.Generic;
using Data.VO.Accounts;
using Data.VO.Resources;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using System;
using System.ComponentModel;
using Data.VO.Store;
using Data.VO.RealEstate;

namespace Data.VO.Store
{
    /// <summary>
    /// NHibernate Envers records a revision of this entity each time a change to it is saved, so
    /// new mapped members also become part of that audit history.
    /// </summary>
    [Audited]
    public class InvoicePropertiesVO : AppBaseEntity
    {
        #region Enuems

        /// <summary>
        /// Each member is paired through DescriptionResourceKey with a key in LocalResources. The
        /// key need not match the member name; here None reads the key
        /// "VoucherPropertyVO_ReturnInvoiceView_None".
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ReturnTypes
        {
            [DescriptionResourceKey("VoucherPropertyVO_ReturnInvoiceView_None")]
            None = 0,
            [DescriptionResourceKey("GRN_DeliveryNote")]
            GRN_DeliveryNote = 1
        }

        /// <summary>
        /// The explicit values 0 and 1 stay fixed if members are reordered. Any stored
        /// RemoveRowKind keeps its meaning only while these numbers stay the same.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum RemoveRowKinds
        {
            [DescriptionResourceKey("TriggerKinds_Delete")]
            Delete = 0,
            [DescriptionResourceKey("InvoicePropertiesVO_RemoveRowKinds_Avoid")]
            Avoid = 1
        }
        #region report settings
        /// <summary>
        /// No values are given, so Default is 0 and Designer is 1 by declaration order. Putting a
        /// new member before Designer would change Designer's number. This enum has no resource
        /// keys, unlike its neighbours.
        /// </summary>
        public enum ReportTypes { Default, Designer };

        /// <summary>
        /// The members take implicit values Cash 0, Card 1, Credit 2 and MultiPayment 3. Inserting
        /// a member anywhere but the end renumbers every member after it.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum PaymentTypes
        {
            [DescriptionResourceKey("VoucherVO_VoucherTypes_Cash")]
            Cash,
            [DescriptionResourceKey("Card")]
            Card,
            [DescriptionResourceKey("AccountVO_Styles_Credit")]
            Credit,
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_MultiPayment")]
            MultiPayment
        }

        /// <summary>
        /// This is a Yes/No choice as an enum rather than a bool, with NO = 0. The
        /// CostCenterCompulsory setting below uses it.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Compulsory
        {
            [DescriptionResourceKey("No")]
            NO = 0,
            [DescriptionResourceKey("Yes")]
            Yes = 1
        }

        /// <summary>
        /// ActivateTips stores this choice, and TipItem names the item that goes with it.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum FeeTypes
        {
            [DescriptionResourceKey("OrderVO_Statuses_None")]
            None = 0,
            [DescriptionResourceKey("Tip")]
            Tip = 1
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum CustomerFormTypes
        {
            [DescriptionResourceKey("Professional")]
            Professional = 0,
            [DescriptionResourceKey("Simple")]
            Simple = 1
        }

        /// <summary>
        /// MarkupCalcOf stores which base, purchase price (0) or cost price (1), the setting
        /// selects.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum MarkupCalcsOf
        {
            [DescriptionResourceKey("ItemVO_SalePricePolicy_PurchasePrice")]
            PurchasePrice = 0,
            [DescriptionResourceKey("InvoiceSettingsVO_ProfitCalculationPolicies_CostPrice")]
            CostPrice = 1
        }

        /// <summary>
        /// OrderImportType stores this choice; ZeroQuantityForOrderImport is a separate flag next
        /// to it.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum OrderImportTypes
        {
            [DescriptionResourceKey("Automatically")]
            Automatically = 0,
            [DescriptionResourceKey("Manual")]
            Manual = 1
        }
        #endregion

        #endregion


        #region Properties

        /// <summary>
        /// BookNumber reads and writes this backing field, so a new instance starts with "A" and
        /// not null.
        /// </summary>
        private string _bookNumber = "A";

        public virtual string Code { get; set; }

        public virtual int AutoNumber { get; set; }

        public virtual int IdNumber { get; set; }

        public virtual InvoiceVO.Kinds InvoiceKind { get; set; }

        /// <summary>
        /// The property adds nothing to the field, but the field's initializer is where the "A"
        /// default lives.
        /// </summary>
        public virtual string BookNumber
        {

            get { return _bookNumber; }
            set { _bookNumber = value; }
        }

        public virtual string Document { get; set; }

        public virtual int SpecialNumber { get; set; }

        public virtual bool UniqueSpecialNumber { get; set; }

        public virtual int FormWidth { get; set; }

        public virtual int FormHeight { get; set; }

        public virtual string Note { get; set; }

        public virtual bool IsQuantityCollect { get; set; }

        public virtual bool IsPost { get; set; }

        public virtual bool IsDiscountInclusiveTax { get; set; }

        public virtual bool BlockMultiWindows { get; set; }

        public virtual bool EnforceSaving { get; set; }

        public virtual bool UseSystemDate { get; set; }

        /// <summary>
        /// This is an int, not a bool like its neighbours, so any non-zero value can be stored
        /// here.
        /// </summary>
        public virtual int IsDefault { get; set; }

        public virtual bool IsPointOfSale { get; set; }

        public virtual bool IsTouchScreen { get; set; }

        public virtual bool IsPlayingSound { get; set; }

        public virtual bool IsClientCompulsory { get; set; }

        public virtual bool IgnoreClientCreditValidation { get; set; }

        public virtual bool IgnoreCalcCount { get; set; }

        /// <summary>
        /// It defaults to true, so a new configuration starts with this behaviour on.
        /// </summary>
        public virtual bool CloseFavoriteFormAfterSelecting { get; set; } = true;

        public virtual bool IsFullScreen { get; set; }

        public virtual bool ShowVoucherAfterSave { get; set; }

        public virtual bool VoucherAggregate { get; set; }

        public virtual bool UnassignedToCurrentInvoice { get; set; }

        public virtual string PrinterName { get; set; }

        public virtual bool IsDirectlyToPrinter { get; set; }

        public virtual bool DirectCashPayment { get; set; }

        public virtual bool OpenCashDrawerForCashPayments { get; set; }

        public virtual bool IsLayoutLocked { get; set; } = false;

        public virtual ReportTypes ReportType { get; set; } = ReportTypes.Default;

        /// <summary>
        /// These are raw icon bytes; the entity keeps the array reference that is assigned to it.
        /// </summary>
        public virtual byte[] ImageIco { get; set; }

        /// <summary>
        /// QuantityFraction and ItemPriceFraction are plain ints with no range check here, so zero
        /// and negative values are accepted as they are.
        /// </summary>
        public virtual int QuantityFraction { get; set; }

        public virtual int ItemPriceFraction { get; set; }

        public virtual bool QuantityRound { get; set; }

        public virtual bool ItemPriceRound { get; set; }

        public virtual CustomerSupplierVO.PricePolicies PricePolicy { get; set; }

        public virtual RemoveRowKinds RemoveRowKind { get; set; }

        public virtual bool IsProfitCalculationAmount { get; set; }

        public virtual bool PrintAfterSaveOnly { get; set; }

        public virtual bool PrintAfterSave { get; set; }

        public virtual bool PrintOnHold { get; set; }

        public virtual bool AutoSettlement { get; set; }

        public virtual bool ExpiryDateAggregation { get; set; }

        /// <summary>
        /// The Lock/Hide pairs for the debit, credit and discount accounts are independent flags,
        /// so any mix of the two can be stored for each account.
        /// </summary>
        public virtual bool AccountDebitLock { get; set; }

        public virtual bool AccountDebitHide { get; set; }

        public virtual bool AccountCreditLock { get; set; }

        public virtual bool AccountCreditHide { get; set; }

        public virtual bool AccountDiscountLock { get; set; }

        public virtual bool AccountDiscountHide { get; set; }

        public virtual bool IsLoyaltyPointsEnabled { get; set; }

        public virtual bool IsMixMatchEnable { get; set; }

        public virtual bool CloseDeliveryNoteOnCount { get; set; }

        public virtual bool EnforceInsertSalePriceMoreCost { get; set; }

        public virtual bool ValidateSalePriceMoreCost { get; set; }

        /// <summary>
        /// The header size and position start at 0 like any int; the initializers only make that
        /// explicit.
        /// </summary>
        public virtual int HeaderWidth { get; set; } = 0;

        public virtual int HeaderHeight { get; set; } = 0;

        public virtual int HeaderTop { get; set; } = 0;

        public virtual VoucherPropertiesVO.CostCenterKinds CostCenterKind { get; set; }

        public virtual bool ContractingEnable { get; set; }

        public virtual bool ContractingVatEnable { get; set; }

        public virtual bool IsManufacturing { get; set; }

        public virtual bool CustomerAutoAdding { get; set; }

        public virtual bool SettlementByEntry { get; set; }

        public virtual decimal SettlementLessAmount { get; set; }

        public virtual bool IsBranchMandatory { get; set; }

        public virtual bool LockWithPost { get; set; }

        public virtual bool NewAfterPrint { get; set; }

        public virtual bool CloseAfterSave { get; set; }

        public virtual bool ShowCustomerParentOnly { get; set; }

        public virtual bool NoCreditMultiWindows { get; set; }

        public virtual bool ShowFindPanel { get; set; }

        /// <summary>
        /// The tile sizes are decimals with defaults of 225 × 182 for groups and 150.3009 ×
        /// 150.3009 for items. The m suffix keeps 150.3009 exact.
        /// </summary>
        public virtual decimal GroupTileWidth { get; set; } = 225;

        public virtual decimal GroupTileHeight { get; set; } = 182;

        public virtual decimal ItemTileWidth { get; set; } = 150.3009m;

        public virtual decimal ItemTileHeight { get; set; } = 150.3009m;

        /// <summary>
        /// This is a short, so it holds at most 32767; it defaults to 1000.
        /// </summary>
        public virtual short MaxTicketNumber { get; set; } = 1000;

        public virtual bool ZeroQuantityForOrderImport { get; set; }

        public virtual OrderImportTypes OrderImportType { get; set; }

        public virtual CustomerFormTypes CustomerFormType { get; set; }

        public virtual bool CreateDeliveryEntry { get; set; }

        /// <summary>
        /// The initializer reads the local clock each time an instance is constructed and keeps
        /// only the date. An instance created at 23:59 on one day keeps that day even if it is used
        /// after midnight.
        /// </summary>
        public virtual DateTime InvoiceDate { get; set; } = DateTime.Now.Date;

        public virtual bool IsReturnOnly { get; set; }

        public virtual bool AutoTransfer { get; set; }

        public virtual bool TransferZeroBalanceOnly { get; set; }

        /// <summary>
        /// It defaults to true, unlike the other layout flags.
        /// </summary>
        public virtual bool IgnoreLayoutDesign { get; set; } = true;

        public virtual Commons.CommonVO.ToggleOption UpdateSalesPrice { get; set; }

        public virtual MarkupCalcsOf MarkupCalcOf { get; set; }

        public virtual ReturnTypes ReturnType { get; set; }

        public virtual RealEstateTemplateVO.TaxKinds TaxKind { get; set; }

        public virtual bool IsRepresentativeMandatory { get; set; }

        public virtual InvoiceVO.Statuses DefaultStatus { get; set; }

        public virtual bool EnableShelf { get; set; }

        public virtual string WhatsAppTemplate { get; set; }

        /// <summary>
        /// The list starts empty, so callers can add to it without a null check.
        /// </summary>
        public virtual IList<UserAccess.PropertyUserVO> PropertyUsers { get; set; } = new List<UserAccess.PropertyUserVO>();

        public virtual StoreVO StoreTransferFrom { get; set; }

        public virtual StockTransfer.StockTransferPropertyVO StockTransferProperty { get; set; }

        #endregion


        #region Objects

        public virtual AccountVO SettlementAccount { get; set; }

        public virtual AccountVO DeliveryTempAccount { get; set; }

        public virtual CustomerSupplierVO CustomerParent { get; set; }

        public virtual BranchVO Branch { get; set; }

        /// <summary>
        /// This references another configuration of the same type. Nothing here stops a chain of
        /// such links from leading back to this instance.
        /// </summary>
        public virtual InvoicePropertiesVO InvoiceReturnProperty { get; set; }

        public virtual CurrencyVO Currency { get; set; }

        public virtual CostCenterVO CostCenter { get; set; }

        /// <summary>
        /// This uses the nested Compulsory enum and is the only Yes/No setting held as an enum.
        /// </summary>
        public virtual Compulsory CostCenterCompulsory { get; set; }

        public virtual AccountVO AccountDebit { get; set; }

        public virtual AccountVO AccountCredit { get; set; }

        public virtual AccountVO AccountDiscount { get; set; }

        public virtual AccountVO AccountLoyaltyPoints { get; set; }

        public virtual AccountVO AccountCost { get; set; }

        public virtual AccountVO AccountStock { get; set; }

        public virtual AccountVO AccountCreditCard { get; set; }

        public virtual AccountVO AccountRetention { get; set; }

        public virtual AccountVO AccountAdvance { get; set; }

        public virtual TaxVO ContractingVat { get; set; }

        public virtual TaxVO DefaultTax { get; set; }

        public virtual CustomerSupplierVO DefaultCustomer { get; set; }

        public virtual ItemVO AutoInsertItem { get; set; }

        public virtual StoreVO Store { get; set; }

        /// <summary>
        /// Unlike PropertyUsers and Groups, this list and the other IList members below start null
        /// on a new instance. Code must assign a list before adding to them.
        /// </summary>
        public virtual IList<InvoicePropertyGridVO> InvoicePropertyGrid { get; set; }

        public virtual IList<InvoicePropertyTypeVO> InvoicePropertyTypes { get; set; }

        public virtual IList<InvoiceItemGroupVO> InvoiceItemGroups { get; set; }

        /// <summary>
        /// Despite the name, this holds StoreVO instances. It starts as an empty list.
        /// </summary>
        public virtual IList<StoreVO> Groups { get; set; } = new List<StoreVO>();

        public virtual bool AutoFollowup { get; set; }

        public virtual bool EnableCardMachine { get; set; }

        /// <summary>
        /// This is a free-form string with no format check here.
        /// </summary>
        public virtual string TerminalId { get; set; }

        public virtual UserVO UserFollowup { get; set; }

        public virtual VoucherPropertiesVO VoucherProperty { get; set; }

        public virtual ControlVO FormControl { get; set; }

        /// <summary>
        /// This is typed by the nested FeeTypes enum, so None (0) is the default value.
        /// </summary>
        public virtual FeeTypes ActivateTips { get; set; }

        public virtual ItemVO TipItem { get; set; }

        public virtual IList<InvoiceDefaultValueVO> InvoiceDefaultValueList { get; set; }

        public virtual FloorPlanVO.PropertTypes PropertType { get; set; }

        public virtual IList<InvoicePropertyPaymentTypeVO> PaymentOptionList { get; set; }

        public virtual bool ShowCurrencyNote { get; set; }

        public virtual IList<CurrencyNoteVO> CurrencyNoteList { get; set; }

        /// <summary>
        /// This is a second self-referencing link, separate from InvoiceReturnProperty; either one
        /// may be null.
        /// </summary>
        public virtual InvoicePropertiesVO CostingSheetProperty { get; set; }


        #endregion
    }
}
