using Business;
using Business.Accounts;
using Business.Commons;
using Business.Settings;
using Data;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR.HRCommon;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using FDM.Accounts;
using FDM.Settings;
using FDM.Store;
using System.Threading.Tasks;

namespace FDM.Commons
{
    /// <summary>
    /// Steps of the initial setup. Each method saves one entity through its own business object.
    /// </summary>
    public class SetupFDM : FDMBase
    {
        public async Task CurrencyPersist(CurrencyVO currency)
        {
           await new CurrencyBE().Persist(currency);
        }

        /// <summary>
        /// The current user is set only after the save completes. If Persist throws, the static
        /// user stays as it was.
        /// </summary>
        public async Task AdminPersist(UserVO user)
        {
            await new UserBE().Persist(user, null);
            Data.AppBaseEntity.Instance.UserCurrentStatic = user;
        }

        /// <summary>
        /// The company is stored as a BranchVO through the branch logic.
        /// </summary>
        public async Task CompanyPersist(BranchVO company)
        {
            await new BranchBE().Persist(company);
        }

        public async Task FinancialYearPersist(VoucherSettingsVO voucherSettings)
        {
            await new VoucherSettingsBE().Persist(voucherSettings);
        }
        /// <summary>
        /// Saves the financial year for the given branch, so the branch must already exist.
        /// </summary>
        public async Task<string> Persist(FinancialYearVO financialYear, BranchVO branch)
        {
             return await new FinancialYearBE().Persist(financialYear, branch);
        }

