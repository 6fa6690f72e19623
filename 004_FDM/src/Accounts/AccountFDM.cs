/*
 * Serves account operations and a wide range of lookup lists for other areas (stores, items,
 * taxes, HR, real estate, vacations, representatives and more). Each method builds a new BE or DAO
 * object, calls one method on it and returns that result, awaiting it in all but
 * GetReminderEntity. The class declares no fields, so calls need no particular order and carry
 * nothing from one to the next. Writes (Persist, Delete, ImportFromExcel) go through AccountBE,
 * while most reads go straight to a DAO. Any work beyond forwarding is done inline: fixed enum
 * values, a null parent turned into Guid.Empty, and arguments reordered for the callee.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Business.Accounts;
using Business.UserAccess;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.DAO.UserAccess;
using Business.Store;
using Business.Commons;
using Data.DAO.RealEstate;
using Business;
using Data.VO.Commons;
using Data.VO.Store;
using Business.HR;
using Business.HR.Attendance;
using Business.RealEstate;
using Business.CRM;
using Data.VO.HR;
using Data.VO.Construction;
using Data.VO.UserAccess;
using Business.School;
using Business.Commons.Reminder;
using Data;
using Data.VO.RealEstate;
using Data.DAO.Construction;
using Data.VO.HR.Vacation;
using Data.VO.HR.HRCommon;
using Data.VO.HR.Attendance;
using Data.VO.FixedAsset;
using Data.DAO.HR.HRCommon;
using Data.DAO.HR.Vacation;
using Data.VO.Commons.Reminder;
using Data.DAO.Store.StockTransfer;
using Data.VO.Store.StockTransfer;
using Data.DAO.FixedAsset;
using Data.DAO.HR;
using Data.VO.School;
using Data.DAO.Accounts.Cashup;
using Data.VO.Accounts.Cashup;
using Data.VO.CRM;
using Data.DAO.Accounts.Representative;
using Data.VO.Accounts.Representative;

namespace FDM.Accounts
{
    public class AccountFDM : FDMBase
    {
        #region Account operations
        /// <summary>
        /// Delegates to AccountBE.GetNewAccount with the parent, so what the returned VO is
        /// pre-filled with is decided there, not here.
        /// </summary>
        public async Task<AccountVO> GetNewAccount(AccountVO parent)
        {
            var beAccount = new AccountBE();
            return await beAccount.GetNewAccount(parent);
        }

        /// <summary>
        /// Saving goes through AccountBE rather than AccountDAO, and the string it returns reaches
        /// the caller unchanged; Delete below follows the same path.
        /// </summary>
        public async Task<string> Persist(AccountVO account)
        {
            var beAccount = new AccountBE();
            return await beAccount.Persist(account);
        }
        public async Task<string> Delete(AccountVO account)
        {
            var beAccount = new AccountBE();
            return await beAccount.Delete(account);
        }

        /// <summary>
        /// The GetBy overloads are chosen by argument types: node type with code, node type with id
        /// and code, id alone, cash-flow kind, or an int level. Each one calls the AccountDAO
        /// overload that takes the same arguments in the same order.
        /// </summary>
        public async Task<IList<AccountVO>> GetBy(AccountVO.NodeTypes nodeType, string code)
        {
            return await new AccountDAO().GetBy(nodeType, code);
        }
        public async Task<IList<AccountVO>> GetBy(AccountVO.NodeTypes nodeType, Guid id, string code)
        {
            return await new AccountDAO().GetBy(nodeType, id, code);
        }

        public async Task<AccountVO> GetBy(Guid id)
        {
            return await new AccountDAO().GetBy(id);
        }

        /// <summary>
        /// دریافت مجموع معین به تفکیک بدهکار و بستانکار
        /// </summary>
        public async Task<object[]> GetAccountSums(Guid id)
        {
            // The sums come from TeacherDAO, not AccountDAO, keyed by the account id. The result
            // is an untyped object array, so callers must take its layout from that DAO method.
            return await new TeacherDAO().GetAccountSums(id);
        }
        #endregion
        #region Load From
        public async Task<IList<AccountVO>> GetAllBy(Guid id, string code, List<long> searchparams, decimal[,] searchDecimal, List<int> searchAccountTypeParams)
        {
            // All filters go unchanged to AccountDAO.GetAllBy; the expected shape of the
            // two-dimensional searchDecimal array is set by that DAO method, not here.
            return await new AccountDAO().GetAllBy(id, code, searchparams, searchDecimal, searchAccountTypeParams);
        }

        public async Task<IList<AccountVO>> GetListBy(Guid id)
        {
            return await new AccountDAO().GetListBy(id);
        }

        public async Task<IList<AccountFinalVO>> GetAccountFinal()
        {
            return await new AccountFinalDAO().GetAll();
        }

        public async Task<IList<CurrencyVO>> GetCurrencies(string code)
        {
            return await new CurrencyDAO().GetBy(code);
        }

        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(string code, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, Guid customerSupplierId)
        {
            return await new CustomerSupplierDAO().GetCustomerSuppliersBy(code, kind, nodeType, customerSupplierId);
        }
        public async Task<IList<CustomerSupplierVO>> GetCustomerSupplier(string code, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, AccountVO parentAccount, bool? isActive = default, bool? isCompany = default, List<Guid> parentIds = null, Guid? representativeId = default, CustomerSupplierVO customerParent = null, bool includeLeads = false)
        {
            // A null parentAccount becomes Guid.Empty, so callers may leave the parent out. The
            // other arguments follow in the BE's order, with customerParent and includeLeads
            // passed by name.
            return await new CustomerSupplierBE().GetCustomerSupplierListBy(code, parentAccount == null ? Guid.Empty : parentAccount.Id, kind, nodeType, isActive, isCompany, parentIds, representativeId, customerParent: customerParent, includeLeads: includeLeads);
        }
        public async Task<IList<AccountVO>> GetAccountListBy(string code)
        {
            // Uses the AccountDAO.GetBy overload that takes only a code, with no node type or id.
            return await new AccountDAO().GetBy(code);
        }
        public async Task<IList<CostCenterVO>> GetCostCenters(string code, CostCenterVO.NodeTypes type, CostCenterVO.ObjectKinds objectKind)
        {
            return await new CostCenterDAO().GetCostCenters(code, type, objectKind);
        }
        public async Task<IList<AccountVO>> GetBy(AccountVO.CashFlows accountKind)
        {
            return await new AccountDAO().GetBy(accountKind);
        }
        public async Task<IList<UserVO>> GetUsers(string str)
        {
            return await new UserBE().GetBy(str);
        }
        public async Task<IList<TemplateVO>> GetTemplateBy(Guid parentId, string str, TemplateVO.Kinds kind)
        {
            return await new TemplateDAO().GetBy(parentId, str, kind);
        }
        public async Task<IList<BranchVO>> GetBranchBy(string str, BranchVO.Types type)
        {
            return await new BranchDAO().GetBy(str, type);
        }
        public async Task<IList<AccountVO>> GetBy(int accountLevel)
        {
            return await new AccountDAO().GetBy(accountLevel);
        }
        /// <summary>
        /// The two GetStoreBy overloads differ only in the order of kind and node type. This one
        /// reads StoreDAO directly and the next goes through StoreBE, so swapping the argument
        /// order changes which layer answers.
        /// </summary>
        public async Task<IList<StoreVO>> GetStoreBy(string code, StoreVO.NodeTypes nodeType, StoreVO.Kinds kind)
        {
            return await new StoreDAO().GetStoreBy(code, nodeType, kind);
        }
        public async Task<IList<StoreVO>> GetStoreBy(string code, StoreVO.Kinds kind, StoreVO.NodeTypes nodeType)
        {
            return await new StoreBE().GetStoreBy(code, kind, nodeType);
        }

        public async Task<IList<ItemAttributeVO>> GetItemAttributeBy(string code, ItemAttributeVO.Kinds kind, List<Guid> Ids = null)
        {
            // The arguments are reordered for the DAO, which takes kind before code; Ids defaults
            // to null and is passed through as is.
            return await new ItemAttributeDAO().GetBy(kind, code, Ids);
        }
        public async Task<IList<AccountVO>> GetByExcept(AccountVO.NodeTypes nodeType, string code, List<Guid> ids)
        {
            // Calls the AccountDAO.GetBy overload that takes a node type, a code and a Guid list;
            // how the ids are applied is decided in that DAO method.
            return await new AccountDAO().GetBy(nodeType, code, ids);
        }

        public async Task<IList<ItemVO>> GetItemsByCode(string code, Guid groupId, ItemVO.Filters filter = ItemVO.Filters.None, IList<InvoiceItemGroupVO> invoiceItemGroups = null, IList<OrderItemGroupVO> orderItemGroups = null, StoreVO.ServiceOptions? serviceOption = default, bool? enableShelf = default, IList<Guid> excludeIds = default)
        {
            // ItemBE.GetBy takes groupId before code. Every optional filter is passed by name, so
            // any the caller leaves unset reach ItemBE with the defaults declared here.
            return await new ItemBE().GetBy(groupId, code, filter: filter, invoiceItemGroups: invoiceItemGroups, orderItemGroups: orderItemGroups, serviceOption: serviceOption, enableShelf: enableShelf, excludeIds: excludeIds);
        }

        public async Task<IList<BankVO>> GetBanks(string code, string where = null)
        {
            return await new BankDAO().GetBanks(code, where);
        }
        /// <summary>
        /// The two GetTaxsBy overloads pass one or two tax kinds to the matching TaxDAO overload.
        /// </summary>
        public async Task<IList<TaxVO>> GetTaxsBy(string code, TaxVO.TaxKinds taxKind)
        {
            return await new TaxDAO().GetTaxsBy(code, taxKind);
        }

        public async Task<IList<TaxVO>> GetTaxsBy(string code, TaxVO.TaxKinds kind1, TaxVO.TaxKinds kind2)
        {
            return await new TaxDAO().GetTaxsBy(code, kind1, kind2);
        }
        public async Task<IList<MenuVO>> GetMenu(string code, MenuVO.MenuTypes menuType)
        {
            return await new MenuDAO().GetMenu(code, menuType);
        }
        public async Task<bool> GetAccountChildren(AccountVO account)
        {
            // The result is a bool, not a list of children; what makes it true is decided in
            // AccountDAO.GetAccountChildren.
            return await new AccountDAO().GetAccountChildren(account);
        }
        public async Task<IList<AccountVO>> GetAccountAllocationBy(string text)
        {
            return await new AccountDAO().GetAccountAllocations(text);
        }
        public async Task<int> GetNumberofAccounts(Guid accountId)
        {
            // The count is taken through CustomerSupplierDAO by account id, not through
            // AccountDAO.
            return await new CustomerSupplierDAO().GetNumberofAccounts(accountId);
        }
        /// <summary>
        /// Search input for the aging report: From, To and Branch come from BaseFromToSearch, and
        /// unless set, DaysPeriodAging starts at 30 and CountPeriod at 4.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            public int FromCode { get; set; }
            public int ToCode { get; set; }
            public CostCenterVO CostCenter { get; set; }
            public CustomerSupplierVO CustomerSupplier { get; set; }
            public Guid? Currency { get; set; }
            public AccountVO.AccountTypes? AccountType { get; set; }
            public int DaysPeriodAging { get; set; } = 30;
            public int CountPeriod { get; set; } = 4;
        }

        public async Task<IList<AccountAgingVO>> GetAccountAgingReportBy(AccountFDM.Search search)
        {
            // Unpacks the search into positional arguments. CountPeriod is passed before
            // DaysPeriodAging, the reverse of their declaration order, so with the defaults the BE
            // receives 4 and then 30; keep this order when adding arguments.
            return await new AccountBE().GetAccountAgingReportBy(search.AccountType, search.From, search.To, search.CustomerSupplier, search.Currency, search.Branch, search.CostCenter, search.CountPeriod, search.DaysPeriodAging);
        }

        public async Task<IList<FixedAssetVO>> GetFixedAsset(string text, FixedAssetVO.NodeTypes main)
        {
            return await new FixedAssetDAO().GetBy(text, main);
        }
        public async Task<IList<AmortizationVO>> GetAmortization(string text, AmortizationVO.NodeTypes main)
        {
            return await new AmortizationDAO().GetBy(text, main);
        }
        public async Task<IList<VoucherPropertiesVO>> GetVoucherProperty(string str)
        {
            return await new VoucherPropertiesDAO().GetBy(str);
        }
        public async Task<IList<InvoicePropertiesVO>> GetInvoicePropert(string text, bool isManufacturing = false)
        {
            return await new InvoicePropertiesDAO().GetBy(text, isManufacturing);
        }
        public async Task<IList<OrderPropertiesVO>> GetOrderPropert(string text)
        {
            return await new OrderPropertiesDAO().GetProbertyBy(text);
        }
        public async Task<IList<OrderPropertiesVO>> GetOrderPropert(OrderVO.Kinds kind, OrderVO.OrderTypes type)
        {
            return await new OrderPropertiesDAO().GetProbertiesBy(kind, type);
        }
        public async Task<IList<RealEstateTemplateVO>> GetRealEstateTemplate(RealEstateTemplateVO.Kinds unit, string str)
        {
            // The arguments are swapped for the DAO: the text goes first, then the kind.
            return await new RealEstateTemplateDAO().GetBy(str, unit);
        }
        public async Task<AccountVO> GetFirstAccount()
        {
            return await new AccountDAO().GetFirstAccount();
        }
        public async Task<AccountVO> GetLastAccount()
        {
            return await new AccountDAO().GetLastAccount();
        }
        public async Task<IList<HRDictionaryVO>> GetHRDictionary(string code, HRDictionaryVO.EntityKinds entityKind, AccountVO.NodeTypes nodeType, bool addFormulaQuantity = false, OnceOffCalculationSettingVO.Types? type = null, List<HRDictionaryVO.EntityKinds> entityKinds = default)
        {
            // All options go to HRDictionaryBE; entityKinds is passed by name, and type stays null
            // unless the caller sets it.
            return await new HRDictionaryBE().GetBy(code, entityKind, nodeType, addFormulaQuantity, type, entityKinds: entityKinds);
        }
        public async Task<IList<EmployeeVO>> GetEmployee(string code, IList<Guid> ids, bool isInVacation = false, bool isActive = false)
        {
            // Both flags default to false and are passed to EmployeeBE.GetEmployeeListBy in the
            // same order.
            return await new EmployeeBE().GetEmployeeListBy(code, ids, isInVacation, isActive);
        }

        public async Task<IList<CostCenterVO>> GetCostCenters(string text)
        {
            // Fixes the object kind to CostCenter, unlike the three-argument GetCostCenters above,
            // which takes it from the caller.
            return await new CostCenterDAO().GetBy(text, CostCenterVO.ObjectKinds.CostCenter);
        }
        public async Task<IList<DocumentVO>> GetEmployeeDocument(string text)
        {
            // Fixes the node type to Sub, so the caller chooses only the text.
            return await new DocumentDAO().GetEmployeeDocumentsBy(AccountVO.NodeTypes.Sub, text);
        }
        public async Task<IList<ItemSerialNumberVO>> GetItemSerialNumbers(string text, Guid itemId, List<Guid> serialNumberIds)
        {
            // Goes to the DAO's GetItemSerialNumbersForSale, passing the item id and the serial
            // number id list unchanged.
            return await new ItemSerialNumberDAO().GetItemSerialNumbersForSale(text, itemId, serialNumberIds);
        }
        public async Task<IList<RepresentativeVO>> GetRepresentatives(string text, AccountVO.NodeTypes sub, CustomerSupplierVO customerSupplier, RepresentativeVO.Kinds kind, BranchVO branch = null)
        {
            // branch defaults to null and is passed with the customer-supplier and kind to
            // RepresentativeDAO.GetAll.
            return await new RepresentativeDAO().GetAll(text, sub, customerSupplier, kind, branch);
        }
        public IList<ReminderEntityVO> GetReminderEntity(string text)
        {
            // Unlike the other methods in this class, this call is synchronous: it returns the
            // list directly, with no Task.
            return new ReminderBE().GetReminderEntity(text);
        }
        public async Task<IList<BusVO>> GetBusBy(string text)
        {
            return await new BusBE().GetBusBy(text);
        }
        public async Task<RepresentativeVO> GetRepresentativeById(Guid id)
        {
            return await new RepresentativeDAO().GetRepresentativeBy(id);
        }

        #endregion

        #region Import from Excel
        public async Task<string> ImportFromExcel(AccountVO account, System.Data.DataTable list)
        {
            // Both the DataTable rows and the target account go to AccountBE.ImportFromExcel, and
            // the string it returns is passed back unchanged.
            return await new AccountBE().ImportFromExcel(account, list);
        }

        #endregion

        public async Task<IDictionary<CustomerSupplierVO, string>> GetCustomerByid(Guid customerSupplierId, bool IgnoreCreditLimitStopTransaction = true)
        {
            // IgnoreCreditLimitStopTransaction defaults to true here and is passed by name; the
            // result maps each CustomerSupplierVO to a string.
            return await new CustomerSupplierBE().GetCustomerByid(customerSupplierId, IgnoreCreditLimitStopTransaction: IgnoreCreditLimitStopTransaction);
        }
        public async Task<IList<InvoicePropertiesVO>> GetPropertAll(string text)
        {
            return await new CommonBE().GetPropertAll(text);
        }

        public async Task<IList<InvoicePropertiesVO>> GetProperty_Invoice_Voucher(string text)
        {
            return await new CommonBE().GetProperty_Invoice_Voucher(text);
        }

        public async Task<IList<StockTransferPropertyVO>> GetStockTransferPropertyVO(string text)
        {
            return await new StockTransferPropertyDAO().GetProbertyBy(text);
        }

        #region Vacation

        public async Task<IList<VacationVO>> GetVacationBy(string text)
        {
            return await new VacationDAO().GetBy(text);
        }

        #endregion

        public async Task<IList<VacationOrderVO>> GetVacationOrderBy(Guid emlpoyeeId)
        {
            // Reads through the DAO's GetVacationOrdersForReturnByEmployee, keyed only by the
            // employee id.
            return await new VacationOrderDAO().GetVacationOrdersForReturnByEmployee(emlpoyeeId);
        }

        public async Task<IList<VacationRequestVO>> GetVacationRequestBy(Guid emlpoyeeId)
        {
            return await new VacationRequestDAO().GetVacationRequestByEmployee(emlpoyeeId);
        }

        public async Task<IList<OnceOffCalculationSettingVO>> GetOnceOffCalculationBy(OnceOffCalculationSettingVO.Types endOfService_Type)
        {
            return await new OnceOffCalculationSettingDAO().GetOnceOffCalculationBy(endOfService_Type);
        }

        public async Task<IList<CashUpPropertyVO>> GetCashUpProperty(string text)
        {
            return await new CashUpPropertyDAO().GetCashupPropertiesBy(text);
        }
        public async Task<System.Collections.ArrayList> GetVouchersBy(DateTime fromdate, DateTime todate)
        {
            // Returns a non-generic ArrayList from VoucherBE, so callers must cast its elements.
            return await new VoucherBE().GetVouchersBy(fromdate, todate);
        }
        public async Task<IList<DiscountVO>> GetDiscountList()
        {
            return await new DiscountBE().GetDiscounts();
        }
        public async Task<IList<ProjectVO>> GetProjects(string code, ProjectVO.NodeTypes? nodeType = null)
        {
            return await new ProjectDAO().GetProjects(code, nodeType);
        }
        public async Task<IList<RealEstateVO>> GetRealEstateList(RealEstateVO.NodeTypes nodeType, string str)
        {
            // Passes true as a fixed second argument to RealEstateBE.GetAllForDropDownList, with
            // nodeType passed by name.
            return await new RealEstateBE().GetAllForDropDownList(str, true, nodeType: nodeType);
        }
        public async Task<IList<ShiftVO>> GetShiftSelectListBy(string text)
        {
            return await new ShiftBE().GetShiftSelectListBy(text);
        }

        public async Task<IList<CustomerSupplierVO>> GetCustomerBalance(IList<CustomerSupplierVO> customerList)
        {
            // Passes null as the second argument to CustomerSupplierBE.GetCustomerBalance.
            return await new CustomerSupplierBE().GetCustomerBalance(customerList, null);
        }
        public async Task<IList<TaskVO>> GetTasksBy(string text)
        {
            return await new TaskBE().GetTaskBy(text);
        }
    }
}
