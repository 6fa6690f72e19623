/*
 * Builds, saves, deletes and lists cashier cash-ups. CashUpFor gathers a cashier's sale invoices,
 * return invoices and vouchers for a time window, refuses when any invoice is on hold, and derives
 * per-payment-type counts and totals; bindVouchers adds the voucher totals. Persist validates,
 * posts a balancing entry voucher, reloads every invoice and voucher and links it to the cash-up,
 * merges, writes the links field by field and, when enabled, creates a manufacturing invoice,
 * deleting the cash-up again if that step fails. Delete undoes the links, the manufacturing
 * invoice and the entry voucher before removing the row. The remaining methods list cash-ups or
 * step through them by Number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Data;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.Store;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Cashup;
using Data.DAO.Commons;
using Data.DAO.Store;
using NHibernate;
using Business.Accounts;
using Business.Commons;
using Data.DAO.Commons.NHListener;
using Data.CommonMethods;
using Data.VO.Store.Manufacturing;
using Data.DAO.Store.Manufacturing;
using Business.Store.Manufacturing;

namespace Business.Accounts.Cashup
{
    /// <summary>
    /// Only GetNewCashUp uses the shared dao field; the other methods build their own DAO instances
    /// for each call.
    /// </summary>
    public class CashUpBE
    {
        /// <summary>
        /// Read only by GetNewCashUp to look up the number for a new cash-up; GetCashupBy declares
        /// its own local dao that hides this one.
        /// </summary>
        CashUpDAO dao = new CashUpDAO();
        /// <summary>
        /// Written only by Delete, first with the merge result and then with the delete result,
        /// which Delete returns.
        /// </summary>
        string msg = "";
        /// <summary>
        /// Cash Up For a Cashier
        /// </summary>
        /// <param name="cashier"> A Cashier 'User' (Invoices prepared by)</param>
        /// <param name="cashUpProperty"> CashUp Property either supplied or Default</param>
        /// <param name="cashUpToDateTime">CashUp source to date time</param>
        /// <param name="branch">Branch</param>
        /// <param name="representative">Representative</param>
        public async Task<CashUpVO> CashUpFor(UserVO cashier, CashUpPropertyVO cashUpProperty, DateTime cashUpToDateTime, BranchVO branch, RepresentativeVO representative)
        {
            // The result is a fresh, unsaved object: only Cashier, Representative, Number and the
            // lists and totals below are filled, while CashUpProperty, the accounts and the branch
            // are never set on it.
            CashUpVO cashup = new CashUpVO();
            Data.DAO.Accounts.Cashup.CashUpDAO daoCashup = new Data.DAO.Accounts.Cashup.CashUpDAO();
            InvoiceDAO daoInvoce = new InvoiceDAO();
            VoucherDAO daoVoucher = new VoucherDAO();

            cashup.Cashier = cashier;
            cashup.Representative = representative;
            // The number is looked up by the property's Id, which matches the per-property
            // navigation in GetFirst to GetLast.
            cashup.Number = await daoCashup.getLastNumber(cashUpProperty.Id);


            // The window runs from the property's CashUpToDateTime to the cashUpToDateTime
            // argument, and the on-hold check must pass before any sale invoice is loaded; with
            // ShowInvoices off both the check and the load are skipped.
            if (cashUpProperty.ShowInvoices)
            {
                IList lstInvoicesOnHold = await daoInvoce.IsAnyInvoiceOnHold(cashier, false, cashUpProperty.CashUpToDateTime, cashUpToDateTime, branch, representative);
                if (lstInvoicesOnHold.Count > 0)
                {
                    // Each on-hold entry is written with its ToString followed by " , ", so the
                    // entries 12 and 15 give the message "12 , 15 ,  Invoices are On Hold".
                    StringBuilder strB = new StringBuilder();
                    for (int i = 0; i < lstInvoicesOnHold.Count; i++)
                    {
                        strB.Append(lstInvoicesOnHold[i].ToString());
                        strB.Append(" , ");
                    }
                    throw new BEException($"{strB} Invoices are On Hold", BEException.MessageNumber.IsOnHold);
                }
                cashup.Invoices = await daoInvoce.GetInvoicesByCashier(cashier, false, cashUpProperty.CashUpToDateTime, cashUpToDateTime, branch, InvoiceVO.Kinds.Sale, true, representative);
            }

            // Return invoices use the same window but a separate query of kind ReturnSale; none of
            // the totals below read this list.
            if (cashUpProperty.ShowSaleReturn)
                cashup.ReturnSaleInvoices = await daoInvoce.GetInvoicesByCashier(cashier, false, cashUpProperty.CashUpToDateTime, cashUpToDateTime, branch, InvoiceVO.Kinds.ReturnSale, false, representative);

            // One query serves both voucher kinds, with each Show flag passed through, and
            // bindVouchers then fills the six count and total pairs from the result.
            if (cashUpProperty.ShowPaymentVouchers || cashUpProperty.ShowReceiptVouchers)
            {
                cashup.Vouchers = await daoVoucher.GetVouchersByCashier(cashier, false, cashUpProperty.ShowPaymentVouchers, cashUpProperty.ShowReceiptVouchers, cashUpProperty.CashUpToDateTime, cashUpToDateTime, branch, representative);
                bindVouchers(ref cashup);
            }

            // Totals are derived only when Invoices is non-null; a null list leaves every sale
            // count and total at its default.
            if (cashup.Invoices != null)
            {
                // Each payment type is counted and summed on its own amount field: cash invoices
                // on CashPaid, card invoices on AmountCardPaid, and multi-payment invoices split
                // into CustomerCashTaken and AmountCardPaid.
                cashup.CashInvoiceCount = cashup.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.Cash);
                cashup.CashTotal = cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.Cash).Sum(o => o.CashPaid);
                cashup.CardInvoiceCount = cashup.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.CreditCard);
                cashup.CardTotal = cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.CreditCard).Sum(o => o.AmountCardPaid);
                cashup.MultiInvoiceCount = cashup.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment);
                cashup.MultiCashTotal = cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.CustomerCashTaken);
                cashup.MultiCardTotal = cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.AmountCardPaid);
                // CreditTotal is built in two steps, first the credit part of multi-payment
                // invoices and then the full net of credit invoices added on; for example credit
                // parts of 30 and 20 plus a credit invoice of net 100 give 150.
                cashup.CreditTotal = cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.AmountCreditPaid);
                cashup.CreditInvoiceCount = cashup.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.Credit);
                cashup.CreditTotal = cashup.CreditTotal + cashup.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.Credit).Sum(o => o.InvoiceTotalNet);
                // Total Sales excl returns
                cashup.SalesTotal = cashup.Invoices.Sum(o => o.InvoiceTotalNet);
                // SalesTotal and SalesDiscount run over every loaded invoice, whatever its payment
                // type.
                cashup.SalesDiscount = cashup.Invoices.Sum(o => o.DiscountedMoney);

                // CashUpFrom becomes the earliest InvoiceDate among the loaded invoices; with none
                // loaded it is left unset.
                if (cashup.Invoices.Count > 0)
                    cashup.CashUpFrom = cashup.Invoices.OrderBy(o => o.InvoiceDate).FirstOrDefault()!.InvoiceDate;
            }

            if (cashup.ReturnSaleInvoices != null)
            {
                var count = cashup.ReturnSaleInvoices.Count;
            }

            return cashup;
        }

        /// <summary>
        /// Loads line items for printing only when the property's IncludePrintItems is set; a null
        /// cash-up or a null property throws a FieldIsNull BEException before that check is
        /// reached.
        /// </summary>
        public async Task FetchInvoicesForPrint(CashUpVO _cashUp)
        {
            if (_cashUp == null)
                throw new BEException("CashUp", BEException.MessageNumber.FieldIsNull);

            if (_cashUp.CashUpProperty == null)
                throw new BEException("CashUp Property", BEException.MessageNumber.FieldIsNull);

            if (!_cashUp.CashUpProperty.IncludePrintItems)
                return;

            var invoiceIds = new List<Guid>();
            // Invoices already in memory supply the Ids, and only a null list makes the Ids be
            // read from the store by the cash-up's Id, so an empty but non-null list yields an
            // empty Id list.
            if (_cashUp.Invoices != null)
            {
                invoiceIds = _cashUp.Invoices.Select(o => o.Id).ToList();
            }
            else
            {
                invoiceIds = await new InvoiceDAO().GetInvoiceIdsByCashUp(_cashUp.Id);
            }

            // The loaded items replace InvoiceItems on the passed object; nothing else on it
            // changes.
            _cashUp.InvoiceItems = await new Store.InvoiceBE()
                .GetInvoiceItem("", invoiceIds);
        }


        /// <summary>
        /// A null or empty voucher list leaves every voucher count and total untouched, so they
        /// keep whatever values they already had.
        /// </summary>
        private void bindVouchers(ref CashUpVO cashup)
        {
            if (cashup.Vouchers == null || cashup.Vouchers.Count == 0)
                return;

            // Each of the six pairs filters on both VoucherKind (Payment or Receipt) and
            // VoucherType (Cash, Cheque or PDC) and sums LocalTotal, so a voucher matching none of
            // these pairs is counted nowhere.
            cashup.PaymentCashCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.Cash);
            cashup.PaymentCashTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.Cash).ToList().Sum(o => o.LocalTotal);
            cashup.PaymentChequeCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.Cheque);
            cashup.PaymentChequeTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.Cheque).ToList().Sum(o => o.LocalTotal);
            cashup.PaymentPDCCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.PDC);
            cashup.PaymentPDCTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment && o.VoucherType == VoucherVO.VoucherTypes.PDC).ToList().Sum(o => o.LocalTotal);
            cashup.ReceiptCashCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.Cash);
            cashup.ReceiptCashTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.Cash).ToList().Sum(o => o.LocalTotal);
            cashup.ReceiptChequeCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.Cheque);
            cashup.ReceiptChequeTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.Cheque).ToList().Sum(o => o.LocalTotal);
            cashup.ReceiptPDCCount = cashup.Vouchers.Count(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.PDC);
            cashup.ReceiptPDCTotal = cashup.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt && o.VoucherType == VoucherVO.VoucherTypes.PDC).ToList().Sum(o => o.LocalTotal);
        }


        /// <summary>
        /// Steps run in a fixed order: validation, the entry voucher, reloading and linking
        /// invoices and vouchers, the merge, per-field link updates and last the manufacturing
        /// invoice; the returned text is the merge's result.
        /// </summary>
        public async Task<String> Persist(CashUpVO cashUp, bool isZeroSpecialNumber)
        {
            // validate may also load the invoices of an already saved cash-up whose list is empty,
            // and the steps below then relink those invoices.
            await validate(cashUp);
            CashUpDAO daoCashup = new CashUpDAO();
            InvoiceDAO daoInvoice = new InvoiceDAO();

            // The entry voucher is persisted before the cash-up itself and its returned text is
            // discarded; it is skipped when AmountReceived and CashNetTotal are both zero.
            await EntryVoucherCashUp(cashUp);
            if (cashUp.Invoices != null && cashUp.Invoices.Count > 0)
            {
                // The in-memory invoices are replaced by copies loaded again by Id, in batches of
                // at most 2000, before they are linked.
                cashUp.Invoices = await FetchReturnInvoices(cashUp, cashUp.Invoices);

                // With isZeroSpecialNumber set, the most recently created invoice gets
                // SpecialNumber "0", written at once through UpdateAsync rather than by the merge,
                // and the list stays sorted newest first from here on.
                if (isZeroSpecialNumber && cashUp.Invoices.Count > 0)
                {
                    cashUp.Invoices = cashUp.Invoices.OrderByDescending(o => o.CreatedDate).ToList();
                    cashUp.Invoices[0].SpecialNumber = "0";
                    await daoCashup.UpdateAsync(cashUp.Invoices[0], "SpecialNumber", cashUp.Invoices[0].SpecialNumber);
                }

                // Setting CashUp and IsCashedUp here changes only the loaded objects;
                // updateCashUpInvoices writes the same fields to the store after the merge.
                foreach (InvoiceVO invoice in cashUp.Invoices)
                {
                    invoice.CashUp = cashUp;
                    invoice.IsCashedUp = true;
                }
            }
            if (cashUp.ReturnSaleInvoices != null && cashUp.ReturnSaleInvoices.Count > 0)
            {
                // Return invoices are linked through ReturnSaleCashUp rather than CashUp, which
                // keeps them apart from the sales list.
                cashUp.ReturnSaleInvoices = await FetchReturnInvoices(cashUp, cashUp.ReturnSaleInvoices);
                foreach (InvoiceVO invoice in cashUp.ReturnSaleInvoices)
                {
                    invoice.ReturnSaleCashUp = cashUp;
                    invoice.IsCashedUp = true;
                }
            }
            // An empty return list is replaced by null, so the merge and updateCashUpInvoices see
            // no return collection at all.
            if (cashUp.ReturnSaleInvoices != null && cashUp.ReturnSaleInvoices.Count == 0)
                cashUp.ReturnSaleInvoices = null;

            if (cashUp.Vouchers != null && cashUp.Vouchers.Count > 0)
            {
                VoucherDAO daoVoucher = new VoucherDAO();
                // Ids are split by kind before the list is cleared, so vouchers of any kind other
                // than Receipt or Payment are dropped from the cash-up at this point.
                var voucherReceiptIds = cashUp.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Receipt).Select(o => o.Id).ToList();
                var voucherPaymentIds = cashUp.Vouchers.Where(o => o.VoucherKind == VoucherVO.VoucherKinds.Payment).Select(o => o.Id).ToList();
                cashUp.Vouchers.Clear();

                if (voucherReceiptIds.Count > 0)
                {
                    // Up to 2090 receipt Ids are loaded in one call whose result replaces the
                    // cleared list; above that they are loaded in chunks of 2000 appended to the
                    // cleared list, so 4500 Ids become loads of 2000, 2000 and 500.
                    if (voucherReceiptIds.Count <= 2090)
                    {
                        cashUp.Vouchers = AsyncHelper.RunSync<IList<VoucherVO>>(async () => await daoVoucher.GetVouchersByAsync(voucherReceiptIds));
                    }
                    else
                    {
                        var idLimit = new List<Guid>();
                        while (voucherReceiptIds.Any())
                        {
                            idLimit = voucherReceiptIds.Take(2000).ToList();
                            voucherReceiptIds = voucherReceiptIds.Skip(2000).ToList();
                            cashUp.Vouchers.AddListBE(AsyncHelper.RunSync<IList<VoucherVO>>(async () => await daoVoucher.GetVouchersByAsync(idLimit)));

                        }
                    }
                }
                // Payment vouchers are loaded in a single call whatever their number, and any
                // voucher whose Id is already in the list is skipped so none appears twice.
                if (voucherPaymentIds.Count > 0)
                {
                    var vouchers = AsyncHelper.RunSync<IList<VoucherVO>>(async () => await daoVoucher.GetVouchersByAsync(voucherPaymentIds));
                    foreach (var voucher in vouchers)
                    {
                        if (!cashUp.Vouchers.Any(o => o.Id == voucher.Id))
                        {
                            cashUp.Vouchers.Add(voucher);
                        }
                    }
                }

                // Covers receipts and payments alike; as with the invoices, only the objects
                // change here and the merge carries the link to the store.
                foreach (VoucherVO voucher in cashUp.Vouchers)
                {
                    voucher.VoucherCashUp = cashUp;
                    voucher.IsCashedUp = true;
                }
            }
            // The merge comes after every link is set so the saved cash-up carries them, and its
            // result text is what Persist returns.
            var msg = await daoCashup.MergeAsync(cashUp);

            //update invoice IsCashedUp to True
            await updateCashUpInvoices(cashUp);
            // Runs last because it needs the saved cash-up, and on failure it deletes the cash-up
            // the merge just stored.
            await createManufacturingInvoice(cashUp);

            return msg;
        }

        /// <summary>
        /// Builds a paired purchase and sale manufacturing invoice from the cash-up's sold items
        /// whose item class has AutoManufacturing YES: the purchase side holds the finished items
        /// and the sale side their raw materials. It does nothing when the property's
        /// AutoManufacturing is NO, the invoice list is null, or no sold item qualifies.
        /// </summary>
        private async Task createManufacturingInvoice(CashUpVO cashUp)
        {
            if (cashUp.CashUpProperty.AutoManufacturing == CommonVO.ToggleOption.NO || cashUp.Invoices == null)
                return;

            var ids = cashUp.Invoices.Select(o => o.Id).ToList();
            var daoInvoice = new Data.DAO.Store.InvoiceDAO();
            var manufacturedItems1 = await daoInvoice.GetManufacturedItemsByInvoiceIdsAsync(ids);
            IList<ItemVO> manufacturedItems = new List<ItemVO>();

            foreach (var m in manufacturedItems1)
            {
                if (m.ItemClass.AutoManufacturing == CommonVO.ToggleOption.YES)
                    manufacturedItems.Add(m);
            }

            if (manufacturedItems.Count == 0) return;

            var manufacturingInvoiceBE = new Business.Store.Manufacturing.ManufacturingInvoiceBE();
            // A new manufacturing invoice is requested with null, and both its purchase and sale
            // item lists are emptied so that only the lines built here are saved.
            var manufacturingInvoice = await manufacturingInvoiceBE.GetNew_ManufacturingInvoice(null);

            manufacturingInvoice.PurchaseInvoice.InvoiceItems.Clear();
            manufacturingInvoice.SaleInvoice.InvoiceItems.Clear();

            var invoiceBE = new Business.Store.InvoiceBE();
            var daoStore = new Data.DAO.Store.StoreDAO();
            // Every line uses the main store; the purchase lines get it through
            // UpdateMainStoreAsync on the purchase invoice.
            var store = await daoStore.GetmainStore();
            var itemAttributeTaxable = new Data.VO.Store.ItemAttributeVO();
            // taxDefualt is never assigned, so every ApplyTaxLogic call below gets a null default
            // tax; isTaxable sits outside the loops and is only ever set to true, so once one raw
            // or finished item is taxable every later line is handled as taxable.
            TaxVO? taxDefualt = null;
            bool isTaxable = false;

            // Each list entry adds 1 to its item's quantity, so item A listed three times gives
            // quantity 3; every counted item has at least 1, which keeps the division by quantity
            // below away from zero.
            var purchaseItemQuantities = new Dictionary<Guid, decimal>();
            foreach (var m in manufacturedItems)
            {
                if (!purchaseItemQuantities.ContainsKey(m.Id))
                    purchaseItemQuantities[m.Id] = 0;
                purchaseItemQuantities[m.Id] += 1;
            }
            // Purchase rows are numbered from 1 in the order distinct items are first met, and
            // each sale line points back to its row through PurchaseItemRow.
            int purchaseItemSequence = 1;
            var saleItemsByItemAndRow = new Dictionary<string, InvoiceItemVO>();

            // Runs once per distinct item Id, taking the first entry of each group as the item.
            foreach (var groupedItem in manufacturedItems.GroupBy(i => i.Id).Select(g => g.First()))
            {
                var totalGrossRowItems = 0.0M;
                var quantity = purchaseItemQuantities[groupedItem.Id];

                //Purchase Item
                var purchaseInvoiceItem = new InvoiceItemVO();
                purchaseInvoiceItem.ItemSequence = purchaseItemSequence++;
                purchaseInvoiceItem.Store = await invoiceBE.UpdateMainStoreAsync(manufacturingInvoice.PurchaseInvoice, store);
                purchaseInvoiceItem.Item = groupedItem;
                // Takes the unit whose ConversionRate is exactly 1.0, so the counted quantity is
                // expressed in that unit.
                purchaseInvoiceItem.Unit = groupedItem.Units.FirstOrDefault(o => o.ConversionRate == 1.0M).Unit;
                purchaseInvoiceItem.Quantity = quantity;
                purchaseInvoiceItem.Invoice = manufacturingInvoice.PurchaseInvoice;

                //Sales Consumption Item - combine repeated consumed item always
                foreach (var ir in groupedItem.ItemRaws)
                {
                    // Raw lines are scaled by the finished quantity: a raw with Quantity 2 under
                    // an item sold 3 times gives a sale quantity of 6, and its Total is multiplied
                    // the same way for the cost.
                    var rowTotal = ir.Total * quantity;
                    totalGrossRowItems += rowTotal;

                    if (ir.Item.TaxKind == ItemVO.TaxKinds.Taxable)
                        isTaxable = true;

                    // The key pairs the raw item Id with the purchase row, so a raw listed twice
                    // under one finished item is merged into one sale line by adding quantities,
                    // while the same raw under another finished item gets its own line.
                    string key = $"{ir.Item.Id}_{purchaseInvoiceItem.ItemSequence}";
                    if (saleItemsByItemAndRow.ContainsKey(key))
                    {
                        saleItemsByItemAndRow[key].Quantity += (ir.Quantity * quantity);
                    }
                    else
                    {
                        // A new sale line keeps the raw entry's price, sequence, unit and note;
                        // only this first occurrence passes through ApplyTaxLogic, and later
                        // merges change its Quantity alone.
                        var saleInvoiceItem = new InvoiceItemVO
                        {
                            Invoice = manufacturingInvoice.SaleInvoice,
                            Item = ir.Item,
                            ItemPrice = ir.ItemPrice,
                            ItemSequence = ir.ItemSequence,
                            Quantity = ir.Quantity * quantity,
                            Unit = ir.Unit,
                            Store = store,
                            Note = ir.Note,
                            PurchaseItemRow = purchaseInvoiceItem.ItemSequence
                        };
                        saleInvoiceItem = invoiceBE.ApplyTaxLogic(saleInvoiceItem, saleInvoiceItem.Item, taxDefualt, isTaxable);
                        saleItemsByItemAndRow[key] = saleInvoiceItem;
                        manufacturingInvoice.SaleInvoice.InvoiceItems.Add(saleInvoiceItem);
                    }
                }

                // The finished item's price is its raw cost per unit: raw totals 4 and 6 with
                // quantity 3 give row totals 12 and 18, and 30 / 3 = 10.
                purchaseInvoiceItem.ItemPrice = totalGrossRowItems / quantity;

                if (groupedItem.TaxKind == ItemVO.TaxKinds.Taxable)
                    isTaxable = true;

                // Tax logic runs after the price is set, using isTaxable as it stands after this
                // item's raws and the item itself.
                purchaseInvoiceItem = invoiceBE.ApplyTaxLogic(purchaseInvoiceItem, purchaseInvoiceItem.Item, taxDefualt, isTaxable);
                manufacturingInvoice.PurchaseInvoice.InvoiceItems.Add(purchaseInvoiceItem);
            }

            try
            {
                // When the saved invoice still has an empty Id, AuditableListener.entityId is
                // taken instead, and that Id is written to the cash-up's ManufacturingInvoice.Id
                // column by a direct update, because the cash-up was already merged.
                await manufacturingInvoiceBE.Persist(manufacturingInvoice);
 
                cashUp.ManufacturingInvoice = manufacturingInvoice;
                if(cashUp.ManufacturingInvoice.Id == Guid.Empty)
                    cashUp.ManufacturingInvoice.Id = AuditableListener.entityId;

                await daoInvoice.UpdateAsync(cashUp, "ManufacturingInvoice.Id", cashUp.ManufacturingInvoice.Id);
            }
            catch (Exception ex)
            {

                // Any failure here removes the cash-up that was just saved, so a cash-up is never
                // kept without its manufacturing invoice, and the error goes on to the caller.
                await Delete(cashUp);
                throw;
            }
        }

        private async Task updateCashUpInvoices(CashUpVO cashUp)
        {
            // The links written below point at this Id, so an Id still empty after the merge is
            // filled from AuditableListener.entityId first.
            if (cashUp.Id == Guid.Empty)
                cashUp.Id = AuditableListener.entityId;

            InvoiceDAO daoInvoice = new InvoiceDAO();

            if (cashUp.Invoices != null)
            {
                foreach (InvoiceVO invoice in cashUp.Invoices)
                {
                    // Each invoice costs two separate field updates, the link and then IsCashedUp,
                    // so n invoices make 2n calls.
                    await daoInvoice.UpdateAsync(invoice, "CashUp", cashUp);
                    await daoInvoice.UpdateAsync(invoice, "IsCashedUp", invoice.IsCashedUp);
                }
            }

            if (cashUp.ReturnSaleInvoices != null)
            {
                foreach (InvoiceVO invoice in cashUp.ReturnSaleInvoices)
                {
                    // Return invoices are linked through their own ReturnSaleCashUp field, which
                    // Delete releases, so they are never read back as the cash-up's sales.
                    await daoInvoice.UpdateAsync(invoice, "ReturnSaleCashUp", cashUp);
                    await daoInvoice.UpdateAsync(invoice, "IsCashedUp", invoice.IsCashedUp);
                }
            }
        }

        /// <summary>
        /// Loads the given invoices again by Id in slices of at most 2000 and returns the loaded
        /// copies in slice order; an empty source sets indexCount to 0 and returns an empty list.
        /// For 4500 Ids the slices start at 0, 2000 and 4000, the last of size 500, after which
        /// indexCount becomes 0 and the loop ends.
        /// </summary>
        private async Task<IList<InvoiceVO>> FetchReturnInvoices(CashUpVO cashUp, IList<InvoiceVO> sourceInvoices)
        {
            var invoiceIds = sourceInvoices.Select(o => o.Id).ToList();
            InvoiceDAO daoInvoice = new InvoiceDAO();
            int startIndex = 0;
            int indexCount = invoiceIds.Count;
            if (invoiceIds.Count > 2000)
                indexCount = 2000;

            IList<InvoiceVO> invoices = new List<InvoiceVO>();
            // The loop ends once indexCount reaches 0, that is when startIndex equals the Id
            // count; the >= test holds before that because indexCount is never larger than the Ids
            // left.
            while (invoiceIds.Count >= indexCount && indexCount != 0)
            {
                var idLimit = invoiceIds.GetRange(startIndex, indexCount).ToList();
                IList<InvoiceVO> invoicesResult = await daoInvoice.GetInvoicesBy(idLimit);
                invoices.AddListBE(invoicesResult);
                startIndex = startIndex + indexCount;
                indexCount = Math.Min(2000, invoiceIds.Count - startIndex);
            }
            return invoices;
        }

        /// <summary>
        /// validate
        /// </summary>
        /// <param name="cashUp"></param>
        /// <exception cref="BEException"></exception>
        private async Task validate(CashUpVO cashUp)
        {
            // A positive CashNetTotal with nothing received throws NoAmountReceived with the
            // cash-up number, whereas a partial amount such as 10 received against 50 passes here
            // and is booked later as a shortage.
            if (cashUp.CashNetTotal > 0 && cashUp.AmountReceived == 0)
            {
                throw new BEException(cashUp.Number.ToString(), BEException.MessageNumber.NoAmountReceived);
            }

            // A negative CashNetTotal is rejected, with its value rounded to two places in the
            // message.
            if (cashUp.CashNetTotal < 0)
            {
                throw new BEException("Cash Net Total is : "
                    + Math.Round(cashUp.CashNetTotal, 2), BEException.MessageNumber.MustBeGreaterThanZero);
            }

            // For a saved cash-up whose invoice list is null or empty, its invoices are loaded
            // from the store so Persist relinks them and the check below does not fail.
            if (cashUp.Id != Guid.Empty)
            {
                if (cashUp.Invoices == null || cashUp.Invoices.Count == 0)
                {
                    cashUp.Invoices = await new InvoiceDAO().GetInvoicesBy(cashUp, true);
                }
            }

            // At least one of sales, returns or vouchers must be non-empty, otherwise FieldIsNull
            // is thrown.
            if (cashUp.Invoices == null || cashUp.Invoices.Count == 0)
            {
                if (cashUp.ReturnSaleInvoices == null || cashUp.ReturnSaleInvoices.Count == 0)
                {
                    if (cashUp.Vouchers == null || cashUp.Vouchers.Count == 0)
                    {
                        throw new BEException("Invoices and Vouchers ",
                             BEException.MessageNumber.FieldIsNull);
                    }
                }
            }
        }

        /// <summary>
        /// Cash Up Entry the voucher according to the Cashier Property
        /// usually zero the difference between the  CashNetTotal and the AmountReceived
        /// between the difference the Cashier Shortage or Surplus as per AccountPropertyVO
        /// For Supervisor Cash Up will be easily entered because there is not differences or acounts needed
        /// CashSale and Cash Customer, the supervisor must do the cashing up of the cashier first 
        /// then the details will be ignored from his voucher
        /// </summary>
        /// <param name="cashUp"></param>
        private async Task<String> EntryVoucherCashUp(CashUpVO cashUp)
        {
            // Nothing is posted when both amounts are zero, and the returned text is not used by
            // Persist.
            if (cashUp.AmountReceived == 0 && cashUp.CashNetTotal == 0)
                return "No Voucher, cashUp.CashNetTotal is zero";

            VoucherPropertiesDAO daoVoucherProperty = new VoucherPropertiesDAO();
            VoucherPropertiesVO voucherProperty = new VoucherPropertiesVO();
            VoucherDAO daoVoucher = new VoucherDAO();
            VoucherBE beVoucher = new VoucherBE();

            // A cash-up without a saved voucher gets a new EntryVoucherCashUp voucher built from
            // the default voucher property; an existing voucher is unposted and its lines
            // replaced, so saving again rebuilds the entry instead of adding to it.
            if (cashUp.Voucher == null || cashUp.Voucher.Id == Guid.Empty)
            {
                voucherProperty = await daoVoucherProperty.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucherCashUp);
                cashUp.Voucher = await beVoucher.GetNewVoucher(VoucherVO.VoucherKinds.EntryVoucherCashUp, voucherProperty);

                cashUp.Voucher.VoucherProperty = voucherProperty;
                cashUp.Voucher.Currency = voucherProperty.Currency;
                cashUp.Voucher.MovementType = MovementTypes.EntryVoucherCashUp;
                cashUp.Voucher.VoucherKind = VoucherVO.VoucherKinds.EntryVoucherCashUp;
                cashUp.Voucher.CashUp = cashUp;
            }
            else
            {
                await beVoucher.voucherUnpost(cashUp.Voucher);
                cashUp.Voucher.VoucherItems = new List<VoucherItemVO>();
            }

            cashUp.Voucher.Branch = cashUp.Branch;
            cashUp.Voucher.Note += $" >> {cashUp.CashUpTo}";
            VoucherItemVO vItem;
            #region Cash Treatment
            // The cash account is debited with AmountReceived and the cashier's CashSale account
            // is credited with InvoicesCashTotal.
            vItem = new VoucherItemVO();
            vItem.Account = cashUp.AccountCash;
            vItem.InputDebit = cashUp.AmountReceived;
            vItem.Note += $" >> {cashUp.CashUpTo}";
            cashUp.Voucher.VoucherItems.Add(vItem);

            vItem = new VoucherItemVO();
            vItem.Account = cashUp.Cashier.CashSale;
            // Cash Sale is considered the credit
            vItem.InputCredit = cashUp.InvoicesCashTotal;
            vItem.Note += $" >> {cashUp.CashUpTo}";
            cashUp.Voucher.VoucherItems.Add(vItem);

            //This Entry to Cashbox
            if (cashUp.ReceiptCashTotal > 0)
            {
                // Cash receipts are credited to the current user's receipt cash box when it is
                // set, else to the property's; cash payments below follow the same choice but are
                // debited, and zero totals add no line.
                vItem = new VoucherItemVO();
                if (AppBaseEntity.Instance.UserCurrentStatic!.AccountReceiptCashBox != null)
                    vItem.Account = AppBaseEntity.Instance.UserCurrentStatic.AccountReceiptCashBox;
                else
                    vItem.Account = cashUp.CashUpProperty.AccountReceiptCashBox;

                vItem.InputCredit = cashUp.ReceiptCashTotal;
                vItem.Note += $" >> {cashUp.CashUpTo}";
                cashUp.Voucher.VoucherItems.Add(vItem);
            }

            if (cashUp.PaymentCashTotal > 0)
            {
                vItem = new VoucherItemVO();
                if (AppBaseEntity.Instance.UserCurrentStatic!.AccountPaymentCashBox != null)
                    vItem.Account = AppBaseEntity.Instance.UserCurrentStatic.AccountPaymentCashBox;
                else
                    vItem.Account = cashUp.CashUpProperty.AccountPaymentCashBox;

                vItem.InputDebit = cashUp.PaymentCashTotal;
                vItem.Note += $" >> {cashUp.CashUpTo}";
                cashUp.Voucher.VoucherItems.Add(vItem);
            }

            //add shortage or surplus for cashier
            if (cashUp.AmountReceived < cashUp.CashNetTotal)
            {
                // When less is received than CashNetTotal, for example 90 against 100,
                // AmountShortage is debited to the cashier's own CashShortage account rather than
                // the cash-up's AccountShortage, with a note naming the cashier.
                vItem = new VoucherItemVO();
                vItem.Account = cashUp.Cashier.CashShortage;
                vItem.InputDebit = cashUp.AmountShortage;
                vItem.Note = "Cashier " + cashUp.Cashier.Name + " was short of : " + decimal.Round(cashUp.AmountShortage, 2) + $" >> {cashUp.CashUpTo}";

                cashUp.Voucher.VoucherItems.Add(vItem);
            }
            else if (cashUp.AmountReceived > cashUp.CashNetTotal)
            {
                // When more is received, AmountSurplus is credited to the cash-up's
                // AccountSurplus; equal amounts add neither line.
                vItem = new VoucherItemVO();
                vItem.Account = cashUp.AccountSurplus;
                vItem.InputCredit = cashUp.AmountSurplus;
                vItem.Note = "Cashier " + cashUp.Cashier.Name + " was Surplus of : " + decimal.Round(cashUp.AmountSurplus, 2) + $" >> {cashUp.CashUpTo}";
                cashUp.Voucher.VoucherItems.Add(vItem);
            }

            #endregion
            #region Sale Return
            if (cashUp.ReturnCashTotal > 0)
            {
                // Cash returns are debited to the property's SaleReturnCashBox, with a note giving
                // ReturnCashCount.
                vItem = new VoucherItemVO();
                vItem.Account = cashUp.CashUpProperty.SaleReturnCashBox;
                vItem.InputDebit = cashUp.ReturnCashTotal;
                vItem.Note = $"Return Cash Count {cashUp.ReturnCashCount} ";
                cashUp.Voucher.VoucherItems.Add(vItem);
            }
            #endregion
            decimal? totalCr = cashUp.Voucher.VoucherItems.Sum(o => o.InputCredit);
            decimal? totalDr = cashUp.Voucher.VoucherItems.Sum(o => o.InputDebit);

            return await beVoucher.PersistVoucher(cashUp.Voucher);
        }

        /// <summary>
        /// Delete the CashUp and release all Links and the voucher inside with invoices
        /// </summary>
        /// <param name="cashUp"></param>
        /// <returns></returns>
        public async Task<String> Delete(CashUpVO cashUp)
        {
            CashUpDAO daoCashup = new CashUpDAO();
            // Only the argument's Id is used: the cash-up is read again from the store and every
            // link is found by query, so unsaved changes on the passed object play no part.
            cashUp = await daoCashup.GetCashupBy(cashUp.Id);
            // isMerge turns true whenever any of the three queries returns a list, even an empty
            // one.
            bool isMerge = false;
            cashUp.Vouchers = await new VoucherDAO().GetVouchersBy(cashUp);
            if (cashUp.Vouchers != null)
            {
                foreach (VoucherVO voucher in cashUp.Vouchers)
                {
                    // Each voucher is released by two direct field updates, VoucherCashUp to null
                    // and IsCashedUp to false.
                    voucher.VoucherCashUp = null;
                    voucher.IsCashedUp = false;
                    await daoCashup.UpdateAsync(voucher, "VoucherCashUp", voucher.VoucherCashUp);
                    await daoCashup.UpdateAsync(voucher, "IsCashedUp", voucher.IsCashedUp);
                }
                isMerge = true;
            }
            // Sale invoices are found with the same query validate uses and released the same way.
            cashUp.Invoices = await new InvoiceDAO().GetInvoicesBy(cashUp, true);
            if (cashUp.Invoices != null)
            {
                foreach (InvoiceVO invoice in cashUp.Invoices)
                {
                    invoice.CashUp = null;
                    invoice.IsCashedUp = false;
                    await daoCashup.UpdateAsync(invoice, "IsCashedUp", invoice.IsCashedUp);
                    await daoCashup.UpdateAsync(invoice, "CashUp", invoice.CashUp);
                }
                isMerge = true;
            }

            // Return invoices are found by a separate query on their ReturnSaleCashUp link.
            cashUp.ReturnSaleInvoices = await new InvoiceDAO().GetReturnInvoicesBy(cashUp);
            if (cashUp.ReturnSaleInvoices != null)
            {
                foreach (InvoiceVO invoice in cashUp.ReturnSaleInvoices)
                {
                    invoice.ReturnSaleCashUp = null;
                    invoice.IsCashedUp = false;
                    await daoCashup.UpdateAsync(invoice, "ReturnSaleCashUp", invoice.ReturnSaleCashUp);
                    await daoCashup.UpdateAsync(invoice, "IsCashedUp", invoice.IsCashedUp);
                }
                isMerge = true;
            }

            if (isMerge)
            {
                // After the merge the session is cleared and the cash-up read again, so the steps
                // below work on a freshly loaded copy rather than the one just merged.
                msg = (await daoCashup.MergeAsync(cashUp)); // eq SaveOrUpdate
                RepositoryBase.SessionClear();

                cashUp = await daoCashup.GetCashupBy(cashUp.Id);
            }

            //Delete Manufacturing Invoice also
            if (cashUp.ManufacturingInvoice != null && cashUp.ManufacturingInvoice.Id != Guid.Empty)
            {
                // The cash-up's ManufacturingInvoice.Id column is cleared before the manufacturing
                // invoice is deleted, so the cash-up no longer refers to it; a link whose invoice
                // cannot be found is left as it is.
                var daoManufacturingInvoice = new ManufacturingInvoiceDAO();
                var manufacturingInvoice = await daoManufacturingInvoice.GetManufacturingInvoiceBy(cashUp.ManufacturingInvoice.Id);
                if (manufacturingInvoice != null)
                {
                    await daoManufacturingInvoice.UpdateAsync(cashUp, "ManufacturingInvoice.Id", null);
                    var manufacturingInvoiceBE = new ManufacturingInvoiceBE();
                    await manufacturingInvoiceBE.Delete(manufacturingInvoice);
                    cashUp.ManufacturingInvoice = null;
                }
            }

            // The entry voucher goes to the recycle bin (its posting undone) and lets go of the
            // cash-up, whose row it would otherwise keep from being deleted.
            if (cashUp.Voucher != null)
            {
                await new VoucherBE().RemoveToRecycle(cashUp.Voucher);
                await daoCashup.UpdateAsync(cashUp.Voucher, "CashUp", null);
            }

            // The row is deleted last, after every link to it has been released, and the delete's
            // result text is returned.
            msg = await daoCashup.DeleteAsync(cashUp); //Eq Delete
            return msg;
        }

        /// <summary>
        /// Turns the DAO's raw rows into light CashUpVO objects for listing: cashier, supervisor,
        /// branch and representative get names only, and the property gets only its Id.
        /// </summary>
        public async Task<IList<CashUpVO>> GetCashupBy(DateTime from, DateTime to, int fromCode, int toCode, String note, IList<Guid> userIds, BranchVO branch)
        {
            CashUpDAO dao = new CashUpDAO();
            IList result = await dao.GetCashupBy(from, to, fromCode, toCode, note, userIds, branch);

            IList<CashUpVO> lstCashup = new List<CashUpVO>();
            Int32 index = 0;
            // Each row is read by position, so the order here must match the DAO query column for
            // column: 36 columns, from Id at 0 to the property Id at 35.
            foreach (object[] row in result)
            {
                index = 0;
                CashUpVO cashup = new CashUpVO();
                cashup.Id = (Guid)row[index++];
                cashup.Number = Convert.ToInt32(row[index++]);
                cashup.Cashier = new UserVO();
                {
                    cashup.Cashier.LocalName = Convert.ToString(row[index++]);
                    cashup.Cashier.EnglishName = Convert.ToString(row[index++]);
                }
                cashup.CashUpTo = Convert.ToDateTime(row[index++]);
                cashup.CashUpFrom = Convert.ToDateTime(row[index++]);

                cashup.CashNetTotal = Convert.ToDecimal(row[index++]);
                cashup.AmountReceived = Convert.ToDecimal(row[index++]);
                cashup.AmountShortage = Convert.ToDecimal(row[index++]);
                cashup.AmountSurplus = Convert.ToDecimal(row[index++]);

                cashup.CashTotal = Convert.ToDecimal(row[index++]);
                cashup.ReceiptCashTotal = Convert.ToDecimal(row[index++]);
                cashup.PaymentCashTotal = Convert.ToDecimal(row[index++]);
                cashup.ReturnCashTotal = Convert.ToDecimal(row[index++]);
                cashup.ReturnCashCount = Convert.ToInt32(row[index++]);
                cashup.ReturnCreditTotal = Convert.ToDecimal(row[index++]);
                cashup.ReturnCreditCount = Convert.ToInt32(row[index++]);
                cashup.ReturnOrderTotal = Convert.ToDecimal(row[index++]);
                cashup.ReturnOrderCount = Convert.ToInt32(row[index++]);
                cashup.ReturnWithoutVoucherCount = Convert.ToInt32(row[index++]);
                cashup.ReturnWithoutVoucherTotal = Convert.ToDecimal(row[index++]);

                cashup.CardInvoiceCount = Convert.ToInt32(row[index++]);
                cashup.CardTotal = Convert.ToDecimal(row[index++]);
                cashup.MultiInvoiceCount = Convert.ToInt32(row[index++]);
                cashup.MultiCashTotal = Convert.ToDecimal(row[index++]);
                cashup.MultiCardTotal = Convert.ToDecimal(row[index++]);
                cashup.CreditTotal = Convert.ToDecimal(row[index++]);
                cashup.SalesTotal = Convert.ToDecimal(row[index++]);
                cashup.SalesDiscount = Convert.ToDecimal(row[index++]);

                cashup.Supervisor = new UserVO();
                {
                    cashup.Supervisor.LocalName = Convert.ToString(row[index++]);
                    cashup.Supervisor.EnglishName = Convert.ToString(row[index++]);
                }
                // Branch and representative each take two columns, local then English name; a null
                // local name skips both columns and leaves the reference null, moving index from
                // 31 to 33 for the branch.
                if (row[index] != null)
                {
                    cashup.Branch = new BranchVO();
                    cashup.Branch.LocalName = Convert.ToString(row[index++]);
                    cashup.Branch.EnglishName = Convert.ToString(row[index++]);
                }
                else
                    index += 2;

                if (row[index] != null)
                {
                    cashup.Representative = new RepresentativeVO();
                    cashup.Representative.LocalName = Convert.ToString(row[index++]);
                    cashup.Representative.EnglishName = Convert.ToString(row[index++]);
                }
                else
                    index += 2;

                cashup.CashUpProperty = new CashUpPropertyVO();

                // The property Id is the last column and is unboxed directly into a Guid, so it
                // must be non-null.
                cashup.CashUpProperty.Id = (Guid)row[index++];
                lstCashup.Add(cashup);
            }
            return lstCashup;
        }

        /// <summary>
        /// fill a new CashUp object for Property
        /// </summary>
        /// <param name="cashUpProperty"></param>
        /// <returns></returns>
        public async Task<CashUpVO> GetNewCashUp(CashUpPropertyVO cashUpProperty)
        {
            // A null property falls back to the default cash-up property; the new object copies
            // its accounts and cashier, ends at the current time and takes the current user as
            // supervisor.
            CashUpVO cashUp = new CashUpVO();
            if (cashUpProperty == null)
                cashUpProperty = await new CashUpPropertyDAO().GetDefaultCashupProperty();

            cashUp.CashUpProperty = cashUpProperty;
            cashUp.Number = await dao.getLastNumber(cashUpProperty.Id);

            cashUp.CashUpTo = DateTime.Now;
            cashUp.AccountCash = cashUpProperty.AccountCash;
            cashUp.AccountShortage = cashUpProperty.AccountShortage;
            cashUp.AccountSurplus = cashUpProperty.AccountSurplus;
            // Branch comes from the property, or from the current user's branch when the property
            // has none.
            cashUp.Branch = cashUpProperty.Branch ?? AppBaseEntity.Instance.UserCurrentStatic!.Branch;
            cashUp.Supervisor = AppBaseEntity.Instance.UserCurrentStatic;
            cashUp.Cashier = cashUpProperty.Cashier;

            return cashUp;
        }

        /// <summary>
        /// Fetch Invoices and vouchers (this function is called for a newly created CashUp Object)
        /// other has no essence here to be performed here
        /// </summary>
        /// <param name="cashUp"></param>
        public async Task CashUpFor(CashUpVO cashUp)
        {
            // Only unsaved cash-ups with a cashier are filled, so a saved one keeps its stored
            // lists; the window ends at the object's own CashUpTo, and branch and representative
            // come from the object rather than from arguments as in the other overload.
            if (cashUp.Id != Guid.Empty || cashUp.Cashier == null)
                return;

            CashUpDAO daoCashup = new CashUpDAO();
            InvoiceDAO daoInvoice = new InvoiceDAO();
            VoucherDAO daoVoucher = new VoucherDAO();

            // The same on-hold check as in the other overload stops the fill before any sale
            // invoice is loaded.
            if (cashUp.CashUpProperty.ShowInvoices)
            {
                IList lstInvoicesOnHold = await daoInvoice.IsAnyInvoiceOnHold(cashUp.Cashier, false, cashUp.CashUpProperty.CashUpToDateTime, cashUp.CashUpTo, cashUp.Branch, cashUp.Representative);
                if (lstInvoicesOnHold.Count > 0)
                {
                    StringBuilder strB = new StringBuilder();
                    for (int i = 0; i < lstInvoicesOnHold.Count; i++)
                    {
                        strB.Append(lstInvoicesOnHold[i].ToString());
                        strB.Append(" , ");
                    }
                    throw new BEException($"{strB} Invoices are On Hold", BEException.MessageNumber.IsOnHold);
                }
                cashUp.Invoices = await daoInvoice.GetInvoicesByCashier(cashUp.Cashier, false, cashUp.CashUpProperty.CashUpToDateTime, cashUp.CashUpTo, cashUp.Branch, InvoiceVO.Kinds.Sale, true, cashUp.Representative);
            }


            if (cashUp.CashUpProperty.ShowSaleReturn)
                cashUp.ReturnSaleInvoices = await daoInvoice.GetInvoicesByCashier(cashUp.Cashier, false, cashUp.CashUpProperty.CashUpToDateTime, cashUp.CashUpTo, cashUp.Branch, InvoiceVO.Kinds.ReturnSale, false, cashUp.Representative);

            if (cashUp.CashUpProperty.ShowPaymentVouchers || cashUp.CashUpProperty.ShowReceiptVouchers)
            {
                cashUp.Vouchers = await daoVoucher.GetVouchersByCashier(cashUp.Cashier, false, cashUp.CashUpProperty.ShowPaymentVouchers, cashUp.CashUpProperty.ShowReceiptVouchers, cashUp.CashUpProperty.CashUpToDateTime, cashUp.CashUpTo, cashUp.Branch, cashUp.Representative);
                bindVouchers(ref cashUp);
            }

            // Totals are derived exactly as in the other overload, and CashUpFrom again becomes
            // the earliest InvoiceDate.
            if (cashUp.Invoices != null)
            {
                cashUp.CashInvoiceCount = cashUp.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.Cash);
                cashUp.CashTotal = cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.Cash).Sum(o => o.CashPaid);
                cashUp.CardInvoiceCount = cashUp.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.CreditCard);
                cashUp.CardTotal = cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.CreditCard).Sum(o => o.AmountCardPaid);
                cashUp.MultiInvoiceCount = cashUp.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment);
                cashUp.MultiCashTotal = cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.CustomerCashTaken);
                cashUp.MultiCardTotal = cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.AmountCardPaid);
                cashUp.CreditTotal = cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.MultiPayment).Sum(o => o.AmountCreditPaid);
                cashUp.CreditInvoiceCount = cashUp.Invoices.Count(o => o.Type == InvoiceVO.InvoiceTypes.Credit);
                cashUp.CreditTotal = cashUp.CreditTotal + cashUp.Invoices.Where(o => o.Type == InvoiceVO.InvoiceTypes.Credit).Sum(o => o.InvoiceTotalNet);
                // Total Sales excl returns
                cashUp.SalesTotal = cashUp.Invoices.Sum(o => o.InvoiceTotalNet);
                cashUp.SalesDiscount = cashUp.Invoices.Sum(o => o.DiscountedMoney);

                if (cashUp.Invoices.Count > 0)
                    cashUp.CashUpFrom = cashUp.Invoices.OrderBy(o => o.InvoiceDate).FirstOrDefault()!.InvoiceDate;
            }

            if (cashUp.ReturnSaleInvoices != null)
            {
                var count = cashUp.ReturnSaleInvoices.Count;
            }

            // The accounts are copied again from the property, overwriting any set on the object
            // since GetNewCashUp.
            cashUp.AccountCash = cashUp.CashUpProperty.AccountCash;
            cashUp.AccountShortage = cashUp.CashUpProperty.AccountShortage;
            cashUp.AccountSurplus = cashUp.CashUpProperty.AccountSurplus;
        }

        public async Task<Guid> GetFirst(CashUpPropertyVO cashUpProperty)
        {
            // Navigation is limited to cash-ups of the same property and ordered by Number, with
            // the property Id placed in the filter text as a quoted string.
            var whereProperty = $"entity.CashUpProperty.Id = '{cashUpProperty.Id}'";

            CashUpDAO daoCashup = new CashUpDAO();
            Guid InvoiceId = await daoCashup.GetFirst<CashUpVO>(whereProperty, "", "Number");

            return InvoiceId;
        }
        public async Task<Guid> GetPrevious(CashUpPropertyVO cashUpProperty, CashUpVO cashUp)
        {
            var whereProperty = $"entity.CashUpProperty.Id = '{cashUpProperty.Id}'";

            CashUpDAO daoCashup = new CashUpDAO();
            // The previous cash-up is found relative to the given cash-up's Number within the same
            // property, and its Id is returned.
            Guid InvoiceId = await daoCashup.GetPrevious<CashUpVO>(cashUp.Number, whereProperty, "", "Number");

            return InvoiceId;
        }
        public async Task<Guid> GetNext(CashUpPropertyVO cashUpProperty, CashUpVO cashUp)
        {
            var whereProperty = $"entity.CashUpProperty.Id = '{cashUpProperty.Id}'";

            CashUpDAO daoCashup = new CashUpDAO();
            // The next cash-up is found relative to the given Number under the same per-property
            // filter, and its Id is returned.
            Guid InvoiceId = await daoCashup.GetNext<CashUpVO>(cashUp.Number, whereProperty, "", "Number");

            return InvoiceId;
        }
        public async Task<Guid> GetLast(CashUpPropertyVO cashUpProperty)
        {
            var whereProperty = $"entity.CashUpProperty.Id = '{cashUpProperty.Id}'";

            CashUpDAO daoCashup = new CashUpDAO();
            // Uses the same per-property filter and Number ordering as GetFirst, from the other
            // end.
            Guid InvoiceId = await daoCashup.GetLast<CashUpVO>(whereProperty, "", "Number");

            return InvoiceId;
        }
    }
}
