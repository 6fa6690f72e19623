/*
 * Describes one web menu entry and the catalogue of pages an entry can point at. Each PageRoutes
 * member is tagged with attributes: PageUserKind lists the online user kinds that may open the
 * page, and PageProject places it in a module, optionally under one or more menu groups and with a
 * mode type. The static helpers read these tags back by reflection, finding the enum field by the
 * value's name. A page with no PageUserKind tag is treated as open to every user kind.
 * GetCurrentWebProject maps the running entry assembly's name onto a ProjectModules value.
 */
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Maintenance;
using Data.VO.RealEstate;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static Data.VO.Accounts.CustomerSupplierVO;
using static Data.VO.Accounts.Cashup.CashUpPropertyVO;
using static Data.VO.HR.HRDictionaryVO;
using static Data.VO.HR.Salary.SalaryOnceOffVO;
using static Data.VO.RealEstate.RealEstateTemplateVO;
using static Data.VO.Store.InvoiceVO;
using static Data.VO.Store.ItemAttributeVO;

namespace Data.VO.Online
{
    /// <summary>
    /// Menu entry record holding a Code, Number and PageId, the module and page it targets, its
    /// access type, an optional external link and icon class, visibility and card flags, and a
    /// Parent entry through which entries can nest.
    /// </summary>
    public class WebMenuVO
        : AppBaseEntity
    {
        /// <summary>
        /// GetCurrentWebProject parses text into this enum, so member names must match the entry
        /// assembly name with "Web" removed; for example, an assembly named HRWeb gives "HR" and so
        /// HR.
        /// </summary>
        public enum ProjectModules
        {
            Main = 0,
            Common = 1,
            General = 2,
            Settings = 3,
            Accounting = 4,
            RealEstate = 5,
            HR = 6,
            Maintenance = 7,
            Inventory = 8,
            School = 9
        }
        /// <summary>
        /// Menu groups a page can sit under inside its module. PageProject takes one group or
        /// several, so a page such as VoidedInvoiceItem is listed under both Invoices and Reports.
        /// </summary>
        public enum GroupRoutes
        {
            General = 0,
            Reports = 1,
            Vouchers = 2,
            Invoices = 3,
            Orders = 4,
            stockTransfers = 5,
            Leases = 6,
            Salary = 7,
            Vacation = 8,
            TimeSheet = 9,
            Jobs = 10,
            Requests = 11,
            AI = 12
        }
        public enum PageAccessTypes
        { Private = 0, Public = 1, Both = 2 }
        /// <summary>
        /// AllowMultiple keeps its default of false, so a page carries at most one of these and the
        /// GetCustomAttribute call in GetPageProject never meets two.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public sealed class PageProjectAttribute : Attribute
        {
            public ProjectModules ProjectRoute { get; }
            public GroupRoutes? GroupRoute { get; }
            /// <summary>
            /// Null when a constructor without groups is used, as on Cheque, RealEstate or
            /// Settings, so readers must check for null before iterating. A single group is wrapped
            /// into a one-element array.
            /// </summary>
            public GroupRoutes[] GroupRouteList { get; }
            /// <summary>
            /// Set only by the constructors that take a Type and null otherwise; for example,
            /// Voucher records typeof(VoucherPropertiesVO) here.
            /// </summary>
            public Type ModeType { get; }
            public PageProjectAttribute(ProjectModules projectRoute)
            { ProjectRoute = projectRoute; }
            public PageProjectAttribute(ProjectModules projectRoute, GroupRoutes groupRoute)
            { ProjectRoute = projectRoute; GroupRouteList = new[] { groupRoute }; }
            public PageProjectAttribute(ProjectModules projectRoute, GroupRoutes[] groupRoutes)
            { ProjectRoute = projectRoute; GroupRouteList = groupRoutes; }
            public PageProjectAttribute(ProjectModules projectRoute, Type parameterType)
            { ProjectRoute = projectRoute; ModeType = parameterType; }
            public PageProjectAttribute(ProjectModules projectRoute, GroupRoutes groupRoute, Type parameterType)
            { ProjectRoute = projectRoute; GroupRouteList = [groupRoute]; ModeType = parameterType; }
            public PageProjectAttribute(ProjectModules projectRoute, GroupRoutes[] groupRoutes, Type parameterType)
            { ProjectRoute = projectRoute; GroupRouteList = groupRoutes; ModeType = parameterType; }
        }
        /// <summary>
        /// Like PageProjectAttribute, at most one per page, so the GetCustomAttribute call in
        /// GetPageUserKinds has a single match or none.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public sealed class PageUserKindAttribute(params OnlineUserVO.OnlineUserKind[] onlineUserKindLists) : Attribute
        {
            /// <summary>
            /// The params array is copied into a set, so a repeated kind collapses to one entry.
            /// Listing None opens the page to every kind in both filters below. An attribute given
            /// no kinds builds an empty set that admits no user kind at all.
            /// </summary>
            public HashSet<OnlineUserVO.OnlineUserKind> OnlineUserKindList { get; } = new(onlineUserKindLists);
        }
        /// <summary>
        /// Members have implicit values numbered by position from Home = 0, so inserting a member
        /// in the middle renumbers every later one and changes the numeric form of PageRoute.
        /// GetPageRoutesByUserKind also returns pages in this order.
        /// </summary>
        public enum PageRoutes
        {
            /// <summary>
            /// Home, Login, Error and Culture carry no PageUserKind, so IsUserKindAllowed returns
            /// true for them and GetPageRoutesByUserKind lists them even when the kind is null.
            /// </summary>
            Home,
            Login,
            /// <summary>
            /// Dashboard is restricted to four user kinds but has no PageProject, so GetPageProject
            /// returns null for it.
            /// </summary>
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee, OnlineUserVO.OnlineUserKind.Tenant, OnlineUserVO.OnlineUserKind.Landlord)]
            Dashboard,
            Error,
            Culture,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            WebsiteSettings,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            About,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.General)]
            Document,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.General, typeof(ClassificationVO.ClassificationTypes))]
            Classification,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.General, typeof(EntityKinds))]
            HRDictionary,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            UserTracker,
            /// <summary>
            /// The three-argument form puts the page in one group, Vouchers, and records its mode
            /// type.
            /// </summary>
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Vouchers,typeof(VoucherPropertiesVO))]
            Voucher,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Landlord, OnlineUserVO.OnlineUserKind.Tenant)]
            [PageProject(ProjectModules.Accounting)]
            Cheque,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            TrialBalance,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            Ledger,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            GeneralLedger,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            BalanceSheet,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            IncomeStatement,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, WebMenuVO.GroupRoutes.Reports)]
            VoucherFollowup,
            /// <summary>
            /// A module plus a type, with no group, leaves GroupRouteList null and sets only
            /// ModeType.
            /// </summary>
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Accounting, typeof(CustomerSupplierVO.Kinds))]
            CustomerSupplier,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, typeof(CashUpPropertyVO))]
            CashUp,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Reports)]
            ItemAnalysis,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Reports)]
            ItemBalance,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Reports)]
            SerialNumber,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Reports)]
            ItemExpiryDate,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Invoices, typeof(InvoicePropertiesVO))]
            Invoice,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, WebMenuVO.GroupRoutes.Invoices)]
            ShoppingList,
            /// <summary>
            /// The bracketed list goes to the GroupRoutes[] constructor, placing the page under
            /// Invoices and Reports at once.
            /// </summary>
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices,GroupRoutes.Reports])]
            VoidedInvoiceItem,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            GeneralInventory,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            PerpetualInvoices,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            ItemMovement,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            ItemMovementDetails,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            TotalItemMovement,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            Subscription,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            GeneralItemUnits,
                [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            InvoiceVoucher,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            InvoiceOrder,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            InvoiceAging,
            /// <summary>
            /// Combines several groups with a mode type through the last constructor, so both
            /// GroupRouteList and ModeType are filled.
            /// </summary>
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports], typeof(InvoiceVO.Kinds))]
            ConvertedInvoice,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Invoices, GroupRoutes.Reports])]
            InvoicePaymentSummary,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.Orders, typeof(OrderPropertiesVO))]
            Order,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.Orders, GroupRoutes.Reports])]
            OrderItemStatus,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.stockTransfers, typeof(StockTransferPropertyVO))]
            StockTransfer,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, [GroupRoutes.stockTransfers, GroupRoutes.Reports])]
            StockAdjustment,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General)]
            Item,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General)]
            Store,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General)]
            Group,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General, typeof(ItemAttributeVO.Kinds))]
            ItemAttribute,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General)]
            PricePlan,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Inventory, GroupRoutes.General)]
            ShelfQuantity,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.RealEstate)]
            RealEstate,
            /// <summary>
            /// Because None is in the list, every user kind is admitted, so the other three kinds
            /// listed here change neither IsUserKindAllowed nor GetPageRoutesByUserKind.
            /// LeaseRequest below works the same way.
            /// </summary>
            [PageProject(ProjectModules.RealEstate), PageUserKind(OnlineUserVO.OnlineUserKind.None, OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Landlord, OnlineUserVO.OnlineUserKind.Tenant)]
            RealEstateUnite,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.RealEstate, GroupRoutes.General, typeof(RealEstateTemplateVO.Kinds))]
            RealEstateTemplate,
            /// <summary>
            /// Both attributes share one bracket here. Their order does not matter, because each
            /// lookup asks for its own attribute type.
            /// </summary>
            [PageProject(ProjectModules.RealEstate, WebMenuVO.GroupRoutes.Leases), PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Landlord, OnlineUserVO.OnlineUserKind.Tenant)]
            Lease,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.RealEstate, WebMenuVO.GroupRoutes.Reports)]
            LeaseReport,
            [PageProject(ProjectModules.RealEstate), PageUserKind(OnlineUserVO.OnlineUserKind.None, OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Landlord, OnlineUserVO.OnlineUserKind.Tenant)]
            LeaseRequest,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.RealEstate, WebMenuVO.GroupRoutes.Reports)]
            LeasePaymentsReport,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR)]
            Employee,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Salary)]
            SalaryDetailReport,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.HR, GroupRoutes.Salary)]
            SalaryCalculation,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Salary)]
            SalaryElement,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.HR, GroupRoutes.Salary, typeof(Data.VO.HR.Salary.SalaryOnceOffVO.Kinds))]
            SalaryOnceOff,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Salary)]
            SalaryMonthly,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            VacationBalanceReport,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            VacationRequest,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            Vacation,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            VacationCalculation,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            VacationOrder,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.HR, GroupRoutes.Vacation)]
            EndOfService,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.TimeSheet)]
            TimeSheetEmployee,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.TimeSheet)]
            AttendanceEmployeeSummary,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.TimeSheet)]
            AttendanceShiftEmployee,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Employee)]
            [PageProject(ProjectModules.HR, GroupRoutes.TimeSheet)]
            AttendanceEmployeeReport,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management, OnlineUserVO.OnlineUserKind.Landlord, OnlineUserVO.OnlineUserKind.Tenant)]
            [PageProject(ProjectModules.Maintenance, GroupRoutes.Requests, typeof(MaintenanceRequestPropertyVO))]
            MaintenanceRequest,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Maintenance, GroupRoutes.Jobs, typeof(MaintenanceJobPropertyVO))]
            MaintenanceJob,
            /// <summary>
            /// GradeFee carries neither attribute, so every user kind is allowed and GetPageProject
            /// returns null for it.
            /// </summary>
            GradeFee,

            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            Settings,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            CompanySetting,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            Menu,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            User,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            OnlineUser,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings, GroupRoutes.AI)]
            OCR,
            [PageUserKind(OnlineUserVO.OnlineUserKind.Management)]
            [PageProject(ProjectModules.Settings)]
            RecycleBin,
            // Pages the website settings and the route lists test by name; this program has no page for them.
            MaintenanceRequestsDetails,
            OwnerRequestsDetails,
            WorkRequestForm,
            ManagementDashboard,
            OnlinePublicHomePage,
            PasswordSetting,
            EmployeeSelfServiceProfile,
            EmployeeSelfServiceUpdate,
            ProfileView,
            // The web test page (WebCommon PageTest).
            Test
        }
        public virtual string Code { get; set; }
        public virtual int Number { get; set; }
        public virtual string PageId { get; set; }
        public virtual ProjectModules? ProjectModule { get; set; }
        /// <summary>
        /// Nullable, so an entry may have no page route set at all.
        /// </summary>
        public virtual PageRoutes? PageRoute { get; set; }
        public virtual PageAccessTypes PageAccessType { get; set; }
        public virtual string PageMode { get; set; }
        public virtual string ExternalLink { get; set; }
        public virtual string IconCssClass { get; set; }
        /// <summary>
        /// New entries start visible unless a caller clears the flag.
        /// </summary>
        public virtual bool Visible { get; set; } = true;
        public virtual bool IsCard { get; set; }
        /// <summary>
        /// Points to another WebMenuVO, so entries can form a tree through this reference.
        /// </summary>
        public virtual WebMenuVO Parent { get; set; }
        /// <summary>
        /// Derives the current module from the entry assembly's name and either returns the
        /// matching ProjectModules value or throws. Both outcomes are also written to the console.
        /// </summary>
        public static ProjectModules GetCurrentWebProject()
        {
            // Replace removes every case-sensitive "Web", not just a suffix, so "WebHRWeb" also
            // gives "HR" while "HRweb" keeps "web". If there is no entry assembly or no name, null
            // passes through to the check below.
            string? projectNameString = Assembly.GetEntryAssembly()?.GetName().Name?.Replace("Web", "");
            // Null, empty or whitespace text throws ArgumentNullException. For example, an
            // assembly named just "Web" becomes "" and fails here.
            if (string.IsNullOrWhiteSpace(projectNameString))
                throw new ArgumentNullException(nameof(projectNameString));

            // TryParse ignores case, so "accounting" gives Accounting. It also accepts numeric
            // text such as "4", and it does not check a number against the defined members.
            if (Enum.TryParse<ProjectModules>(projectNameString, ignoreCase: true, out var result))
            {
                Console.WriteLine($"Successfully converted '{projectNameString}' to enum value: {result}");
                return result;
            }
            else
            {
                // The exception message lists all defined names, Main through School, so the
                // caller can see what the assembly name should have reduced to.
                var validValues = string.Join(", ", Enum.GetNames(typeof(ProjectModules)));
                Console.WriteLine($"Failed to convert '{projectNameString}' to a known ProjectRoutes value.");
                throw new ArgumentException(
                    $"Unknown project name '{projectNameString}'. Valid values: {validValues}",
                    nameof(projectNameString));
            }
        }
        /// <summary>
        /// Formats the value to its name and reads that field's PageProject attribute. A value with
        /// no named member, such as (PageRoutes)999, formats as "999", so GetField finds nothing
        /// and null is returned. A named page without the attribute, such as Home or GradeFee, also
        /// gives null.
        /// </summary>
        public static PageProjectAttribute? GetPageProject(PageRoutes pageRoute)
        {
            var memberInfo = typeof(PageRoutes).GetField(pageRoute.ToString());
            if (memberInfo == null)
                return null;
            return memberInfo.GetCustomAttribute<PageProjectAttribute>();
        }
        /// <summary>
        /// Same name-based lookup as GetPageProject, but for PageUserKind. The two filters below
        /// treat a null result as "no restriction".
        /// </summary>
        public static PageUserKindAttribute? GetPageUserKinds(PageRoutes pageRoute)
        {
            var memberInfo = typeof(PageRoutes).GetField(pageRoute.ToString());
            if (memberInfo == null) return null;
            return memberInfo.GetCustomAttribute<PageUserKindAttribute>();
        }
        /// <summary>
        /// Three rules, checked in order: no attribute means allowed; None in the list means
        /// allowed; otherwise the kind must be in the list. For example, Cheque with Tenant gives
        /// true, Voucher with Employee gives false, and RealEstateUnite gives true for any kind
        /// because of None.
        /// </summary>
        public static bool IsUserKindAllowed(PageRoutes pageRoute, OnlineUserVO.OnlineUserKind userKind)
        {
            var pageUserKinds = GetPageUserKinds(pageRoute);
            // An untagged page returns true before the set is touched, so pages declared with no
            // PageUserKind are open to every kind.
            if (pageUserKinds == null)
                return true;
            // None is tested before the caller's kind, so a page listing None admits every kind,
            // including kinds it does not list.
            if (pageUserKinds.OnlineUserKindList.Contains(OnlineUserVO.OnlineUserKind.None))
                return true;
            return pageUserKinds.OnlineUserKindList.Contains(userKind);
        }
        /// <summary>
        /// Applies the same three rules as IsUserKindAllowed to every page and collects the ones
        /// that pass. A null kind can only pass the first two rules. For example, a null kind
        /// yields Home, Login, Error, Culture, RealEstateUnite, LeaseRequest, GradeFee and the
        /// untagged pages at the end. Tenant adds Dashboard, Cheque, Lease and MaintenanceRequest
        /// to those.
        /// </summary>
        public static IList<PageRoutes> GetPageRoutesByUserKind(OnlineUserVO.OnlineUserKind? userKind)
        {
            var pageRoutes = new List<PageRoutes>();
            // GetValues returns members sorted by value. Since no two members share a value, each
            // page is checked and added at most once, in declaration order.
            foreach (PageRoutes pageRoute in Enum.GetValues(typeof(PageRoutes)).Cast<PageRoutes>())
            {
                // Each iteration repeats the reflection lookup, so the cost grows with the number
                // of pages on every call.
                var pageUserKinds = GetPageUserKinds(pageRoute);
                if (pageUserKinds == null)
                {
                    pageRoutes.Add(pageRoute);
                    continue;
                }
                if (pageUserKinds.OnlineUserKindList.Contains(OnlineUserVO.OnlineUserKind.None))
                {
                    pageRoutes.Add(pageRoute);
                    continue;
                }
                // HasValue guards the last rule, so a null kind is skipped for every page whose
                // list is restricted and lacks None.
                if (userKind.HasValue && pageUserKinds.OnlineUserKindList.Contains(userKind.Value))
                {
                    pageRoutes.Add(pageRoute);
                    continue;
                }
            }
            // A new list is built on each call, so the caller owns it and changes to it do not
            // affect later calls.
            return pageRoutes;
        }
    }
}
