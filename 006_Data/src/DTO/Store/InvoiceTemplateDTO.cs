/*
 * Carries a full invoice between layers: header values, dates, client and freight data, totals,
 * contracting retention, advance and VAT figures, the payment split, status flags, reporting
 * fields, and references to related value objects. Kind, Type, PaymentStatus, Category and Status
 * reuse the enums declared on InvoiceVO, so the DTO and the entity share one set of values. Line
 * items are InvoiceItemTemplateDTO objects, while conditions, installments, files and follow-ups
 * stay value objects. Every collection starts as an empty list, so callers can add to or enumerate
 * it without a null check unless null is assigned later.
 */
using Data.DTO;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using System;
using System.Collections.Generic;

namespace Data.DTO.Store
{
    /// <summary>
    /// Derives from BaseDTO only, so Id is the sole inherited member; Code here is declared on this
    /// class, not taken from GetBase.
    /// </summary>
    public class InvoiceTemplateDTO : BaseDTO
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public int GroupNumber { get; set; }
        public string Description { get; set; }
        public string Note { get; set; }
        public string SpecialNumber { get; set; }
        public string BookNumber { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// InvoiceOnHold and IsOnHold are two separate flags; nothing in this class keeps them in
        /// step.
        /// </summary>
        public bool InvoiceOnHold { get; set; }
        public bool IsOnHold { get; set; }
        /// <summary>
        /// Date and time of day are carried in two DateTime fields, so a reader combining them has
        /// to take the date part from one and the time part from the other.
        /// </summary>
        public DateTime InvoiceDate { get; set; }
        public DateTime InvoiceTime { get; set; }
        public DateTime DueDate { get; set; }
        public string ClientName { get; set; }
        public string ClientPhone { get; set; }
        public string FreightOffice { get; set; }

        public string FreightSite { get; set; }
        public decimal FreightCost { get; set; }
        /// <summary>
        /// Discount is text while DiscountedMoney is the decimal amount; this class does not derive
        /// one from the other.
        /// </summary>
        public string Discount { get; set; }
        public decimal DiscountedMoney { get; set; }

        /// <summary>
        /// None of the totals is computed here; whoever fills the DTO must keep them consistent
        /// with the items, the discount and the freight cost.
        /// </summary>
        public decimal InvoiceTotal { get; set; }
        public decimal InvoiceTotalMain { get; set; }
        public decimal InvoiceTotalOther { get; set; }
        public decimal InvoiceTotalNet { get; set; }
        public decimal TotalGross { get; set; }
        /// <summary>
        /// Each contracting amount has a matching percentage field. The two are stored side by side
        /// without being linked, so changing one does not update the other.
        /// </summary>
        public decimal ContractingRetention { get; set; }
        public decimal ContractingRetentionPercentage { get; set; }
        public decimal ContractingAdvance { get; set; }
        public decimal ContractingAdvancePercentage { get; set; }
        public decimal ContractingVatAmount { get; set; }
        public decimal ContractingVatPercentage { get; set; }
        public decimal InvoiceCostPrice { get; set; }
        public decimal InvoiceProfit { get; set; }
        public InvoiceVO.Kinds Kind { get; set; }
        public InvoiceVO.InvoiceTypes Type { get; set; }
        public InvoiceVO.PaymentStatuses PaymentStatus { get; set; }
        public InvoiceVO.Categories Category { get; set; }


        public decimal CurrencyEquivalent { get; set; }
        public bool IsPost { get; set; }
        public bool PostAnyway { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsSelected { get; set; }
        public bool IsImported { get; set; }

        /// <summary>
        /// Cash taken, change, cash, card and credit amounts are separate values; CreditCardNumber
        /// and ApprovalCode go with the card part.
        /// </summary>
        public decimal CustomerCashTaken { get; set; }
        public decimal CustomerCashChange { get; set; }
        public decimal CashPaid { get; set; }
        public decimal AmountCardPaid { get; set; }
        public string CreditCardNumber { get; set; }
        public string ApprovalCode { get; set; }
        public bool IsCashedUp { get; set; }
        public decimal AmountCreditPaid { get; set; }
        public string DeletedReason { get; set; }
        public bool IsLocked { get; set; }
        public bool CostCentersIgnore { get; set; }
        public InvoiceVO.Statuses Status { get; set; }
        public bool SettlementByRound { get; set; }
        public string RSDNotificationId { get; set; }
        public string RSDResponseMessage { get; set; }
        public bool RSDToBePosted { get; set; }
        public string PihZATCA { get; set; }
        public string ErrorMessageZATCA { get; set; }
        public string ReportingStatusZATCA { get; set; }
        public string ValidationResultsStatusZATCA { get; set; }
        public string TaxQR { get; set; }
        public int ICV { get; set; }

        public InvoicePropertiesVO InvoiceProperty { get; set; }
        public CurrencyVO Currency { get; set; }
        public BranchVO Branch { get; set; }
        public CustomerSupplierVO CustomerSupplier { get; set; }
        public CostCenterVO CostCenter { get; set; }
        public ProjectVO Project { get; set; }
        public StoreVO Store { get; set; }
        /// <summary>
        /// Separate account references for debit, credit, discount, card debit, retention and
        /// advance let each role point to its own account or share one.
        /// </summary>
        public AccountVO AccountDebit { get; set; }
        public AccountVO AccountCredit { get; set; }
        public AccountVO AccountDiscount { get; set; }
        public AccountVO AccountCardDebit { get; set; }

        public AccountVO AccountRetention { get; set; }
        public AccountVO AccountAdvance { get; set; }
        public TaxVO ContractingVat { get; set; }
        public ContactVO ShippingAddress { get; set; }

        /// <summary>
        /// Fully qualified because its namespace is not among the using directives above.
        /// </summary>
        public Data.VO.Accounts.Representative.RepresentativeVO Representative { get; set; }
        public MaintenanceContractVO MaintenanceContract { get; set; }
        public LeaseVO Lease { get; set; }
        /// <summary>
        /// Items use the DTO type rather than a value object, so nested item data travels in the
        /// same DTO shape as the invoice.
        /// </summary>
        public List<InvoiceItemTemplateDTO> InvoiceItems { get; set; } = new List<InvoiceItemTemplateDTO>();
        public List<ConditionVO> Conditions { get; set; } = new List<ConditionVO>();
        public List<InstallmentVO> InstallmentList { get; set; } = new List<InstallmentVO>();
        public List<FileVO> Files { get; set; } = new List<FileVO>();
        public List<FollowupVO> Followups { get; set; } = new List<FollowupVO>();
    }
}
