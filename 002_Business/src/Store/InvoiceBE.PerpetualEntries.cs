/*
 * Builds accounting voucher lines for invoices and saves them through VoucherBE.PersistVoucher,
 * returning the string that call gives back. TeacherPerpetual_Sale posts cost entries for
 * perpetual-inventory sales. It uses either one pair of lines from a delivery note's total or
 * per-item costs from calcCurrentDebit_ForPerpetual, which prices items by the configured stock
 * policy; the purchase lines it needs for some policies come from getInvoiceItemList_ForPerpetual.
 * Teacherset2Credit and Teacherset2Debit build the debit-heavy and credit-heavy invoice vouchers,
 * with tax, discount and payment lines. Some per-item amounts are summed into one Total line,
 * whose account becomes a delivery temporary account when one can be found. Every method appends
 * to invoice.Voucher.VoucherItems and copies currency, rate and branch onto the voucher before
 * persisting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Business.Accounts;
using Data;
using Data.CommonMethods;
using Data.DAO.Store;
using Data.VO.Store;
using Data.VO.Settings;
using Data.VO.Accounts;

namespace Business.Store
{
    public partial class InvoiceBE

    {
        #region Perpetual

        /// <summary>
        /// Creates the cost-of-goods voucher for a sale. The delivery-note path adds one debit and
        /// one credit for the note's total. Otherwise each stock item gets its cost from the stock
        /// policy, and consignment items also get extra lines that split the sale price between the
        /// supplier and the stock accounts.
        /// </summary>
        private async Task<string> TeacherPerpetual_Sale(InvoiceVO invoice, InvoiceSettingsVO invoiceSetting)
        {
            var _dao = new InvoiceDAO();
            VoucherBE beVoucher = new VoucherBE();
            VoucherItemVO voucherItem;
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();
            // An invoice that is already posted is unposted first, so the lines added below are
            // built against a voucher that no longer carries the earlier posting.
            if (invoice.IsPost)
            {
                await InvoiceUnPost(invoice, true, false, false);
            }
            // The caller's empty list is passed in and may come back unchanged, empty or filled
            // from the data layer, depending on the stock policy.
            invoiceItemList = await getInvoiceItemList_ForPerpetual(invoice, invoiceSetting, invoiceItemList);

            // Profit is reset to zero before the item loop, where profitAndCostCalculation runs
            // once per stock item.
            invoice.InvoiceProfit = 0;
            // I- فاتورة بيع بها اذن تسليم ,عمل قيد الطرف المدين في فاتورة البيع والدائن في الاذن بكمية كل صنف
            if (invoice.DeliveryNotes != null && invoice.DeliveryNotes.Count > 0 && invoice.DeliveryNotes.Any(o => o.Voucher != null))
            {
                // The amount comes from the first delivery note that actually has a voucher, using
                // that voucher's LocalTotal, so notes without vouchers are skipped.
                var deliveryNote = invoice.DeliveryNotes.First(o => o.Voucher != null);
                decimal localTotal = deliveryNote.Voucher.Unproxy().LocalTotal;

                #region زيادة الرصيد في حساب البضاعة في الطرف المدين لثمن التقديري للبضاعة

                voucherItem = new VoucherItemVO();
                voucherItem.Account = invoice.InvoiceProperty.AccountStock;
                voucherItem.InputDebit = localTotal;
                voucherItem.VoucherMain = invoice.Voucher;
                voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, null);
                invoice.Voucher.VoucherItems.Add(voucherItem);

                #endregion

                #region النقص في الحساب المخزن المؤقت في الطرف الدائن للمبلغ التقديري

                voucherItem = new VoucherItemVO();
                // The credit account is read from the first delivery note in the list, while the
                // amount came from the first note that has a voucher.
                voucherItem.Account = invoice.DeliveryNotes[0].InvoiceProperty.DeliveryTempAccount;
                voucherItem.InputCredit = localTotal;
                voucherItem.VoucherMain = invoice.Voucher;
                voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, null);
                invoice.Voucher.VoucherItems.Add(voucherItem);

                #endregion
            }
            else
            {
                // Account-type items and serial-number items get no cost lines in this loop.
                // ToList takes a snapshot of the filtered lines before any await.
                foreach (var invoiceItem in invoice.InvoiceItems.Where(o => !o.Item.IsAccount && !o.Item.IsSerialNumberActive).ToList())
                {
                    voucherItem = new VoucherItemVO();
                    #region الطرف المدين بقيمة الشراء

                    voucherItem.Account = GetPerpetualAccountDebit(invoiceItem.Item, invoice);

                    // The returned voucher line is the same object passed in, now carrying
                    // InputDebit equal to the computed cost.
                    var result = await calcCurrentDebit_ForPerpetual(invoiceItem, voucherItem, invoiceItemList, invoiceSetting.StockPolicy);

                    decimal currentDebit = result.Item1;
                    voucherItem = result.Item2;

                    #endregion الطرف المدين بقيمة الشراء

                    // First throws if none of the item's units matches the invoice line's unit, so
                    // every stock line must use a unit that is defined on its item.
                    Data.VO.Store.ItemUnitVO currentUnit = invoiceItem.Item.Units
                        .First(o => o.Unit != null && o.Unit.Id == invoiceItem.Unit.Id);

                    // Runs with the Decrease movement type, since a sale takes stock out.
                    await profitAndCostCalculation(invoice, invoiceItem, currentUnit, currentDebit, InvoiceBE.ItemMovmentTypes.Decrease);

                    // For consignment the cost line from calcCurrentDebit_ForPerpetual is not
                    // added. Three lines replace it. Example: TotalNet 150 and cost 100 give diff
                    // 50, a supplier debit of 50, a debit of 100 and a credit of 150. TotalNet 80
                    // gives diff -20, a credit of 20, a debit of 100 and a credit of 80, so both
                    // cases balance.
                    if (invoiceItem.Item.IsConsignment)
                    {
                        decimal diff = invoiceItem.TotalNet - currentDebit;

                        // A diff of exactly zero falls into the else branch and adds a credit line
                        // of 0.
                        if (diff > 0)
                        {
                            voucherItem = new VoucherItemVO();
                            voucherItem.Account = getCustomerAccount(invoiceItem.Item.Supplier);
                            voucherItem.CustomerSupplier = invoiceItem.Item.Supplier;
                            voucherItem.InputDebit = diff;
                            voucherItem.VoucherMain = invoice.Voucher;

                            voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                            invoice.Voucher.VoucherItems.Add(voucherItem);
                        }
                        else
                        {

                            voucherItem = new VoucherItemVO();
                            voucherItem.Account = GetPerpetualAccountCredit(invoiceItem.Item, invoice.InvoiceProperty);
                            voucherItem.InputCredit = diff * (-1);
                            voucherItem.VoucherMain = invoice.Voucher;
                            voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                            invoice.Voucher.VoucherItems.Add(voucherItem);
                        }

                        voucherItem = new VoucherItemVO();
                        voucherItem.Account = GetPerpetualAccountDebit(invoiceItem.Item, invoice);
                        voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                        voucherItem.InputDebit = currentDebit;
                        voucherItem.VoucherMain = invoice.Voucher;
                        invoice.Voucher.VoucherItems.Add(voucherItem);
                        voucherItem = new VoucherItemVO();
                        // Billable units credit the invoice's customer account and record the
                        // customer on the line. Other units credit the item's perpetual credit
                        // account.
                        if (currentUnit.IsCustomerBillable)
                        {
                            voucherItem.Account = getCustomerAccount(invoice.CustomerSupplier);
                            voucherItem.CustomerSupplier = invoice.CustomerSupplier;
                        }
                        else
                        {
                            voucherItem.Account = GetPerpetualAccountCredit(invoiceItem.Item, invoice.InvoiceProperty);
                        }
                        voucherItem.InputCredit = invoiceItem.TotalNet;
                        voucherItem.VoucherMain = invoice.Voucher;
                        voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                        invoice.Voucher.VoucherItems.Add(voucherItem);
                    }
                    else
                    {
                        // Non-consignment items get two lines: the cost debit computed above and a
                        // matching credit of the same amount.
                        voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                        voucherItem.VoucherMain = invoice.Voucher;
                        invoice.Voucher.VoucherItems.Add(voucherItem);
                        voucherItem = new VoucherItemVO();
                        voucherItem.Account = GetPerpetualAccountCredit(invoiceItem.Item, invoice.InvoiceProperty);
                        voucherItem.InputCredit = currentDebit;
                        voucherItem.VoucherMain = invoice.Voucher;
                        voucherItem.Note = !string.IsNullOrEmpty(invoice.Note) ? invoice.Note : createPerpetualInvoiceNote(invoice.KindDescrption, invoice.Code, invoiceItem);
                        invoice.Voucher.VoucherItems.Add(voucherItem);
                    }
                }
            }

            // Currency, exchange rate and branch are copied from the invoice so the persisted
            // voucher matches it.
            invoice.Voucher.Currency = invoice.Currency;
            invoice.Voucher.CurrencyEquivalent = invoice.CurrencyEquivalent;
            invoice.Voucher.Branch = invoice.Branch;

            return await beVoucher.PersistVoucher(invoice.Voucher);
        }

        /// <summary>
        /// Returns purchase invoice lines for cost lookup only when the stock policy is none of
        /// LastPurchase, Expired or Average. Expired and LastPurchase get a new empty list. Average
        /// passes the outer check but fails the inner one, so it returns the caller's list
        /// unchanged.
        /// </summary>
        private async Task<IList<InvoiceItemVO>> getInvoiceItemList_ForPerpetual(InvoiceVO invoice, InvoiceSettingsVO invoiceSetting, IList<InvoiceItemVO> invoiceItemList)
        {
            if (invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.LastPurchase && invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.Expired)
            {

                if (invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.LastPurchase && invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.Average)
                {

                    var linqItems = invoice.InvoiceItems.Where(o => !o.Item.IsAccount).GroupBy(x => x.Item.Id).Select(g => new { ItemId = g.Key }).ToList();



                    IList<Guid> items = new List<Guid>();
                    foreach (var entry in linqItems)
                    {
                        items.Add(entry.ItemId);
                    }
                    var lIT = new List<Tuple<Guid, decimal, Guid>>();

                    // Keeps one tuple per distinct item, holding the item id, the MainQuantity of
                    // its first invoice line and that line's id. Example: lines of item A with
                    // quantities 3 and 2 give one tuple with 3 and the first line's id.
                    foreach (var invoiceItem in invoice.InvoiceItems.Where(o => !o.Item.IsAccount).ToList())
                    {
                        // يتم التحقق من بند الفاتورة أو سحب الأصناف حيث قد يتكرر الصنف وأخذ قيمة كميته أكثر من مرة 
                        if (lIT.Count(o => o.Item1 == invoiceItem.Item.Id) == 0)
                        {
                            lIT.Add(new Tuple<Guid, decimal, Guid>(invoiceItem.Item.Id, invoiceItem.MainQuantity, invoiceItem.Id));
                        }
                    }

                    // The data layer receives these tuples together with the policy, and its
                    // result replaces the list.
                    invoiceItemList = await _dao.GetPurchaseInvoiceItems(lIT, invoiceSetting.StockPolicy);
                }

                return invoiceItemList;
            }
            else
            {
                invoiceItemList = new List<InvoiceItemVO>();
            }
            return invoiceItemList;
        }

        /// <summary>
        /// Returns the cost for one invoice line and the same voucher line with InputDebit set to
        /// it. Expired uses ItemCost times Quantity. LastPurchase and Average multiply CostPrice or
        /// AveragePrice by getConversionRate and Quantity; for example an average of 10, a rate of
        /// 12 and a quantity of 2 give 240. Any other policy prices the line from the purchase
        /// lines.
        /// </summary>
        private async Task<(decimal,VoucherItemVO)> calcCurrentDebit_ForPerpetual(InvoiceItemVO invoiceItem, VoucherItemVO voucherItem, IList<InvoiceItemVO> invoiceItemList, InvoiceSettingsVO.StockPolicies stockPolicy)
        {
            decimal currentDebit = 0;

            if (stockPolicy == InvoiceSettingsVO.StockPolicies.Expired)
            {
                currentDebit = invoiceItem.ItemCost * invoiceItem.Quantity;
                voucherItem.InputDebit = currentDebit;
                return (currentDebit,voucherItem);
            }

            if (stockPolicy == InvoiceSettingsVO.StockPolicies.LastPurchase)
            {
                currentDebit = invoiceItem.Item.CostPrice * (await getConversionRate(invoiceItem)) * invoiceItem.Quantity;
                voucherItem.InputDebit = currentDebit;
                return (currentDebit, voucherItem);
            }

            if (stockPolicy == InvoiceSettingsVO.StockPolicies.Average)
            {
                currentDebit = invoiceItem.Item.AveragePrice * (await getConversionRate(invoiceItem)) * invoiceItem.Quantity;
                voucherItem.InputDebit = currentDebit;
                return (currentDebit, voucherItem);
            }

            if (stockPolicy != InvoiceSettingsVO.StockPolicies.LastPurchase && stockPolicy != InvoiceSettingsVO.StockPolicies.Average)
            {
                // Only purchase lines for the same item are passed on. The list goes by ref, so
                // getItemPricePerpetual may replace this local list.
                IList<InvoiceItemVO> invoiceItemsoreginalSaleCost = invoiceItemList.Where(o => o.Item.Id == invoiceItem.Item.Id).ToList();
                voucherItem.InputDebit = getItemPricePerpetual(invoiceItem,ref invoiceItemsoreginalSaleCost,stockPolicy);
                return (voucherItem.InputDebit, voucherItem);
            }

            return (0, voucherItem);
        }

        #endregion

        #region Tichear

        /// <summary>
        /// Builds the voucher with per-item debits and a single credit to AccountCredit for
        /// InvoiceTotalNet, plus tax and discount lines. It reads the class-level invoiceSettings
        /// for the inventory system.
        /// </summary>
        private async Task<string> Teacherset2Credit(InvoiceVO invoice)
        {

            int movementNumber = 0;
            // When a voucher already exists, its movement number is kept for the new credit line.
            // If no existing line carries a TeacherCredit with MovementNumber above 0, it stays 0.
            if (invoice.Voucher != null && invoice.Voucher.Id != Guid.Empty)
            {
                // This runs before GetInvoiceVoucher reassigns invoice, so the movement number
                // comes from the voucher the invoice carried on entry.
                var manualVouchers = invoice.Voucher.VoucherItems.Where(o => o.TeacherCredit != null).ToList();
                manualVouchers = manualVouchers.Where(o => o.TeacherCredit.MovementNumber > 0).ToList();

                if (manualVouchers.Count > 0)
                {
                    movementNumber = manualVouchers[0].TeacherCredit.MovementNumber;
                }
            }

            VoucherBE beVoucher = new VoucherBE();
            VoucherItemVO Voucheritem = null;
            invoice = await GetInvoiceVoucher(invoice);
            if (invoice.Kind == InvoiceVO.Kinds.Purchase)
            {
                // Only purchase invoices have their voucher's movement type set to SpecialCredit.
                invoice.Voucher.MovementType = MovementTypes.SpecialCredit;
            }
            Voucheritem = new VoucherItemVO();
            VoucherItemVO Total = new VoucherItemVO();
            // When all goods receipt notes share one temporary account, the Total line posts
            // there. Otherwise it posts to the invoice's AccountDebit.
            var DeliveryTempAccount = GetDeliveryTempAccount_GoodsReceiptNote(invoice);
            if (DeliveryTempAccount == null)
            {
                Total.Account = invoice.AccountDebit;
            }
            else
            {
                Total.Account = DeliveryTempAccount;
            }
            foreach (var item in invoice.InvoiceItems)
            {
                Voucheritem = new VoucherItemVO();
                // Set Voucher's Description for each items
                Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                Voucheritem.Reference = item.Reference;
                // The debit excludes tax, because tax gets its own line further down.
                Voucheritem.InputDebit = item.Total - item.TaxAmount;
                Voucheritem.VoucherMain = invoice.Voucher;
                Voucheritem.Account = invoice.AccountDebit;
                // Cost centers are applied only when there is no temporary account. A cost center
                // with an empty Guid counts as none and is also cleared on the invoice line
                // itself.
                if (item.CostCenter != null && DeliveryTempAccount == null && DeliveryTempAccount == null)
                {
                    if (item.CostCenter.Id == Guid.Empty)
                    {
                        Voucheritem.CostCenter = null;
                        item.CostCenter = null;
                    }
                    else
                    {
                        Voucheritem.CostCenter = item.CostCenter;
                    }
                }
                Boolean void_add = false;  //Default: Add

              // The line is added at once, as a reference, for non-account items under the
              // Miscellaneous system and for every purchase invoice. Later changes to Project or
              // Account still reach the added line.
              if (invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Miscellaneous && !item.Item.IsAccount)
                {
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                    void_add = true;  //Avoid duplication
                }
                else if (invoice.Kind == InvoiceVO.Kinds.Purchase)
                {
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                    void_add = true;
                }

                Voucheritem.Project = item.Project;
                // Account-type items post to their own ItemAccount and customer. They are added
                // here only if the branch above did not already add them.
                if (item.Item.IsAccount)
                {
                    Voucheritem.Account = item.ItemAccount;
                    Voucheritem.CustomerSupplier = item.CustomerSupplier;
                    if (!void_add)
                    {
                        invoice.Voucher.VoucherItems.Add(Voucheritem);
                    }
                }
                else
                if (invoice.Kind != InvoiceVO.Kinds.Purchase && invoiceSettings != null && invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                {
                    if (invoice.Kind == InvoiceVO.Kinds.ReturnSale || DeliveryTempAccount == null)
                    {
                        Voucheritem.Account = GetStockAccountForPrepetual_ReturnSale_debit(invoice, item);
                        invoice.Voucher.VoucherItems.Add(Voucheritem);
                    }
                    else if (item.CostCenter == null || DeliveryTempAccount != null)
                    {
                        Total.InputDebit += (item.Total - item.TaxAmount);

                        Total.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                    }
                    else
                    {
                        Voucheritem.Account = GetStockAccountForPrepetual(item);
                        invoice.Voucher.VoucherItems.Add(Voucheritem);
                    }
                }
                // Each taxed line adds a debit of its TaxAmount to the tax's account.
                if (item.Tax != null)
                {
                    Voucheritem = new VoucherItemVO();
                    Voucheritem.Account = item.Tax.AccountTax;
                    Voucheritem.InputDebit = item.TaxAmount;
                    Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                    Voucheritem.VoucherMain = invoice.Voucher;
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                }
            }
            invoice.Voucher.SpecialNumber = invoice.SpecialNumber;
            Total.VoucherMain = invoice.Voucher;
            // Total is added even when nothing was summed into it, in which case it carries no
            // amount.
            invoice.Voucher.VoucherItems.Add(Total);

            // The credit line carries the movement number found earlier. Its customer is left null
            // for cash invoices.
            Voucheritem = new VoucherItemVO { TeacherCredit = new TeacherVO() };
            Voucheritem.TeacherCredit.MovementNumber = movementNumber;
            Voucheritem.Account = invoice.AccountCredit;
            Voucheritem.InputCredit = invoice.InvoiceTotalNet;
            Voucheritem.VoucherMain = invoice.Voucher;
            Voucheritem.CustomerSupplier = invoice.Type == InvoiceVO.InvoiceTypes.Cash ? null : invoice.CustomerSupplier;
            // This indexes the first invoice line, so an invoice with no lines fails here.
            Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
            invoice.Voucher.VoucherItems.Add(Voucheritem);

            //Discount
            Voucheritem = new VoucherItemVO();
            Voucheritem.Note = invoice.Note;
            // The discount is credited for DiscountedMoney and is added even when that amount is
            // zero.
            Voucheritem.Account = invoice.AccountDiscount;

            Voucheritem.InputCredit = invoice.DiscountedMoney;
            Voucheritem.VoucherMain = invoice.Voucher;
            Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
            invoice.Voucher.VoucherItems.Add(Voucheritem);


            invoice.Voucher.Currency = invoice.Currency;
            invoice.Voucher.CurrencyEquivalent = invoice.CurrencyEquivalent;
            invoice.Voucher.Branch = invoice.Branch;

            return await beVoucher.PersistVoucher(invoice.Voucher);
        }

        /// <summary>
        /// Returns a temporary account only when every goods receipt note has a voucher and a
        /// DeliveryTempAccount, and all of those accounts have the same id. A null list fails the
        /// ?.All checks, and an empty list passes All but gives a distinct count of 0, so both
        /// return null.
        /// </summary>
        private AccountVO GetDeliveryTempAccount_GoodsReceiptNote(InvoiceVO invoice)
        {
            if (invoice != null)
            { 
                if(invoice.GoodsReceiptNote?.All(grn => grn.Voucher != null) == true)
                { 
                    if (invoice.GoodsReceiptNote?.All(grn => grn.InvoiceProperty?.DeliveryTempAccount != null) == true
                           && invoice.GoodsReceiptNote.Select(grn => grn.InvoiceProperty.DeliveryTempAccount.Id).Distinct().Count() == 1)
                    {
                        return invoice.GoodsReceiptNote[0].InvoiceProperty.DeliveryTempAccount;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the voucher with per-item credits and the payment debits. Cash invoices split the
        /// debit across cash, card, customer credit and loyalty points, while other invoices get
        /// one debit for InvoiceTotalNet.
        /// </summary>
        private async Task<string> Teacherset2Debit(InvoiceVO invoice)
        {
            VoucherBE beVoucher = new VoucherBE();
            VoucherItemVO Voucheritem = null;
            invoice = await GetInvoiceVoucher(invoice);

            Voucheritem = new VoucherItemVO();

            VoucherItemVO Total = new VoucherItemVO();
            Total.Account = invoice.AccountCredit;
            AccountVO DeliveryTempAccount = null;

            // الفواتير الأخرى
            if (invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Miscellaneous)
            {
                // The delivery-note temporary account is looked up only under the Miscellaneous
                // system. Under other systems it stays null.
                DeliveryTempAccount = GetDeliveryTempAccount_DeliveryNote(invoice);
                if (DeliveryTempAccount == null)
                {
                    Total.Account = invoice.AccountCredit;
                }
                else
                {
                    Total.Account = DeliveryTempAccount;
                }
            }

            foreach (var item in invoice.InvoiceItems)
            {
                Voucheritem = new VoucherItemVO();
                Voucheritem.Account = invoice.AccountCredit;
                // The credit excludes tax, which is credited on its own line below.
                Voucheritem.InputCredit = item.Total - item.TaxAmount;
                Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                Voucheritem.Reference = item.Reference;
                Voucheritem.VoucherMain = invoice.Voucher;
                if (DeliveryTempAccount == null || invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                {
                    Voucheritem.CostCenter = item.CostCenter;
                }
                Voucheritem.Project = item.Project;
                if (item.Item.IsAccount)
                {
                    // An account-type item with no ItemAccount stops the whole voucher with a
                    // BEException naming the item's code and name.
                    if (item.ItemAccount == null)
                        throw new BEException(item.Item.Code + ", " + item.Item.Name, BEException.MessageNumber.SelectAccount);
                    Voucheritem.Account = item.ItemAccount;
                    Voucheritem.CustomerSupplier = item.CustomerSupplier;
                }
                // A line is added on its own only if it is an account item or has a cost center or
                // project, and there is no temporary account or the system is perpetual. Every
                // other line is summed into Total.
                if ((DeliveryTempAccount == null || invoiceSettings.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                    && (item.Item.IsAccount || item.CostCenter != null || item.Project != null))
                {
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                }
                else if (item.CostCenter == null || DeliveryTempAccount != null)
                {
                    Total.InputCredit += item.Total - item.TaxAmount;
                    Total.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                    Total.Reference = item.Reference;
                }
                if (item.Tax != null)
                {
                    Voucheritem = new VoucherItemVO();
                    Voucheritem.Account = item.Tax.AccountTax;
                    Voucheritem.InputCredit = item.TaxAmount;
                    // The tax line's note starts with the invoice's own note, followed by the
                    // generated text.
                    Voucheritem.Note = invoice.Note + createInvoiceNote(invoice.KindDescrption, invoice.Code, item);
                    Voucheritem.VoucherMain = invoice.Voucher;
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                }
            }

            #region Create representative accounting entries for phones if they are not empty and have a non-empty quantity.

            // Serial-number items go through createVoucherForSerialNumber for every invoice kind
            // except ReturnPurchase.
            if (invoice.Kind != InvoiceVO.Kinds.ReturnPurchase)
            {
                createVoucherForSerialNumber(invoice.InvoiceItems.Where(o => o.Item.IsSerialNumberActive).ToList());
            }
            #endregion

            invoice.Voucher.SpecialNumber = invoice.SpecialNumber;
            Total.VoucherMain = invoice.Voucher;
            invoice.Voucher.VoucherItems.Add(Total);
            InvoiceItemVO Item = null;
            if (invoice.Type == InvoiceVO.InvoiceTypes.Cash)
            {
                Voucheritem = new VoucherItemVO();
                Voucheritem.Account = invoice.AccountDebit;
                // The cash debit is the cash taken minus the change. For example, 100 taken with
                // 20 change gives 80.
                Voucheritem.InputDebit = invoice.CustomerCashTaken - invoice.CustomerCashChange;
                Voucheritem.VoucherMain = invoice.Voucher;
                Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
                invoice.Voucher.VoucherItems.Add(Voucheritem);

                Voucheritem = new VoucherItemVO();
                Voucheritem.Account = invoice.AccountCardDebit;
                Voucheritem.InputDebit = invoice.AmountCardPaid;
                Voucheritem.VoucherMain = invoice.Voucher;
                Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
                invoice.Voucher.VoucherItems.Add(Voucheritem);

                // The customer-credit portion is posted only when NoCreditMultiWindows is false on
                // the invoice property.
                if (!invoice.InvoiceProperty.NoCreditMultiWindows)
                {
                    Voucheritem = new VoucherItemVO();
                    Voucheritem.Account = getCustomerAccount(invoice.CustomerSupplier);
                    Voucheritem.CustomerSupplier = invoice.CustomerSupplier;
                    Voucheritem.InputDebit = invoice.AmountCreditPaid;

                    Voucheritem.VoucherMain = invoice.Voucher;
                    Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                }

                if (invoice.LoyaltyPoint != null)
                {
                    Voucheritem = new VoucherItemVO();
                    Voucheritem.Account = invoice.InvoiceProperty.AccountLoyaltyPoints;
                    // Redeemed points are valued at PointsOut times RedeemRate. For example, 50
                    // points at a rate of 0.1 give 5.
                    Voucheritem.InputDebit = invoice.LoyaltyPoint.PointsOut * invoiceSettings.RedeemRate;
                    Voucheritem.VoucherMain = invoice.Voucher;
                    Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, invoice.InvoiceItems[0]);
                    invoice.Voucher.VoucherItems.Add(Voucheritem);
                }
            }
            else
            {
                Voucheritem = new VoucherItemVO();
                // Item stays null when there are no lines, so the note is built without an item
                // instead of indexing an empty list.
                if (invoice.InvoiceItems.Count > 0)
                {
                    Item = invoice.InvoiceItems[0];
                }
                Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, Item);
                Voucheritem.Account = invoice.AccountDebit;
                Voucheritem.InputDebit = invoice.InvoiceTotalNet;
                // Inside this branch Type is never Cash, so the customer is dropped only for
                // CreditCard invoices.
                Voucheritem.CustomerSupplier = invoice.Type == InvoiceVO.InvoiceTypes.Cash || invoice.Type == InvoiceVO.InvoiceTypes.CreditCard ? null : invoice.CustomerSupplier;

                Voucheritem.VoucherMain = invoice.Voucher;
                invoice.Voucher.VoucherItems.Add(Voucheritem);
            }


            // The discount is debited for DiscountedMoney and is added even when that amount is
            // zero.
            Voucheritem = new VoucherItemVO();
            Voucheritem.Account = invoice.AccountDiscount;

            Voucheritem.InputDebit = invoice.DiscountedMoney;
            if (invoice.InvoiceItems.Count > 0)
            {
                Item = invoice.InvoiceItems[0];
            }
            Voucheritem.Note = createInvoiceNote(invoice.KindDescrption, invoice.Code, Item);

            Voucheritem.VoucherMain = invoice.Voucher;
            invoice.Voucher.VoucherItems.Add(Voucheritem);

            // Currency, exchange rate and branch are copied from the invoice before the voucher is
            // persisted.
            invoice.Voucher.Currency = invoice.Currency;
            invoice.Voucher.CurrencyEquivalent = invoice.CurrencyEquivalent;
            invoice.Voucher.Branch = invoice.Branch;

            return await beVoucher.PersistVoucher(invoice.Voucher);
        }
        #endregion

    }
}
