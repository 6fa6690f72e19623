using Business.Accounts;
using Business.Accounts.AccountingTransactionValidation;
using Business.Accounts.ActiveAssets.ActiveAsset;
using Business.Accounts.ActiveAssets.ActiveAssetGroup;
using Business.Accounts.Allocation;
using Business.Accounts.ApprenticeDocuments.ApprenticeDocumentType;
using Business.Accounts.Artcile;
using Business.Accounts.BankReconciliationStatements;
using Business.Accounts.BankReconciliationStatements.BankAccountInstallment;
using Business.Accounts.BankReconciliationStatements.BankTransfer;
using Business.Accounts.BankReconciliationStatements.BankTransferRequest;
using Business.Accounts.BankReconciliationStatements.PaymentLink;
using Business.Accounts.Budgets;
using Business.Accounts.Cashup;
using Business.Accounts.CostCenter;
using Business.Accounts.CurrencyNote;
using Business.Accounts.CurrencyNote.CurrencySupply;
using Business.Accounts.Depreciations;
using Business.Accounts.DiscountCard;
using Business.Accounts.MeasurementCalculation;
using Business.Accounts.MoneyRepository;
using Business.Accounts.Notes;
using Business.Accounts.Notes.ReceivingNote;
using Business.Accounts.Notes.ReceivingNote.ReceivingNoteType;
using Business.Accounts.PaymentMethodMapping;
using Business.Accounts.PaymentTerm;
using Business.Accounts.Representative;
using Business.Accounts.SiteAudit;
using Business.Accounts.Tax;
using Business.Accounts.Voucher;
using Business.Bank;
using Business.Commons;
using Business.Commons.Currencies;
using Business.Commons.Reports.UserProductivity;
using Business.Commons.Rest;
using Business.FormulaBuilders.BusinessSolution;
using Business.FormulaBuilders.BusinessSolution.BusinessItem;
using Business.Helpers;
using Business.loghelpr;
using Business.Pos.Pos;
using Business.Pos.Restaurant;
using Business.Reports.WaqfReports;
using Business.Security;
using Business.Settings.Settings;
using Business.Settings.Shortcut;
using Business.Statistics;
using Business.Store;
using Business.Store.FabricationOrders;
using Business.Store.Item;
using Business.Store.Item.ItemLink;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Allocation;
using Data.DAO.Accounts.AllocationOrder;
using Data.DAO.Accounts.AllocationOrder.AllocationOrderAnalysis;
using Data.DAO.Accounts.AllocationOrder.AllocationOrderRule;
using Data.DAO.Accounts.AllocationOrder.AllocationOrderWaqf;
using Data.DAO.Accounts.AllocationOrder.ApportionRule;
using Data.DAO.Accounts.Artcile;
using Data.DAO.Accounts.BankReconciliationStatement;
using Data.DAO.Accounts.BankReconciliationStatement.BankAccountInstallment;
using Data.DAO.Accounts.BankReconciliationStatement.BankAccountInstallmentRow;
using Data.DAO.Accounts.Cashup;
using Data.DAO.Accounts.Cashup.CashupSearch;
using Data.DAO.Accounts.CurrencyNote;
using Data.DAO.Accounts.MeasurementCalculation;
using Data.DAO.Accounts.MoneyRepository;
using Data.DAO.Accounts.PaymentMehodAccountBinding;
using Data.DAO.Accounts.PaymentMethodMapping;
using Data.DAO.Accounts.PenaltyDetection;
using Data.DAO.ActiveAssets.ActiveAsset;
using Data.DAO.ActiveAssets.ActiveAssetGroup;
using Data.DAO.Depreciations;
using Data.DAO.Notes;
using Data.DAO.Notes.ReceivingNote;
using Data.DAO.Notes.ReceivingNote.ReceivingNoteType;
using Data.DAO.Payment;
using Data.DAO.PaymentTerm;
using Data.DAO.Pos;
using Data.DAO.Pos.Pos;
using Data.DAO.Reports.WaqfReports.FieldsReports;
using Data.DAO.Restaurent;
using Data.DAO.Search;
using Data.DAO.Statistics;
using Data.DAO.Store;
using Data.DAO.Store.FabricationOrder;
using Data.DAO.Store.Item;
using Data.DAO.Store.Item.Audit;
using Data.DAO.Store.Item.DiscountCard;
using Data.DAO.Store.Item.ItemLink;
using Data.DAO.Store.ItemSerial;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Allocation;
using Data.VO.Accounts.AllocationOrder;
using Data.VO.Accounts.ArticleVO;
using Data.VO.Accounts.BankReconciliationStatement;
using Data.VO.Accounts.BankReconciliationStatement.BankAccountInstallment;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.CashupSearchVO;
using Data.VO.Accounts.MeasurementCalculationVO;
using Data.VO.Accounts.MoneyRepository;
using Data.VO.Accounts.PaymentMethodMapping;
using Data.VO.Accounts.Representative;
using Data.VO.Accounts.SiteAudit;
using Data.VO.Accounts.Tax;
using Data.VO.Accounts.VoucherVO;
using Data.VO.ActiveAssets;
using Data.VO.ActiveAssets.ActiveAsset;
using Data.VO.ActiveAssets.ActiveAssetGroup;
using Data.VO.Bank;
using Data.VO.Budgets;
using Data.VO.Commons;
using Data.VO.Commons.Currencies;
using Data.VO.Commons.Reports.UserProductivity;
using Data.VO.Depreciations;
using Data.VO.FormulaBuilders.BusinessSolution;
using Data.VO.Notes.ReceivingNote;
using Data.VO.Notes.ReceivingNote.ReceivingNoteType;
using Data.VO.PaymentTerm;
using Data.VO.Pos.Pos;
using Data.VO.Pos.Restaurant;
using Data.VO.Reports.FinancialAndAccounting;
using Data.VO.Reports.WaqfReport;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Store.FabricationOrders;
using Data.VO.Store.FabricationOrders.FabricationOrderVOs;
using Data.VO.Store.FabricationOrders.FOtask.FOTaskVO;
using Data.VO.Store.FabricationOrders.FOtask.FOTaskVO.FOTaskUserVO;
using Data.VO.Store.Item;
using Data.VO.Store.Item.ItemLink;
using Data.VO.Store.ItemSerial;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM.Accounts.Cashup
{
    /// <summary>
    /// Thin facade over the cash-up business and data layers. Every call creates a fresh CashUpBE,
    /// CashUpDAO, CashUpPropertyDAO or InvoiceDAO, so this class holds no state between calls and
    /// one instance can be shared.
    /// </summary>
    public class CashUpFDM : FDMBase
    {
        /// <summary>
        /// Closes the shift for this user, representative and optional branch, up to
        /// cashUpToDateTime, under the given property settings. A null branch is passed through as
        /// is.
        /// </summary>
        public async Task<CashUpVO> CashUpFor(UserVO user, CashUpPropertyVO cashUpProperty, DateTime cashUpToDateTime, BranchVO? branch, RepresentativeVO representative)
        {
            return await new CashUpBE().CashUpFor(user, cashUpProperty, cashUpToDateTime, branch, representative);
        }
        /// <summary>
        /// The isZeroSpecialNumber flag is forwarded to CashUpBE.Persist unchanged. The returned
        /// string comes from the business layer's own result.
        /// </summary>
        public async Task<string> Persist(CashUpVO cashUp, bool isZeroSpecialNumber)
        {
            return await new CashUpBE().Persist(cashUp, isZeroSpecialNumber);
        }

        public async Task<IList<CashUpVO>> GetCashupBy(CashUpSearch search)
        {
            // Only the date range, code range, note, user ids and branch reach the query. Every
            // other filter set on CashUpSearch is ignored here, so setting it has no effect on the
            // result.
            return await new CashUpBE().GetCashupBy(search.From, search.To, search.FromCode, search.ToCode, search.Note, search.UserIds, search.Branch);
        }

        public async Task<String> Delete(CashUpVO cashUp)
        {
            return await new CashUpBE().Delete(cashUp);
        }
        public async Task<CashUpVO> GetCashupById(Guid id)
        {
            return await new CashUpDAO().GetCashupById(id);
        }

        /// <summary>
        /// Despite the name, this returns the default cash-up property, not a voucher property.
        /// </summary>
        public async Task<CashUpPropertyVO> GetVoucherPropertyDefault()
        {
            return await new CashUpPropertyDAO().GetDefaultCashupProperty();
        }

        /// <summary>
        /// Unlike its neighbours, this returns the DAO task directly instead of awaiting it. Any
        /// exception therefore surfaces when the caller awaits, not inside this method.
        /// </summary>
        public Task<CashUpVO> GetCashupByNumber(int number, Guid cashUpPropertyId)
        {
            return new CashUpDAO().GetCashupByNumber(number, cashUpPropertyId);
        }
        public async Task<IList<InvoiceItemVO>> GetInvoiceItem(List<Guid> invoiceIds)
        {
           // Passes an empty string as the first argument and filters only by the given invoice
           // ids.
           return await new InvoiceBE().GetInvoiceItem("", invoiceIds);
        }

        /// <summary>
        /// Fills the cash-up's invoice data in place for printing. Nothing is returned, so the
        /// caller reads the same cashUp object afterwards.
        /// </summary>
        public async Task FetchInvoicesForPrint(CashUpVO cashUp)
        {
            await new CashUpBE().FetchInvoicesForPrint(cashUp);
        }

        public async Task<CashUpPropertyVO> GetPropertyByCashUpId(Guid cashupId)
        {
          return await new CashUpPropertyDAO().GetPropertyByCashUpId(cashupId);
        }

        /// <summary>
        /// With igonreIsCashedUp left false, the flag goes to InvoiceDAO as false. Pass true to ask
        /// the DAO to ignore whether an invoice is already cashed up.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBy(CashUpVO cashUp, bool igonreIsCashedUp = false )
        {
            return await new InvoiceDAO().GetInvoicesBy(cashUp, igonreIsCashedUp);
        }

        public async Task<Data.VO.Accounts.Cashup.CashUpPropertyVO> GetCashUpPropertyBy(Guid id)
        {
            return await new CashUpPropertyDAO().GetById(id);
        }

        public async Task<Data.VO.Accounts.Cashup.CashUpVO> GetNewCashUp(CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetNewCashUp(cashUpProperty);
        }
        public async Task<Guid> GetDefaultCashupPropertyId()
        {
           return await new CashUpPropertyDAO().GetDefaultCashupPropertyId();
        }

        /// <summary>
        /// Overload that works on an already built CashUpVO instead of building one from user,
        /// property and date.
        /// </summary>
        public async Task CashUpFor(CashUpVO cashUp)
        {
            await new CashUpBE().CashUpFor(cashUp);
        }
        /// <summary>
        /// The navigation methods return only an id, scoped to one cash-up property. Load the
        /// record itself with GetCashupById.
        /// </summary>
        public async Task<Guid> GetFirst (CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetFirst(cashUpProperty);
        }

        /// <summary>
        /// Previous and next are relative to the given cashUp within cashUpProperty. What comes
        /// back at either end of the sequence is decided by CashUpBE.
        /// </summary>
        public async Task<Guid> GetPrevious(CashUpPropertyVO cashUpProperty,CashUpVO cashUp)
        {
            return await new CashUpBE().GetPrevious(cashUpProperty, cashUp);
        }

        public async Task<Guid> GetNext(CashUpPropertyVO cashUpProperty, CashUpVO cashUp)
        {
            return await new CashUpBE().GetNext(cashUpProperty, cashUp);
        }

        public async Task<Guid> GetLast(CashUpPropertyVO cashUpProperty)
        {
            return await new CashUpBE().GetLast(cashUpProperty);
        }

        /// <summary>
        /// Search criteria for cash-up records. It shares its field set with invoice and voucher
        /// searches, but only a few of those fields are read by GetCashupBy.
        /// </summary>
        public class CashUpSearch : BaseFromToSearch
        {
            public bool DueDate { get; set; }
            /// <summary>
            /// FromCode and ToCode default to 0. They are passed on unchanged, so how a zero range
            /// is handled is up to CashUpBE.GetCashupBy.
            /// </summary>
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public UserVO User { get; set; }
            public List<Guid> accountIds { get; set; } = new List<Guid>();
            public List<Guid> CustomerIds { get; set; } = new List<Guid>();
            public List<Guid> CostCenterIds { get; set; } = new List<Guid>();
            public List<Guid> ItemIds { get; set; } = new List<Guid>();
            public String SpecialNumber { get; set; }
            public String BookNumber { get; set; }
            public String Document { get; set; }
            public Boolean? IsPosted { get; set; }
            public Boolean? IsPointOfSale { get; set; }
            public Boolean? IsCashedUp { get; set; }
            public InvoiceVO.PaymentStatuses? PaymentStatus { get; set; }
            public InvoiceVO.AccountTypes AccountType { get; set; }
            public InvoiceVO.PaymentStatusReport? PaymentStatus2 { get; set; }
            public InvoiceVO.Kinds? Kind { get; set; }
            public InvoiceVO.InvoiceTypes? InvoiceType { get; set; }
            public InvoicePropertiesVO? InvoiceProperty { get; set; }
            public InvoiceItemVO.ItemAnalysisKinds ItemAnalysisKind { get; set; }
            public InvoiceItemVO.ItemCostPriceKinds ItemCostPriceKind { get; set; }
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }
            public VoucherVO.VoucherTypes? VoucherType { get; set; }
            public ItemSerialNumberVO.Statuses Status { get; set; }
            public OrderVO.Statuses? OrderStatus { get; set; }
            public OrderVO.OrderTypes? OrderType { get; set; }
            public InvoiceVoucherVO.DateSearch DateSearch { get; set; }
            /// <summary>
            /// Starts as an empty list rather than null, so GetCashupBy always hands CashUpBE a
            /// non-null collection unless a caller assigns null.
            /// </summary>
            public IList<Guid> UserIds { get; set; } = new List<Guid>();
            public AccountVO Account { get; set; }
            public Guid? Currency { get; set; }
            public ItemVO Item { get; set; }
            public Guid? Store { get; set; }
            public Guid? StoreTo { get; set; }
            public Guid? ItemGroup { get; set; }
            public Guid? ItemClass { get; set; }
            public List<Guid> InvoiceIds { get; set; } = new List<Guid>();
            public ItemAttributeVO ItemColor { get; set; }
            public ItemAttributeVO ItemSize { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO CustomerSupplier { get; set; }
            public String ClientName { get; set; }
            public Guid RepresentativeId { get; set; }
            public String BankName { get; set; }
            public String Note { get; set; }
            public Boolean? IsStockEffect { get; set; }
            public List<string> ItemPrices { get; set; } = new List<string>();
            /// <summary>
            /// Defaults used only when the caller sets nothing. With the defaults, 4 periods of 30
            /// days cover 120 days.
            /// </summary>
            public int DaysPeriodAging { get; set; } = 30;
            public int CountPeriod { get; set; } = 4;
        }
    }
}
