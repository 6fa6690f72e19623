/*
 * Defines string identifiers for pages, page groups and forms, arranged by business area in
 * regions. Every member is a const string, so the compiler copies each value into the code that
 * reads it, and other assemblies pick up a changed value only once they are rebuilt. Most values
 * follow three shapes: a "_Page" suffix, a "_PageGroup" suffix, or a "frm" prefix for a form. A
 * number of constants break these shapes, and any string comparison sees the value, not the
 * constant name.
 */
namespace Data.CommonMethods
{
    /// <summary>
    /// Holds only constants and no instance state. Regions and blank lines group them for reading,
    /// but nothing in the class links a form to the page or page group written above it.
    /// </summary>
    public class FormIDList
    {
        #region Accounts
        /// <summary>
        /// The Accounts block opens with one _Page value and then alternates _PageGroup values with
        /// the form identifiers written beneath them. Later regions repeat this layout, though not
        /// all of them open with a _Page.
        /// </summary>
        public const string AccountsPage = "Accounts_Page";
        public const string AccountsPageGroup = "Accounts_PageGroup";
        /// <summary>
        /// Form values start with a lower-case "frm" while the constant names capitalize it, so
        /// FrmAccountIndex holds "frmAccountIndex".
        /// </summary>
        public const string FrmAccountIndex = "frmAccountIndex";
        public const string FrmBankIndex = "frmBankIndex";
        public const string FrmOpeningBalance = "frmOpeningBalance";
        public const string FrmPostIndex = "frmPostIndex";

        public const string VouchersPageGroup = "Vouchers_PageGroup";
        public const string FrmEntryVoucher = "frmEntryVoucher";
        public const string FrmReceiveVoucher = "frmReceiveVoucher";
        public const string FrmPaymentVoucher = "frmPaymentVoucher";
        public const string FrmVoucherIndex = "frmVoucherIndex";
        /// <summary>
        /// FrmVoucher, FrmVoucherIndex and FrmVoucherPropertyIndex all share the "frmVoucher"
        /// start, so a match on that prefix alone would hit all three.
        /// </summary>
        public const string FrmVoucher = "frmVoucher";
        public const string FrmVoucherPropertyIndex = "frmVoucherPropertyIndex";
        public const string FrmTemplateIndex = "frmTemplateIndex";
        public const string FrmChequesIndex = "frmChequesIndex";

        public const string CustSuppIndexPageGroup = "CustSuppIndex_PageGroup";
        /// <summary>
        /// The value lacks the "frm" prefix that the constant name and its neighbours carry; it is
        /// exactly "CustSuppIndex".
        /// </summary>
        public const string FrmCustSuppIndex = "CustSuppIndex";
        /// <summary>
        /// The value writes "supplier" in lower case, so an ordinal, case-sensitive comparison
        /// against "frmSupplierIndex" would not match it.
        /// </summary>
        public const string FrmSupplierIndex = "frmsupplierIndex";
        public const string FrmRepresentativeList = "frmRepresentativeList";

        /// <summary>
        /// A region can hold more than one _Page value: besides AccountsPage, this one has
        /// CostCenterPage, FixedAssetsPage and AccountingReportsPage.
        /// </summary>
        public const string CostCenterPage = "CostCenter_Page";
        public const string GroupCostCenterPageGroup = "GroupCostCenter_PageGroup";
        public const string FrmCostCenterIndex = "frmCostCenterIndex";
        /// <summary>
        /// The name and value differ: FrmCostCenter holds "frmCostCenterItem", whose "Item" ending
        /// the name leaves out. The same holds for FrmSalaryCalculation, FrmTimeSheetEmployee,
        /// FrmDocument, FrmUser and FrmMenu.
        /// </summary>
        public const string FrmCostCenter = "frmCostCenterItem";
        public const string FrmCostCenterReport = "frmCostCenterReport";
        public const string FrmCostCenterTrialBalance = "frmCostCenterTrialBalance";
        public const string FrmCostCenterAccountReport = "frmCostCenterAccountReport";
        public const string FrmCostCenterItemSummary = "frmCostCenterItemSummary";

