/*
 * Builds, seeds and serves the web navigation menu. BuildWebMenu describes the default tree of
 * WebMenuVO entries in memory, CreateWebMenuList and UpdateWebMenuList persist it through
 * WebMenuDAO, and LoadNavMenu turns stored rows into the menu for the current online user.
 * LoadNavMenu picks a source list from stored rights or from the database, filters it by user kind
 * and by the running web project, and may append per-company cards for cash-up, invoice, order,
 * voucher and maintenance properties; it then prunes groups left without children and sorts by
 * Number. Entries are linked only through their Parent reference, matched by Id once loaded and by
 * PageId when persisting. The other public methods map page routes to project modules, page modes
 * and user kinds, partly through reflection over PageProjectAttribute.
 */
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.Online;
using Data.Search.Settings;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.Online;
using Data.VO.RealEstate;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Business.Online
{

    public class WebMenuBE
    {
        /// <summary>
        /// Returns the default menu as a flat list in which every entry is added after the entry it
        /// names as Parent, so walking the list in order meets each parent before its children;
        /// UpdateWebMenuList and CreateWebMenuList rely on that order when persisting. Entries are
        /// not given an Id, Number or Code here; the callers assign them. Entries meant to hold
        /// children are built without a PageRoute, which is how FilterEmptyMenuItems later tells
        /// containers from pages.
        /// </summary>
        public IList<WebMenuVO> BuildWebMenu()
        {
            // The tree exists only through the Parent reference set on each entry. List order
            // becomes Number order when CreateWebMenuList seeds an empty database: Home gets 1,
            // Accounting 2, Accounting_GroupVouchers 3, and so on.
            List<WebMenuVO> webMenuList = [];

            WebMenuVO.GetCurrentWebProject();

            // Home is the only entry here marked Public and the only one built without a
            // ProjectModule, so CheckingMenuByProjectModule keeps it whatever the web project.
            // Having a PageRoute, it is not removed by FilterEmptyMenuItems.
            webMenuList.Add(new WebMenuVO
            {
                PageId = "Home",
                PageRoute = WebMenuVO.PageRoutes.Home,
                PageAccessType = WebMenuVO.PageAccessTypes.Public,
                LocalizationKey = "HomePage",
                IconCssClass = "icon home-icon"
            });

            #region Accounting
            // Top-level module menu with no Parent and no PageRoute, so it only acts as a
            // container. Once loaded, it survives FilterEmptyMenuItems only while at least one
            // entry still names it as Parent. The variables menu, parent and child are reassigned
            // below, and each entry keeps whichever object the variable held when the entry was
            // built.
            WebMenuVO menu = new()
            {
                PageId = "Accounting",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Accounting",
                IconCssClass = "fa-solid fa-circle-dollar-to-slot"
            };
            webMenuList.Add(menu);

            // A second-level group under Accounting. Its PageId is the anchor
            // LoadVoucherPropertiesNavMenu looks up in the loaded menu before adding voucher
            // cards, so this string and the one in that loader must stay equal.
            WebMenuVO parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Accounting_GroupVouchers",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Vouchers",
                IconCssClass = "fa-solid fa-file-invoice"
            };
            webMenuList.Add(parent);

            // A leaf page: the PageRoute is what lets it open a page, and it is what keeps the
            // entry through FilterEmptyMenuItems.
            WebMenuVO child = new()
            {
                Parent = parent,
                PageId = "Accounting_ChequeList",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.Cheque,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Cheque",
                IconCssClass = "fa-solid fa-money-check-dollar"
            };
            webMenuList.Add(child);

            // LoadVoucherPropertiesNavMenu also requires an entry with this PageId in the loaded
            // menu. If rights or filtering removed the voucher list, no voucher cards are added
            // under the group.
            child = new()
            {
                Parent = parent,
                PageId = "Accounting_VoucherList",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.Voucher,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Voucher",
                IconCssClass = "fa-solid fa-file-invoice-dollar"
            };
            webMenuList.Add(child);


            // parent now points to a new group, but menu still holds the Accounting object. This
            // group is therefore another sibling under Accounting, and the report pages below
            // attach to it.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Accounting_GroupReports",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-line"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_TrialBalance",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.TrialBalance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "TrialBalance",
                IconCssClass = "fa-solid fa-scale-balanced"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_Ledger",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.Ledger,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Ledger",
                IconCssClass = "fa-solid fa-book"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_GeneralLedger",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.GeneralLedger,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "GeneralLedger",
                IconCssClass = "fa-solid fa-book-open"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_BalanceSheet",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.BalanceSheet,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "BalanceSheet",
                IconCssClass = "fa-solid fa-balance-scale"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_IncomeStatement",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.IncomeStatement,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "IncomeStatement",
                IconCssClass = "fa-solid fa-file-invoice"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_VoucherFollowupReport",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.VoucherFollowup,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VoucherFollowup",
                IconCssClass = "fa-solid fa-clipboard-check"
            };
            webMenuList.Add(child);


            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Accounting_GroupCustomerSupplier",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "CustomerSupplier",
                IconCssClass = "fa-solid fa-users"
            };
            webMenuList.Add(parent);

            // Customer and supplier lists share the CustomerSupplier route and are told apart only
            // by PageMode, the enum name of the kind (for example "Customer"). Validation checks
            // such a PageMode against the route's ModeType, and GetPageModeEnumListBy offers the
            // full CustomerSupplierVO.Kinds list for it.
            child = new()
            {
                Parent = parent,
                PageId = "Accounting_CustomerList",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.CustomerSupplier,
                PageMode = CustomerSupplierVO.Kinds.Customer.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Customer",
                IconCssClass = "fa-solid fa-user"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Accounting_SupplierList",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageRoute = WebMenuVO.PageRoutes.CustomerSupplier,
                PageMode = CustomerSupplierVO.Kinds.Supplier.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Supplier",
                IconCssClass = "fa-solid fa-truck"
            };
            webMenuList.Add(child);
            #endregion

            #region Inventory
            // Reassigning menu starts the Inventory module. Entries built earlier keep their
            // reference to the Accounting menu object, so nothing above moves.
            menu = new()
            {
                PageId = "Inventory",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Inventory",
                IconCssClass = "fa-solid fa-warehouse"
            };
            webMenuList.Add(menu);

            // Point-of-sale group. LoadCashUpPropertiesNavMenu finds it by this PageId and hangs
            // its cash-up cards under it.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupPointOfSale",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "PointOfSale",
                IconCssClass = "fa-solid fa-cash-register"
            };
            webMenuList.Add(parent);

            // The cash-up list page. Its presence in the loaded menu is the second condition
            // LoadCashUpPropertiesNavMenu checks before adding cards.
            child = new()
            {
                Parent = parent,
                PageId = "Inventory_CashUpList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.CashUp,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "CashUp",
                IconCssClass = "fa-solid fa-money-bill-1"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupReports",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-line"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemAnalysis",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemAnalysis,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemAnalysis",
                IconCssClass = "fa-solid fa-chart-pie"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemBalance",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemBalance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemBalance",
                IconCssClass = "fa-solid fa-balance-scale"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_SerialNumber",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.SerialNumber,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "SerialNumber",
                IconCssClass = "fa-solid fa-barcode"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemExpiryDate",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemExpiryDate,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemExpiryDate",
                IconCssClass = "fa-solid fa-calendar-xmark"
            };
            webMenuList.Add(child);

            // Invoices group, the anchor LoadInvoicePropertiesNavMenu looks for. The invoice list
            // and a nested reports group hang below it.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupInvoices",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Invoices",
                IconCssClass = "fa-solid fa-file-invoice-dollar"
            };
            webMenuList.Add(parent);

            // LoadInvoicePropertiesNavMenu adds invoice cards only when this PageId is present in
            // the loaded menu.
            child = new()
            {
                Parent = parent,
                PageId = "Inventory_InvoiceList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Invoice,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Invoice",
                IconCssClass = "fa-solid fa-file-invoice"
            };
            webMenuList.Add(child);

            // create parent menu for all online invoice reports group
            parent = new WebMenuVO()
            {
                Parent = parent,
                PageId = "Inventory_GroupInvoiceReports",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-column"
            };
            // The reports group just added is parented to the invoices group rather than to the
            // Inventory menu, making a third level: Inventory > Invoices > Reports > report pages.
            // FilterEmptyMenuItems removes such levels one pass at a time, deepest first.
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_VoidedInvoiceItem",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.VoidedInvoiceItem,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VoidedInvoiceItem",
                IconCssClass = "fa-solid fa-clipboard-list"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_GeneralInventory",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.GeneralInventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "GeneralInventory",
                IconCssClass = "fa-solid fa-boxes-stacked"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_PerpetualInvoices",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.PerpetualInvoices,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "PerpetualInvoices",
                IconCssClass = "fa-solid fa-file-lines"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemMovement",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemMovement,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemMovement",
                IconCssClass = "fa-solid fa-arrows-up-down"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemMovementDetails",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemMovementDetails,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemMovementDetails",
                IconCssClass = "fa-solid fa-list-check"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_TotalItemMovement",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.TotalItemMovement,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "TotalItemMovement",
                IconCssClass = "fa-solid fa-chart-column"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_SubscriptionReport",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Subscription,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Subscription",
                IconCssClass = "fa-solid fa-calendar-check"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_GeneralItemUnits",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.GeneralItemUnits,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "GeneralItemUnits",
                IconCssClass = "fa-solid fa-cubes"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_InvoiceVoucher",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.InvoiceVoucher,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "InvoiceVoucher",
                IconCssClass = "fa-solid fa-file-invoice"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_InvoiceOrderReport",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.InvoiceOrder,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "InvoiceOrder",
                IconCssClass = "fa-solid fa-file-lines"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_InvoiceAging",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.InvoiceAging,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "InvoiceAging",
                IconCssClass = "fa-solid fa-clock-rotate-left"
            };
            webMenuList.Add(child);

            // Two entries share the ConvertedInvoice route and differ by PageMode, an
            // InvoiceVO.Kinds name. GetPageModeEnumListBy offers only these two kinds for
            // InvoiceVO.Kinds, so a page-mode list built from it can reproduce exactly these
            // entries.
            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ConvertedInvoice_DeliveryNote",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ConvertedInvoice,
                PageMode = InvoiceVO.Kinds.DeliveryNote.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "DeliveryNotesSource",
                IconCssClass = "fa-solid fa-arrow-right-arrow-left"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ConvertedInvoice_GoodsReceiptNote",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ConvertedInvoice,
                PageMode = InvoiceVO.Kinds.GoodsReceiptNote.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "GoodsReceiptNoteSource",
                IconCssClass = "fa-solid fa-rotate"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_InvoicePaymentSummary",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.InvoicePaymentSummary,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "InvoicePaymentSummary",
                IconCssClass = "fa-solid fa-money-check-dollar"
            };
            webMenuList.Add(child);

            // Orders group, the anchor for LoadOrderPropertiesNavMenu.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupOrders",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Orders",
                IconCssClass = "fa-solid fa-cart-shopping"
            };
            webMenuList.Add(parent);

            // The order list shares the LocalizationKey "Orders" with its group. Its PageId is
            // what LoadOrderPropertiesNavMenu checks for before adding order cards.
            child = new()
            {
                Parent = parent,
                PageId = "Inventory_OrderList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Order,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Orders",
                IconCssClass = "fa-solid fa-cart-shopping"
            };
            webMenuList.Add(child);

            // create parent menu for order reports group
            parent = new WebMenuVO()
            {
                Parent = parent,
                PageId = "Inventory_GroupOrderReports",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-column"
            };
            // Order reports form a third level under the orders group, like the invoice reports
            // above.
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_OrderItemStatus",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.OrderItemStatus,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OrderSaleByStatus",
                IconCssClass = "fa-solid fa-clipboard-list"
            };
            webMenuList.Add(child);

            // Unlike the cash-up, invoice, order, voucher and maintenance groups, no loader in
            // this class searches for this group, so it receives no per-property cards.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupStockTransfers",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "StockTransfer",
                IconCssClass = "fa-solid fa-truck-moving"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_StockTransferList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.StockTransfer,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "StockTransfer",
                IconCssClass = "fa-solid fa-exchange-alt"
            };
            webMenuList.Add(child);

            // create parent menu for stock transfer reports group
            parent = new WebMenuVO()
            {
                Parent = parent,
                PageId = "Inventory_GroupStockTransferReports",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-column"
            };
            // Stock adjustment sits in a third-level reports group under stock transfers.
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_StockAdjustment",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.StockAdjustment,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "StockAdjustment",
                IconCssClass = "fa-solid fa-clipboard-check"
            };
            webMenuList.Add(child);

            // General group whose lookup lists (items, stores, groups, item attributes, price
            // plans, shelf quantities) are direct children, with no further nesting.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Inventory_GroupGeneral",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "General",
                IconCssClass = "fa-solid fa-layer-group"
            };
            webMenuList.Add(parent);


            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Item,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Items",
                IconCssClass = "fa-solid fa-list"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_StoreList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Store,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Store",
                IconCssClass = "fa-solid fa-store"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_GroupList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.Group,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Group",
                IconCssClass = "fa-solid fa-layer-group"
            };
            webMenuList.Add(child);

            // Four entries share the ItemAttribute route, each with a different
            // ItemAttributeVO.Kinds name as PageMode ("Color", "Size", "Unit", "ItemClass"). The
            // route alone cannot tell them apart, and Validation checks each PageMode against the
            // route's ModeType.
            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemAttribute_ColorList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemAttribute,
                PageMode = ItemAttributeVO.Kinds.Color.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Color",
                IconCssClass = "fa-solid fa-palette"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemAttribute_SizeList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemAttribute,
                PageMode = ItemAttributeVO.Kinds.Size.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Size",
                IconCssClass = "fa-solid fa-ruler"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemAttribute_UnitList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemAttribute,
                PageMode = ItemAttributeVO.Kinds.Unit.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Unit",
                IconCssClass = "fa-solid fa-box"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ItemAttribute_ClassList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ItemAttribute,
                PageMode = ItemAttributeVO.Kinds.ItemClass.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ItemClass",
                IconCssClass = "fa-solid fa-tags"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_PricePlanList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.PricePlan,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "PricePlan",
                IconCssClass = "fa-solid fa-tag"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "Inventory_ShelfQuantityList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageRoute = WebMenuVO.PageRoutes.ShelfQuantity,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "ShelfQuantity",
                IconCssClass = "fa-solid fa-border-all"
            };
            webMenuList.Add(child);
            #endregion

            #region RealEstate
            // The RealEstate menu is marked Private while its list page and several children are
            // Both. PageAccessType is set per entry, and nothing in this method makes a child
            // inherit its parent's value.
            menu = new()
            {
                PageId = "RealEstate",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageAccessType = WebMenuVO.PageAccessTypes.Private,
                LocalizationKey = "RealEstate",
                IconCssClass = "fa-solid fa-building"
            };
            webMenuList.Add(menu);

            // This entry is held in parent, but it has a PageRoute and no entry below names it as
            // Parent; the unit entry that follows hangs directly on the RealEstate menu. Because
            // it is routed, it stays through FilterEmptyMenuItems even without children.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "RealEstate_RealEstateList",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.RealEstate,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "RealEstate",
                IconCssClass = "fa-solid fa-building-columns"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = menu,
                PageId = "RealEstate_Unit",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.RealEstateUnite,
                PageAccessType = WebMenuVO.PageAccessTypes.Private,
                LocalizationKey = "RealEstateUnit",
                IconCssClass = "fa-solid fa-door-open"
            };
            webMenuList.Add(child);

            // A Private group holding the property-type template list and the lease-unit
            // classification list.
            parent = new()
            {
                Parent = menu,
                PageId = "RealEstate_GroupGeneral",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageAccessType = WebMenuVO.PageAccessTypes.Private,
                LocalizationKey = "General",
                IconCssClass = "fa-solid fa-layer-group"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "RealEstate_RealEstateTemplateList",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.RealEstateTemplate,
                PageMode = RealEstateTemplateVO.Kinds.PropertyType.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "PropertyType",
                IconCssClass = "fa-solid fa-file-lines"
            };
            webMenuList.Add(child);

            // The PageId starts with General_, but the entry belongs to the RealEstate module. Its
            // PageMode restricts the shared Classification route to lease-unit classifications,
            // the one ClassificationTypes value GetPageModeEnumListBy offers.
            child = new()
            {
                Parent = parent,
                PageId = "General_ClassificationList_LeaseUnit",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.Classification,
                PageMode = Data.VO.Commons.ClassificationVO.ClassificationTypes.Lease_Unit.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "UnitsClassification",
                IconCssClass = "fa-solid fa-tags"
            };
            webMenuList.Add(child);

            parent = new()
            {
                Parent = menu,
                PageId = "RealEstate_GroupLeases",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageAccessType = WebMenuVO.PageAccessTypes.Private,
                LocalizationKey = "Leases",
                IconCssClass = "fa-solid fa-file-contract"
            };
            webMenuList.Add(parent);

            // The lease list and the lease report below use different routes, but both carry a
            // CommonVO.ViewMode name as PageMode, Lease here and Report there. CommonVO.ViewMode
            // is one of the enum types GetPageModeEnumListBy supports.
            child = new()
            {
                Parent = parent,
                PageId = "RealEstate_LeaseList",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.Lease,
                PageMode = Data.VO.Commons.CommonVO.ViewMode.Lease.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Lease",
                IconCssClass = "fa-solid fa-handshake"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "RealEstate_LeaseRequestList",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.LeaseRequest,
                PageAccessType = WebMenuVO.PageAccessTypes.Private,
                LocalizationKey = "LeaseRequest",
                IconCssClass = "fa-solid fa-file-circle-plus"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "RealEstate_GroupReports",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Reports",
                IconCssClass = "fa-solid fa-chart-line"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "RealEstate_LeaseReport",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.LeaseReport,
                PageMode = Data.VO.Commons.CommonVO.ViewMode.Report.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "LeaseReport",
                IconCssClass = "fa-solid fa-handshake"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "RealEstate_LeasePaymentsReport",
                ProjectModule = WebMenuVO.ProjectModules.RealEstate,
                PageRoute = WebMenuVO.PageRoutes.LeasePaymentsReport,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "LeasePaymentsReport",
                IconCssClass = "fa-solid fa-file-invoice-dollar"
            };
            webMenuList.Add(child);
            #endregion

            #region Maintenance
            // Maintenance module with two groups, each holding one list page that the maintenance
            // loaders can expand into cards.
            menu = new()
            {
                PageId = "Maintenance",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Maintenance",
                IconCssClass = "fa-solid fa-wrench"
            };
            webMenuList.Add(menu);

            // Requests group, the anchor for LoadMaintenanceRequestPropertiesNavMenu.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Maintenance_GroupRequests",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Requests",
                IconCssClass = "fa-solid fa-info-circle"
            };
            webMenuList.Add(parent);

            // This entry must be present in the loaded menu before maintenance request cards are
            // added.
            child = new()
            {
                Parent = parent,
                PageId = "Maintenance_MaintenanceRequestList",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageRoute = WebMenuVO.PageRoutes.MaintenanceRequest,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "MaintenanceRequest",
                IconCssClass = "fa-solid fa-screwdriver-wrench"
            };
            webMenuList.Add(child);

            // Jobs group. LoadMaintenanceJobPropertiesNavMenu needs both this PageId and the job
            // list's PageId below in the loaded menu before it adds job cards.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Maintenance_GroupJobs",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Jobs",
                IconCssClass = "fa-solid fa-briefcase"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Maintenance_MaintenanceJobList",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageRoute = WebMenuVO.PageRoutes.MaintenanceJob,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "MaintenanceJob",
                IconCssClass = "fa-solid fa-tools"
            };
            webMenuList.Add(child);
            #endregion

            #region HR
            menu = new()
            {
                PageId = "HR",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "HR",
                IconCssClass = "fa-solid fa-users"
            };
            webMenuList.Add(menu);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "HR_GroupHRPayroll",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "HRAndPayroll",
                IconCssClass = "fa-solid fa-user-gear"
            };
            webMenuList.Add(parent);

            // Eight entries share the HRDictionary route, one per HRDictionaryVO.EntityKinds name
            // in PageMode (Department, Profession, Skills, DocumentType, Allowance, Deduction,
            // OnceOffAllowance, OnceOffDeduction). Only the PageMode distinguishes them.
            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_Department",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.Department.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Department",
                IconCssClass = "fa-solid fa-building"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_Profession",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.Profession.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Profession",
                IconCssClass = "fa-solid fa-briefcase"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_Skills",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.Skills.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Skills",
                IconCssClass = "fa-solid fa-star"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_DocumentType",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.DocumentType.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "DocumentType",
                IconCssClass = "fa-solid fa-file"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_Allowance",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.Allowance.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Allowance",
                IconCssClass = "fa-solid fa-hand-holding-dollar"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_Deduction",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.Deduction.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Deduction",
                IconCssClass = "fa-solid fa-hand-holding-hand"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_OnceOffAllowance",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.OnceOffAllowance.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OnceOffAllowance",
                IconCssClass = "fa-solid fa-circle-plus"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_HRDictionaryList_OnceOffDeduction",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.HRDictionary,
                PageMode = HRDictionaryVO.EntityKinds.OnceOffDeduction.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OnceOffDeduction",
                IconCssClass = "fa-solid fa-circle-minus"
            };
            webMenuList.Add(child);

            // The employee list sits in the same group but uses its own route and carries no
            // PageMode.
            child = new()
            {
                Parent = parent,
                PageId = "HR_EmployeeList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.Employee,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Employee",
                IconCssClass = "fa-solid fa-user-tie"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "HR_GroupSalary",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Salary",
                IconCssClass = "fa-solid fa-money-bill-wave"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryElementList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryElement,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "SalaryElements",
                IconCssClass = "fa-solid fa-list"
            };
            webMenuList.Add(child);

            // The once-off allowance and deduction pages share the SalaryOnceOff route and are
            // told apart by SalaryOnceOffVO.Kinds names. The same names and LocalizationKeys also
            // appear under HRDictionary, but that is a different route and enum.
            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryOnceOff_AllowanceList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryOnceOff,
                PageMode = Data.VO.HR.Salary.SalaryOnceOffVO.Kinds.OnceOffAllowance.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OnceOffAllowance",
                IconCssClass = "fa-solid fa-hand-holding-dollar"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryOnceOff_DeductionList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryOnceOff,
                PageMode = Data.VO.HR.Salary.SalaryOnceOffVO.Kinds.OnceOffDeduction.ToString(),
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OnceOffDeduction",
                IconCssClass = "fa-solid fa-hand-holding-hand"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryCalculationList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryCalculation,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "SalaryCalculation",
                IconCssClass = "fa-solid fa-calculator"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryDetailReport",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryDetailReport,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "SalaryDetailReport",
                IconCssClass = "fa-solid fa-receipt"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_SalaryMonthlyReport",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.SalaryMonthly,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "SalaryMonthlyReport",
                IconCssClass = "fa-solid fa-calendar-days"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "HR_GroupVacation",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Vacation",
                IconCssClass = "fa-solid fa-umbrella-beach"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "HR_VacationList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.Vacation,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Vacation",
                IconCssClass = "fa-solid fa-list"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_VacationCalculationList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.VacationCalculation,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VacationCalculation",
                IconCssClass = "fa-solid fa-calculator"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_VacationOrderList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.VacationOrder,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VacationOrder",
                IconCssClass = "fa-solid fa-list-check"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_VacationBalanceList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.VacationBalanceReport,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VacationBalanceReport",
                IconCssClass = "fa-solid fa-scale-balanced"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_VacationRequestList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.VacationRequest,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VacationRequest",
                IconCssClass = "fa-solid fa-file-circle-plus"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_EndOfServiceList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.EndOfService,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "EndOfService",
                IconCssClass = "fa-solid fa-user-xmark"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "HR_GroupTimeSheet",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "TimeSheet",
                IconCssClass = "fa-solid fa-business-time"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "HR_AttendanceEmployeeSummary",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.AttendanceEmployeeSummary,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "AttendanceEmployeeSummary",
                IconCssClass = "fa-solid fa-chart-simple"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_AttendanceShiftEmployeeList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.AttendanceShiftEmployee,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "AttendanceShiftEmployee",
                IconCssClass = "fa-solid fa-clock"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_AttendanceEmployeeReport",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.AttendanceEmployeeReport,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "AttendanceEmployeeReport",
                IconCssClass = "fa-solid fa-file-lines"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = parent,
                PageId = "HR_TimeSheetEmployeeList",
                ProjectModule = WebMenuVO.ProjectModules.HR,
                PageRoute = WebMenuVO.PageRoutes.TimeSheetEmployee,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "TimeSheetEmployee",
                IconCssClass = "fa-solid fa-table-list"
            };
            webMenuList.Add(child);
            #endregion

            #region Settings
            // Unlike the other module menus, no PageAccessType is set here, so this entry keeps
            // whatever default WebMenuVO gives that property.
            menu = new()
            {
                PageId = "Settings",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                LocalizationKey = "Settings",
                IconCssClass = "fa-solid fa-gear"
            };
            webMenuList.Add(menu);

            // These Settings pages hang directly on the Settings menu, two levels deep, while the
            // General and AI groups below add a group level.
            child = new()
            {
                Parent = menu,
                PageId = "Settings_MenuList",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.Menu,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Menu",
                IconCssClass = "fa-solid fa-bars"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = menu,
                PageId = "Settings_UserList",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.User,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Users",
                IconCssClass = "fa-solid fa-users-rectangle"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = menu,
                PageId = "Settings_OnlineUserList",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.OnlineUser,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OnlineUsers",
                IconCssClass = "fa-solid fa-users"
            };
            webMenuList.Add(child);

            child = new()
            {
                Parent = menu,
                PageId = "Settings_RecycleBin",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.RecycleBin,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "RecycleBin",
                IconCssClass = "fa-solid fa-recycle"
            };
            webMenuList.Add(child);

            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Settings_GroupGeneral",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "General",
                IconCssClass = "fa-solid fa-sliders"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Settings_CompanySetting",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.CompanySetting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "CompanySetting",
                IconCssClass = "fa-solid fa-building-user"
            };
            webMenuList.Add(child);

            // AI group with a single page. If OCR is filtered out for a user, FilterEmptyMenuItems
            // removes this group in one pass, and removes the Settings menu in a later pass if
            // none of its other children remain.
            parent = new WebMenuVO()
            {
                Parent = menu,
                PageId = "Settings_GroupAI",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "AI",
                IconCssClass = "fa-solid fa-brain"
            };
            webMenuList.Add(parent);

            child = new()
            {
                Parent = parent,
                PageId = "Settings_OCR",
                ProjectModule = WebMenuVO.ProjectModules.Settings,
                PageRoute = WebMenuVO.PageRoutes.OCR,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OCR",
                IconCssClass = "fa-solid fa-file-image"
            };
            webMenuList.Add(child);
            #endregion

            #region General
            // General module with its one page directly under it.
            menu = new()
            {
                PageId = "General",
                ProjectModule = WebMenuVO.ProjectModules.General,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "General",
                IconCssClass = "fa-solid fa-layer-group"
            };
            webMenuList.Add(menu);

            child = new()
            {
                Parent = menu,
                PageId = "General_DocumentList",
                ProjectModule = WebMenuVO.ProjectModules.General,
                PageRoute = WebMenuVO.PageRoutes.Document,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "Document",
                IconCssClass = "fa-solid fa-file-text"
            };
            webMenuList.Add(child);
            #endregion

            // Nothing is persisted here; callers decide whether to seed or update the database
            // from this list.
            return webMenuList;
        }

        /// <summary>
        /// A single DAO instance used by every query and save in this class; each WebMenuBE gets
        /// its own.
        /// </summary>
        private WebMenuDAO _dao = new WebMenuDAO();

        /// <summary>
        /// Builds the current online user's menu in fixed stages. It first picks a source list
        /// (stored rights, or database rows limited by user kind or to public entries), then
        /// filters by user kind and by web project. It then adds per-company cards, prunes empty
        /// groups and sorts by Number. Each stage works on the list the previous one returned, so
        /// reordering the stages changes which entries survive.
        /// </summary>
        public async Task<IList<WebMenuVO>> LoadNavMenu()
        {

            // Without a current online user nothing else runs and the caller gets an empty list.
            // The card loaders repeat the same check on their own.
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return new List<WebMenuVO>();
            }

            IList<WebMenuVO> webMenuList;
            // With a session key the menu depends on the user's kind and stored rights; without
            // one the public menu is used.
            if (OnlineUserSessionManager.IskeyExist)
            {
                // A user whose kind is null is treated like a visitor and gets only public entries
                // (see the else branch below).
                if (OnlineUserSessionManager.CurrentOnlineUser?.UserKind != null)
                {
                    // Only rights flagged IsShow whose menu entry is Visible count. The fallbacks
                    // below apply only when the user has no stored rights at all.
                    bool hasStoredRights = OnlineUserSessionManager.CurrentOnlineUser.OnlineUserWebMenuList.Any();
                    // hasStoredRights, taken just above, counts every stored row whether shown or
                    // not. A user whose rows all have IsShow false therefore keeps an empty list
                    // here rather than taking a fallback below.
                    webMenuList = OnlineUserSessionManager.CurrentOnlineUser.OnlineUserWebMenuList
                        .Where(x => x.IsShow && x.WebMenu.Visible)
                        .Select(x => x.WebMenu)
                        .ToList();

                    // Employees and other kinds differ in their fallback when no rights are
                    // stored, and only employees have the manager override.
                    if (OnlineUserSessionManager.CurrentOnlineUser?.UserKind == OnlineUserVO.OnlineUserKind.Employee)
                    {
                        if (!hasStoredRights)
                        {
                            // No stored rights: load database entries with no route list and
                            // fetchPublicOnly false. GetAllowedWebMenuListForUserKind still
                            // filters the result by kind afterwards.
                            webMenuList = await GetNavMenu(null, false);
                        }
                        else
                        {
                            // A manager with stored rights gets a rebuilt list instead: every menu
                            // except those stored with IsShow false, including menus that have no
                            // stored row yet.
                            if (OnlineUserSessionManager.CurrentOnlineUser.Management.UserType == UserVO.UserTypes.Manager)
                            {
                                var appUsersOnlineWebMenuList = await GetOnlineUserWebMenuList(OnlineUserSessionManager.CurrentOnlineUser);
                                // Visible is applied here because GetOnlineUserWebMenuList does
                                // not look at it.
                                webMenuList = appUsersOnlineWebMenuList?.Select(x => x.WebMenu).Where(x => x.Visible).ToList();
                            }
                        }
                    }
                    else
                    {
                        if (!hasStoredRights)
                        {
                            var kinds = OnlineUserSessionManager.CurrentOnlineUser?.UserKind;
                            // The routes this kind may open come from
                            // WebMenuVO.GetPageRoutesByUserKind and are passed to the DAO as a
                            // route filter.
                            var allowedKinds = WebMenuVO.GetPageRoutesByUserKind(kinds);

                            webMenuList = await GetNavMenu(allowedKinds);
                        }
                    }

                    // بعد ما رجعنا webMenuList... نعمل فلترة حسب الصلاحية
                    webMenuList = GetAllowedWebMenuListForUserKind(
                        webMenuList,
                        OnlineUserSessionManager.CurrentOnlineUser?.UserKind
                    );
                }
                else
                {
                    // Unknown kind: public entries only (fetchPublicOnly true), then filtered with
                    // a null kind.
                    webMenuList = await GetNavMenu(null, true, false);
                    // GetValueOrDefault turns the null kind into the enum's zero value before it
                    // reaches WebMenuVO.IsUserKindAllowed.
                    webMenuList = GetAllowedWebMenuListForUserKind(webMenuList, null);
                }
            }
            else
            {
                // حالة عدم وجود session
                webMenuList = await GetNavMenu(null, true, false);
                // Same public-only path as for the kind-less user above.
                webMenuList = GetAllowedWebMenuListForUserKind(webMenuList, null);
            }

            // Project filtering runs before the card loaders, so a loader whose anchor group
            // belongs to another project finds no anchor and adds nothing.
            webMenuList = CheckingMenuByProjectModule(webMenuList);

            // Each loader appends to webMenuList in place and returns nothing, so the list must be
            // mutable. GetAllowedWebMenuListForUserKind, which every branch above ends with,
            // returns a List.
            await LoadCashUpPropertiesNavMenu(webMenuList);
            await LoadInvoicePropertiesNavMenu(webMenuList);
            await LoadOrderPropertiesNavMenu(webMenuList);
            await LoadVoucherPropertiesNavMenu(webMenuList);
            await LoadMaintenanceRequestPropertiesNavMenu(webMenuList);
            await LoadMaintenanceJobPropertiesNavMenu(webMenuList);
            // Pruning comes after the loaders, so their routeless group entries are kept because
            // they have children. It also comes after kind and project filtering, so groups
            // emptied by those filters disappear.
            webMenuList = FilterEmptyMenuItems(webMenuList);

            // The loaders do not assign a Number to their card and group entries in this class.
            // OrderBy is stable, so entries with equal Numbers keep their list order.
            return webMenuList.OrderBy(x => x.Number).ToList();
        }


        /// <summary>
        /// Reads menu rows from WebMenuDAO.GetNavMenu and maps each positional row to a WebMenuVO.
        /// pageRouteList, fetchPublicOnly and fetchHiddenMenu are passed through unchanged; the
        /// filtering they control happens in the DAO.
        /// </summary>
        private async Task<IList<WebMenuVO>> GetNavMenu(IList<WebMenuVO.PageRoutes> pageRouteList = null, bool fetchPublicOnly = false, bool fetchHiddenMenu = false)
        {
            IList resultList = await _dao.GetNavMenu(pageRouteList, fetchPublicOnly, fetchHiddenMenu);
            IList<WebMenuVO> list = new List<WebMenuVO>();
            int cnt = 0;

            // Each row must be an object[]; a row of any other type makes the foreach cast throw.
            foreach (object[] parts in resultList)
            {
                // cnt is the running column index and restarts at 0 for each row.
                cnt = 0;
                // Columns 0 to 9, in order: Id, Code, LocalName, EnglishName, PageId,
                // ProjectModule, PageRoute, PageMode, ExternalLink, IconCssClass. Number, Visible
                // and PageAccessType are not read here. A null Id column makes the Guid cast
                // throw.
                WebMenuVO o = new()
                {
                    Id = (Guid)parts[cnt++],
                    Code = Convert.ToString(parts[cnt++]),
                    LocalName = Convert.ToString(parts[cnt++]),
                    EnglishName = Convert.ToString(parts[cnt++]),
                    PageId = Convert.ToString(parts[cnt++]),
                    ProjectModule = (WebMenuVO.ProjectModules?)parts[cnt++],
                    PageRoute = (WebMenuVO.PageRoutes?)parts[cnt++],
                    PageMode = Convert.ToString(parts[cnt++]),
                    ExternalLink = Convert.ToString(parts[cnt++]),
                    IconCssClass = Convert.ToString(parts[cnt++]),
                };

                // Column 10 decides whether a parent follows; when it does, columns 10 to 14 give
                // the parent's Id, Code, LocalName, EnglishName and PageId. The parent is a new
                // partial object, not the loaded entry with the same Id, which is why
                // FilterEmptyMenuItems compares parents by Id.
                if (parts[cnt] != null)
                {
                    o.Parent = new WebMenuVO()
                    {
                        Id = (Guid)parts[cnt++],
                        Code = Convert.ToString(parts[cnt++]),
                        LocalName = Convert.ToString(parts[cnt++]),
                        EnglishName = Convert.ToString(parts[cnt++]),
                        PageId = Convert.ToString(parts[cnt++])
                    };
                }

                list.Add(o);
            }

            return list;
        }

        /// <summary>
        /// Repeatedly removes, from the leaves up, entries that lead nowhere: no PageRoute, no
        /// ExternalLink and no remaining entry naming them as Parent. A pass sees only the current
        /// leaves, so a group whose children all vanish becomes removable on the next pass.
        /// Example: Inventory &gt; Orders &gt; Reports &gt; OrderItemStatus, with OrderItemStatus
        /// and the order list already filtered out. Pass 1 removes Reports, pass 2 removes Orders,
        /// pass 3 removes Inventory if it has no other child, and a pass that removes nothing ends
        /// the loop.
        /// </summary>
        public static IList<WebMenuVO> FilterEmptyMenuItems(IList<WebMenuVO> source)
        {
            // A null source gives an empty list rather than an exception.
            if (source == null)
                return new List<WebMenuVO>();

            // Works on a copy, so the caller's list is left as it was.
            var result = source.ToList();

            bool removedAny;

            do
            {
                removedAny = false;

                // IDs اللي عندها أبناء
                var parentIds = result
                    .Where(x => x.Parent != null)
                    .Select(x => x.Parent.Id)
                    .ToHashSet();

                // bottom-up only
                var toRemove = result
                    .Where(item =>
                        !parentIds.Contains(item.Id) &&
                        !item.PageRoute.HasValue &&
                        string.IsNullOrWhiteSpace(item.ExternalLink)
                    )
                    .ToList();

                // Another pass is needed only after a removal, since that removal may have turned
                // a parent into a leaf.
                if (toRemove.Any())
                {
                    // RemoveAll tests membership in toRemove through the entries' Equals; toRemove
                    // holds the very objects taken from result.
                    result.RemoveAll(x => toRemove.Contains(x));
                    removedAny = true;
                }

            } while (removedAny);

            return result;
        }


        /// <summary>
        /// Adds one card per maintenance request property under the requests group. This happens
        /// only when the user has a company (Management), both the requests group and the request
        /// list are in the loaded menu, and the company has at least two properties. The cards hang
        /// on a new routeless group entry, which in turn hangs on the existing requests group; the
        /// existing list page stays beside it.
        /// </summary>
        private async Task LoadMaintenanceRequestPropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            // Anchors are found by exact, case-sensitive PageId match, and an entry with a null
            // PageId does not match.
            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Maintenance_GroupRequests", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Maintenance_MaintenanceRequestList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }

            Data.DAO.Maintenance.MaintenanceRequestPropertyDAO dao = new();
            // Properties are loaded for the user's company, and the DAO is called only after the
            // cheaper in-memory checks have passed.
            var items = await dao.GetMaintenanceRequestProperty(OnlineUserSessionManager.CurrentOnlineUser.Management);

            // With zero or one property no group is built. A company with a single request
            // property keeps only the plain list page, while two properties give a group with two
            // cards.
            if (items == null || items.Count() <= 1)
            {
                return;
            }

            // The group has no PageRoute, so FilterEmptyMenuItems keeps it only because the cards
            // below name it as Parent. Its Id is a fixed Guid that differs from the other loaders'
            // groups. It reuses the request list's PageId, so the loaded menu then holds two
            // entries with that PageId.
            WebMenuVO groupParentRequest = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111116"),
                Parent = parent,
                PageId = "Maintenance_MaintenanceRequestList",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "MaintenanceRequestGroup",
                IconCssClass = "fa-solid fa-screwdriver-wrench"
            };
            webMenuList.Add(groupParentRequest);

            foreach (Data.VO.Maintenance.MaintenanceRequestPropertyVO item in items)
            {

                // Each card opens the request route with the property's Id as PageMode and takes
                // the property's Id and names. IsCard marks it as a card, and it carries LocalName
                // and EnglishName instead of a LocalizationKey.
                WebMenuVO child = new()
                {
                    Id = item.Id,
                    Parent = groupParentRequest,
                    ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                    PageRoute = WebMenuVO.PageRoutes.MaintenanceRequest,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-screwdriver-wrench",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }

        /// <summary>
        /// Same scheme as the request loader, applied to maintenance job properties under the jobs
        /// group, with its own fixed group Id and the job route on each card.
        /// </summary>
        private async Task LoadMaintenanceJobPropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Maintenance_GroupJobs", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Maintenance_MaintenanceJobList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }

            Data.DAO.Maintenance.MaintenanceJobPropertyDAO dao = new();
            var items = await dao.GetMaintenanceJobProperty(OnlineUserSessionManager.CurrentOnlineUser.Management);

            // A null result or fewer than two job properties adds nothing.
            if (items == null || items.Count() <= 1)
            {
                return;
            }

            WebMenuVO groupParentJob = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111115"),
                Parent = parent,
                PageId = "Maintenance_MaintenanceJobList",
                ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "MaintenanceJobGroup",
                IconCssClass = "fa-solid fa-briefcase"
            };
            webMenuList.Add(groupParentJob);

            foreach (Data.VO.Maintenance.MaintenanceJobPropertyVO item in items)
            {

                WebMenuVO child = new()
                {
                    Id = item.Id,
                    Parent = groupParentJob,
                    ProjectModule = WebMenuVO.ProjectModules.Maintenance,
                    PageRoute = WebMenuVO.PageRoutes.MaintenanceJob,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-tools",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }

        /// <summary>
        /// Adds voucher cards under the vouchers group under the same conditions as the other
        /// loaders, but only for voucher properties whose kind is Receipt, Payment or EntryVoucher.
        /// </summary>
        private async Task LoadVoucherPropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Accounting_GroupVouchers", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Accounting_VoucherList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }


            // This is the same kind list GetPageModePropertyListBy applies, so the cards and the
            // page-mode choices show the same voucher properties.
            var allowedVoucherKindList = new List<Data.VO.Accounts.VoucherVO.VoucherKinds>
            {
                Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt,
                Data.VO.Accounts.VoucherVO.VoucherKinds.Payment,
                Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher
            };

            // The DAO is called with an empty search text, and the kind filter runs in memory
            // afterwards.
            var allList = await Data.DAO.Accounts.VoucherPropertiesDAO.GetBy(
                string.Empty,
                OnlineUserSessionManager.CurrentOnlineUser.Management
        );

            var items = allList
            .Where(o => allowedVoucherKindList.Contains(o.VoucherKind))
        .ToList();

            // The count is taken after the kind filter. Three properties of which only one is
            // Receipt, Payment or EntryVoucher leave one item, so no group is added.
            if (items == null || items.Count() <= 1)
            {
                return;
            }

            // Like the other loaders' groups, this one has its own fixed Id and reuses the voucher
            // list's PageId.
            WebMenuVO groupParentVoucher = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111114"),
                Parent = parent,
                PageId = "Accounting_VoucherList",
                ProjectModule = WebMenuVO.ProjectModules.Accounting,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "VoucherGroup",
                IconCssClass = "fa-solid fa-file-invoice-dollar"
            };
            webMenuList.Add(groupParentVoucher);

            foreach (Data.VO.Accounts.VoucherPropertiesVO item in items)
            {

                // The card's PageMode is the property Id as text, the same form GetPageMode
                // produces for an AppBaseEntity.
                WebMenuVO child = new()
                {
                    Id = item.Id,
                    Parent = groupParentVoucher,
                    ProjectModule = WebMenuVO.ProjectModules.Accounting,
                    PageRoute = WebMenuVO.PageRoutes.Voucher,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-file-invoice-dollar",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }

        /// <summary>
        /// Adds order cards under the orders group, under the same conditions as the other loaders.
        /// </summary>
        private async Task LoadOrderPropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Inventory_GroupOrders", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Inventory_OrderList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }

            // Order properties come through OrderPropertiesBE.GetProbertyBy rather than a DAO,
            // with an empty search text.
            var items = await Business.Store.OrderPropertiesBE.GetProbertyBy(string.Empty, OnlineUserSessionManager.CurrentOnlineUser.Management);

            if (items == null || items.Count() <= 1)
            {
                return;
            }

            WebMenuVO groupParentInvoice = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111113"),
                Parent = parent,
                PageId = "Inventory_OrderList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "OrderGroup",
                IconCssClass = "fa-solid fa-cart-shopping"
            };
            webMenuList.Add(groupParentInvoice);

            foreach (Data.VO.Store.OrderPropertiesVO item in items)
            {

                WebMenuVO child = new()
                {
                    Id = item.Id,
                    Parent = groupParentInvoice,
                    ProjectModule = WebMenuVO.ProjectModules.Inventory,
                    PageRoute = WebMenuVO.PageRoutes.Order,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-cart-shopping",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }


        /// <summary>
        /// Adds invoice cards under the invoices group from the company's invoice properties.
        /// </summary>
        private async Task LoadInvoicePropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Inventory_GroupInvoices", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Inventory_InvoiceList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }

            // Uses the online user's company, whereas GetPageModePropertyListBy loads invoice
            // properties for UserSessionManager.CurrentUser.
            var items = await Data.DAO.Store.InvoicePropertiesDAO.GetBy(string.Empty, OnlineUserSessionManager.CurrentOnlineUser.Management);

            if (items == null || items.Count() <= 1)
            {
                return;
            }

            WebMenuVO groupParentInvoice = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111112"),
                Parent = parent,
                PageId = "Inventory_InvoiceList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "InvoiceGroup",
                IconCssClass = "fa-solid fa-file-invoice"
            };
            webMenuList.Add(groupParentInvoice);

            foreach (InvoicePropertiesVO item in items)
            {

                WebMenuVO child = new()
                {
                    Id = item.Id,
                    Parent = groupParentInvoice,
                    ProjectModule = WebMenuVO.ProjectModules.Inventory,
                    PageRoute = WebMenuVO.PageRoutes.Invoice,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-file-invoice",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }

        /// <summary>
        /// Adds cash-up cards under the point-of-sale group, under the same conditions as the other
        /// loaders.
        /// </summary>
        private async Task LoadCashUpPropertiesNavMenu(IList<WebMenuVO> webMenuList)
        {
            if (OnlineUserSessionManager.CurrentOnlineUser == null)
            {
                return;
            }

            WebMenuVO parent = webMenuList.FirstOrDefault(x => x.PageId?.Equals("Inventory_GroupPointOfSale", StringComparison.Ordinal) ?? false);

            if (parent == null || OnlineUserSessionManager.CurrentOnlineUser.Management == null ||
                    webMenuList.Any(x => x.PageId?.Equals("Inventory_CashUpList", StringComparison.Ordinal) ?? false) == false)
            {
                return;
            }

            var items = await new Business.Accounts.Cashup.CashUpPropertyBE().GetBy(string.Empty, OnlineUserSessionManager.CurrentOnlineUser.Management, true);

            if (items == null || items.Count() <= 1)
            {
                return;
            }

            WebMenuVO groupParentCashup = new WebMenuVO()
            {
                Id = Guid.Parse("11111111-1111-1111-1111-111111111111"),
                Parent = parent,
                PageId = "Inventory_CashUpList",
                ProjectModule = WebMenuVO.ProjectModules.Inventory,
                PageAccessType = WebMenuVO.PageAccessTypes.Both,
                LocalizationKey = "CashUpGroup",
                IconCssClass = "fa-solid fa-money-bill-1"
            };
            webMenuList.Add(groupParentCashup);

            foreach (Data.VO.Accounts.Cashup.CashUpPropertyVO item in items)
            {

                // Unlike the other loaders, a cash-up card gets a new random Id on every load and
                // the property Id lives only in PageMode. Code that matches a cash-up card by Id
                // across loads will not find it again.
                WebMenuVO child = new()
                {
                    Id = Guid.NewGuid(),
                    Parent = groupParentCashup,
                    ProjectModule = WebMenuVO.ProjectModules.Inventory,
                    PageRoute = WebMenuVO.PageRoutes.CashUp,
                    PageMode = item.Id.ToString(),
                    PageAccessType = WebMenuVO.PageAccessTypes.Both,
                    LocalName = item.LocalName,
                    EnglishName = item.EnglishName,
                    IconCssClass = "fa-solid fa-money-bill-1",
                    IsCard = true
                };
                webMenuList.Add(child);
            }
        }

        /// <summary>
        /// Keeps every entry without a PageRoute (menus and groups) and each routed entry whose
        /// route WebMenuVO.IsUserKindAllowed accepts for the kind, preserving order. Groups left
        /// empty are not removed here; FilterEmptyMenuItems does that later in LoadNavMenu.
        /// </summary>
        public IList<WebMenuVO> GetAllowedWebMenuListForUserKind(IList<WebMenuVO> webMenuList, OnlineUserVO.OnlineUserKind? userKind)
        {
            // Null or empty input returns a new empty list, so callers still get a mutable list.
            if (webMenuList == null || webMenuList.Count == 0)
            {
                return new List<WebMenuVO>();
            }

            var allowedWebMenuList = new List<WebMenuVO>();

            foreach (var webMenu in webMenuList)
            {
                if (webMenu.PageRoute == null)
                {
                    allowedWebMenuList.Add(webMenu);
                    continue;
                }

                // A null kind is passed as the enum's zero value.
                if (WebMenuVO.IsUserKindAllowed((WebMenuVO.PageRoutes)webMenu.PageRoute, userKind.GetValueOrDefault()) == true)
                {
                    allowedWebMenuList.Add(webMenu);
                }
            }

            return allowedWebMenuList;
        }


        // ✅ Helper method: single webMenu usage (اختياري)
        public bool IsWebMenuAllowedForUserKind(
     WebMenuVO webMenu,
     OnlineUserVO.OnlineUserKind? userKind)
        {
            // Single-entry form of the rule in GetAllowedWebMenuListForUserKind. A null entry is
            // refused and a routeless entry is accepted. A routed entry depends on
            // WebMenuVO.IsUserKindAllowed, with a null kind turned into the zero value.
            if (webMenu == null)
                return false;

            if (webMenu.PageRoute == null)
                return true;

            return WebMenuVO.IsUserKindAllowed(
                (WebMenuVO.PageRoutes)webMenu.PageRoute,
                userKind.GetValueOrDefault()
            );
        }


        /// <summary>
        /// Restricts the menu to the running web project, unless that project is Main, which sees
        /// everything.
        /// </summary>
        private IList<WebMenuVO> CheckingMenuByProjectModule(IList<WebMenuVO> webMenuList)
        {
            // The current project is read on every call rather than cached in this class.
            var currentWebProject = WebMenuVO.GetCurrentWebProject();

            if (currentWebProject == WebMenuVO.ProjectModules.Main)
            {
                return webMenuList;
            }

            // ProjectModule is compared by numeric value. Entries whose module value is at most
            // Settings' value are kept for every project, and an entry of any other module must
            // equal the current project. Routeless groups dropped here leave their parents empty
            // for FilterEmptyMenuItems to remove.
            webMenuList = webMenuList.Where(x =>
                {
                    // If a web menu doesn't specify a project, keep it
                    if (x.ProjectModule == null || x.ProjectModule <= WebMenuVO.ProjectModules.Settings)
                    {
                        return true;
                    }
                    return x.ProjectModule == currentWebProject;
                }
            ).ToList();

            return webMenuList;
        }

        /// <summary>
        /// Adds to the database the BuildWebMenu entries whose PageId is not stored yet, leaves
        /// stored entries untouched, and returns a count message. New entries get the DAO's next
        /// unique Number, not their list position.
        /// </summary>
        public async Task<string> UpdateWebMenuList()
        {
            IList<WebMenuVO> webMenuList = BuildWebMenu();
            // Existing rows are read once before the loop, including hidden ones, so a hidden
            // entry still counts as present and is not added again.
            var ExistMenuList = await GetNavMenu(fetchHiddenMenu: true);

            int Count = 0;

            for (int i = 0; i < webMenuList.Count; ++i)
            {
                try
                {
                    WebMenuVO webMenu = webMenuList[i];

                    // A missing PageId stops the whole update with an exception, and entries saved
                    // earlier in the loop stay saved.
                    if (string.IsNullOrEmpty(webMenu.PageId))
                    {
                        throw new BEException("PageId", BEException.MessageNumber.FieldIsRequired);
                    }

                    // PageId is the only identity compared. Code, names and route are not checked,
                    // so an edited stored entry is not overwritten.
                    if (ExistMenuList.Any(x => x.PageId == webMenu.PageId))
                    {
                        continue;
                    }

                    // Code mirrors the new Number as text; for example, Number 57 gives Code "57".
                    webMenu.Number = await _dao.GetNextUniqueNumber(webMenu);
                    webMenu.Code = Convert.ToString(webMenu.Number);

                    // The in-memory Parent is replaced by the stored row found by its PageId,
                    // which gives the child a parent with a database Id. This works for a new
                    // parent too, because BuildWebMenu lists parents first and the loop persists
                    // each one before reaching its children. Example: if only Settings_GroupAI and
                    // Settings_OCR are missing, GroupAI is saved under the stored Settings row,
                    // then OCR finds the just-saved GroupAI, and the result reads "Added 2 new
                    // menu items."
                    if (webMenu.Parent != null)
                    {
                        // A parent without a PageId cannot be looked up, so it is rejected.
                        if (string.IsNullOrEmpty(webMenu.Parent.PageId))
                        {
                            throw new BEException("Parent PageId", BEException.MessageNumber.FieldIsNull);
                        }
                        webMenu.Parent = await _dao.GetWebMenuBy(webMenu.Parent.PageId);
                        if (webMenu.Parent == null)
                        {
                            throw new BEException("PageId", BEException.MessageNumber.FieldIsRequired);
                        }
                    }
                    // Persist validates and then saves. A validation failure ends the loop through
                    // the catch below, which rethrows it.
                    await Persist(webMenu);
                    Count++;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            if (Count > 0)
            {
                string addedMsg = $"Added {Count} new menu items."; ;
                // In a right-to-left UI the same message is returned in Arabic.
                if (AppBaseEntity.RightToLeft)
                {
                    addedMsg = $"تمت إضافة {Count} عنصر قائمة جديد.";

                }
                return addedMsg;
            }
            else
            {
                string noItemMsg = "No new menu items to add. All menu items are up to date.";
                if (AppBaseEntity.RightToLeft)
                {
                    noItemMsg = "لا توجد عناصر قائمة جديدة للإضافة. جميع عناصر القائمة محدثة.";
                }
                return noItemMsg;
            }
        }

        /// <summary>
        /// Every save in this class goes through here, so Validation runs before each
        /// WebMenuDAO.PersistAsync; the returned string is whatever the DAO returns.
        /// </summary>
        public async Task<string> Persist(WebMenuVO webMenu)
        {
            await Validation(webMenu);

            return await _dao.PersistAsync(webMenu);
        }

        /// <summary>
        /// Checks a WebMenuVO before saving and stops at the first failure with a BEException. It
        /// requires a LocalName, a name unique among siblings, a unique Number and Code, a PageMode
        /// that fits the route, and no matching stored entry per WebMenuDAO.IsWebMenuExist. It also
        /// clears PageMode when the route takes none.
        /// </summary>
        private async Task Validation(WebMenuVO webMenu)
        {
            // Checked first, before any database query.
            if (string.IsNullOrEmpty(webMenu.LocalName))
            {
                throw new BEException("LocalName", BEException.MessageNumber.FieldIsRequired);
            }

            string extraCondition = string.Empty;
            string joinKinds = string.Empty;

            // Name uniqueness is scoped to siblings: the same name may appear under different
            // parents, but not twice under one parent or twice at top level.
            if (webMenu.Parent != null)
            {
                // Query fragments for IsNameExist: a left join to the parent and a condition on
                // the parent's Id, written into the text as the Guid's standard string form.
                extraCondition = $" AND parent.Id = '{webMenu.Parent.Id}'";
                joinKinds = "LEFT JOIN entity.Parent as parent";
            }
            else
            {
                // Top-level entries are compared only with other entries that have no parent.
                extraCondition = " AND parent IS NULL";
                joinKinds = "LEFT JOIN entity.Parent as parent";
            }

            // The checks run in order and the first failure wins, so a duplicate name is reported
            // even when Number or Code also clash. The number and code checks receive the entry's
            // own Id along with the value.
            if (await _dao.IsNameExist(webMenu, extraCondition, joinKinds))
            {
                throw new BEException(webMenu.NameDisplay, BEException.MessageNumber.NameIsExist);
            }
            else if (await _dao.IsNumberExist<WebMenuVO>(webMenu.Id, webMenu.Number))
            {
                throw new BEException("Number", BEException.MessageNumber.NumerExist);
            }
            else if (await _dao.IsCodeExist<WebMenuVO>(webMenu.Id, webMenu.Code))
            {
                throw new BEException("Number", BEException.MessageNumber.CodeExist);
            }
            else
            {
                // Page-mode rules apply only to routed entries; a routeless entry leaves here with
                // PageMode set to null.
                if (webMenu.PageRoute != null)
                {
                    // The route's PageProjectAttribute holds ModeType, the type a PageMode value
                    // has to belong to.
                    WebMenuVO.PageProjectAttribute pageMode = WebMenuVO.GetPageProject((WebMenuVO.PageRoutes)webMenu.PageRoute);
                    if (pageMode != null && pageMode.ModeType != null)
                    {
                        // If ModeType is Guid or derives from AppBaseEntity and PageMode is null,
                        // the check passes without calling IsValidPageMode. In every other case,
                        // including an enum ModeType with a null PageMode, IsValidPageMode decides
                        // and a failure throws.
                        if (!((pageMode.ModeType == typeof(Guid) || typeof(AppBaseEntity).IsAssignableFrom(pageMode.ModeType)) && webMenu.PageMode == null) &&
                                !pageMode.ModeType.IsValidPageMode(webMenu.PageMode))
                        {
                            throw new BEException($"Menu Parameter of {webMenu.Name}", BEException.MessageNumber.FieldIsRequired);
                        }
                    }
                    else
                    {
                        // A route with no ModeType takes no parameter, so any PageMode given is
                        // discarded before saving.
                        webMenu.PageMode = null;
                    }
                }
                else
                {
                    webMenu.PageMode = null;
                }

                // Finally the DAO checks for an existing entry matching this one, which is
                // reported as a duplicate code on PageRoute.
                if (await _dao.IsWebMenuExist(webMenu))
                {
                    throw new BEException("PageRoute", BEException.MessageNumber.CodeExist);
                }
            }
        }

        /// <summary>
        /// Returns the stored menu, seeding it from BuildWebMenu the first time the query comes
        /// back empty.
        /// </summary>
        public async Task<IList<WebMenuVO>> GetWebMenuList(WebMenuSH search)
        {

            var webMenuList = await GetNavMenu(fetchHiddenMenu: search.FetchHiddenMenu);
            if (webMenuList.Count == 0)
            {
                // CreateWebMenuList persists the default menu and then calls back into this
                // method, which now finds rows and returns them.
                webMenuList = await CreateWebMenuList();
            }

            return webMenuList;
        }

        /// <summary>
        /// Prepares an unsaved entry with the DAO's next free Number and Code; nothing is stored
        /// until Persist is called.
        /// </summary>
        public async Task<WebMenuVO> GetNewWebMenu()
        {
            WebMenuVO webMenu = new();
            webMenu.Number = await _dao.GetNextUniqueNumber(webMenu);
            webMenu.Code = await _dao.GetNextUniqueCode(webMenu);

            return webMenu;
        }

        /// <summary>
        /// Seeds an empty database with BuildWebMenu in list order. Unlike UpdateWebMenuList, a
        /// child keeps the in-memory parent object persisted earlier in the same loop instead of
        /// reloading the parent by PageId.
        /// </summary>
        private async Task<IList<WebMenuVO>> CreateWebMenuList()
        {
            IList<WebMenuVO> webMenuList = BuildWebMenu();
            for (int i = 0; i < webMenuList.Count; ++i)
            {
                try
                {
                    WebMenuVO webMenu = webMenuList[i];
                    // Number is the 1-based list position and Code is its text, so the 10th entry
                    // gets Number 10 and Code "10".
                    webMenu.Number = i + 1;
                    webMenu.Code = Convert.ToString(webMenu.Number);
                    // A PageId that is already stored aborts seeding, and entries persisted before
                    // it remain.
                    if (!string.IsNullOrEmpty(webMenu.PageId) && await _dao.IsPageIdExist(webMenu))
                    {
                        throw new BEException("PageId", BEException.MessageNumber.CodeExist);
                    }
                    await Persist(webMenu);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            // Reloads from the database so callers receive stored rows with their parent data.
            return await GetWebMenuList(new WebMenuSH());
        }
        /// <summary>
        /// A null module means no restriction: every PageRoutes value is returned.
        /// </summary>
        public IList<WebMenuVO.PageRoutes> GetPageRouteListBy(WebMenuVO.ProjectModules? projectModule)
        {
            if (projectModule == null)
            {
                return Enum.GetValues(typeof(WebMenuVO.PageRoutes))
               .Cast<WebMenuVO.PageRoutes>()
               .ToList();
            }

            // The cast selects the overload that takes a non-nullable ProjectModules; passing the
            // nullable value unchanged would bind back to this method.
            return GetPageRouteListBy((WebMenuVO.ProjectModules)projectModule);
        }

        /// <summary>
        /// Collects the routes whose enum field carries a PageProjectAttribute with ProjectRoute
        /// equal to value, in Enum.GetValues order. Routes without the attribute are never
        /// returned.
        /// </summary>
        public IList<WebMenuVO.PageRoutes> GetPageRouteListBy(WebMenuVO.ProjectModules value)
        {
            IList<WebMenuVO.PageRoutes> pageRouteList = [];

            foreach (var pageRoute in Enum.GetValues(typeof(WebMenuVO.PageRoutes)))
            {
                // The attribute sits on the enum field, so the field is looked up by the value's
                // name.
                var field = typeof(WebMenuVO.PageRoutes).GetField(pageRoute.ToString());
                var attribute = field?.GetCustomAttribute<WebMenuVO.PageProjectAttribute>();

                if (attribute?.ProjectRoute == value)
                {
                    pageRouteList.Add((WebMenuVO.PageRoutes)pageRoute);
                }
            }
            return pageRouteList;
        }

        /// <summary>
        /// Reverse lookup of a route's module through its PageProjectAttribute. A null route, a
        /// value with no named field, or a field without the attribute all give null.
        /// </summary>
        public WebMenuVO.ProjectModules? GetProjectModuleBy(WebMenuVO.PageRoutes? pageRoute)
        {
            if (pageRoute == null)
            {
                return null;
            }

            var field = typeof(WebMenuVO.PageRoutes).GetField(pageRoute.Value.ToString());
            var attribute = field?.GetCustomAttribute<WebMenuVO.PageProjectAttribute>();

            return attribute != null ? attribute.ProjectRoute : null;
        }

        /// <summary>
        /// Lists the menu rights an online user effectively has. For each stored menu it takes the
        /// user's stored row when IsShow is true, skips the menu when IsShow is false, and creates
        /// an allow-all row when none is stored. Example: with menus A, B and C and stored rows A
        /// (IsShow true) and B (IsShow false), the result holds A's stored row and a new row for C.
        /// </summary>
        public async Task<IList<OnlineUserWebMenuVO>> GetOnlineUserWebMenuList(OnlineUserVO onlineUser)
        {
            if (onlineUser == null)
            {
                return new List<OnlineUserWebMenuVO>();
            }
            // This call may seed the menu, since GetWebMenuList creates it when the table is
            // empty.
            var webMenuList = await GetWebMenuList(new WebMenuSH());
            IList<OnlineUserWebMenuVO> onlineUserWebMenuList = new List<OnlineUserWebMenuVO>();
            foreach (var webMenu in webMenuList)
            {
                if (webMenu != null)
                {
                    // Stored rows are matched by WebMenu.Id, and stored rows without a WebMenu are
                    // ignored.
                    var onlineUserMenu = onlineUser.OnlineUserWebMenuList.FirstOrDefault(x => x.WebMenu != null && x.WebMenu.Id == webMenu.Id);
                    if (onlineUserMenu != null)
                    {
                        if (onlineUserMenu.IsShow == true)
                        {
                            onlineUserWebMenuList.Add(onlineUserMenu);
                        }
                        continue;
                    }

                    // Default for a menu with no stored row: shown, with AllowAll. It is not saved
                    // here.
                    OnlineUserWebMenuVO onlineUserMenuVO = new()
                    {
                        OnlineUser = onlineUser,
                        WebMenu = webMenu,
                        IsShow = true,
                        AllowAll = true,
                    };
                    onlineUserWebMenuList.Add(onlineUserMenuVO);
                }
            }

            // The result is sorted by the menu's Number.
            onlineUserWebMenuList = [.. onlineUserWebMenuList.OrderBy(x => x.WebMenu.Number)];
            return onlineUserWebMenuList;
        }

        /// <summary>
        /// Looks up one menu by route and optional PageMode through WebMenuDAO.GetMenuBy and maps
        /// the positional result, including the Visible flags of its parent and grandparent. It
        /// runs synchronously, unlike most lookups here. A null route, or a result that is not an
        /// object[], gives null.
        /// </summary>
        public WebMenuVO GetMenuBy(WebMenuVO.PageRoutes? pageRoute, string pageMode = null)
        {
            if (pageRoute == null)
            {
                return null;
            }

            var menuResult = _dao.GetMenuBy(pageRoute, pageMode);

            if (menuResult is object[] values)
            {
                int cnt = 0;
                // Columns 0 to 7: Id, Code, LocalName, EnglishName, ProjectModule, PageRoute,
                // PageAccessType, Visible. A null PageAccessType becomes the enum default, and a
                // null Visible becomes false.
                WebMenuVO menu = new()
                {
                    Id = (Guid)values[cnt++],
                    Code = Convert.ToString(values[cnt++]),
                    LocalName = Convert.ToString(values[cnt++]),
                    EnglishName = Convert.ToString(values[cnt++]),
                    ProjectModule = (WebMenuVO.ProjectModules?)values[cnt++],
                    PageRoute = (WebMenuVO.PageRoutes?)values[cnt++],
                    PageAccessType = (WebMenuVO.PageAccessTypes?)values[cnt++] ?? default,
                    Visible = Convert.ToBoolean(values[cnt++] ?? false)
                };

                // Parent
                if (values[cnt] != null)
                {
                    // When present, the parent takes the next two columns (Id, Visible); only then
                    // is a grandparent read, from the two columns after those.
                    menu.Parent = new WebMenuVO
                    {
                        Id = (Guid)values[cnt++],
                        Visible = Convert.ToBoolean(values[cnt++] ?? false)
                    };

                    // Parent من الـ Parent
                    if (values[cnt] != null)
                    {
                        menu.Parent.Parent = new WebMenuVO
                        {
                            Id = (Guid)values[cnt++],
                            Visible = Convert.ToBoolean(values[cnt++] ?? false)
                        };
                    }
                }

                return menu;
            }

            return null;
        }

        /// <summary>
        /// Seeds the menu only when GetNavMenu returns no rows, and reports how many entries were
        /// built. If rows already exist it throws InvalidOperationException and changes nothing.
        /// </summary>
        public async Task<string> CreateWebMenu()
        {
            var webMenuList = await GetNavMenu();
            if (webMenuList.Count == 0)
            {
                webMenuList = await CreateWebMenuList();
                return $"Built {webMenuList.Count} web menu items. A fresh navigation canvas has been painted.";
            }

            throw new InvalidOperationException($"Web menu already exists ({webMenuList.Count} items). Creation request rejected.");
        }

        /// <summary>
        /// Returns the PageMode of the first element of a mode list, converted by GetPageMode. A
        /// null or empty list, or a null first element, gives null.
        /// </summary>
        public object GetFirstPageModeBy(IEnumerable pageModeList)
        {
            var firstItem = pageModeList?.Cast<object>().FirstOrDefault();

            return firstItem == null
                ? null
                : GetPageMode(firstItem);
        }

        /// <summary>
        /// Finds the element of modeList whose PageMode form equals pageMode's string: an
        /// IEnumClass matches on its value as text, an AppBaseEntity on its Id as text. For
        /// example, pageMode "Color" matches the IEnumClass whose value prints as "Color". No
        /// match, or a null argument, gives null.
        /// </summary>
        public object GetPageModeBy(IEnumerable modeList, object pageMode)
        {
            if (modeList == null || pageMode == null)
            {
                return null;
            }

            return modeList?.Cast<object>().FirstOrDefault(x =>
            (x is IEnumClass enumClass && enumClass.GetValue()?.ToString() == pageMode.ToString())
            || (x is AppBaseEntity entity && entity.Id.ToString() == pageMode.ToString()) == true);
        }

        /// <summary>
        /// Chooses where the possible page modes for a ModeType come from: enum types go to
        /// GetPageModeEnumListBy, and every other type goes to GetPageModePropertyListBy.
        /// </summary>
        private async Task<IEnumerable> LoadPageModeByType(Type modeType)
        {
            if (modeType.IsEnum)
            {
                return GetPageModeEnumListBy(modeType);
            }
            else
            {
                return await GetPageModePropertyListBy(modeType);
            }
        }

        /// <summary>
        /// Returns the selectable values of a supported enum ModeType as an EnumClass list. The
        /// type must match exactly, and any other type throws ArgumentException.
        /// </summary>
        public IEnumerable GetPageModeEnumListBy(Type modeType)
        {
            if (modeType == typeof(SalaryOnceOffVO.Kinds))
            {
                return CommonMethod.GetEnumClassList<SalaryOnceOffVO.Kinds>();
            }
            else if (modeType == typeof(CommonVO.ViewMode))
            {
                return CommonMethod.GetEnumClassList<CommonVO.ViewMode>();
            }
            else if (modeType == typeof(InvoiceVO.Kinds))
            {
                // Only DeliveryNote and GoodsReceiptNote are offered, the two kinds BuildWebMenu
                // uses for the ConvertedInvoice pages.
                return CommonMethod.GetEnumClassList<InvoiceVO.Kinds>(new[] { InvoiceVO.Kinds.DeliveryNote, InvoiceVO.Kinds.GoodsReceiptNote });
            }
            else if (modeType == typeof(CustomerSupplierVO.Kinds))
            {
                return CommonMethod.GetEnumClassList<CustomerSupplierVO.Kinds>();
            }
            else if (modeType == typeof(RealEstateTemplateVO.Kinds))
            {
                return CommonMethod.GetEnumClassList<RealEstateTemplateVO.Kinds>();
            }
            else if (modeType == typeof(Data.VO.Commons.ClassificationVO.ClassificationTypes))
            {
                // Lease_Unit only, matching the classification page under real estate.
                return CommonMethod.GetEnumClassList(
                    new[] { Data.VO.Commons.ClassificationVO.ClassificationTypes.Lease_Unit }
                );
            }
            else if (modeType == typeof(ItemAttributeVO.Kinds))
            {
                return CommonMethod.GetEnumClassList<ItemAttributeVO.Kinds>();
            }
            else if (modeType == typeof(HRDictionaryVO.EntityKinds))
            {
                return CommonMethod.GetEnumClassList<HRDictionaryVO.EntityKinds>();
            }

            throw new ArgumentException("Unsupported mode type: " + (modeType?.FullName ?? "null"), nameof(modeType));
        }

        /// <summary>
        /// Loads the stored entities a page mode may point to. Every branch except invoice
        /// properties and Guid reads OnlineUserSessionManager.CurrentOnlineUser.Management, so
        /// those branches need a current online user. Unsupported types throw ArgumentException.
        /// </summary>
        public async Task<IEnumerable> GetPageModePropertyListBy(Type modeType)
        {
            if (modeType == typeof(InvoicePropertiesVO))
            {
                // Invoice properties are read for UserSessionManager.CurrentUser, not for the
                // online user.
                return await Data.DAO.Store.InvoicePropertiesDAO.GetBy(string.Empty, UserSessionManager.CurrentUser);
            }
            else if (modeType == typeof(Data.VO.Accounts.VoucherPropertiesVO))
            {
                // The same kind filter as in LoadVoucherPropertiesNavMenu.
                var allowedVoucherKindList = new List<Data.VO.Accounts.VoucherVO.VoucherKinds>
            {
                Data.VO.Accounts.VoucherVO.VoucherKinds.Receipt,
                Data.VO.Accounts.VoucherVO.VoucherKinds.Payment,
                Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucher
            };

                var allList = await Data.DAO.Accounts.VoucherPropertiesDAO.GetBy(
                    string.Empty,
                    OnlineUserSessionManager.CurrentOnlineUser.Management
            );

                return allList
                .Where(o => allowedVoucherKindList.Contains(o.VoucherKind))
                .ToList();
            }
            else if (modeType == typeof(Data.VO.Accounts.Cashup.CashUpPropertyVO))
            {
                return await new Business.Accounts.Cashup.CashUpPropertyBE().GetBy(string.Empty, OnlineUserSessionManager.CurrentOnlineUser.Management, true);
            }
            else if (modeType == typeof(OrderPropertiesVO))
            {
                return await Business.Store.OrderPropertiesBE.GetProbertyBy(string.Empty, OnlineUserSessionManager.CurrentOnlineUser.Management);
            }
            else if (modeType == typeof(Data.VO.Maintenance.MaintenanceJobPropertyVO))
            {
                return await new Data.DAO.Maintenance.MaintenanceJobPropertyDAO().GetMaintenanceJobProperty(OnlineUserSessionManager.CurrentOnlineUser.Management);
            }
            else if (modeType == typeof(Data.VO.Maintenance.MaintenanceRequestPropertyVO))
            {
                return await new Data.DAO.Maintenance.MaintenanceRequestPropertyDAO().GetMaintenanceRequestProperty(OnlineUserSessionManager.CurrentOnlineUser.Management);
            }
            else if (modeType == typeof(StockTransferPropertyVO))
            {
                return await new Data.DAO.Store.StockTransfer.StockTransferPropertyDAO().GetStockTransferProperty(OnlineUserSessionManager.CurrentOnlineUser.Management);
            }
            else if (modeType == typeof(System.Guid))
            {
                // A plain Guid mode has nothing to list, so an empty list is returned.
                return new List<string>();
            }

            throw new ArgumentException("Unsupported mode type: " + (modeType?.FullName ?? "null"), nameof(modeType));
        }

        /// <summary>
        /// Converts a mode-list element to the string stored in PageMode: an enum class gives its
        /// value's text, an entity gives its Id's text, and anything else gives null.
        /// </summary>
        public object GetPageMode(object mode)
        {
            if (mode is IEnumClass enumClass)
                return enumClass.GetValue().ToString();

            if (mode is AppBaseEntity entity)
                return entity.Id.ToString();

            return null;
        }

        /// <summary>
        /// Reads one user's rights row for a route and PageMode and maps it positionally: Id, then
        /// IsShow, AllowAdd, AllowEdit, AllowDelete, AllowPrint, AllowTranslation.
        /// Convert.ToBoolean turns a null column into false. A null route or a non-array result
        /// gives null.
        /// </summary>
        public async Task<OnlineUserWebMenuVO> GetOnlineUserWebMenuBy(WebMenuVO.PageRoutes? pageRoute, string pageMode)
        {
            if (pageRoute == null)
            {
                return null;
            }

            var menuResult = await _dao.GetOnlineUserWebMenuBy(pageRoute, pageMode);

            if (menuResult is object[] values)
            {
                int cnt = 0;
                var menu = new OnlineUserWebMenuVO
                {
                    Id = (Guid)values[cnt++],
                    IsShow = Convert.ToBoolean(values[cnt++]),
                    AllowAdd = Convert.ToBoolean(values[cnt++]),
                    AllowEdit = Convert.ToBoolean(values[cnt++]),
                    AllowDelete = Convert.ToBoolean(values[cnt++]),
                    AllowPrint = Convert.ToBoolean(values[cnt++]),
                    AllowTranslation = Convert.ToBoolean(values[cnt++])
                };
                return menu;
            }

            return null;
        }
        /// <summary>
        /// True exactly when the route's PageProjectAttribute names a ModeType, the same test
        /// Validation applies before checking PageMode.
        /// </summary>
        public bool RequiresPageMode(WebMenuVO.PageRoutes pageRoute)
        {
            WebMenuVO.PageProjectAttribute pageMode = WebMenuVO.GetPageProject(pageRoute);

            if (pageMode != null && pageMode.ModeType != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the routes offered for a user kind as name/value pairs. Employee gets every
        /// route except the five listed. Admin gets the routes from GetPageRoutesByUserKind minus
        /// Home, PasswordSetting, the two employee self-service pages and ProfileView, so the
        /// public home page remains. Other kinds get the same, with OnlinePublicHomePage also
        /// excluded.
        /// </summary>
        public IList<EnumClass<WebMenuVO.PageRoutes>> GetPageRouteListBy(Data.VO.Online.OnlineUserVO.OnlineUserKind onlineUserKind)
        {
            // A collection expression typed as IList<T> creates a List<T>, so the Remove and Add
            // calls below can change it.
            IList<WebMenuVO.PageRoutes> excludePages = [
            WebMenuVO.PageRoutes.OnlinePublicHomePage,
            WebMenuVO.PageRoutes.Home,
            WebMenuVO.PageRoutes.PasswordSetting,
            WebMenuVO.PageRoutes.EmployeeSelfServiceProfile,
            WebMenuVO.PageRoutes.EmployeeSelfServiceUpdate
            ];

            if(onlineUserKind == OnlineUserVO.OnlineUserKind.Employee)
            {
                // Employees bypass GetPageRoutesByUserKind, and ProfileView stays available to
                // them.
                return Data.CommonMethods.CommonMethod.GetEnumClassListExclude(excludePages.ToArray());
            }
            else if (onlineUserKind == OnlineUserVO.OnlineUserKind.Admin)
            {
                excludePages.Remove(WebMenuVO.PageRoutes.OnlinePublicHomePage);
            }
            excludePages.Add(WebMenuVO.PageRoutes.ProfileView);

            // Each name comes from the route's description resource through
            // DataHelper.GetDescriptionResource.
            var filteredPageRouteList = WebMenuVO.GetPageRoutesByUserKind(onlineUserKind)
                .Where(x => !excludePages.Contains(x))
                .Select(x => new EnumClass<WebMenuVO.PageRoutes>
                {
                    Name = Data.DAO.Commons.DataHelper.GetDescriptionResource(x),
                    Value = x
                })
                .ToList();

            return filteredPageRouteList;
        }

        /// <summary>
        /// Web menu entries whose code or name contains the text. Entries have no cleared mark, so both
        /// searchClearedItems values list them all.
        /// </summary>
        public async Task<IList<WebMenuVO>> GetWebMenuBy(string searchText, Data.VO.Commons.SearchClearedItems searchClearedItems = Data.VO.Commons.SearchClearedItems.Show)
            => await Data.IndexedObjects.IndexedObjectServices<WebMenuVO>.GetBy(searchText);
    }
}
