/*
 * Turns a stock count into adjustment invoices, and turns flat query rows into invoice items and
 * invoice screen data. GenerateInvoiceForStockAdjustment builds a cash sale invoice and a cash
 * purchase invoice from the item settings. It compares each counted balance with the recorded
 * balance to send the line to one of them, and prices it through GetItemPriceForStockAdjustment
 * and PricePolicy. It persists only an invoice that received lines. GetInvoiceItem,
 * ConvertListToInvoiceItem and GetInvoiceObjectLoadList read the object arrays from the data layer
 * by position, so their column and result-set order must match the queries. Lock toggles and
 * stores an invoice's lock flag, and GetDiscount checks a discount formula against a cap.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.Accounts;
using System.Threading.Tasks;

namespace Business.Store
{
    public partial class InvoiceBE
    {

        /// <summary>
        /// Needs at least one movement line, because list[0] is read before any filtering, so an
        /// empty list throws. Returns one text line for each invoice saved, or an empty string when
        /// no counted balance differs from the recorded one.
        /// </summary>
        public async Task<string> GenerateInvoiceForStockAdjustment(IList<InvoiceItemMovementVO> list, DateTime invoiceDate, BranchVO branch)
        {
            // The settings are read once and used three ways: the sale invoice properties, the
            // purchase invoice properties, and the sale and purchase price policies used later for
            // each line's price.
            var itemSetting = await new Data.DAO.Settings.ItemSettingDAO().GetItemSetting();
            var saleInvoice = new InvoiceVO();
            var daoItem = new ItemDAO();
            var daoInvoiceProperty = new InvoicePropertiesDAO();
            InvoicePropertiesVO invoiceProperty;
            // Invoice properties set in the item settings take priority; otherwise the default
            // properties for the Sale kind are loaded.
            if (itemSetting.InvoiceSale != null)
                invoiceProperty = itemSetting.InvoiceSale;
            else
                invoiceProperty = await daoInvoiceProperty.GetInvoicePropertyDefault(InvoiceVO.Kinds.Sale);
            string msg = "";
            // The fields assigned after this call replace any value GetNewInvoice gave them, so
            // both adjustment invoices are always cash, rate 1, with book number and document "R".
            saleInvoice = await GetNewInvoice(invoiceProperty);

            saleInvoice.Type = InvoiceVO.InvoiceTypes.Cash;
            saleInvoice.Currency = invoiceProperty.Currency;
            saleInvoice.InvoiceDate = invoiceDate;
            saleInvoice.CurrencyEquivalent = 1;
            saleInvoice.BookNumber = "R";
            saleInvoice.Document = "R";
            // The note language follows AppBaseEntity.RightToLeft; msg is reused for the purchase
            // invoice note and each line's first note, and is reset before the result text is
            // built.
            if (AppBaseEntity.RightToLeft)
                msg = "التسوية الجردية";
            else
                msg = "Stock adjustment";
            saleInvoice.Note = msg;
            saleInvoice.Branch = branch;

            var purchaseInvoice = new InvoiceVO();

            // invoiceProperty is reused for the purchase side; the sale invoice has already taken
            // its currency, so reassigning the variable does not change it.
            if (itemSetting.InvoicePurchase != null)
                invoiceProperty = itemSetting.InvoicePurchase;
            else
                invoiceProperty = await daoInvoiceProperty.GetInvoicePropertyDefault(InvoiceVO.Kinds.Purchase);

            purchaseInvoice = await GetNewInvoice(invoiceProperty);

            purchaseInvoice.Type = InvoiceVO.InvoiceTypes.Cash;
            purchaseInvoice.Currency = invoiceProperty.Currency;
            purchaseInvoice.InvoiceDate = invoiceDate;
            purchaseInvoice.CurrencyEquivalent = 1;
            purchaseInvoice.BookNumber = "R";
            purchaseInvoice.Document = "R";
            purchaseInvoice.Note = msg;
            purchaseInvoice.Branch = branch;



            // The store comes from the first movement line only, and every adjustment line on both
            // invoices is posted to it; when that line has no store, the main store is loaded
            // instead.
            var store = list[0].Store;
            if (store == null)
            {
                var daoStore = new StoreDAO();
                store = await daoStore.GetmainStore();
            }


            // Lines with no counted balance are dropped, so an item nobody counted never produces
            // an invoice line.
            list = list.Where(o => o.ActualItemBalance != null).ToList();
            var itemsIds = list.Where(o => o.ActualItemBalance != null).Select(o => o.Item.Id).Distinct().ToList();
            // Each item is loaded once, by its distinct id, because PricePolicy reads prices from
            // the full item rather than from the movement's item reference.
            var items = await daoItem.GetBy(itemsIds);

            var invoiceItem = new InvoiceItemVO();
            var isSaleInvoiceCreated = false;
            bool savePurchaseInvoice = false;
            foreach (InvoiceItemMovementVO invoiceItemMovement in list)
            {
                invoiceItem = new InvoiceItemVO();
                invoiceItem.Item = items.Where(o => o.Id == invoiceItemMovement.Item.Id).FirstOrDefault();
                invoiceItem.Store = store;
                invoiceItem.Note = msg;
                invoiceItem.Unit = invoiceItemMovement.Unit;
                // The colour is copied only when one is set with a non-empty id; otherwise the
                // line keeps no colour.
                if (invoiceItemMovement.Item.Color is not null && invoiceItemMovement.Item.Color.Id != Guid.Empty)
                    invoiceItem.ItemColor = invoiceItemMovement.Item.Color;


                if (invoiceItemMovement.ActualItemBalance.HasValue)
                {
                    // Despite its name, this holds the counted quantity (0 if null), and every
                    // branch below subtracts it from or compares it with the recorded
                    // BalanceTotal.
                    var balanceBeforeAdjustment = invoiceItemMovement.ActualItemBalance ?? 0;

                    // Counted stock is positive but below the record, so the shortage goes on the
                    // sale invoice at the sale-policy price: recorded 10, counted 7 gives quantity
                    // 3.
                    if (invoiceItemMovement.ActualItemBalance > 0 && invoiceItemMovement.ActualItemBalance < invoiceItemMovement.BalanceTotal)
                    {
                        invoiceItem.Quantity = Math.Abs((invoiceItemMovement.BalanceTotal - balanceBeforeAdjustment));
                        invoiceItem.ItemPrice = GetItemPriceForStockAdjustment(itemSetting, invoiceItem.Item, true);
                        saleInvoice.InvoiceItems.Add(invoiceItem);
                        isSaleInvoiceCreated = true;
                    }
                    else if (invoiceItemMovement.ActualItemBalance == 0 && invoiceItemMovement.BalanceTotal > 0)
                    {
                        invoiceItem.Quantity = Math.Abs(invoiceItemMovement.BalanceTotal);
                        invoiceItem.ItemPrice = GetItemPriceForStockAdjustment(itemSetting, invoiceItem.Item, true);
                        saleInvoice.InvoiceItems.Add(invoiceItem);
                        isSaleInvoiceCreated = true;
                    }
                    else if (invoiceItemMovement.ActualItemBalance > 0 && invoiceItemMovement.ActualItemBalance > invoiceItemMovement.BalanceTotal)
                    {
                        invoiceItem.Quantity = Math.Abs((balanceBeforeAdjustment - invoiceItemMovement.BalanceTotal));
                        invoiceItem.ItemPrice = GetItemPriceForStockAdjustment(itemSetting, invoiceItem.Item, false);
                        purchaseInvoice.InvoiceItems.Add(invoiceItem);
                        savePurchaseInvoice = true;
                    }
                    else if (invoiceItemMovement.ActualItemBalance == 0 && invoiceItemMovement.BalanceTotal < 0)
                    {
                        invoiceItem.Quantity = Math.Abs(invoiceItemMovement.BalanceTotal);
                        invoiceItem.ItemPrice = GetItemPriceForStockAdjustment(itemSetting, invoiceItem.Item, false);
                        purchaseInvoice.InvoiceItems.Add(invoiceItem);
                        savePurchaseInvoice = true;
                    }

                    // This replaces the line note set earlier. A line already added to an invoice
                    // is the same object, so the saved line carries this note. When no branch
                    // matched (counted equals recorded, counted negative, or both zero), the line
                    // is built but added to neither invoice.
                    invoiceItem.Note = $"Balance Total: {Decimal.Round(invoiceItemMovement.BalanceTotal, 2)}, Actual Balance: {Decimal.Round((decimal)invoiceItemMovement.ActualItemBalance, 2)}";
                }
            }

            // msg is cleared so the returned text lists only the invoices saved below.
            msg = "";
            if (isSaleInvoiceCreated)
            {
                // The sale invoice is saved before the purchase invoice. Each saved invoice adds
                // one line made of Persist's result, a label, the invoice code and a newline.
                var invoiceCode = await this.Persist(saleInvoice, true);
                msg = invoiceCode + " sale Invoice Code : " + saleInvoice.Code + " was created  \n";
            }

            if (savePurchaseInvoice)
            {
                var invoiceCode = await this.Persist(purchaseInvoice, true);
                msg = msg + invoiceCode + "Purchase Invoice Code : " + purchaseInvoice.Code + " was created  \n";
            }
            return msg;
        }

        /// <summary>
        /// Always throws a BEException carrying the item name and the ItemHasNoExpiryFeature
        /// message number; it never returns a string.
        /// </summary>
        public string GetItemHasNoExpiryFeatureMessage(ItemVO item)
        {
            throw new BEException(item.Name, BEException.MessageNumber.ItemHasNoExpiryFeature);
        }

        /// <summary>
        /// Returns false without writing for a null invoice or one with an empty id. Otherwise it
        /// flips IsLocked in memory, writes only that column through UpdateAsync, and returns the
        /// new state, so false also means "now unlocked".
        /// </summary>
        public async Task<bool> Lock(InvoiceVO invoice)
        {
            if (invoice == null || invoice.Id == Guid.Empty)
                return false;

            invoice.IsLocked = !invoice.IsLocked;
            await _dao.UpdateAsync(invoice, nameof(invoice.IsLocked), invoice.IsLocked);
            return invoice.IsLocked;


        }

        /// <summary>
        /// Sale lines use the sale price policy and purchase lines use the purchase policy. Both go
        /// through PricePolicy, so the purchase policy setting shares the SalePricePolicies enum.
        /// </summary>
        private decimal GetItemPriceForStockAdjustment(Data.VO.Settings.ItemSettingVO itemSetting, ItemVO item, bool isSaleInvoice)
        {
            if (isSaleInvoice)
                return PricePolicy(itemSetting.SalePricePolicy, item);

            return PricePolicy(itemSetting.PurchasePricePolicy, item);

        }

        /// <summary>
        /// Maps a policy to one stored price of the item. None and any value not listed give 0, so
        /// an adjustment line can be saved with a zero price.
        /// </summary>
        private decimal PricePolicy(ItemVO.SalePricePolicies salePricePolicy, ItemVO item)
        {
            switch (salePricePolicy)
            {
                case ItemVO.SalePricePolicies.None:
                    return default(decimal);
                case ItemVO.SalePricePolicies.CostPrice:
                    return item.CostPrice;
                case ItemVO.SalePricePolicies.PurchasePrice:
                    return item.PurchasePrice;
                case ItemVO.SalePricePolicies.SalePrice:
                    return item.SalePrice;
                case ItemVO.SalePricePolicies.SpecialPrice:
                    return item.SpecialPrice;
                case ItemVO.SalePricePolicies.WholesalePrice:
                    return item.WholesalePrice;
                case ItemVO.SalePricePolicies.WholesalePriceHalf:
                    return item.WholesalePrice;
                case ItemVO.SalePricePolicies.Average:
                    return item.AveragePrice;
                case ItemVO.SalePricePolicies.LastEntryPrice:
                    return item.LastEntryPrice;
                default:
                    return default(decimal);
            }
        }

        /// <summary>
        /// A formula of "0", "0." or "0," returns 0 before the calculator is built. Any other
        /// formula is evaluated against the total. A result above the allowed percentage returns -1
        /// as a signal, not a discount. For example, total 200 and result 30 give 15%, so a cap of
        /// 10 returns -1 and a cap of 0 (no cap) returns 30.
        /// </summary>
        public decimal GetDiscount(string formula, decimal total, decimal maxDiscount)
        {

            if (formula.Equals("0") || formula.Equals("0.") || formula.Equals("0,"))
                return 0;

            Business.Helpers.Calculations calc = new Business.Helpers.Calculations();

            double result = calc.FormulaCalculation(formula, total, false);

            if (result == 0)
                return 0;

            // The division is done in double, so a total of 0 gives infinity instead of throwing;
            // with a positive cap that case returns -1.
            double discountPercent = result * 100 / (double)total;

            if (maxDiscount > 0 && discountPercent > (double)maxDiscount)
                return -1;

            return (decimal)result;

        }

        /// <summary>
        /// Each row is read with a moving index ndx. Optional column groups are either read or
        /// skipped by their fixed width (3, 3, 2, 10 and 4 columns), so every later column stays
        /// aligned whether or not a group is null.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItem(string code, List<Guid> invoiceIds)
        {
            var list = await _dao.GetInvoiceItemsBy(code, invoiceIds);
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();

            // A null result from the query gives an empty list, never null.
            if (list == null)
                return invoiceItemList;

            var ndx = 0;

            foreach (object[] obj in list)
            {
                // The index restarts at 0 for each row, because each row is a separate array with
                // the same layout.
                ndx = 0;
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Id = (Guid)obj[ndx++];
                invoiceItem.ItemPrice = Convert.ToDecimal(obj[ndx++]);
                invoiceItem.DiscountedMoney = Convert.ToDecimal(obj[ndx++]);
                invoiceItem.Quantity = Convert.ToDecimal(obj[ndx++]);
                invoiceItem.TaxAmount = Convert.ToDecimal(obj[ndx++]);
                invoiceItem.Total = Convert.ToDecimal(obj[ndx++]);
                invoiceItem.Item = new ItemVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]), Code = Convert.ToString(obj[ndx++]) };
                invoiceItem.Store = new StoreVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                invoiceItem.Item.ItemGroup = new StoreVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                invoiceItem.Unit = new ItemAttributeVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                invoiceItem.ItemColor = new ItemAttributeVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                invoiceItem.ItemSize = new ItemAttributeVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                // Whether the line's cost centre is present depends only on its first column (the
                // code); when it is null, the 3 columns are skipped without being read.
                if (obj[ndx] != null)
                    invoiceItem.CostCenter = new CostCenterVO() { Code = Convert.ToString(obj[ndx++]), LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                else
                    ndx = ndx + 3;
                // The account code column is converted with ToInt64, so the query must return a
                // numeric account code there.
                if (obj[ndx] != null)
                    invoiceItem.ItemAccount = new AccountVO() { Code = Convert.ToInt64(obj[ndx++]), LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                else
                    ndx = ndx + 3;
                invoiceItem.Invoice = new InvoiceVO();
                invoiceItem.Invoice.Id = (Guid)obj[ndx++];
                invoiceItem.Invoice.Code = Convert.ToString(obj[ndx++]);
                invoiceItem.Invoice.InvoiceDate = Convert.ToDateTime(obj[ndx++]);
                invoiceItem.Invoice.InvoiceTime = Convert.ToDateTime(obj[ndx++]);
                if (obj[ndx] != null)
                    invoiceItem.Invoice.Representative = new Data.VO.Accounts.Representative.RepresentativeVO() { LocalName = Convert.ToString(obj[ndx++]), EnglishName = Convert.ToString(obj[ndx++]) };
                else
                    ndx = ndx + 2;
                // Invoice totals, cash-up and cost centre are read only for the first row of each
                // invoice. Later rows of the same invoice get their own InvoiceVO with those
                // fields left at defaults, and their trailing columns are not read.
                if (invoiceItemList.Any(x => x.Invoice.Id == invoiceItem.Invoice.Id))
                    invoiceItemList.Add(invoiceItem);
                else
                {
                    invoiceItem.Invoice.InvoiceTotal = Convert.ToDecimal(obj[ndx++]);
                    invoiceItem.Invoice.DiscountedMoney = Convert.ToDecimal(obj[ndx++]);
                    // This is a direct unboxing cast, not a Convert call, so the column must hold
                    // the enum or its exact underlying integer type.
                    invoiceItem.Invoice.Type = (InvoiceVO.InvoiceTypes)obj[ndx++];
                    invoiceItem.Invoice.CashPaid = Convert.ToDecimal(obj[ndx++]);
                    invoiceItem.Invoice.AmountCardPaid = Convert.ToDecimal(obj[ndx++]);
                    invoiceItem.Invoice.AmountCreditPaid = Convert.ToDecimal(obj[ndx++]);
                    // The cash-up group is 10 columns, read in this fixed order, or skipped as a
                    // block when its id column is null.
                    if (obj[ndx] != null)
                    {
                        invoiceItem.Invoice.CashUp = new Data.VO.Accounts.Cashup.CashUpVO();
                        invoiceItem.Invoice.CashUp.Id = (Guid)obj[ndx++];
                        invoiceItem.Invoice.CashUp.Number = Convert.ToInt32(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.CashUpTo = Convert.ToDateTime(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.CashUpFrom = Convert.ToDateTime(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.CashTotal = Convert.ToDecimal(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.MultiCashTotal = Convert.ToDecimal(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.CardTotal = Convert.ToDecimal(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.MultiCardTotal = Convert.ToDecimal(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.SalesTotal = Convert.ToDecimal(obj[ndx++]);
                        invoiceItem.Invoice.CashUp.ReturnInvoicesTotal = Convert.ToDecimal(obj[ndx++]);
                    }
                    else
                        ndx += 10;
                    // The invoice cost centre group is 4 columns: id, code, local name and English
                    // name.
                    if (obj[ndx] != null)
                    {
                        invoiceItem.Invoice.CostCenter = new CostCenterVO();
                        invoiceItem.Invoice.CostCenter.Id = (Guid)obj[ndx++];
                        invoiceItem.Invoice.CostCenter.Code = Convert.ToString(obj[ndx++]);
                        invoiceItem.Invoice.CostCenter.LocalName = Convert.ToString(obj[ndx++]);
                        invoiceItem.Invoice.CostCenter.EnglishName = Convert.ToString(obj[ndx++]);
                    }
                    else
                        ndx += 4;

                    invoiceItemList.Add(invoiceItem);
                }

            }
            return invoiceItemList;
        }

        /// <summary>
        /// The return query's rows must follow the fixed column layout that
        /// ConvertListToInvoiceItem expects, including the returned-quantity and item id columns.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetInvoiceItemsForReturn(string code, List<Guid> invoiceIds)
        {
            var list = await _dao.GetInvoiceItemsForReturn(code, invoiceIds);
            return ConvertListToInvoiceItem(list);
        }

        /// <summary>
        /// Reads columns by fixed position, so columns 0 to 26 must always be present. The null
        /// checks on columns 21 and 24 only decide whether the cost centre and account objects are
        /// created; they do not shift any position.
        /// </summary>
        private IList<InvoiceItemVO> ConvertListToInvoiceItem(IList list)
        {
            IList<InvoiceItemVO> invoiceItemList = new List<InvoiceItemVO>();

            if (list == null)
                return invoiceItemList;
            foreach (object[] obj2 in list)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Id = (Guid)obj2[0];
                invoiceItem.ItemPrice = Convert.ToDecimal(obj2[1]);
                invoiceItem.DiscountedMoney = Convert.ToDecimal(obj2[2]);
                invoiceItem.Quantity = Convert.ToDecimal(obj2[3]);
                invoiceItem.TaxAmount = Convert.ToDecimal(obj2[4]);
                invoiceItem.Total = Convert.ToDecimal(obj2[5]);
                invoiceItem.Item = new ItemVO() { LocalName = Convert.ToString(obj2[6]), EnglishName = Convert.ToString(obj2[7]), Code = Convert.ToString(obj2[8]) };
                invoiceItem.Invoice = new InvoiceVO() { Id = (Guid)obj2[9], Code = Convert.ToString(obj2[10]) };
                invoiceItem.Store = new StoreVO() { LocalName = Convert.ToString(obj2[11]), EnglishName = Convert.ToString(obj2[12]) };
                invoiceItem.Item.ItemGroup = new StoreVO() { LocalName = Convert.ToString(obj2[13]), EnglishName = Convert.ToString(obj2[14]) };
                invoiceItem.Unit = new ItemAttributeVO() { LocalName = Convert.ToString(obj2[15]), EnglishName = Convert.ToString(obj2[16]) };
                invoiceItem.ItemColor = new ItemAttributeVO() { LocalName = Convert.ToString(obj2[17]), EnglishName = Convert.ToString(obj2[18]) };
                invoiceItem.ItemSize = new ItemAttributeVO() { LocalName = Convert.ToString(obj2[19]), EnglishName = Convert.ToString(obj2[20]) };
                if (obj2[21] != null)
                    invoiceItem.CostCenter = new CostCenterVO() { Code = Convert.ToString(obj2[21]), LocalName = Convert.ToString(obj2[22]), EnglishName = Convert.ToString(obj2[23]) };
                if (obj2[24] != null)
                    invoiceItem.ItemAccount = new AccountVO() { Code = Convert.ToInt64(obj2[24]), LocalName = Convert.ToString(obj2[25]), EnglishName = Convert.ToString(obj2[26]) };
                // Rows with no more than 27 columns leave QuantityReturned at its default and the
                // item id unset, which lets queries without return data share this converter.
                if (obj2.Length > 27 && obj2[27] != null)
                    invoiceItem.QuantityReturned = Convert.ToDecimal(obj2[27]);

                if (obj2.Length > 27 && obj2[28] != null)
                    invoiceItem.Item.Id = (Guid)obj2[28];

                invoiceItemList.Add(invoiceItem);
            }
            return invoiceItemList;
        }

        /// <summary>
        /// The summary rows go through the same converter, so this query must return the same first
        /// 27 columns in the same order.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetCostCenterItemSummary(DateTime from, DateTime to, List<Guid> accountIds, List<Guid> costCenterIds, IList<Guid> itemIds, List<Guid> customerIds, BranchVO branch, InvoiceVO.AccountTypes accountType)
        {
            var list = await _dao.GetCostCenterItemSummary(from, to, accountIds, costCenterIds, itemIds, customerIds, branch, accountType);
            return ConvertListToInvoiceItem(list);
        }

        /// <summary>
        /// The data layer returns one result set per slot: 0 units, 1 colours, 2 taxes, 3 stores, 4
        /// cost centres, 5 tax flag, 6 currencies, 7 invoice properties, 8 user locks, 9 projects,
        /// and invoice settings in the last slot. The returned ArrayList uses a different fixed
        /// order, and callers index it by position.
        /// </summary>
        public async Task<ArrayList> GetInvoiceObjectLoadList(InvoiceVO.Kinds kind, bool isPointOfSale, ItemAttributeVO.Kinds unit, StoreVO.Kinds store, InvoiceVO invoice, Guid invoiceId, InvoicePropertiesVO invoiceProperty, bool isTouchScreen = false)
        {
            var dataObjectList = await new InvoiceDAO().GetObjectsList(kind, isPointOfSale, unit, store, invoice, invoiceId, invoiceProperty, isTouchScreen);

            // Direct casts require exact column types: attribute codes must be int, while tax and
            // store codes below must be string.
            IList<ItemAttributeVO> units = ((IList)dataObjectList[0]).Cast<object[]>().Select(obj => new ItemAttributeVO()
            {
                Id = (Guid)obj[0],
                LocalName = (string)obj[1],
                EnglishName = (string)obj[2],
                Code = (int)obj[3],
                Kind = (Data.VO.Store.ItemAttributeVO.Kinds)obj[4],
            }).ToList();

            IList<ItemAttributeVO> colors = ((IList)dataObjectList[1]).Cast<object[]>().Select(obj => new ItemAttributeVO()
            {
                Id = (Guid)obj[0],
                LocalName = (string)obj[1],
                EnglishName = (string)obj[2],
                Code = (int)obj[3],
                Kind = (Data.VO.Store.ItemAttributeVO.Kinds)obj[4],
            }).ToList();


            IList<TaxVO> taxs = ((IList)dataObjectList[2]).Cast<object[]>().Select(obj => new TaxVO()
            {
                Id = (Guid)obj[0],
                LocalName = (string)obj[1],
                EnglishName = (string)obj[2],
                Code = (string)obj[3],
                TaxKind = (TaxVO.TaxKinds)obj[4],
                PercentageTax = (decimal)obj[5],
                AccountTax = (Data.VO.Accounts.AccountVO)obj[6],
                TaxCategory = (string)obj[7]
            }).ToList();

            IList<StoreVO> stores = ((IList)dataObjectList[3]).Cast<object[]>().Select(obj => new StoreVO()
            {
                Id = (Guid)obj[0],
                LocalName = (string)obj[1],
                EnglishName = (string)obj[2],
                Code = (string)obj[3],
                Kind = (StoreVO.Kinds)obj[4],
                IsMain = (bool)obj[5],
            }).ToList();


            var costCenters = await Business.Commons.CommonBE.GetCostCenters((IList)dataObjectList[4]);

            // The tax flag is the first value of its set read as a bool; an empty set or a
            // non-bool value gives false.
            bool taxEnable = (((IList)dataObjectList[5]).Cast<object>().FirstOrDefault() as bool?) ?? false;

            var currencies =
                await Business.Commons.CommonBE.Getcurrencies((IList)dataObjectList[6]);


            // A caller-supplied invoice property is kept; only when it is null is the loaded one
            // used, and it stays null if that set is empty.
            if (invoiceProperty == null)
                invoiceProperty = ((IList)dataObjectList[7]).Cast<object>().FirstOrDefault() as InvoicePropertiesVO ?? invoiceProperty;


            if (invoice == null && invoiceId == Guid.Empty)
            {
                // For a new invoice, the default sale tax is looked up, and purchase and
                // sale-return kinds look up the default purchase tax instead. SingleOrDefault
                // throws if more than one default tax of that kind exists.
                var t = taxs.SingleOrDefault(o => o.IsDefault && o.TaxKind == TaxVO.TaxKinds.SaleTax);
                if (invoice == null && invoiceId == Guid.Empty && (invoiceProperty.InvoiceKind == InvoiceVO.Kinds.Purchase || invoiceProperty.InvoiceKind == InvoiceVO.Kinds.ReturnSale))
                    t = taxs.SingleOrDefault(o => o.IsDefault && o.TaxKind == TaxVO.TaxKinds.PurchaseTax);
            }
            // Both locks start false, and each row of the lock set overrides a flag only where its
            // column is non-null, so the last row with a value wins.
            var itemLocks = new Dictionary<string, bool>() { { "UserQuantityLock", false }, { "UserItemPriceLock", false } };

            foreach (IList obj in (IList)dataObjectList[8])
            {
                if (obj[0] != null)
                    itemLocks["UserQuantityLock"] = (bool)obj[0];
                if (obj[1] != null)
                    itemLocks["UserItemPriceLock"] = (bool)obj[1];
            }

            IList<Data.VO.Construction.ProjectVO> projects = await Business.Construction.ProjectBE.GetProjects((IList)dataObjectList[9]);


            Data.VO.Settings.InvoiceSettingsVO invoiceSettings = null;
            // Invoice settings are read only for the Sale kind, from the first element of the last
            // result set; any other object there leaves them null, and an empty last set throws on
            // index 0.
            if (kind == InvoiceVO.Kinds.Sale || kind == InvoiceVO.Kinds.Sale)
            {
                var obj = ((IList)dataObjectList[dataObjectList.Count - 1])[0];
                if (obj is Data.VO.Settings.InvoiceSettingsVO vo)
                    invoiceSettings = vo;
            }

            return new ArrayList { units, taxs, stores, costCenters, invoiceProperty, taxEnable, colors, invoice, currencies, invoiceSettings, itemLocks, projects };
        }
    }
}
