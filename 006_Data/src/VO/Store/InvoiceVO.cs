/*
 * Models one invoice-like document as an audited persistent entity. It carries header data, enums
 * that select kind, type, category and status, links to accounts, parties and related documents,
 * and the item, voucher and return collections. Many totals are computed on read. When the item or
 * voucher list is loaded they are summed from it, and otherwise they fall back to a stored backing
 * value. Display strings are built on each read from those totals and from resource descriptions:
 * descriptions, amounts in Arabic or English words, and the tax QR string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DataCommon.TaxService;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Construction;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Reports;
using Newtonsoft.Json;
using NHibernate.Envers.Configuration.Attributes;
using System.Drawing;
using Data.VO.Resources;
using Data.DAO.Commons;

namespace Data.VO.Store
{
    /// <summary>
    /// The Envers Audited attribute makes NHibernate Envers record revisions of this entity's
    /// persisted changes, so mapped properties added here become part of the audit history too.
    /// </summary>
    [Audited]
    public class InvoiceVO : AppBaseEntity
    {
        /// <summary>
        /// The constructor does no work. Defaults come from the field and property initializers
        /// below: InvoiceTime, DueDate and InvoiceDate take the clock at construction, and several
        /// collections start as empty lists.
        /// </summary>
        public InvoiceVO()
        {
        }

        #region Enums
        /// <summary>
        /// Each enum here resolves its display text from LocalResources through the key on each
        /// member, and the enum value itself is what gets stored.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum AccountTypes
        {
            /// <summary>
            /// كارت الصنف
            /// </summary>
            [DescriptionResourceKey("AccountTypes_ItemAccount")]
            ItemAccount = 0,
            /// <summary>
            /// حساب أجل الفاتورة
            /// </summary>
            [DescriptionResourceKey("AccountTypes_InvoiceDebit")]
            InvoiceDebit,
            /// <summary>
            /// حساب دفع الفاتورة نقديا
            /// </summary>
            [DescriptionResourceKey("AccountTypes_InvoiceCredit")]
            InvoiceCredit
        }

        /// <summary>
        /// None is pinned at 15 rather than following Online at 3, so the stored number for None is
        /// 15 and values 4 to 14 are unassigned.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Categories
        {
            [DescriptionResourceKey("TakeAway")]
            TakeAway = 0,
            [DescriptionResourceKey("Dining")]
            Dining,
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_Delivery")]
            Delivery,
            [DescriptionResourceKey("Online")]
            Online,
            /// <summary>
            /// None borrows its label key from the order statuses, so its text changes with that
            /// resource entry.
            /// </summary>
            [DescriptionResourceKey("OrderVO_Statuses_None")]
            None = 15,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ConvertStatuses
        {
            [DescriptionResourceKey("NoneEmpty")]
            NoneEmpty = 0,
            [DescriptionResourceKey("Converted")]
            Converted,
            [DescriptionResourceKey("NotConverted")]
            NotConverted,
        }

        /// <summary>
        /// Cash through GoodsReceiptNote carry fixed numbers 0 to 6, but every member after them is
        /// numbered implicitly: MultiPayment is 7, Sales_with_Contraction 8 and UnloadingReport 21.
        /// Inserting or reordering a member shifts the stored numbers of all later members.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum InvoiceTypes
        {
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_Cash")]
            Cash = 0,
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_Credit")]
            Credit,
            /// <summary>
            /// CreditCard takes its label from the voucher resource key for card payments rather
            /// than an invoice key.
            /// </summary>
            [DescriptionResourceKey("VoucherVO_VoucherTypes_VisaCard")]
            CreditCard,
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_Orders")]
            Orders = 3, // used in pos's category only
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_WithOutVoucher")]
            WithOutVoucher = 4, // this is for temp of manufacturing
            [DescriptionResourceKey("InvoiceVO_Kinds_DeliveryNote")]
            DeliveryNote = 5, // this is only for invoice const field in return sale invoice
            [DescriptionResourceKey("InvoiceVO_Kinds_GoodsReceiptNote")]
            GoodsReceiptNote = 6, // this is only for invoice const field in return purchase invoice
            [DescriptionResourceKey("InvoiceVO_InvoiceTypes_MultiPayment")]
            MultiPayment,
            // The types below are tested apart by the posting and validation of the invoice.
            Sales_with_Contraction,
            /// <summary>
            /// This and the following members have no DescriptionResourceKey, so any text shown for
            /// them depends on how the description lookup treats an unkeyed member.
            /// </summary>
            Purchase_with_Contraction,
            Storage_Account,
            Opening_Balance,
            SalesOrder,
            PurchaseOrder,
            StockTransfer,
            ServicesInvoice,
            DirectInvoice,
            TransferAssetConfirm,
            ReceiveAssetConfirm,
            InternalPurchase,
            POSReturn,
            // An unloading report, which the stock balance check of a row leaves out.
            UnloadingReport,
        }

        /// <summary>
        /// Numbering is implicit throughout: Sale is 0, Transfer 11, Order 12 and ImportOrder 18,
        /// so only appending keeps existing stored values valid. Because Sale is 0, an invoice
        /// whose Kind is never set is a sale.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("InvoiceVO_Kinds_Sale")]
            Sale = 0,
            [DescriptionResourceKey("InvoiceVO_Kinds_Purchase")]
            Purchase,
            [DescriptionResourceKey("InvoiceVO_Kinds_ReturnSale")]
            ReturnSale,
            [DescriptionResourceKey("InvoiceVO_Kinds_ReturnPurchase")]
            ReturnPurchase,
            [DescriptionResourceKey("InvoiceVO_Kinds_DeliveryNote")]
            DeliveryNote,
            [DescriptionResourceKey("InvoiceVO_Kinds_GoodsReceiptNote")]
            GoodsReceiptNote,
            [DescriptionResourceKey("InvoiceVO_Kinds_ItemOpeningBalance")]
            ItemOpeningBalance,
            [DescriptionResourceKey("InvoiceVO_Kinds_ItemConsumption")]
            ItemConsumption,
            [DescriptionResourceKey("InvoiceVO_Kinds_ReturnItemConsumption")]
            ReturnItemConsumption,
            [DescriptionResourceKey("Sale_ReturnSale")]
            Sale_ReturnSale,
            [DescriptionResourceKey("Purchase_ReturnPurchase")]
            Purchase_ReturnPurchase,
            [DescriptionResourceKey("Transfer")]
            Transfer,
            // The kinds below are tested apart by the posting and validation of the invoice.
            Order,
            Quotation,
            VanSaleOrder,
            Production,
            Packing,
            DispatchOrder,
            ImportOrder,
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum MovementFilters
        {
            [DescriptionResourceKey("ByDelivery")]
            ByDelivery = 0,
            [DescriptionResourceKey("ByInvoice")]
            ByInvoice,
        }

        /// <summary>
        /// The first three members match PaymentStatuses in name and number (0, 1, 2).
        /// UnpaidPartially (3) exists only here, so a report filter can cover both unpaid and
        /// partial invoices.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum PaymentStatusReport
        {
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Unpaid")]
            Unpaid = 0,
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Partially")]
            Partially,
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Completely")]
            Completely,
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_UnpaidPartially")]
            UnpaidPartially
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum PaymentStatuses
        {
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Unpaid")]
            Unpaid = 0,
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Partially")]
            Partially,
            [DescriptionResourceKey("InvoiceVO_PaymentStatuses_Completely")]
            Completely
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum ReturnInvoiceViews
        {
            [DescriptionResourceKey("NotAssociated")]
            NotAssociated = 0,
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,
        }

        /// <summary>
        /// Completed is 0, so a new invoice whose Status is never assigned reads as Completed, not
        /// Pending.
        /// </summary>
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_Completed")]
            Completed = 0,
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_InProgress")]
            InProgress,
            [DescriptionResourceKey("DocumentVO_Statuses_Cancel")]
            Canceled,
            [DescriptionResourceKey("VoucherFollowupVO_Statuses_Pending")]
            Pending,
        }
        #endregion

        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual int GroupNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual string Note { get; set; }
        public virtual string SpecialNumber { get; set; }
        public virtual string BookNumber { get; set; }
        public virtual string Document { get; set; }
        public virtual bool InvoiceOnHold { get; set; }
        /// <summary>
        /// Holds the clock time including the time of day, while InvoiceDate below keeps only the
        /// date part.
        /// </summary>
        public virtual DateTime InvoiceTime { get; set; } = DateTime.Now;
        /// <summary>
        /// Initialised to today's date at midnight. InvoiceDate, Month and the QR string all read
        /// this field.
        /// </summary>
        private DateTime _invoiceDate = DateTime.Now.Date;

        public virtual DateTime InvoiceDate
		{
			get { return _invoiceDate; }
            set { _invoiceDate = value; }
        }

		/// <summary>
		/// Read-only and built from the date on each read: the abbreviated month name and
		/// four-digit year, formatted with the current thread culture.
		/// </summary>
		public virtual string Month { get { return _invoiceDate.ToString("MMM yyyy"); } }
        public virtual DateTime DueDate { get; set; } = DateTime.Now;
        private int _totalRecords = 0;
        /// <summary>
        /// Backing stores that the computed properties below return when their item or voucher
        /// lists are not loaded.
        /// </summary>
        private decimal _invoiceTotalByMonth;
        private decimal _invoiceTotalNet;
        private decimal _invoiceTotalNetWithTip;
        private decimal _totalGross;
        private string _kindDescrption;
        private decimal _totalExcludingTax;
        private decimal _invoiceTaxTotal;
        private ContactVO _shippingAddress;
        private bool _hasSignature = false;
        [JsonIgnore] private Image _signature;
        private decimal _InvoiceVoucherAmountPaid;
        public virtual int TotalRecords { get { return _totalRecords; } set { _totalRecords = value; } }
        public virtual decimal InvoiceTotalByMonth { get { return _invoiceTotalByMonth; } set { _invoiceTotalByMonth = value; } }
        private string _clientName = "";
        /// <summary>
        /// When a CustomerSupplier is linked, the getter returns its code and name joined as "Code
        /// : Name" and ignores the stored text. A value set here is therefore only visible for
        /// invoices without a linked customer or supplier.
        /// </summary>
        public virtual string ClientName
		{
			get {
				if (CustomerSupplier != null)
				{
					return CustomerSupplier.Code + " : " + CustomerSupplier.Name;
				}
				else
				{
					return _clientName;
				}
			}
			set { this._clientName = value; }
		}
		public virtual string ClientPhone { get; set; }
        public virtual string FreightOffice { get; set; }
        public virtual string FreightSite { get; set; }
        public virtual decimal FreightCost { get; set; }
        public virtual string Discount { get; set; }
        public virtual decimal DiscountedMoney { get; set; }
        public virtual decimal InvoiceTotal { get; set; }
        public virtual decimal InvoiceTotalMain { get; set; }
        public virtual decimal InvoiceTotalOther { get; set; }
        /// <summary>
        /// Computed as InvoiceTotal minus DiscountedMoney on every read: a total of 1000 with 50
        /// discounted gives 950. Every amount built on the net (tips, QR total, words and amount
        /// left) follows from this difference.
        /// </summary>
        public virtual decimal InvoiceTotalNet { get { return InvoiceTotal - DiscountedMoney; } set { this._invoiceTotalNet = value; } }
        /// <summary>
        /// Falls back to InvoiceTotalNet whenever its backing value is exactly zero, so a zero can
        /// never be held here as a distinct with-tip total.
        /// </summary>
        public virtual decimal InvoiceTotalNetWithTip { get { return _invoiceTotalNetWithTip == 0 ? InvoiceTotalNet : _invoiceTotalNetWithTip; } }
        public virtual string Sourceid { get; set; }
        /// <summary>
        /// With an item list loaded, returns the sum of the items' TotalGross, and an empty list
        /// gives 0. Only when InvoiceItems is null does the stored value come back. This differs
        /// from TotalNetExcludingTax and InvoiceTaxTotal, which also fall back on an empty list.
        /// </summary>
        public virtual decimal TotalGross
        {
            get
            {
                if (InvoiceItems == null)
                {
                    return _totalGross;
                }
                else
                {
                    return InvoiceItems.Count > 0 ? InvoiceItems.Sum(o => o.TotalGross) : 0;
                }
            }
            set { this._totalGross = value; }
        }
        /// <summary>
        /// Gross before any contracting deductions: item gross minus the invoice-level discount.
        /// </summary>
        public virtual decimal ContractingAmount { get { return TotalGross - DiscountedMoney; } }
        /// <summary>
        /// Subtracts retention, advance and contracting VAT from the contracting amount, then adds
        /// the item tax total. For example, an amount of 1000 with retention 50, advance 100, VAT
        /// amount 30 and item tax 150 gives 1000 - 50 - 100 - 30 + 150 = 970.
        /// </summary>
        public virtual decimal ContractingNet { get { return (ContractingAmount - ContractingRetention - ContractingAdvance - ContractingVatAmount) + InvoiceTaxTotal; } }
        public virtual decimal ContractingRetention { get; set; }
        public virtual decimal ContractingRetentionPercentage { get; set; }
        public virtual decimal ContractingAdvance { get; set; }
        public virtual decimal ContractingAdvancePercentage { get; set; }
        public virtual decimal ContractingVatAmount { get; set; }
        public virtual decimal ContractingVatPercentage { get; set; }
        public virtual decimal InvoiceCostPrice { get; set; }
        public virtual decimal InvoiceProfit { get; set; }

        public virtual Kinds Kind { get; set; }
        /// <summary>
        /// A null or empty stored text yields the resource description of Kind. Any non-empty value
        /// set here overrides it.
        /// </summary>
        public virtual string KindDescrption
        {
            get {
                if (string.IsNullOrEmpty(_kindDescrption))
                {
                    return DataHelper.GetDescriptionResource(Kind);
                }
                else
                {
                    return _kindDescrption;
                }
            }
            set { this._kindDescrption = value; }
        }
        public virtual InvoiceTypes Type { get; set; }
        /// <summary>
        /// Not stored: looked up again from the Type resource key on each read.
        /// </summary>
        public virtual string TypeDescrption { get { return DataHelper.GetDescriptionResource(Type); } }
        public virtual PaymentStatuses PaymentStatus { get; set; }
        public virtual Categories Category { get; set; }
        public virtual string PaymentStatusDescrption { get { return DataHelper.GetDescriptionResource(PaymentStatus); } }
        public virtual decimal CurrencyEquivalent { get; set; }
        public virtual bool IsPost { get; set; }
        public virtual bool PostAnyway { get; set; }
        public virtual bool OrderSyncPending { get; set; }
        public virtual string OrderSyncError { get; set; }
        public virtual bool IsDeleted { get; set; }
        public virtual bool IsSelected { get; set; }
        public virtual bool IsImported { get; set; }
        /// <summary>
        /// Produces only two labels: Converted when IsImported is true, otherwise the NoneEmpty
        /// text. NotConverted is never returned here.
        /// </summary>
        public virtual string ConvertDescrption { get { return IsImported == true ? DataHelper.GetDescriptionResource(ConvertStatuses.Converted) : DataHelper.GetDescriptionResource(ConvertStatuses.NoneEmpty); } }
        public virtual decimal CustomerCashTaken { get; set; }
        public virtual decimal CustomerCashChange { get; set; }
        public virtual decimal CashPaid { get; set; }
        public virtual decimal AmountCardPaid { get; set; }
        public virtual string CreditCardNumber { get; set; }
        public virtual string ApprovalCode { get; set; } // erha code هو آخر ثلاث أرقام في الشريط الممغنط الخاص بالبطاقة.
        public virtual bool IsCashedUp { get; set; }
        public virtual decimal AmountCreditPaid { get; set; }
        /// <summary>
        /// Sum of cash, card and credit payments recorded on the invoice.
        /// </summary>
        public virtual decimal SalesTotalNet { get { return CashPaid + AmountCardPaid + AmountCreditPaid; } }
        /// <summary>
        /// Credit invoices always report zero. Otherwise the value is the net total minus the
        /// payments, so a net of 100 with 60 cash and 30 card gives 10, and payments above the net
        /// give a negative amount.
        /// </summary>
        public virtual decimal TipsAmount { get { if (Type == InvoiceTypes.Credit) return decimal.Zero;  return InvoiceTotalNet - SalesTotalNet; } }
        public virtual string DeletedReason { get; set; }
        public virtual bool IsLocked { get; set; }
        public virtual bool CostCentersIgnore { get; set; }
        public virtual Statuses Status { get; set; }
        public virtual bool SettlementByRound { get; set; }
        public virtual string RSDNotificationId { get; set; }
        public virtual string RSDResponseMessage { get; set; }
        public virtual bool RSDToBePosted { get; set; }
        public virtual string PihZATCA { get; set; }
        public virtual string ErrorMessageZATCA { get; set; }
        public virtual string ReportingStatusZATCA { get; set; }
        public virtual string ValidationResultsStatusZATCA { get; set; }

        /// <summary>
        /// Built fresh on each read from the loaded items' cost centres. Items without one are
        /// skipped and repeats are kept. It returns null when items are not loaded or
        /// CostCentersIgnore is set, and the setter discards what it is given.
        /// </summary>
        public virtual IList<CostCenterVO> CostCenters
        {
            get
            {
                if (InvoiceItems != null && !CostCentersIgnore)
                { return InvoiceItems.Where(o => o.CostCenter != null).Select(o => o.CostCenter).ToList(); }
                else { return null; }
            }
            set { }
        }

        /// <summary>
        /// Rebuilt on every read from the statically held current user's company, so its output
        /// depends on who is signed in when it is read, not on data stored with the invoice.
        /// </summary>
        public virtual string SaudiQR
        {
            get
            {
                if (Instance.UserCurrentStatic == null || Instance.UserCurrentStatic.Company == null)
                {   return "";  }
				// With no current user or company the result is an empty string. Otherwise the
				// total passed is the net minus retention, advance and contracting VAT, and the
				// tax passed is item tax minus contracting VAT. For example, a net of 1150 with
				// retention 100 gives 1050, and tax of 150 with contracting VAT 30 gives 120.
				return new GenerateSaudiQR().GetSaudiQR(Instance.UserCurrentStatic.Company.Name, Instance.UserCurrentStatic.Company.TaxNumber, InvoiceDate, (InvoiceTotalNet - (ContractingRetention + ContractingAdvance + ContractingVatAmount)), (InvoiceTaxTotal - ContractingVatAmount), InvoiceTime);
			}
        }

        public virtual string TaxQR { get; set; }

        public virtual int ICV { get; set; }

        /// <summary>
        /// Sums the items' net-excluding-tax amounts when at least one item is loaded. A null or
        /// empty list returns the stored value.
        /// </summary>
        public virtual decimal TotalNetExcludingTax {
            get {
                if (InvoiceItems != null && InvoiceItems.Count > 0) 
                    return InvoiceItems.Sum(o => o.TotalNetExcludingTax);
                else
                    return _totalExcludingTax;
            }
            set { _totalExcludingTax = value; }
        }
        /// <summary>
        /// Same rule as above for item tax amounts. ContractingNet and the QR tax figure both read
        /// this, so they change as items are loaded.
        /// </summary>
        public virtual decimal InvoiceTaxTotal {
            get {
                if (InvoiceItems != null && InvoiceItems.Count > 0)
                    return InvoiceItems.Sum(o => o.TaxAmount);
                else
                    return _invoiceTaxTotal;
            }
            set { _invoiceTaxTotal = value; }
        }

        public virtual IList<OrderVO> Orders { get; set; }
        public virtual StoreVO Store { get; set; }
        public virtual AccountVO AccountDebit { get; set; }
        public virtual AccountVO AccountCredit { get; set; }
        public virtual AccountVO AccountDiscount { get; set; }
        public virtual AccountVO AccountCardDebit { get; set; }
        public virtual AccountVO AccountRetention { get; set; }
        public virtual AccountVO AccountAdvance { get; set; }
        public virtual TaxVO ContractingVat { get; set; }
        public virtual InvoicePropertiesVO InvoiceProperty { get; set; }
        public virtual CurrencyVO Currency { get; set; }
        public virtual BranchVO Branch { get; set; }
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual ProjectVO Project { get; set; }
        public virtual VoucherVO Voucher { get; set; }
        public virtual LoyaltyPointVO LoyaltyPoint { get; set; }
        public virtual InvoiceVO Invoice { get; set; }
        public virtual MaintenanceContractVO MaintenanceContract { get; set; }
        public virtual LeaseVO Lease { get; set; }
        /// <summary>
        /// Starts empty, so ReturnTotalNet is 0 until returned items are attached.
        /// </summary>
        public virtual IList<InvoiceItemVO> ReturnInvoiceItems { get; set; } = new List<InvoiceItemVO>();
        /// <summary>
        /// Sums the Total of each returned item and is 0 for a null or empty list.
        /// InvoiceVoucherAmountLeft subtracts it from the net.
        /// </summary>
        public virtual decimal ReturnTotalNet
        {
            get
            {
                if (ReturnInvoiceItems == null || ReturnInvoiceItems.Count == 0) { return 0; }
                return ReturnInvoiceItems.Sum(item => item.Total);
            }
        }

        public virtual ContactVO ShippingAddress { get { return _shippingAddress; } set { _shippingAddress = value; } }
        public virtual CashUpVO CashUp { get; set; }
        public virtual CashUpVO ReturnSaleCashUp { get; set; }
        public virtual UserVO WholesaleAuthorisedUser { get; set; }
        public virtual UserVO DiscountAuthorisedUser { get; set; }
        public virtual RepresentativeVO Representative { get; set; }
        public virtual MaintenanceJobVO MaintenanceJob { get; set; }
        public virtual DiscountVO DiscountItem { get; set; } = null;
        public virtual IList<InvoiceItemVO> InvoiceItems { get; set; }
        public virtual IList<InvoiceItemVO> InvoiceItemsDeleted { get; set; }
        public virtual List<InvoiceItemVO> InvoiceItemsList { get; set; }
        /// <summary>
        /// JsonIgnore keeps the delivery-note list out of Newtonsoft JSON output, while the
        /// parallel GoodsReceiptNote list below has no such attribute and is serialised.
        /// </summary>
        [JsonIgnore] private IList<InvoiceVO> _deliveryNotes = new List<InvoiceVO>();
        [JsonIgnore]
        public virtual IList<InvoiceVO> DeliveryNotes
        {
            get { return _deliveryNotes; }
            set { _deliveryNotes = value; }
        }
        /// <summary>
        /// Starts as an empty list, so readers can enumerate it without a null check unless null is
        /// assigned later.
        /// </summary>
        private IList<InvoiceVO> _goodsReceiptNote = new List<InvoiceVO>();
        public virtual IList<InvoiceVO> GoodsReceiptNote
        {
            get { return _goodsReceiptNote; }
            set { _goodsReceiptNote = value; }
        }
        private IList<FollowupVO> _followups = new List<FollowupVO>();
        public virtual IList<FollowupVO> Followups
        {
            get { return _followups; }
            set { _followups = value; }
        }

        public virtual IList<InvoiceVoucherVO> InvoiceVouchers { get; set; }
        public virtual IList<ConditionVO> Conditions { get; set; }
        public virtual IList<FileVO> Files { get; set; }
        public virtual IList<InstallmentVO> InstallmentList { get; set; }
        public virtual InvoiceVO GoodsReceiptNoteInvoiceSource { get; set; }
        /// <summary>
        /// Can be set directly, and the Signature accessors can only turn it on.
        /// </summary>
        public virtual bool HasSignature { get { return _hasSignature; } set { _hasSignature = value; } }
        /// <summary>
        /// Reading or writing a non-null image sets HasSignature to true. Assigning null afterwards
        /// leaves the flag true, because nothing here sets it back to false.
        /// </summary>
        public virtual Image Signature
        {
            get {
                if (_signature != null) _hasSignature = true;
                return _signature;
            }
            set {
                _signature = value;
                if (value != null) _hasSignature = true;
            }
        }
        /// <summary>
        /// Each words property builds a new ToWord from the current amount and the invoice Currency
        /// on every read. The Arabic and English pairs therefore always reflect the live computed
        /// values rather than a stored text.
        /// </summary>
        public virtual string InvoiceTaxTotalToArabic { get { var toWord = new ToWord(InvoiceTaxTotal, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string InvoiceTaxTotalToEnglish { get { var toWord = new ToWord(InvoiceTaxTotal, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string TotalGrossToArabic { get { var toWord = new ToWord(TotalGross, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string TotalGrossToEnglish { get { var toWord = new ToWord(TotalGross, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string InvoiceTotalNetToArabic { get { var toWord = new ToWord(InvoiceTotalNet, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string InvoiceTotalNetToEnglish { get { var toWord = new ToWord(InvoiceTotalNet, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string DiscountToArabic { get { var toWord = new ToWord(DiscountedMoney, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string DiscountToEnglish { get { var toWord = new ToWord(DiscountedMoney, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        /// <summary>
        /// Uses the computed ContractingNet, so the words change whenever retention, advance, VAT
        /// or item tax change.
        /// </summary>
        public virtual string ContractingNetToArabic { get { var toWord = new ToWord(ContractingNet, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string ContractingNetToEnglish { get { var toWord = new ToWord(ContractingNet, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string ContractingRetentionToArabic { get { var toWord = new ToWord(ContractingRetention, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string ContractingRetentionToEnglish { get { var toWord = new ToWord(ContractingRetention, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string ContractingAdvanceToArabic { get { var toWord = new ToWord(ContractingAdvance, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string ContractingAdvanceToEnglish { get { var toWord = new ToWord(ContractingAdvance, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }
        public virtual string ContractingVatAmountToArabic { get { var toWord = new ToWord(ContractingVatAmount, new CurrencyInfo(Currency)); return toWord.ConvertToArabic(); } }
        public virtual string ContractingVatAmountToEnglish { get { var toWord = new ToWord(ContractingVatAmount, new CurrencyInfo(Currency)); return toWord.ConvertToEnglish(); } }

        /// <summary>
        /// With the voucher links loaded, sums AmountPaid only for links whose voucher is posted,
        /// so an unposted voucher counts as nothing paid. When InvoiceVouchers is null, the stored
        /// value is returned instead.
        /// </summary>
        public virtual decimal InvoiceVoucherAmountPaid
        {
            get {
                if (InvoiceVouchers == null) return _InvoiceVoucherAmountPaid;
                return InvoiceVouchers.Where(x => x.Voucher.IsPost == true).Sum(o => o.AmountPaid);
            }
            set
            {
                _InvoiceVoucherAmountPaid = value;
            }
        }
        /// <summary>
        /// Net total minus posted payments and returned goods: a net of 1000 with 600 paid and 100
        /// returned leaves 300.
        /// </summary>
        public virtual decimal InvoiceVoucherAmountLeft { get { return InvoiceTotalNet - (InvoiceVoucherAmountPaid + ReturnTotalNet); } }
        public virtual string MaintenanceJobSpecialNumber { get; set; }
        /// <summary>
        /// Nullable, so an invoice without this link stores null rather than an empty Guid.
        /// </summary>
        public virtual Guid? ManufacturingInvoiceId { get; set; }
    }
}
