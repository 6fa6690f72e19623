/*
 * Serves ledger, trial balance and balance sheet reports by unpacking one shared Search object
 * into long positional argument lists for TrialBalanceBE, CostCenterTrialBalanceBE, TeacherBE and
 * several DAOs. GetTrialBalanceBy and GetCostCenterTrialBalanceBy pick the Comparison, Monthly or
 * Yearly method from Search.Type and fall back to the general trial balance for any other type.
 * GetBalanceSheet picks its account type list from AccountTypeReport. The TeacherBE ledger queries
 * share a common leading run of fourteen arguments and differ only in their trailing ones. Nothing
 * is stored between calls, because each method builds the objects it calls.
 */
namespace FDM.Accounts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using Business.Accounts;
    using Business.RealEstate;
    using Data;
    using Data.DAO.Accounts;
    using Data.DAO.Commons;
    using Data.DAO.Construction;
    using Data.DAO.Settings;
    using Data.VO.Accounts;
    using Data.VO.Accounts.Representative;
    using Data.VO.Commons;
    using Data.VO.Construction;
    using Data.VO.RealEstate;

    /// <summary>
    /// FDM.Accounts.TeacherFDM
    /// </summary>
    /// <date>08-07-2009</date>
    public class TeacherFDM : FDMBase
    {
        /// <summary>
        /// Carries the filters unpacked by the methods that take a Search; Code, From, To and
        /// Branch come from the base search type.
        /// </summary>
        public class Search : BaseFromToSearch
        {
            /// <summary>
            /// Read only by GetTeacherBy.
            /// </summary>
            public bool ViewInvoiceDetails { get; set; }

            /// <summary>
            /// FromCode and ToCode are passed together by each TeacherBE ledger query that takes a
            /// Search.
            /// </summary>
            public int FromCode { get; set; }

            public int ToCode { get; set; }

            public UserVO User { get; set; }

            public string SpecialNumber { get; set; }

            /// <summary>
            /// Forwarded only by GetTeacherBy, as are Note and Reference.
            /// </summary>
            public string BookNumber { get; set; }

            public string Document { get; set; }

            public string Note { get; set; }

            public string Reference { get; set; }

            /// <summary>
            /// It gets the account that specifies the client card in the Teacher search panel.
            /// </summary>
            /// <date>09/07/2009</date>
            public System.Guid AccountId { get; set; }

            /// <summary>
            /// Forwarded only by GetGeneralLedgerBy, as its last argument.
            /// </summary>
            public Guid PropertyID { get; set; }

            /// <summary>
            /// It gets the account that sub account code specifies in the Teacher search panel.
            /// </summary>
            /// <date>09/07/2009</date>
            public AccountVO AccountMain { get; set; }

            /// <summary>
            /// It gets the account that sub account code specifies in the Teacher search panel.
            /// </summary>
            /// <date>09/07/2009</date>
            public CostCenterVO costCenterMain { get; set; }

            /// <summary>
            /// Customer or supplier kind filter, used only by GetCustomerSupplierBalanceBy.
            /// </summary>
            public CustomerSupplierVO.Kinds ClientKind { get; set; }

            /// <summary>
            /// It gets the board type defining which type will be shown in the Trial Balance.
            /// </summary>
            /// <date>09/07/2009</date>
            public TrialBalanceVO.Types Type { get; set; }

            /// <summary>
            /// Nullable, so null reaches TeacherBE when no voucher kind is set.
            /// </summary>
            public VoucherVO.VoucherKinds? VoucherKind { get; set; }

            public CostCenterVO.RangeKinds RangeKind { get; set; }

            /// <summary>
            /// Gets/Sets the representative of the customer or supplier of the teacher.
            /// </summary>
            /// <date>11.10.2011 15:40</date>
            public virtual RepresentativeVO Representative { get; set; }

            /// <summary>
            /// Passed as the second argument to the Comparison, Monthly and Yearly trial balance
            /// methods. The general trial balance path does not take it.
            /// </summary>
            public int Numbers { get; set; }

            /// <summary>
            /// Forwarded by every trial balance path, by both balance sheet paths and by
            /// GetCustomerSupplierBalanceBy.
            /// </summary>
            public bool ShowZeroAccount { get; set; }

            public bool ShowParent { get; set; }

            /// <summary>
            /// Sent to GetTeacherBy together with PeriodDays and PeriodCount; those two are passed
            /// whatever this flag holds.
            /// </summary>
            public bool EnableAging { get; set; }

            public CurrencyVO Currency { get; set; }

            /// <summary>
            /// Starts empty, so an unset account filter reaches the callee as an empty list, not
            /// null. CustomerIds, CostCenterIds, ParentIds and ProjectIds start the same way.
            /// </summary>
            public IList<System.Guid> accountIds { get; set; } = new List<System.Guid>();

            public IList<System.Guid> CustomerIds { get; set; } = new List<System.Guid>();

            public IList<AccountVO> AccountList { get; set; }

            public IList<CustomerSupplierVO> CustomerSupplierList { get; set; }

            public List<System.Guid> ParentIds { get; set; } = new List<Guid>();

            public ReportTypes ReportTypes { get; set; }

            public int TreeLevel { get; set; }

            public bool PreviousBalance { get; set; }

            public bool GroupByDate { get; set; }

            public bool IsFullFetched { get; set; }

            /// <summary>
            /// Read only by GetCostCenterAccountTeacherBy.
            /// </summary>
            public bool IgnoreCostCenterInInvoiceVoucher { get; set; }

            public IList<System.Guid> CostCenterIds { get; set; } = new List<System.Guid>();

            /// <summary>
            /// This property, not ReportTypes, is what GetCostCenterTeacherBy and
            /// GetProjectTeacherBy forward.
            /// </summary>
            public ReportTypes ReportType { get; set; }

            public List<System.Guid> ProjectIds { get; set; } = new List<System.Guid>();

            public bool AggregationAccounts { get; set; }

            public bool AggregationEntryVouchers { get; set; }

            /// <summary>
            /// Selects the path in GetBalanceSheet. Zero, the int default, takes the balance sheet
            /// account types, and any other value takes the income statement types.
            /// </summary>
            public int AccountTypeReport { get; set; }

            /// <summary>
            /// Defaults to true, so GetTeacherBy passes true unless the caller clears it.
            /// </summary>
            public bool ShowChequeNumbers { get; set; } = true;

            /// <summary>
            /// With PeriodDays, this defaults to four periods of 30 days. Both are ints and go to
            /// GetTeacherBy as PeriodDays then PeriodCount, so a swap would still compile.
            /// </summary>
            public int PeriodCount { get; set; } = 4;

            public int PeriodDays { get; set; } = 30;

            /// <summary>
            /// Defaults to Yes and is the last argument of GetTeacherBy.
            /// </summary>
            public virtual CommonVO.ToggleOption PrintFetchAll { get; set; } = CommonVO.ToggleOption.Yes;

            /// <summary>
            /// Filled at construction from AccountTypes_Report, as is the income statement list
            /// below, so each new Search starts with whatever those calls return.
            /// </summary>
            public IList<int> AccountTypesBalanceSheet { get; set; } = AccountTypes_Report.getAccountTypesBalanceSheet();

            public IList<int> AccountTypesIncomeStatment { get; set; } = AccountTypes_Report.getAccountTypesIncomeStatment();
        }

        /// <summary>
        /// Dispatches on Type. Comparison, Monthly and Yearly each call their own TrialBalanceBE
        /// method with the same ten arguments, and any other value falls through to
        /// GetGeneralTrialBalance. For example, Type Monthly with Numbers 3 reaches
        /// GetMonthlyTrialBalance with 3 as its second argument.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetTrialBalanceBy(Search search)
        {
            var be = new TrialBalanceBE();
            if (search.Type == TrialBalanceVO.Types.Comparison)
            {
                return await be.GetMonthlyComparisonTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                    search.AccountMain);
            }

            if (search.Type == TrialBalanceVO.Types.Monthly)
            {
                return await be.GetMonthlyTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                    search.AccountMain);
            }

            if (search.Type == TrialBalanceVO.Types.Yearly)
            {
                return await be.GetYearlyTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                    search.AccountMain);
            }

            // The argument order differs from the branches above: ShowParent, ShowZeroAccount,
            // Currency, Branch, TreeLevel, From, To, AccountMain, with neither Type nor Numbers.
            return await be.GetGeneralTrialBalance(search.ShowParent, search.ShowZeroAccount, search.Currency, search.Branch, search.TreeLevel, search.From, search.To, search.AccountMain);
        }

        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetTaxReturnTotalBy(Search search)
        {
            return await new TrialBalanceBE().GetTaxReturnTotalBy(search.Currency, search.Branch, search.From, search.To);
        }

        /// <summary>
        /// Same dispatch as GetTrialBalanceBy, but on CostCenterTrialBalanceBE and with
        /// costCenterMain in place of AccountMain as the last argument.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetCostCenterTrialBalanceBy(Search search)
        {
            var be = new CostCenterTrialBalanceBE();
            if (search.Type == TrialBalanceVO.Types.Comparison)
            {
                return await be.GetMonthlyComparisonTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                search.costCenterMain);
            }

            if (search.Type == TrialBalanceVO.Types.Monthly)
            {
                return await be.GetMonthlyTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                search.costCenterMain);
            }

            if (search.Type == TrialBalanceVO.Types.Yearly)
            {
                return await be.GetYearlyTrialBalance(
                    search.Type,
                    search.Numbers,
                    search.From,
                    search.To,
                    search.Currency,
                    search.Branch,
                    search.ShowParent,
                    search.ShowZeroAccount,
                    search.TreeLevel,
                    search.costCenterMain);
            }

            return await be.GetGeneralTrialBalance(search.ShowParent, search.ShowZeroAccount, search.Currency, search.Branch, search.TreeLevel, search.From, search.To, search.costCenterMain);
        }

        /// <summary>
        /// Forwards 26 values, the longest list in this class. The first fourteen, Code through
        /// GroupByDate, are the run shared with the other TeacherBE ledger queries. They are
        /// followed by the aggregation, fetch, note, reference, book, invoice detail, cheque,
        /// aging, period and print options.
        /// </summary>
        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetTeacherBy(Search search)
        {
            return await new TeacherBE().GetTeacherBy(search.Code, search.accountIds, search.CustomerIds, search.CostCenterIds, search.From, search.To, search.Currency, search.FromCode, search.ToCode, search.Branch, search.VoucherKind, search.PreviousBalance, search.RangeKind, search.GroupByDate, search.AggregationAccounts, search.IsFullFetched, search.Note, search.Reference, search.AggregationEntryVouchers, search.BookNumber, search.ViewInvoiceDetails, search.ShowChequeNumbers, search.EnableAging, search.PeriodDays, search.PeriodCount, search.PrintFetchAll);
        }

        /// <summary>
        /// The only synchronous method in this class; it returns the periods straight from
        /// TrialBalanceBE without awaiting.
        /// </summary>
        public IList<BalanceSheetPeriod> GetBalanceSheetPeriods()
        {
            return new TrialBalanceBE().GetBalanceSheetPeriods();
        }

        /// <summary>
        /// It gets all of the teacher according to the given search parameters.
        /// </summary>
        /// <param name="search">Search parameters.</param>
        /// <returns>IList<TeacherVO>.</returns>
        /// <date>08/07/2009</date>
        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetGeneralLedgerBy(Search search)
        {
            // Takes the common fourteen arguments and adds PropertyID at the end.
            return await new TeacherBE().GetGeneralLedgerBy(search.Code, search.accountIds, search.CustomerIds, search.CostCenterIds, search.From, search.To, search.Currency, search.FromCode, search.ToCode, search.Branch, search.VoucherKind, search.PreviousBalance, search.RangeKind, search.GroupByDate, search.PropertyID);
        }

        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetCostCenterTeacherBy(Search search)
        {
            // Adds ProjectIds and ReportType after the common fourteen; GetProjectTeacherBy passes
            // the same list to a different TeacherBE method.
            return await new TeacherBE().GetCostCenterTeacherBy(search.Code, search.accountIds, search.CustomerIds, search.CostCenterIds, search.From, search.To, search.Currency, search.FromCode, search.ToCode, search.Branch, search.VoucherKind, search.PreviousBalance, search.RangeKind, search.GroupByDate, search.ProjectIds, search.ReportType);
        }

        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetCostCenterAccountTeacherBy(Search search)
        {
            // Adds IgnoreCostCenterInInvoiceVoucher and then ProjectIds after the common fourteen,
            // and takes no report type.
            return await new TeacherBE().GetCostCenterAccountTeacherBy(search.Code, search.accountIds, search.CustomerIds, search.CostCenterIds, search.From, search.To, search.Currency, search.FromCode, search.ToCode, search.Branch, search.VoucherKind, search.PreviousBalance, search.RangeKind, search.GroupByDate, search.IgnoreCostCenterInInvoiceVoucher, search.ProjectIds);
        }

        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetCustomerSupplierBalanceBy(Search search)
        {
            // Filters by the customer, account and cost center id lists, ParentIds and ClientKind,
            // together with the date range, ShowZeroAccount, Branch and Currency.
            return await new TrialBalanceBE().GetCustomerSupplierBalanceBy(search.From, search.To, search.CustomerIds, search.accountIds, search.ShowZeroAccount, search.ClientKind, search.Branch, search.Currency, search.CostCenterIds, search.ParentIds);
        }

        public async System.Threading.Tasks.Task<IList<TrialBalanceVO>> GetBalanceSheet(Search search)
        {
            var be = new TrialBalanceBE();
            // Zero passes the balance sheet account types as the main list and the income
            // statement types as a later argument. For example, AccountTypeReport 1 instead passes
            // the income statement types as the main list and null in that later slot.
            if (search.AccountTypeReport == 0)
            {
                return await be.BalanceSheet(search.ShowParent, search.ShowZeroAccount, search.Currency, search.Branch, search.TreeLevel, search.From, search.To, search.AccountTypesBalanceSheet, search.AccountMain, search.AccountTypesIncomeStatment, search.AccountTypeReport, search.CostCenterIds);
            }

            return await be.BalanceSheet(search.ShowParent, search.ShowZeroAccount, search.Currency, search.Branch, search.TreeLevel, search.From, search.To, search.AccountTypesIncomeStatment, search.AccountMain, null, search.AccountTypeReport, search.CostCenterIds);
        }

        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetCostCenterBy(Search search)
        {
            // Reads the DAO directly, using only Code, AccountId and the date range.
            return await new TeacherDAO().GetCostCenterBy(search.Code, search.AccountId, search.From, search.To);
        }

        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetByVoucherId(Guid voucherId)
        {
            return await new TeacherBE().GetByVoucherId(voucherId);
        }

        public async System.Threading.Tasks.Task<IList<AccountVO>> GetChildren(AccountVO account)
        {
            return await new AccountBE().GetChildren(account);
        }

        public async System.Threading.Tasks.Task<Dictionary<string, object>> GetLedgerSetting()
        {
            return await new CustomerSupplierSettingDAO().GetLedgerSetting();
        }

        public async System.Threading.Tasks.Task<List<Guid>> GetCostCenterByParent(IList<Guid> mainIds)
        {
            return await new CostCenterDAO().GetCostCenterByParent(mainIds);
        }

        public async System.Threading.Tasks.Task<IList<ContactVO>> GetContactBy(Search search)
        {
            // CustomerIds is the only id filter, used together with the date range, Code and
            // Branch.
            return await new ContactDAO().GetContactBy(search.CustomerIds, search.From, search.To, search.Code, search.Branch);
        }

        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> getCustSuppByRepresentative(RepresentativeVO representative)
        {
            return await new CustomerSupplierDAO().getCustSuppByRepresentative(representative);
        }

        public async System.Threading.Tasks.Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(string code, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType, Guid customerSupplierId)
        {
            return await new CustomerSupplierDAO().GetCustomerSuppliersBy(code, kind, nodeType, customerSupplierId);
        }

        public async System.Threading.Tasks.Task<List<Guid>> GetProjectsByParent(IList<Guid> mainIds)
        {
            return await new ProjectDAO().GetProjectsByParent(mainIds);
        }

        public async System.Threading.Tasks.Task<IList<TeacherVO>> GetProjectTeacherBy(Search search)
        {
            return await new TeacherBE().GetProjectTeacherBy(search.Code, search.accountIds, search.CustomerIds, search.CostCenterIds, search.From, search.To, search.Currency, search.FromCode, search.ToCode, search.Branch, search.VoucherKind, search.PreviousBalance, search.RangeKind, search.GroupByDate, search.ProjectIds, search.ReportType);
        }
    }
}