        public const string ProjectsPageGroup = "Projects_PageGroup";
        public const string FrmProjectsReport = "frmProjectsReport";

        public const string InstallmentPageGroup = "Installment_PageGroup";
        public const string FrmInstallmentList = "frmInstallmentList";

        public const string FixedAssetsPage = "FixedAssets_Page";
        public const string FixedAssetsPageGroup = "FixedAssets_PageGroup";
        public const string FrmFixedAssetIndex = "frmFixedAssetIndex";
        public const string FrmAssetsDepreciationCalc = "frmAssetsDepreciationCalc";

        public const string AmortizationPageGroup = "Amortization_PageGroup";
        public const string FrmAmortizationIndex = "frmAmortizationIndex";
        public const string FrmAmortizationDepreciationCalc = "frmAmortizationDepreciationCalc";
        public const string FrmDepreciationReport = "frmDepreciationReport";
        public const string FrmAccountAllocationIndex = "frmAccountAllocationIndex";

        /// <summary>
        /// Of the reports listed after this page, the two dashboard values share the "frmDashboard"
        /// start with dashboards in the Orders, Invoices and RealEstate regions.
        /// </summary>
        public const string AccountingReportsPage = "AccountingReports_Page";
        public const string GroupAccountReportPageGroup = "GroupAccountReport_PageGroup";
        public const string FrmTrialBalance = "frmTrialBalance";
        public const string FrmTeacher = "frmTeacher";
        public const string FrmCustomerSupplierBalance = "frmCustomerSupplierBalance";
        public const string FrmDashboardAccounts = "frmDashboardAccounts";
        public const string FrmDashboardVoucher = "frmDashboardVoucher";
        public const string FrmGeneralLedger = "frmGeneralLedger";
        public const string FrmBalanceSheet = "frmBalanceSheet";
        /// <summary>
        /// The value joins the two parts with an underscore, "frmBalanceSheet_IncomeStatement",
        /// while the constant name runs them together.
        /// </summary>
        public const string FrmBalanceSheetIncomeStatement = "frmBalanceSheet_IncomeStatement";
        public const string FrmAccountAgingReport = "frmAccountAgingReport";
        public const string FrmCashFlow = "frmCashFlow";
        public const string FrmVoucherFollowupReport = "frmVoucherFollowupReport";
        public const string FrmUserTracker = "frmUserTracker";
        public const string FrmSearch = "frmSearch";

        /// <summary>
        /// The reconciliation list and single form values differ only by the "Index" ending.
        /// </summary>
        public const string BankReconciliationPageGroup = "BankReconciliation_PageGroup";
        public const string FrmReconciliationIndex = "frmReconciliationIndex";
        public const string FrmReconciliation = "frmReconciliation";

        public const string GroupTaxReportPageGroup = "GroupTaxReport_PageGroup";
        public const string FrmTaxReturnTotal = "frmTaxReturnTotal";
        public const string FrmItemTaxReturn = "frmItemTaxReturn";
        #endregion

        #region Stores
        public const string StoresPage = "Stores_Page";
        public const string StoresPageGroup = "Stores_PageGroup";
        public const string FrmStoreIndex = "frmStoreIndex";
        public const string FrmItemGroup = "frmItemGroup";
        public const string FrmItemUnitIndex = "frmItemUnitIndex";
        public const string FrmItemSizeIndex = "frmItemSizeIndex";
        public const string FrmItemColorIndex = "frmItemColorIndex";
        public const string FrmItemClassification = "frmItemClassification";
        public const string FrmItemIndex = "frmItemIndex";
        /// <summary>
        /// PricePlanList has no "Frm" in its name and no "frm" in its value; the value equals the
        /// name.
        /// </summary>
        public const string PricePlanList = "PricePlanList";
        public const string FrmShelfQuantity = "frmShelfQuantity";
        #endregion

