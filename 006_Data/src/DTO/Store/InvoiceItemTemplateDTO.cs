/*
 * Carries one invoice line as plain settable values for quantities, prices, discounts, taxes,
 * totals and profit. It also holds references to the item, units, store, accounts, project, tax,
 * serial numbers, expiry records and source rows. It inherits BaseDTO and contains no logic. Every
 * total and tax figure is therefore whatever the caller assigns, and nothing in this class keeps
 * those figures consistent with each other.
 */
using System;
using System.Collections.Generic;

namespace Data.DTO.Store
{
    public class InvoiceItemTemplateDTO : BaseDTO
    {
        public String Code { get; set; }
        public String InputCode { get; set; }
        public int ItemSequence { get; set; }
        public int PurchaseItemRow { get; set; }
        public int RowUpdatedCounter { get; set; }
        public decimal Quantity { get; set; }
        public decimal OriginalQuantity { get; set; }
        public decimal QuantityReturned { get; set; }
        public bool IsSelected { get; set; }
        public decimal QuantityLeft { get; set; }
        public decimal ItemPrice { get; set; }
        public decimal Count { get; set; }
        /// <summary>
        /// Discount and DiscountPercentage are strings while DiscountedMoney is a decimal, so the
        /// string forms must be parsed before any arithmetic.
        /// </summary>
        public String Discount { get; set; }
        public decimal DiscountedMoney { get; set; }
        public String DiscountPercentage { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CommissionPrice { get; set; }
        public bool GetTotal { get; set; }
        public decimal Total { get; set; }
        public decimal TotalByQuantity { get; set; }
        public decimal TaxedPrice { get; set; }
        public decimal TotalNet { get; set; }
        public decimal TotalGross { get; set; }
        public decimal TotalCost { get; set; }
        public decimal ItemProfit { get; set; }
        public decimal ItemProfitMargin { get; set; }
        public decimal ItemCost { get; set; }
        public decimal ProfitCalculation { get; set; }
        public String Note { get; set; }
        public string Reference { get; set; }
        /// <summary>
        /// Related records are VO references that stay null until assigned.
        /// </summary>
        public Data.VO.Store.ItemVO Item { get; set; }
        public Data.VO.Store.ItemAttributeVO Unit { get; set; }
        public Data.VO.Store.ItemAttributeVO MainUnit { get; set; }
        /// <summary>
        /// Nullable, so a line without an expiry date holds null rather than DateTime.MinValue.
        /// </summary>
        public Nullable<System.DateTime> ExpiryDate { get; set; }
        public Data.VO.Store.StoreVO Store { get; set; } 
        public Data.VO.Accounts.CostCenterVO CostCenter { get; set; }
        public Data.VO.Construction.ProjectVO Project { get; set; }
        public Data.VO.Store.ItemAttributeVO ItemColor { get; set; }
        public Data.VO.Store.ItemAttributeVO ItemSize { get; set; }
        public Data.VO.Accounts.AccountVO ItemAccount { get; set; }
        public Data.VO.Accounts.CustomerSupplierVO CustomerSupplier { get; set; }
        public Data.VO.Accounts.TaxVO Tax { get; set; }
        /// <summary>
        /// PercentageTax and TaxAmount are stored apart from Tax; no code here derives one from the
        /// other.
        /// </summary>
        public decimal PercentageTax { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal TotalNetExcludingTax { get; set; }
        public decimal ItemPriceIncludingTax { get; set; }
        public VO.Store.InvoiceItemSubscriptionVO InvoiceItemSubscription { get; set; }
        /// <summary>
        /// The serial number lists start as empty lists rather than null. Callers can add to them
        /// or enumerate them without a null check unless something assigns null.
        /// </summary>
        public List<Data.VO.Store.ItemSerialNumberVO> ItemSerialNumbersIn { get; set; } = new List<Data.VO.Store.ItemSerialNumberVO>();
        public List<Data.VO.Store.ItemSerialNumberVO> ItemSerialNumbersOut { get; set; } = new List<Data.VO.Store.ItemSerialNumberVO>();
        public Data.VO.Store.ItemExpiryDateInVO ItemExpiryDateIn { get; set; }
        public Data.VO.Store.ItemExpiryDateOutVO ItemExpiryDateOut { get; set; }
        /// <summary>
        /// Both source lists are initialized as separate empty instances, so adding to one does not
        /// change the other.
        /// </summary>
        public List<Data.VO.Store.InvoiceItemSourceVO> InvoiceItemSources { get; set; } = new List<Data.VO.Store.InvoiceItemSourceVO>();
        public List<Data.VO.Store.InvoiceItemSourceVO> InvoiceItemSourcesList { get; set; } = new List<Data.VO.Store.InvoiceItemSourceVO>();
        public Data.VO.Store.InvoiceItemReturnVO InvoiceItemReturn { get; set; }
        public Data.VO.Store.OrderItemVO OrderItemSource { get; set; }
        public Data.VO.Store.ItemBalanceVO ItemBalance { get; set; }
        public Data.VO.Store.ShelfTransactionVO ShelfTransaction { get; set; }
        /// <summary>
        /// Also starts empty; its elements are grade fee items from the School namespace.
        /// </summary>
        public List<Data.VO.School.GradeFeeItemVO> PricePlans { get; set; } = new List<VO.School.GradeFeeItemVO>();
        /// <summary>
        /// Uses the RowStatuses enum nested in InvoiceItemVO, so values carry over between this DTO
        /// and that type without conversion.
        /// </summary>
        public Data.VO.Store.InvoiceItemVO.RowStatuses RowStatus { get; set; }
        public bool isInInvoice { get; set; }
        public bool HideSpecialOfferInInvoice { get; set; }
        public Data.VO.Store.ItemVO itemSpecialOfferParent { get; set; }
        public int ItemGiftParentRow { get; set; }
        public decimal CurrentSalesPrice { get; set; }
        public decimal NewSalesPriceToBESaved { get; set; }
        public decimal NewSalesPrice { get; set; }
        /// <summary>
        /// A string, unlike the decimal sales price fields beside it.
        /// </summary>
        public string Markup { get; set; }
        /// <summary>
        /// Uses the RowRefKinds enum nested in InvoiceItemVO.
        /// </summary>
        public Data.VO.Store.InvoiceItemVO.RowRefKinds RowRefKind { get; set; }
    }
}
