/*
 * Turns each line of an invoice into a stock movement when the invoice is posted, converts
 * quantities to the item's main unit, and updates item balances, last entry price, sales price,
 * profit and commission. ItemMovemenPost drives the flow: it filters the lines, loads old
 * balances, average prices and units, then fills each line's InvoiceItemMovement and branches on
 * whether the movement is an Increase or a Decrease. Both branches call profitAndCostCalculation,
 * which picks a cost basis from the shared invoiceSetting field and adds each line's profit to
 * invoice.InvoiceProfit. After the loop, balances are reloaded for lines no longer on the saved
 * invoice, and the pre-post balances and average prices go to averagePriceCalc. The Increase
 * branch loads invoiceSetting when it is null, while the Decrease branch and
 * profitAndCostCalculation read it as it stands.
 */
using Business.Helpers;
using Data;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using Data.DAO.Store;
using Data.VO.Commons;
using Data.DAO.Settings;
using Data.VO.RealEstate;
using Data.CommonMethods;
using static Data.VO.Store.InvoiceVO;
using DocumentFormat.OpenXml.Wordprocessing;

namespace Business.Store
{
    public partial class InvoiceBE
    {

        /// <summary>
        /// Changes the invoice and its lines in place and returns the same invoice. Throws
        /// BEException with NoQuantityInStock when a Decrease breaks the stock rules below.
        /// </summary>
        private async Task<InvoiceVO> ItemMovemenPost(InvoiceVO invoice, ItemMovmentTypes movType)
        {
            InvoiceDAO dao = new InvoiceDAO();
            // Total main-unit quantity of the current line's item across all lines of this
            // invoice, or zero for asset confirmations.
            decimal itemCurrentBalanceForThisInoice = default;

            decimal invItemBalance = default;
            // Lines with zero or negative quantity are dropped unless they are marked Edited, so
            // an edited line set to zero still produces a movement.
            invoice.InvoiceItems = invoice.InvoiceItems.Where(o => o.RowStatus == InvoiceItemVO.RowStatuses.Edited || o.Quantity > 0).ToList();
            IList<Guid> itemIds = invoice.InvoiceItems.Select(o => o.Item.Id).Distinct().ToList();

            //Balance and Avarage Price Data 

            Dictionary<Guid, decimal> oldBalanceItems = await daoInvoiceItemMovement.GetItemsOldBalanceBy(itemIds, invoice.Id);
            // Starts empty and is filled on the first Decrease line that reaches the stock check;
            // if that query returns nothing, it runs again on the next line.
            Dictionary<Guid, decimal> balanceItems = new Dictionary<Guid, decimal>();

            // Keeps the average price each item had before posting, taken from its first line, so
            // averagePriceCalc can compare old and new values at the end.
            Dictionary<Guid, decimal> oldAveragePrices = new Dictionary<Guid, decimal>();

            foreach (InvoiceItemVO i in invoice.InvoiceItems)
            {
                if (!oldAveragePrices.Keys.Contains(i.Item.Id))
                {
                    oldAveragePrices.Add(i.Item.Id, i.Item.AveragePrice);
                }
            }

            //Sale Quantity
            Dictionary<Guid, decimal> ItemsSaleQuantity = new Dictionary<Guid, decimal>();

            // Line ids used to query earlier sale quantities and to find lines that were removed
            // from a saved invoice.
            IList<Guid> invoiceItemIds = invoice.InvoiceItems.Select(o => o.Id).Distinct().ToList();



            // Units for every item are loaded in one query and shared out per line below.
            IList<ItemUnitVO> itemUnits = await new ItemUnitDAO().GetUnits(itemIds, false);

            // Reset here because profitAndCostCalculation adds each line's profit with +=.
            invoice.InvoiceProfit = 0;

            foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
            {
                if (invoiceItem.InvoiceItemMovement == null)
                {
                    invoiceItem.InvoiceItemMovement = new InvoiceItemMovementVO();
                }


                if (invoiceItem.MainUnit != null)
                {
                    invoiceItem.MainUnit = invoiceItem.MainUnit.Unproxy();
                }


                // Only units belonging to this line's item are kept, so the unit lookups below
                // search that item alone.
                invoiceItem.Item.Units = itemUnits.Where(o => o.Item.Id == invoiceItem.Item.Id).ToList();


                // First throws if none of the item's units matches the unit entered on the line.
                ItemUnitVO currentUnit = invoiceItem.Item.Units.First(o => o.Unit != null ? (o.Unit.Id == invoiceItem.Unit.Id) : false);

                // Example: 3 boxes at a conversion rate of 12 give MainQuantity 36, and MainUnit
                // becomes the item's one unit with rate 1. Single throws if there is no such unit
                // or more than one.
                if (currentUnit.ConversionRate != 1)
                {
                    invoiceItem.MainQuantity = invoiceItem.Quantity * currentUnit.ConversionRate;
                    invoiceItem.MainUnit = invoiceItem.Item.Units.Single(o => o.ConversionRate == 1).Unit;
                }
                else if (currentUnit.ConversionRate == 1)
                {
                    invoiceItem.MainQuantity = invoiceItem.Quantity;
                    invoiceItem.MainUnit = currentUnit.Unit;
                }


                //Invoice item Movement
                invoiceItem.InvoiceItemMovement.InvoiceItem = invoiceItem;
                invoiceItem.InvoiceItemMovement.MovementDate = invoice.InvoiceDate;
                invoiceItem.InvoiceItemMovement.Store = invoiceItem.Store;

                // The movement records the main unit and quantity as primary, and the unit and
                // quantity as entered as secondary.
                invoiceItem.InvoiceItemMovement.Unit = invoiceItem.MainUnit;
                invoiceItem.InvoiceItemMovement.SecondaryUnit = invoiceItem.Unit;

                decimal invItemPrice = invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.ItemPrice);

                // A missing key yields the default pair, so an item with no earlier movements has
                // an old balance of 0.
                decimal itemOldBalance = oldBalanceItems.FirstOrDefault(o => o.Key == invoiceItem.Item.Id).Value;

                // Asset transfer and receive confirmations add nothing, so the item's TotalBalance
                // stays at its old balance.
                if (invoice.Type == InvoiceVO.InvoiceTypes.TransferAssetConfirm || invoice.Type == InvoiceVO.InvoiceTypes.ReceiveAssetConfirm)
                {
                    itemCurrentBalanceForThisInoice = 0;
                }
                else
                {

                    // Example: two lines of the same item with main quantities 5 and 7 both get
                    // 12, so each line sets the same TotalBalance and LastPurchaseQuantity.
                    itemCurrentBalanceForThisInoice = invoice.InvoiceItems.Where(o => o.Item.Id == invoiceItem.Item.Id).Sum(o => o.MainQuantity);
                }


                if (movType == ItemMovmentTypes.Increase)
                {
                    invoiceItem.InvoiceItemMovement.MainQuantityIn = invoiceItem.MainQuantity;
                    invoiceItem.InvoiceItemMovement.SecondaryQuantityIn = invoiceItem.Quantity;

                    if (await performLastEntryPriceCalc(invoice))
                    {
                        // The last entry price is updated for a new invoice or line, or when this
                        // invoice is the item's last purchase invoice.
                        if (invoice.Id == Guid.Empty || invoiceItem.Id == Guid.Empty || (await dao.IslastPurchaseInvoice(invoice, invoiceItem.Item.Id)))
                        {
                            // Division binds first, so the discount is spread per unit. Example:
                            // price 10 and discount 6 on 3 units give 8, which is divided by the
                            // rate from getConversionRate and then scaled by CurrencyEquivalent.
                            invoiceItem.Item.LastEntryPrice = (invoiceItem.ItemPrice - invoiceItem.DiscountedMoney / invoiceItem.Quantity) / await getConversionRate(invoiceItem);
                            invoiceItem.Item.LastEntryPrice = invoiceItem.Item.LastEntryPrice * invoice.CurrencyEquivalent;
                        }
                    }

                    invoiceItem.Item.TotalBalance = itemOldBalance + itemCurrentBalanceForThisInoice;
                    invoiceItem.Item.LastPurchaseQuantity = itemCurrentBalanceForThisInoice;
                    invoiceItem.Item.LastPurchaseDate = invoice.InvoiceDate;

                    // Loaded once and kept in the field for later lines and for
                    // profitAndCostCalculation.
                    if (invoiceSetting == null)
                    {
                        invoiceSetting = await daoInvoiceSettings.GetInvoiceSettings();
                    }

                    // Passes Increase, so profit and cost come back negated.
                    await profitAndCostCalculation(invoice, invoiceItem, currentUnit, 0, movType);

                    if (invoice.InvoiceProperty.UpdateSalesPrice == CommonVO.ToggleOption.Yes && invoiceItem.NewSalesPrice > 0)
                    {

                        decimal unitPrice = 0;

                        // With exclusive tax, NewSalesPrice goes through GetOrginalAmount with the
                        // line's tax percentage, and the result is stored as the sale price.
                        if (invoice.InvoiceProperty.TaxKind == RealEstateTemplateVO.TaxKinds.Execlusive)
                        {
                            decimal percentageTax = invoiceItem.PercentageTax;
                            Helpers.Calculations calc = new Calculations();
                            unitPrice = calc.GetOrginalAmount(percentageTax, invoiceItem.NewSalesPrice);
                        }
                        else
                        {
                            unitPrice = invoiceItem.NewSalesPrice;
                        }

                        invoiceItem.Item.SalePrice = unitPrice;

                        // The sale price is also copied to the item's unit that matches the line's
                        // unit.
                        invoiceItem.Item.Units.Where(o => o.Unit.Id == invoiceItem.Unit.Id).FirstOrDefault().SalePrice = unitPrice;
                    }

                }

                else if (ItemMovmentTypes.Decrease == movType)
                {

                    invoiceItem.InvoiceItemMovement.MainQuantityOut = invoiceItem.MainQuantity;
                    invoiceItem.InvoiceItemMovement.SecondaryQuantityOut = invoiceItem.Quantity;


                    // The new balance is the old balance minus this invoice's total main quantity
                    // for the item.
                    invoiceItem.Item.TotalBalance = itemOldBalance - itemCurrentBalanceForThisInoice;


                    if (invoiceSetting.InventorySystem == InvoiceSettingsVO.InventorySystems.Perpetual)
                    {
                        // Stock is checked only under the Perpetual system, only when the invoice
                        // has no delivery notes, and only for stock policies other than the three
                        // listed.
                        if (invoice.DeliveryNotes == null || invoice.DeliveryNotes.Count == 0)
                        {
                            if (invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.CheckSpecialPerpetualStockAndAllowNegative
                                && invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.CheckPerpetualStockAndNotAllowNegative_Serialized
                                && invoiceSetting.StockPolicy != InvoiceSettingsVO.StockPolicies.CheckPerpetualStockAndNotAllowNegative_Batch
                                )
                            {

                                if (balanceItems.Count == 0)
                                {
                                    balanceItems = await daoInvoiceItemMovement.GetItemBalance(itemIds);
                                }

                                if (ItemsSaleQuantity.Count == 0)
                                {
                                    // Earlier sale quantities are queried only for a saved line;
                                    // for new lines the dictionary stays empty.
                                    if (invoiceItem.Id != Guid.Empty)
                                    {
                                        ItemsSaleQuantity = await daoInvoiceItemMovement.GetSaleQuantityItem(invoiceItemIds, itemIds, invoice.Kind);
                                    }

                                }

                                invItemBalance = balanceItems.FirstOrDefault(o => o.Key == invoiceItem.Item.Id).Value;

                                // A new line on an invoice not on hold fails when stock is below
                                // its main quantity. Example: balance 4 and main quantity 6 throw
                                // with "Balance : 4".
                                if (!invoice.InvoiceOnHold && invoiceItem.Id == Guid.Empty && invItemBalance < invoiceItem.MainQuantity)
                                {
                                    throw new BEException(invoiceItem.Item.Name + " Balance : " + invItemBalance.ToString(), BEException.MessageNumber.NoQuantityInStock);
                                }

                                if (invoiceItem.Id != Guid.Empty)
                                {
                                    // For a saved line, the entered quantity is checked against
                                    // its earlier sale quantity plus current stock, and this
                                    // throws only when the invoice is posted.
                                    if (invoiceItem.Quantity > ItemsSaleQuantity.FirstOrDefault(o => o.Key == invoiceItem.Id).Value + invItemBalance)
                                    {
                                        if (invoiceItem.Invoice.IsPost)
                                        {
                                            throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoQuantityInStock);
                                        }

                                    }
                                }

                                // On a deleted invoice the flag is set when stock is below the
                                // main quantity; otherwise it is set when stock is zero or less.
                                bool graterThanZero = invoiceItem.Invoice.IsDeleted ? invItemBalance < invoiceItem.MainQuantity : invItemBalance <= 0;

                                // Only a saved line on a deleted invoice throws here.
                                if (invoiceItem.Id != Guid.Empty && graterThanZero)
                                {
                                    if (invoiceItem.Invoice.IsDeleted)
                                    {
                                        throw new BEException(invoiceItem.Item.Name, BEException.MessageNumber.NoQuantityInStock);
                                    }
                                }
                            }
                        }

                    }
                    //profit and cost calculation
                    await profitAndCostCalculation(invoice, invoiceItem, currentUnit, 0);


                    //commission apply to invoice item
                    if (invoiceItem.Item.CommissionApply && invoiceItem.Item.CommissionPrice != 0)
                    {
                        // Fixed commission is per entered unit, for example 2.5 × 4 = 10;
                        // Percentage commission is a share of the net amount excluding tax, for
                        // example 5 of 200 gives 10.
                        if (invoiceItem.Item.CommissionKind == RealEstateVO.ManagementRevenueKinds.Fixed)
                        {
                            invoiceItem.CommissionPrice = invoiceItem.Item.CommissionPrice * invoiceItem.Quantity;
                        }
                        else if (invoiceItem.Item.CommissionKind == RealEstateVO.ManagementRevenueKinds.Percentage)
                        {
                            invoiceItem.CommissionPrice = invoiceItem.TotalNetExcludingTax * (invoiceItem.Item.CommissionPrice / 100);
                        }
                    }
                }