        #region Orders
        /// <summary>
        /// The Orders region has a _PageGroup but no _Page value of its own.
        /// </summary>
        public const string OrderPageGroup = "Order_PageGroup";
        public const string FrmOrderPropertyIndex = "frmOrderPropertyIndex";
        public const string FrmOrderIndex = "frmOrderIndex";
        public const string FrmOrder = "frmOrder";
        public const string FrmOrderTouch = "frmOrderTouch";
        public const string FrmOrderCanceledList = "frmOrderCanceledList";
        public const string FrmOrderIndexDisplay = "frmOrderIndexDisplay";
        public const string FrmDashboardOrders = "frmDashboardOrders";
        public const string FrmOrderItemReport = "frmOrderItemReport";
        public const string FrmOrderWorksheet = "frmOrderWorksheet";
        public const string FrmRequestTracking = "frmRequestTracking";
        #endregion

        #region Invoices
        /// <summary>
        /// The Invoices region also opens with a _PageGroup and no _Page. Its _Page values,
        /// PointofSalePage and InvoiceReportPage, come further down in the block.
        /// </summary>
        public const string InvoicesPageGroup = "Invoices_PageGroup";
        public const string FrmInvoiceSale = "frmInvoiceSale";
        public const string FrmInvoicePurchase = "frmInvoicePurchase";
        public const string FrmInvoicePropertyIndex = "frmInvoicePropertyIndex";

        public const string StockTransferPageGroup = "StockTransfer_PageGroup";
        public const string FrmStockTransferPropertyIndex = "frmStockTransferPropertyIndex";
        public const string FrmStockTransfer = "frmStockTransfer";


        /// <summary>
        /// Both name and value write "Pointof" with a lower-case "of", while FrmPointOfSale below
        /// capitalizes it. A case-sensitive comparison treats the two spellings as different.
        /// </summary>
        public const string PointofSalePage = "PointofSale_Page";
        public const string PointofSalePageGroup = "PointofSale_PageGroup";
        public const string FrmPointOfSale = "frmPointOfSale";
        public const string FrmOrderItemStatus = "frmOrderItemStatus";
        public const string FrmCashUpProperties = "frmCashUpProperties";
        public const string FrmCashUpIndex = "frmCashUpIndex";
        public const string FrmPointOfSaleTouch = "frmPointOfSaleTouch";
        public const string FrmFloorPlan = "frmFloorPlan";
        public const string FrmDiscountList = "frmDiscountList";
        public const string FrmPaymentMachines = "frmPaymentMachines";

        public const string LoyaltyPointPageGroup = "LoyaltyPoint_PageGroup";
        public const string FrmLoyaltyPointReport = "frmLoyaltyPointReport";

        public const string AppointmentsPageGroup = "Appointments_PageGroup";
        public const string FrmAppointmentList = "frmAppointmentList";



        public const string InvoiceReportPage = "InvoiceReport_Page";
        public const string InvoiceReportPageGroup = "InvoiceReport_PageGroup";
        public const string FrmGeneralInventory = "frmGeneralInventory";
        public const string FrmItemMovement = "frmItemMovement";
        public const string FrmInvoiceIndex = "frmInvoiceIndex";
        public const string FrmVoidedInvoiceItemList = "frmVoidedInvoiceItemList";
        /// <summary>
        /// The value "InvoiceAdditionalCostReport" drops the "frm" prefix that the constant name
        /// starts with.
        /// </summary>
        public const string FrmInvoiceAdditionalCostReport = "InvoiceAdditionalCostReport";
        public const string FrmDashboardInvoices = "frmDashboardInvoices";
        public const string FrmDashboardInventory = "frmDashboardInventory";
        public const string FrmGeneralItemUnitsReport = "frmGeneralItemUnitsReport";
        public const string FrmItemAnalysis = "frmItemAnalysis";
        public const string FrmPerpetualInvoices = "frmPerpetualInvoices";
        public const string FrmStockAdjustment = "frmStockAdjustment";
        public const string FrmStockTransferIndex = "frmStockTransferIndex";
        public const string FrmSerialNumberReport = "frmSerialNumberReport";
        public const string FrmItemMovementDetails = "frmItemMovementDetails";
        public const string FrmItemMovementSummary = "frmItemMovementSummary";
        public const string FrmItemBalance = "frmItemBalance";
        public const string FrmSubscriptionReport = "frmSubscriptionReport";

