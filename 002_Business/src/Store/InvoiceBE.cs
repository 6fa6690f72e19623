/*
 * Handles four invoice jobs: permanently deleting an invoice after detaching its linked records,
 * building a PDF attachment name, turning imported-invoice rows (object arrays) into InvoiceVO
 * objects, and reading a stock adjustment from an Excel DataTable. DeletePermenant clears
 * references held by voucher items, item balances, serial numbers, delivery and goods receipt
 * notes. It also removes lease and maintenance contract link records and any job invoice. Only
 * then does it delete. It uses a local InvoiceDAO for the final merge and delete, and the class's
 * _dao for link records and reloading.
 */
using System.Collections;
using System.Data;
using Data.DAO.Store;
using KellermanSoftware.CompareNetObjects;
using Data.VO.RealEstate;
using Data.DAO.RealEstate;
using ClosedXML.Excel;
using Data.CommonMethods;
using Business.Commons;
using Data.VO.Commons.Excel;
using Data.VO.Commons;
using Newtonsoft.Json;
using RepositoryBase = Data.DAO.RepositoryBase;
using InvoiceItemVO = Data.VO.Store.InvoiceItemVO;
using InvoiceVO = Data.VO.Store.InvoiceVO;
using ItemAttributeVO = Data.VO.Store.ItemAttributeVO;
using ItemBalanceVO = Data.VO.Store.ItemBalanceVO;
using ItemSerialNumberVO = Data.VO.Store.ItemSerialNumberVO;
using ItemUnitVO = Data.VO.Store.ItemUnitVO;
using ItemVO = Data.VO.Store.ItemVO;
using InvoiceItemMovementVO = Data.VO.Store.InvoiceItemMovementVO;

using AccountVO = Data.VO.Accounts.AccountVO;
using BranchVO = Data.VO.Commons.BranchVO;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using Data.DAO.Maintenance;

using Business.Accounts;
using Data.DAO.Commons;
using Business.ERP;
using Data.VO.Settings;
using Data.DAO.Settings;
namespace Business.Store
{
    public partial class InvoiceBE
    {
        private Data.VO.Settings.InvoiceSettingsVO invoiceSetting
        {
            get;
            set;
        }
        private BrilliantWhatsAppAPI _brilliantWhatsAppAPI = new BrilliantWhatsAppAPI();

