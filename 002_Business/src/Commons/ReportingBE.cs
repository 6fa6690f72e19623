/*
 * Produces the data for a scheduled report. GanarateReporting builds a ReminderVO for a saved
 * report. It takes the branch from the current user session and gets the kind from GetKindBy,
 * which maps a form ID and mode to a ReportingKinds value. GetReportData then reads that
 * reminder's kind, branch and schedule. It works out a date window and sends the request to
 * exactly one business or data-access query. That query's result comes back as a non-generic
 * IEnumerable. No state is kept between calls: each branch creates a fresh BE or DAO instance.
 */
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Reports;
using Data.VO.BankReconciliation;
using Data.VO.Commons;
using Data.VO.Commons.Reminder;
using Data.VO.Store;
using Data.VO.Store.StockTransfer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Business.Commons
{
    /// <summary>
    /// Stateless dispatcher between report kinds and their queries. To support a new kind, add a
    /// form mapping in GetKindBy and a matching branch in GetReportData.
    /// </summary>
    public class ReportingBE
    {
        /// <summary>
        /// Returns the rows for the reminder's report kind over a window that ends at the end of
        /// today. Most branches narrow the query only by dates and the reminder's branch. The
        /// remaining positional arguments are passed as empty lists, empty strings, nulls, zeros or
        /// Guid.Empty.
        /// </summary>
        public async Task<IEnumerable> GetReportData(ReminderVO reporting)
        {
            // DateTime.Now.Date truncates to local midnight before stepping back. For example, at
            // 14:30 with EveryNDays = 3, the window starts at midnight three days earlier. A null
            // EveryNDays falls back to 1, which starts the window at yesterday's midnight. A value
            // of 0 starts it at today's midnight.
            var dateFrom = DateTime.Now.Date.AddDays(-(reporting.CronScheduleService.EveryNDays ?? 1));
            var endDate = DateTime.Now.ToEndOfDay();
            // The main currency is loaded once, before dispatch, for every kind, including kinds
            // that never use it. If it comes back null, branches that read defaultCurrency.Id
            // throw NullReferenceException. Branches that pass defaultCurrency itself hand null
            // onward.
            var defaultCurrency = await new Business.Accounts.CurrencyBE().GetMainCurrency();

            // Each branch is a constant pattern test on the nullable kind and returns immediately,
            // so the first match wins. A null ReportingKind matches no branch and falls through to
            // the exception at the end.
            if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoiceList)
            {
                // Invoice search where both the primary and the second date pair are set to the
                // same window. No currency is given here, unlike the perpetual-invoice branch
                // below.
                return await new Data.DAO.Store.InvoiceDAO().GetInvoicesBySearch(dateFrom, endDate, false, new List<Guid>(), null, null, null, null,
                reporting.Branch, null, new List<Guid>(), "", "", "", "", new List<Guid>(), new List<Guid>(), null, null, null, null, null, Guid.Empty, null, false,
                dateFrom, endDate, new List<InvoiceVO.InvoiceTypes>(), false, false, 0, 0, null, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.CashUpList)
            {
                // Cash-up list filtered by the window and branch only; the two zeros and the empty
                // string are passed as they stand.
                return await new Business.Accounts.Cashup.CashUpBE().GetCashupBy(dateFrom, endDate, 0, 0, "", new List<Guid>(), reporting.Branch);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.GeneralInventory)
            {
                // This list is passed to GetGeneralInventory as its qualities argument. The call
                // also asks for the quantity running balance.
                var qualities = new List<string>() { "CostPrice", "CostPrice", "CostPrice" };
                return await new Data.DAO.Store.InvoiceItemMovementDAO().GetGeneralInventory(dateFrom, endDate, new List<Guid>(), null,
                 null, null, reporting.Branch, qualities, new List<Guid>(), isShowQuantityRunningBalance: true);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ItemInventory || reporting.ReportingKind is ReminderVO.ReportingKinds.ItemMovementDetails)
            {
                // ItemInventory and ItemMovementDetails share this query, and both use the
                // ByDelivery movement filter. ItemTaxReturnReport below makes the same call except
                // for one argument.
                return await new Business.Store.InvoiceItemMovementBE().GetItemMovementBy(dateFrom, endDate, null, null, 0, 0, null, "", "", null, null, null, new List<Guid>(), null, "", new List<Guid>(),
                   reporting.Branch, new List<Guid>(), null, null, InvoiceVO.MovementFilters.ByDelivery);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ItemAnalysis)
            {
                // Item analysis over the window and branch.
                return await new Data.DAO.Store.InvoiceItemMovementDAO().GetItemAnalysis(dateFrom, endDate, new List<Guid>(), null, null, null, reporting.Branch);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.TrackPerpetualinvoice)
            {
                // Same invoice search as InvoiceList, with these differences: it passes the main
                // currency's Id, nulls where InvoiceList passes empty strings, true in place of
                // one null flag, and null in place of one false.
                return await new Data.DAO.Store.InvoiceDAO().GetInvoicesBySearch(dateFrom, endDate, false, new List<Guid>(), null, null, null, null,
                    reporting.Branch, defaultCurrency.Id, new List<Guid>(), null, null, null, null, new List<Guid>(), new List<Guid>(), null, null, null, null, true, Guid.Empty, null, false,
                    dateFrom, endDate, new List<InvoiceVO.InvoiceTypes>(), null, false, 0, 0, null, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.StockAdjustment)
            {
                // Stock adjustment takes only endDate, so it is a point-in-time query. Neither
                // dateFrom nor the reminder's branch reaches it.
                return await new Data.DAO.Store.InvoiceItemMovementDAO().GetItemsForStockAdjustment(endDate, new List<Guid>(), null, new List<Guid>(), null, null, new List<string>());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.StockTransferList)
            {
                // Stock transfers are searched in the main currency.
                return await new Business.Store.StockTransferBE().GetBySearch(dateFrom, endDate, 0, 0, null, null, defaultCurrency.Id, "", "", reporting.Branch, new List<Guid>(), null, new List<Guid>(), null, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.SerialNumberReport)
            {
                // Serial numbers are limited to Purchase invoices with every status. The
                // reminder's branch is not passed.
                return await new Business.Store.ItemSerialNumberBE().GetItemSerialNumberBySearch(dateFrom, endDate, InvoiceVO.Kinds.Purchase, new List<Guid>(), "", "", new List<Guid>(), ItemSerialNumberVO.Statuses.All);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.TotalItemMovementReport)
            {
                // Totals per item over the window rather than individual movements.
                return await new Business.Store.InvoiceItemMovementBE().GetItemMovementSummaryBy(dateFrom, endDate, new List<Guid>(), null, null, null, reporting.Branch, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ItemBalance)
            {
                new Data.DAO.Store.InvoiceItemMovementDAO();
                var qualities = new List<string>() { "CostPrice", "CostPrice", "CostPrice" };
                // Balances per store. The qualities list is passed by name after the positional
                // filters.
                return await new Data.DAO.Store.InvoiceItemMovementDAO().GetItemBalanceByStore(dateFrom, endDate, new List<Guid>(), null, new List<Guid>(), null, reporting.Branch, qualities: qualities);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.SubscriptionReport)
            {
                // Subscriptions are filtered by the window only, with no branch.
                return await new Data.DAO.Store.InvoiceItemSubscriptionDAO().GetInvoiceItemSubscriptionBy(dateFrom, endDate);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.GeneralInventoryItemUnits)
            {
                return await new Business.Store.InvoiceItemMovementBE().GetGeneralItemUnitsReport(dateFrom, endDate, new List<Guid>(), null, new List<Guid>(), null, reporting.Branch, new List<string>());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.VoidedInvoiceItemList)
            {
                // The window is given twice, once for each pair of date parameters the method
                // takes.
                return await new Business.Store.InvoiceBE().GetInvocieItemVoidListBy(dateFrom, endDate, new List<Guid>(), null, null, null, null, new List<Guid>(), new List<InvoiceVO.Kinds>(), new List<InvoiceVO.InvoiceTypes>(), new List<Guid>(), false, dateFrom, endDate);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoiceAdditionalCostReport)
            {
                // The target-typed new() builds the request object for this method, setting only
                // From, To and Branch.
                return await new Business.Store.InvoiceBE().GetInvoiceItemCostingSheetReportList(new()
                {
                    From = dateFrom,
                    To = endDate,
                    Branch = reporting.Branch
                });
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoiceVoucherReport)
            {
                // Vouchers are matched by the Indexed date search.
                return await new Business.Store.InvoiceVoucherBE().GetInvoiceVouchersReportBy(InvoiceVoucherVO.DateSearch.Indexed,
                    dateFrom, endDate, null, reporting.Branch, null, null, "", "", "", "", null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoiceOrderReport)
            {
                // Order report in the main currency.
                return await new Business.Store.InvoiceBE().GetInvoiceOrderReport(dateFrom, endDate, new List<Guid>(), null, null, null, null, reporting.Branch, defaultCurrency.Id, null, "", "", "", "", new List<Guid>(), null, null, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoiceAgingReport)
            {
                // Aging is computed against due dates in the main currency, with 30 and 4 passed
                // as the last two arguments.
                return await new Business.Store.InvoiceVoucherBE().GetInvoiceVouchersAgingReportBy(InvoiceVoucherVO.DateSearch.DueDate,
                    dateFrom, endDate, null, reporting.Branch, defaultCurrency.Id, null, "", "", "", "", null, 30, 4);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.InvoicePaymentSummary)
            {
                // Payment summary, also selected by due date and main currency.
                return await new Business.Store.InvoiceVoucherBE().GetInvoicePaymentSummary(InvoiceVoucherVO.DateSearch.DueDate, dateFrom, endDate, null, reporting.Branch, defaultCurrency.Id);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.DeliveryNotes ||
                reporting.ReportingKind is ReminderVO.ReportingKinds.GoodsReceiptNote)
            {
                // Both kinds share one query. The ternary picks GoodsReceiptNote for
                // GoodsReceiptNote and DeliveryNote for DeliveryNotes.
                return await new Business.Store.InvoiceBE().GetImportedInvoiceBy(reporting.ReportingKind is ReminderVO.ReportingKinds.GoodsReceiptNote ? InvoiceVO.Kinds.GoodsReceiptNote : InvoiceVO.Kinds.DeliveryNote, null, dateFrom, endDate, null, null, defaultCurrency.Id, reporting.Branch);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ItemExpiryDateReport)
            {
                // Expiry dates are filtered by the window only; the branch is not passed.
                return await new Data.DAO.Store.ItemExpiryDateInDAO().GetItemExpiryDateInList(dateFrom, endDate, null, "");
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.TrialBalanceReport)
            {
                // Trial balance receives the whole currency object, not just its Id, together with
                // the branch and window.
                return await new Business.Accounts.TrialBalanceBE().GetGeneralTrialBalance(false, false, defaultCurrency, reporting.Branch,
                    100, dateFrom, endDate, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.GeneralLedgerReport)
            {
                // General ledger is served by TeacherBE. It uses empty account lists, the All
                // cost-center range and Guid.Empty.
                return await new Business.Accounts.TeacherBE().GetGeneralLedgerBy(null,
    new List<Guid>(),
    new List<Guid>(),
    new List<Guid>(),
    dateFrom, endDate, defaultCurrency, 0, 0, reporting.Branch, null, false, CostCenterVO.RangeKinds.All, false, Guid.Empty);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.BalanceSheetReport)
            {
                // Balance sheet passes balance-sheet account types as the main set,
                // income-statement types as a later argument, and 0. IncomeStatementReport calls
                // the same method with income-statement types only and 1.
                return await new Accounts.TrialBalanceBE().BalanceSheet(true, false, defaultCurrency, reporting.Branch,
                    100, dateFrom, endDate, AccountTypes_Report.getAccountTypesBalanceSheet(), null, AccountTypes_Report.getAccountTypesIncomeStatment(), 0, new List<Guid>());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.VoucherFollowupReport)
            {
                // Voucher follow-ups are filtered by the window only.
                return await new Data.DAO.Accounts.FollowupDAO().GetBy(dateFrom, endDate, null, null, null, null);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.UserTracker)
            {
                // User tracker passes an empty string, Guid.Empty and a target-typed new() for its
                // last parameter, so only the dates narrow it.
                return await new Data.DAO.UserTrackerDAO().GetBy("", Guid.Empty, dateFrom, endDate, new());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.AccountAgingReport)
            {
                // Account aging in the main currency for the reminder's branch.
                return await new Business.Accounts.AccountBE().GetAccountAgingReportBy(null, dateFrom, endDate, null, defaultCurrency.Id, reporting.Branch, null, 4, 30);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.CustomerSupplierBalancesReport)
            {
                // Balances are produced for customers only; the kind is fixed to Customer.
                return await new Business.Accounts.TrialBalanceBE().GetCustomerSupplierBalanceBy(dateFrom, endDate, new List<Guid>(), new List<Guid>(), true,
                    CustomerSupplierVO.Kinds.Customer, reporting.Branch, defaultCurrency, new List<Guid>(), new List<Guid>());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.IncomeStatementReport)
            {
                // Income statement reuses BalanceSheet with income-statement types as the main
                // set, null for the second set, and 1 in place of 0.
                return await new Business.Accounts.TrialBalanceBE().BalanceSheet(true, false, defaultCurrency, reporting.Branch,
                     100, dateFrom, endDate, AccountTypes_Report.getAccountTypesIncomeStatment(), null, null, 1, new List<Guid>());
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.CashFlowReport)
            {
                // Cash flow receives the whole currency object and two false flags.
                return await new Business.Accounts.CashFlowBE().GetCashFlowAsync("", dateFrom, endDate, reporting.Branch, defaultCurrency, null, false, false);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ItemTaxReturnReport)
            {
                // Same call as ItemInventory and ItemMovementDetails, but with null instead of an
                // empty string at one position.
                return await new Business.Store.InvoiceItemMovementBE().GetItemMovementBy(dateFrom, endDate, null, null, 0, 0, null, "", "", null, null, null, new List<Guid>(), null, null, new List<Guid>(), reporting.Branch, new List<Guid>(), null, null, InvoiceVO.MovementFilters.ByDelivery);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.TaxReturnTotalReport)
            {
                // Tax return totals for the branch and window in the main currency.
                return await new Business.Accounts.TrialBalanceBE().GetTaxReturnTotalBy(defaultCurrency, reporting.Branch, dateFrom, endDate);
            }
            else if (reporting.ReportingKind is ReminderVO.ReportingKinds.ReconciliationList)
            {
                // Bank reconciliations for the branch, with zeros, Guid.Empty and empty lists for
                // the other filters.
                return await new Data.DAO.BankReconciliation.ReconciliationDAO().GetReconciliationBy(dateFrom, endDate, 0, 0, Guid.Empty, reporting.Branch, new List<Guid>(), new List<Guid>(), "");
            }

            // Reached when the kind is null or has no branch above. Callers of GetReportData must
            // be ready for NotImplementedException. The message embeds ReportingKindDescription.
            throw new NotImplementedException("This functionality is not yet implemented for reporting kind: " + reporting.ReportingKindDescription + ". Please review and implement the required logic.");
        }

        /// <summary>
        /// Builds a reminder for a saved report and resolves its kind from the report's FormID plus
        /// mode. Mode matters only for frmConvertedInvoice. The data argument is not read in this
        /// body.
        /// </summary>
        internal ReminderVO GanarateReporting(ReportVO report, object data, string mode)
        {
            // A missing report or one with an empty Id yields null rather than an exception, so
            // callers must check for null.
            if (report is null || report.Id == Guid.Empty)
            {
                return null;
            }

            // The branch comes from the static session's current user, so a user must be signed in
            // when this runs.
            var reporting = new ReminderVO()
            {
                Branch = Data.CommonMethods.UserSessionManager.CurrentUser.Branch,
                Report = report,
                ReportingKind = GetKindBy(report.FormID, mode)
            };

            // Unmapped form IDs throw here. This includes frmConvertedInvoice with a mode other
            // than its two known values. It is a plain Exception, unlike the
            // NotImplementedException in GetReportData.
            if (!reporting.ReportingKind.HasValue)
            {
                throw new Exception("Reporting functionality is not implemented for this form.");
            }

            return reporting;
        }

        /// <summary>
        /// Maps form IDs to kinds by exact, case-sensitive string comparison. For example,
        /// "frmBalanceSheet" gives BalanceSheetReport while "frmBalanceSheet_IncomeStatement" gives
        /// IncomeStatementReport. The key "InvoiceAdditionalCostReport" has no frm prefix and must
        /// be matched as written. ItemInventory is handled in GetReportData but is not produced by
        /// any key here.
        /// </summary>
        private ReminderVO.ReportingKinds? GetKindBy(string formID, string mode)
        {
            // Unknown form IDs, and unknown modes under frmConvertedInvoice, both return null,
            // which GanarateReporting turns into an exception.
            return formID switch
            {
                "frmGeneralInventory" => ReminderVO.ReportingKinds.GeneralInventory,
                "frmInvoiceIndex" => ReminderVO.ReportingKinds.InvoiceList,
                "frmItemAnalysis" => ReminderVO.ReportingKinds.ItemAnalysis,
                "frmPerpetualInvoices" => ReminderVO.ReportingKinds.TrackPerpetualinvoice,
                "frmStockAdjustment" => ReminderVO.ReportingKinds.StockAdjustment,
                "frmStockTransferIndex" => ReminderVO.ReportingKinds.StockTransferList,
                "frmSerialNumberReport" => ReminderVO.ReportingKinds.SerialNumberReport,
                "frmItemMovementDetails" => ReminderVO.ReportingKinds.ItemMovementDetails,
                "frmItemMovementSummary" => ReminderVO.ReportingKinds.TotalItemMovementReport,
                "frmItemBalance" => ReminderVO.ReportingKinds.ItemBalance,
                "frmSubscriptionReport" => ReminderVO.ReportingKinds.SubscriptionReport,
                "frmGeneralItemUnitsReport" => ReminderVO.ReportingKinds.GeneralInventoryItemUnits,
                "frmVoidedInvoiceItemList" => ReminderVO.ReportingKinds.VoidedInvoiceItemList,
                "InvoiceAdditionalCostReport" => ReminderVO.ReportingKinds.InvoiceAdditionalCostReport,
                "frmInvoiceVoucherReport" => ReminderVO.ReportingKinds.InvoiceVoucherReport,
                "frmInvoiceOrderReport" => ReminderVO.ReportingKinds.InvoiceOrderReport,
                "frmInvoiceAgingReport" => ReminderVO.ReportingKinds.InvoiceAgingReport,
                "frmInvoicePaymentSummary" => ReminderVO.ReportingKinds.InvoicePaymentSummary,
                "frmConvertedInvoice" => mode switch
                {
                    "frmConvertedInvoice_DeliveryNote" => ReminderVO.ReportingKinds.DeliveryNotes,
                    "frmConvertedInvoice_GoodsReceiptNote" => ReminderVO.ReportingKinds.GoodsReceiptNote,
                    _ => null,
                },
                "frmItemExpiryDateReport" => ReminderVO.ReportingKinds.ItemExpiryDateReport,
                "frmTrialBalance" => ReminderVO.ReportingKinds.TrialBalanceReport,
                "frmGeneralLedger" => ReminderVO.ReportingKinds.GeneralLedgerReport,
                "frmBalanceSheet" => ReminderVO.ReportingKinds.BalanceSheetReport,
                "frmVoucherFollowupReport" => ReminderVO.ReportingKinds.VoucherFollowupReport,
                "frmUserTracker" => ReminderVO.ReportingKinds.UserTracker,
                "frmAccountAgingReport" => ReminderVO.ReportingKinds.AccountAgingReport,
                "frmCustomerSupplierBalance" => ReminderVO.ReportingKinds.CustomerSupplierBalancesReport,
                "frmBalanceSheet_IncomeStatement" => ReminderVO.ReportingKinds.IncomeStatementReport,
                "frmCashFlow" => ReminderVO.ReportingKinds.CashFlowReport,
                "frmItemTaxReturn" => ReminderVO.ReportingKinds.ItemTaxReturnReport,
                "frmTaxReturnTotal" => ReminderVO.ReportingKinds.TaxReturnTotalReport,
                "frmReconciliationIndex" => ReminderVO.ReportingKinds.ReconciliationList,
                "frmCashUpIndex" => ReminderVO.ReportingKinds.CashUpList,
                _ => null,
            };
        }
    }
}