        /// <summary>
        /// Unlike most page groups, this value keeps the "frm" prefix before "_PageGroup".
        /// FrmManufacturingPageGroup and FrmSettingsPageGroup do the same.
        /// </summary>
        public const string FrmInvoiceVoucherReportPageGroup = "frmInvoiceVoucherReport_PageGroup";
        public const string FrmInvoiceVoucherReport = "frmInvoiceVoucherReport";
        public const string FrmInvoiceOrderReport = "frmInvoiceOrderReport";
        public const string FrmInvoiceAgingReport = "frmInvoiceAgingReport";
        public const string FrmInvoicePaymentSummary = "frmInvoicePaymentSummary";
        public const string FrmConvertedInvoice = "frmConvertedInvoice";
        /// <summary>
        /// These two values end in "Source" with no "frm" prefix, and each equals its constant
        /// name.
        /// </summary>
        public const string DeliveryNotesSource = "DeliveryNotesSource";
        public const string GoodsReceiptNoteSource = "GoodsReceiptNoteSource";

        public const string ExpiryDatePageGroup = "ExpiryDate_PageGroup";
        public const string FrmItemExpiryDateReport = "frmItemExpiryDateReport";
        #endregion

        #region RealEstate
        /// <summary>
        /// The RealEstate region opens with both a _Page and a _PageGroup, as the Accounts region
        /// does.
        /// </summary>
        public const string RealEstatePage = "RealEstate_Page";
        public const string RealEstatePageGroup = "RealEstate_PageGroup";
        public const string FrmRealEstateList = "frmRealEstateList";
        public const string FrmRealEstateUnitList = "frmRealEstateUnitList";
        public const string FrmRealEstateUnit = "frmRealEstateUnit";

        public const string FrmRealEstateTemplateIndex = "frmRealEstateTemplateIndex";
        public const string FrmRealEstateTemplate = "frmRealEstateTemplate";

        /// <summary>
        /// Classification and dictionary values add a suffix after an underscore, such as
        /// "frmClassificationList_Unit" and "_UnitFeature". One base value therefore yields several
        /// distinct identifiers that share a prefix.
        /// </summary>
        public const string FrmClassificationListUnit = "frmClassificationList_Unit";
        public const string FrmClassificationListUnitFeature = "frmClassificationList_UnitFeature";
        public const string FrmLandlordList = "frmLandlordList";

        public const string LeasePageGroup = "Lease_PageGroup";
        public const string FrmLeaseList = "frmLeaseList";
        public const string FrmLeaseItem = "frmLeaseItem";
        public const string FrmLeaseRequest = "frmLeaseRequest";
        public const string FrmLeaseRequestList = "frmLeaseRequestList";
        /// <summary>
        /// Shares the "frmHRDictionaryList_" prefix used by the HR region's dictionary values,
        /// though it is declared here in the lease block.
        /// </summary>
        public const string FrmHRDictionaryListLeaseAdditionalFee = "frmHRDictionaryList_LeaseAdditionalFee";

        /// <summary>
        /// The value keeps a lower-case "report" in "RealEstatereport_PageGroup". The two list
        /// reports below add "_report" to the list form values written above them.
        /// </summary>
        public const string RealEstatereportPageGroup = "RealEstatereport_PageGroup";
        public const string FrmLeaseListReport = "frmLeaseList_report";
        public const string FrmRealEstateUnitListReport = "frmRealEstateUnitList_report";
        public const string FrmLeaseVoucherReport = "frmLeaseVoucherReport";
        public const string FrmDashboardRealestate = "frmDashboardRealestate";
        #endregion

