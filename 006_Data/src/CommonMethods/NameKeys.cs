/*
 * Holds shared string constants for toolbar button identifiers, user filter names, column or label
 * captions, and session key names. OnlineUserSessionManager uses OnlineUserSessionKey as its key
 * in the request's Items collection. Because these are const fields, C# copies each value into any
 * assembly that uses it at compile time. Changing a value therefore requires rebuilding the
 * assemblies that reference it.
 */
namespace Data.CommonMethods
{
    public class NameKeys
    {
        /// <summary>
        /// Most values below follow a "btn" prefix pattern. Where a name and its value differ, code
        /// that searches by string must use the value, for example ExcelImport is "btnImport",
        /// Calculate is "btnCalc" and Customization is "btnShowCustomization".
        /// </summary>
        public const string Add = "btnAdd";
        public const string Edit = "btnEdit";
        public const string Renew = "btnRenew";
        public const string Delete = "btnDelete";
        public const string Save = "btnSave";
        public const string Exit = "btnExit";
        public const string Print = "btnPrint";
        public const string Export = "btnExport";
        public const string ExcelImport = "btnImport";
        public const string MachineImport = "btnMachineImport";
        public const string Close = "btnClose";
        public const string RefreshKey = "btnRefresh";
        public const string PrintDefault = "btnPrintDefault";
        public const string PrintDesign = "btnPrintDesign";
        public const string ButtonNew = "btnNew";
        public const string Next = "btnNext";
        public const string Previous = "btnPrevious";
        public const string First = "btnFirst";
        public const string Last = "btnLast";
        public const string Search = "btnSearch";
        public const string textBoxSearch = "tbSearch";
        public const string Post = "btnPost";
        public const string UnPost = "btnUnPost";
        public const string Payments = "btnPayments";
        public const string Auditing = "btnAuditing";
        public const string ReturnInvoice = "btnReturnInvoice";
        public const string SaveTemplate = "btnSaveTemplate";
        public const string OpenTemplate = "btnOpenTemplate";
        public const string TransactionsLock = "btnTransactionsLock";
        public const string Repetition = "btnRepetition";
        public const string Customization = "btnShowCustomization";
        public const string ViewSource = "btnViewSource";
        public const string DateSelection = "btnDateSelection";
        public const string ScheduleRecurring = "btnScheduleRecurring";
        public const string Trace = "btnTrace";
        /// <summary>
        /// These values have no "btn" prefix. Code that assumes every key starts with "btn" will
        /// not match them.
        /// </summary>
        public const string ExportReportToMenu = "ExportReportToMenu";
        public const string ReportUserFilter = "ReportUserFilter";
        public const string InvoiceUserFilter = "InvoiceUserFilter";
        public const string VoucherUserFilter = "VoucherUserFilter";
        public const string OrderUserFilter = "OrderUserFilter";
        public const string Translation = "btnTranslation";
        public const string Calculate = "btnCalc";
        /// <summary>
        /// These values are readable captions containing spaces, not control identifiers. Any
        /// string comparison against them must match the spacing and casing exactly.
        /// </summary>
        public const string EndOfServiceDate = "End Of Service Date";
        public const string WorkingDaysEndOfService = "Working Days (End Of Service)";
        public const string DeductedDaysEndOfService = "Deducted Days (End Of Service)";
        public const string JoiningDateEndOfService = "Joining Date (End Of Service)";
        public const string DaysOfTheMonth = "Days Of The Month";
        public const string FailureReason = "Failure Reason";
        public const string AutoRenew = "btnAutoRenew";
        public const string AIChat = "btnAIChat";
        public const string OCRImport = "btnOCRImport";
        public const string BrilliantWhatsApp = "btnBrilliantWhatsApp";
        /// <summary>
        /// These are key names rather than button names. OnlineUserSessionKey is the key under
        /// which OnlineUserSessionManager stores the session Guid in HttpContext.Items.
        /// </summary>
        public const string UserSessionKey = "UserSessionKey";
        public const string OnlineUserSessionKey = "OnlineUserSessionKey";
        public const string TaxSubmission = "btnTaxSubmission";
        public const string CreateSaleInvoice = "btnCreateSaleInvoice";
        public const string ShowSales = "btnShowSales";
        public const string AdditionalCost = "AdditionalCost";
    }
}
