/*
 * Exposes data access and business operations to callers through one class of thin wrappers:
 * almost every member creates a new DAO or business-entity object on each call, forwards its
 * arguments, and awaits and returns the result unchanged. The class itself holds no fields, so its
 * calls do not depend on each other and any instance behaves like any other; state lives only in
 * the objects behind it, such as the current user read from AppBaseEntity.Instance. A few members
 * add logic of their own: get-or-create fallbacks that build a missing default record and query
 * again, an invoice lookup that attaches a contract and lease, menu selection by user type, and
 * parsing of a text account code.
 */
using Business.Commons;
using Business.Commons.Diagram.Draw;
using Business.Commons.SQLMaintenance;
using Business.Helpers;
using Business;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Representative;
using Data.DAO.Commons;
using Data.DAO.HR.HRCommon;
using Data.DAO.Maintenance;
using Data.DAO.RealEstate;
using Data.DAO.Settings;
using Data.DAO.Store;
using Data.DAO.UserAccess;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Commons.Diagram;
using Data.VO.HR.Attendance;
using Data.VO.HR.HRCommon;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using Data.VO.UserAccess;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FDM
{
    /// <summary>
    /// Each wrapper builds its collaborator inside the call rather than keeping it in a field, so
    /// no collaborator object is kept between calls and a caller can construct FDMBase wherever it
    /// needs one.
    /// </summary>
    public class FDMBase
    {
        public async Task<ManufacturingSettingVO> GetManufacturingSetting() => await new ManufacturingSettingDAO().GetManufacturingSetting();
        /// <summary>
        /// kind defaults to null and is passed on unchanged to TemplateDAO.GetTemplateBy; the
        /// overload further down instead goes to GetByKind with named arguments.
        /// </summary>
        public async Task<IList<TemplateVO>> GetTemplateBy(string text, AccountVO.NodeTypes nodeType, TemplateVO.Kinds? kind = null) => await new TemplateDAO().GetTemplateBy(text, nodeType, kind);
        public async Task<InvoiceVO> GetInvoiceByCode(string code, InvoicePropertiesVO invoiceProperty) => await new InvoiceDAO().GetInvoiceByCode(code, invoiceProperty);
        /// <summary>
        /// The result is a non-generic ArrayList, so callers must cast its elements themselves;
        /// isTouchScreen defaults to false when omitted.
        /// </summary>
        public async Task<ArrayList> GetInvoiceObjectLoadList(InvoiceVO.Kinds kind, bool isPointOfSale, ItemAttributeVO.Kinds unit, StoreVO.Kinds store, InvoiceVO invoice, Guid invoiceId, InvoicePropertiesVO invoiceProperty, bool isTouchScreen = false) => await new Business.Store.InvoiceBE().GetInvoiceObjectLoadList(kind, isPointOfSale, unit, store, invoice, invoiceId, invoiceProperty, isTouchScreen);
        public async Task<IList<StoreVO>> GetStoreListBy(StoreVO.Kinds kind, string code) => await new StoreDAO().GetStoreListBy(kind, code);
        /// <summary>
        /// This calls StoreDAO.GetForSearchCriteria, and isSubOnly defaults to false.
        /// </summary>
        public async Task<IList<StoreVO>> getStoreGroupBy(StoreVO.Kinds kind, bool isSubOnly = false) => await new StoreDAO().GetForSearchCriteria(kind, isSubOnly);
        /// <summary>
        /// The parameters arrive as (code, groupId) but ItemRawBE.GetItemRawBy takes them as
        /// (groupId, code), so they are swapped in the forward; keep that mapping if either
        /// signature changes.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemRawByCode(string code, Guid groupId) => await new Business.Store.Manufacturing.ItemRawBE().GetItemRawBy(groupId, code);
        public async Task<IList<TemplateVO>> GetTemplateBy(TemplateVO.Kinds kind) => await new TemplateDAO().GetByKind(code: "", kind: kind);
        public async Task<MaintenanceModuleVO?> GetMaintenanceModuleById(Guid id) => await new MaintenanceModuleDAO().GetMaintenanceModuleById(id);
        public async Task<IList<ItemAttributeVO>> GetAttributeBy(ItemAttributeVO.Kinds kind) => await new ItemAttributeDAO().GetAttributeBy(kind);
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation_AllowanceBy(string? code) => await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_AllowanceBy(code);
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation_DeductionBy(string? code) => await new OnceOffCalculationSettingDAO().GetOnceOffCalculation_DeductionBy(code);
        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculation(string? code, List<Guid>? Ids) => await new OnceOffCalculationSettingDAO().GetOnceOffCalculation(code, Ids);
        /// <summary>
        /// Get-or-create: the same DAO instance serves both queries. When no default exists for
        /// voucherKind, VoucherPropertiesBE.createDefualtOpeningBalanceProperty runs, which takes
        /// no kind argument, and whatever the second query yields is returned.
        /// </summary>
        public async Task<VoucherPropertiesVO> GetVoucherPropertyDefault(VoucherVO.VoucherKinds voucherKind)
        {
            var dao = new VoucherPropertiesDAO();
            var be = await dao.GetVoucherPropertyDefault(voucherKind);
            if (be is null)
            {
                // Awaited before the re-query so the new record is stored by the time the DAO
                // reads again.
                await new Business.Accounts.VoucherPropertiesBE().createDefualtOpeningBalanceProperty();
                be = await dao.GetVoucherPropertyDefault(voucherKind);
            }
            return be;
        }
        /// <summary>
        /// Unlike GetVoucherPropertyDefault, this id lookup has no create-on-missing step, so it
        /// only reflects records that already exist.
        /// </summary>
        public async Task<Guid> GetVoucherPropertyDefaultId(VoucherVO.VoucherKinds voucherKind) => await new VoucherPropertiesDAO().GetVoucherPropertyDefaultId(voucherKind);
        /// <summary>
        /// Forwards to the same InvoiceDAO.GetInvoiceByCode call as GetInvoiceByCode above, with
        /// the same arguments.
        /// </summary>
        public async Task<InvoiceVO> GetByCode(string code, InvoicePropertiesVO invoiceProperty) => await new InvoiceDAO().GetInvoiceByCode(code, invoiceProperty);
        /// <summary>
        /// Runs synchronously and returns the string produced by SQLHelper; connection, target path
        /// and database name are passed through as given.
        /// </summary>
        public string SQLDatabaseBackUp(Connection connection, string? selectedPath, string DataBaseName) => new SQLHelper().SQLDatabaseBackUp(connection, selectedPath, DataBaseName);
        public async Task<string> RemoveToRecycle(OrderVO order) => await new Business.Store.OrderBE().RemoveToRecycle(order);
        /// <summary>
        /// The parameter order differs from the callee: kind comes first here and last in
        /// OrderPropertiesBE.GetOrderProperty, with type, isDefault and isTouchScreen in between.
        /// </summary>
        public async Task<OrderPropertiesVO> GetOrderProperty(OrderVO.Kinds kind, OrderVO.OrderTypes type, bool isDefault, bool isTouchScreen) => await new Business.Store.OrderPropertiesBE().GetOrderProperty(type, isDefault, isTouchScreen, kind);
        /// <summary>
        /// The callee name GetCustomerSupplierAccoun is used as the business entity declares it.
        /// </summary>
        public async Task<AccountVO?> GetCustomerSupplierAccount(CustomerSupplierVO customerSupplier) => await new Business.Accounts.CustomerSupplierBE().GetCustomerSupplierAccoun(customerSupplier);
        public async Task<MaintenanceRequestPropertyVO?> GetMaintenanceRequestPropertyBy(Guid id) => await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestById(id);
        public async Task<MaintenanceJobPropertyVO?> GetMaintenanceJobPropertyBy(Guid id) => await new MaintenanceJobPropertyDAO().GetMaintenanceJobById(id);
        public async Task<MaintenanceContractPropertyVO?> GetMaintenanceContractPropertyBy(Guid id) => await new MaintenanceContractPropertyDAO().GetMaintenanceContractById(id);
        public async Task<InvoiceSettingsVO> GetInvoiceSettings() => await new InvoiceSettingsDAO().GetInvoiceSettings();
        /// <summary>
        /// Get-or-create: when no setting is found, a new CustomerSupplierSettingVO with its
        /// constructor defaults is persisted through CustomerSupplierSettingBE and then read back
        /// with a fresh DAO, so the caller receives the result of that second read.
        /// </summary>
        public async Task<CustomerSupplierSettingVO> GetCustomerSupplierSetting() { var be = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting(); if(be == null) { be = new CustomerSupplierSettingVO(); await new Business.Settings.CustomerSupplierSettingBE().Persist(be); be = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting(); } return be; }
        public async Task<IList<StoreVO>> GetStoreBy(Guid branchId, StoreVO.Kinds kind) => await new StoreDAO().GetByBranch(branchId, kind);
        public async Task<IList<ClassificationVO>> GetClassificationBy(string code, ClassificationVO.ClassificationTypes classificationType, AccountVO.NodeTypes nodeType) => await new ClassificationDAO().GetClassificationBy(code, classificationType, nodeType);
        public async Task<IList<AttendanceYearVO>> GetAttendanceYears(string? search) => await new Business.HR.Attendance.AttendanceYearBE().GetAttendanceYears(search);
        public async Task<AccountVO?> GetAccountById(Guid id) => await new AccountDAO().GetAccountById(id);
        public async Task<IList<MaintenanceRequestVO>> GetMaintenanceRequests(string text) => await new Business.Maintenance.MaintenanceRequestBE().GetMaintenanceRequestsBy_ForSelect(text);
        /// <summary>
        /// Reads the current user from AppBaseEntity.Instance.UserCurrentStatic, so that user must
        /// be set before this is called.
        /// </summary>
        public async Task<IList<MaintenanceStageVO>> GetMaintenanceStages(string code) => await new MaintenanceStageDAO().GetMaintenanceStageProperty(AppBaseEntity.Instance.UserCurrentStatic, code);
        public async Task<IList<MaintenanceModuleVO>> GetMaintenanceModule(string text, MaintenanceModuleVO.ModuleTypes moduleType, AccountVO.NodeTypes? nodeType = null) => await new MaintenanceModuleDAO().GetBy(text, moduleType, nodeType);
        public async Task<IList<MaintenanceContractVO>> GetMaintenanceContract(string text) => await new MaintenanceContractDAO().GetMaintenanceContracts(text);
        public async Task<MaintenanceContractVO?> GetMaintenanceContractById(Guid id) => await new MaintenanceContractDAO().GetMaintenanceContractById(id);
        public async Task<IList<MaintenanceContractPropertyVO>> GetMaintenanceContractProperty(string? text) => await new MaintenanceContractPropertyDAO().GetMaintenanceContractsBy(text);
        public async Task<IList<MaintenanceRequestPropertyVO>> GetMaintenanceRequestProperty(string? text) => await new MaintenanceRequestPropertyDAO().GetMaintenanceRequestsBy(text);
        /// <summary>
        /// Delegates to the static RepositoryBase.RefreshEntityAsync; no DAO instance is created.
        /// </summary>
        public async Task RefreshEntity(EntityBase entity) => await RepositoryBase.RefreshEntityAsync(entity);
        public async Task<FinancialYearVO> GetNewFinancialYear(FinancialYearVO.Kinds kind) => await new Business.Settings.FinancialYearBE().GetNew(kind);
        public async Task<IList<BranchVO>> GetSubBranch() => await new BranchDAO().GetSubBranch();
        public async Task<IList<FinancialYearVO>> GetFinancialYearAll(FinancialYearVO.Kinds kind) => await new FinancialYearDAO().GetAll(kind);
        public async Task<IList<UserFormTabVO>> GetUserFormTab(string? FormId, Guid userId) => await new Business.UserBE().GetUserFormTab(FormId, userId);
        public async Task<bool> GetUserFormTabStatus(string? FormId, Guid userId, string? tabId) => await new UserDAO().GetUserFormTabStatus(FormId, userId, tabId);
        public async Task<UserVO?> GetUserById(Guid id) => await new UserDAO().GetUserById(id);
        /// <summary>
        /// Same id lookup as GetUserById but routed through UserBE instead of UserDAO, so any
        /// business-layer handling in UserBE applies.
        /// </summary>
        public async Task<UserVO?> GetUserByIdWeb(Guid id) => await new Business.UserBE().GetUserById(id);
        public async Task<CompanySettingVO> getCompanySetting() => await new CompanySettingDAO().getCompanySetting();
        public async Task<string?> GetBackgroundImagePath() => await new CompanySettingDAO().GetBackgroundImagePath();
        public async Task<IList<CustomerSupplierItemPricesVO>?> getCustomerSupplierItemPrices(CustomerSupplierVO customerSupplier) => await new CustomerSupplierDAO().CustomerSupplierItemPrices(customerSupplier);
        public async Task<IList<CustomerSupplierRepresentativeVO>?> getCustSuppRepresentative(CustomerSupplierVO custSupp) => await new RepresentativeDAO().getCustSuppRepresentative(custSupp);
        public async Task<IList<ContactVO>?> getContactListByCustomerSupplier(Guid customerSupplierId, string? search) => await new ContactDAO().getContactListByCustomerSupplier(customerSupplierId, search);
        public async Task<IList<ContactVO>?> getContactListByCustomerSupplier(string? search) => await new ContactDAO().getContactListByCustomerSupplier(search);
        public async Task<bool> isCompanyTaxable() => await new TaxSettingDAO().isCompanyTaxable();
        public async Task<CustomerSupplierVO?> GetCustomerSupplierBy(Guid id) => await new Business.Accounts.CustomerSupplierBE().GetCustomerSupplierBy(id);
        /// <summary>
        /// These three calculation helpers are synchronous and build a new Calculations object on
        /// each call; their arithmetic is defined there, not here.
        /// </summary>
        public decimal ConvertPercentagetoNumber(string str, decimal amount) => new Calculations().ConvertPercentagetoNumber(str, amount);
        public decimal GetOrginalAmount(decimal percentage, decimal totalAmount) => new Calculations().GetOrginalAmount(percentage, totalAmount);
        public decimal ConvertNumberToPercentage(decimal number, decimal amount) => new Calculations().ConvertNumberToPercentage(number, amount);
        public async Task<AccountVO?> GetAccountByName(string accountName, AccountVO.NodeTypes node) => await new AccountDAO().GetAccountByName(accountName, node);
        public async Task<VoucherVO?> GetVoucherBy(Guid id) => await new Business.Accounts.VoucherBE().GetById(id);
        public async Task<VoucherVO?> GetVoucherBy(int code, Guid voucherPropertyId, bool readOnly = true) => await new VoucherDAO().GetVoucherByCode(code, voucherPropertyId, readOnly);
        /// <summary>
        /// invoiceId must identify an existing invoice, since the result of GetBy is dereferenced
        /// at once. MaintenanceContract and Lease are both assigned unconditionally, so a call with
        /// the defaults sets them to null, replacing whatever the DAO loaded into them.
        /// </summary>
        public async Task<InvoiceVO?> GetInvoiceById(Guid invoiceId, MaintenanceContractVO? maintenanceContract= null, LeaseVO? lease= null) {
            var dao = new InvoiceDAO();
            var invoice = await dao.GetBy(invoiceId);
            invoice.MaintenanceContract = maintenanceContract;
            invoice.Lease = lease;
            return invoice; }
        /// <summary>
        /// Three id lookups sit side by side: GetInvoiceById above uses InvoiceDAO.GetBy, this one
        /// InvoiceDAO.GetInvoiceBy_Light, and GetByInvoiceId below InvoiceDAO.GetInvoiceById.
        /// </summary>
        public async Task<InvoiceVO?> GetInvoiceBy_Light(Guid invoiceId) => await new InvoiceDAO().GetInvoiceBy_Light(invoiceId);
        public async Task<InvoiceVO?> GetByInvoiceId(Guid invoiceId) => await new InvoiceDAO().GetInvoiceById(invoiceId);
        public async Task<VoucherSettingsVO> GetVoucherSettings() => await new VoucherSettingsDAO().GetVoucherSettings();
        public async Task<RealEstateSettingVO> GetRealEstateSetting() => await new RealEstateSettingDAO().GetRealEstateSetting();
        /// <summary>
        /// The invoice overload requires isWholesalePrice, while the order overload on the next
        /// line defaults it to false; each goes to its own business entity, InvoiceBE or OrderBE.
        /// </summary>
        public async Task<decimal> GetItemPrice(InvoiceVO invoice, ItemVO item, ItemAttributeVO? secondaryUnit, bool isWholesalePrice) => await new Business.Store.InvoiceBE().GetItemPrice(invoice, item, secondaryUnit, isWholesalePrice);
        public async Task<decimal> GetItemPrice(OrderVO order, ItemVO item, ItemAttributeVO? secondaryUnit, bool isWholesalePrice = false) => await new Business.Store.OrderBE().GetItemPrice(order, item, secondaryUnit, isWholesalePrice);
        public async Task<ItemVO?> GetItemBybarcodeFormat(string? barCodeFormat) => await new ItemDAO().GetItemBybarcodeFormat(barCodeFormat);
        public async Task<IList<ItemAttributeVO>> GetItemAttribute(ItemAttributeVO.Kinds kind) => await new ItemAttributeDAO().GetByKind(kind);
        public async Task<IList<RealEstateUnitVO>> GetRealEstateUnit(string? search) => await new Business.RealEstate.RealEstateBE().GetRealEstateUnit(search);
        public async Task<IList<NationalityVO>> GetAllNationality(string? code) => await new NationalityDAO().GetAllNationality(code);
        /// <summary>
        /// GetAllUsersForSearch is static on UserDAO, so no DAO instance is created.
        /// </summary>
        public async Task<IList<UserVO>> GetAllUsersForSearch() => await UserDAO.GetAllUsersForSearch();
        public async Task<UserVO?> GetUserBy(string username, string password) => await new Business.UserBE().GetUserBy(username, password);
        public async Task<AccountVO?> GetAccountByCode(string code, AccountVO.NodeTypes node) => await new AccountDAO().GetByCode(code, node);
        public async Task<string?> SetObjectOnHold(EntityBase entity) => await new ObjectStateDAO().SetObjectOnHold(entity);
        public async Task<string?> SetObjectRelease(EntityBase entity) => await new ObjectStateDAO().SetObjectRelease(entity);
        public byte[] ConvertImageToArray(object? image) => new ImageHandlerBE().ConvertImageToArray(image);
        public byte[]? ImageToByteArray(System.Drawing.Image imageIn) => new ImageHandlerBE().ImageToByteArray(imageIn);
        public byte[] ConvertImageIcoToArray(object? image, int maxValue = 32) => new ImageHandlerBE().ConvertImageIcoToArray(image, maxValue);
        /// <summary>
        /// Only one branch of the conditional runs: a user whose UserType is AdminLogin gets the
        /// menu from MenuDAO.GetMenuForLogin, and every other user type gets the per-user menu from
        /// UserMenuDAO.
        /// </summary>
        public async Task<IList<MenuVO>> GetMenu(UserVO user) => user.UserType == UserVO.UserTypes.AdminLogin? await new MenuDAO().GetMenuForLogin() : await new UserMenuDAO().GetMenu(user);
        public async Task<BranchVO?> GetBranchByCode(string code) => await new BranchDAO().GetBranchByCode(code);
        /// <summary>
        /// Get-or-create for the main branch: if the DAO finds none, BranchBE.CreateMainBranch
        /// runs, the same DAO is queried again, and that second result is returned.
        /// </summary>
        public async Task<BranchVO?> GetCompany() { var dao = new BranchDAO(); var be = await dao.GetMainBranch(); if (be is null) { await new Business.Commons.BranchBE().CreateMainBranch(); be = await dao.GetMainBranch(); } return be; }
        /// <summary>
        /// Converts the text code to a long before the lookup. An empty string becomes 0 without
        /// parsing, and a null code also yields 0 because Convert.ToInt64 returns 0 for null.
        /// "1200" becomes 1200; "12a" throws FormatException and a value beyond the long range
        /// throws OverflowException, and both are caught so the method returns null. Because the
        /// await sits inside the try, any exception from the DAO call also ends as null.
        /// </summary>
        public async Task<AccountVO?> GetAccountByCode(string? code){var be = new AccountDAO();try{var name=code!=""?Convert.ToInt64(code):0;return await be.GetAccountByCode(name);}catch(Exception){return null;}}
        public async Task<IList<CurrencyVO>?> GetCurrencies(bool iSCacheable = true, bool isReadOnly = false) => await new CurrencyDAO().GetCurrencies();
        public async Task<IList<CurrencyVO>?> GetCurrencyList() => await new CurrencyDAO().GetCurrencyList();
        /// <summary>
        /// Same DAO call as GetStoreListBy, but code is nullable here.
        /// </summary>
        public async Task<IList<StoreVO>> GetStoreAll(StoreVO.Kinds kind, string? code) { var be = new StoreDAO(); return await be.GetStoreListBy(kind, code); }
        public async Task<StoreVO?> GetmainStore() => await new StoreDAO().GetmainStore();
        public async Task<IList<CostCenterVO>?> GetCostCenterAll(CostCenterVO.ObjectKinds objectKind) => await new CostCenterDAO().GetCostCenterAll(objectKind);
        public async Task<ItemVO?> GetItemByCode(string code, ItemVO.Filters filter = ItemVO.Filters.None) => await new ItemDAO().GetItemByCode(code, filter);
        /// <summary>
        /// Unlike GetItemByCode, which queries ItemDAO directly, this goes through
        /// ItemBE.GetItemByCode_Select; the multi-code variant below goes back to
        /// ItemDAO.GetItemsBy.
        /// </summary>
        public async Task<ItemVO?> GetItemByCodeSelect(string code, ItemVO.Filters filter = ItemVO.Filters.None) => await new Business.Store.ItemBE().GetItemByCode_Select(code, filter);
        public async Task<IList<ItemVO>?> GetItemsByCodesSelect(IList<string>? codes) => await new ItemDAO().GetItemsBy(codes);
        public async Task<ItemVO?> GetItemById(Guid ItemId) => await new Business.Store.ItemBE().GetItemById(ItemId);
        public async Task<IList<AccountVO?>?> GetAllAccounts() => await new AccountDAO().GetAll();
        /// <summary>
        /// Returns double, not decimal like the other Calculations wrappers; isPercentage defaults
        /// to false.
        /// </summary>
        public double FormulaCalculation(string formula, decimal total, bool isPercentage = false) => new Calculations().FormulaCalculation(formula, total, isPercentage);
        /// <summary>
        /// The unit lookups from here on all use ItemUnitDAO, returning units either as
        /// ItemAttributeVO or as ItemUnitVO depending on the DAO method.
        /// </summary>
        public async Task<ItemVO?> GetItemByUnitBarCode(string barCode) => await new ItemUnitDAO().GetByItemUnitBarCode(barCode);
        public async Task<IList<ItemAttributeVO>> GetItemUnits(ItemVO item) => await new ItemUnitDAO().GetItemUnits(item);
        public async Task<IList<ItemUnitVO>> GetItemUnitsByItem(ItemVO item) => await new ItemUnitDAO().GetUnits(item);
        public async Task<ItemAttributeVO?> GetMainUnit(ItemVO item) => await new ItemUnitDAO().GetMainUnit(item);
        public async Task<ItemAttributeVO?> GetUnitById(Guid id) => await new ItemUnitDAO().GetUnitById(id);
        public async Task<ItemAttributeVO?> GetUnitBy(string? itemCode, string unitCode) => await new ItemUnitDAO().GetUnitBy(itemCode, unitCode);
        public async Task<TaxVO?> GetDefaultTax(TaxVO.TaxKinds taxKind) => await new TaxDAO().GetDefaultTax(taxKind);
        public async Task<IList<TaxVO>?> GetTaxsBy(TaxVO.TaxKinds taxKind) => await new TaxDAO().GetTaxsBy("", taxKind);
        public async Task<IList<RealEstateVO?>?> GetRealEstate(RealEstateVO.NodeTypes nodeType, string code) => await new RealEstateDAO().GetAll(nodeType, code);
        public async Task<IList<RealEstateVO?>?> GetAllRealEstate(string code) => await new Business.RealEstate.RealEstateBE().GetRealEstateListBy(code, Guid.Empty);
        public async Task<IList<RealEstateVO?>?> GetAllForDropDownList(string? str) => await new Business.RealEstate.RealEstateBE().GetAllForDropDownList(str);
        /// <summary>
        /// The two getOrderByCode overloads select differently: this one by an order property, the
        /// next by order type, kind and a status passed to OrderDAO as Notstatus.
        /// </summary>
        public async Task<OrderVO?> getOrderByCode(string code, OrderPropertiesVO orderProperty) => await new OrderDAO().GetOrderBy(code, orderProperty);
        public async Task<OrderVO?> getOrderByCode(string code, OrderVO.OrderTypes orderType, OrderVO.Kinds kind, OrderVO.Statuses Notstatus) => await new OrderDAO().getOrderByCode(code, orderType, kind, Notstatus);
        public async Task<IEnumerable<OrderPropertiesVO>?> GetOrderProperties() => await new OrderPropertiesDAO().GetOrderProperties();
        /// <summary>
        /// Synchronous; the percentage is computed by OrderBE from the item and the order.
        /// </summary>
        public decimal SalePricePercentageCalculate(ItemVO item, OrderVO order) => new Business.Store.OrderBE().SalePricePercentageCalculate(item, order);
        /// <summary>
        /// orderItem is passed by ref through to OrderBE.CheckItemQuantity, so if the callee
        /// reassigns it, the caller's variable points to the new OrderItemVO afterwards.
        /// </summary>
        public void CheckItemQuantity(ref OrderItemVO orderItem) => new Business.Store.OrderBE().CheckItemQuantity(ref orderItem);
        /// <summary>
        /// Because value is dynamic, the call to StartBuildingMindMapTree is bound at run time on
        /// the actual type of value, and the awaited result is converted to MindMapNodeVO? at run
        /// time too; a mismatched argument or result type throws RuntimeBinderException instead of
        /// failing to compile.
        /// </summary>
        public async Task<MindMapNodeVO?> GetTrace(dynamic value) => await new DiagramBE().StartBuildingMindMapTree(value);
        /// <summary>
        /// T must derive from AppBaseEntity and have a parameterless constructor, matching what
        /// ServerSelectBE.Search&lt;T&gt; is called with; searchText defaults to an empty string
        /// when omitted.
        /// </summary>
        public async Task<IList<T>> Search<T>(SearchKinds kind, string? searchText = "") where T : AppBaseEntity, new() => await new ServerSelectBE().Search<T>(kind, searchText);
    }
}