        #region HR
        /// <summary>
        /// The HR region starts with HRPage and HRPageGroup. Its first entries are the dictionary
        /// values, each being "frmHRDictionaryList_" or "frmHRDictionaryTree_" plus a kind.
        /// </summary>
        public const string HRPage = "HR_Page";
        public const string HRPageGroup = "HR_PageGroup";
        public const string FrmHRDictionaryTreeDepartment = "frmHRDictionaryTree_Department";
        public const string FrmHRDictionaryListProfession = "frmHRDictionaryList_Profession";
        public const string FrmHRDictionaryListSkills = "frmHRDictionaryList_Skills";
        public const string FrmHRDictionaryListDocumentType = "frmHRDictionaryList_DocumentType";
        public const string FrmHRDictionaryListAllowance = "frmHRDictionaryList_Allowance";
        public const string FrmHRDictionaryListDeduction = "frmHRDictionaryList_Deduction";
        public const string FrmHRDictionaryListOnceOffAllowance = "frmHRDictionaryList_OnceOffAllowance";
        public const string FrmHRDictionaryListOnceOffDeduction = "frmHRDictionaryList_OnceOffDeduction";

        /// <summary>
        /// The value is "frmEmpoyeeIndex", spelled differently from the constant name. Any
        /// comparison sees this exact string, so editing it changes what every caller matches
        /// against.
        /// </summary>
        public const string FrmEmployeeIndex = "frmEmpoyeeIndex";
        public const string FrmEmployeeItem = "frmEmployeeItem";

        public const string SalaryPageGroup = "Salary_PageGroup";
        public const string FrmSalaryElementIndex = "frmSalaryElementIndex";
        public const string FrmSalaryElement = "frmSalaryElement";
        public const string FrmSalaryOnceOffIndex = "frmSalaryOnceOffIndex";
        public const string FrmSalaryOnceOffItem = "frmSalaryOnceOffItem";
        /// <summary>
        /// These two add the suffixes "_OnceOffAllowance" and "_OnceOffDeduction" to
        /// FrmSalaryOnceOffIndex's value, the same suffixes the HR dictionary values use.
        /// </summary>
        public const string FrmSalaryOnceOffIndexOnceOffAllowance = "frmSalaryOnceOffIndex_OnceOffAllowance";
        public const string FrmSalaryOnceOffIndexOnceOffDeduction = "frmSalaryOnceOffIndex_OnceOffDeduction";
        public const string FrmSalaryCalculationIndex = "frmSalaryCalculationIndex";
        public const string FrmSalaryCalculation = "frmSalaryCalculationItem";
        public const string FrmSalaryDetailReport = "frmSalaryDetailReport";
        public const string FrmSalaryMonthlyReport = "frmSalaryMonthlyReport";

        public const string TimesheetPageGroup = "Timesheet_PageGroup";
        public const string FrmAttendanceList = "frmAttendanceList";
        public const string FrmAttendanceEmployeeList = "frmAttendanceEmployeeList";
        public const string FrmTimeSheetEmployeeList = "frmTimeSheetEmployeeList";
        public const string FrmTimeSheetEmployee = "frmTimeSheetEmployeeItem";
        public const string FrmAttendanceEmployeeReport = "frmAttendanceEmployeeReport";
        public const string FrmAttendanceEmployeeSummary = "frmAttendanceEmployeeSummary";
        public const string FrmShiftList = "frmShiftList";

        public const string VacationPageGroup = "Vacation_PageGroup";
        public const string FrmVacation = "frmVacation";
        public const string FrmVacationList = "frmVacationList";
        /// <summary>
        /// The name and value diverge: FrmVacationCalculationList holds "frmVacationEmployeeIndex",
        /// which contains neither "Calculation" nor "List".
        /// </summary>
        public const string FrmVacationCalculationList = "frmVacationEmployeeIndex";
        public const string FrmVacationCalculation = "frmVacationCalculation";
        public const string FrmVacationOrder = "frmVacationOrder";
        public const string FrmVacationOrderList = "frmVacationOrderList";
        public const string FrmVacationBalanceReport = "frmVacationBalanceReport";
        public const string FrmReturnFromVacation = "frmReturnFromVacation";
        public const string FrmVacationRedemption = "frmVacationRedemption";
        public const string FrmEmployeeServiceEndList = "frmEmployeeServiceEndList";
        public const string FrmEmployeeServiceEnd = "frmEmployeeServiceEnd";

