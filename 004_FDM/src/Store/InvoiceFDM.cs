/*
 * Gives callers one entry point for invoice, stock, serial-number, payment-terminal and
 * manufacturing-invoice operations. Nearly every public method passes its arguments to a business
 * (BE) or data-access (DAO) object and returns that object's result unchanged. Most methods create
 * that object fresh for the call; the only one kept in a field is an InvoiceBE that
 * Persist(InvoiceVO) reuses. The nested Search class carries report and list filters, and each
 * search-based method copies the members its target needs into a positional argument list. A few
 * methods add logic of their own: InvoicePost reloads the stored invoice and chooses between
 * posting and unposting, GetTaxByInvoiceKind chooses the tax kind, GetLastInvoice guards against
 * null, and getCustomerBalance works out a balance.
 */
using Data.Services.AI;
using Data.DAO.Revision;
using Data;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.DAO.Store.Manufacturing;
using Data.Search.Store;
using Data.VO.Commons;
using Data.VO.Commons.Excel;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Revision;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Business.Store;
using Business.SaudiRSD;
using Business.Accounts;
using Data.VO.Accounts;
using Data.DAO.Accounts;
using Data.VO.Store.StockTransfer;
using Data.VO.Accounts.Representative;
using Data.VO.HR;
using System.Collections;
using Data.CommonMethods;
using Business.Store.Manufacturing;
using Data.VO.Store.Manufacturing;
using Business.Commons.NgeniusPaymentMachine;
using Data.DAO.School;
using Business.AI.OCR.OCRInventory;
using Data.Services.Inventory;
using System.Data;
using Data.CommonMethods;
using Data.VO.Commons.Excel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Data;
using Data.VO.Store;
using static Data.VO.Store.InvoiceItemMovementVO;
using Data.VO.Settings;
using Data.Search.Store;
using Data.VO.Commons;
using FDM.Store;
using Data.VO.Store.Manufacturing;
using AIFDM = FDM.AI;
using Data.VO.Accounts.Representative;
using static Data.VO.Accounts.VoucherVO;
using Data.VO.Accounts;

namespace FDM.Store
{
    /// <summary>
    /// Besides the nested Search type, the only instance state this class declares is the _be
    /// field, so calls on one instance depend on each other only through that field.
    /// </summary>
    public class InvoiceFDM : FDMBase
    {
        /// <summary>
        /// InvoiceBE instance kept for the life of this object and read only by Persist(InvoiceVO).
        /// Every other InvoiceBE call in this class builds its own instance, so anything Persist
        /// leaves on this instance is not seen by those calls.
        /// </summary>
        Business.Store.InvoiceBE _be = new Business.Store.InvoiceBE();

        /// <summary>
        /// Reads AI settings through a new AISettingDAO on every call; this class caches nothing,
        /// so repeated calls go back to the DAO each time.
        /// </summary>
        public async Task<AISettingVO> GetAISetting()
        {
            return await new AISettingDAO().GetAISetting();
        }

        #region Search
        /// <summary>
        /// Filter bag taken by every Search-based method below. Each method reads only the members
        /// its target needs and ignores the rest. From, To, Code and Branch are read from it but
        /// are not declared here, so they come from BaseFromToSearch.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            /// <summary>
            /// Starts as an empty list so methods can forward it without a null check unless a
            /// caller assigns null. Every collection member of this class is initialized the same
            /// way.
            /// </summary>
            public IList<Guid> ItemIds { get; set; } = new List<Guid>();
            /// <summary>
            /// Passed to GetInvoicesBySearch right after From and To and read by no other method
            /// here.
            /// </summary>
            public bool DueDate { get; set; }
            /// <summary>
            /// Travels with FromTime and ToTime as a group into GetInvoicesBySearch. The two times
            /// are non-nullable, so until set they hold DateTime.MinValue.
            /// </summary>
            public bool UseTime { get; set; }
            public DateTime FromTime { get; set; }
            public DateTime ToTime { get; set; }
            /// <summary>
            /// Integer code range read by GetInvoicesBySearch, GetItemMovementBy and
            /// GetInvoiceItemSubscriptionBy. As plain ints, both default to 0 when the caller
            /// leaves them unset.
            /// </summary>
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public string ItemCode { get; set; }
            public UserVO User { get; set; }

            public IList<Guid> UserIds { get; set; } = new List<Guid>();
            public string SpecialNumber { get; set; }
            public string BookNumber { get; set; }
            public string Document { get; set; }
            /// <summary>
            /// These flags are nullable, so an unset value stays null and is forwarded to
            /// GetInvoicesBySearch as something different from false.
            /// </summary>
            public bool? IsPosted { get; set; }
            public bool? IsPointOfSale { get; set; }
            public bool? IsCashedUp { get; set; }

            public bool? IsRSDPost { get; set; }
            public bool IsManufacturingInvoiceList { get; set; }

            public List<Guid> InvoiceIds { get; set; } = new List<Guid>();
            /// <summary>
            /// List form of the invoice type, next to the single nullable InvoiceType below.
            /// GetInvoicesBySearch receives both. GetItemMovementSummaryBy reads only this list.
            /// GetItemMovementBy and GetInvoiceItemSubscriptionBy read only the single value.
            /// </summary>
            public IList<InvoiceVO.InvoiceTypes> InvoiceTypes { get; set; } = new List<InvoiceVO.InvoiceTypes>();
            public InvoiceVO.PaymentStatuses? PaymentStatus { get; set; }
            public InvoiceVO.AccountTypes AccountType { get; set; }
            public InvoiceVO.MovementFilters MovementFilter { get; set; }
            public InvoiceVO.PaymentStatusReport? PaymentStatus2 { get; set; }
            public InvoiceVO.ReturnInvoiceViews ReturnInvoiceView { get; set; }
            /// <summary>
            /// Nullable. Most methods forward it as is, but GetInvoicesBy(Search) unwraps it with
            /// .Value, so that method throws InvalidOperationException when Kind is null.
            /// </summary>
            public InvoiceVO.Kinds? Kind { get; set; }
            /// <summary>
            /// Non-nullable, and a separate member from the nullable VoucherKind below;
            /// GetInvoicePaymentSummary reads VoucherKind, not this one.
            /// </summary>
            public VoucherVO.VoucherKinds VoucherKinds { get; set; }
            /// <summary>
            /// Defaults to false and is forwarded unchanged by GetInvoicesBy(Search), together with
            /// IsImported and InvoicePropertyId.
            /// </summary>
            public bool IsInvoiceOnHold { get; set; } = false;
            public IList<Guid> InvoicePropertyIDList { get; set; } = new List<Guid>();
            public InvoiceVO.InvoiceTypes? InvoiceType { get; set; }
            public InvoicePropertiesVO InvoiceProperty { get; set; }
            public StockTransferPropertyVO StockTransferProperty { get; set; }
            /// <summary>
            /// Read by GetCostCenterItemSummary together with CustomerIds, CostCenterIdList and
            /// AccountType. CustomerIds is also the customer filter for GetLoyaltyPointList.
            /// </summary>
            public List<Guid> accountIds { get; set; } = new List<Guid>();
            public List<Guid> CustomerIds { get; set; } = new List<Guid>();
            public List<Guid> CostCenterIdList { get; set; } = new List<Guid>();
            public IList<Guid> GroupIds { get; set; } = new List<Guid>();
            public InvoiceItemVO.ItemAnalysisKinds ItemAnalysisKind { get; set; }
            public InvoiceItemVO.ItemCostPriceKinds ItemCostPriceKind { get; set; }
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }
            public VoucherVO.VoucherTypes? VoucherType { get; set; }