        /// <summary>
        /// What the jobs read on a new database and no page makes, in its plainest form, each through
        /// its form's own Persist; a row that is there already is kept, so running it again adds nothing.
        /// The default voucher types; the customer/supplier and invoice settings; a unit, an item class,
        /// the main store and an item group; a unit type, maintenance stages and modules, once-off equations; and, with a small chart of accounts made once (while the
        /// default customers account is unset), the default accounts, the receipt and payment types'
        /// cash and discount accounts, a customer and a supplier main group, the default sale and
        /// purchase taxes and invoice properties and the sale order properties (also where an earlier start made the chart).
        /// </summary>
        public async Task DefaultsPersist()
        {
            await new VoucherPropertiesFDM().CreateDefualtVouchers();
            await GetCustomerSupplierSetting();
            if (await GetInvoiceSettings() == null)
                await new SettingsFDM().Persist(new InvoiceSettingsVO());
            var attributes = new ItemAttributeFDM();
            foreach (var (kind, name) in new[] { (ItemAttributeVO.Kinds.Unit, "Piece"), (ItemAttributeVO.Kinds.ItemClass, "General") })
                if (await new ItemAttributeDAO().getFirstUnit(kind) == null)
                {
                    var attribute = await attributes.GetNewItemAttribute(kind);
                    (attribute.LocalName, attribute.EnglishName, attribute.ConversionRate) = (name, name, 1);
                    await attributes.Persist(attribute);
                }
            var stores = new StoreFDM();
            foreach (var (kind, name) in new[] { (StoreVO.Kinds.Store, "Main store"), (StoreVO.Kinds.ItemGroup, "General") })
                if ((await new StoreDAO().GetBy(kind)).Count == 0)
                {
                    var store = await stores.GetNewStore(kind);
                    (store.LocalName, store.EnglishName, store.IsMain) = (name, name, kind == StoreVO.Kinds.Store);
                    if (kind == StoreVO.Kinds.ItemGroup) store.Type = StoreVO.NodeTypes.Leaf;
                    await stores.Persist(store);
                }
            // A unit's type; a maintenance job's two stages (the default one and the next), element, model, kind of
            // work, part and defect; the once-off page's equation (a day of the default basic salary) and the end of
            // service page's (a month of it a year).
            var unitTypes = new FDM.RealEstate.RealEstateTemplateFDM();
            if ((await new Data.DAO.RealEstate.RealEstateTemplateDAO().GetBy("", RealEstateTemplateVO.Kinds.PropertyType)).Count == 0)
            {
                var unitType = await unitTypes.GetNew(RealEstateTemplateVO.Kinds.PropertyType);
                (unitType.LocalName, unitType.EnglishName) = ("Flat", "Flat");
                await unitTypes.Persist(unitType);
            }
            if (await new Data.DAO.Maintenance.MaintenanceStageDAO().GetLastNumber() == 0)
            {
                await new Business.Maintenance.MaintenanceStageBE().CreateDefaultProperty();
                var stage = await new FDM.Maintenance.MaintenanceStageFDM().GetNew();
                (stage.LocalName, stage.EnglishName) = ("Delivery stage", "Delivery stage");
                await new FDM.Maintenance.MaintenanceStageFDM().Persist(stage);
            }
            var modules = new FDM.Maintenance.MaintenancekindFDM();
            foreach (var (type, name) in new[] { (MaintenanceModuleVO.ModuleTypes.MaintenanceElement, "Device"), (MaintenanceModuleVO.ModuleTypes.MaintenanceModel, "Standard model"),
                (MaintenanceModuleVO.ModuleTypes.MaintenanceKind, "Repair"), (MaintenanceModuleVO.ModuleTypes.MaintenancePart, "Part"), (MaintenanceModuleVO.ModuleTypes.MaintenanceDefective, "Defect") })
                if ((await modules.GetBy("", type)).Count == 0)
                {
                    var module = await modules.GetNew(type, null);
                    (module.LocalName, module.EnglishName) = (name, name);
                    await modules.Persist(module);
                }
            var equations = new FDM.HR.HRCommon.OnceOffCalculationSettingFDM();
            foreach (var (type, name, equation) in new[] { (OnceOffCalculationSettingVO.Types.vacation_allowance, "Day of basic salary", "[Basic Saraly] / 30"),
                (OnceOffCalculationSettingVO.Types.EndOfService, "End of service", "[Basic Saraly] * [Working Days (End Of Service)] / 365") })
                if ((await new Data.DAO.HR.HRCommon.OnceOffCalculationSettingDAO().GetOnceOffCalculationBy(type)).Count == 0)
                {
                    var setting = await equations.GetNewOnceOffCalculationSetting();
                    (setting.LocalName, setting.EnglishName, setting.Type, setting.MathEquation) = (name, name, type, equation);
                    await equations.Persist(setting);
                }

            var defaults = await new AccountDefaultFDM().GetDefaultAccounts();
            var customersDefault = defaults.First(o => o.DefaultAccountType == AccountDefaultVO.DefaultAccountsTypes.Customers);
            // A database whose chart an earlier start made still gets the sale order properties it lacks.
            if (customersDefault.Account != null) { await SaleOrderProperties(); return; }
            var accounts = new AccountFDM();
            async Task<AccountVO> Account(long code, string name, AccountVO.AccountTypes type, AccountVO parent = null, AccountVO.NodeTypes node = AccountVO.NodeTypes.Sub)
            {
                var account = new AccountVO { Code = code, LocalName = name, EnglishName = name, AccountType = type, Parent = parent, Type = node };
                await accounts.Persist(account);
                return account;
            }
            const AccountVO.NodeTypes main = AccountVO.NodeTypes.Main;
            var assets = await Account(1, "Assets", AccountVO.AccountTypes.OtherCurrentAssest, null, main);
            var cash = await Account(11, "Cash", AccountVO.AccountTypes.OtherCurrentAssest, assets);
            await Account(12, "Bank", AccountVO.AccountTypes.Bank, assets);
            var stock = await Account(13, "Stock", AccountVO.AccountTypes.OtherCurrentAssest, assets);
            var customers = await Account(14, "Accounts receivable", AccountVO.AccountTypes.AccountsReceivable, assets, main);
            var liabilities = await Account(2, "Liabilities", AccountVO.AccountTypes.OtherCurrentLiability, null, main);
            var suppliers = await Account(21, "Accounts payable", AccountVO.AccountTypes.AccountsPayable, liabilities, main);
            var vat = await Account(22, "VAT", AccountVO.AccountTypes.OtherCurrentLiability, liabilities);
            var equity = await Account(3, "Equity", AccountVO.AccountTypes.Equity, null, main);
            await Account(31, "Capital", AccountVO.AccountTypes.Equity, equity);
            var profitAndLoss = await Account(32, "Profit and loss", AccountVO.AccountTypes.Equity, equity);
            var sales = await Account(41, "Sales", AccountVO.AccountTypes.Income, await Account(4, "Revenues", AccountVO.AccountTypes.Income, null, main));
            var expenses = await Account(5, "Expenses", AccountVO.AccountTypes.Expense, null, main);
            var cost = await Account(51, "Cost of sales", AccountVO.AccountTypes.CostofGoodsSold, expenses);
            await Account(52, "General expenses", AccountVO.AccountTypes.Expense, expenses);
            var discounts = await Account(53, "Discounts", AccountVO.AccountTypes.Expense, expenses);

            foreach (var row in defaults.Where(o => o.Account == null))
                row.Account = row.DefaultAccountType switch
                {
                    AccountDefaultVO.DefaultAccountsTypes.Customers => customers,
                    AccountDefaultVO.DefaultAccountsTypes.Suppliers => suppliers,
                    AccountDefaultVO.DefaultAccountsTypes.NetProfit or AccountDefaultVO.DefaultAccountsTypes.NetLose or AccountDefaultVO.DefaultAccountsTypes.ProfitAndLoss
                        or AccountDefaultVO.DefaultAccountsTypes.PeriodProfit or AccountDefaultVO.DefaultAccountsTypes.PeriodLoss => profitAndLoss,
                    _ => null
                };
            await new AccountDefaultFDM().Persist(defaults.Where(o => o.Account != null).ToList());

            // A receipt or payment is booked against its type's opposite (cash) and discount accounts, and sends the
            // administrator a follow-up (no page sets a type's follow-up; the voucher follow-up report lists them).
            foreach (var kind in new[] { VoucherVO.VoucherKinds.Receipt, VoucherVO.VoucherKinds.Payment })
                if (await new VoucherPropertiesDAO().GetVoucherPropertyDefault(kind) is { AccountOpposite: null } voucherType)
                {
                    (voucherType.AccountOpposite, voucherType.AccountDiscount) = (cash, discounts);
                    (voucherType.AutoFollowup, voucherType.UserFollowup) = (true, await new Data.DAO.UserDAO().GetUserAdmin());
                    await new VoucherPropertiesFDM().Persist(voucherType);
                }

            var parties = new CustomerSupplierFDM();
            var groups = new System.Collections.Generic.Dictionary<CustomerSupplierVO.Kinds, AccountVO>();
            foreach (var (kind, name) in new[] { (CustomerSupplierVO.Kinds.Customer, "Customers"), (CustomerSupplierVO.Kinds.Supplier, "Suppliers") })
                if ((await parties.GetAll(kind, CustomerSupplierVO.NodeTypes.Main)).Count == 0)
                {
                    var group = await parties.GetNewCustSupp(null, kind);
                    (group.LocalName, group.EnglishName, group.NodeType) = (name, name, CustomerSupplierVO.NodeTypes.Main);
                    // Saved, not merged, so the group's new account is saved with it.
                    await new CustomerSupplierBE().Persist(group, false, true);
                    groups[kind] = group.Account;
                }
            var taxes = new TaxFDM();
            foreach (var kind in new[] { TaxVO.TaxKinds.SaleTax, TaxVO.TaxKinds.PurchaseTax })
                if ((await GetDefaultTax(kind)).Id == System.Guid.Empty)
                {
                    var tax = await taxes.GetNewTax();
                    (tax.LocalName, tax.EnglishName, tax.TaxKind, tax.PercentageTax, tax.IsDefault, tax.AccountTax) = ("VAT", "VAT", kind, 15, true, vat);
                    await taxes.Persist(tax);
                }
            var invoices = new InvoiceFDM();
            // A credit invoice's party is booked on the debit (sale) or credit (purchase) account: its group's.
            foreach (var (kind, name, debit, credit) in new[] { (InvoiceVO.Kinds.Sale, "Sale invoice", groups.GetValueOrDefault(CustomerSupplierVO.Kinds.Customer), sales),
                (InvoiceVO.Kinds.Purchase, "Purchase invoice", stock, groups.GetValueOrDefault(CustomerSupplierVO.Kinds.Supplier)) })
                if (await new InvoicePropertiesDAO().GetInvoicePropertyDefault(kind) == null)
                {
                    var property = await invoices.GetNew();
                    (property.LocalName, property.EnglishName, property.InvoiceKind, property.IsDefault, property.IsPost) = (name, name, kind, 1, true);
                    (property.AccountDebit, property.AccountCredit, property.AccountStock, property.AccountCost) = (debit, credit, stock, cost);
                    await invoices.Persist(property);
                }
            await SaleOrderProperties();
            // Of the kind the API prices an order's rows with, and of the kind an order made or read without a property takes,
            // each on the account of the first customers main group that has one (the Customers group made above), else on the
            // default customers account.
            async Task SaleOrderProperties()
            {
                var orders = new OrderFDM();
                AccountVO client = null;
                foreach (var (kind, name) in new[] { (OrderVO.Kinds.Individual, "Sale order"), (OrderVO.Kinds.Order, "Sale order (Order)") })
                    if (await new OrderPropertiesDAO().GetDefualtProbertyBy(OrderVO.OrderTypes.Sale, true, false, kind) == null)
                    {
                        var order = await orders.GetNew();
                        (order.LocalName, order.EnglishName, order.OrderType, order.OrderKind, order.IsDefault) = (name, name, OrderVO.OrderTypes.Sale, kind, 1);
                        order.AccountClient = client ??= (await new CustomerSupplierFDM().GetAll(CustomerSupplierVO.Kinds.Customer, CustomerSupplierVO.NodeTypes.Main)).FirstOrDefault(o => o.Account != null)?.Account
                            ?? customersDefault.Account;
                        await orders.Persist(order);
                    }
            }
        }

    }
}
