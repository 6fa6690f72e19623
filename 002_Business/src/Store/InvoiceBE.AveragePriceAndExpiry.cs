/*
 * Keeps each item's moving average cost and its expiry-date batch records in step with invoices.
 * averagePriceCalc (posting) and averagePrice_UnpostCalc (unposting) first ask
 * performAveragePriceCalc whether the invoice kind affects cost. They then handle each distinct
 * item once: they blend the prior stock value with the invoice rows for that item, clamp a
 * negative result to zero and copy the price onto every row of that item. ItemExpiryDate records
 * incoming batch quantities, or spreads an outgoing quantity over chosen batches and raises their
 * QuantitySold; ItemExpiryDateOutUnpost undoes those increments from the stored invoice.
 * setFollowUp numbers new follow-ups in sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        /// <summary>
        /// Both dictionaries are keyed by item id. A missing balance reads as 0, because
        /// FirstOrDefault on a dictionary yields a default pair whose Value is 0. A missing old
        /// average makes First throw InvalidOperationException.
        /// </summary>
        private async Task averagePriceCalc(Data.VO.Store.InvoiceVO invoice, Dictionary<Guid, decimal> oldBalanceItems, Dictionary<Guid, decimal> oldAveragePrices)
        {

            if (!await performAveragePriceCalc(invoice))
            {
                return;
            }

            IList<Guid> itemIds = new List<Guid>();
            foreach (var invoiceItem in invoice.InvoiceItems)
            {
                if (itemIds.Contains(invoiceItem.Item.Id))
                {
                    continue;
                }

                itemIds.Add(invoiceItem.Item.Id);
                var itemOldBalance = oldBalanceItems.Where(o => o.Key == invoiceItem.Item.Id).FirstOrDefault().Value;
                // Removes this item's main quantity on the linked goods receipt notes from the old
                // balance; getGRNInvoiceMainQuantity gives 0 once the invoice has an Id.
                decimal GRNBalace = getGRNInvoiceMainQuantity(invoice, invoiceItem.Item);
                itemOldBalance -= GRNBalace;
                // With no remaining prior stock, the average is just this invoice's value per main
                // unit, e.g. rows totalling 300 for 20 units give 15. A zero summed MainQuantity
                // throws DivideByZeroException for decimal.
                if (itemOldBalance <= 0)
                {
                    invoiceItem.Item.AveragePrice = invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.TotalForAveragePrice) / invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.MainQuantity);
                }
                else
                {
                    var oldItemAveragePrice = oldAveragePrices.Where(o => o.Key == invoiceItem.Item.Id).First().Value;
                    var oldValue = 0m;
                    // For a posted invoice being edited, the prior value is rebuilt as the old
                    // average in the old currency, times the old balance plus this invoice's
                    // balance before the edit, minus this invoice's value before the edit.
                    if (invoice.IsPost && invoice.Id != Guid.Empty) // Edit
                    {
                        var oldValueAndBalance111 = await _dao.GetItemValueAndBalanceBeforeEdit(invoiceItem);
                        var currentValue_BeforeEdit = oldValueAndBalance111.Item1;
                        var currentBalance_BeforeEdit = oldValueAndBalance111.Item2 - GRNBalace;
                        var oldCurrencyEquivalent = await _dao.GetOldInvoiceCurrencyEquivalent(invoice.Id);
                        oldValue = (((oldItemAveragePrice / oldCurrencyEquivalent) * (itemOldBalance + currentBalance_BeforeEdit)) - currentValue_BeforeEdit);
                        // When that rebuilt value is not positive, the item is skipped entirely:
                        // no new average, no copy to sibling rows and no
                        // setLastEntryPricefor_AveragePrice_GRN call.
                        if (oldValue <= 0)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // New invoice: prior stock value is the old average expressed in invoice
                        // currency times the old balance, e.g. average 10 with CurrencyEquivalent
                        // 2 and balance 50 gives 5 × 50 = 250.
                        oldValue = (oldItemAveragePrice / invoice.CurrencyEquivalent) * itemOldBalance;
                    }
                    var newValue = invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.TotalForAveragePrice);
                    var newBalance = invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.MainQuantity);
                    // Weighted average in invoice currency, e.g. (250 + 300) / (50 + 20) ≈ 7.857.
                    invoiceItem.Item.AveragePrice = (oldValue + newValue) / (itemOldBalance + newBalance);
                }
                if (invoiceItem.Item.AveragePrice < 0)
                {
                    invoiceItem.Item.AveragePrice = 0;
                }

                // The prior average was divided by CurrencyEquivalent, so multiplying here puts
                // the result back in base currency, e.g. 7.857 × 2 ≈ 15.71.
                invoiceItem.Item.AveragePrice = invoiceItem.Item.AveragePrice * invoice.CurrencyEquivalent;
                invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id)
                    .ToList()
                    .ForEach(o => o.Item.AveragePrice = invoiceItem.Item.AveragePrice);

                // Runs once per distinct item, after the item's final average is set.
                await setLastEntryPricefor_AveragePrice_GRN(invoice, invoiceItem.Item);


            }//end foreach
        }

        /// <summary>
        /// Returns 0 for an invoice that already has an Id or has no linked goods receipt notes.
        /// Otherwise it sums MainQuantity from the first row matching the item in each note.
        /// </summary>
        private decimal getGRNInvoiceMainQuantity(Data.VO.Store.InvoiceVO invoice, Data.VO.Store.ItemVO item)
        {
            if (invoice.Id != Guid.Empty)
            {
                return 0;
            }

            decimal itemGRNMainQuantity = 0;
            if (invoice.GoodsReceiptNote != null)
            {
                foreach (var grnInvoice in invoice.GoodsReceiptNote)
                {
                    var invoiceItem = grnInvoice.InvoiceItems.FirstOrDefault(o => o.Item.Id == item.Id);
                    if (invoiceItem != null)
                    {
                        itemGRNMainQuantity += invoiceItem.MainQuantity;
                    }
                }
            }

            return itemGRNMainQuantity;
        }

        /// <summary>
        /// Purchase invoices return true when no goods receipt notes are linked or at least one
        /// lacks a Voucher. They return false when every linked note has a Voucher. A goods receipt
        /// note returns true only when its property both creates a delivery entry and has a
        /// temporary delivery account. Every other kind returns false.
        /// </summary>
        private async Task<bool> performAveragePriceCalc(Data.VO.Store.InvoiceVO invoice)
        {
            if (invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase ||
                    invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase)
            {
                if (invoice.GoodsReceiptNote == null || invoice.GoodsReceiptNote.Count == 0)
                {
                    return true;
                }
                //حالة شاذة، المستخدم أنشأ فاتورة شراء، عليها جملة بضائع مستلمة معتمدة
                //في هذه الحالة يجب أن لا تتأثر قيمة متوسط التكلفة
                if (invoice.GoodsReceiptNote.All(grn => grn.Voucher != null))
                {
                    return false;
                }
                return true;
            }
            else if (invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.GoodsReceiptNote)
            {
                if (invoice.InvoiceProperty.CreateDeliveryEntry
                    && invoice.InvoiceProperty.DeliveryTempAccount != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reverses this invoice's effect on each item's average. The starting price is the mean of
        /// the rows' current Item.AveragePrice, and the balance is one that still includes this
        /// invoice.
        /// </summary>
        private async Task<Data.VO.Store.InvoiceVO> averagePrice_UnpostCalc(Data.VO.Store.InvoiceVO invoice)
        {

            if (!await performAveragePriceCalc(invoice))
            {
                return invoice;
            }

            Dictionary<Guid, decimal> oldAveragePrices = invoice.InvoiceItems.GroupBy(item => item.Item.Id)
                .ToDictionary(group => group.Key, group => group.Average(i => i.Item.AveragePrice));

            IList<Guid> itemIds = new List<Guid>();
            await daoInvoiceItemMovement.GetItemsOldBalanceBy(itemIds, invoice.Id);
            foreach (var invoiceItem in invoice.InvoiceItems)
            {
                if (itemIds.Contains(invoiceItem.Item.Id))
                {
                    continue;
                }

                itemIds.Add(invoiceItem.Item.Id);
                // This balance includes this invoice's own quantity, which is why the invoice
                // quantity is subtracted again below.
                var oldItemBalance = await daoInvoiceItemMovement.GetItemBalanceIncludeThisInvoiceBy(invoiceItem.Item.Id, invoice.Id);

                // Example: balance 70 at average 7 gives a value of 490; removing an invoice worth
                // 300 for 20 units gives (490 − 300) / (70 − 20) = 3.8. When the balance equals
                // the invoice quantity, no stock would remain, so the average is set to 0 instead
                // of dividing by zero.
                if (oldItemBalance > 0)
                {
                    var itemValue = oldAveragePrices.Where(o => o.Key == invoiceItem.Item.Id).First().Value * oldItemBalance;
                    var invoiceValue = invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.TotalForAveragePrice);
                    var invoiceBalance = invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.MainQuantity);
                    if (oldItemBalance == invoiceBalance)
                    {
                        invoiceItem.Item.AveragePrice = 0;
                    }
                    else
                    {
                        invoiceItem.Item.AveragePrice = (itemValue - invoiceValue) / (oldItemBalance - invoiceBalance);
                    }
                }
                else
                {
                    // With no positive balance, falls back to the invoice's own value per main
                    // unit, the same formula as averagePriceCalc uses.
                    invoiceItem.Item.AveragePrice = invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.TotalForAveragePrice) / invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.MainQuantity);
                }
                if (invoiceItem.Item.AveragePrice < 0)
                {
                    invoiceItem.Item.AveragePrice = 0;
                }
                // Unlike averagePriceCalc, no CurrencyEquivalent multiplication is applied before
                // copying to the item's rows.
                invoiceItem.Invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).ToList().ForEach(o => o.Item.AveragePrice = invoiceItem.Item.AveragePrice);
            }
            return invoice;
        }

        /// <summary>
        /// Does nothing for items that do not track expiry dates. Increase and Decrease are the
        /// only movement types handled.
        /// </summary>
        private async Task ItemExpiryDate(Data.VO.Store.InvoiceItemVO invoiceItem, ItemMovmentTypes movType)
        {
            if (invoiceItem.Item.UseExpiryDate == false)
            {
                return;
            }
            if (movType == ItemMovmentTypes.Increase)
            {
                //الزيادة بالمخزون
                if (invoiceItem.ItemExpiryDateIn == null)
                {
                    invoiceItem.ItemExpiryDateIn = new Data.VO.Store.ItemExpiryDateInVO();
                }

                invoiceItem.ItemExpiryDateIn.InvoiceItem = invoiceItem;
                // Stored in main units, e.g. 3 of a unit with conversion rate 12 gives QuantityIn
                // 36.
                invoiceItem.ItemExpiryDateIn.QuantityIn = invoiceItem.Quantity * (await getConversionRate(invoiceItem));
                // Dates more than 100 years in the past are rejected, which also catches an unset
                // default DateTime.
                if (invoiceItem.ItemExpiryDateIn.ExpiryDate < DateTime.Now.AddYears(-100))
                {
                    throw new BEException(invoiceItem.ItemExpiryDateIn.ExpiryDate.ToShortDateString(), BEException.MessageNumber.FromDateSmallerThanToDate);
                }
            }
            else if (movType == ItemMovmentTypes.Decrease)
            {
                //النقصان من المخزون
                if (invoiceItem.ItemExpiryDateOut == null && (invoiceItem.ItemExpiryDateInIds == null || invoiceItem.ItemExpiryDateInIds.Count == 0))
                {
                    return;
                }

                // Because && binds tighter than ||, the ids are rebuilt from the existing out
                // details either when the id list is empty and details exist, or whenever the id
                // list is null.
                if (invoiceItem.ItemExpiryDateOut != null && invoiceItem.ItemExpiryDateOut.ItemExpiryDateOutDetails != null
                    && invoiceItem.ItemExpiryDateInIds != null && invoiceItem.ItemExpiryDateInIds.Count == 0
                    || invoiceItem.ItemExpiryDateInIds == null)
                {
                    invoiceItem.ItemExpiryDateInIds = invoiceItem.ItemExpiryDateOut.ItemExpiryDateOutDetails.Select(o => o.ItemExpiryDateInSource.Id).ToList();
                }

                if (invoiceItem.ItemExpiryDateInIds == null || invoiceItem.ItemExpiryDateInIds.Count == 0)
                {
                    return;
                }

                // A saved out record is reused, while a missing or unsaved one is replaced. In
                // both cases the details are rebuilt from scratch on the next line.
                if (invoiceItem.ItemExpiryDateOut == null || invoiceItem.ItemExpiryDateOut.Id == Guid.Empty)
                {
                    invoiceItem.ItemExpiryDateOut = new Data.VO.Store.ItemExpiryDateOutVO();
                }

                invoiceItem.ItemExpiryDateOut.ItemExpiryDateOutDetails = new List<Data.VO.Store.ItemExpiryDateOutDetailVO>();
                var itemExpiryInDAO = new Data.DAO.Store.ItemExpiryDateInDAO();
                var itemExpiryDateInList = await itemExpiryInDAO.GetItemExpiryDateIns(invoiceItem.ItemExpiryDateInIds);

                Data.VO.Store.ItemExpiryDateOutDetailVO itemExpiryDateOutDetail = null;
                invoiceItem.ItemExpiryDateOut.InvoiceItem = invoiceItem;
                // The quantity still to be assigned to batches, in main units.
                var remainingQuantity = invoiceItem.Quantity * (await getConversionRate(invoiceItem));
                var batchesLeft = itemExpiryDateInList.Count();

                foreach (var itemExpiryDateInSource in itemExpiryDateInList)
                {
                    // After the loop, ExpiryDateOut holds the expiry date of the last batch in
                    // list order.
                    invoiceItem.ItemExpiryDateOut.ExpiryDateOut = itemExpiryDateInSource.ExpiryDate;
                    itemExpiryDateOutDetail = new Data.VO.Store.ItemExpiryDateOutDetailVO();
                    itemExpiryDateOutDetail.ItemExpiryDateOut = invoiceItem.ItemExpiryDateOut;
                    itemExpiryDateOutDetail.InvoiceItemSource = itemExpiryDateInSource.InvoiceItem;

                    // The row quantity in main units is spread over the selected batches, each
                    // taking what it has left; the last batch takes whatever remains.
                    batchesLeft--;
                    itemExpiryDateOutDetail.QuantityOut = batchesLeft == 0 ? remainingQuantity
                        : Math.Min(remainingQuantity, Math.Max(itemExpiryDateInSource.QuantityLeft, 0));
                    remainingQuantity -= itemExpiryDateOutDetail.QuantityOut;


                    itemExpiryDateOutDetail.ItemExpiryDateInSource = itemExpiryDateInSource;

                    // Example: needing 30 from batches with 20 and 25 left, the first takes
                    // min(30, 20) = 20 and the last takes the remaining 10. If the last batch had
                    // only 5 left, QuantityLeft reads below zero after this and NoQuantityInStock
                    // is thrown.
                    itemExpiryDateOutDetail.ItemExpiryDateInSource.QuantitySold += itemExpiryDateOutDetail.QuantityOut;

                    if (itemExpiryDateOutDetail.ItemExpiryDateInSource.QuantityLeft < 0)
                    {
                        throw new BEException($"Row: {invoiceItem.ItemSequence}, {invoiceItem.Item.Name}", BEException.MessageNumber.NoQuantityInStock);
                    }
                    invoiceItem.ItemExpiryDateOut.ItemExpiryDateOutDetails.Add(itemExpiryDateOutDetail);
                }

                // Clearing the ids makes a later call rebuild them from the out details just
                // built.
                if (invoiceItem.ItemExpiryDateInIds != null)
                {
                    invoiceItem.ItemExpiryDateInIds.Clear();
                }
            }
        }

        /// <summary>
        /// Uses the unit entry matching the row's unit; First throws InvalidOperationException when
        /// the item has no such unit.
        /// </summary>
        private async Task<decimal> getConversionRate(Data.VO.Store.InvoiceItemVO invoiceItem)
        {
            return invoiceItem.Item.Units.First(o => o.Unit != null && o.Unit.Id == invoiceItem.Unit.Id).ConversionRate;
        }

        /// <summary>
        /// Returns early when no out records are stored for this invoice id. Otherwise, for an
        /// existing invoice, it loads the stored version and subtracts each detail's QuantityOut
        /// from its source batch's QuantitySold. Passing toBeSaved false adjusts the objects
        /// without persisting them.
        /// </summary>
        private async Task ItemExpiryDateOutUnpost(Data.VO.Store.InvoiceVO invoice, bool toBeSaved = true)
        {
            if (!await _dao.hasInvoiceItem_ItemExpiryDateOut(invoice.Id))
            {
                return;
            }
            IList<Data.VO.Store.ItemExpiryDateInVO> itemExpiryDateInSources = new List<Data.VO.Store.ItemExpiryDateInVO>();
            if (invoice.Id != Guid.Empty)
            {//بحال التعديل أو الحذف فقط
                var invoiceOld = await _dao.GetOldInvoiceBy(invoice);
                foreach (var invoiceItemOld in invoiceOld.InvoiceItems)
                {
                    if (invoiceItemOld.ItemExpiryDateOut == null || invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails == null ||
                        invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails.Count == 0)
                    {
                        continue;
                    }

                    for (int i = 0; i < invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails.Count; i++)
                    {
                        // Batches with nothing sold are left untouched and not collected.
                        if (invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold <= 0)
                        {
                            continue;
                        }
                        // Subtracts the quantity this detail took in main units, clamped below at 0.
                        invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold =
                            invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold
                            - invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].QuantityOut;

                        if (invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold < 0)
                        {
                            invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold = 0;
                        }
                        itemExpiryDateInSources.Add(invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource);

                        // Copies the restored QuantitySold onto the detail at the same position in
                        // the incoming row with the same Id. Details are matched by index i, not
                        // by batch id.
                        var index = invoice.InvoiceItems.ToList().FindIndex(o => o.Id == invoiceItemOld.Id);
                        if (index >= 0 && invoice.InvoiceItems[index].ItemExpiryDateOut != null
                            && invoice.InvoiceItems[index].ItemExpiryDateOut.ItemExpiryDateOutDetails != null
                            && i < invoice.InvoiceItems[index].ItemExpiryDateOut.ItemExpiryDateOutDetails.Count)
                        {
                            invoice.InvoiceItems[index].ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold =
                                invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails[i].ItemExpiryDateInSource.QuantitySold;
                        }


                    }


                    // The collected list grows across rows and is persisted after each row that
                    // has out details.
                    if (itemExpiryDateInSources.Count > 0 & toBeSaved)
                    {
                        await _dao.PersistList(itemExpiryDateInSources);
                    }
                    // For a row no longer present in the edited invoice, the stored out details
                    // are cleared.
                    if (!invoice.InvoiceItems.Any(o => o.Id == invoiceItemOld.Id))
                    {
                        invoiceItemOld.ItemExpiryDateOut.ItemExpiryDateOutDetails.Clear();
                    }
                }
            }//end if
        }

        /// <summary>
        /// Links every follow-up to the invoice and leaves existing numbers unchanged. The first
        /// new one takes getLastNumber's value and later new ones count up from it, e.g. 41 gives
        /// 41, 42, 43. If getLastNumber returns 0, count stays 0, so the next new one fetches
        /// again.
        /// </summary>
        private async Task setFollowUp(Data.VO.Store.InvoiceVO invoice)
        {
            if (invoice.Followups == null)
            {
                return;
            }
            var daoFollowup = new Data.DAO.Accounts.FollowupDAO();
            var count = 0;
            foreach (var fvu in invoice.Followups)
            {
                fvu.Invoice = invoice;
                if (fvu.Id == Guid.Empty && count == 0)
                {
                    fvu.Number = await daoFollowup.getLastNumber();
                    count = fvu.Number;
                }
                else if (fvu.Id == Guid.Empty && count > 0)
                {
                    fvu.Number = ++count;
                }
            }
        }
    }
}