            /// <summary>
            /// Non-nullable enum, so it always has a value (the enum's zero value if never set). It
            /// is forwarded to GetItemSerialNumberBySearch.
            /// </summary>
            public ItemSerialNumberVO.Statuses Status { get; set; }
            public OrderVO.Statuses? OrderStatus { get; set; }
            public OrderVO.OrderTypes? OrderType { get; set; }
            /// <summary>
            /// Date-basis selector shared by the three voucher reports: the aging report, the
            /// payment summary and GetInvoiceVouchersReportBy.
            /// </summary>
            public InvoiceVoucherVO.DateSearch DateSearch { get; set; }
            public AccountVO Account { get; set; }
            public Guid? Currency { get; set; }
            public ItemVO Item { get; set; }
            public ItemVO ItemRaw { get; set; }
            public Guid? Store { get; set; }
            public Guid? StoreTo { get; set; }
            public Guid? ItemGroup { get; set; }
            public Guid? StageId { get; set; }
            public Guid? ItemClass { get; set; }
            public Guid? InvoicePropertyId { get; set; }
            public ItemAttributeVO ItemColor { get; set; }
            public ItemAttributeVO ItemSize { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO CustomerSupplier { get; set; }
            public virtual ContactVO ShippingAddress { get; set; }
            public string ClientName { get; set; }
            /// <summary>
            /// Non-nullable, so an unset value reaches GetInvoicesBySearch and
            /// GetInvoiceItemSubscriptionBy as Guid.Empty. GetItemMovementSummaryBy and
            /// GetItemMovementBy read RepresentativeIdList instead, and the aging report reads the
            /// Representative object.
            /// </summary>
            public Guid RepresentativeId { get; set; }
            public string BankName { get; set; }
            public string Note { get; set; }
            public bool? IsStockEffect { get; set; }
            public Boolean IsImported { get; set; }
            /// <summary>
            /// ShowAll defaults to true and is read only by GetItemsForStockAdjustment. The next
            /// two members also default to true.
            /// </summary>
            public bool ShowAll { get; set; } = true;
            public bool NoRepeatingItem { get; set; } = true;
            public bool ItemsAggregating { get; set; } = true;
            /// <summary>
            /// Both flags are read only by GetGeneralInventory, passed just before movementType.
            /// </summary>
            public bool BalanceBefore { get; set; }
            public bool BalanceAfter { get; set; }

            /// <summary>
            /// Price identifiers as strings, read by GetGeneralInventory, GetItemBalanceByStore,
            /// GetGeneralItemUnitsReport and GetItemsForStockAdjustment.
            /// </summary>
            public IList<string> ItemPrices { get; set; } = new List<string>();
            public RepresentativeVO Representative { get; set; }
            public IList<Guid> RepresentativeIdList { get; set; } = new List<Guid>();
            /// <summary>
            /// These two defaults (30 and 4) are read only by GetInvoiceVouchersAgingReportBy. An
            /// aging report built from a fresh Search therefore receives 30 and 4 unless the caller
            /// overrides them.
            /// </summary>
            public int DaysPeriodAging { get; set; } = 30;
            public int CountPeriod { get; set; } = 4;
            public BranchVO ToBranch { get; set; }
            /// <summary>
            /// MovementTypes resolves without qualification through the using static directive for
            /// InvoiceItemMovementVO. This member is passed last to GetGeneralInventory.
            /// </summary>
            public MovementTypes? movementType { get; set; }
        }




        #endregion

        /// <summary>
        /// Reads balances straight from ItemBalanceDAO for the one item id, with no business-layer
        /// step in between.
        /// </summary>
        public async Task<IList<ItemBalanceVO>> GetItemBalancesByItemId(Guid itemId)
        {
            return await new ItemBalanceDAO().GetItemBalancesByItemId(itemId);
        }

        /// <summary>
        /// The invoice date is the only input, so MixMatchBE decides against that date which
        /// policies count as active.
        /// </summary>
        public async Task<IList<MixMatchVO>> GetActiveMixMatchPolicies(DateTime invoiceDate)
        {
            return await new MixMatchBE().GetActivePolicies(invoiceDate);
        }
        /// <summary>
        /// Recycles an invoice through a new InvoiceBE and returns its status string unchanged.
        /// </summary>
        public async Task<string> RemoveToRecycle(InvoiceVO invoice)
        {
            return await new InvoiceBE().RemoveToRecycle(invoice);
        }

        /// <summary>
        /// The voucher overload goes through VoucherFDM rather than a BE, so whatever that class
        /// does before reaching its own layer also applies here.
        /// </summary>
        public async Task<string> RemoveToRecycle(VoucherVO voucher)
        {
            var fdm = new FDM.Accounts.VoucherFDM();
            return await fdm.RemoveToRecycle(voucher);
        }

        /// <summary>
        /// One of four record-navigation calls (first, previous, next, last) that ask InvoiceDAO
        /// for a record relative to the given invoice. Of the four, only GetLastInvoice checks for
        /// a null argument.
        /// </summary>
        public async Task<InvoiceVO> GetNextInvoice(InvoiceVO invoice)
        {
            return await new InvoiceDAO().GetNextInvoice(invoice);
        }

        /// <summary>
        /// Copies the invoice property with this id through InvoicePropertiesBE; the returned
        /// string is the BE's result.
        /// </summary>
        public async Task<string> InvoicePropertyCopy(Guid invoicePropertyId)
        {
            return await new InvoicePropertiesBE().InvoicePropertyCopy(invoicePropertyId);
        }

        /// <summary>
        /// Filters on the date range, the Search's Item and its Note only; every other Search
        /// member is ignored.
        /// </summary>
        public async Task<IList<ItemExpiryDateInVO>> GetItemExpiryDateInList(Search search)
        {
            return await new ItemExpiryDateInDAO().GetItemExpiryDateInList(search.From, search.To, search.Item, search.Note);
        }

        /// <summary>
        /// Loyalty points are filtered by date range, Code, the CustomerIds list and Branch, all
        /// passed positionally to LoyaltyPointBE.
        /// </summary>
        public async Task<IList<LoyaltyPointVO>> GetLoyaltyPointList(Search search)
        {
            return await new LoyaltyPointBE().GetLoyaltyPointList(search.From, search.To, search.Code, search.CustomerIds, search.Branch);
        }

        /// <summary>
        /// Same four filters as GetItemExpiryDateInList (From, To, Item, Note), but read from
        /// ItemExpiryDateOutDAO.
        /// </summary>
        public async Task<IList<ItemExpiryDateOutDetailVO>> GetItemExpiryDateOutDetail(Search search)
        {
            return await new ItemExpiryDateOutDAO().GetItemExpiryDateOutDetail(search.From, search.To, search.Item, search.Note);
        }

        public async Task<InvoiceVO> GetFirstInvoice(InvoiceVO invoice)
        {
            return await new InvoiceDAO().GetFirstInvoice(invoice);
        }

        public async Task<InvoiceVO> GetPreviousInvoice(InvoiceVO invoice)
        {
            return await new InvoiceDAO().GetPreviousInvoice(invoice);
        }

        /// <summary>
        /// A null invoice returns null at once without reaching the database. GetFirstInvoice,
        /// GetPreviousInvoice and GetNextInvoice pass null straight on to InvoiceDAO.
        /// </summary>
        public async Task<InvoiceVO> GetLastInvoice(InvoiceVO invoice)
        {
            if (invoice == null)
            {
                return null;
            }

            return await new InvoiceDAO().GetLastInvoice(invoice);
        }

        /// <summary>
        /// Passes both the single ItemGroup and the GroupIds list, plus the balance flags and
        /// movementType. Twelve arguments go by position, so their order must match the DAO
        /// signature.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetGeneralInventory(Search search)
        {
            return await new InvoiceItemMovementDAO().GetGeneralInventory(search.From, search.To, search.ItemIds, search.Store, search.ItemGroup, search.ItemClass, search.Branch, search.ItemPrices, search.GroupIds, search.BalanceBefore, search.BalanceAfter, search.movementType);
        }

        /// <summary>
        /// The caller's ExcelRecordMessages object goes to the BE, so anything the BE writes into
        /// it is visible to the caller after the await.
        /// </summary>
        public async Task<string> ImportFullInvoice(System.Data.DataTable dataTable, InvoiceVO invoice, ExcelRecordMessages excelRecordMessages)
        {
            return await new InvoiceBE().ImportFullInvoice(dataTable, invoice, excelRecordMessages);
        }

        /// <summary>
        /// Same pattern as ImportFullInvoice: the table, the target StockAdjustment and the
        /// caller's message collector go unchanged to InvoiceBE.
        /// </summary>
        public async Task<string> ImportStockAdjustmentFromExcel(DataTable dataTable, StockAdjustment stockAdjustment, ExcelRecordMessages excelRecordMessages)
        {
            return await new InvoiceBE().ImportStockAdjustmentFromExcel(dataTable, stockAdjustment, excelRecordMessages);
        }

