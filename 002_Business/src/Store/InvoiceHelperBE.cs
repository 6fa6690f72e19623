/*
 * Recomputes the dependent fields of a single invoice item row after one of its cells has been
 * edited, changing the row objects in place. HandleCellValueChanged checks the row index and then
 * picks a static handler by matching the column name as an exact string. Every handler that sets
 * ItemPrice ends in ApplyItemPriceRound, which rounds the price and then runs
 * ApplyNewSalesPriceFromMarkup. That step, and the reverse markup step, can throw through
 * ValidateNewSalesPrice. Edits to Quantity can also rescale linked items on a manufacturing sale
 * invoice.
 */
using Business.Helpers;
using Data;
using Data.VO.Commons;
using Data.VO.RealEstate;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Business.Store
{
    /// <summary>
    /// Recalculates dependent values of an invoice item row after one of its
    /// cells (identified by the underlying property name) has changed.
    /// </summary>
    public class InvoiceHelperBE
    {
        /// <summary>
        /// Column names must match property names exactly, including the dotted
        /// "ItemExpiryDateIn.ExpiryDate"; an unknown name changes nothing. editingValue is the raw
        /// value typed into the cell, for handlers that need it instead of the row's stored value.
        /// manufacturingInvoice is used only by the Quantity path.
        /// </summary>
        public void HandleCellValueChanged(
            string columnName,
            IList<InvoiceItemVO> invoiceItems,
            int rowHandle,
            InvoiceVO invoice,
            object editingValue,
            ManufacturingInvoiceVO manufacturingInvoice = null)
        {
            // A null list or an index outside 0..Count-1 returns quietly, so every handler can
            // index invoiceItems[rowHandle] without its own check.
            if (invoiceItems == null || rowHandle < 0 || rowHandle >= invoiceItems.Count)
                return;

            switch (columnName)
            {
                case "Discount":
                    ApplyItemDiscount(invoiceItems, rowHandle);
                    break;

                case "DiscountPercentage":
                    ApplyDiscountPercentage(invoiceItems, rowHandle);
                    break;

                case "TaxAmount":
                    ApplyTaxAmount(invoiceItems, rowHandle, editingValue);
                    break;

                case "Quantity":
                    ApplyQuantityChange(invoiceItems, rowHandle, invoice, manufacturingInvoice);
                    break;

                // Both columns share one handler; for TaxedPrice the divisor is 1 instead of the
                // quantity, so the entered value is read as a per-unit amount.
                case "Total":
                case "TaxedPrice":
                    ApplyItemPriceFromTotal(invoiceItems, rowHandle, invoice, editingValue, columnName == "TaxedPrice");
                    break;

                case "TotalByQuantity":
                    ApplyQuantityFromTotal(invoiceItems, rowHandle, editingValue);
                    break;

                case "TotalNet":
                    ApplyItemPriceFromTotalNet(invoiceItems, rowHandle, invoice, editingValue);
                    break;

                case "TotalGross":
                    ApplyItemPriceFromTotalGross(invoiceItems, rowHandle, invoice, editingValue);
                    break;

                // Changing either the cost or the margin derives the price again from both.
                case "ItemCost":
                case "ProfitCalculation":
                    ApplyItemPriceFromProfit(invoiceItems, rowHandle, invoice);
                    break;

                case "ItemPrice":
                    ApplyItemPriceRound(invoiceItems, rowHandle, invoice);
                    break;

                case "SubscriptionFromDate":
                    ApplySubscriptionFromDate(invoiceItems, rowHandle, editingValue);
                    break;

                case "SubscriptionToDate":
                    ApplySubscriptionToDate(invoiceItems, rowHandle, editingValue);
                    break;

                case "Count":
                    ApplySubscriptionToDateByCount(invoiceItems, rowHandle, editingValue);
                    break;

                case "ItemExpiryDateIn.ExpiryDate":
                    ApplyItemExpiryDateIn(invoiceItems, rowHandle, editingValue);
                    break;

                case "Markup":
                    ApplyNewSalesPriceFromMarkup(invoiceItems, rowHandle, invoice);
                    break;

                case "NewSalesPrice":
                    ApplyMarkupFromNewSalesPrice(invoiceItems, rowHandle, invoice);
                    break;
            }
        }

        #region Per-column handlers

        /// <summary>
        /// The discount formula is worked out against Total when the discount includes tax, and
        /// against TotalGross otherwise. It reads current.Invoice and not the invoice argument, and
        /// does nothing when that is null.
        /// </summary>
        private static void ApplyItemDiscount(IList<InvoiceItemVO> invoiceItems, int rowHandle)
        {
            var current = invoiceItems[rowHandle];
            var invoice = current.Invoice;
            if (invoice == null) return;

            var calc = new Calculations();
            var formula = current.Discount;
            decimal moneyOrPrice = invoice.InvoiceProperty.IsDiscountInclusiveTax
                ? current.Total
                : current.TotalGross;

            // How the formula string is evaluated is up to Calculations.FormulaCalculation;
            // isPercentage false asks for an amount.
            decimal discount = (decimal)calc.FormulaCalculation(formula, moneyOrPrice, isPercentage: false);
            decimal totalGross = current.TotalGross;
            // The result is rescaled onto the gross base. For example, with Total 110, TotalGross
            // 100 and a formula that gives 11, DiscountedMoney = 11 * (100 / 110) = 10. A zero
            // base gives 0, which avoids dividing by zero.
            current.DiscountedMoney = moneyOrPrice == decimal.Zero ? decimal.Zero : discount * (totalGross / moneyOrPrice);
            // This overwrites the formula the user typed with the computed amount, so the Discount
            // cell afterwards shows a number and not the expression.
            current.Discount = current.DiscountedMoney.ToString();
            current.DiscountPercentage = calc.ConvertNumberToPercentage(current.DiscountedMoney, moneyOrPrice).ToString();
        }

        /// <summary>
        /// The percentage formula is worked out against TotalExcludeTax, not the base the Discount
        /// handler chooses. The result is stored as a string in Discount and then parsed back into
        /// DiscountedMoney.
        /// </summary>
        private static void ApplyDiscountPercentage(IList<InvoiceItemVO> invoiceItems, int rowHandle)
        {
            var current = invoiceItems[rowHandle];
            var calc = new Calculations();
            string formula = current.DiscountPercentage;
            decimal moneyOrPrice = current.TotalExcludeTax;
            current.Discount = Convert.ToString(calc.FormulaCalculation(formula, moneyOrPrice, isPercentage: true));
            current.DiscountedMoney = Convert.ToDecimal(current.Discount);
        }

        private static void ApplyTaxAmount(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            var current = invoiceItems[rowHandle];
            var calc = new Calculations();
            // The TryParse result is ignored, so text that cannot be parsed gives a tax amount of
            // 0, and PercentageTax is then derived from zero.
            decimal.TryParse(editingValue?.ToString(), out decimal taxAmount);
            decimal totalNetExcludingTax = current.TotalNetExcludingTax;
            current.PercentageTax = calc.ConvertNumberToPercentage(taxAmount, totalNetExcludingTax);
        }

        private static void ApplyQuantityChange(
            IList<InvoiceItemVO> invoiceItems,
            int rowHandle,
            InvoiceVO invoice,
            ManufacturingInvoiceVO manufacturingInvoice)
        {
            var current = invoiceItems[rowHandle];
            // The quantity is rounded first, so the manufacturing rescale below uses the rounded
            // value.
            QuantityRound(current, invoice);

            // Manufacturing back-propagation: child SaleInvoice items get their
            // quantity rescaled by ItemRaw.Quantity.
            var saleItems = manufacturingInvoice?.SaleInvoice?.InvoiceItems;
            // Rescaling happens only when a sale invoice with items is attached and the edited
            // item has raw-material entries.
            if (saleItems != null && saleItems.Count > 0)
            {
                var itemRaws = current.Item?.ItemRaws;
                if (itemRaws != null && itemRaws.Count > 0)
                {
                    // Sale items point back to this row through PurchaseItemRow. For a row not yet
                    // saved (Id empty) the key is ItemSequence + 1, so an unsaved row with
                    // sequence 2 matches PurchaseItemRow 3.
                    int purchaseItemRow = current.ItemSequence;
                    if (current.Id == Guid.Empty)
                        purchaseItemRow += 1;

                    foreach (var saleItem in saleItems.Where(o => o.PurchaseItemRow == purchaseItemRow))
                    {
                        // Sale items whose item is not among this item's ItemRaws keep their
                        // quantity.
                        var itemRaw = itemRaws.FirstOrDefault(o => o.Item.Id == saleItem.Item.Id);
                        if (itemRaw == null) continue;

                        // For example, quantity 4 with a raw quantity of 2.5 gives 10, rounded to
                        // the sale invoice's own QuantityFraction.
                        saleItem.Quantity = Math.Round(
                            current.Quantity * itemRaw.Quantity,
                            saleItem.Invoice.InvoiceProperty.QuantityFraction);
                    }
                }
            }

            // Passed by ref; this runs last, after rounding and propagation, so it sees the final
            // quantity.
            new InvoiceBE().CheckItemQuantity(ref current);
        }

        /// <summary>
        /// Removes tax to get the net unit price: price = value / (divisor * (1 + tax/100)). For
        /// example, Total 230, quantity 2 and tax 15 give 230 / (2 * 1.15) = 100. With Total and a
        /// zero quantity the price becomes 0. Bad conversions are swallowed and leave the row
        /// unchanged, but the plain Exception from ValidateNewSalesPrice is not caught by this
        /// filter.
        /// </summary>
        private static void ApplyItemPriceFromTotal(
            IList<InvoiceItemVO> invoiceItems,
            int rowHandle,
            InvoiceVO invoice,
            object editingValue,
            bool isTaxedPrice)
        {
            try
            {
                decimal numerator = Convert.ToDecimal(editingValue);
                decimal percentageTax = invoiceItems[rowHandle].PercentageTax;
                decimal quantity = invoiceItems[rowHandle].Quantity;

                decimal denominatorBase = isTaxedPrice ? decimal.One : quantity;
                decimal itemPrice = 0;
                if (denominatorBase != decimal.Zero)
                {
                    itemPrice = numerator / (denominatorBase * (decimal.One + (percentageTax / new decimal(100))));
                }

                invoiceItems[rowHandle].ItemPrice = itemPrice;
                ApplyItemPriceRound(invoiceItems, rowHandle, invoice);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
        }

        /// <summary>
        /// The reverse of the Total path: quantity = value / (price * (1 + tax/100)). For example,
        /// 230 with price 100 and tax 15 gives 2. The quantity is not rounded here, and the bare
        /// catch swallows any failure.
        /// </summary>
        private static void ApplyQuantityFromTotal(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            try
            {
                decimal value = Convert.ToDecimal(editingValue);
                decimal percentageTax = invoiceItems[rowHandle].PercentageTax;
                decimal qty = invoiceItems[rowHandle].Quantity;
                decimal itemPrice = invoiceItems[rowHandle].ItemPrice;

                // A price of zero or less leaves the quantity as it is.
                if (itemPrice <= decimal.Zero)
                    return;

                decimal denominator = itemPrice * (decimal.One + (percentageTax / new decimal(100)));
                // With a positive price this is zero only when the tax is -100%.
                if (denominator == decimal.Zero)
                    return;

                qty = value / denominator;
                invoiceItems[rowHandle].Quantity = qty;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The unit price is the net total divided by the quantity, minus the per-row
        /// DiscountedMoney. For example, 500 / 5 - 10 = 90. A total of zero or less, or a zero
        /// quantity, leaves the row unchanged.
        /// </summary>
        private static void ApplyItemPriceFromTotalNet(
            IList<InvoiceItemVO> invoiceItems,
            int rowHandle,
            InvoiceVO invoice,
            object editingValue)
        {
            try
            {
                var current = invoiceItems[rowHandle];
                decimal totalNet = Convert.ToDecimal(editingValue);
                if (totalNet > decimal.Zero && current.Quantity != decimal.Zero)
                {
                    current.ItemPrice = (totalNet / current.Quantity) - current.DiscountedMoney;
                    ApplyItemPriceRound(invoiceItems, rowHandle, invoice);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
        }

        /// <summary>
        /// The gross total is simply divided by the quantity, with no adjustment for tax or
        /// discount. For example, 300 / 3 = 100.
        /// </summary>
        private static void ApplyItemPriceFromTotalGross(
            IList<InvoiceItemVO> invoiceItems,
            int rowHandle,
            InvoiceVO invoice,
            object editingValue)
        {
            try
            {
                var current = invoiceItems[rowHandle];
                decimal totalGross = Convert.ToDecimal(editingValue);
                if (totalGross > decimal.Zero && current.Quantity != decimal.Zero)
                {
                    current.ItemPrice = totalGross / current.Quantity;
                    ApplyItemPriceRound(invoiceItems, rowHandle, invoice);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
        }

        private static void ApplyItemPriceFromProfit(IList<InvoiceItemVO> invoiceItems, int rowHandle, InvoiceVO invoice)
        {
            var current = invoiceItems[rowHandle];
            decimal profitCalc = current.ProfitCalculation;
            decimal itemCost = current.ItemCost;
            decimal itemPrice;

            // With cost 80 and a profit value of 25, amount mode gives 105 and percentage mode
            // gives 80 * 0.25 + 80 = 100.
            if (invoice.InvoiceProperty.IsProfitCalculationAmount)
            {
                // Amount-based markup: price = cost + flat margin.
                itemPrice = profitCalc + itemCost;
            }
            else
            {
                // Percentage-based markup: price = cost + (cost * pct/100).
                itemPrice = ((profitCalc / new decimal(100)) * itemCost) + itemCost;
            }

            current.ItemPrice = itemPrice;
            ApplyItemPriceRound(invoiceItems, rowHandle, invoice);
        }

        /// <summary>
        /// Rounding applies only when ItemPriceRound is true. It uses ItemPriceFraction digits when
        /// that is positive, otherwise the currency's Fraction. Like every Math.Round here, it
        /// rounds half to even.
        /// </summary>
        private static void ApplyItemPriceRound(IList<InvoiceItemVO> invoiceItems, int rowHandle, InvoiceVO invoice)
        {
            if (invoice?.InvoiceProperty?.ItemPriceRound == true)
            {
                invoiceItems[rowHandle].ItemPrice =
                    invoice.InvoiceProperty.ItemPriceFraction > 0
                        ? Math.Round(invoiceItems[rowHandle].ItemPrice, invoice.InvoiceProperty.ItemPriceFraction)
                        : Math.Round(invoiceItems[rowHandle].ItemPrice, invoice.Currency.Fraction);
            }

            // This runs whether or not rounding happened, so every price-setting path also
            // refreshes NewSalesPrice.
            ApplyNewSalesPriceFromMarkup(invoiceItems, rowHandle, invoice);
        }

        /// <summary>
        /// Applies only to items whose class is a subscription, and creates the subscription holder
        /// when it is missing. Only the end date is set here: from date + SubscriptionDays.
        /// </summary>
        private static void ApplySubscriptionFromDate(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            var current = invoiceItems[rowHandle];
            var item = current.Item;
            if (item?.ItemClass == null || !item.ItemClass.Subscription)
                return;

            current.InvoiceItemSubscription ??= new InvoiceItemSubscriptionVO();
            var fromDate = Convert.ToDateTime(editingValue);
            current.InvoiceItemSubscription.SubscriptionToDate =
                fromDate.AddDays(item.ItemClass.SubscriptionDays);
        }

        private static void ApplySubscriptionToDate(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            var current = invoiceItems[rowHandle];
            var item = current.Item;
            // The from date is derived back from the end date only while no from date exists, so
            // an existing start is never moved. For example, an end date with 30 subscription days
            // gives a start 30 days earlier.
            if (item?.ItemClass == null || !item.ItemClass.Subscription ||
                current.InvoiceItemSubscription?.SubscriptionFromDate != null)
                return;

            current.InvoiceItemSubscription ??= new InvoiceItemSubscriptionVO();
            var toDate = Convert.ToDateTime(editingValue);
            current.InvoiceItemSubscription.SubscriptionFromDate =
                toDate.AddDays(-item.ItemClass.SubscriptionDays);
        }

        private static void ApplySubscriptionToDateByCount(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            var current = invoiceItems[rowHandle];
            var item = current.Item;
            if (item?.ItemClass == null || !item.ItemClass.Subscription)
                return;

            // Count is read as a number of days and works only for classes of the Count effect
            // kind that already have a start date. For example, a count of 7 puts the end date 7
            // days after the start. The count is also written back to the row as a decimal.
            if (current.InvoiceItemSubscription?.SubscriptionFromDate != null &&
                item.ItemClass.SubscriptionEffectKind ==
                    Data.VO.Store.ItemAttributeVO.SubscriptionEffectKinds.Count)
            {
                var fromDate = current.InvoiceItemSubscription.SubscriptionFromDate.Value;
                double count = Convert.ToDouble(editingValue);
                current.InvoiceItemSubscription.SubscriptionToDate = fromDate.AddDays(count);
                current.Count = Convert.ToDecimal(count);
            }
        }

        private static void ApplyItemExpiryDateIn(IList<InvoiceItemVO> invoiceItems, int rowHandle, object editingValue)
        {
            // The holder is created on demand so that the nested ExpiryDate can be set.
            if (invoiceItems[rowHandle].ItemExpiryDateIn == null)
                invoiceItems[rowHandle].ItemExpiryDateIn = new ItemExpiryDateInVO();

            invoiceItems[rowHandle].ItemExpiryDateIn.ExpiryDate = Convert.ToDateTime(editingValue);
        }

        /// <summary>
        /// The markup string decides whether it is a percentage (it contains "%") or a flat amount.
        /// The base is ItemPrice, or ItemCost when the markup is calculated on cost price. An empty
        /// markup, a value that cannot be parsed, or UpdateSalesPrice set to No leaves
        /// NewSalesPrice unchanged.
        /// </summary>
        private static void ApplyNewSalesPriceFromMarkup(IList<InvoiceItemVO> invoiceItems, int rowHandle, InvoiceVO invoice)
        {
            if (invoice?.InvoiceProperty?.UpdateSalesPrice == CommonVO.ToggleOption.No)
                return;

            var current = invoiceItems[rowHandle];
            var markup = current.Markup;
            if (string.IsNullOrEmpty(markup))
                return;

            decimal itemPriceBase = current.ItemPrice;
            if (invoice.InvoiceProperty.MarkupCalcOf ==
                InvoicePropertiesVO.MarkupCalcsOf.CostPrice)
            {
                itemPriceBase = current.ItemCost;
            }

            bool isPercentage = markup.Contains('%');
            if (isPercentage)
                markup = markup.Replace("%", string.Empty);

            if (!decimal.TryParse(markup, out decimal markupValue))
                return;

            // With inclusive tax, tax on the base is added before the markup. For base 100, tax 15
            // and "10%": inclusive gives 115 * 1.1 = 126.5 and exclusive gives 110. A flat "10"
            // with inclusive tax gives 100 + 10 + 15 = 125.
            if (invoice.InvoiceProperty.TaxKind == RealEstateTemplateVO.TaxKinds.Inclusive)
            {
                decimal tax = itemPriceBase * (current.PercentageTax / new decimal(100));
                itemPriceBase = isPercentage
                    ? (itemPriceBase + tax) * (decimal.One + (markupValue / new decimal(100)))
                    : itemPriceBase + markupValue + tax;
            }
            else
            {
                itemPriceBase = isPercentage
                    ? itemPriceBase * (decimal.One + (markupValue / new decimal(100)))
                    : itemPriceBase + markupValue;
            }

            current.NewSalesPrice = itemPriceBase;
            // NewSalesPrice is already assigned when this check throws, so the row keeps the
            // rejected value.
            ValidateNewSalesPrice(current);
        }

        /// <summary>
        /// The reverse of the markup calculation; the result is always written back in percentage
        /// form. The base is ItemPrice, or TaxedPrice under inclusive tax, and ItemCost replaces
        /// either when the markup is calculated on cost price. A zero base returns without change.
        /// </summary>
        private static void ApplyMarkupFromNewSalesPrice(IList<InvoiceItemVO> invoiceItems, int rowHandle, InvoiceVO invoice)
        {
            var current = invoiceItems[rowHandle];
            var markup = current.Markup;
            decimal newSalesPrice = current.NewSalesPrice;

            decimal markupValue = 0;
            if (!string.IsNullOrEmpty(markup))
            {
                if (markup.Contains('%'))
                    markup = markup.Replace("%", string.Empty);
                decimal.TryParse(markup, out markupValue);
            }

            decimal itemPrice = current.ItemPrice;
            if (invoice.InvoiceProperty.TaxKind == RealEstateTemplateVO.TaxKinds.Inclusive)
                itemPrice = current.TaxedPrice;

            if (invoice.InvoiceProperty.MarkupCalcOf ==
                InvoicePropertiesVO.MarkupCalcsOf.CostPrice)
            {
                itemPrice = current.ItemCost;
            }

            if (itemPrice == decimal.Zero)
                return;

            // Rounded to 2 decimals. For example, new price 126.5 on base 115 gives (1.1 - 1) *
            // 100, a 10 percent markup.
            decimal percentage = decimal.Round(((newSalesPrice / itemPrice) - decimal.One) * new decimal(100), 2);
            current.Markup = $"{percentage}%";
            ValidateNewSalesPrice(current);
        }

        /// <summary>
        /// Throws a plain Exception when the new sales price is below CurrentSalesPrice. The
        /// exception goes up through HandleCellValueChanged to the caller.
        /// </summary>
        private static void ValidateNewSalesPrice(InvoiceItemVO invoiceItem)
        {
            if (invoiceItem.NewSalesPrice < invoiceItem.CurrentSalesPrice)
            {
                throw new System.Exception(
                    "New sales price cannot be less than the current sales price");
            }
        }

        /// <summary>
        /// Rounds only when QuantityRound is true, to QuantityFraction digits, half to even: 2.345
        /// at 2 digits becomes 2.34.
        /// </summary>
        private static void QuantityRound(InvoiceItemVO invoiceItem, InvoiceVO invoice)
        {
            if (invoice?.InvoiceProperty?.QuantityRound == true)
            {
                invoiceItem.Quantity = Math.Round(
                    invoiceItem.Quantity,
                    invoice.InvoiceProperty.QuantityFraction);
            }
        }

        #endregion
    }
}