        public const string DocumentPageGroup = "Document_PageGroup";
        public const string FrmDocumentList = "frmDocumentList";
        public const string FrmDocument = "frmDocumentItem";

        /// <summary>
        /// HRReports has its own _Page and _PageGroup inside the HR region, making it the region's
        /// second _Page after HRPage.
        /// </summary>
        public const string HRReportsPage = "HRReports_Page";
        public const string HRReportsPageGroup = "HRReports_PageGroup";
        public const string FrmSalaryOnceOffDetails = "frmSalaryOnceOffDetails";
        public const string FrmVacationSummaryBalance = "frmVacationSummaryBalance";
        public const string FrmReturnFromVacationReport = "frmReturnFromVacationReport";
        public const string FrmVacationRequestList = "frmVacationRequestList";
        public const string FrmVacationRequest = "frmVacationRequest";
        public const string FrmAttendanceShiftEmployee = "frmAttendanceShiftEmployee";
        public const string FrmDocumentReport = "frmDocumentReport";

        public const string EmployeeRequestPageGroup = "EmployeeRequest_PageGroup";
        public const string FrmEmployeeRequestPropertyList = "frmEmployeeRequestPropertyList";
        public const string FrmEmployeeRequestList = "frmEmployeeRequestList";
        #endregion

        #region Maintenance
        /// <summary>
        /// The Maintenance region opens with a _Page and a _PageGroup, followed by its set-up form
        /// values.
        /// </summary>
        public const string MaintenancePage = "Maintenance_Page";
        public const string MaintenancePageGroup = "Maintenance_PageGroup";
        public const string FrmMaintenancekind = "frmMaintenancekind";
        public const string FrmMaintenanceElement = "frmMaintenanceElement";
        public const string FrmMaintenancePart = "frmMaintenancePart";
        public const string FrmMaintenanceModel = "frmMaintenanceModel";
        public const string FrmMaintenanceDefective = "frmMaintenanceDefective";
        public const string FrmSender = "frmSender";
        public const string FrmReceiver = "frmReceiver";

        public const string MaintenanceContractPropertiesPageGroup = "MaintenanceContractProperties_PageGroup";
        public const string FrmMaintenanceContractProperties = "frmMaintenanceContractProperties";

        /// <summary>
        /// Declared on its own between two page groups, as is FrmMaintenanceJobProperties below;
        /// its position here ties it to neither group.
        /// </summary>
        public const string FrmMaintenanceRequestProperties = "frmMaintenanceRequestProperties";

        public const string FrmMaintenanceJobProperties = "frmMaintenanceJobProperties";

        public const string MaintenanceContractPageGroup = "MaintenanceContract_PageGroup";
        public const string FrmMaintenanceContractList = "frmMaintenanceContractList";
        public const string FrmContractCancel = "frmContractCancel";
        public const string FrmContractCancelList = "frmContractCancelList";

        public const string MaintenanceRequestsPageGroup = "MaintenanceRequests_PageGroup";
        public const string FrmMaintenanceRequestList = "frmMaintenanceRequestList";
        public const string FrmMaintenanceRequest = "frmMaintenanceRequest";

        public const string MaintenanceJobPropertiesPageGroup = "MaintenanceJobProperties_PageGroup";
        public const string FrmMaintenanceStages = "frmMaintenanceStages";
        public const string FrmMaintenanceJobs = "frmMaintenanceJobs";
        public const string FrmMaintenanceJob = "frmMaintenanceJob";
        #endregion

        #region Construction
        /// <summary>
        /// The Construction and School regions each hold one _Page, one _PageGroup and then their
        /// form values.
        /// </summary>
        public const string ConstructionPage = "Construction_Page";
        public const string ConstructionPageGroup = "Construction_PageGroup";
        public const string FrmProjectList = "frmProjectList";
        #endregion

        #region School
        public const string SchoolPage = "School_Page";
        public const string SchoolPageGroup = "School_PageGroup";
        public const string FrmBusList = "frmBusList";
        public const string FrmGradeFeeList = "frmGradeFeeList";
        public const string FrmGradeFee = "frmGradeFee";
        public const string FrmEnrollmentList = "frmEnrollmentList";
        public const string FrmEnrollmentItem = "frmEnrollmentItem";
        #endregion

