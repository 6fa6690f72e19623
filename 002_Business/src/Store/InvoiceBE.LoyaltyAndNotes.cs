/*
 * Works out loyalty points for an invoice, prepares unposted and recycled invoices, fills in
 * invoice codes and notes, and picks item prices and perpetual-inventory accounts for posting.
 * LoyaltyPoint computes a base point total and hands it by reference to
 * CustomerClassificationExtraPointscalc before truncating it. SaveUnpostInvoice and
 * InvoiceItemRetrieval clean the item list and work on item quantities before stock is moved or
 * reversed. RemoveToRecycle reloads the invoice, checks that its stock has not been consumed,
 * reverses expiry dates and then unposts it. Most helpers read the shared invoiceSetting and _dao
 * members and change the invoice objects they are given.
 */
using Data.DAO;
using Business.Accounts;
using Business.Tools;
using Data;
using Data.CommonMethods;
using Data.DAO.Accounts;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Accounts;
using Data.VO.Settings;
using Data.VO.Store;
using NHibernate.Engine;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json;


namespace Business.Store
{
    public partial class InvoiceBE
    {
        /// <summary>
        /// In the invoice paid the loyalty points
        /// </summary>
        /// <param name="invoice"></param>
        private void LoyaltyPoint(ref InvoiceVO invoice)
        {
            // Unproxies the loaded loyalty record first, so the checks and assignments below work
            // on the real object and not on a lazy proxy.
            if (invoice.LoyaltyPoint != null)
            {
                invoice.LoyaltyPoint = invoice.LoyaltyPoint.Unproxy<LoyaltyPointVO>();
            }
            // Points are only calculated when loyalty is enabled both globally and on the invoice
            // property and the invoice has a customer. Otherwise any existing record is left as it
            // is.
            if (invoiceSetting.IsLoyaltyPointsEnabled && invoice.InvoiceProperty.IsLoyaltyPointsEnabled && invoice.CustomerSupplier != null)
            {
                if (invoice.LoyaltyPoint == null)
                    invoice.LoyaltyPoint = new LoyaltyPointVO();
                else
                    invoice.LoyaltyPoint = invoice.LoyaltyPoint.Unproxy<LoyaltyPointVO>();

                // Links the record to the current customer and invoice so it is saved against this
                // invoice even when the customer has changed.
                invoice.LoyaltyPoint.CustomerSupplier = invoice.CustomerSupplier;
                invoice.LoyaltyPoint.Invoice = invoice;

                // The earn rate is copied from the settings only for a new invoice or one that has
                // no points yet. An invoice that already earned points keeps its stored rates when
                // it is recalculated.
                if (invoice.Id == Guid.Empty || invoice.LoyaltyPoint.PointsIn == 0)
                {
                    invoice.LoyaltyPoint.EarnPoint = invoiceSetting.EarnPoint;
                    invoice.LoyaltyPoint.ForAmount = invoiceSetting.ForAmount;
                }

                // Stays a decimal through every calculation step and is only truncated after the
                // classification bonus is added.
                decimal pointTotal = 0;
                //calculation by invoice totals
                if (invoiceSetting.PointCalculationType == InvoiceSettingsVO.PointCalculationTypes.ByInvoice)
                {
                    // Only whole multiples of ForAmount count. Convert.ToInt32 rounds to the
                    // nearest even integer: net 250 with ForAmount 100 gives 2.5, which becomes 2,
                    // while 350 gives 4. This branch reads the rates from the settings and not
                    // from the stored record.
                    pointTotal = (Convert.ToInt32(invoice.TotalNetExcludingTax / invoiceSetting.ForAmount) * invoiceSetting.EarnPoint);
                }
                //calculation by items sum
                else if (invoiceSetting.PointCalculationType == InvoiceSettingsVO.PointCalculationTypes.ByItemsSum)
                {
                    // Only items flagged for loyalty add points here, each earning its own
                    // EarnPoint per unit of quantity. Other items add nothing.
                    foreach (InvoiceItemVO item in invoice.InvoiceItems)
                    {
                        if (item.Item.IsLoyaltyPointsEnabled)
                        {
                            pointTotal += item.Quantity * item.Item.EarnPoint;
                        }
                    }
                }
                else if (invoiceSetting.PointCalculationType == InvoiceSettingsVO.PointCalculationTypes.ByItemProperty)
                {
                    // Flagged items earn per unit as above. Any other line earns in proportion to
                    // its own net total, using the rates stored on the record: net 250, ForAmount
                    // 100 and EarnPoint 1 add 2.5 points, kept fractional for now.
                    foreach (InvoiceItemVO item in invoice.InvoiceItems)
                    {
                        if (item.Item.IsLoyaltyPointsEnabled)
                        {
                            pointTotal += item.Quantity * item.Item.EarnPoint;
                        }
                        else
                        {
                           pointTotal+=(item.TotalNetExcludingTax/ invoice.LoyaltyPoint.ForAmount * invoice.LoyaltyPoint.EarnPoint);
                        }
                    }
                }

                // Runs before truncation, so the classification bonus is added to the fractional
                // total.
                CustomerClassificationExtraPointscalc(ref invoice, ref pointTotal);

                // Truncates toward zero, so 48.9 becomes 48 points.
                pointTotal = Math.Truncate(pointTotal);
                invoice.LoyaltyPoint.PointsIn = Convert.ToInt32(pointTotal);

                

                // A sales return stores negative points, so it takes back what the original sale
                // earned.
                if (invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                    invoice.LoyaltyPoint.PointsIn = -invoice.LoyaltyPoint.PointsIn;
                // A zero result removes the loyalty record from the invoice instead of keeping an
                // empty one.
                if (invoice.LoyaltyPoint.PointsIn == 0)
                    invoice.LoyaltyPoint = null;
            }
        }



        /// <summary>
        /// Adds bonus points from the customer's classification to pointTotal in place. It needs
        /// invoice.LoyaltyPoint to be set already, which LoyaltyPoint does before calling it.
        /// </summary>
        private void CustomerClassificationExtraPointscalc(ref InvoiceVO invoice, ref decimal pointTotal)
        {
            if (invoice.CustomerSupplier.Classification != null)
            {
                Guid classificationId = invoice.CustomerSupplier.Classification.Id;
                // Takes the first classification setting whose classification matches the
                // customer's. If none matches, any rates already stored on the record are still
                // used below.
                LoyaltyPointSettingVO foundLoyaltyPointSetting = invoiceSetting.LoyaltyPointSettings.FirstOrDefault(o => o.Classification.Id == classificationId);
                if (foundLoyaltyPointSetting != null)
                {
                    // Uses the same rule as the base rate: classification rates are copied only
                    // for a new invoice or one with no points yet.
                    if (invoice.Id == Guid.Empty || invoice.LoyaltyPoint.PointsIn == 0)
                    {
                        invoice.LoyaltyPoint.ClassificationEarnPoint = foundLoyaltyPointSetting.EarnPoint;
                        invoice.LoyaltyPoint.ClassificationForEachPoint = foundLoyaltyPointSetting.ForEachPoint;
                    }
                }
                // Both classification values must be positive, which also keeps the division below
                // away from zero. For example, 40 points with ForEachPoint 10 and EarnPoint 2
                // become 40 + 40 / 10 * 2 = 48.
                if (invoice.LoyaltyPoint.ClassificationEarnPoint > 0 && invoice.LoyaltyPoint.ClassificationForEachPoint > 0)
                {
                    //Extra points for classification
                    pointTotal = pointTotal + (pointTotal / invoice.LoyaltyPoint.ClassificationForEachPoint) * invoice.LoyaltyPoint.ClassificationEarnPoint;
                }
            }
        }

        /// <summary>
        /// Save invoice as a unpost invoice, when this invoice is posted will decreace item balance same as in quotations and orders
        /// </summary>
        /// <param name="invoice"></param>
        /// <returns></returns>
        private async Task<InvoiceVO> SaveUnpostInvoice(InvoiceVO invoice)
        {
            // Drops lines with no item, because every step below reads the item's Id and units.
            invoice.InvoiceItems = invoice.InvoiceItems.Where(o => o.Item != null).ToList();

            IList<Guid> itemIdList = invoice.InvoiceItems
                .Select(o => o.Item.Id)
                .Distinct().ToList();
            // Loads the units for all distinct items in one call, and each line then keeps only
            // its own item's units.
            IList<ItemUnitVO> itemUnits = await new ItemUnitDAO().GetUnits(itemIdList, false);

            foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
            {
                invoiceItem.Item.Units = itemUnits.Where(o => o.Item.Id == invoiceItem.Item.Id).ToList();
                // Looks up the line's chosen unit among the item's units. A unit that is not
                // defined for the item stops the save with a FieldIsNull error naming the item
                // code and name.
                ItemUnitVO foundItemUnit = invoiceItem.Item.Units.FirstOrDefault(o =>
                         o.Unit != null && o.Unit.Id == invoiceItem.Unit.Id);
                if (foundItemUnit == null)
                {
                    throw new BEException(invoiceItem.Item.Code + "," + invoiceItem.Item.Name,
                                                BEException.MessageNumber.FieldIsNull);
                }

                // Converts the quantity into the base unit, which is the unit whose conversion
                // rate is 1. Three boxes at a rate of 12 give MainQuantity 36. Single throws
                // unless the item has exactly one unit with rate 1.
                if (foundItemUnit.ConversionRate != 1)
                {
                    invoiceItem.MainQuantity = invoiceItem.Quantity * foundItemUnit.ConversionRate;
                    invoiceItem.MainUnit = invoiceItem.Item.Units.Single(o => o.ConversionRate == 1).Unit;
                }

                else if (foundItemUnit.ConversionRate == 1)
                {
                    // A line already entered in the base unit keeps its quantity and unit.
                    invoiceItem.MainQuantity = invoiceItem.Quantity;
                    invoiceItem.MainUnit = foundItemUnit.Unit;
                }


            }

            return invoice;
        }

        /// <summary>
        /// Builds a new line copied from the given one, with an empty Id so it is treated as a new
        /// record. Any property not assigned here keeps whatever the parameterless constructor
        /// gives it.
        /// </summary>
        public InvoiceItemVO invoiceItemClone(InvoiceItemVO invoiceItem)
        {
            InvoiceItemVO emptyInvoiceItem = new InvoiceItemVO();
            emptyInvoiceItem.Id = Guid.Empty;
            emptyInvoiceItem.Item = invoiceItem.Item;
            emptyInvoiceItem.CostCenter = invoiceItem.CostCenter;
            emptyInvoiceItem.CostPrice = invoiceItem.CostPrice;
            emptyInvoiceItem.Count = invoiceItem.Count;
            emptyInvoiceItem.Discount = invoiceItem.Discount;
            emptyInvoiceItem.DiscountedMoney = invoiceItem.DiscountedMoney;
            emptyInvoiceItem.DiscountPercentage = invoiceItem.DiscountPercentage;
            emptyInvoiceItem.Invoice = invoiceItem.Invoice;
            emptyInvoiceItem.ItemAccount = invoiceItem.ItemAccount;
            emptyInvoiceItem.ItemColor = invoiceItem.ItemColor;
            emptyInvoiceItem.ItemCost = invoiceItem.ItemCost;
            emptyInvoiceItem.ItemExpiryDateIn = invoiceItem.ItemExpiryDateIn;
            emptyInvoiceItem.ItemExpiryDateOut = invoiceItem.ItemExpiryDateOut;
            emptyInvoiceItem.ItemPrice = invoiceItem.ItemPrice;
            emptyInvoiceItem.ItemSize = invoiceItem.ItemSize;
            emptyInvoiceItem.MainQuantity = invoiceItem.MainQuantity;
            emptyInvoiceItem.MainUnit = invoiceItem.MainUnit;
            emptyInvoiceItem.Note = invoiceItem.Note;
            emptyInvoiceItem.PercentageTax = invoiceItem.PercentageTax;
            emptyInvoiceItem.Quantity = invoiceItem.Quantity;
            emptyInvoiceItem.Reference = invoiceItem.Reference;
            emptyInvoiceItem.Store = invoiceItem.Store;
            emptyInvoiceItem.Tax = invoiceItem.Tax;
            emptyInvoiceItem.TaxAmount = invoiceItem.TaxAmount;
            emptyInvoiceItem.Unit = invoiceItem.Unit;

            return emptyInvoiceItem;
        }

        public async Task<String> RemoveToRecycle(InvoiceVO invoice)
        {
            // Returns an empty string for a null invoice, without deleting anything.
            if (invoice == null) return "";
            // An imported order or quotation on a property without a return type cannot be
            // deleted, and an ItemHasMovement error is raised.
            if (invoice.InvoiceProperty.ReturnType == InvoicePropertiesVO.ReturnTypes.None)
            {
                if (invoice.Kind == InvoiceVO.Kinds.Order || invoice.Kind == InvoiceVO.Kinds.Quotation)
                {
                    if (invoice.IsImported)
                    {
                        throw new BEException(invoice.Code, BEException.MessageNumber.ItemHasMovement);
                    }
                }
            }

            // The deletion reason is captured before the invoice is reloaded, because the reload
            // replaces the object that carried it.
            String deletedReason = invoice.DeletedReason;
            InvoiceDAO dao = new InvoiceDAO();

            invoice = await dao.GetInvoiceById(invoice.Id);
            if (!String.IsNullOrEmpty(deletedReason))
                invoice.DeletedReason = deletedReason;

            // Purchases and sales returns bring stock in. If any of their lines is counted as the
            // source of later movements, the delete is refused.
            if (invoice.Kind == InvoiceVO.Kinds.Purchase || invoice.Kind == InvoiceVO.Kinds.ReturnSale)
            {
                foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
                {
                    Int64 sourceMoves = await dao.GetInvoiceItemSourceCountBy(invoiceItem);
                    if (sourceMoves > 0)
                        throw new BEException(invoice.Code, BEException.MessageNumber.ItemHasMovement);
                }
            }

            //Reverse Item Expiry date
            await ItemExpiryDateOutUnpost(invoice, false);


            // The deleted flag is set before unposting so that InvoiceUnPost receives the invoice
            // already marked as deleted. Its result is returned to the caller.
            invoice.IsDeleted = true;

            // Invoice Unppost
            return await InvoiceUnPost(invoice, false, true, false);
        }

        /// <summary>
        /// Creates and persists a default invoice voucher property: code and number 1, book "A",
        /// marked default and posted, in the local currency, with the next IdNumber from the DAO.
        /// </summary>
        private async Task createDwfualtInvoiceProperty()
        {
            VoucherPropertiesBE voucherPropertiesBE = new VoucherPropertiesBE();
            CurrencyDAO daoCurrency = new CurrencyDAO();
            UserDAO daoUser = new UserDAO();

            VoucherPropertiesVO voucherProp = new VoucherPropertiesVO();
            voucherProp.SpecialNumber = 1;
            voucherProp.VoucherKind = VoucherVO.VoucherKinds.InvoiceVoucher;
            voucherProp.LocalName = "فاتورة";
            voucherProp.EnglishName = "Invoice Voucher";
            voucherProp.BookNumber = "A";
            voucherProp.Code = "1";
            voucherProp.Number = 1;
            voucherProp.IsDefault = 1;
            voucherProp.IsPost = true;
            voucherProp.IdNumber = await new VoucherPropertiesDAO().getLastIdNumber();
            voucherProp.Currency = await daoCurrency.GetCurrencyBy(CurrencyVO.Types.Local);
            await voucherPropertiesBE.Persist(voucherProp);
        }

        /// <summary>
        /// Picks the note text in priority order. An account-type item's own note comes first, then
        /// the invoice's note, then a generated "kind + code" label in the language chosen by
        /// RightToLeft.
        /// </summary>
        private string createInvoiceNote(string kindDescrption, string code, InvoiceItemVO invoiceItem)
        {
            if (invoiceItem != null && invoiceItem.Item.IsAccount && !string.IsNullOrEmpty(invoiceItem.Note))
            {
                return invoiceItem.Note;
            }
            else if (invoiceItem != null && !string.IsNullOrEmpty(invoiceItem.Invoice.Note))
            {
                return invoiceItem.Invoice.Note;
            }
            else if (AppBaseEntity.RightToLeft)
                return kindDescrption + " كود : " + code;
            return kindDescrption + " Code : " + code;
        }

        /// <summary>
        /// The right-to-left text also includes the item's name, code and note. The other text
        /// holds only the kind and the invoice code.
        /// </summary>
        private string createPerpetualInvoiceNote(string kindDescrption, string code, InvoiceItemVO invoiceItem)
        {

            if (AppBaseEntity.RightToLeft)
            {
                return $"{kindDescrption}, كود الفاتورة : {code}, المادة : {invoiceItem.Name} كود المادة: {invoiceItem.Item.Code} , {invoiceItem.Note}";
            }
            else
            {
                return kindDescrption + ", invoice Code : " + code;
            }
        }

        /// <summary>
        /// For each serial number issued out, posts a pair of voucher lines on the invoice's
        /// voucher: a debit to the item's cost account and a credit to its stock account, both at
        /// that serial's purchase price. Returns only the lines that have a serial list.
        /// </summary>
        private IList<InvoiceItemVO> createVoucherForSerialNumber(IList<InvoiceItemVO> invoiceItems)
        {
            IList<InvoiceItemVO> ret = new List<InvoiceItemVO>();
            foreach (var invoiceItem in invoiceItems)
            {
                if (invoiceItem.ItemSerialNumbersOut != null)
                {
                    foreach (var itemSerialNumber in invoiceItem.ItemSerialNumbersOut)
                    {

                        decimal amount = itemSerialNumber.ItemPurchasePrice;

                        VoucherItemVO voucherItem = new VoucherItemVO();


                        voucherItem.Account = invoiceItem.Item.CostAccount;
                        voucherItem.InputDebit = amount;
                        voucherItem.Note = "Serial Number : " + itemSerialNumber.SerialNumber;
                        voucherItem.VoucherMain = invoiceItem.Invoice.Voucher;
                        invoiceItem.Invoice.Voucher.VoucherItems.Add(voucherItem);

                        voucherItem = new VoucherItemVO();
                        voucherItem.Account = invoiceItem.Item.StockAccount;
                        voucherItem.InputCredit = amount;
                        voucherItem.VoucherMain = invoiceItem.Invoice.Voucher;
                        invoiceItem.Invoice.Voucher.VoucherItems.Add(voucherItem);

                        invoiceItem.ItemProfit = invoiceItem.ItemPrice - invoiceItem.CostPrice;
                        // A zero or negative cost is replaced by 1 as the divisor. A price of 120
                        // with a cost of 100 gives a profit of 20 and a margin of 20.
                        invoiceItem.ItemProfitMargin = invoiceItem.ItemProfit / (invoiceItem.CostPrice > 0 ? invoiceItem.CostPrice : 1 ) * 100;
                    }
                    ret.Add(invoiceItem);
                }
            }

            return ret;
        }


        private async Task DoWork(InvoiceVO invoice)
        {
            await InvoiceTeacherPost(invoice);
        }

        /// <summary>
        /// Returns null for no customer. Otherwise it returns the customer's own account when it
        /// has a non-empty Id, or else the parent's account, which needs Parent to be set.
        /// </summary>
        private AccountVO getCustomerAccount(CustomerSupplierVO customerSupplier)
        {
            if (customerSupplier == null)
                return null;
            else if (customerSupplier.Account != null && customerSupplier.Account.Id != Guid.Empty)
                return customerSupplier.Account;
            else
            {
                customerSupplier.Parent = customerSupplier.Parent.Unproxy<CustomerSupplierVO>();
                return customerSupplier.Parent.Account;
            }
        }

        /// <summary>
        /// Only sales, sales returns and orders get a card price. Any other kind, and any order on
        /// a return-only property, get 0.
        /// </summary>
        private decimal GetitemPriceFromItemCard(InvoiceVO.Kinds kind, ItemVO item, ItemAttributeVO secondaryUnit, InvoiceVO invoice = null)
        {
            decimal itemPrice = 0;

            if (kind == InvoiceVO.Kinds.Sale
                || kind == InvoiceVO.Kinds.ReturnSale || kind == InvoiceVO.Kinds.Order)
            {
                if (kind == InvoiceVO.Kinds.Order && invoice != null && invoice.InvoiceProperty.IsReturnOnly)
                {
                    return 0;


                }
                new InvoiceDAO();

                bool priceCalulated = false;

                // The SalePrice and PurchasePrice policies already give a price for the chosen
                // unit. The other policies give a base-unit price, which is scaled below. A policy
                // not listed here leaves the price at 0.
                switch (item.SalePricePolicy)
                {
                    case ItemVO.SalePricePolicies.SalePrice:
                        getItemSalePrice(item, secondaryUnit, ref itemPrice);
                        priceCalulated = true;
                        break;
                    case ItemVO.SalePricePolicies.PurchasePrice:
                        getItemPurchasePrice(item, secondaryUnit, ref itemPrice);
                        priceCalulated = true;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.SpecialPrice:
                        itemPrice = item.SpecialPrice;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.WholesalePrice:
                        itemPrice = item.WholesalePrice;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.WholesalePriceHalf:
                        itemPrice = item.WholesalePriceHalf;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.CostPrice:
                        itemPrice = item.CostPrice;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.Average:
                        itemPrice = item.AveragePrice;
                        break;
                    case Data.VO.Store.ItemVO.SalePricePolicies.LastEntryPrice:
                        itemPrice = item.LastEntryPrice;
                        break;
                    default:
                        break;
                }

                if (!priceCalulated)
                {
                    // Scales a base-unit price to the secondary unit. A wholesale price of 5 with
                    // a unit rate of 12 gives 60. No scaling is done when no secondary unit is
                    // given.
                    if (secondaryUnit != null)
                    {
                        ItemUnitVO itemUnit = item.Units.FirstOrDefault(o =>
                        o.Unit.Id == secondaryUnit.Id);
                        itemPrice *= itemUnit.ConversionRate;
                    }
                }

                return itemPrice;
            }

            return 0;
        }

        /// <summary>
        /// Uses the secondary unit's row, or the base unit (rate 1) when no secondary unit is
        /// given. A positive price set on that unit wins. Otherwise the item's purchase price times
        /// the unit rate is used, so 4 × 6 = 24.
        /// </summary>
        private void getItemPurchasePrice(ItemVO item, ItemAttributeVO secondaryUnit, ref decimal price)
        {
            ItemUnitVO itemUnit = null;
            if (secondaryUnit != null)
            {
                itemUnit = item.Units.FirstOrDefault(o => o.Unit.Id == secondaryUnit.Id);
            }
            else
            {
                itemUnit = item.Units.FirstOrDefault(o => o.ConversionRate == 1);
            }

            if (itemUnit != null && itemUnit.PurchasePrice >0)
            {
                price = itemUnit.PurchasePrice;
            }
            else
            {
                price = item.PurchasePrice * itemUnit.ConversionRate;
            }
        }

        /// <summary>
        /// Works like getItemPurchasePrice but with sale prices: a positive unit sale price first,
        /// otherwise the item sale price times the unit's conversion rate.
        /// </summary>
        private void getItemSalePrice(ItemVO item, ItemAttributeVO secondaryUnit, ref decimal price)
        {
            ItemUnitVO itemUnit = null;
            if (secondaryUnit != null)
            {
                itemUnit = item.Units.FirstOrDefault(o => o.Unit.Id == secondaryUnit.Id);
            }
            else
            {
                itemUnit = item.Units.FirstOrDefault(o => o.ConversionRate == 1);
            }

            if (itemUnit != null && itemUnit.SalePrice > 0)
            {
                price = itemUnit.SalePrice;
            }
            else
            {
                price = item.SalePrice * itemUnit.ConversionRate;
            }
        }

        /// <summary>
        /// Uses up the base-unit quantity from the source lines in the order the caller gives them,
        /// links each part through an InvoiceItemSourceVO, and returns the total cost. For 10 units
        /// against sources with 4 left at 5 and 8 left at 6, it returns 4×5 + 6×6 = 56, with links
        /// for 4 and 6.
        /// </summary>
        private decimal getItemPricePerpetual(InvoiceItemVO invoiceItem, ref IList<InvoiceItemVO> invoiceItemList, InvoiceSettingsVO.StockPolicies policy)
        {

            decimal ret = 0;
            decimal qnt = invoiceItem.MainQuantity;
            decimal itemQntPrev = 0;

            // Earlier links are cleared so that a recalculation does not duplicate them.
            invoiceItem.InvoiceItemSources.Clear();

            foreach (InvoiceItemVO invoiceItemSource in invoiceItemList)
            {
                if (qnt > 0 && invoiceItemSource.QuantityLeft > 0)
                {
                    if (invoiceItemSource.QuantityLeft - qnt >= 0)
                        itemQntPrev = qnt;
                    else
                        itemQntPrev = invoiceItemSource.QuantityLeft;

                    //When stocking out, if policy average, then the cost price most be average price.
                    if (policy == InvoiceSettingsVO.StockPolicies.Average)
                    {
                        // Under the average policy every part is costed at the item's current
                        // average price, whatever the source's own price.
                        ret += invoiceItem.Item.AveragePrice * itemQntPrev;
                    }
                    else
                    {
                        ret += invoiceItemSource.ItemPrice * itemQntPrev;
                    }

                    qnt = qnt - itemQntPrev;

                    InvoiceItemSourceVO fifo = new InvoiceItemSourceVO()
                    {
                        InvoiceItem = invoiceItem,
                        InvoiceItemSource = invoiceItemSource,
                        QuantitySold = itemQntPrev,
                    };

                    invoiceItem.InvoiceItemSources.Add(fifo);
                }
                else if (qnt == 0)
                    return ret;
            }

            // Stock that cannot cover the full quantity stops the process with NoQuantityInStock,
            // naming the item.
            if (qnt > 0)
            {
                throw new BEException((invoiceItem.Item.Code + " : " + invoiceItem.Item.Name), BEException.MessageNumber.NoQuantityInStock);
            }

            return ret;
        }

        /// <summary>
        /// Fills in the invoice code for the given property. The last stored code is used, or
        /// SpecialNumber when there is none and it is positive, and this is passed through
        /// GetLastDigitAsync.
        /// </summary>
        async Task<InvoiceVO> getLastCodeNumber(InvoiceVO invoice, InvoicePropertiesVO invoiceProperty)
        {

            invoice.Code = await _dao.GetLastInvoiceCode(invoiceProperty.Id).ConfigureAwait(false);

            if (string.IsNullOrEmpty(invoice.Code) && invoiceProperty.SpecialNumber > 0)
                invoice.Code = invoiceProperty.SpecialNumber.ToString();
            invoice.Code = await invoice.Code.GetLastDigitAsync();
            // The property and kind are set before the existence check, so isCodeExist sees the
            // complete invoice.
            invoice.InvoiceProperty = invoiceProperty;
            invoice.Kind = invoiceProperty.InvoiceKind;


            // Calls GetLastDigitAsync again until the code is unused. The loop only ends when that
            // call gives a different code each time.
            while (await _dao.isCodeExist(invoice))
            {
                invoice.Code = await invoice.Code.GetLastDigitAsync();
            }

            return invoice;
        }

        /// <summary>
        /// Items with their own perpetual accounts credit their stock account, which is unproxied
        /// first. Other items use the property's stock account.
        /// </summary>
        private AccountVO GetPerpetualAccountCredit(ItemVO item, InvoicePropertiesVO invoiceProperty)
        {
            if (item.PerpetualItemAccount)
            {
                item.StockAccount = item.StockAccount.Unproxy<AccountVO>();
                return item.StockAccount;
            }
            else
                return invoiceProperty.AccountStock;
        }

        private AccountVO GetPerpetualAccountDebit_SaleReturn(ItemVO item, InvoicePropertiesVO invoiceProperty)
        {
            if (item.PerpetualItemAccount)
            {
                item.StockAccount = item.StockAccount.Unproxy<AccountVO>();
                return item.StockAccount;
            }
            else
                return invoiceProperty.AccountStock;
        }

        /// <summary>
        /// When the invoice has a delivery-note temporary account, the invoice's credit account is
        /// returned. Otherwise it returns the item's cost account or the property's cost account,
        /// unproxied.
        /// </summary>
        private AccountVO GetPerpetualAccountDebit(ItemVO item, InvoiceVO invoice)
        {
            if (GetDeliveryTempAccount_DeliveryNote(invoice) != null)
                return invoice.AccountCredit;
            else if (item.PerpetualItemAccount)
            {
                item.CostAccount = item.CostAccount.Unproxy<AccountVO>();
                return item.CostAccount;
            }
            else
            {
                invoice.InvoiceProperty.AccountCost = invoice.InvoiceProperty.AccountCost.Unproxy<AccountVO>();
                return invoice.InvoiceProperty.AccountCost;
            }
        }



        private AccountVO GetStockAccountForPrepetual(InvoiceItemVO invoiceItem)
        {
            if (invoiceItem.Item.PerpetualItemAccount)
                return invoiceItem.Item.StockAccount;
            else
                return invoiceItem.Invoice.InvoiceProperty.AccountStock;
        }

        /// <summary>
        /// The goods-receipt temporary account comes first. Otherwise it returns the item's stock
        /// account for items with their own accounts, or else the invoice's debit account.
        /// </summary>
        private AccountVO GetStockAccountForPrepetual_ReturnSale_debit(InvoiceVO invoice, InvoiceItemVO invoiceItem)
        {
            AccountVO deliveryTempAccount = GetDeliveryTempAccount_GoodsReceiptNote(invoice);
            if (deliveryTempAccount != null)
                return deliveryTempAccount;

            if (invoiceItem.Item.PerpetualItemAccount)
            {

                return invoiceItem.Item.StockAccount;
            }
            else
                return invoiceItem.Invoice.AccountDebit;
        }

        /// <summary>
        /// The delivery-note temporary account comes first. Items with their own accounts then use
        /// the purchase-return account on purchase returns and the sale-return account on every
        /// other kind. Other items use the property's stock account.
        /// </summary>
        private AccountVO GetStockAccountForPrepetual_Return(InvoiceItemVO invoiceItem)
        {

            AccountVO deliveryTempAccount = GetDeliveryTempAccount_DeliveryNote(invoiceItem.Invoice);
            if (deliveryTempAccount != null)
                return deliveryTempAccount;

            if (invoiceItem.Item.PerpetualItemAccount)
            {
                if (invoiceItem.Invoice.Kind == InvoiceVO.Kinds.ReturnPurchase)
                {
                    return invoiceItem.Item.PurchaseReturnAccount;
                }
                else
                {
                    return invoiceItem.Item.SaleReturnAccount;
                }
            }
            else
                return invoiceItem.Invoice.InvoiceProperty.AccountStock;
        }

        private AccountVO GetStockAccountForPrepetual_SaleReturn(InvoiceItemVO invoiceItem)
        {
            if (invoiceItem.Item.PerpetualItemAccount)
                return invoiceItem.Item.SaleReturnAccount;
            else
                return invoiceItem.Invoice.InvoiceProperty.AccountStock;
        }

        private AccountVO GetStockAccountForPrepetual_ReturnSale(InvoiceItemVO invoiceItem)
        {
            if (invoiceItem.Item.PerpetualItemAccount)
                return invoiceItem.Item.CostAccount;
            else
                return invoiceItem.Invoice.InvoiceProperty.AccountCost;
        }


        /// <summary>
        /// For point-of-sale properties only: when SpecialNumber exactly matches the text of
        /// MaxTicketNumber, it is reset to "0". A maximum of 999 resets "999" but not "0999".
        /// </summary>
        private void invoiceIsCashedUp(ref InvoiceVO invoice)
        {
            if (invoice.InvoiceProperty.IsPointOfSale)
            {
                if (invoice.InvoiceProperty.MaxTicketNumber.ToString().Equals(invoice.SpecialNumber))
                    invoice.SpecialNumber = "0";
            }
        }
        /// <summary>
        /// Reverses the stock effect of the invoice items and recalculates the average prices
        /// </summary>
        /// <returns></returns>
        /// 
        private async Task<InvoiceVO> InvoiceItemRetrieval(InvoiceVO invoice)
        {
            // Remove empty item
            invoice.InvoiceItems = invoice.InvoiceItems.Where(o => o.Item != null).ToList();

            InvoiceDAO invoiceDAO = new InvoiceDAO();
            // Services and direct invoices skip the item balance changes but still clear their
            // sources and order links.
            bool isServicesType = invoice.Type == InvoiceVO.InvoiceTypes.ServicesInvoice
                               || invoice.Type == InvoiceVO.InvoiceTypes.DirectInvoice;

            foreach (InvoiceItemVO invoiceItem in invoice.InvoiceItems)
            {
                if (!isServicesType)
                {
                    // Undoes the stock effect: sales and purchase returns took stock out, so it is
                    // added back, and other kinds put it in, so it is taken away. Reversing a sale
                    // of 5 raises TotalBalance by 5.
                    if (invoice.Kind == InvoiceVO.Kinds.Sale || invoice.Kind == InvoiceVO.Kinds.ReturnPurchase)
                    {

                        invoiceItem.Item.TotalBalance += invoiceItem.MainQuantity;
                    }
                    else
                    {
                        invoiceItem.Item.TotalBalance -= invoiceItem.MainQuantity;
                    }
                }

                if (invoiceItem.InvoiceItemSources != null)
                {
                    invoiceItem.InvoiceItemSources.Clear();
                }

                if (invoiceItem.OrderItemSource != null)
                {
                    // Gives back the delivered quantity on the originating order line, in the
                    // line's own unit rather than the base unit.
                    invoiceItem.OrderItemSource.QuantityDelivered -= invoiceItem.Quantity;
                }
            }

            // Average prices are recalculated only after every line's balance has been reversed.
            invoice = await averagePrice_UnpostCalc(invoice);

            return invoice;
        }
    }
}