        /// <summary>
        /// Summary by item movement. It takes the InvoiceTypes list, RepresentativeIdList and the
        /// InvoiceProperty object rather than their single-id or single-value counterparts.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemMovementSummaryBy(Search search)
        {
            return await new InvoiceItemMovementBE().GetItemMovementSummaryBy(search.From, search.To, search.ItemIds, search.Store, search.ItemGroup, search.ItemClass, search.Branch, search.Kind, search.UserIds, search.RepresentativeIdList, search.InvoiceProperty, search.GroupIds, search.InvoiceTypes, search.ClientName, search.CustomerSupplier);
        }

        /// <summary>
        /// Imported-invoice lookup filtered by Kind, Code, date range, customer, cost center,
        /// currency and branch; Kind is forwarded as nullable here.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetImportedInvoiceBy(Search search)
        {
            return await new InvoiceBE().GetImportedInvoiceBy(search.Kind, search.Code, search.From, search.To, search.CustomerSupplier, search.CostCenter, search.Currency, search.Branch);
        }

        /// <summary>
        /// Returns LoyaltyPointBE's tuple of one int and two decimals unchanged; this layer neither
        /// names nor reshapes the three values.
        /// </summary>
        public async Task<Tuple<int, decimal, decimal>> GetCustomerLoyaltyPoint_Value(Guid customerId)
        {
            return await new LoyaltyPointBE().GetCustomerLoyaltyPoint_Value(customerId);
        }

        /// <summary>
        /// Unlike GetGeneralInventory, this passes the GroupIds list in the group slot and no
        /// single ItemGroup.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemBalanceByStore(Search search)
        {
            return await new InvoiceItemMovementDAO().GetItemBalanceByStore(search.From, search.To, search.ItemIds, search.Store, search.GroupIds, search.ItemClass, search.Branch, search.Kind, search.ItemPrices);
        }
        /// <summary>
        /// Acts as a toggle on the stored state. An invoice already posted is unposted; otherwise
        /// it is posted. Calling it twice on the same invoice posts and then unposts it.
        /// </summary>
        public async Task<string> InvoicePost(InvoiceVO invoice)
        {
            var be = new InvoiceBE();
            // Only the caller's Id is used. The invoice is reloaded so the decision rests on the
            // stored IsPost, not on edits in the caller's copy. Reassigning the parameter leaves
            // the caller's object untouched.
            invoice = await new InvoiceDAO().GetInvoiceById(invoice.Id);
            if (invoice.IsPost)
            {
                return await InvoiceUnPost(invoice);
            }
            // PostAnyway is set on the reloaded copy before Persist runs with true, the same flag
            // Persist(InvoiceVO) uses.
            invoice.PostAnyway = true;
            return await be.Persist(invoice, true);
        }

        /// <summary>
        /// Always passes the fixed flags false, true, false to InvoiceBE.InvoiceUnPost; callers
        /// cannot choose other values through this method.
        /// </summary>
        public async Task<string> InvoiceUnPost(InvoiceVO invoice)
        {
            return await new InvoiceBE().InvoiceUnPost(invoice, false, true, false);
        }

        /// <summary>
        /// Analysis report. ItemAnalysisKind and ItemCostPriceKind choose the kind of analysis and
        /// cost price, and GroupIds and CostCenter narrow it further.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemAnalysis(Search search)
        {
            return await new InvoiceItemMovementDAO().GetItemAnalysis(search.From, search.To, search.ItemIds, search.Store, search.ItemGroup, search.ItemClass, search.Branch, search.ItemAnalysisKind, search.ItemCostPriceKind, search.GroupIds, search.CostCenter);
        }

        /// <summary>
        /// Looks up invoice items by the id of a return invoice through InvoiceDAO.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoicesFromReturnById(Guid invoiceId)
        {
            return await new InvoiceDAO().GetInvoicesFromReturnById(invoiceId);
        }

        #region InvoiceProperties

        /// <summary>
        /// Property lookup by code through InvoicePropertiesBE. The Guid overload below goes to
        /// InvoicePropertiesDAO instead.
        /// </summary>
        public async Task<IList<InvoicePropertiesVO>> GetBy(string code)
        {
            return await new InvoicePropertiesBE().GetInvoicePropertiesBy(code);
        }

        #endregion



        /// <summary>
        /// Item-units report built from the same group, class, branch and price filters as
        /// GetItemBalanceByStore, without Kind.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetGeneralItemUnitsReport(Search search)
        {
            return await new InvoiceItemMovementBE().GetGeneralItemUnitsReport(search.From, search.To, search.ItemIds, search.Store, search.GroupIds, search.ItemClass, search.Branch, search.ItemPrices);
        }

        /// <summary>
        /// Deletes an invoice property through InvoicePropertiesBE and returns the BE's string
        /// result.
        /// </summary>
        public async Task<string> Delete(InvoicePropertiesVO invoiceProp)
        {
            return await new InvoicePropertiesBE().Delete(invoiceProp);
        }
        /// <summary>
        /// Returns a Task with no value, so a failure in PharmacyRsdBE reaches the caller only as
        /// an exception.
        /// </summary>
        public async Task RSDPost(IList<InvoiceVO> invoices)
        {
            await new PharmacyRsdBE().RSDPost(invoices);
        }
        /// <summary>
        /// Purchase invoices for cost linking, restricted to the date range, one branch and one
        /// item.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetPurchaseInvoicesForCostLink(DateTime fromDate, DateTime toDate, Guid branchId, ItemVO item)
        {
            return await new InvoiceDAO().GetPurchaseInvoicesForCostLink(fromDate, toDate, branchId, item);
        }
        /// <summary>
        /// Costing-sheet items of one invoice, read directly from InvoiceDAO.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetCostingSheetItemsForInvoice(Guid invoiceId)
        {
            return await new InvoiceDAO().GetCostingSheetItemsForInvoice(invoiceId);
        }
        /// <summary>
        /// Builds an unsaved invoice property through InvoicePropertiesBE.
        /// </summary>
        public async Task<InvoicePropertiesVO> GetNew()
        {
            return await new InvoicePropertiesBE().GetNew();
        }

        /// <summary>
        /// Only the upper date bound (To) is passed; From is not read here. ShowAll is passed last.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemsForStockAdjustment(Search search)
        {
            return await new InvoiceItemMovementDAO().GetItemsForStockAdjustment(search.To, search.ItemIds, search.Store, search.GroupIds, search.ItemClass, search.Branch, search.ItemPrices, search.ShowAll);
        }

        /// <summary>
        /// Reads the flag through ItemSettingDAO on every call; GetItemSetting below reads the
        /// whole setting record from the same DAO.
        /// </summary>
        public async Task<bool> IsPharmacyIntegrationEnable()
        {
            return await new ItemSettingDAO().IsPharmacyIntegrationEnable();
        }

        /// <summary>
        /// Order report with eighteen positional filters, ending with OrderType and OrderStatus,
        /// the only Search members used only here.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceOrderReport(Search search)
        {
            return await new InvoiceBE().GetInvoiceOrderReport(search.From, search.To, search.ItemIds, search.Store, search.ItemGroup, search.ItemClass, search.Kind, search.Branch, search.Currency, search.CostCenter, search.ClientName, search.BookNumber, search.Document, search.Note, search.UserIds, search.InvoiceProperty, search.OrderType, search.OrderStatus);
        }

        /// <summary>
        /// Same DAO call as GetInvoicePropertyBy and GetnvoicePropertiesById: all three create an
        /// InvoicePropertiesDAO and call GetBy with the id.
        /// </summary>
        public async Task<Data.VO.Store.InvoicePropertiesVO> GetBy(Guid InvoicePropertiesId)
        {
            var dao = new Data.DAO.Store.InvoicePropertiesDAO();
            return await dao.GetBy(InvoicePropertiesId);
        }
        /// <summary>
        /// Arguments go out in the order edit, print, view, add, but the returned tuple is named
        /// view, add, edit, print. Read the result by name, not by position.
        /// </summary>
        public async Task<(bool IsAllowView, bool IsAllowAdd, bool IsAllowEdit, bool IsAllowPrint)> GetUserMenuPermission(string formID, bool isAllowEdit, bool isAllowPrint, bool isAllowView, bool isAllowAdd)
        {
            return await new Data.DAO.UserAccess.UserMenuDAO().GetUserMenuPermission(formID, isAllowEdit, isAllowPrint, isAllowView, isAllowAdd);
        }