        #region Manufacturing
        /// <summary>
        /// Manufacturing puts the "frm" prefix on its page and group values,
        /// "frmManufacturingStageList_Page" and "frmManufacturing_PageGroup", unlike the plain
        /// "_Page" values elsewhere.
        /// </summary>
        public const string FrmManufacturingStageListPage = "frmManufacturingStageList_Page";
        public const string FrmManufacturingPageGroup = "frmManufacturing_PageGroup";
        public const string FrmManufacturingInvoice = "frmManufacturingInvoice";
        public const string FrmManufacturingProperties = "frmManufacturingProperties";
        public const string FrmManufacturingStageList = "frmManufacturingStageList";
        public const string FrmRawItemReport = "frmRawItemReport";
        public const string FrmManufacturingInvoiceList = "frmManufacturingInvoiceList";
        #endregion

        #region Settings
        /// <summary>
        /// The Settings region has two group-level values: "SettingsGroup_PageGroup" here and
        /// "frmSettings_PageGroup" below, each followed by its own entries.
        /// </summary>
        public const string SettingsGroupPage = "SettingsGroup_Page";
        public const string SettingsGroupPageGroup = "SettingsGroup_PageGroup";
        /// <summary>
        /// The value is the bare word "Language", with no "frm", "_Page" or "_PageGroup" marker,
        /// and it equals the constant name.
        /// </summary>
        public const string Language = "Language";

        public const string FrmSettingsPageGroup = "frmSettings_PageGroup";
        public const string FrmBranchIndex = "frmBranchIndex";
        public const string FrmAccountDefaultIndex = "frmAccountDefaultIndex";
        public const string FrmCurrencyIndex = "frmCurrencyIndex";
        public const string FrmTaxIndex = "frmTaxIndex";
        public const string FrmQRDisplay = "frmQRDisplay";
        public const string FrmItemPriceChanges = "frmItemPriceChanges";
        public const string FrmRecycleBin = "frmRecycleBin";
        public const string FrmNationalityIndex = "frmNationalityIndex";
        public const string FrmUsersIndex = "frmUsersIndex";
        /// <summary>
        /// Pairs with FrmUsersIndex above, and its value ends in "Item", which the constant name
        /// leaves out. FrmMenu does the same beside FrmMenuIndex.
        /// </summary>
        public const string FrmUser = "frmUserItem";
        public const string FrmPasswordChange = "frmPasswordChange";
        public const string FrmMenuIndex = "frmMenuIndex";
        public const string FrmMenu = "frmMenuItem";
        public const string FrmUserTypeAuthentication = "frmUserTypeAuthentication";
        #endregion

        #region CRM
        /// <summary>
        /// The CRM region has CRMPage and a group whose value is "CRMGeneral_PageGroup" rather than
        /// "CRM_PageGroup", followed by task, web menu and online user values.
        /// </summary>
        public const string CRMPage = "CRM_Page";
        public const string CRMGeneralPageGroup = "CRMGeneral_PageGroup";
        public const string FrmTaskList = "frmTaskList";
        public const string FrmTaskEventList = "frmTaskEventList";
        public const string FrmTaskTypeList = "frmTaskTypeList";
        public const string FrmTaskEventDashboard = "frmTaskEventDashboard";
        /// <summary>
        /// The web menu and online user pairs follow one pattern: the single form's value is the
        /// list value without "List", as with "frmWebMenuList" and "frmWebMenu".
        /// </summary>
        public const string FrmWebMenuList = "frmWebMenuList";
        public const string FrmWebMenu = "frmWebMenu";

        /// <summary>
        /// These are the last values in the class; "frmOnlineUserList" and "frmOnlineUser" differ
        /// only by that "List" ending.
        /// </summary>
        public const string FrmOnlineUserList = "frmOnlineUserList";
        public const string FrmOnlineUser = "frmOnlineUser";
        #endregion
    }
}