                // Links the movement to the item after its balance and prices have been updated
                // above.
                invoiceItem.InvoiceItemMovement.Item = invoiceItem.Item;


                // Sets the back-reference on every line, including lines that arrived without one.
                invoiceItem.Invoice = invoice;

                // Expiry handling receives the movement type so it can follow the same direction.
                await ItemExpiryDate(invoiceItem, movType);
            }

            // Only a saved invoice can have stored lines that are missing from the current list.
            if (invoice.Id != Guid.Empty)
            {
                invoice.InvoiceItemsDeleted = await _dao.GetInvoiceItemsBy(invoice.Id, invoiceItemIds.ToList());

                if (invoice.InvoiceItemsDeleted != null && invoice.InvoiceItemsDeleted.Count > 0)
                {
                    // itemIds and oldBalanceItems are replaced, so from here they cover only items
                    // on removed lines, and that is what averagePriceCalc receives.
                    itemIds.Clear();
                    itemIds = invoice.InvoiceItemsDeleted.Select(o => o.Item.Id).Distinct().ToList();

                    oldBalanceItems = await daoInvoiceItemMovement.GetItemsOldBalanceBy(itemIds, invoice.Id);
                    balanceItems = new Dictionary<Guid, decimal>();

                    foreach (InvoiceItemVO invoiceItemDeleted in invoice.InvoiceItemsDeleted)
                    {
                        // Each removed line's item gets its balance as it stood without this
                        // invoice.
                        invoiceItemDeleted.Item.TotalBalance = oldBalanceItems.FirstOrDefault(o => o.Key == invoiceItemDeleted.Item.Id).Value;
                    }
                }

            }
            // Receives balances and the average prices taken before the loop, which were captured
            // before any line was processed.
            await averagePriceCalc(invoice, oldBalanceItems, oldAveragePrices);
            return invoice;



        }

        /// <summary>
        /// Copies the item's last entry price and average price onto the first matching line of
        /// each linked goods receipt note. Notes without that item are left unchanged.
        /// </summary>
        async Task setLastEntryPricefor_AveragePrice_GRN(InvoiceVO invoice, ItemVO item)
        {
            if (invoice.GoodsReceiptNote != null && invoice.GoodsReceiptNote.Count > 0)
            {
                foreach (InvoiceVO grn in invoice.GoodsReceiptNote)
                {
                    InvoiceItemVO invoiceItem = grn.InvoiceItems.FirstOrDefault(o => o.Item.Id == item.Id);

                    if (invoiceItem != null)
                    {
                        invoiceItem.Item.LastEntryPrice = item.LastEntryPrice;
                        invoiceItem.Item.AveragePrice = item.AveragePrice;
                    }
                }
            }
        }
        /// <summary>
        /// Purchases recalculate unless they have linked goods receipt notes that all carry a
        /// voucher. Goods receipt notes recalculate only when a delivery temp account is set and
        /// CreateDeliveryEntry is on. Every other kind returns false.
        /// </summary>
        async Task<bool> performLastEntryPriceCalc(InvoiceVO invoice)
        {

            if (invoice.Kind == InvoiceVO.Kinds.Purchase)
            {
                if (invoice.GoodsReceiptNote == null || invoice.GoodsReceiptNote.Count == 0)
                {
                    return true;
                }
                else
                {
                    // If even one note lacks a voucher, the purchase recalculates.
                    if (invoice.GoodsReceiptNote?.All(grn => grn.Voucher != null) == true)
                    {
                        return false;
                    }
                    else { return true; }
                }
            }
            else if (invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote && invoice.InvoiceProperty.DeliveryTempAccount != null && invoice.InvoiceProperty.CreateDeliveryEntry)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the line's ItemProfit and CostPrice by inventory system and policy, negates both
        /// for Increase, adds the profit to the invoice, and then sets the margin. Combinations not
        /// covered by a case leave the line's existing values in place.
        /// </summary>
        private async Task profitAndCostCalculation(InvoiceVO invoice, InvoiceItemVO invoiceItem, ItemUnitVO currentUnit, decimal costPrice = 0, ItemMovmentTypes itemMovmentType = ItemMovmentTypes.Decrease)
        {
            switch (invoiceSetting.InventorySystem)
            {
                case InvoiceSettingsVO.InventorySystems.Periodic:
                    switch (invoiceSetting.ProfitCalculationPolicy)
                    {
                        case InvoiceSettingsVO.ProfitCalculationPolicies.Average:
                            (invoice, invoiceItem) = await profitCalculationPolicy_Average(invoice, invoiceItem, currentUnit);
                            break;
                        case InvoiceSettingsVO.ProfitCalculationPolicies.CostPrice:
                            (invoice, invoiceItem) = await profitCalculationPolicy_CostPrice(invoice, invoiceItem, currentUnit);
                            break;
                        case InvoiceSettingsVO.ProfitCalculationPolicies.LastEntryPrice:
                            // Example: last entry price 2 per main unit, rate 12, price 30,
                            // quantity 3 and discount 5 give profit (30 − 24) × 3 − 5 = 13 and
                            // cost 72.
                            invoiceItem.ItemProfit = ((invoiceItem.ItemPrice - invoiceItem.Item.LastEntryPrice * currentUnit.ConversionRate) * invoiceItem.Quantity) - invoiceItem.DiscountedMoney;
                            invoiceItem.CostPrice = invoiceItem.Item.LastEntryPrice * currentUnit.ConversionRate * invoiceItem.Quantity;
                            break;
                        default:
                            break;
                    }

                    break;

                case InvoiceSettingsVO.InventorySystems.Perpetual:

                    switch (invoiceSetting.StockPolicy)
                    {
                        case InvoiceSettingsVO.StockPolicies.DoNotCheckPerpetualStockAndAllowNegative:
                        case InvoiceSettingsVO.StockPolicies.CheckPerpetualStockAndAllowNegative:
                        case InvoiceSettingsVO.StockPolicies.CheckPerpetualStockAndNotAllowNegative_Batch:
                            // These policies use the costPrice argument. The calls in this file
                            // pass 0, so profit is the price times the quantity minus the
                            // discount.
                            invoiceItem.ItemProfit = (invoiceItem.ItemPrice * invoiceItem.Quantity) - costPrice - invoiceItem.DiscountedMoney;
                            invoiceItem.CostPrice = costPrice;
                            break;
                        case InvoiceSettingsVO.StockPolicies.DoNotCheckPerpetualStockAndNotAllowNegative:

                        case InvoiceSettingsVO.StockPolicies.CheckPerpetualStockAndNotAllowNegative_Serialized:
                            (invoice, invoiceItem) = await profitCalculationPolicy_Average(invoice, invoiceItem, currentUnit);
                            break;
                        case InvoiceSettingsVO.StockPolicies.CheckSpecialPerpetualStockAndAllowNegative:
                            (invoice, invoiceItem) = await profitCalculationPolicy_CostPrice(invoice, invoiceItem, currentUnit);
                            break;
                        default:
                            break;
                    }

                    break;

                default:
                    break;
            }

            // Incoming stock is recorded with the opposite sign, so a purchase at a price above
            // cost gives a negative profit.
            if (itemMovmentType == ItemMovmentTypes.Increase)
            {
                invoiceItem.ItemProfit = -invoiceItem.ItemProfit;
                invoiceItem.CostPrice = -invoiceItem.CostPrice;
            }



            //invoiceItem - profit
            invoice.InvoiceProfit += invoiceItem.ItemProfit;

            itemProfitMarginCalculation(ref invoiceItem);
        }

        /// <summary>
        /// Margin is profit as a percentage of cost. Example: 13 / 72 × 100 ≈ 18.06. A cost of zero
        /// or below, including negated Increase costs, gives 100.
        /// </summary>
        void itemProfitMarginCalculation(ref InvoiceItemVO invoiceItem)
        {
            if (invoiceItem.CostPrice > 0)
            {
                invoiceItem.ItemProfitMargin = (invoiceItem.ItemProfit / invoiceItem.CostPrice) * 100;
            }
            else
            {
                invoiceItem.ItemProfitMargin = 100;
            }
        }

        /// <summary>
        /// Same formula as the LastEntryPrice case, but based on the item's CostPrice. It returns
        /// the same objects it was given.
        /// </summary>
        async Task<(InvoiceVO, InvoiceItemVO)> profitCalculationPolicy_CostPrice(InvoiceVO invoice, InvoiceItemVO invoiceItem, ItemUnitVO currentUnit)
        {
            invoiceItem.ItemProfit = ((invoiceItem.ItemPrice - (invoiceItem.Item.CostPrice * currentUnit.ConversionRate)) * invoiceItem.Quantity) - invoiceItem.DiscountedMoney;

            invoiceItem.CostPrice = invoiceItem.Item.CostPrice * currentUnit.ConversionRate * invoiceItem.Quantity;


            return (invoice, invoiceItem);
        }


        /// <summary>
        /// Same formula, based on the item's AveragePrice, which is read before averagePriceCalc
        /// runs at the end of ItemMovemenPost.
        /// </summary>
        async Task<(InvoiceVO, InvoiceItemVO)> profitCalculationPolicy_Average(InvoiceVO invoice, InvoiceItemVO invoiceItem, ItemUnitVO currentUnit)
        {
            invoiceItem.ItemProfit = ((invoiceItem.ItemPrice - (invoiceItem.Item.AveragePrice * currentUnit.ConversionRate)) * invoiceItem.Quantity) - invoiceItem.DiscountedMoney;

            invoiceItem.CostPrice = invoiceItem.Item.AveragePrice * currentUnit.ConversionRate * invoiceItem.Quantity;

            return (invoice, invoiceItem);
        }

    }

}
