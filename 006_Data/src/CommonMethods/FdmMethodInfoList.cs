/*
 * Maps a form name to a pair of names: a class name and a method name. The constructor fills one
 * list with a fixed table of entries by calling AddFdmInfo. GetFdmMethodBymainFormName then finds
 * a form's entry by scanning that list. Callers can add more entries after construction. The class
 * holds only these strings and does not load or call the named class or method.
 */
using System.Collections.Generic;
using System.Linq;

namespace Data.CommonMethods
{
    /// <summary>
    /// One row of the lookup table, holding three plain strings. Nothing checks that the class or
    /// method named here exists.
    /// </summary>
    public sealed class ReportEngineList
    {
        public string MainFormName { get; set; }
        public string FdmClassName { get; set; }
        public string MethodName { get; set; }
    }

    /// <summary>
    /// Each instance builds its own copy of the table, so entries added through AddFdmInfo on one
    /// instance do not show up in another.
    /// </summary>
    public class FdmMethodInfoList
    {
        /// <summary>
        /// Entries stay in the order they were added. Lookups depend on that order because the
        /// first match wins.
        /// </summary>
        private List<ReportEngineList> fdmInfoList;
        /// <summary>
        /// The constructor adds the built-in rows one by one. Several forms share the same class
        /// and method pair, for example frmItemMovement and frmItemMovementDetails both map to
        /// InvoiceFDM.GetItemMovementBy.
        /// </summary>
        public FdmMethodInfoList()
        {
            fdmInfoList = new List<ReportEngineList>();

            AddFdmInfo("frmAccountIndex", "AccountFDM", "GetAccountListBy");
            AddFdmInfo("frmCostCenterReport", "TeacherFDM", "GetProjectTeacherBy");
            AddFdmInfo("frmCustSuppIndex", "CustomerSupplierFDM", "GetCustomerSupplyListBy");
            AddFdmInfo("frmGeneralLedger", "TeacherFDM", "GetGeneralLedgerBy");
            AddFdmInfo("frmVoucherFollowupReport", "VoucherFollowupFDM", "GetVoucherFollowupBy");
            AddFdmInfo("frmVoucherindex", "VoucherFDM", "GetVoucherListBy");
            AddFdmInfo("frmOrderItemStatus", "OrderFDM", "GetOrderItemStatusBy");
            AddFdmInfo("frmRequestTracking", "OrderFDM", "GetRequestTracking");
            AddFdmInfo("frmOrderIndex", "OrderFDM", "GetOrderListBy");
            AddFdmInfo("frmOrderWorksheet", "OrderFDM", "GetOrderWorksheetBy");
            AddFdmInfo("frmRawItemReport", "ItemFDM", "GetItemRawsBySearch");
            AddFdmInfo("frmConvertedInvoice", "InvoiceFDM", "GetImportedInvoiceBy");
            AddFdmInfo("frmGeneralInventory", "InvoiceFDM", "GetGeneralInventory");
            AddFdmInfo("frmGeneralItemUnitsReport", "InvoiceFDM", "GetGeneralItemUnitsReport");
            AddFdmInfo("frmInvoiceAgingReport", "InvoiceFDM", "GetInvoiceVouchersAgingReportBy");
            AddFdmInfo("frmInvoiceItemReport", "InvoiceFDM", "GetInvoiceItem");
            AddFdmInfo("frmInvoiceOrderReport", "InvoiceFDM", "GetInvoiceOrderReport");
            AddFdmInfo("frmInvoicePaymentSummary", "InvoiceFDM", "GetInvoicePaymentSummary");
            AddFdmInfo("frmInvoiceVoucherReport", "InvoiceFDM", "GetInvoiceVouchersReportBy");
            AddFdmInfo("frmItemAnalysis", "InvoiceFDM", "GetItemAnalysis");
            AddFdmInfo("frmItemBalance", "InvoiceFDM", "GetItemBalanceByStore");
            AddFdmInfo("frmItemExpiryDateReport", "InvoiceFDM", "GetItemExpiryDateInList");
            AddFdmInfo("frmItemMovementDetails", "InvoiceFDM", "GetItemMovementBy");
            AddFdmInfo("frmItemMovementSummary", "InvoiceFDM", "GetItemMovementSummaryBy");
            AddFdmInfo("frmPerpetualInvoices", "InvoiceFDM", "GetInvoicesBySearch");
            AddFdmInfo("frmSerialNumberReport", "InvoiceFDM", "GetItemSerialNumberBySearch");
            AddFdmInfo("frmStockAdjustment", "InvoiceFDM", "GetItemsForStockAdjustment");
            AddFdmInfo("frmSubscriptionReport", "InvoiceFDM", "GetInvoiceItemSubscriptionBy");
            AddFdmInfo("frmItemMovement", "InvoiceFDM", "GetItemMovementBy");
            AddFdmInfo("frmInvoiceIndex", "InvoiceFDM", "GetInvoicesBySearch");
            AddFdmInfo("frmTrialBalance", "TeacherFDM", "GetTrialBalanceBy");
            AddFdmInfo("frmCustomerSupplierBalance", "TeacherFDM", "GetCustomerSupplierBalanceBy");
            // frmItemAnalysis was already added with the same values, so this call adds a second
            // identical row. A lookup always returns the earlier of the two, so results do not
            // change.
            AddFdmInfo("frmItemAnalysis", "InvoiceFDM", "GetItemAnalysis");
            AddFdmInfo("frmAmortizationIndex", "AmortizationFDM", "GetAmortizationListBy");
            AddFdmInfo("frmAmortizationDepreciationCalc", "AmortizationFDM", "GetAmortizationBy");
            AddFdmInfo("frmDepreciationReport", "DepreciationFDM", "GetDepreciationReport");
            AddFdmInfo("frmLeaseList", "LeaseFDM", "GetMainLeaseReportBy");
            AddFdmInfo("frmRealEstateList", "RealEstateFDM", "GetRealEstateListBy");
            AddFdmInfo("frmRealEstateUnitList", "RealEstateUnitFDM", "GetRealEstateUnitListBy");
            AddFdmInfo("frmLeaseVoucherReport", "VoucherFDM", "GetLeaseVouvherReportBy");
            AddFdmInfo("frmAttendanceEmployeeReport", "TimeSheetEmployeeFDM", "GetTimeSheetEmployeeLogList");
            AddFdmInfo("frmAttendanceEmployeeSummary", "AttendanceEmployeeFDM", "GetAttendanceEmployeeTimSummaryeBy");
            AddFdmInfo("frmAttendanceEmployeeList", "AttendanceEmployeeFDM", "GetAttendanceEmployeeYears");
            AddFdmInfo("frmAttendanceList", "AttendanceYearFDM", "GetAttendanceYears");
            AddFdmInfo("frmTimeSheetEmployeeList", "TimeSheetEmployeeFDM", "GetTimeSheetEmployeeList");
            AddFdmInfo("frmDocumentReport", "DocumentFDM", "GetDocumentListBy");
            AddFdmInfo("frmEmployeeServiceEndList", "EmployeeServiceEndFDM", "GetEmployeeServiceEndListBy");
            AddFdmInfo("frmSalaryCalculationIndex", "SalaryCalculationFDM", "GetSalaryCalculationListBy");
            AddFdmInfo("frmSalaryElementIndex", "SalaryElementFDM", "GetSalaryElementListBy");
            AddFdmInfo("frmSalaryOnceOffIndex", "SalaryOnceOffFDM", "GetSalaryOnceOffListBy");
            AddFdmInfo("frmReturnFromVacationReport", "ReturnVacationFDM", "GetReturnVacationBy");
            AddFdmInfo("frmVacationSummaryBalance", "VacationOrderFDM", "GetVacationSummaryBalanceBy");
            AddFdmInfo("frmVacationBalanceReport", "VacationOrderFDM", "GetVacationBalanceBy");
            AddFdmInfo("frmVacationEmployeeIndex", "VacationEmployeeFDM", "GetVacationOrderListBy");
            AddFdmInfo("frmVacationOrderList", "VacationOrderFDM", "GetVacationOrderListBy");
            AddFdmInfo("frmVacationRequestList", "VacationRequestFDM", "GetVacationRequesteBy");
            AddFdmInfo("frmEmpoyeeIndex", "EmployeeFDM", "GetEmployeeListBy");
            AddFdmInfo("frmContractCancelList", "ContractCancelFDM", "GetContractsCancelBy");
            AddFdmInfo("frmMaintenanceContractList", "MaintenanceContractFDM", "GetMaintenanceContractsBy");
            AddFdmInfo("frmMaintenanceJobs", "MaintenanceJobFDM", "GetMaintenanceJobsBy");
            AddFdmInfo("frmMaintenanceStages", "MaintenanceStageFDM", "GetMaintenanceStagesBy");
            AddFdmInfo("frmMaintenanceRequestList", "MaintenanceRequestFDM", "GetMaintenanceRequestsBy");
        }

        /// <summary>
        /// Appends a row with no check for null or repeated form names. If a form name is already
        /// in the list, the new row is never returned by GetFdmMethodBymainFormName, because the
        /// older row comes first in the scan.
        /// </summary>
        public void AddFdmInfo(string mainFormName, string fdmClassName, string methodName)
        {
            ReportEngineList reportEngineList = new ReportEngineList() { MainFormName = mainFormName, FdmClassName = fdmClassName, MethodName = methodName };
            fdmInfoList.Add(reportEngineList);
        }

        /// <summary>
        /// Does a linear scan with an ordinal, case-sensitive string comparison, and returns the
        /// first row whose MainFormName matches. It returns null when no row matches, so callers
        /// must handle null. For example, "frmaccountindex" finds nothing, while "frmAccountIndex"
        /// returns the AccountFDM / GetAccountListBy row.
        /// </summary>
        public ReportEngineList GetFdmMethodBymainFormName(string mainFormName)
        {
            return fdmInfoList.FirstOrDefault(x => x.MainFormName == mainFormName);
        }
    }
}
