/*
 * Handles invoice payment and reporting. It runs card payments through a Verifone call and writes
 * the approval details back onto the invoice, works out price or quantity from a tax-inclusive
 * total, prices commission items, checks a paid amount against tip and settlement rules, and
 * exports invoice lines to Excel. Each report method awaits a DAO query that returns untyped
 * object[] rows, reads the columns by position with a running index, and rebuilds InvoiceVO or
 * InvoiceItemVO objects, so the column order must match the query's projection. Several report
 * methods return an ArrayList of lists in a fixed order, and callers pick each result by its
 * position. CheckPaymentAmount and ExportInvoiceItemsToExcel change the item list of the invoice
 * they are given.
 */
using Business.Commons;
using ClosedXML.Excel;
using Data;
using Data.CommonMethods;
using Data.DAO.Store;
using Data.VO.Commons;
using Data.VO.Store;
using DocumentFormat.OpenXml.Wordprocessing;     
using NHibernate.Hql.Ast;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Data.VO.Accounts;
using Newtonsoft.Json;
using NHibernate.Criterion;
using Data.DAO.Commons;
using Data.DAO;
using VeriFonePayment;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        /// <summary>
        /// Return Temp Account If all Delivery’s have the same Temp-Acc  Return Temp-Acc
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        AccountVO GetDeliveryTempAccount_DeliveryNote(InvoiceVO invoice)
        {
            // All four checks must pass. An empty DeliveryNotes list passes both All checks but
            // has zero distinct ids, so it falls through to null and never reaches the [0] index.
            // Example: notes with accounts A, A return A; notes with A, B return null; a single
            // note without a voucher also returns null.
            if (invoice != null
                && invoice.DeliveryNotes?.All(d => d.Voucher != null) == true
                && invoice.DeliveryNotes.All(d => d.InvoiceProperty?.DeliveryTempAccount != null)
                && invoice.DeliveryNotes.Select(d => d.InvoiceProperty.DeliveryTempAccount.Id).Distinct().Count() == 1)
                return invoice.DeliveryNotes[0].InvoiceProperty.DeliveryTempAccount;
            return null;
        }
        /// <summary>
        /// Returns a two-element ArrayList: element 0 is the success flag (bool) and element 1 is
        /// the response message, and callers read them by position.
        /// </summary>
        public ArrayList VerifonePayment(ref InvoiceVO invoice, PaymentMachine paymentMachine)
        {
            VerifonePaymentBE paymentCall = new VerifonePaymentBE();
            PaymentResponse paymentResponse = new PaymentResponse();
            // The invoice is passed by ref, so Pay can change or replace the caller's invoice
            // before the fields below are written.
            paymentResponse = paymentCall.Pay(ref invoice, paymentMachine);
            // On failure the invoice keeps its earlier approval code, card number and card amount,
            // and only the flag and message report the outcome.
            if (paymentResponse.IsSuccessful)
            {
                // Online payment Successful //
                invoice.ApprovalCode = paymentResponse.ApprovalCode;
                invoice.CreditCardNumber = paymentResponse.CreditCardNumber;
                // The whole net total is recorded as card-paid, so a successful payment covers the
                // full invoice.
                invoice.AmountCardPaid = invoice.InvoiceTotalNet;
            }

            return new ArrayList { paymentResponse.IsSuccessful, paymentResponse.ResponseMessage };
        }
        /// <summary>
        /// Passes the machine settings straight to PaymentCall; this method does no work of its
        /// own.
        /// </summary>
        public void setVeriPhoneSetting(PaymentMachine paymentMachine)
        {
            PaymentCall paymentCall = new PaymentCall();
            paymentCall.setVeriPhoneSetting(paymentMachine);
        }
        /// <summary>
        /// Works out the pre-tax unit price from a tax-inclusive line total. taxPercentage arrives
        /// as a percent (15 means 15%). Example: total 115, tax 15, quantity 2 gives 115 / 1.15 / 2
        /// = 50.
        /// </summary>
        public void getItemPriceByTotalInput(decimal total, decimal taxPercentage, decimal quantity, ref decimal itemPrice)
        {
            // This changes only the local copy of the parameter, so the caller's tax value stays
            // as it was.
            taxPercentage /= 100;
            // If total or quantity is zero or negative, itemPrice is left untouched and the caller
            // keeps the value it passed in by ref.
            if (total > 0 && quantity > 0)
            {
                itemPrice = total / (1 + taxPercentage) / quantity;
            }
        }
        /// <summary>
        /// Works out quantity from a tax-inclusive total and a pre-tax unit price. Example: total
        /// 230, tax 15, price 100 gives 230 / 1.15 / 100 = 2.
        /// </summary>
        public void getQuantityByTotalInput(decimal total, decimal taxPercentage, decimal itemPrice, ref decimal quantity)
        {
            taxPercentage /= 100;
            // If total is zero or negative while the price is positive, or if the price is
            // negative, quantity is left as the caller passed it.
            if (total > 0 && itemPrice > 0)
            {
                quantity = total / (1 + taxPercentage) / itemPrice;
            }
            else if (itemPrice == 0)
            {
                // With a zero price the unit price is taken as 1, so quantity becomes the pre-tax
                // total itself, for example 230 / 1.15 = 200. The total's sign is not checked on
                // this branch.
                quantity = total / (1 + taxPercentage) / 1;
            }




        }

        /// <summary>
        /// حساب السعر وفقا لنسبة العمولة   
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public decimal SalePricePercentageCalculate(ItemVO item, InvoiceVO invoice)
        {
            if (item.PricePercentage == 0) // هذا ما اعتدنا على العمل به قبل إضافة هذه الاشياء ولا حاجة له أن يكون في الأصناف التي عليها عمولة
                return 0;
            // Stays 0 when no invoice is given, so a null invoice yields a commission of 0.
            decimal price = 0;
            // Lines whose item is a commission item are left out of the base so commission is not
            // charged on commission. ItemPrice is summed times quantity.
            decimal itemSalesTotalGross = invoice == null ? 0 : invoice.InvoiceItems
                    .Where(o => o.Item != null && o.Item.IsPricePercentage)
                    .Sum(o => o.ItemPrice * o.Quantity);  // مجموع فاتورة المبيعات الخاصة بالأصناف التي عليها عمولة 
            // Example: TotalGross 1000, commission lines summing 200 and PricePercentage 5 give
            // (1000 - 200) * 0.05 = 40.
            if (invoice != null)
                price = ((invoice.TotalGross - itemSalesTotalGross) * (item.PricePercentage / 100));

            return price;
        }

        #region Reports
        /// <summary>
        /// Each row holds kind, year, month, record count and monthly total, in that order. The
        /// result is one InvoiceVO per kind and month, carrying only those fields.
        /// </summary>
        public async Task<IList<InvoiceVO>> GetInvoicesByKindAndInvoiceDate(DateTime fromdate
                                                                          , DateTime todate)
        {
            IList objectList = await _dao.GetInvoicesByKindAndInvoiceDate(fromdate, todate);
            IList<InvoiceVO> invoiceList = new List<InvoiceVO>();
            int index = 0;
            // index is reset for every row, because each row is read from column 0.
            foreach (object[] data in objectList)
            {
                index = 0;
                InvoiceVO invoice = new InvoiceVO();
                invoice.Kind = (InvoiceVO.Kinds)data[index++];
                // The year and month columns become a date on day 1 of that month, so InvoiceDate
                // here marks a month bucket and not a real invoice date.
                invoice.InvoiceDate = new DateTime(Convert.ToInt16(data[index++]), Convert.ToInt16(data[index++]), 1);
                invoice.TotalRecords = Convert.ToInt32(data[index++]);
                invoice.InvoiceTotalByMonth = Convert.ToDecimal(data[index++]);
                invoiceList.Add(invoice);
            }
            return invoiceList;
        }
        /// <summary>
        /// Returns six lists in this fixed order: sale, sale return, purchase, purchase return,
        /// goods receipt note, delivery note. Each row carries a kind, an invoice type and a count.
        /// </summary>
        public async Task<ArrayList> GetInvoiceTypeByKinds(DateTime fromdate
                                                         , DateTime todate)
        {
            IList objectList = await _dao.GetInvoiceTypeByKinds(fromdate, todate);
            ArrayList arrayListBykind = new ArrayList();
            IList<InvoiceVO> SaleList = new List<InvoiceVO>(),
                             SaleReturnList = new List<InvoiceVO>(),
                             BuyList = new List<InvoiceVO>(),
                             BuyReturnList = new List<InvoiceVO>(),
                             importedList = new List<InvoiceVO>(),
                             exportedList = new List<InvoiceVO>();
            int index = 0;
            foreach (object[] data in objectList)
            {
                index = 0;
                InvoiceVO invoice = new InvoiceVO();
                invoice.Kind = (InvoiceVO.Kinds)data[index++];
                invoice.Type = (InvoiceVO.InvoiceTypes)data[index++];
                invoice.TotalRecords = Convert.ToInt32(data[index++]);
                // Rows of any other kind match no case and are dropped.
                switch (invoice.Kind)
                {
                    case InvoiceVO.Kinds.Sale:
                        SaleList.Add(invoice);
                        break;
                    case InvoiceVO.Kinds.ReturnSale:
                        SaleReturnList.Add(invoice);
                        break;
                    case InvoiceVO.Kinds.Purchase:
                        BuyList.Add(invoice);
                        break;
                    case InvoiceVO.Kinds.ReturnPurchase:
                        BuyReturnList.Add(invoice);
                        break;
                    case InvoiceVO.Kinds.GoodsReceiptNote:
                        importedList.Add(invoice);
                        break;
                    case InvoiceVO.Kinds.DeliveryNote:
                        exportedList.Add(invoice);
                        break;
                }
            }
            // Every list is added even when it is empty, so the six positions stay stable for
            // callers.
            arrayListBykind.Add(SaleList);
            arrayListBykind.Add(SaleReturnList);
            arrayListBykind.Add(BuyList);
            arrayListBykind.Add(BuyReturnList);
            arrayListBykind.Add(importedList);
            arrayListBykind.Add(exportedList);
            return arrayListBykind;
        }
        /// <summary>
        /// Returns two lists: index 0 holds Sale rows and index 1 holds ReturnSale rows, each with
        /// a payment status and a count. Other kinds are dropped.
        /// </summary>
        public async Task<ArrayList> GetInvoiceskindsByPaymentStatus(DateTime fromdate
                                                                   , DateTime todate)
        {
            IList objectList = await _dao.GetInvoiceskindsByPaymentStatus(fromdate, todate);
            ArrayList arrayListBykind = new ArrayList();
            IList SaleList = new List<InvoiceVO>(),
                  buyist = new List<InvoiceVO>();
            int index = 0;
            foreach (object[] data in objectList)
            {
                index = 0;
                InvoiceVO invoice = new InvoiceVO();
                invoice.Kind = (InvoiceVO.Kinds)data[index++];
                invoice.PaymentStatus = (InvoiceVO.PaymentStatuses)data[index++];
                invoice.TotalRecords = Convert.ToInt32(data[index++]);
                if (invoice.Kind == InvoiceVO.Kinds.Sale)
                    SaleList.Add(invoice);
                else if (invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                    buyist.Add(invoice);
            }
            arrayListBykind.Add(SaleList);
            arrayListBykind.Add(buyist);
            return arrayListBykind;
        }
        /// <summary>
        /// Returns two lists: index 0 holds GoodsReceiptNote rows and index 1 holds DeliveryNote
        /// rows, each split by IsImported with a count. Other kinds are dropped.
        /// </summary>
        public async Task<ArrayList> GetInvoiceskindsByConvertStatus(DateTime fromdate
                                                                   , DateTime todate)
        {
            IList objectList = await _dao.GetInvoiceskindsByConvertStatus(fromdate, todate);
            ArrayList arrayListBykind = new ArrayList();
            IList importedList = new List<InvoiceVO>(),
                  exportedList = new List<InvoiceVO>();
            int index = 0;
            foreach (object[] data in objectList)
            {
                index = 0;
                InvoiceVO invoice = new InvoiceVO();
                invoice.Kind = (InvoiceVO.Kinds)data[index++];
                invoice.IsImported = Convert.ToBoolean(data[index++]);
                invoice.TotalRecords = Convert.ToInt32(data[index++]);
                if (invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote)
                    importedList.Add(invoice);
                else if (invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
                    exportedList.Add(invoice);
            }
            arrayListBykind.Add(importedList);
            arrayListBykind.Add(exportedList);
            return arrayListBykind;
        }
        /// <summary>
        /// Returns three entries: goods receipt note rows, delivery note rows, then item movement
        /// rows. The first two are built the same way as in GetInvoiceskindsByConvertStatus.
        /// </summary>
        public async Task<ArrayList> GetInventoryBy(DateTime fromdate
                                                   , DateTime todate)
        {
            // This DAO call returns a list of two result sets. Element 0 holds kind and import
            // rows, and element 1 holds item movement rows.
            IList objectList = await _dao.GetInventoryBy(fromdate, todate);
            ArrayList arrayList = new ArrayList();
            IList importedList = new List<InvoiceVO>(),
                  exportedList = new List<InvoiceVO>();
            int index = 0;
            foreach (object[] data in (IList)objectList[0])
            {
                index = 0;
                InvoiceVO invoice = new InvoiceVO();
                invoice.Kind = (InvoiceVO.Kinds)data[index++];
                invoice.IsImported = Convert.ToBoolean(data[index++]);
                invoice.TotalRecords = Convert.ToInt32(data[index++]);
                if (invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote)
                    importedList.Add(invoice);
                else if (invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
                    exportedList.Add(invoice);
            }
            arrayList.Add(importedList);
            arrayList.Add(exportedList);
            IList movementsList = new List<InvoiceItemMovementVO>();
            foreach (object[] data in (IList)objectList[1])
            {
                // Reading starts at 1, so column 0 of each movement row is skipped and names,
                // price and count come from columns 1 to 4.
                index = 1;
                InvoiceItemMovementVO invoiceItemMovement = new InvoiceItemMovementVO
                {
                    EnglishName = (string)data[index++],
                    LocalName = (string)data[index++],
                    Price3 = Convert.ToDecimal(data[index++]),
                    TotalRecords = Convert.ToInt32(data[index++]),
                };

                movementsList.Add(invoiceItemMovement);
            }
            // The movement list is appended after the two kind lists, which puts it at position 2
            // of the result.
            arrayList.Add(movementsList);
            return arrayList;
        }
        /// <summary>
        /// Writes one worksheet row for each invoice line that has an item, saves the workbook into
        /// the given folder, then opens that folder in the shell and returns a message naming it.
        /// </summary>
        public string ExportInvoiceItemsToExcel(string selectedFolderPath, InvoiceVO invoice)
        {
            using (var workbook = new XLWorkbook())
            {
                // Assigning the filtered list back means the caller's invoice also loses its lines
                // that have no item.
                invoice.InvoiceItems = invoice.InvoiceItems.Where(o => o.Item != null).ToList();
                // If no line has an item, nothing is saved and GridIsEmpty is raised.
                if (invoice.InvoiceItems.Count == 0)
                    throw new BEException("", BEException.MessageNumber.GridIsEmpty);
                var worksheet = workbook.Worksheets.Add("Invoice Items List");
                worksheet.Cell("A1").Value = "invoiceCode";
                worksheet.Cell("B1").Value = "BookNumber";
                worksheet.Cell("C1").Value = "SpecialNumber";
                worksheet.Cell("D1").Value = "Document";
                worksheet.Cell("E1").Value = "InvoiceDate";
                worksheet.Cell("F1").Value = "InvoiceType";
                worksheet.Cell("G1").Value = "clientCode";
                worksheet.Cell("H1").Value = "clientName";
                worksheet.Cell("I1").Value = "Note";
                worksheet.Cell("J1").Value = "ItemCode";
                worksheet.Cell("K1").Value = "ItemPrice";
                worksheet.Cell("L1").Value = "ItemQuantity";
                worksheet.Cell("M1").Value = "Discount";
                worksheet.Cell("N1").Value = "StoreCode";
                worksheet.Cell("O1").Value = "CostCenterCode";
                worksheet.Cell("P1").Value = "UnitCode";
                worksheet.Cell("Q1").Value = "TaxCode";
                worksheet.Cell("R1").Value = "PercentageTax";
                worksheet.Cell("S1").Value = "TaxAmount";
                worksheet.Cell("T1").Value = "RowNote";
                worksheet.Cell("U1").Value = "Reference";
                worksheet.Cell("V1").Value = "ItemExpiryDateIn";
                worksheet.Cell("W1").Value = "AccountCode";
                int row = 2;
                for (int i = 0; i < invoice.InvoiceItems.Count; i++)
                {
                    worksheet.Cell($"J{row}").Value = invoice.InvoiceItems[i].Item.Code;
                    worksheet.Cell($"K{row}").Value = invoice.InvoiceItems[i].ItemPrice;
                    worksheet.Cell($"L{row}").Value = invoice.InvoiceItems[i].Quantity;
                    worksheet.Cell($"M{row}").Value = invoice.InvoiceItems[i].Discount;
                    // The null-conditional reads leave the cell empty when the line has no store,
                    // cost center, unit, tax, expiry entry or account.
                    worksheet.Cell($"N{row}").Value = invoice.InvoiceItems[i].Store?.Code;
                    worksheet.Cell($"O{row}").Value = invoice.InvoiceItems[i].CostCenter?.Code;
                    worksheet.Cell($"P{row}").Value = invoice.InvoiceItems[i].Unit?.Code;
                    worksheet.Cell($"Q{row}").Value = invoice.InvoiceItems[i].Tax?.Code;
                    worksheet.Cell($"R{row}").Value = invoice.InvoiceItems[i].PercentageTax;
                    worksheet.Cell($"S{row}").Value = invoice.InvoiceItems[i].TaxAmount;
                    worksheet.Cell($"T{row}").Value = invoice.InvoiceItems[i].Note;
                    worksheet.Cell($"U{row}").Value = invoice.InvoiceItems[i].Reference;
                    worksheet.Cell($"V{row}").Value = invoice.InvoiceItems[i].ItemExpiryDateIn?.ExpiryDate;
                    worksheet.Cell($"W{row}").Value = invoice.InvoiceItems[i].ItemAccount?.Code;
                    row++;
                }
                // The file name joins the invoice code with today's date in ddMMyyyy form, so two
                // exports of one invoice on the same day get the same path.
                workbook.SaveAs(selectedFolderPath + $"\\InvoiceItems_{invoice.Code}_{DateTime.Now.ToString("ddMMyyyy")}.xlsx");
            }
            // Runs after the using block has disposed the workbook. UseShellExecute lets the
            // operating system open the folder path itself.
            ProcessStartInfo newProcessInfo = new ProcessStartInfo(selectedFolderPath) { UseShellExecute = true };
            Process.Start(newProcessInfo);
            return $"the file saved successfuly at {selectedFolderPath}";
        }
        #endregion

        /// <summary>
        /// Throws NotExsistInProperty, with the resource description of the type, when the caller's
        /// flag is true; otherwise it does nothing.
        /// </summary>
        public void CheckInvoiceTypesByProperty(bool DoesNotExist, InvoiceVO.InvoiceTypes type)
        {
            if (DoesNotExist)
                throw new BEException(DataHelper.GetDescriptionResource(type), BEException.MessageNumber.NotExsistInProperty);
        }
        public void CheckPaymentAmount(InvoiceVO invoice, decimal amount)
        {
            // Three cases follow. If a tip line already exists, it is recalculated. If there is no
            // tip line, an overpayment beyond the settlement tolerance adds one. Otherwise, an
            // underpayment beyond the tolerance throws. Amounts inside the tolerance change
            // nothing.
            if (invoice.InvoiceItems.Any(o => o.Item != null && invoice.InvoiceProperty.TipItem != null && o.Item.Id == invoice.InvoiceProperty.TipItem.Id))
            {
                // Sums the net totals of all item lines except the tip, giving the amount the
                // payment must at least cover.
                decimal invoiceTotalWithoutTipItem = invoice.InvoiceItems.Where(x => x.Item != null && x.Item.Id != invoice.InvoiceProperty.TipItem.Id).Sum(s => s.TotalNet);
                // ToList keeps the order, so this index also points at the tip line inside
                // invoice.InvoiceItems.
                int itemTipIndex = invoice.InvoiceItems.ToList().FindIndex(o => o.Item != null && o.Item.Id == invoice.InvoiceProperty.TipItem.Id);
                // The exception carries the whole net total, tip included, even though the check
                // uses the total without the tip.
                if (invoiceTotalWithoutTipItem > amount)
                    throw new BEException(Convert.ToString(invoice.InvoiceTotalNet), BEException.MessageNumber.TheAmountMustBeGreaterThan);
                decimal itemTipPrice = amount - invoiceTotalWithoutTipItem;
                if (itemTipPrice <= invoice.InvoiceProperty.SettlementLessAmount)
                    invoice.InvoiceItems.RemoveAt(itemTipIndex);
                else
                    invoice.InvoiceItems[itemTipIndex].ItemPrice = itemTipPrice;
            }
            else if (invoice.InvoiceProperty.TipItem != null && invoice.InvoiceTotalNet + invoice.InvoiceProperty.SettlementLessAmount < amount)
            {
                // The new tip line goes in at the position equal to the number of lines that carry
                // an item. That puts it after them when the blank lines sit at the end.
                int index = invoice.InvoiceItems.Where(o => o.Item != null).Count();
                // Example: net total 100, tolerance 2 and amount 110 add a tip line of quantity 1
                // priced 10, using the tip item's sale account, its base unit (conversion rate 1)
                // and the property's store.
                invoice.InvoiceItems.Insert(index, new InvoiceItemVO
                {
                    Item = invoice.InvoiceProperty.TipItem,
                    ItemAccount = invoice.InvoiceProperty.TipItem.SaleAccount,
                    Quantity = 1,
                    ItemPrice = amount - invoice.InvoiceTotalNet,
                    Unit = invoice.InvoiceProperty.TipItem.Units.FirstOrDefault(o => o.ConversionRate == 1).Unit,
                    Store = invoice.InvoiceProperty.Store
                });
            }
            else if (invoice.InvoiceTotalNet - amount > invoice.InvoiceProperty.SettlementLessAmount)
                throw new BEException(Convert.ToString(invoice.InvoiceTotalNet), BEException.MessageNumber.TheAmountMustBeGreaterThan);
        }
        
        /// <summary>
        /// Builds flat InvoiceItemVO objects from projection rows, each with its own invoice,
        /// currency, customer, branch, item, unit, tax, store, colour, size, cost center, property
        /// and group objects. Only names, codes and a few ids are filled in.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvocieItemVoidListBy(DateTime from, DateTime to, IList<Guid> itemIdList,
            Guid? store, Guid? itemGroup, Guid? itemClass, BranchVO branch, IList<Guid> propertyIdList,
            List<InvoiceVO.Kinds> invoiceKindList, List<InvoiceVO.InvoiceTypes> invoiceTypeList,
            List<Guid> groupIdList, bool useTime, DateTime fromTime, DateTime toTime)
        {
            // This method creates its own InvoiceDAO instead of using _dao.
            InvoiceDAO invoiceDAO = new InvoiceDAO();
            IList objc = await invoiceDAO.GetInvocieItemVoidListBy(from, to, itemIdList, store, itemGroup, itemClass, branch, propertyIdList, invoiceKindList, invoiceTypeList, groupIdList, useTime, fromTime, toTime);
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();
            int index = 0;
            // Every Convert and cast below advances index by one. Adding or removing a column in
            // the DAO query shifts every later field.
            foreach (Object[] data in objc)
            {
                index = 0;
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                // The direct Guid casts need these id columns to be non-null, unlike the Convert
                // calls that follow.
                invoiceItem.Id = (Guid)data[index++];
                invoiceItem.Quantity = Convert.ToDecimal(data[index++]);
                invoiceItem.MainQuantity = Convert.ToDecimal(data[index++]);
                invoiceItem.QuantityLeft = Convert.ToDecimal(data[index++]);
                invoiceItem.ItemPrice = Convert.ToDecimal(data[index++]);
                invoiceItem.PercentageTax = Convert.ToDecimal(data[index++]);
                invoiceItem.TaxAmount = Convert.ToDecimal(data[index++]);

                invoiceItem.Discount = Convert.ToString(data[index++]);
                invoiceItem.Total = Convert.ToDecimal(data[index++]);
                invoiceItem.Note = Convert.ToString(data[index++]);
                invoiceItem.DiscountedMoney = Convert.ToDecimal(data[index++]);

                // From here on the columns describe the parent invoice, so each line gets its own
                // InvoiceVO copy, and lines of the same invoice are not shared.
                invoiceItem.Invoice = new InvoiceVO();
                invoiceItem.Invoice.Id = (Guid)data[index++];
                invoiceItem.Invoice.InvoiceDate = Convert.ToDateTime(data[index++]);
                invoiceItem.Invoice.Code = Convert.ToString(data[index++]);
                invoiceItem.Invoice.SpecialNumber = Convert.ToString(data[index++]);
                invoiceItem.Invoice.BookNumber = Convert.ToString(data[index++]);
                invoiceItem.Invoice.Document = Convert.ToString(data[index++]);
                invoiceItem.Invoice.CurrencyEquivalent = Convert.ToDecimal(data[index++]);
                invoiceItem.Invoice.DueDate = Convert.ToDateTime(data[index++]);
                invoiceItem.Invoice.Kind = (InvoiceVO.Kinds)data[index++];
                invoiceItem.Invoice.PaymentStatus = (InvoiceVO.PaymentStatuses)data[index++];
                invoiceItem.Invoice.Type = (InvoiceVO.InvoiceTypes)data[index++];
                invoiceItem.Invoice.InvoiceTotal = Convert.ToDecimal(data[index++]);
                invoiceItem.Invoice.InvoiceTotalNet = Convert.ToDecimal(data[index++]);
                invoiceItem.Invoice.ClientName = Convert.ToString(data[index++]);
                // The invoice time column can be null. Skipping it still moves index forward,
                // which keeps the currency and later columns in line.
                if (data[index] != null)
                    invoiceItem.Invoice.InvoiceTime = Convert.ToDateTime(data[index++]);
                else
                    index++;

                invoiceItem.Invoice.Currency = new CurrencyVO();
                invoiceItem.Invoice.Currency.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Invoice.Currency.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.Invoice.CustomerSupplier = new CustomerSupplierVO();
                invoiceItem.Invoice.CustomerSupplier.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Invoice.CustomerSupplier.EnglishName = Convert.ToString(data[index++]);
                invoiceItem.Invoice.CustomerSupplier.CellPhone = Convert.ToString(data[index++]);

                invoiceItem.Invoice.Branch = new BranchVO();
                invoiceItem.Invoice.Branch.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Invoice.Branch.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.Item = new ItemVO();
                invoiceItem.Item.Code = Convert.ToString(data[index++]);
                invoiceItem.Item.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Item.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.Unit = new ItemAttributeVO();
                // Unit, colour and size codes are read as integers, while the other codes in this
                // row are read as strings.
                invoiceItem.Unit.Code = Convert.ToInt32(data[index++]);
                invoiceItem.Unit.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Unit.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.Tax = new TaxVO();
                invoiceItem.Tax.Code = Convert.ToString(data[index++]);
                invoiceItem.Tax.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Tax.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.Store = new StoreVO();
                invoiceItem.Store.Code = Convert.ToString(data[index++]);
                invoiceItem.Store.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Store.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.ItemColor = new ItemAttributeVO();
                invoiceItem.ItemColor.Code = Convert.ToInt32(data[index++]);
                invoiceItem.ItemColor.LocalName = Convert.ToString(data[index++]);
                invoiceItem.ItemColor.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.ItemSize = new ItemAttributeVO();
                invoiceItem.ItemSize.Code = Convert.ToInt32(data[index++]);
                invoiceItem.ItemSize.LocalName = Convert.ToString(data[index++]);
                invoiceItem.ItemSize.EnglishName = Convert.ToString(data[index++]);

                invoiceItem.CostCenter = new CostCenterVO();
                invoiceItem.CostCenter.Code = Convert.ToString(data[index++]);
                invoiceItem.CostCenter.LocalName = Convert.ToString(data[index++]);
                invoiceItem.CostCenter.EnglishName = Convert.ToString(data[index++]);

                // The property id is also cast directly, so this column must be present and
                // non-null.
                invoiceItem.Invoice.InvoiceProperty = new InvoicePropertiesVO();
                invoiceItem.Invoice.InvoiceProperty.Id = (Guid)data[index++];
                invoiceItem.Invoice.InvoiceProperty.IsTouchScreen = Convert.ToBoolean(data[index++]);
                invoiceItem.Invoice.InvoiceProperty.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Invoice.InvoiceProperty.EnglishName = Convert.ToString(data[index++]);

                // The item group is held in a StoreVO and only gets a code and two names.
                invoiceItem.Item.ItemGroup = new StoreVO();
                invoiceItem.Item.ItemGroup.Code = Convert.ToString(data[index++]);
                invoiceItem.Item.ItemGroup.LocalName = Convert.ToString(data[index++]);
                invoiceItem.Item.ItemGroup.EnglishName = Convert.ToString(data[index++]);

                // The user and representative columns are read only when the row is long enough
                // and the next column is non-null. All four are then read together, so a row has
                // either both objects or neither.
                if (data.Length > index && data[index] != null)
                {
                    invoiceItem.Invoice.UserEdited = new UserVO();
                    invoiceItem.Invoice.UserEdited.LocalName = Convert.ToString(data[index++]);
                    invoiceItem.Invoice.UserEdited.EnglishName = Convert.ToString(data[index++]);
                   
                    invoiceItem.Invoice.Representative = new Data.VO.Accounts.Representative.RepresentativeVO();
                    invoiceItem.Invoice.Representative.LocalName = Convert.ToString(data[index++]);
                    invoiceItem.Invoice.Representative.EnglishName = Convert.ToString(data[index++]);
                }

                // One InvoiceItemVO is added per row, in the order the query returned, with no
                // grouping or removal of duplicates.
                invoiceItemList.Add(invoiceItem);
            }
            return invoiceItemList;
        }

    }
}