        /// <summary>
        /// Returns the string from the final DeleteAsync. Link records for leases and maintenance
        /// contracts are deleted at once. Cleared navigation references are only written through
        /// the merge before the invoice delete.
        /// </summary>
        public async Task<string> DeletePermenant(InvoiceVO invoice)
        {
            InvoiceDAO dao = new InvoiceDAO();
            // Set whenever an in-memory reference is cleared, so the invoice is merged before it
            // is deleted and the cleared links are persisted.
            bool save = false;
            if (invoice.Voucher != null)
            {
                //فك ربط الاستحقاق بالفاتورة
                foreach (VoucherItemVO item in invoice.Voucher.VoucherItems)
                {
                    // Each of the three teacher entries is detached only when it actually points
                    // to an invoice. A voucher item may have any mix of them.
                    if (item.TeacherCredit != null && item.TeacherCredit.Invoice != null)
                    {
                        item.TeacherCredit.Invoice = null;
                        save = true;
                    }
                    if (item.TeacherDebit != null && item.TeacherDebit.Invoice != null)
                    {
                        item.TeacherDebit.Invoice = null;
                        save = true;
                    }
                    if (item.TeacherDiscount != null && item.TeacherDiscount.Invoice != null)
                    {
                        item.TeacherDiscount.Invoice = null;
                        save = true;
                    }
                }
            }
            // في فاتورة رصيد اول المدة يجب حذف الحركة في الرصيد
            if (invoice.Kind == InvoiceVO.Kinds.ItemOpeningBalance)
            {
                // Both sides of the item-to-balance link are cleared, on the balance and on the
                // invoice item.
                foreach (var item in invoice.InvoiceItems)
                {
                    if (item.ItemBalance != null)
                    {
                        item.ItemBalance.Invoice = null;
                        item.ItemBalance = null;
                        save = true;
                    }
                }
            }
            // في حالة ارجاع الشراء او المبيعات او الفاتورة فك الارتباط مع التسلسلي
            if (invoice.Kind == InvoiceVO.Kinds.Purchase || invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
            {
                // Only the outgoing serial links are cleared. For these three kinds, serial
                // numbers referenced through ItemSerialNumbersOut are freed.
                foreach (var item in invoice.InvoiceItems)
                {
                    if (item.ItemSerialNumbersOut != null)
                    {
                        foreach (var serial in item.ItemSerialNumbersOut)
                        {
                            serial.InvoiceItemOut = null;
                            save = true;
                        }
                    }
                }
            }
            // save is set whenever the collection exists, even if it is empty, which forces a
            // merge.
            if (invoice.DeliveryNotes != null)
            {
                foreach (var item in invoice.DeliveryNotes)
                {
                    item.Invoice = null;
                }
                save = true;
            }
            if (invoice.GoodsReceiptNote != null)
            {
                foreach (var item in invoice.GoodsReceiptNote)
                {
                    item.GoodsReceiptNoteInvoiceSource = null;
                }
                save = true;
            }
            // فك الارتباط مع فواتير الایجار
            LeaseInvoiceVO LeaseInvoice = await new LeaseDAO().getLeaseInvoice(invoice.Id);
            // The lease invoice record is deleted outright rather than only having its reference
            // cleared.
            if (LeaseInvoice != null)
            {
                await _dao.DeleteAsync(LeaseInvoice);
            }
            #region
            MaintenanceContractInvoiceVO MaintenanceContractInvoice = await new MaintenanceContractDAO().getMaintenanceContractInvoice(invoice.Id);
            if (MaintenanceContractInvoice != null)
            {
                // The record is first filtered out of its contract's ContractInvoices list and
                // merged, so the contract no longer lists it when it is deleted.
                MaintenanceContractInvoice.MaintenanceContract.ContractInvoices = MaintenanceContractInvoice.MaintenanceContract.ContractInvoices.Where(x => x.Id != MaintenanceContractInvoice.Id).ToList();
                await _dao.MergeAsync(MaintenanceContractInvoice);
                await _dao.DeleteAsync(MaintenanceContractInvoice);
            }
            #endregion
            // A true result from DeleteJobInvoice counts as a change and also triggers the merge
            // and reload.
            bool isJobInvoice = await new Business.Maintenance.MaintenanceJobBE().DeleteJobInvoice(invoice);
            if (save || isJobInvoice)
            {
                await dao.MergeAsync(invoice);
                // The invoice is reloaded by Id after merging, so DeleteAsync acts on the
                // persisted state rather than the edited object.
                invoice = await _dao.GetInvoiceById(invoice.Id);
            }
            return await dao.DeleteAsync(invoice);
        }
        public async Task<string> getFileNameForAttachment(InvoiceVO invoice)
        {
            // Day, month and year are joined without padding or separators, so day 1 month 12 and
            // day 11 month 2 both give "112" before the year. A null UserEdited leaves the name
            // empty, ending in "_.pdf".
            return await Task.FromResult($"{invoice.Code}_{invoice.InvoiceDate.Day}{invoice.InvoiceDate.Month}{invoice.InvoiceDate.Year}_{invoice.Kind}_{invoice.Type}_{invoice.PaymentStatus}_{invoice.UserEdited?.Name}.pdf");

        }
        /// <summary>
        /// kind must have a value; kind.Value throws InvalidOperationException on null. Each row
        /// holds nine invoice columns in a fixed order. Goods receipt note rows put nine
        /// source-invoice columns first (indexes 0–8, invoice at 9–17). Delivery note rows put the
        /// original invoice after (invoice at 0–8, original at 9–17).
        /// </summary>
        public async Task<IList<InvoiceVO>> GetImportedInvoiceBy(InvoiceVO.Kinds? kind, string code, DateTime from, DateTime to, CustomerSupplierVO customerSupplier, CostCenterVO costCenter, Guid? currency, BranchVO branch)
        {
            IList<InvoiceVO> invoices = new List<InvoiceVO>();
            var purchaseItems = await _dao.GetImportedInvoiceBy(kind.Value, code, from, to, customerSupplier, costCenter, currency, branch);
            var parameterIndex = 0;
            foreach (object[] item in purchaseItems)
            {
                // The column cursor restarts for every row, since each object array is read
                // independently from index 0.
                parameterIndex = 0;
                if (kind.Value == InvoiceVO.Kinds.GoodsReceiptNote)
                {
                    // The source-invoice columns come first in goods receipt note rows, so reading
                    // starts at column 0.
                    parameterIndex = 0;
                }

                InvoiceVO invoice = new InvoiceVO();
                // الفاتورة الاصلية أذن الاضافة
                if (kind.Value == InvoiceVO.Kinds.GoodsReceiptNote)
                {
                    invoice.GoodsReceiptNoteInvoiceSource = new InvoiceVO();
                    invoice.GoodsReceiptNoteInvoiceSource.Code = Convert.ToString(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.Number = Convert.ToInt32(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.BookNumber = Convert.ToString(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.Document = Convert.ToString(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.InvoiceDate = Convert.ToDateTime(item[parameterIndex++]);
                    // Kind and Type are unboxed by cast, not converted, so the boxed value must
                    // match the enum or its underlying type; another numeric type throws
                    // InvalidCastException.
                    invoice.GoodsReceiptNoteInvoiceSource.Kind = (InvoiceVO.Kinds)(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.Type = (InvoiceVO.InvoiceTypes)item[parameterIndex++];
                    invoice.GoodsReceiptNoteInvoiceSource.InvoiceTotal = Convert.ToDecimal(item[parameterIndex++]);
                    invoice.GoodsReceiptNoteInvoiceSource.DiscountedMoney = Convert.ToDecimal(item[parameterIndex++]);
                }
                invoice.Code = Convert.ToString(item[parameterIndex++]);
                invoice.Number = Convert.ToInt32(item[parameterIndex++]);
                invoice.BookNumber = Convert.ToString(item[parameterIndex++]);
                invoice.Document = Convert.ToString(item[parameterIndex++]);
                invoice.InvoiceDate = Convert.ToDateTime(item[parameterIndex++]);
                invoice.Kind = (InvoiceVO.Kinds)(item[parameterIndex++]);
                invoice.Type = (InvoiceVO.InvoiceTypes)item[parameterIndex++];
                invoice.InvoiceTotal = Convert.ToDecimal(item[parameterIndex++]);
                invoice.DiscountedMoney = Convert.ToDecimal(item[parameterIndex++]);
                // الفاتورة الاصلية أذن الاستلام
                if (kind.Value == InvoiceVO.Kinds.DeliveryNote)
                {
                    invoice.Invoice = new InvoiceVO();
                    invoice.Invoice.Code = Convert.ToString(item[parameterIndex++]);
                    invoice.Invoice.Number = Convert.ToInt32(item[parameterIndex++]);
                    invoice.Invoice.BookNumber = Convert.ToString(item[parameterIndex++]);
                    invoice.Invoice.Document = Convert.ToString(item[parameterIndex++]);
                    invoice.Invoice.InvoiceDate = Convert.ToDateTime(item[parameterIndex++]);
                    invoice.Invoice.Kind = (InvoiceVO.Kinds)(item[parameterIndex++]);
                    invoice.Invoice.Type = (InvoiceVO.InvoiceTypes)item[parameterIndex++];
                    invoice.Invoice.InvoiceTotal = Convert.ToDecimal(item[parameterIndex++]);
                    invoice.Invoice.DiscountedMoney = Convert.ToDecimal(item[parameterIndex++]);
                }

                invoices.Add(invoice);
            }
            return invoices;
        }
        /// <summary>
        /// Returns "N records" when at least one movement was built, otherwise an empty string. The
        /// result is also placed on excelRecordMessages.ExcelObj. An empty table makes the
        /// first-row FirstOrDefault return null, so reading its ItemArray throws.
        /// </summary>
        public async Task<string> ImportStockAdjustmentFromExcel(DataTable dataTable, Data.VO.Commons.Excel.StockAdjustment stockAdjustment, ExcelRecordMessages excelRecordMessages)
        {
            if (stockAdjustment == null)
            {
                throw new ArgumentNullException(nameof(stockAdjustment), "Stock Adjustment cannot be null.");
            }

            List<string> itemCodes = new List<string>();

            var columns = dataTable.Columns.Cast<DataColumn>().Where(c => c.ColumnName != null).ToList();

            // Groups on the (ItemCode, Actual Balance) pair. Repeated rows with the same code and
            // balance yield one group, while the same code with different balances yields several.
            var grouped = dataTable.AsEnumerable().GroupBy(r => new { Col1 = r["ItemCode"], col2 = r["Actual Balance"] }).ToList();

            // issueDate is at first column when create the document
            stockAdjustment.ToDate = Convert.ToDateTime(dataTable.AsEnumerable().FirstOrDefault().ItemArray[0]);

            string errorMessage = string.Empty;
            // Blank cells come back as DBNull, and Convert.ToString turns DBNull into an empty
            // string, so they fall into the removal branch.
            foreach (var item in grouped)
            {
                if (item.Key.col2 != null && !String.IsNullOrEmpty(Convert.ToString(item.Key.col2)))
                {

                    itemCodes.Add(Convert.ToString(item.Key.Col1));
                }
                else
                {
                    // Removes one row per blank-balance group: the first remaining row whose
                    // ItemCode matches, compared as text.
                    dataTable.Rows.Remove(dataTable.AsEnumerable().FirstOrDefault(r => r["ItemCode"].ToString() == item.Key.Col1.ToString()));
                }
            }

            IList<ItemVO> listItem = null;
            listItem = await new ItemDAO().GetItemsBy(itemCodes, "");
            var itemQuantityString = string.Empty;

            stockAdjustment.InvoiceItemMovementList = new List<InvoiceItemMovementVO>();
            foreach (DataRow dr in dataTable.Rows)
            {
                // Incremented for every row, kept or skipped, so CurrentRow follows the sheet
                // position for messages.
                excelRecordMessages.CurrentRow = excelRecordMessages.CurrentRow + 1;
                // تعديل جرد، فقط أحملي السجلات التي فيها رصيد فعلي ولو أنه صفر
                if (dr["Actual Balance"] != null && !String.IsNullOrEmpty(Convert.ToString(dr["Actual Balance"])))
                {
                    InvoiceItemMovementVO invoiceItemMoveVO = new InvoiceItemMovementVO();
                    #region Item
                    // First throws InvalidOperationException when a code is not among the loaded
                    // items. The match is an exact, case-sensitive string comparison.
                    invoiceItemMoveVO.Item = listItem.First(o => o.Code.Equals(Convert.ToString(dr["ItemCode"])));
                    // Picks the base unit, the one with ConversionRate 1. An item without one
                    // makes FirstOrDefault return null and the .Unit access throws.
                    invoiceItemMoveVO.Unit = invoiceItemMoveVO.Item.Units.FirstOrDefault(o => o.ConversionRate == 1).Unit;
                    invoiceItemMoveVO.Unit = invoiceItemMoveVO.Unit.Unproxy();
                    #endregion
                    #region Quantity
                    // Actual Balance is a  Quantity
                    #endregion
                    #region Actual Balance
                    if (dr["Actual Balance"] != null || !String.IsNullOrEmpty(Convert.ToString(dr["Actual Balance"])))
                    {
                        itemQuantityString = Convert.ToString(dr["Actual Balance"]);
                        if (!String.IsNullOrEmpty(itemQuantityString))
                        {
                            // Convert.ToDecimal parses with the current culture, so "12.5" and
                            // "12,5" are read differently depending on the machine's settings.
                            invoiceItemMoveVO.ActualItemBalance = Convert.ToDecimal(itemQuantityString);
                        }
                    }
                    #endregion
                    #region Balance Total
                    if (dr["Balance Total"] != null || !String.IsNullOrEmpty(Convert.ToString(dr["Balance Total"])))
                    {
                        itemQuantityString = Convert.ToString(dr["Balance Total"]);
                        if (!String.IsNullOrEmpty(itemQuantityString))
                        {
                            // A blank Balance Total leaves BalanceAfter at its default. The row is
                            // still added.
                            invoiceItemMoveVO.BalanceAfter = Convert.ToDecimal(itemQuantityString);
                        }
                    }
                    #endregion
                    stockAdjustment.InvoiceItemMovementList.Add(invoiceItemMoveVO);

                    // To Date
                    DateTime toDate = Convert.ToDateTime(dr["ToDate"]);
                    // Each kept row overwrites ToDate, so the last kept row's ToDate column wins.
                    // The first-column value set earlier survives only when no row is kept.
                    stockAdjustment.ToDate = toDate;


                    // StoreCode and BranchCode come from the first kept row only when the caller
                    // left them empty. Later rows never change them.
                    if (String.IsNullOrEmpty(stockAdjustment.StoreCode))
                    {
                        stockAdjustment.StoreCode = Convert.ToString(dr["StoreCode"]);
                    }
                    if (String.IsNullOrEmpty(stockAdjustment.BranchCode))
                    {
                        stockAdjustment.BranchCode = Convert.ToString(dr["BranchCode"]);
                    }
                }
            }
            excelRecordMessages.ExcelObj = stockAdjustment;

            if (stockAdjustment.InvoiceItemMovementList.Count > 0)
            {
                // For example, three kept rows give "3 records".
                errorMessage = $"{stockAdjustment.InvoiceItemMovementList.Count} records";
            }

            return errorMessage;
        }
    }
}
