/*
 * Turns spreadsheet rows into invoices, writes stock balances to an Excel workbook, copies
 * stock-adjustment rows and realigns stored invoice payment statuses. ImportFullInvoice drops
 * blank rows and groups the rest by invoiceCode. It then looks up every referenced store, cost
 * center, tax, customer or supplier, item, unit and account in one batch each. If no row carries
 * an invoice code, it only returns matched item lines for a form; otherwise it builds, totals and
 * persists one invoice per code. ExportToExcel saves a sheet and opens it with the shell.
 * invoicesAdjustment writes a new payment status only where the stored one differs from the
 * computed one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Business.Helpers;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Store;
using static Data.VO.Store.InvoiceVO;
namespace Business.Store
{
    public partial class InvoiceBE
    {
        public async Task<string> ImportFullInvoice(DataTable dataTable, InvoiceVO invoice, ExcelRecordMessages excelRecordMessages)
        {
            var msg = new StringBuilder();
            // A row counts as blank when every field is DBNull or a whitespace string. Non-string
            // values also pass the test, because `as string` gives null for them. If every row is
            // blank, CopyToDataTable throws InvalidOperationException because it gets no rows.
            dataTable = dataTable.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();
            // The anonymous-type key compares invoiceCode values with object equality, so rows
            // with the same code form one invoice whatever their order in the sheet.
            var dtGroup = dataTable
        .AsEnumerable()
        .GroupBy(r => new { Col1 = r["invoiceCode"] })
        .ToList();

            // A DBNull code turns into an empty string through ToString, so rows without an
            // invoice code land in no group. When every group is removed here, the method takes
            // the item-list path below.
            dtGroup = dtGroup.Where(O => !string.IsNullOrEmpty(O.Key.Col1.ToString())).ToList();// avoid empty row

            var costCenterCodes = new List<string>();
            var storeCodes = new List<string>();
            var itemCodes = new List<string>();
            var taxCodes = new List<string>();
            var customerCodes = new List<string>();
            var accountCodes = new List<string>();
            string itemCode = string.Empty, accountCode = string.Empty;
            CustomerSupplierVO.Kinds customerSupplierKind;
            // The first pass gathers codes so each lookup table is queried once instead of per
            // row. It also rejects the whole import at the first row missing an item, store or
            // unit code, using that row's invoiceCode as the exception text.
            foreach (DataRow dr in dataTable.Rows)
            {
                storeCodes.Add(Convert.ToString(dr["StoreCode"]));
                costCenterCodes.Add(Convert.ToString(dr["CostCenterCode"]));
                itemCode = Convert.ToString(dr["ItemCode"]);
                if (!itemCodes.Contains(itemCode))
                    itemCodes.Add(itemCode);
                // The AccountCode column is optional. The column check keeps sheets without it
                // from throwing on the indexer.
                if (dr.Table.Columns.Contains("AccountCode") && !string.IsNullOrEmpty(Convert.ToString(dr["AccountCode"])))
                {
                    accountCode = Convert.ToString(dr["AccountCode"]);
                    if (!string.IsNullOrEmpty(accountCode) && !accountCodes.Contains(accountCode))
                        accountCodes.Add(accountCode);
                }
                taxCodes.Add(Convert.ToString(dr["TaxCode"]));
                customerCodes.Add(Convert.ToString(dr["clientCode"]));

                if (string.IsNullOrEmpty(Convert.ToString(dr["ItemCode"])))
                {
                    throw new BEException(Convert.ToString(dr["invoiceCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                }
                if (string.IsNullOrEmpty(Convert.ToString(dr["StoreCode"])))
                {
                    throw new BEException(Convert.ToString(dr["invoiceCode"]), BEException.MessageNumber.StoreIsNull);
                }
                if (string.IsNullOrEmpty(Convert.ToString(dr["UnitCode"])))
                {
                    throw new BEException(Convert.ToString(dr["invoiceCode"]), BEException.MessageNumber.UnitIsNull);
                }
            }
            costCenterCodes = costCenterCodes.Distinct().ToList();
            var costCenters = await new CostCenterDAO().GetBy(CostCenterVO.NodeTypes.Sub, costCenterCodes);
            storeCodes = storeCodes.Distinct().ToList();
            var stores = await new StoreDAO().GetListBy(StoreVO.Kinds.All, storeCodes);

            // Every later row needs a store, so an import that matches none of its store codes
            // stops here before any other lookup.
            if (stores.Count == 0)
            {
                throw new BEException("Please Add Stores", BEException.MessageNumber.StoreIsNull);
            }
            taxCodes = taxCodes.Distinct().ToList();
            var taxs = await new TaxDAO().GetTaxsBy(taxCodes, true);
            customerCodes = customerCodes.Distinct().ToList();
            // Sale maps to customers and Purchase to suppliers. Every other invoice kind searches
            // with Kinds.None.
            customerSupplierKind = CustomerSupplierVO.Kinds.None;

            if (invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.Purchase)
                customerSupplierKind = invoice.Kind == InvoiceVO.Kinds.Sale ? CustomerSupplierVO.Kinds.Customer : CustomerSupplierVO.Kinds.Supplier;
            var customerSuppliers = await new CustomerSupplierDAO().GetCustomerSuppliersBy(customerCodes, true, customerSupplierKind);
            IList<ItemVO> items = null;
            IList<ItemAttributeVO> units = null;
            (items, units) = await getItemsAndUnits(items, units, itemCodes);
            var accounts = await new AccountDAO().GetBy(accountCodes, true);
            msg.ToString();
            var calc = new Calculations();
            // With no invoice codes, nothing is persisted. Rows whose item code is unknown are
            // skipped silently. The matched lines go to excelRecordMessages.List, and the message
            // reports the difference. For example, 10 rows with 8 matched give a list of 8 and "2
            // rows have been ignored".
            if (dtGroup.Count == 0)
            {
                IList<InvoiceItemVO> iss = new List<InvoiceItemVO>();
                foreach (DataRow dr in dataTable.Rows)
                {
                    {

                        var invoiceItem = new InvoiceItemVO();
                        invoiceItem.Item = items.FirstOrDefault(o => o.Code == Convert.ToString(dr["ItemCode"]));
                        if (invoiceItem.Item != null)
                        {
                            invoiceItem.Store = stores.FirstOrDefault(o => o.Code == Convert.ToString(dr["StoreCode"]));
                            invoiceItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));
                            invoiceItem.Tax = taxs.FirstOrDefault(o => o.Code == Convert.ToString(dr["TaxCode"]));
                            // The unit is first looked up by numeric code among the loaded units.
                            // If that fails, it falls back to the units attached to the item
                            // itself. Convert.ToInt32 throws on a non-numeric UnitCode.
                            invoiceItem.Unit = units.FirstOrDefault(o => o.Code == Convert.ToInt32(dr["UnitCode"]));
                            if (invoiceItem.Unit == null)
                            {
                                invoiceItem.Unit = invoiceItem.Item.Units.FirstOrDefault(o => o.Unit.Code == Convert.ToInt32(dr["UnitCode"]))?.Unit;
                            }
                            invoiceItem.Quantity = Convert.ToDecimal(dr["ItemQuantity"]);
                            invoiceItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                            if (!string.IsNullOrEmpty(Convert.ToString(dr["ItemExpiryDateIn"])))
                            {
                                invoiceItem.ItemExpiryDateIn = new ItemExpiryDateInVO();
                                invoiceItem.ItemExpiryDateIn.ExpiryDate = Convert.ToDateTime(dr["ItemExpiryDateIn"]);
                            }
                            // On this path both PercentageTax and TaxAmount are copied when
                            // present. The invoice path below uses TaxAmount only when
                            // PercentageTax is empty.
                            if (!string.IsNullOrEmpty(Convert.ToString(dr["PercentageTax"])))
                                invoiceItem.PercentageTax = Convert.ToDecimal(dr["PercentageTax"]);
                            if (!string.IsNullOrEmpty(Convert.ToString(dr["TaxAmount"])))
                                invoiceItem.TaxAmount = Convert.ToDecimal(dr["TaxAmount"]);
                            invoiceItem.Discount = Convert.ToString(dr["Discount"]);
                            if (!string.IsNullOrEmpty(invoiceItem.Discount))
                            {
                                // The discount cell holds a formula that is evaluated against the
                                // line's TotalExcludeTax at this point. The result is kept both as
                                // the Discount text and as the DiscountedMoney amount.
                                invoiceItem.Discount = calc.FormulaCalculation(invoiceItem.Discount, invoiceItem.TotalExcludeTax, false).ToString();
                                invoiceItem.DiscountedMoney = Convert.ToDecimal(invoiceItem.Discount);
                            }

                            invoiceItem.Note = Convert.ToString(dr["RowNote"]);
                            invoiceItem.Reference = Convert.ToString(dr["Reference"]);
                            if (dr.Table.Columns.Contains("AccountCode") && !string.IsNullOrEmpty(Convert.ToString(dr["AccountCode"])))
                            {
                                invoiceItem.ItemAccount = accounts.FirstOrDefault(o => o.Code == Convert.ToInt64(dr["AccountCode"]));
                            }

                            iss.Add(invoiceItem);
                        }
                    }
                }
                excelRecordMessages.List = iss;
                string msgString = $"Invoice item list with {iss.Count} items has been added to the form.";
                if (dataTable.Rows.Count > iss.Count)
                {
                    msgString += $"\n{dataTable.Rows.Count - iss.Count} rows have been ignored because the item code does not exist.";
                }
                return msgString;
            }
            // The invoice path is strict: every distinct item code must exist. All missing codes
            // are gathered into one message before throwing, so nothing is persisted when any are
            // missing.
            if (itemCodes.Count != items.Count)
            {
                foreach (string currentCode in itemCodes)
                {
                    if (!items.Any(o => o.Code.Equals(currentCode)))
                    {
                        msg.Append($"\n, {currentCode}");
                    }
                }
                throw new BEException(msg.ToString(), BEException.MessageNumber.ObjectDoesnotExsit);
            }
            AccountVO account;
            InvoiceVO currentInvoice;

            // Each group gets a fresh invoice from GetNewInvoice with the caller's InvoiceProperty
            // and CurrencyEquivalent. Its item list is cleared so only this group's rows end up in
            // it.
            foreach (var item in dtGroup)
            {
                currentInvoice = await GetNewInvoice(invoice.InvoiceProperty);
                currentInvoice.CurrencyEquivalent = invoice.CurrencyEquivalent;
                currentInvoice.InvoiceItems.Clear();
                // The cash account is reset per group so that it is resolved once for each invoice
                // and never reused across invoices.
                account = null;
                foreach (DataRow dr in item.ToList())
                {
                    {
                        // CurrentRow keeps counting across all groups, so it gives the running
                        // position in the whole import rather than within one invoice.
                        excelRecordMessages.CurrentRow++;
                        if (string.IsNullOrEmpty(currentInvoice.Document))
                        {
                            currentInvoice.Code = Convert.ToString(dr["invoiceCode"]);
                        }
                        // An existing code adds a message and ends this group's row loop. If this
                        // happens on the first row, the invoice has no items and the count check
                        // below skips it. The outer loop then moves on to the next code.
                        if (await _dao.isCodeExist(currentInvoice))
                        {
                            msg.Append($"Invoice Code {currentInvoice.Code} is exist");
                            break;
                        }

                        // Enum.Parse takes an enum name or a numeric string and throws
                        // ArgumentException for anything else.
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["InvoiceType"])))
                            currentInvoice.Type = (InvoiceVO.InvoiceTypes)Enum.Parse(typeof(InvoiceVO.InvoiceTypes), Convert.ToString(dr["InvoiceType"]));
                        // Header fields are filled from the first row of the group that has a
                        // value. InvoiceDate, by contrast, is overwritten on every row, so the
                        // group's last row sets it.
                        if (string.IsNullOrEmpty(currentInvoice.BookNumber))
                            currentInvoice.BookNumber = Convert.ToString(dr["BookNumber"]);
                        if (string.IsNullOrEmpty(currentInvoice.SpecialNumber))
                            currentInvoice.SpecialNumber = Convert.ToString(dr["SpecialNumber"]);
                        if (string.IsNullOrEmpty(currentInvoice.Note))
                            currentInvoice.Note = Convert.ToString(dr["Note"]);
                        if (string.IsNullOrEmpty(currentInvoice.Document))
                            currentInvoice.Document = Convert.ToString(dr["Document"]);
                        currentInvoice.InvoiceDate = Convert.ToDateTime(dr["InvoiceDate"]);
                        if (currentInvoice.CustomerSupplier == null)
                        {
                            currentInvoice.CustomerSupplier = customerSuppliers.FirstOrDefault(o => o.Code == Convert.ToString(dr["clientCode"]));
                            currentInvoice.ClientName = currentInvoice.CustomerSupplier?.Name;
                        }
                        // A typed client name is used only for non-cash invoices whose client code
                        // matched no customer or supplier.
                        if (currentInvoice.CustomerSupplier == null && currentInvoice.Type != InvoiceTypes.Cash && string.IsNullOrEmpty(currentInvoice.ClientName))
                            currentInvoice.ClientName = Convert.ToString(dr["clientName"]);
                        // For a cash invoice with a known client, the account comes from the
                        // client or, failing that, from its parent, which Unproxy loads first.
                        // ReturnSale and Purchase post it as the debit side; every other kind
                        // posts it as the credit side.
                        if (currentInvoice.CustomerSupplier != null && currentInvoice.Type == InvoiceTypes.Cash && account == null)
                        {
                            if (currentInvoice.CustomerSupplier.Account != null)
                            {
                                account = currentInvoice.CustomerSupplier.Account;
                            }
                            else if (account == null)
                            {
                                currentInvoice.CustomerSupplier.Parent = currentInvoice.CustomerSupplier.Parent.Unproxy();
                                account = currentInvoice.CustomerSupplier.Parent.Account;
                            }
                            if (currentInvoice.Kind == InvoiceVO.Kinds.ReturnSale || currentInvoice.Kind == InvoiceVO.Kinds.Purchase)
                                currentInvoice.AccountDebit = account;
                            else
                                currentInvoice.AccountCredit = account;
                        }

                        var invoiceItem = new InvoiceItemVO();
                        invoiceItem.Item = items.FirstOrDefault(o => o.Code == Convert.ToString(dr["ItemCode"]));
                        if (invoiceItem.Item == null)
                        {
                            throw new BEException(Convert.ToString(dr["ItemCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                        }
                        invoiceItem.Store = stores.FirstOrDefault(o => o.Code == Convert.ToString(dr["StoreCode"]));
                        if (invoiceItem.Store == null)
                        {
                            throw new BEException(Convert.ToString(dr["StoreCode"]), BEException.MessageNumber.ObjectDoesnotExsit);
                        }
                        invoiceItem.CostCenter = costCenters.FirstOrDefault(o => o.Code == Convert.ToString(dr["CostCenterCode"]));
                        invoiceItem.Tax = taxs.FirstOrDefault(o => o.Code == Convert.ToString(dr["TaxCode"]));
                        invoiceItem.Unit = units.FirstOrDefault(o => o.Code == Convert.ToInt32(dr["UnitCode"]));
                        // Unlike the item-list path, there is no fallback here. The unit must
                        // exist among the loaded units and also be one of the item's own units, or
                        // the import stops and names the invoice and item.
                        if (invoiceItem.Unit == null || invoiceItem.Item.Units.FirstOrDefault(o => o.Unit.Id == invoiceItem.Unit.Id) == null)
                        {
                            throw new BEException($"Unit Code:{invoiceItem.Unit?.Code} for Invoice: {currentInvoice.Code}, Item: {invoiceItem.Item.Code}: {invoiceItem.Item.Name}", BEException.MessageNumber.ObjectDoesnotExsit);
                        }
                        invoiceItem.Quantity = Convert.ToDecimal(dr["ItemQuantity"]);
                        invoiceItem.ItemPrice = Convert.ToDecimal(dr["ItemPrice"]);
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["ItemExpiryDateIn"])))
                        {
                            invoiceItem.ItemExpiryDateIn = new ItemExpiryDateInVO();
                            invoiceItem.ItemExpiryDateIn.ExpiryDate = Convert.ToDateTime(dr["ItemExpiryDateIn"]);
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["PercentageTax"])))
                            invoiceItem.PercentageTax = Convert.ToDecimal(dr["PercentageTax"]);
                        else if (!string.IsNullOrEmpty(Convert.ToString(dr["TaxAmount"])))
                            invoiceItem.TaxAmount = Convert.ToDecimal(dr["TaxAmount"]);
                        invoiceItem.Discount = Convert.ToString(dr["Discount"]);
                        if (!string.IsNullOrEmpty(invoiceItem.Discount))
                        {
                            invoiceItem.Discount = calc.FormulaCalculation(invoiceItem.Discount, invoiceItem.TotalExcludeTax, false).ToString();
                            invoiceItem.DiscountedMoney = Convert.ToDecimal(invoiceItem.Discount);
                        }
                        invoiceItem.Note = Convert.ToString(dr["RowNote"]);
                        invoiceItem.Reference = Convert.ToString(dr["Reference"]);
                        if (dr.Table.Columns.Contains("AccountCode") && !string.IsNullOrEmpty(Convert.ToString(dr["AccountCode"])))
                        {
                            invoiceItem.ItemAccount = accounts.FirstOrDefault(o => o.Code == Convert.ToInt64(dr["AccountCode"]));
                        }
                        currentInvoice.InvoiceItems.Add(invoiceItem);

                    }
                }

                // An invoice whose rows were all cut off by the duplicate-code break has no items
                // and is not saved. Otherwise the totals are line sums; for example, line totals
                // of 100 and 50 give an InvoiceTotal of 150. Persist's message is then added to
                // the returned text.
                if (currentInvoice.InvoiceItems.Count > 0)
                {
                    currentInvoice.InvoiceTotal = currentInvoice.InvoiceItems.Sum(o => o.Total);
                    currentInvoice.DiscountedMoney = currentInvoice.InvoiceItems.Sum(o => o.DiscountedMoney);
                    msg.Append(await Persist(currentInvoice, true));
                    // adding invoice into data base 
                }
            }
            return msg.ToString();
        }



        /// <summary>
        /// Writes one row per movement under a fixed header row. The date, store and branch
        /// arguments are repeated on every row. A null branch is written as an empty cell.
        /// </summary>
        public async Task ExportToExcel(string outputFile, IList<InvoiceItemMovementVO> list, DateTime toDate, string storeCode, string branchCode)
        {
            branchCode ??= string.Empty;
            using (var workbook = new XLWorkbook())
            {
                var worksheet = workbook.Worksheets.Add("Stock Adjustment");
                worksheet.Cell("A1").Value = "ToDate";
                worksheet.Cell("B1").Value = "StoreCode";
                worksheet.Cell("C1").Value = "BranchCode";
                worksheet.Cell("D1").Value = "Group";
                worksheet.Cell("E1").Value = "ItemCode";
                worksheet.Cell("F1").Value = "Description";
                worksheet.Cell("G1").Value = "Unit";
                worksheet.Cell("H1").Value = "Color";
                worksheet.Cell("I1").Value = "Balance Total";
                worksheet.Cell("J1").Value = "Actual Balance";
                int row = 2;
                for (int i = 0; i < list.Count; i++)
                {
                    worksheet.Cell($"A{row}").Value = toDate.Date;
                    worksheet.Cell($"B{row}").Value = storeCode;
                    worksheet.Cell($"C{row}").Value = branchCode;

                    worksheet.Cell($"D{row}").Value = list[i].Item.ItemGroup.EnglishName;
                    worksheet.Cell($"E{row}").Value = list[i].Item.Code;
                    // The number format is the item code in quotes, so the cell shows the code
                    // text exactly, with leading zeros kept for a code such as 0012.
                    worksheet.Cell($"E{row}").Style.NumberFormat.Format = $"\"{list[i].Item.Code}\"";
                    worksheet.Cell($"F{row}").Value = list[i].Item.Name;
                    worksheet.Cell($"G{row}").Value = list[i].Unit.Name;
                    // Color is optional; the cell is left empty when the item has none.
                    if (list[i].Item == null || list[i].Item.Color == null)
                        worksheet.Cell($"H{row}").Value = string.Empty;
                    else
                        worksheet.Cell($"H{row}").Value = list[i].Item.Color.Name;
                    // Balances are written as text, so the sheet holds strings rather than numbers
                    // in these columns.
                    worksheet.Cell($"I{row}").Value = Convert.ToString(list[i].BalanceAfter);
                    if (list[i].ActualItemBalance != null)
                        worksheet.Cell($"J{row}").Value = Convert.ToString(list[i].ActualItemBalance.Value);
                    else
                        worksheet.Cell($"J{row}").Value = string.Empty;
                    row++;
                    worksheet.Column(row).AdjustToContents();
                }
                // Only the first two columns, date and store code, are sized to their content
                // after the loop.
                worksheet.Column(1).AdjustToContents();
                worksheet.Column(2).AdjustToContents();
                workbook.SaveAs(outputFile);
            }

            // UseShellExecute opens the saved workbook in whatever application the operating
            // system associates with the file type.
            Process.Start(new ProcessStartInfo(outputFile)
            {
                UseShellExecute = true
            });
        }

        /// <summary>
        /// Only Item, Unit and BalanceAfter are carried over, as shared references, under a new
        /// Guid. ActualItemBalance and the other fields keep the defaults of a new object.
        /// </summary>
        public async Task<InvoiceItemMovementVO> CloneStockAdjustment(InvoiceItemMovementVO invoiceItemMovement)
        {
            InvoiceItemMovementVO vo = new InvoiceItemMovementVO
            {
                Item = invoiceItemMovement.Item
            };
            vo.Id = Guid.NewGuid();
            vo.BalanceAfter = invoiceItemMovement.BalanceAfter;
            vo.Unit = invoiceItemMovement.Unit;

            // Task.FromResult wraps the already built object, so this completes synchronously.
            return await Task.FromResult(vo);
        }
        /// <summary>
        /// The branches are tried in order. Remaining balance of zero or less means Completely; a
        /// positive payment with a positive balance means Partially; zero paid means Unpaid. An
        /// update is sent only when the stored status differs from the chosen one, and the counter
        /// counts those updates. For example, RemainingBalance 0 with status Partially becomes
        /// Completely, and the count is 1.
        /// </summary>
        public async Task<string> invoicesAdjustment(IList<InvoiceVoucherReportVO> list)
        {
                int counter = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Only the Id is set, because UpdateAsync is told the single property name and
                // value to write for that invoice.
                InvoiceVO vo = new InvoiceVO();
                vo.Id = list[i].InvoiceId;
                if (list[i].RemainingBalance <= 0 && list[i].PaymentStatus != InvoiceVO.PaymentStatuses.Completely)
                {
                    await _dao.UpdateAsync(vo, "PaymentStatus", InvoiceVO.PaymentStatuses.Completely);
                    counter++;
                }
               else if (list[i].AmountPaid > 0 && list[i].RemainingBalance > 0 && list[i].PaymentStatus != InvoiceVO.PaymentStatuses.Partially)
                {
                    await _dao.UpdateAsync(vo, "PaymentStatus", InvoiceVO.PaymentStatuses.Partially);
                    counter++;
                }
                else if (list[i].AmountPaid == 0 && list[i].PaymentStatus != InvoiceVO.PaymentStatuses.Unpaid)
                {
                    await _dao.UpdateAsync(vo, "PaymentStatus", InvoiceVO.PaymentStatuses.Unpaid);
                    counter++;
                }
            }
            
            return $"{counter} invoices have been Adjusted";
        }
                                  

    }
}
