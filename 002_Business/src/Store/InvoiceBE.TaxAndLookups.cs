/*
 * Supports editing invoice rows: choosing each row's tax, looking up stores, installments and
 * earlier prices, and adding selected items to an invoice. InsertItem is the main path. It pads
 * the row list, then for each selected item checks order membership and quantity collection,
 * assigns store and unit, checks stock balance, and sets and rounds the price. It then inserts the
 * row and hands it to InsertTaxForItem, which calls ApplyTaxLogic and then insertTax or
 * insertNonTaxableItem, before adding subscription and shelf data. Tax precedence is the invoice
 * property's default tax, then the item's sale or purchase tax, then the passed default, with the
 * customer/supplier tax overriding all of them. Several methods map raw object[] query rows by
 * fixed column position, and most methods change the objects passed in rather than copying them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Security.Cryptography;

using NHibernate;
using NHibernate.Criterion;

using Data.DAO;
using Data.DAO.Commons;
using Business.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;

using Data.CommonMethods;
using Business.Tools;
using Data.DAO.Accounts;
using Data.DAO.Store;
using System.Collections;
using Data.Search.Store;
using Data.Services.Inventory;

namespace Business.Store
{
    public partial class InvoiceBE
    {
        #region Public methods

        /// <summary>
        /// The new installment comes from InstallmentBE; when earlier installments exist, its Code
        /// is replaced by StringLib.GetLastDigit applied to the Code of the installment with the
        /// highest Number. For example, with numbers 1, 2 and 3, the code of installment 3 is used.
        /// </summary>
        public async Task<InstallmentVO> GetNewInstallment(IList<InstallmentVO> installmentList, InvoiceVO invoice)
        {
            InstallmentBE installmentBE = new InstallmentBE();
            InstallmentVO newInstallment = await installmentBE.GetNewInstallment(invoice);
            if (installmentList.Count == 0)
                return newInstallment;

            // Max throws on an empty sequence, so these lines depend on the early return above for
            // an empty list.
            int maxNumber;
            InstallmentVO lastIns;
            maxNumber = installmentList.Max(x=>x.Number);
            lastIns = installmentList.FirstOrDefault(i => i.Number == (maxNumber));
            newInstallment.Code = StringLib.GetLastDigit(lastIns.Code);
            lastIns.Number=lastIns.Number++;
            return newInstallment;
        }

        /// <summary>
        /// Returns the stock stores, narrowed to the stores named by the invoice property's item
        /// groups; if the property names none, every stock store is returned.
        /// </summary>
        public async Task<IList<StoreVO>> GetStoreListBy(InvoicePropertiesVO invoiceProperty)
        {
            IList<StoreVO> propertyStoreList = invoiceProperty.InvoiceItemGroups.Select(x => x.ItemGroup).ToList();
            IList<StoreVO> stores = await new StoreDAO().GetStoreListBy(StoreVO.Kinds.Stock, "");
            if (propertyStoreList == null || propertyStoreList.Count == 0)
                return stores;
            // Stores are matched by Id rather than by reference, so separately loaded instances of
            // the same store still match; the result keeps the DAO's order.
            return stores.Where(store => propertyStoreList.Any(pStore => pStore.Id == store.Id)).ToList();
        }

        //Function to check integer quantity
        public void CheckItemQuantity(ref InvoiceItemVO invoiceItem)
        {
            // Quantity % 1 is the fractional part, e.g. 2.5 % 1 = 0.5, so any non-whole quantity
            // of an item flagged as integer-only fails. The quantity is set to 0 before the throw,
            // so through the ref parameter the caller sees 0.
            if ((invoiceItem.Quantity % decimal.One != 0) && (invoiceItem.Item.QuantityIsInteger == CommonVO.ToggleOption.True))
            {
                invoiceItem.Quantity = 0;
                throw new BEException("Quantity - 1 , 23 , 456", BEException.MessageNumber.InvalidFormat);
            }
        }

        public async Task<InvoiceVO> GetInvoiceByCode(string code, InvoiceVO.Kinds kind, InvoicePropertiesVO invoiceProperty)
        {
            // With no property supplied, the default property for the invoice kind is loaded, and
            // the lookup by code runs against that property.
            if (invoiceProperty == null)
                invoiceProperty = await new InvoicePropertiesDAO().GetInvoicePropertyDefault(kind, false);
            return await _dao.GetInvoiceByCode(code, invoiceProperty);
        }

        /// <summary>
        /// Both ids must be non-empty. maxResults is passed straight to the DAO, which returns
        /// untyped rows that are mapped into InvoiceItemVO objects below.
        /// </summary>
        public async Task<IList<InvoiceItemVO>> GetLatestSalePrice(Guid itemId, Guid customerSupplierId, int maxResults = 3)
        {
            if (itemId.Equals(Guid.Empty))
                throw new BEException("Item", BEException.MessageNumber.FieldIsNull);
            if (customerSupplierId.Equals(Guid.Empty))
                throw new BEException("Customer/Supplier", BEException.MessageNumber.FieldIsNull);

            IList invoiceItems = await new InvoiceDAO().GetLatestSalePrice(itemId, customerSupplierId, maxResults);

            IList<InvoiceItemVO> result = new List<InvoiceItemVO>();
            int i = 0;
            // Each record is read by position: id, item price, taxed price, total, invoice id,
            // date, invoice code, item code, local name, English name, then optionally
            // customer/supplier local and English names. A change to the query's column order
            // breaks this mapping.
            foreach (object[] record in invoiceItems)
            {
                // The index is reset for every record, so each row is read from column 0.
                i = 0;
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                invoiceItem.Id = (Guid)record[i++];
                invoiceItem.ItemPrice = Convert.ToDecimal(record[i++]);
                invoiceItem.TaxedPrice = Convert.ToDecimal(record[i++]);
                invoiceItem.Total = Convert.ToDecimal(record[i++]);
                invoiceItem.Invoice = new InvoiceVO(); invoiceItem.Invoice.Id = (Guid)record[i++];
                invoiceItem.Invoice.InvoiceDate = Convert.ToDateTime(record[i++]);
                invoiceItem.Invoice.Code = Convert.ToString(record[i++]);
                invoiceItem.Item = new ItemVO();
                invoiceItem.Item.Code = Convert.ToString(record[i++]);
                invoiceItem.Item.LocalName = Convert.ToString(record[i++]);
                invoiceItem.Item.EnglishName = Convert.ToString(record[i++]);
                // Column 10 decides whether a customer/supplier is attached; when it is null,
                // CustomerSupplier stays unset on the returned row.
                if (record[i] != null)
                {
                    invoiceItem.CustomerSupplier = new Data.VO.Accounts.CustomerSupplierVO();
                    invoiceItem.CustomerSupplier.LocalName = Convert.ToString(record[i++]);
                    invoiceItem.CustomerSupplier.EnglishName = Convert.ToString(record[i++]);
                }
                result.Add(invoiceItem);
            }
            return result;
        }

        /// <summary>
        /// Resolves the store to use for the invoice's branch among stores of mainStore's kind. If
        /// mainStore belongs to the branch, the branch list's own instance of it is returned;
        /// otherwise the branch's first store is returned. With no branch, or a branch with no such
        /// stores, mainStore comes back unchanged.
        /// </summary>
        public async Task<StoreVO> UpdateMainStoreAsync(InvoiceVO invoice, StoreVO mainStore)
        {
            if (invoice.Branch != null)
            {
                IList<StoreVO> stores = await new StoreDAO().GetByBranch(invoice.Branch.Id,mainStore.Kind);
                if (stores.Count > 0)
                {
                    if (stores.Any(o => o.Id.Equals(mainStore.Id)))
                        mainStore = stores.Single(o => o.Id.Equals(mainStore.Id));
                    else
                        mainStore = stores[0];
                }
            }
            return mainStore;
        }

        /// <summary>
        /// The invoice kind is taken from the first row that has an Invoice, which need not be the
        /// row at rowHandle. Sale and ReturnSale rows get the item's SaleAccount, Purchase and
        /// ReturnPurchase rows its CostAccount, and other kinds keep their account.
        /// </summary>
        public InvoiceItemVO InsertTaxForItem(IList<InvoiceItemVO> invoiceItems, ItemVO itemcurrent, int rowHandle, TaxVO taxDefault, bool isTaxable)
        {
            // Fail-fast
            if (invoiceItems == null) throw new ArgumentNullException(nameof(invoiceItems));
            // rowHandle must index an existing row, since both the account and the tax are written
            // to invoiceItems[rowHandle].
            if (rowHandle < 0 || rowHandle >= invoiceItems.Count) throw new ArgumentOutOfRangeException(nameof(rowHandle));

            // Find the first valid InvoiceItemVO once
            var validInvoiceItem = invoiceItems.FirstOrDefault(o => o.Invoice != null);

            if (validInvoiceItem == null)
                throw new InvalidOperationException("No valid InvoiceItemVO found in the list.");

            var kind = validInvoiceItem.Invoice.Kind;


            // Determine ItemAccount
            switch (kind)
            {
                case InvoiceVO.Kinds.Sale:
                case InvoiceVO.Kinds.ReturnSale:
                    invoiceItems[rowHandle].ItemAccount = itemcurrent.SaleAccount;
                    break;
                case InvoiceVO.Kinds.Purchase:
                case InvoiceVO.Kinds.ReturnPurchase:
                    invoiceItems[rowHandle].ItemAccount = itemcurrent.CostAccount;
                    break;
            }


            InvoiceItemVO invoiceItem = invoiceItems[rowHandle];
            // Items whose TaxKind is NonTaxable skip all tax lookup and have their tax fields
            // cleared.
            if (itemcurrent.TaxKind == ItemVO.TaxKinds.NonTaxable)
            {
                invoiceItem = insertNonTaxableItem(invoiceItem);
                return invoiceItem;
            }

            // From here on the row at rowHandle is used, so ApplyTaxLogic reads that row's own
            // Invoice for kind, property and customer.
            validInvoiceItem = invoiceItems[rowHandle];
            invoiceItem = ApplyTaxLogic(validInvoiceItem, itemcurrent, taxDefault, isTaxable);
            return invoiceItem;
        }

        /// <summary>
        /// Picks the tax in order: the invoice property's DefaultTax; else, by kind, the item's
        /// SaleTax or PurchaseTax; else taxDefault if the item is Taxable. A customer/supplier tax
        /// from GetCustomerTax then overrides whatever was chosen. For example, a sale with no
        /// property tax, no item SaleTax and a Taxable item gets taxDefault, unless the customer
        /// has a SaleTax.
        /// </summary>
        public InvoiceItemVO ApplyTaxLogic(InvoiceItemVO firstInvoiceItem, ItemVO itemcurrent, TaxVO taxDefault, bool isTaxable)
        {
            TaxVO tax = null;
            InvoiceItemVO invoiceItem = null;
            var kind = firstInvoiceItem.Invoice.Kind;

            if (firstInvoiceItem.Invoice.InvoiceProperty?.DefaultTax != null)
            {
                tax = firstInvoiceItem.Invoice.InvoiceProperty.DefaultTax;
            }

            if (tax == null)
            {
                switch (kind)
                {
                    case InvoiceVO.Kinds.Sale:
                    case InvoiceVO.Kinds.ReturnSale:
                        if (itemcurrent.SaleTax != null)
                        {
                            tax = itemcurrent.SaleTax;
                        }
                        break;

                    case InvoiceVO.Kinds.Purchase:
                    case InvoiceVO.Kinds.ReturnPurchase:
                        if (itemcurrent.PurchaseTax != null)
                        {
                            tax = itemcurrent.PurchaseTax;
                        }
                        break;
                }

                if (tax == null && itemcurrent.TaxKind == ItemVO.TaxKinds.Taxable)
                {
                    tax = taxDefault;
                }
            }

            // GetCustomerTax returns a tax only for Sale and Purchase invoices, so return invoices
            // keep the property or item tax.
            tax = GetCustomerTax(firstInvoiceItem.Invoice) ?? tax;

            if (tax != null)
            {
                // Unproxy is applied to the chosen tax before it is stored on the row.
                tax = tax.Unproxy();
                // invoiceItem is still null at this point, so both branches operate on the row
                // passed in and return that same instance.
                invoiceItem ??= firstInvoiceItem;
                invoiceItem = insertTax(invoiceItem, tax, isTaxable);
            }
            else
            {
                invoiceItem ??= firstInvoiceItem;
                invoiceItem = insertNonTaxableItem(invoiceItem);
            }

            return invoiceItem;
        }

        /// <summary>
        /// Clears the tax when the caller says the invoice is not taxable or the item is
        /// NonTaxable; otherwise copies the tax and its percentage onto the row. Unlike
        /// insertNonTaxableItem, it leaves TaxAmount untouched.
        /// </summary>
        public InvoiceItemVO insertTax(InvoiceItemVO invoiceItem, TaxVO tax, bool isTaxable)
        {
            if ((!isTaxable) || (invoiceItem.Item.TaxKind == ItemVO.TaxKinds.NonTaxable))
            {
                invoiceItem.Tax = null;
                invoiceItem.PercentageTax = 0;
                return invoiceItem;
            }
            invoiceItem.Tax = tax;
            invoiceItem.PercentageTax = tax.PercentageTax;
            return invoiceItem;
        }

        /// <summary>
        /// Clears the tax reference and sets both TaxAmount and PercentageTax to 0, returning the
        /// same row.
        /// </summary>
        private static InvoiceItemVO insertNonTaxableItem(InvoiceItemVO invoiceItem)
        {
            invoiceItem.Tax = null;
            invoiceItem.TaxAmount = 0;
            invoiceItem.PercentageTax = 0;
            return invoiceItem;
        }

        /// <summary>
        /// Loads the invoice through a new InvoiceDAO and returns SendToZatca's string result
        /// unchanged.
        /// </summary>
        public async Task<string> TaxSubmission(Guid invoiceId)
        {
            InvoiceVO invoice = await new InvoiceDAO().GetBy(invoiceId);
            return await SendToZatca(invoice);
        }

        public async Task<InvoiceVO> GetInvoiceById(Guid id)
        {
            return await _dao.GetBy(id);
        }

        /// <summary>
        /// Returns the customer/supplier SaleTax for Sale invoices and PurchaseTax for Purchase
        /// invoices. Any other kind, including returns, or an invoice without a customer/supplier,
        /// yields null.
        /// </summary>
        public TaxVO GetCustomerTax(InvoiceVO invoice)
        {
            if (invoice.CustomerSupplier == null)
                return null;


            TaxVO tax = null;

            if (invoice.Kind == InvoiceVO.Kinds.Sale && invoice.CustomerSupplier.SaleTax != null)
                tax = invoice.CustomerSupplier.SaleTax;

            if (invoice.Kind == InvoiceVO.Kinds.Purchase && invoice.CustomerSupplier.PurchaseTax != null)
                tax = invoice.CustomerSupplier.PurchaseTax;

            return tax;
        }

        /// <summary>
        /// Overwrites Tax and PercentageTax on every row whose item is not NonTaxable. Rows without
        /// an Item are skipped, TaxAmount is not recalculated, and nothing changes when the
        /// customer/supplier has no tax for this kind.
        /// </summary>
        public void ApplyCustomerTax(ref InvoiceVO invoice)
        {
            if (invoice.CustomerSupplier == null)
                return;

            TaxVO customerTax = GetCustomerTax(invoice);

            if (customerTax == null)
                return;

            foreach (InvoiceItemVO item in invoice.InvoiceItems)
            {
                if (item.Item != null && item.Item.TaxKind != ItemVO.TaxKinds.NonTaxable)
                {
                    item.Tax = customerTax;
                    item.PercentageTax = customerTax.PercentageTax;
                }
            }
        }

        /// <summary>
        /// The DAO returns one record per invoice item. Records are mapped to item display objects
        /// and then grouped by invoice id, keeping the order in which each invoice first appears.
        /// </summary>
        public async Task<IList<InvoiceDisplayVO>> GetInvoiceListDisplay(InvoiceDisplaySH search)
        {
            IList invoices = await _dao.GetInvoiceListDisplay(search);
            IList<InvoiceItemDisplayVO> invoiceItems = new List<InvoiceItemDisplayVO>();

            int i = 0;
            foreach (object[] record in invoices)
            {
                i = 0;
                InvoiceItemDisplayVO invoiceItem = new InvoiceItemDisplayVO();
                invoiceItem.Id = (Guid)record[i++];
                invoiceItem.Item = new ItemVO();
                invoiceItem.Item.Code = Convert.ToString(record[i++]);
                invoiceItem.Item.LocalName = Convert.ToString(record[i++]);
                invoiceItem.Item.EnglishName = Convert.ToString(record[i++]);
                // These direct casts unbox, so the column values must be boxed as exactly the
                // expected type; a value boxed as a different numeric type throws
                // InvalidCastException.
                invoiceItem.ServiceOption = (StoreVO.ServiceOptions)record[i++];
                invoiceItem.Quantity = Convert.ToDecimal(record[i++]);
                invoiceItem.Note = Convert.ToString(record[i++]);
                invoiceItem.InvoiceDisplay = new InvoiceDisplayVO();
                invoiceItem.InvoiceDisplay.Id = (Guid)record[i++];
                invoiceItem.InvoiceDisplay.Code = Convert.ToString(record[i++]);
                invoiceItem.InvoiceDisplay.InvoiceTime = Convert.ToDateTime(record[i++]);
                invoiceItem.InvoiceDisplay.Status = (InvoiceVO.Statuses)record[i++];
                invoiceItems.Add(invoiceItem);
            }
            return invoiceItems
                .GroupBy(item => item.InvoiceDisplay.Id)
                .Select(group =>
                {
                    // The first row's InvoiceDisplay becomes the group's invoice and receives
                    // every row of the group, while the other rows still point to their own
                    // separate InvoiceDisplay instances.
                    var invoice = group.First().InvoiceDisplay;
                    invoice.InvoiceItemDisplayList = group.ToList();
                    return invoice;
                })
                .ToList();
        }

        /// <summary>
        /// Only the Status column is written through UpdateAsync, and the DAO's string result is
        /// returned; an empty Id is rejected first.
        /// </summary>
        public async Task<string> UpdateInvoiceStatus(InvoiceVO invoice)
        {
            if (invoice.Id == Guid.Empty)
                throw new BEException("Invoice", BEException.MessageNumber.FieldIsNull);
            return await _dao.UpdateAsync(invoice,"Status",invoice.Status);
        }

        /// <summary>
        /// A null item makes this a no-op. The invoice's own Store takes precedence over the
        /// branch-resolved main store, and secondaryUnit over the item's main unit. rowIndex must
        /// already exist in InvoiceItems.
        /// </summary>
        public async Task QuickInsertItem(InvoiceVO invoice, int rowIndex, ItemVO item, StoreVO mainStore, ItemAttributeVO secondaryUnit = null)
        {
            if (item == null)
                return;
            invoice.InvoiceItems[rowIndex].Item = item;
            mainStore = await UpdateMainStoreAsync(invoice, mainStore);
            invoice.InvoiceItems[rowIndex].Store = invoice.Store == null ? mainStore : invoice.Store;
            invoice.InvoiceItems[rowIndex].Unit = secondaryUnit == null ? await new ItemUnitDAO().GetMainUnit(item) : secondaryUnit;
        }

        public async Task InsertItem(InventoryRequestInsertItem request)
        {
            InvoiceVO invoice = (InvoiceVO)request.Model;

            if (request.ItemList == null || request.ItemList.Count == 0)
                return;

            InvoiceItemVO.RowRefKinds rowRefKind = InvoiceItemVO.RowRefKinds.None;

            var code = request.Code;
            var itemQuantity = request.ItemQuantity;
            var invBE = new InventoryBE();

            // Pads the list so RowHandle is a valid index; for example, with 2 rows and RowHandle
            // 4, three empty rows are added at indices 2 to 4.
            while (invoice.InvoiceItems.Count <= request.RowHandle)
                invoice.InvoiceItems.Add(new InvoiceItemVO() { Invoice = invoice });

            foreach (ItemVO selectedItem in request.ItemList)
            {
                InvoiceItemVO invoiceItem = new InvoiceItemVO();
                // With manual order import, the item must appear in one of the selected orders, or
                // the user is notified and the item skipped. The first matching order item becomes
                // the source, and its price overrides the request price.
                if (invoice.InvoiceProperty.OrderImportType == Data.VO.Store.InvoicePropertiesVO.OrderImportTypes.Manual && invoice.Orders != null)
                {
                    OrderItemVO orderItem = invoice.Orders
                        .SelectMany(o => o.OrderItems)
                        .FirstOrDefault(orderItem => orderItem.Item.Id == selectedItem.Id);

                    if (orderItem == null)
                    {
                        request.Notify($"item Code: {selectedItem.Code} is NOT part of the selected order");
                        continue;
                    }

                    invoiceItem.OrderItemSource = orderItem;
                    request.ItemPrice = orderItem.ItemPrice;
                }
                invoiceItem.RowRefKind = rowRefKind;
                invoiceItem.Invoice = invoice;
                invoiceItem.Quantity = itemQuantity;
                QuantityRound(invoiceItem, invoice);

                // Sums the quantity of existing rows for the same item, ignoring rows under a
                // special offer parent. With quantity collection on, and outside order conversion
                // and special offers, an existing row absorbs the item: its quantity rises by 1
                // whatever ItemQuantity is, and no new row is added. For example, a row of 2
                // becomes 3.
                decimal totalQuantity = invoice.InvoiceItems.Where(o => o.Item != null && o.Item.Id == selectedItem.Id && o.itemSpecialOfferParent == null).Sum(o => o.Quantity);
                if (invoice.InvoiceProperty.IsQuantityCollect && totalQuantity > 0 && !request.IsConvertFromOrder && !selectedItem.IsSpecialOfferEnable)
                {
                    invoice.InvoiceItems.First(o => o.Item != null && o.Item.Id == selectedItem.Id && o.itemSpecialOfferParent == null).Quantity += 1;

                    if (totalQuantity > 0)
                        continue;
                }

                invoiceItem.Item = selectedItem;
                // The invoice's own Store takes precedence; only without one is the
                // branch-resolved main store used.
                invoiceItem.Store = invoice.Store ?? await UpdateMainStoreAsync(invoice, request.MainStore);
                invoiceItem.Unit = request.SecondaryUnit ?? await new ItemUnitDAO().GetMainUnit(selectedItem);

                // Items that fail the balance check are skipped without notice.
                if (await CheckItemBalanceAsync(invoiceItem))
                {
                    await SetItemPriceAsync(invoiceItem, invoice, selectedItem, request.ItemPrice, request.ItemQuantity, request.SecondaryUnit);
                    ItemPriceRound(invoiceItem, invoice);

                    // With EnforceInsertSalePriceMoreCost on a sale, a price below cost skips the
                    // item; for example, cost 10 with price 8 is not inserted.
                    if (invoice.Kind == InvoiceVO.Kinds.Sale && invoice.InvoiceProperty.EnforceInsertSalePriceMoreCost && invoiceItem.ItemPrice != selectedItem.CostPrice && invoiceItem.ItemPrice < selectedItem.CostPrice)
                        continue;

                    // Inserting at RowHandle shifts the padding row down one place, so
                    // InsertTaxForItem, which works on the row at RowHandle, fills this one.
                    invoice.InvoiceItems.Insert(request.RowHandle, invoiceItem);
                    invoiceItem = InsertTaxForItem(invoice.InvoiceItems, selectedItem, request.RowHandle, request.TaxDefault, request.IsTaxable);
                    SubscriptionAdd(invoiceItem, invoice.CustomerSupplier);
                    invoiceItem.CostCenter = invoice.CostCenter;
                    invoiceItem.Project = invoice.Project;

                    await HandleShelfTransactionAsync(invoice, invoiceItem);

                    // RowHandle is advanced so the next selected item is placed after this one
                    // and the items keep their selection order.
                    request.RowHandle++;

                    // Reset so the next item's price is looked up again rather than reusing this
                    // one.
                    request.ItemPrice = 0;
                    // Keeps a row at the advanced RowHandle so the next insert has a row to shift
                    // down.
                    if (request.RowHandle >= invoice.InvoiceItems.Count)
                        invoice.InvoiceItems.Add(new InvoiceItemVO() { Invoice = invoice });
                }
            }
        }

        /// <summary>
        /// Runs only for sales where both the invoice property and the item enable shelves, a store
        /// is set and the quantity is nonzero. The three shelf queries start together and are
        /// awaited as a group. A shelf transaction is created when the balance is nonzero and the
        /// quantity equals the total shelf quantity or the balance, or the item sits on exactly one
        /// shelf.
        /// </summary>
        private async Task HandleShelfTransactionAsync(InvoiceVO invoice, InvoiceItemVO invoiceItem)
        {
            if (invoice.Kind != InvoiceVO.Kinds.Sale ||
                invoiceItem.Item == null ||
                invoiceItem.Store == null ||
                !invoice.InvoiceProperty.EnableShelf ||
                !invoiceItem.Item.EnableShelf ||
                invoiceItem.Quantity == 0)
            {
                return;
            }

            var shelfBE = new ShelfBE();

            var balanceTask = shelfBE.GetItemShelfQuantityBalanceBy(invoiceItem.Item, invoiceItem.Store);
            var totalShelfQuantityTask = shelfBE.GetTotalShelfQuantityBy(invoiceItem.Item, invoiceItem.Store);
            var shelfCountTask = shelfBE.GetShelfCountBy(invoiceItem.Item, invoiceItem.Store);

            await Task.WhenAll(balanceTask, totalShelfQuantityTask, shelfCountTask);

            decimal balance = await balanceTask;
            if (balance == 0)
                return;

            decimal totalShelfQuantity = await totalShelfQuantityTask;
            long shelfCount = await shelfCountTask;

            if (totalShelfQuantity == invoiceItem.Quantity || balance == invoiceItem.Quantity || shelfCount == 1)
            {
                invoiceItem.ShelfTransaction = await shelfBE.InitializeShelfTransaction(
                    invoiceItem.Item,
                    invoiceItem.Store,
                    invoiceItem.Quantity);
            }
        }

        /// <summary>
        /// decimal.Round defaults to banker's rounding, so with QuantityFraction 2, 2.345 becomes
        /// 2.34.
        /// </summary>
        private void QuantityRound(InvoiceItemVO invoiceItem, InvoiceVO invoice)
        {
            if(invoice != null)
            {
                if(invoice.InvoiceProperty?.QuantityRound == true)
                {
                    invoiceItem.Quantity = decimal.Round(invoiceItem.Quantity, invoice.InvoiceProperty.QuantityFraction);
                }
            }

        }

        /// <summary>
        /// Returns true, meaning the item may be added, for service invoices, rows missing an item
        /// or store, and items without NoSaleZeroBalance. Otherwise the item is allowed only when
        /// GetItemBalanceNotification returns null or an empty string, and any exception counts as
        /// not allowed.
        /// </summary>
        private async Task<bool> CheckItemBalanceAsync(InvoiceItemVO invoiceItem)
        {
            if (invoiceItem?.Invoice != null && invoiceItem.Invoice.Type == InvoiceVO.InvoiceTypes.ServicesInvoice)
                return true;

            if (invoiceItem?.Item == null || invoiceItem?.Store == null)
                return true;

            if (!invoiceItem.Item.NoSaleZeroBalance)
                return true;

            try
            {
                string restrictedItem = await GetItemBalanceNotification(invoiceItem, invoiceItem.Invoice.Kind);
                return string.IsNullOrEmpty(restrictedItem);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Percentage-priced items use SalePricePercentageCalculate when PricePercentage is
        /// positive, and otherwise the passed price. Other items use the passed price unless it is
        /// 0, in which case GetItemPrice looks it up.
        /// </summary>
        private async Task SetItemPriceAsync(InvoiceItemVO invoiceItem, InvoiceVO invoice, ItemVO itemCurrent, decimal itemPrice, decimal itemQuantity, ItemAttributeVO secondaryUnit)
        {
            if (invoiceItem.Item.IsPricePercentage)
            {
                invoiceItem.ItemPrice = itemCurrent.PricePercentage > 0
                    ? SalePricePercentageCalculate(invoiceItem.Item, invoice)
                    : itemPrice;
            }
            else
            {
                invoiceItem.ItemPrice = itemPrice == 0
                    ? await GetItemPrice(invoice, itemCurrent, secondaryUnit, false, null, null)
                    : itemPrice;
            }
        }

        /// <summary>
        /// A positive ItemPriceFraction sets the decimal places; otherwise the currency's Fraction
        /// does, so Currency must be set then. For example, fraction 0 with currency fraction 2
        /// turns 12.345 into 12.34 under banker's rounding.
        /// </summary>
        private static void ItemPriceRound(InvoiceItemVO invoiceItem, InvoiceVO invoice)
        {
            if (invoice != null)
            {
                if (invoice.InvoiceProperty?.ItemPriceRound == true)
                {
                    invoiceItem.ItemPrice = invoice.InvoiceProperty.ItemPriceFraction > 0
                        ? decimal.Round(invoiceItem.ItemPrice, invoice.InvoiceProperty.ItemPriceFraction)
                        : decimal.Round(invoiceItem.ItemPrice, invoice.Currency.Fraction);
                }
            }
        }
        /// <summary>
        /// For items whose class has Subscription set, a subscription running from now to now plus
        /// SubscriptionDays is created only if the row has none. The subscriber and the back link
        /// to the row are refreshed every time.
        /// </summary>
        private static void SubscriptionAdd(InvoiceItemVO invoiceItem, CustomerSupplierVO customerSupplier)
        {
            if (invoiceItem?.Item?.ItemClass is { Subscription: true })
            {
                invoiceItem.InvoiceItemSubscription ??= new InvoiceItemSubscriptionVO
                {
                    SubscriptionFromDate = DateTime.Now,
                    SubscriptionToDate = DateTime.Now.AddDays(invoiceItem.Item.ItemClass.SubscriptionDays)
                };

                invoiceItem.InvoiceItemSubscription.Subscriber = customerSupplier;
                invoiceItem.InvoiceItemSubscription.InvoiceItem = invoiceItem;
            }
        }
        #endregion
    }
}