        /// <summary>
        /// Saves an invoice property through InvoicePropertiesBE; the string result is the BE's.
        /// </summary>
        public async Task<string> Persist(InvoicePropertiesVO property)
        {
            return await new InvoicePropertiesBE().Persist(property);
        }

        /// <summary>
        /// Loads an invoice by property id through InvoiceDAO.GetInvoiceByProperty.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceBy(Guid invoicePropertyId)
        {
            return await new InvoiceDAO().GetInvoiceByProperty(invoicePropertyId);
        }

        /// <summary>
        /// The only await in this class with ConfigureAwait(false): execution after the await need
        /// not return to the caller's synchronization context. Nothing runs here after it except
        /// the return.
        /// </summary>
        public async Task<InvoiceVO> GetNewInvoice(InvoicePropertiesVO invoiceProperty)
        {
            return await new InvoiceBE().GetNewInvoice(invoiceProperty).ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the whole report list to InvoiceBE for adjustment and returns the BE's string.
        /// </summary>
        public async Task<string> invoicesAdjustment(IList<InvoiceVoucherReportVO> list)
        {
            return await new InvoiceBE().invoicesAdjustment(list);
        }

        /// <summary>
        /// Returns the items that InvoiceBE inserts as opening balance for the invoice.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> InsertItemsIntoInvoiceItemOpeningBalance(InvoiceVO invoice)
        {
            return await new InvoiceBE().InsertItemsIntoInvoiceItemOpeningBalance(invoice);
        }

        /// <summary>
        /// The only method that uses the shared _be field. It persists with the flag true, which is
        /// also what InvoicePost passes after setting PostAnyway.
        /// </summary>
        public async Task<string> Persist(InvoiceVO invoice)
        {
            return await _be.Persist(invoice, true);
        }

        /// <summary>
        /// Writes the movement list to outputFile. The date and the store and branch codes go to
        /// InvoiceBE, which does the writing.
        /// </summary>
        public async Task ExportToExcel(string outputFile, IList<InvoiceItemMovementVO> list, DateTime toDate, string storeCode, string branchCode)
        {
            await new InvoiceBE().ExportToExcel(outputFile, list, toDate, storeCode, branchCode);
        }

        /// <summary>
        /// Invoices by code string, read directly from InvoiceDAO.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBy(string code)
        {
            return await new InvoiceDAO().GetInvoicesBy(code);
        }

        /// <summary>
        /// Thirty-four positional arguments, many of them bool? or Guid, so swapping two of the
        /// same type still compiles. Keep this list in step with InvoiceDAO.GetInvoicesBySearch.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBySearch(Search search)
        {
            return await new InvoiceDAO().GetInvoicesBySearch(search.From, search.To, search.DueDate, search.ItemIds, search.Store, search.ItemGroup, search.ItemClass, search.Kind, search.Branch, search.Currency, search.CostCenterIdList, search.ClientName, search.BookNumber, search.Document, search.Note, search.UserIds, search.InvoicePropertyIDList, search.IsPosted, search.InvoiceType, search.IsPointOfSale, search.IsCashedUp, search.IsStockEffect, search.RepresentativeId, search.ShippingAddress, search.UseTime, search.FromTime, search.ToTime, search.InvoiceTypes, search.IsRSDPost, search.IsManufacturingInvoiceList, search.FromCode, search.ToCode, search.ItemCode, search.CustomerSupplier);
        }

        /// <summary>
        /// search.Kind.Value throws InvalidOperationException when Kind is null, so callers must
        /// set Kind before calling this overload.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesBy(Search search)
        {
            return await new InvoiceDAO().GetInvoicesBy(search.Kind.Value, search.IsImported, search.From, search.To, search.CustomerSupplier, search.Code, search.IsInvoiceOnHold, search.InvoicePropertyId, search.Branch, search.ItemCode);
        }

        /// <summary>
        /// Both branches ask TaxDAO with an empty code filter; only the tax kind differs.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxByInvoiceKind(InvoiceVO.Kinds kind)
        {
            var be = new TaxDAO();

            // Only Kinds.Sale gets sale taxes; every other kind falls through to purchase taxes.
            if (kind == InvoiceVO.Kinds.Sale)
            {
                return await be.GetTaxsBy("", TaxVO.TaxKinds.SaleTax);
            }
            return await be.GetTaxsBy("", TaxVO.TaxKinds.PurchaseTax);
        }

        /// <summary>
        /// ItemBE builds the balance notification text for the item and invoice kind.
        /// </summary>
        public async Task<string> GetItemBalanceNotification(InvoiceItemVO invoiceItem, InvoiceVO.Kinds invoiceKind)
        {
            return await new ItemBE().GetItemBalanceNotification(invoiceItem, invoiceKind);
        }

        /// <summary>
        /// The aging report is the only reader of DaysPeriodAging, CountPeriod and the
        /// Representative object.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersAgingReportBy(Search search)
        {
            return await new InvoiceVoucherBE().GetInvoiceVouchersAgingReportBy(search.DateSearch, search.From, search.To, search.Kind, search.Branch, search.Currency, search.CostCenter, search.ClientName, search.BookNumber, search.Document, search.Note, search.PaymentStatus, search.DaysPeriodAging, search.CountPeriod, search.Representative);
        }

        /// <summary>
        /// Cost-center item summary by account, cost-center, item and customer id lists, plus
        /// branch and AccountType.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetCostCenterItemSummary(Search search)
        {
            return await new InvoiceBE().GetCostCenterItemSummary(search.From, search.To, search.accountIds, search.CostCenterIdList, search.ItemIds, search.CustomerIds, search.Branch, search.AccountType);
        }

        /// <summary>
        /// Payment summary. PaymentStatus and PaymentStatus2 are both passed, along with
        /// ReturnInvoiceView and the nullable VoucherKind.
        /// </summary>
        public async Task<IList<InvoiceVoucherReportVO>> GetInvoicePaymentSummary(Search search)
        {
            return await new InvoiceVoucherBE().GetInvoicePaymentSummary(search.DateSearch, search.From, search.To, search.Kind, search.Branch, search.Currency, search.CostCenter, search.ClientName, search.BookNumber, search.Document, search.Note, search.PaymentStatus, search.PaymentStatus2, search.UserIds, search.ReturnInvoiceView, search.CustomerSupplier, search.VoucherKind);
        }

        /// <summary>
        /// Default property for a kind, with a separate default for point of sale;
        /// GetInvoicePropertyDefaultId returns just the id.
        /// </summary>
        public async Task<InvoicePropertiesVO> GetDefaultInvoiceProperty(InvoiceVO.Kinds Kind, bool isPointOfSale)
        {
            return await new InvoicePropertiesDAO().GetInvoicePropertyDefault(Kind, isPointOfSale);
        }

        /// <summary>
        /// Same DAO call as GetBy(Guid) above.
        /// </summary>
        public async Task<InvoicePropertiesVO> GetInvoicePropertyBy(Guid propertyId)
        {
            var bo = new InvoicePropertiesDAO();
            return await bo.GetBy(propertyId);
        }

        /// <summary>
        /// Default POS touch property built by InvoicePropertiesBE.
        /// </summary>
        public async Task<InvoicePropertiesVO> GetDefaultPOSTouchProperty()
        {
            return await new InvoicePropertiesBE().GetDefaultPOSTouchProperty();
        }

        /// <summary>
        /// Clones one stock-adjustment movement through InvoiceBE.
        /// </summary>
        public async Task<InvoiceItemMovementVO> CloneStockAdjustment(InvoiceItemMovementVO invoiceItemMovement)
        {
            return await new InvoiceBE().CloneStockAdjustment(invoiceItemMovement);
        }

        /// <summary>
        /// Reads Code and the InvoiceIds list; GetInvoiceItemsForReturn sends the same two values
        /// to a different BE method.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItem(Search search)
        {
            return await new InvoiceBE().GetInvoiceItem(search.Code, search.InvoiceIds);
        }

        /// <summary>
        /// Same inputs as GetInvoiceItem, but the BE selects the items for a return.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItemsForReturn(Search search)
        {
            return await new InvoiceBE().GetInvoiceItemsForReturn(search.Code, search.InvoiceIds);
        }

        /// <summary>
        /// Item movement query with twenty-one positional filters, including ItemColor, ItemSize
        /// and MovementFilter.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetItemMovementBy(Search search)
        {
            return await new InvoiceItemMovementBE().GetItemMovementBy(search.From, search.To, search.Kind, search.InvoiceType, search.FromCode, search.ToCode, search.Item, search.BookNumber, search.Code, search.ItemColor, search.ItemSize, search.Store, search.RepresentativeIdList, search.InvoiceProperty, search.ClientName, search.UserIds, search.Branch, search.GroupIds, search.CustomerSupplier, search.CostCenter, search.MovementFilter);
        }

        /// <summary>
        /// Starts like GetItemMovementBy, but takes the single RepresentativeId instead of the list
        /// and reads from InvoiceItemSubscriptionDAO.
        /// </summary>
        public async Task<IList<InvoiceItemMovementVO>> GetInvoiceItemSubscriptionBy(Search search)
        {
            return await new InvoiceItemSubscriptionDAO().GetInvoiceItemSubscriptionBy(search.From, search.To, search.Kind, search.InvoiceType, search.FromCode, search.ToCode, search.Item, search.BookNumber, search.Code, search.ItemColor, search.ItemSize, search.Store, search.RepresentativeId, search.CustomerSupplier, search.InvoiceProperty);
        }

        /// <summary>
        /// Deletes one invoice item through InvoiceDAO.DeleteAsync and returns its string result.
        /// </summary>
        public async Task<string> DeleteInvoiceItem(InvoiceItemVO invoiceItem)
        {
            var dao = new InvoiceDAO();
            return await dao.DeleteAsync(invoiceItem); ;
        }

        /// <summary>
        /// The list and count variants take the same kind, item id and store, so the two queries
        /// match.
        /// </summary>
        public async Task<IList<ItemAttributeVO>> GetItemAttributeInnerPurchased(ItemAttributeVO.Kinds kind, Guid itemId, StoreVO store)
        {
            return await new ItemAttributeDAO().GetItemAttributeInnerPurchased(kind, itemId, store);
        }

        public async Task<long> GetItemAttributeInnerPurchased_Count(ItemAttributeVO.Kinds kind, Guid itemId, StoreVO store)
        {
            return await new ItemAttributeDAO().GetItemAttributeInnerPurchased_Count(kind, itemId, store);
        }

        /// <summary>
        /// Overload by invoice id plus item ids; the overload below takes invoice-item ids only.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> getInvoiceItemsBy(Guid invoiceId, IList<Guid> itemIds)
        {
            return await new Data.DAO.Store.InvoiceDAO().GetInvoiceItems(invoiceId, itemIds);
        }

        /// <summary>
        /// The list is passed by ref, so InvoiceBE may replace the caller's list reference itself,
        /// not only change its contents.
        /// </summary>
        public void AggregatingStockAdjustment(ref IList<InvoiceItemMovementVO> list)
        {
            new InvoiceBE().AggregatingStockAdjustment(ref list);
        }

        /// <summary>
        /// Loads invoice items by their own ids, with no invoice id.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> getInvoiceItemsBy(List<Guid> invoiceItemIds)
        {
            return await new Data.DAO.Store.InvoiceDAO().GetInvoiceItemsBy(invoiceItemIds);
        }

        /// <summary>
        /// Builds an invoice for the stock adjustment from the movement list, on the given date and
        /// branch.
        /// </summary>
        public async Task<string> GenerateInvoiceForStockAdjustment(IList<InvoiceItemMovementVO> list, DateTime invoiceDate, BranchVO branch)
        {
            return await new InvoiceBE().GenerateInvoiceForStockAdjustment(list, invoiceDate, branch);
        }

        /// <summary>
        /// Synchronous. InvoiceBE evaluates the formula against total with maxDiscount as the cap
        /// argument.
        /// </summary>
        public decimal GetDiscount(string formula, decimal total, decimal maxDiscount)
        {
            return new InvoiceBE().GetDiscount(formula, total, maxDiscount);
        }
       
        /// <summary>
        /// Voucher report using the date basis, the usual header filters and PaymentStatus.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersReportBy(Search search)
        {
            return await new InvoiceVoucherBE().GetInvoiceVouchersReportBy(search.DateSearch, search.From, search.To, search.Kind, search.Branch, search.Currency, search.CostCenter, search.ClientName, search.BookNumber, search.Document, search.Note, search.PaymentStatus);
        }

        /// <summary>
        /// Serial lookup by text plus a list of serial-number ids, through ItemSerialNumberDAO.
        /// </summary>
        public async Task<ItemSerialNumberVO> GetSerialNumber(string serialNumber, List<Guid> serialNumberIds)
        {
            return await new ItemSerialNumberDAO().GetSerialNumber(serialNumber, serialNumberIds);
        }

        /// <summary>
        /// Synchronous conversion done by ItemSerialNumberBE from the focused item and the in and
        /// out serial lists.
        /// </summary>
        public IList<ItemSerialNumberVO> ConvertSerialNumbersForSale(InvoiceItemVO focusedInvoiceItem, IList<ItemSerialNumberVO> itemSerialNumbers, IList<ItemSerialNumberVO> itemSerialNumbersOut)
        {
            return new ItemSerialNumberBE().ConvertSerialNumbersForSale(focusedInvoiceItem, itemSerialNumbers, itemSerialNumbersOut);
        }

        /// <summary>
        /// Returns object as given by ItemAttributeDAO; callers must cast the result themselves.
        /// </summary>
        public object GetItemSerialNumberInAttribute(ItemAttributeVO.Kinds kind, Guid itemId, Guid storeId, string serialNo)
        {
            return new ItemAttributeDAO().GetItemSerialNumberInAttribute(kind, itemId, storeId, serialNo);
        }

        /// <summary>
        /// Serial-number search; Status is always sent because it is non-nullable.
        /// </summary>
        public async Task<IList<ItemSerialNumberVO>> GetItemSerialNumberBySearch(Search search)
        {
            return await new ItemSerialNumberBE().GetItemSerialNumberBySearch(search.From, search.To, search.Kind, search.ItemIds, search.ClientName, search.Note, search.UserIds,search.Status);
        }

        /// <summary>
        /// Item lookup by serial text through ItemSerialNumberDAO.
        /// </summary>
        public async Task<ItemVO> GetItemBySerialNumber(string code)
        {
            return await new ItemSerialNumberDAO().GetItemSerialNumberBySerailNumber(code);
        }

        /// <summary>
        /// Returns the serial record itself rather than its item.
        /// </summary>
        public async Task<ItemSerialNumberVO> GetItemSerialNumber(string code)
        {
            return await new ItemSerialNumberDAO().GetItemSerialNumber(code);
        }

        /// <summary>
        /// Vouchers linked to one invoice, through InvoiceVoucherBE.
        /// </summary>
        public async Task<IList<InvoiceVoucherVO>> GetInvoiceVouchersBy(Guid invoiceId)
        {
            return await new InvoiceVoucherBE().GetInvoiceVouchersBy(invoiceId);
        }
        /// <summary>
        /// Returns nothing, so the outcome reaches the caller only through an exception or through
        /// changes CustomerSupplierBE makes to the passed object.
        /// </summary>
        public void CheckCustomerExistence(CustomerSupplierVO customerSupplier)
        {
            new CustomerSupplierBE().CheckCustomerExistence(customerSupplier);
        }
        /// <summary>
        /// Passes the customer to CustomerSupplierDAO.UnProxy and returns the object it yields.
        /// </summary>
        public async Task<CustomerSupplierVO> UnProxy(CustomerSupplierVO parent)
        {
            return await new CustomerSupplierDAO().UnProxy(parent);
        }

        /// <summary>
        /// Group lookup with an empty code, the flag true, no filter and the invoice's item groups.
        /// GetItemListByCode below uses the same ItemBE.GetBy with Guid.Empty, the code text and
        /// false.
        /// </summary>
        public async Task<IList<ItemVO>> GetitemsByGroup(Guid groupId, IList<InvoiceItemGroupVO> invoiceItemGroups)
        {
            return await new ItemBE().GetBy(groupId, "", true, ItemVO.Filters.None, invoiceItemGroups);
        }
        /// <summary>
        /// Revisions of the invoice with this id, read from InvoiceDAO.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetRevisions(Guid id)
        {
            return await new InvoiceDAO().GetRevisions(id);
        }
        /// <summary>
        /// Loads the invoice state recorded in one revision through RevisionDAO.
        /// </summary>
        public async Task<InvoiceVO> GetInvoiceRevision(RevisionVO revision)
        {
            RevisionDAO dao = new RevisionDAO();
            return await dao.GetInvoiceRevision(revision);
        }
        /// <summary>
        /// Excel rows go into the given invoice, using the given store.
        /// </summary>
        public async Task<string> ImportFromExcel(InvoiceVO invoice, DataTable list, StoreVO store)
        {
            return await new InvoiceBE().ImportFromExcel(invoice, list, store);
        }
        /// <summary>
        /// Store by id through StoreDAO.GetBy.
        /// </summary>
        public async Task<StoreVO> GetStoreById(Guid id)
        {
            var by = new StoreDAO();
            return await by.GetBy(id);
        }
        /// <summary>
        /// conversionRate defaults to 1 when the caller omits it; it goes with the item and
        /// optional date to ItemExpiryDateInDAO.
        /// </summary>
        public async Task<IList<ItemExpiryDateInVO>> GetItemExpiryDate(Guid itemId, DateTime? expiryDateIn, decimal conversionRate = 1)
        {
            return await new ItemExpiryDateInDAO().GetItemExpiryDate(itemId, expiryDateIn, conversionRate);
        }
        /// <summary>
        /// The overloads differ only by parameter: a default-only flag here, an item code below.
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQRBy(bool isDefaultOnly)
        {
            return await new ItemDAO().GetItemQRBy(isDefaultOnly);
        }
        public async Task<IList<ItemQRVO>> GetItemQRBy(string itemCode)
        {
            return await new ItemDAO().GetItemQRBy(itemCode);
        }

        /// <summary>
        /// Always searches stores of kind StoreVO.Kinds.Store with the given code.
        /// </summary>
        public async Task<StoreVO> GetStoreBy(string code)
        {
            var dao = new StoreDAO();
            return await dao.GetByCode(StoreVO.Kinds.Store, code);
        }

        /// <summary>
        /// The DAO takes code first and kind second, the reverse of this method's parameters.
        /// </summary>
        public async Task<CostCenterVO> GetCostCenterBy(CostCenterVO.ObjectKinds kind, string costCenterCode)
        {
            var dao = new CostCenterDAO();
            return await dao.GetCostCenterByCode(costCenterCode, kind);
        }

        /// <summary>
        /// Attribute by code and kind through ItemAttributeDAO.
        /// </summary>
        public async Task<ItemAttributeVO> GetItemAttributeBy(string code, ItemAttributeVO.Kinds kind)
        {
            var bo = new ItemAttributeDAO();
            return await bo.GetByCode(code, kind);
        }
        /// <summary>
        /// Sets the customer account on the invoice's vouchers through InvoiceBE.
        /// </summary>
        public async Task<string> InvoiceVouchers_SetCustomerAccount(InvoiceVO invoice)
        {
            return await new InvoiceBE().InvoiceVouchers_SetCustomerAccount(invoice);
        }
        /// <summary>
        /// Expiry-in record for an exact date and item.
        /// </summary>
        public async Task<ItemExpiryDateInVO> GetItemExpiryDateBy(DateTime expiryDateIn, Guid itemId)
        {
            return await new ItemExpiryDateInDAO().GetItemExpiryDateBy(expiryDateIn, itemId);
        }
        /// <summary>
        /// Passes back InvoiceBE's bool result unchanged.
        /// </summary>
        public async Task<bool> Lock(InvoiceVO invoice)
        {
            return await new InvoiceBE().Lock(invoice);
        }
        /// <summary>
        /// Property types for one property id through InvoicePropertiesDAO.
        /// </summary>
        public async Task<IList<InvoicePropertyTypeVO>> getInvoicePropertyType(Guid invoicePropertyId)
        {
            return await new Data.DAO.Store.InvoicePropertiesDAO().getInvoicePropertyType(invoicePropertyId);
        }
        /// <summary>
        /// Synchronous message text from InvoiceBE for an item that has no expiry feature.
        /// </summary>
        public string GetItemHasNoExpiryFeatureMessage(ItemVO item)
        {
            return new InvoiceBE().GetItemHasNoExpiryFeatureMessage(item);
        }
        /// <summary>
        /// Order items filtered by order id and item ids through OrderDAO.
        /// </summary>
        public async Task<IList<OrderItemVO>> getOrderItemsBy(Guid orderId, IList<Guid> orderItemIds)
        {
            return await new Data.DAO.Store.OrderDAO().GetOrderItems(orderId, orderItemIds);
        }
        /// <summary>
        /// Returns a string from InvoiceDAO. GetCustomerSupplierByPhone below returns the full
        /// record from CustomerSupplierDAO.
        /// </summary>
        public async Task<string> GetClientByPhone(string clientPhone)
        {
            return await new InvoiceDAO().GetClientByPhone(clientPhone);
        }
        public async Task<CustomerSupplierVO> GetCustomerSupplierByPhone(string clientPhone)
        {
            return await new CustomerSupplierDAO().GetCustomerSupplierByPhone(clientPhone);
        }
        /// <summary>
        /// Forwards to InvoiceBE.GetItemReturnMessage and returns its text.
        /// </summary>
        public string ItemReturn(ItemVO item, string code)
        {
            return new InvoiceBE().GetItemReturnMessage(item, code);
        }
        /// <summary>
        /// Cloning is done by InvoiceBE.
        /// </summary>
        public InvoiceItemVO invoiceItemClone(InvoiceItemVO invoiceItem)
        {
            return new InvoiceBE().invoiceItemClone(invoiceItem);
        }
        /// <summary>
        /// Price for the customer, item and cost center, read through GradeFeeDAO.
        /// </summary>
        public async Task<decimal> getItemPriceFromPricePlan(CustomerSupplierVO customer, ItemVO item, CostCenterVO costCenter)
        {
            return await new GradeFeeDAO().getItemPriceFromPricePlan(customer, item, costCenter);
        }
        /// <summary>
        /// Serial numbers from the table are applied to the given invoice items; messages are
        /// collected in the caller's object.
        /// </summary>
        public async Task<string> ImportSerialNumbersFromExcel(DataTable dataTable, IList<InvoiceItemVO> invoiceItemList, ExcelRecordMessages excelRecordMessages)
        {
            return await new InvoiceBE().ImportSerialNumbersFromExcel(dataTable, invoiceItemList, excelRecordMessages);
        }
        /// <summary>
        /// Balance is credit minus debit. Both start at 0, so any total the DAO does not set counts
        /// as 0.
        /// </summary>
        public async Task<decimal> getCustomerBalance(CustomerSupplierVO customerSupplier)
        {
            decimal sum = 0;
            decimal accountDebit = 0;
            decimal accountCredit = 0;
            new TeacherDAO().GetCustomerSupplyAccountBalance(customerSupplier, ref accountDebit, ref accountCredit);
            // Example: debit 150 and credit 100 give -50; debit 0 and credit 40 give 40.
            sum = accountCredit - accountDebit;
            return sum;
        }
        /// <summary>
        /// invoice is passed on by ref, so the BE may replace the caller's invoice reference; the
        /// ArrayList comes back unchanged.
        /// </summary>
        public ArrayList CardPaymentVerifone(ref InvoiceVO invoice, PaymentMachine paymentMachine)
        {
            return new InvoiceBE().VerifonePayment(ref invoice, paymentMachine);
        }
        /// <summary>
        /// Applies the terminal settings through a new InvoiceBE and returns nothing.
        /// </summary>
        public void setVeriPhoneSetting(PaymentMachine paymentMachine)
        {
            new InvoiceBE().setVeriPhoneSetting(paymentMachine);
        }
        /// <summary>
        /// Voucher for the invoice id, through VoucherBE.
        /// </summary>
        public async Task<VoucherVO> GetVoucher_For_InvoiceBy(Guid id)
        {
            return await new VoucherBE().GetVoucher_For_InvoiceBy(id);
        }

        /// <summary>
        /// itemPrice is ref: its current value goes in and the caller's variable receives whatever
        /// InvoiceBE writes.
        /// </summary>
        public void getItemPriceByTotalInput(decimal total, decimal taxPercentage, decimal quantity, ref decimal itemPrice)
        {
            new InvoiceBE().getItemPriceByTotalInput(total, taxPercentage, quantity, ref itemPrice);
        }
        /// <summary>
        /// Counterpart of the previous method for quantity, again through a ref argument.
        /// </summary>
        public void getQuantityByTotalInput(decimal total, decimal taxPercentage, decimal itemPrice, ref decimal quantity)
        {
            new InvoiceBE().getQuantityByTotalInput(total, taxPercentage, itemPrice, ref quantity);
        }

        /// <summary>
        /// Items for a list of ids through ItemDAO.GetBy.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy(IList<Guid> ids)
        {
            return await new ItemDAO().GetBy(ids);
        }
        /// <summary>
        /// Returns stores from StoreBE for the discount item.
        /// </summary>
        public async Task<IList<StoreVO>> GetItemGroupsBy(DiscountVO discountItem)
        {
            return await new StoreBE().GetItemGroupsBy(discountItem);
        }

        /// <summary>
        /// The property parameter may be omitted; null is then passed on to ManufacturingInvoiceBE.
        /// </summary>
        public async Task<ManufacturingInvoiceVO> GetNew_ManufacturingInvoice(ManufacturingPropertyVO manufacturingProperty = null)
        {
            return await new ManufacturingInvoiceBE().GetNew_ManufacturingInvoice(manufacturingProperty);
        }
        /// <summary>
        /// Saves through ManufacturingInvoiceBE and returns its string result.
        /// </summary>
        public async Task<string> Persist(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceBE().Persist(manufacturingInvoice);
        }
        /// <summary>
        /// Deletion through the same BE.
        /// </summary>
        public async Task<string> DeleteManufacturingInvoice(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceBE().Delete(manufacturingInvoice);
        }
        /// <summary>
        /// First, next, previous and last go to ManufacturingInvoiceDAO without the null guard
        /// GetLastInvoice has.
        /// </summary>
        public async Task<ManufacturingInvoiceVO> GetFirst(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceDAO().GetFirst(manufacturingInvoice);
        }
        public async Task<ManufacturingInvoiceVO> GetNext(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceDAO().GetNext(manufacturingInvoice);
        }
        public async Task<ManufacturingInvoiceVO> GetPrevious(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceDAO().GetPrevious(manufacturingInvoice);
        }
        public async Task<ManufacturingInvoiceVO> GetLast(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceDAO().GetLast(manufacturingInvoice);
        }
        /// <summary>
        /// invoice is passed by ref into the terminal's Pay, so the reference the caller holds may
        /// be replaced.
        /// </summary>
        public ArrayList CardPayment_NgeniusTerminal(ref InvoiceVO invoice, PaymentMachine paymentMachine)
        {
            return new NgeniusTerminal().Pay(ref invoice, paymentMachine);
        }
        /// <summary>
        /// Report text from a new terminal object for the given machine.
        /// </summary>
        public string NgeniusTerminal_PrintReport(PaymentMachine paymentMachine)
        {
            return new NgeniusTerminal().PrintReport(paymentMachine);
        }
        /// <summary>
        /// Synchronous percentage calculation in InvoiceBE from the item and the invoice.
        /// </summary>
        public decimal SalePricePercentageCalculate(ItemVO item, InvoiceVO invoice)
        {
            return new InvoiceBE().SalePricePercentageCalculate(item, invoice);
        }
        /// <summary>
        /// This and the next four methods take only a date range and return InvoiceBE's result
        /// unchanged.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesByKindAndInvoiceDate(DateTime fromdate, DateTime todate)
        {
            return await new InvoiceBE().GetInvoicesByKindAndInvoiceDate(fromdate, todate);
        }
        public async Task<ArrayList> GetInvoiceTypeByKinds(DateTime fromdate, DateTime todate)
        {
            return await new InvoiceBE().GetInvoiceTypeByKinds(fromdate, todate);
        }
        public async Task<ArrayList> GetInvoiceskindsByPaymentStatus(DateTime fromdate, DateTime todate)
        {
            return await new InvoiceBE().GetInvoiceskindsByPaymentStatus(fromdate, todate);
        }
        public async Task<ArrayList> GetInvoiceskindsByConvertStatus(DateTime fromdate, DateTime todate)
        {
            return await new InvoiceBE().GetInvoiceskindsByConvertStatus(fromdate, todate);
        }

        public async Task<ArrayList> GetInventoryBy(DateTime fromdate, DateTime todate)
        {
            return await new InvoiceBE().GetInventoryBy(fromdate, todate);
        }
        /// <summary>
        /// Same DAO call as GetBy(Guid) and GetInvoicePropertyBy.
        /// </summary>
        public async Task<InvoicePropertiesVO> GetnvoicePropertiesById(Guid id)
        {
            return await new InvoicePropertiesDAO().GetBy(id);
        }
        /// <summary>
        /// Synchronous export; returns InvoiceBE's string.
        /// </summary>
        public string ExportInvoiceItemsToExcel(string selectedFolderPath, InvoiceVO invoice)
        {
            return new InvoiceBE().ExportInvoiceItemsToExcel(selectedFolderPath, invoice);
        }
        /// <summary>
        /// Returns nothing; the check happens inside InvoiceBE.
        /// </summary>
        public void CheckInvoiceTypesByProperty(bool DoesNotExist, InvoiceVO.InvoiceTypes type)
        {
            new InvoiceBE().CheckInvoiceTypesByProperty(DoesNotExist, type);
        }
        /// <summary>
        /// Filters by the given parent id and code; an empty parent id and empty code return the
        /// same list as the parameterless overload.
        /// </summary>
        public async Task<IList<RepresentativeVO>> GetRepresentativeList(Guid parentId, string code)
        {
            return await new Business.Accounts.Representative.RepresentativeBE().GetBy(parentId, code, RepresentativeVO.Kinds.Representative);
        }
        /// <summary>
        /// invoice is passed to the BE without ref, so the BE cannot replace the caller's reference
        /// through this call; it can only change the object's members.
        /// </summary>
        public void CheckPaymentAmount(ref InvoiceVO invoice, decimal PaymentAmount)
        {
            new InvoiceBE().CheckPaymentAmount(invoice, PaymentAmount);
        }
        /// <summary>
        /// New installment built from the existing list and the invoice.
        /// </summary>
        public async Task<InstallmentVO> GetNewInstallment(IList<InstallmentVO> installmentList, InvoiceVO invoice)
        {
            return await new InvoiceBE().GetNewInstallment(installmentList, invoice);
        }
        /// <summary>
        /// Manufacturing invoice by code text within one property.
        /// </summary>
        public async Task<ManufacturingInvoiceVO> GetByCode(string text, Guid propertyId)
        {
            return await new ManufacturingInvoiceDAO().GetByCode(text, propertyId);
        }
        /// <summary>
        /// Manufacturing invoice by id.
        /// </summary>
        public async Task<ManufacturingInvoiceVO> GetManufacturingInvoiceById(Guid manufacturingInvoiceId)
        {
            return await new ManufacturingInvoiceDAO().GetManufacturingInvoiceBy(manufacturingInvoiceId);
        }
        /// <summary>
        /// Stores available for a property, from InvoiceBE.
        /// </summary>
        public async Task<IList<StoreVO>> GetStoreListBy(InvoicePropertiesVO invoiceProperty)
        {
            return await new InvoiceBE().GetStoreListBy(invoiceProperty);
        }
        /// <summary>
        /// invoiceItem is passed by ref, so the BE may swap the caller's item reference.
        /// </summary>
        public void CheckItemQuantity(ref InvoiceItemVO invoiceItem)
        {
            new InvoiceBE().CheckItemQuantity(ref invoiceItem);
        }
        /// <summary>
        /// maxResults goes to InvoiceBE as the limit on the number of returned prices.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetLatestSalePrice(Guid itemId, Guid customerSupplierId, int maxResults)
        {
            return await new InvoiceBE().GetLatestSalePrice(itemId, customerSupplierId, maxResults);
        }
        /// <summary>
        /// Returns the store chosen by InvoiceBE from the invoice and the current main store.
        /// </summary>
        public async Task<StoreVO> UpdateMainStoreAsync(InvoiceVO invoice, StoreVO mainStore)
        {
            return await new InvoiceBE().UpdateMainStoreAsync(invoice, mainStore);
        }

        /// <summary>
        /// Submits by invoice id and returns InvoiceBE's status string.
        /// </summary>
        public async Task<string> TaxSubmission(Guid invoiceId)
        {
            return await new InvoiceBE().TaxSubmission(invoiceId);
        }
        /// <summary>
        /// A separate ItemDAO method from GetItemQRBy(string), although both take an item code.
        /// </summary>
        public async Task<IList<ItemQRVO>> GetItemQRListBy(string itemCode)
        {
            return await new ItemDAO().GetItemQRListBy(itemCode);
        }

        /// <summary>
        /// Whole item-setting record from ItemSettingDAO.
        /// </summary>
        public async Task<ItemSettingVO> GetItemSetting()
        {
            return await new ItemSettingDAO().GetItemSetting();
        }
        /// <summary>
        /// The BE call is synchronous; its list is returned inside a completed task.
        /// </summary>
        public async Task<IList<InvoicePropertyPaymentTypeVO>> GetAllInvoicePropertyPaymentTypeListBy(InvoicePropertiesVO property)
        {
            return new InvoicePropertiesBE().GetAllInvoicePropertyPaymentTypeListBy(property);
        }
        /// <summary>
        /// ref invoice is forwarded as ref, so the BE may replace it.
        /// </summary>
        public void ApplyCustomerTax(ref InvoiceVO invoice)
        {
            new InvoiceBE().ApplyCustomerTax(ref invoice);
        }
        /// <summary>
        /// Tuple of the account and a string, returned as AccountBE gives it.
        /// </summary>
        public async Task<(AccountVO, string)> GetAccountBy(AppBaseEntity appBaseEntity)
        {
            return await new AccountBE().GetAccountBy(appBaseEntity);
        }
        /// <summary>
        /// Each shelf query here goes to a new ShelfBE with the item and store.
        /// </summary>
        public async Task<decimal> GetItemShelfQuantityBalanceBy(ItemVO item, StoreVO store)
        {
            return await new ShelfBE().GetItemShelfQuantityBalanceBy(item, store);
        }
        public async Task<decimal> GetTotalShelfQuantityBy(ItemVO item, StoreVO store)
        {
            return await new ShelfBE().GetTotalShelfQuantityBy(item, store);
        }
        /// <summary>
        /// Builds a shelf transaction for the quantity without saving it here.
        /// </summary>
        public async Task<ShelfTransactionVO> InitializeShelfTransaction(ItemVO item, StoreVO store, decimal quantity)
        {
            return await new ShelfBE().InitializeShelfTransaction(item, store, quantity);
        }
        public async Task<long> GetShelfCountBy(ItemVO item, StoreVO store)
        {
            return await new ShelfBE().GetShelfCountBy(item, store);
        }

        public async Task<IList<RepresentativeVO>> GetRepresentativeList()
        {
            return await new Business.Accounts.Representative.RepresentativeBE().GetBy(Guid.Empty, "", RepresentativeVO.Kinds.Representative);
        }

        /// <summary>
        /// Inserts the item at rowIndex, using the main store and secondary unit supplied.
        /// </summary>
        public async Task QuickInsertItem(InvoiceVO invoice, int rowIndex, ItemVO item, StoreVO mainStore, ItemAttributeVO secondaryUnit)
        {
            await new InvoiceBE().QuickInsertItem(invoice, rowIndex, item, mainStore, secondaryUnit);
        }
        /// <summary>
        /// Returns only the default property's id, for the kind and point-of-sale flag.
        /// </summary>
        public async Task<Guid> GetInvoicePropertyDefaultId(InvoiceVO.Kinds invoiceKind, bool isPointOfSale)
        {
            return await new InvoicePropertiesDAO().GetInvoicePropertyDefaultId(invoiceKind, isPointOfSale);
        }

        /// <summary>
        /// The three overloads feed OCRInventoryBE a file path, raw bytes or a service object.
        /// </summary>
        public async Task OcrInvoice(InvoiceVO invoice, string filePath)
        {
            await new OCRInventoryBE().OCRInvocie(invoice, filePath);
        }
        public async Task OcrInvoice(InvoiceVO invoice, byte[] file)
        {
            await new OCRInventoryBE().OCRInvocie(invoice, file);
        }
        public async Task OcrInvoice(OCRService ocrService)
        {
            await new OCRInventoryBE().OCRInvocie(ocrService);
        }

        /// <summary>
        /// Item request handled by ItemBE.
        /// </summary>
        public async Task RequestItem(InventoryRequestItem request)
        {
            await new ItemBE().RequestItem(request);
        }

        /// <summary>
        /// Insert request handled by InvoiceBE.
        /// </summary>
        public async Task InsertItem(InventoryRequestInsertItem requestInsert)
        {
           await new InvoiceBE().InsertItem(requestInsert);
        }
       
        /// <summary>
        /// Item search by code text with Guid.Empty as group and no filter.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemListByCode(string text)
        {
            return await new ItemBE().GetBy(Guid.Empty, text, false, ItemVO.Filters.None);
        }
        /// <summary>
        /// Grid edit: the column name, row handle and new value go to InvoiceHelperBE with the item
        /// list and the invoice.
        /// </summary>
        public void HandleInvoiceItemCellValueChanged(string columnName, IList<InvoiceItemVO> invoiceItems, int rowHandle, InvoiceVO invoice, object editingValue)
        {
            new InvoiceHelperBE().HandleCellValueChanged(columnName, invoiceItems, rowHandle, invoice, editingValue);
        }
        /// <summary>
        /// Both sale-invoice methods go through ManufacturingInvoiceBE; this one calls
        /// BuildSaleInvoice and the next calls CreateSaleInvoice.
        /// </summary>
        public async Task<InvoiceVO> BuildSaleInvoiceFromManufacturing(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceBE().BuildSaleInvoice(manufacturingInvoice);
        }
        public async Task<InvoiceVO> CreateSaleInvoiceFromManufacturing(ManufacturingInvoiceVO manufacturingInvoice)
        {
            return await new ManufacturingInvoiceBE().CreateSaleInvoice(manufacturingInvoice);
        }
        /// <summary>
        /// Sale invoices linked to the manufacturing invoice id.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetSaleInvoices(Guid manufacturingInvoiceId)
        {
            return await new ManufacturingInvoiceBE().GetSaleInvoices(manufacturingInvoiceId);
        }
        /// <summary>
        /// Validation happens in InvoicePropertiesBE; nothing is returned.
        /// </summary>
        public void ValidateTipItem(InvoicePropertiesVO property)
        {
            new InvoicePropertiesBE().ValidateTipItem(property);
        }

        /// <summary>
        /// Synchronous; returns InvoiceBE's order for the invoice.
        /// </summary>
        public OrderVO GetOrderSource(InvoiceVO invoice)
        {
            return new InvoiceBE().GetOrderSource(invoice);

        }
		#region Cost-Link
		/// <summary>
		/// Takes its own InvoiceItemCostingSheetSH filter object rather than Search.
		/// </summary>
		public async Task<IList<InvoiceItemCostingSheetLinkVO>> GetInvoiceItemCostingSheetReportList(InvoiceItemCostingSheetSH search)
        {

            return await new InvoiceBE().GetInvoiceItemCostingSheetReportList(search);

        }

		/// <summary>
		/// Synchronous; links are saved by InvoiceCostingSheetBE.
		/// </summary>
		public void SaveCostLinks(InvoiceItemVO currentItem, IList<InvoiceItemVO> selectedInvoiceItemList)
		{
			new InvoiceCostingSheetBE().SaveCostLinks(currentItem, selectedInvoiceItemList);
		}

        /// <summary>
        /// Adds a costing sheet for the item from the new purchase invoice.
        /// </summary>
        public void AddCostingSheetBy(InvoiceItemVO currentItem, InvoiceVO newPurchaseInvoice)
		{
			 new InvoiceCostingSheetBE().AddCostingSheetBy(currentItem, newPurchaseInvoice);
		}

		#endregion
		/// <summary>
		/// reportMode and isPrintLastSale go unchanged to InvoiceBE, which prepares the report
		/// items.
		/// </summary>
		public async Task<IList<InvoiceItemVO>> PrepareInvoiceForReport(InvoiceVO invoice,string reportMode, bool isPrintLastSale)
        {
            return await new InvoiceBE().PrepareInvoiceForReport(invoice,reportMode, isPrintLastSale);
        }
    }
}
