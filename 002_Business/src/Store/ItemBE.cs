/*
 * Turns a scanned or typed code into filled invoice lines, and maintains item master data.
 * InsertItemAsync resolves the code in a fixed order: QR field layout, item code, unit barcode,
 * barcode format, serial number, then a picker supplied by the caller. It then fills the row at
 * the request's zero-based RowHandle with store, unit, price, tax, subscription and shelf data,
 * may add special-offer rows through AddSpecialItems, and re-applies mix-and-match policies over
 * the whole list. The special-offer helpers share the invoice item list and link each gift row to
 * its parent through ItemGiftParentRow, a one-based row number, while itemSpecialOfferParent holds
 * the item that makes the offer. The rest saves, validates and deletes items with their units,
 * barcodes and opening-balance invoices, schedules price changes, imports and exports Excel data,
 * and maps DAO projection rows into ItemVO objects in fixed column order.
 */
using Business.Commons;
using Business.Helpers;
using Business.Tools;
using ClosedXML.Excel;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.VO;
using Data.VO.Store;
using Data.VO.Store.Manufacturing;
using KellermanSoftware.CompareNetObjects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static Data.DAO.Store.ItemDAO;
using static Data.VO.Store.InvoiceVO;
using static Data.VO.Store.ItemVO;

namespace Business.Store
{
    /// <summary>
    /// Apart from _dao, an instance keeps no state between calls; each method builds its own
    /// InvoiceBE, DAO or helper objects, so a new ItemBE can serve any single operation.
    /// </summary>
    public class ItemBE
    {
        /// <summary>
        /// Item DAO reused by the item master, QR layout, import and code-generation methods;
        /// Persist(ItemPriceChangeVO) declares a local of the same name that hides it.
        /// </summary>
        ItemDAO _dao = new ItemDAO();
        /// <summary>
        /// Adds, removes or adjusts rows driven by the special offer of the item on row rowHandle,
        /// which is a one-based position: the parent row is invoiceItems[rowHandle - 1].
        /// InsertItemAsync calls it right after advancing its zero-based RowHandle, so the value it
        /// passes is exactly the parent's one-based number. Whichever kind of offer applies, the
        /// method ends by flagging rows of hidden offers and moving them to the bottom.
        /// </summary>
        public async Task AddSpecialItems(Data.VO.Store.ItemVO itemcurrent, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.StoreVO mainStore, bool isQuantityCollect, Data.VO.Accounts.TaxVO taxDefualt, bool isTaxable)
        {
            ArgumentNullException.ThrowIfNull(itemcurrent);
            ArgumentNullException.ThrowIfNull(invoiceItems);

            // A rowHandle of 0, a negative one or one past Count has no parent row, so nothing
            // changes; with three rows only 1 to 3 are accepted.
            if (invoiceItems.Count == 0 || rowHandle <= 0 || rowHandle > invoiceItems.Count)
                return;

            // The parent row's quantity is read before any rows are added or removed, and it
            // drives every offer kind below.
            var currentInvoiceItem = invoiceItems[rowHandle - 1];
            var itemcurrentQuantity = currentInvoiceItem.Quantity;
            var parentRow = rowHandle;

            // An ItemGiftParentRow of 0 means the row has not been linked yet, so it gets its own
            // one-based number. Once set, that earlier number is kept, so repeated calls for the
            // same parent find and replace the gift rows added before.
            if (currentInvoiceItem.ItemGiftParentRow == 0)
            {
                currentInvoiceItem.ItemGiftParentRow = parentRow;
            }
            else
            {
                parentRow = currentInvoiceItem.ItemGiftParentRow;
            }

            // Special offers give extra items: SpecialQuantityKind decides whether the gift
            // applies only at one exact quantity (Equal) or once per full multiple of it (Every).
            if (itemcurrent.SpecialOfferKind == Data.VO.Store.ItemVO.SpecialOfferKinds.Special)
            {
                // Runs before the gift rows are built and appends one blank row per offer line, so
                // the inserts that follow have rows to fill.
                ConfigureSpecialItems(invoiceItems, itemcurrent.ItemSpecialOffers, itemcurrent, rowHandle);

                if (itemcurrent.SpecialQuantityKind == Data.VO.Store.ItemVO.SpecialQuantityKinds.Equal)
                {
                    // With SpecialQuantity 3, a quantity of exactly 3 adds the gift rows. Changing
                    // the line to 2 or 4 falls to the else branch, which removes the gifts added
                    // for this parent.
                    if (itemcurrent.SpecialQuantity == itemcurrentQuantity)
                    {
                        await AddSpecialItemsRecurring(invoiceItems, itemcurrent.ItemSpecialOffers, rowHandle, mainStore, isQuantityCollect, taxDefualt, isTaxable, parentRow);
                    }
                    else if (itemcurrentQuantity != itemcurrent.SpecialQuantity)
                    {
                        DeductItemSpecialOffers(invoiceItems, itemcurrent, parentRow);
                    }
                }
                else if (itemcurrent.SpecialQuantityKind == Data.VO.Store.ItemVO.SpecialQuantityKinds.Every)
                {
                    // Integer count of full multiples: quantity 7 with SpecialQuantity 3 gives 2,
                    // and quantity 2 gives 0 and adds nothing. A SpecialQuantity of 0 would divide
                    // by zero here; itemValidation refuses to save an Every item with 0.
                    var numberOfRepetitions = (int)(itemcurrentQuantity / itemcurrent.SpecialQuantity);

                    // Existing gift rows of this parent are removed first, so the loop rebuilds
                    // them from zero. Otherwise a quantity change from 6 to 9 would stack the new
                    // repetitions on top of the old ones.
                    if (invoiceItems.Count(o => o.itemSpecialOfferParent != null && o.ItemGiftParentRow == parentRow && o.itemSpecialOfferParent.Id.Equals(itemcurrent.Id)) > 0)
                        DeductItemSpecialOffers(invoiceItems, itemcurrent, parentRow);

                    // The first pass inserts each gift row. Later passes find that row and, when
                    // quantity collecting applies, raise its quantity instead of inserting another
                    // row.
                    while (numberOfRepetitions-- > 0)
                        await AddSpecialItemsRecurring(invoiceItems, itemcurrent.ItemSpecialOffers, rowHandle, mainStore, isQuantityCollect, taxDefualt, isTaxable, parentRow);
                }
            }
            else if (itemcurrent.SpecialOfferKind == Data.VO.Store.ItemVO.SpecialOfferKinds.Discount)
            {
                // Discount offers change the parent row's own discount rather than adding rows;
                // the one-based rowHandle is converted inside.
                AddSpecialItemDiscount(itemcurrent, invoiceItems, itemcurrentQuantity, rowHandle);
            }
            else if (itemcurrent.SpecialOfferKind == Data.VO.Store.ItemVO.SpecialOfferKinds.Alternative)
            {
                // Alternative offers replace the parent row with substitute items when the
                // original item has no stock.
                await AddSpecialItemAlternative(itemcurrent.ItemSpecialOffers, invoiceItems, rowHandle, mainStore, taxDefualt, isTaxable);
            }

            // Marking must come first: MoveHiddenSpecialItemsToBottom picks its rows by the flag
            // this step sets on each gift row.
            MarkHiddenSpecialItems(invoiceItems);
            
            // Move HideSpecialOfferInInvoice items to the bottom of the invoice
            MoveHiddenSpecialItemsToBottom(invoiceItems);
        }

        /// <summary>
        /// Treats rowHandle as a zero-based index, so given the parent's one-based number it starts
        /// at the row just below the parent. Each offer line flags the row at the current index as
        /// isInInvoice and appends a blank row carrying the same Invoice. Example: parent at index
        /// 0 of a two-row list, rowHandle 1, two offers. Index 1 is flagged and a third row is
        /// appended, then index 2 is flagged and a fourth row is appended.
        /// </summary>
        private static void ConfigureSpecialItems(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, IList<Data.VO.Store.ItemSpecialOfferVO> itemSpecialOffers, Data.VO.Store.ItemVO itemcurrent, int rowHandle)
        {
            if (itemSpecialOffers == null || itemSpecialOffers.Count == 0) return;

            for (var i = 0; i < itemSpecialOffers.Count; i++)
            {
                // Stops early once the index is outside the list; a null or empty offer list has
                // already returned above.
                if (rowHandle < 0 || rowHandle >= invoiceItems.Count) break;
                invoiceItems[rowHandle].isInInvoice = true;
                invoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = invoiceItems[rowHandle].Invoice });
                rowHandle++;
            }
        }

        /// <summary>
        /// Here rowHandle is the parent's one-based row number, compared with ItemGiftParentRow.
        /// Only rows that have an Item and whose offer parent has the same Id as itemcurrent are
        /// removed. Blank rows, and gifts belonging to other parents or other offering items, stay.
        /// </summary>
        private static void DeductItemSpecialOffers(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, Data.VO.Store.ItemVO itemcurrent, int rowHandle)
        {
            // Materialized with ToList before removing, since removing from the list while the
            // Where query still enumerates it would throw.
            var itemEntitiesToDelete = invoiceItems.Where(o => o.Item != null && o.ItemGiftParentRow == rowHandle && o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.Id.Equals(itemcurrent.Id)).ToList();
            
            foreach (var item in itemEntitiesToDelete)
                invoiceItems.Remove(item);
        }

        /// <summary>
        /// Copies the offering item's HideSpecialOfferInInvoice setting onto each gift row. It only
        /// ever sets the flag and never clears one set earlier.
        /// </summary>
        private static void MarkHiddenSpecialItems(IList<Data.VO.Store.InvoiceItemVO> invoiceItems)
        {
            if (invoiceItems == null || invoiceItems.Count == 0) return;

            foreach (var item in invoiceItems)
            {
                if (item.itemSpecialOfferParent != null && item.itemSpecialOfferParent.HideSpecialOfferInInvoice)
                {
                    item.HideSpecialOfferInInvoice = true;
                }
            }
        }

        /// <summary>
        /// Removes the flagged rows that have an Item and appends them again in the same relative
        /// order. Visible rows keep their order and hidden gifts come last. Blank rows are not
        /// moved, so a trailing blank row ends up above the moved rows.
        /// </summary>
        private static void MoveHiddenSpecialItemsToBottom(IList<Data.VO.Store.InvoiceItemVO> invoiceItems)
        {
            if (invoiceItems == null || invoiceItems.Count == 0) return;

            var itemEntitiesToMove = invoiceItems.Where(o => o.Item != null && o.HideSpecialOfferInInvoice).ToList();
            if (itemEntitiesToMove.Count == 0) return;

            foreach (var item in itemEntitiesToMove)
                invoiceItems.Remove(item);

            foreach (var item in itemEntitiesToMove)
                invoiceItems.Add(item);
        }

        /// <summary>
        /// Applies the offering item's discount to the parent row itself; rowHandle arrives
        /// one-based and is turned into the zero-based index of that row. Whichever branch ran, the
        /// last two statements pass the row's Discount text through the formula and mirror the
        /// result into DiscountedMoney.
        /// </summary>
        private static void AddSpecialItemDiscount(Data.VO.Store.ItemVO itemcurrent, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, decimal itemcurrentQuantity, int rowHandle)
        {
            rowHandle--;

            if (rowHandle < 0 || rowHandle >= invoiceItems.Count) return;

            var calculations = new Calculations();

            // For Every offers the repetition count only decides whether any discount applies.
            // Zero clears the row's discount; any other count sets the item's discount once.
            if (itemcurrent.SpecialQuantityKind == Data.VO.Store.ItemVO.SpecialQuantityKinds.Every)
            {
                double numberOfRepetitions = (byte)itemcurrentQuantity / (byte)itemcurrent.SpecialQuantity;
                string discountSign = string.Empty;
                var discount = "0";

                // Splits a trailing percent sign off the configured discount: "10%" gives value
                // "10" with sign "%", "5" gives "5" with no sign, and an empty text leaves "0".
                if (itemcurrent.Discount.Contains("%"))
                {
                    discount = itemcurrent.Discount.Replace("%", "");
                    discountSign = "%";
                }
                else if (!string.IsNullOrEmpty(itemcurrent.Discount))
                    discount = itemcurrent.Discount;

                if (numberOfRepetitions == 0)
                {
                    invoiceItems[rowHandle].Discount = string.Empty;
                    invoiceItems[rowHandle].DiscountedMoney = 0;
                }
                else
                {
                    // numberOfRepetitions is reused to hold the parsed discount value: 10 with
                    // sign "%" gives "10%", while 0 leaves the row's Discount empty.
                    numberOfRepetitions = Convert.ToDouble(discount);
                    invoiceItems[rowHandle].Discount = numberOfRepetitions == 0 ? string.Empty : numberOfRepetitions + discountSign;
                }

            }
            else if (itemcurrent.SpecialQuantityKind == Data.VO.Store.ItemVO.SpecialQuantityKinds.Equal && itemcurrent.SpecialQuantity == itemcurrentQuantity)
            {
                // Equal offers copy the discount text as it is, but only when the row quantity
                // matches SpecialQuantity exactly; otherwise the row keeps the Discount it had.
                invoiceItems[rowHandle].Discount = itemcurrent.Discount;
            }

            // Calculations.FormulaCalculation resolves the discount text against the row's
            // TotalGross. The result is stored back as text and then parsed into DiscountedMoney,
            // so the stored text must be numeric or Convert.ToDecimal throws.
            invoiceItems[rowHandle].Discount = Convert.ToString(calculations.FormulaCalculation(invoiceItems[rowHandle].Discount, invoiceItems[rowHandle].TotalGross, false));
            invoiceItems[rowHandle].DiscountedMoney = Convert.ToDecimal(invoiceItems[rowHandle].Discount);
        }

        /// <summary>
        /// Adds one round of gift rows for a parent row. rowHandle is used as a zero-based index,
        /// so the parent's one-based number points at the row just below it, while parentRow is the
        /// parent's one-based number used for grouping. For each offer line the method first sums
        /// the quantity of gift rows already present for the same offering item, gift item and
        /// parentRow. It then either enlarges that row or inserts a new one.
        /// </summary>
        private async Task AddSpecialItemsRecurring(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, IList<Data.VO.Store.ItemSpecialOfferVO> itemSpecialOffers, int rowHandle, Data.VO.Store.StoreVO mainStore, bool isQuantityCollect, Data.VO.Accounts.TaxVO taxDefualt, bool isTaxable, int parentRow)
        {
            var beInvoice = new InvoiceBE();
            var daoItemUnit = new Data.DAO.Store.ItemUnitDAO();

            // The invoice and its customer or supplier come from the first row that has an
            // Invoice. Both may stay null and are then passed as null to the price lookup and the
            // subscription step.
            var invoice = invoiceItems.FirstOrDefault(o => o.Invoice != null)?.Invoice;
            var customerSupplier = invoice?.CustomerSupplier;

            decimal itemcurrentQuantity = 0;
            foreach (var itemSpecialOffer in itemSpecialOffers)
            {
                itemcurrentQuantity = invoiceItems.Where(o => o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.Id == itemSpecialOffer.ItemParent.Id && o.Item != null && o.Item.Id == itemSpecialOffer.ItemSpecial.Id && o.ItemGiftParentRow == parentRow).Sum(o => o.Quantity);

                // When the offering item has IsSpecialQuantityCollect, an existing gift row's
                // quantity is recomputed. An offer quantity of 1 adds one, so 2 becomes 3. Any
                // other offer quantity gives parent quantity times offer quantity, e.g. parent 4
                // and offer 2 give 8. Only the first matching row receives the value.
                if (itemSpecialOffer.ItemParent.IsSpecialQuantityCollect && itemcurrentQuantity > 0)
                {
                    itemcurrentQuantity = itemSpecialOffer.Quantity == 1 ? itemcurrentQuantity + 1 : invoiceItems[parentRow - 1].Quantity * itemSpecialOffer.Quantity;
                    invoiceItems.First(o => o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.Id == itemSpecialOffer.ItemParent.Id && o.Item != null && o.Item.Id == itemSpecialOffer.ItemSpecial.Id && o.ItemGiftParentRow == parentRow).Quantity = itemcurrentQuantity;
                }
                else if (isQuantityCollect && itemcurrentQuantity > 0)
                {
                    // Invoice-level quantity collecting instead adds the offer quantity to the
                    // first existing gift row, e.g. 2 plus an offer quantity of 1 makes 3.
                    invoiceItems.First(o => o.itemSpecialOfferParent != null && o.itemSpecialOfferParent.Id == itemSpecialOffer.ItemParent.Id && o.Item != null && o.Item.Id == itemSpecialOffer.ItemSpecial.Id && o.ItemGiftParentRow == parentRow).Quantity += itemSpecialOffer.Quantity;
                }
                else
                {
                    // With no existing gift row, the target index is reused when it is blank, as
                    // ConfigureSpecialItems leaves it. Otherwise a blank row is inserted there,
                    // pushing the occupied row down rather than overwriting it.
                    if (invoiceItems[rowHandle].Item != null)
                        invoiceItems.Insert(rowHandle, new Data.VO.Store.InvoiceItemVO { Invoice = invoiceItems[rowHandle].Invoice });

                    invoiceItems[rowHandle].Item = itemSpecialOffer.ItemSpecial;
                    // itemSpecialOfferParent and ItemGiftParentRow are what
                    // DeductItemSpecialOffers and the sums above match on, so both must be set on
                    // each gift row.
                    invoiceItems[rowHandle].itemSpecialOfferParent = itemSpecialOffer.ItemParent;
                    invoiceItems[rowHandle].ItemGiftParentRow = parentRow;
                    invoiceItems[rowHandle].Quantity = itemSpecialOffer.Quantity;
                    invoiceItems[rowHandle].Discount = itemSpecialOffer.Discount;
                    invoiceItems[rowHandle].HideSpecialOfferInInvoice = itemSpecialOffer.ItemParent.HideSpecialOfferInInvoice;

                    // SalePriceKinds.None uses the normal invoice price lookup and Amount uses the
                    // fixed SalePrice from the offer; any other kind leaves ItemPrice as the row
                    // had it.
                    if (itemSpecialOffer.SalePriceKind == Data.VO.Store.ItemSpecialOfferVO.SalePriceKinds.None)
                        invoiceItems[rowHandle].ItemPrice = await beInvoice.GetItemPrice(invoice, itemSpecialOffer.ItemSpecial);
                    else if (itemSpecialOffer.SalePriceKind == Data.VO.Store.ItemSpecialOfferVO.SalePriceKinds.Amount)
                        invoiceItems[rowHandle].ItemPrice = itemSpecialOffer.SalePrice;

                    invoiceItems[rowHandle].Store = mainStore;
                    invoiceItems[rowHandle].Unit = await daoItemUnit.GetMainUnit(itemSpecialOffer.ItemSpecial);

                    // Keeps an Invoice already on the row and only fills a missing one.
                    // InsertTaxForItem below reads the row by index, and its result replaces the
                    // row object.
                    invoiceItems[rowHandle].Invoice ??= invoice;
                    invoiceItems[rowHandle] = beInvoice.InsertTaxForItem(invoiceItems, itemSpecialOffer.ItemSpecial, rowHandle, taxDefualt, isTaxable);

                    // Only rows that pass the stock check get a subscription and move the index
                    // on. A failing row stays filled at the same index, so the next offer line
                    // inserts its row above it.
                    if (await CheckItemBalanceAsync(invoiceItems[rowHandle]))
                    {
                        SubscriptionAdd(invoiceItems[rowHandle], customerSupplier);

                        // After advancing, the index must exist because the append below reads
                        // Invoice from that row. A blank row is added first when the index has
                        // reached the end, and then another blank row is appended.
                        rowHandle++;
                        if (invoiceItems.Count == rowHandle)
                            invoiceItems.Add(new Data.VO.Store.InvoiceItemVO());

                        invoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = invoiceItems[rowHandle].Invoice });
                    }
                }
            }
        }

        /// <summary>
        /// Substitutes offer items for the parent row when the parent's item has no positive stock;
        /// rowHandle arrives one-based and becomes the parent's zero-based index. Nothing happens
        /// when the row lacks an Item or a Store. Nothing happens either when
        /// InvoiceItemMovementDAO reports a balance above zero for that item and store.
        /// </summary>
        private async Task AddSpecialItemAlternative(IList<Data.VO.Store.ItemSpecialOfferVO> itemSpecialOffers, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.StoreVO mainStore, Data.VO.Accounts.TaxVO taxDefualt, bool isTaxable)
        {
            rowHandle--;
            if (rowHandle < 0 || rowHandle >= invoiceItems.Count) return;

            var currentInvoiceItem = invoiceItems[rowHandle];
            if (currentInvoiceItem.Item == null || currentInvoiceItem.Store == null) return;

            if (await new Data.DAO.Store.InvoiceItemMovementDAO().GetItemBalanceBy(currentInvoiceItem.Item, currentInvoiceItem.Store) > 0) return;

            var beInvoice = new InvoiceBE();
            var daoItemUnit = new Data.DAO.Store.ItemUnitDAO();
            var invoice = invoiceItems.FirstOrDefault(o => o.Invoice != null)?.Invoice;

            // Each alternative overwrites the row at the current index with quantity 1, the
            // alternative's own discount, its invoice price, the main store and its main unit. The
            // index only moves on when the stock check passes, so the next alternative overwrites
            // one that fails.
            foreach (var itemSpecialOffer in itemSpecialOffers)
            {
                var itemAlternative = itemSpecialOffer.ItemSpecial;
                if (itemAlternative == null) continue;

                invoiceItems[rowHandle].Item = itemAlternative;
                invoiceItems[rowHandle].Quantity = 1;
                invoiceItems[rowHandle].Discount = itemAlternative.Discount;
                invoiceItems[rowHandle].ItemPrice = await beInvoice.GetItemPrice(invoice, itemAlternative);
                invoiceItems[rowHandle].Store = mainStore;
                invoiceItems[rowHandle].Unit = await daoItemUnit.GetMainUnit(itemAlternative);

                invoiceItems[rowHandle] = beInvoice.InsertTaxForItem(invoiceItems, itemAlternative, rowHandle, taxDefualt, isTaxable);

                if (await CheckItemBalanceAsync(invoiceItems[rowHandle]))
                {
                    rowHandle++;
                    invoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = invoiceItems[rowHandle].Invoice });
                }
            }
        }

        /// <summary>
        /// Main entry for putting a code or a chosen item into the invoice. request.RowHandle is
        /// the zero-based row to fill; it advances by one per inserted row, and NextRowHandle
        /// reports where the next insert should go. The result lists only the rows inserted by this
        /// call, or the whole list when there were none. It also returns the resolved item, unit
        /// and main store so the caller can reuse them.
        /// </summary>
        public async Task<ItemInsertResult> InsertItemAsync(ItemInsertRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(request.Invoice);

            // If the request has no list, it takes the invoice's list, creating a new one when
            // that is null too. At the end the invoice's InvoiceItems is set to this same list.
            request.InvoiceItems ??= request.Invoice.InvoiceItems ??= new List<Data.VO.Store.InvoiceItemVO>();
            // Pads with blank rows until RowHandle is a valid index; RowHandle 3 on an empty list
            // adds four rows.
            while (request.InvoiceItems.Count <= request.RowHandle)
                request.InvoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = request.Invoice });

            var code = request.Code ?? string.Empty;
            var item = request.Item;
            var secondaryUnit = request.SecondaryUnit;
            var mainStore = request.MainStore;
            var insertItemSerialNumber = false;
            IList<Data.VO.Store.ItemVO> itemList = new List<Data.VO.Store.ItemVO>();
            var insertedInvoiceItems = new List<Data.VO.Store.InvoiceItemVO>();
            var invoiceBE = new InvoiceBE();
            var mixMatchBE = new MixMatchBE();
            // Caches GetMainUnit results by item Id for the length of this call, so selected items
            // that share an Id query the DAO once.
            Dictionary<Guid, ItemAttributeVO> mainUnitCache = new();
            // Stays null unless the invoice imports orders automatically; a null dictionary turns
            // off the order check inside the loop.
            Dictionary<Guid, Data.VO.Store.OrderItemVO> orderItemsByItemId = null;

            // The raw input is kept on the row before any lookup; a successful QR parse below
            // replaces the row object with its own.
            request.InvoiceItems[request.RowHandle].InputCode = code;

            // QR parsing is tried only for a typed or scanned code with no item given. When a QR
            // layout matches, the parsed row replaces the current row. Its price, quantity, unit
            // and store then become the working values for the rest of the method.
            if (!string.IsNullOrWhiteSpace(code) && item == null)
            {
                var parsedInvoiceItem = await ParseQRCodeDataAsync(
                    code,
                    request.Invoice,
                    request.RowHandle,
                    request.ItemPrice,
                    request.ItemQuantity,
                    secondaryUnit,
                    mainStore);

                if (parsedInvoiceItem != null)
                {
                    item = parsedInvoiceItem.Item;
                    request.ItemPrice = parsedInvoiceItem.ItemPrice;
                    request.ItemQuantity = parsedInvoiceItem.Quantity;
                    secondaryUnit = parsedInvoiceItem.Unit;
                    mainStore = parsedInvoiceItem.Store;
                    request.InvoiceItems[request.RowHandle] = parsedInvoiceItem;
                }
            }

            // Plain item-code lookup, skipped when the QR step already found the item.
            if (!string.IsNullOrWhiteSpace(code) && item == null)
            {
                item = await GetItemByCode_Select(code, request.Filter);
            }

            // The fallback chain runs only when neither an item nor a unit is known. It tries the
            // unit barcode, then the item barcode format, then a serial number, each only if the
            // step before found nothing.
            if (item == null && secondaryUnit == null)
            {
                item = await new Data.DAO.Store.ItemUnitDAO().GetByItemUnitBarCode(code);
                if (item == null && !string.IsNullOrWhiteSpace(code))
                {
                    item = await new Data.DAO.Store.ItemDAO().GetItemBybarcodeFormat(code);
                }

                // Serial numbers are looked up only on sales and delivery notes. When one matches,
                // InsertItemSerialNumber in the result tells the caller that the code was a serial
                // number.
                if (item == null && !string.IsNullOrWhiteSpace(code) &&
                    (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale || request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.DeliveryNote))
                {
                    item = await new Data.DAO.Store.ItemSerialNumberDAO().GetItemSerialNumberBySerailNumber(code);
                    if (item != null)
                        insertItemSerialNumber = true;
                }

                if (item == null)
                {
                    // Without a picker callback the method stops with a warning and inserts
                    // nothing; the row still carries the InputCode set above.
                    if (request.SelectItemsAsync == null)
                    {
                        return new ItemInsertResult
                        {
                            InvoiceItems = request.InvoiceItems,
                            InsertItemSerialNumber = insertItemSerialNumber,
                            Warning = "Item selection is not available."
                        };
                    }

                    // A null answer from the picker counts as an empty selection. An empty
                    // selection returns with no warning, leaving the list unchanged apart from
                    // padding and InputCode.
                    itemList = await request.SelectItemsAsync(new ItemInsertSelectionRequest
                    {
                        Invoice = request.Invoice,
                        InvoiceItems = request.InvoiceItems,
                        CurrentItem = null,
                        Code = code,
                        Filter = request.Filter
                    }) ?? new List<Data.VO.Store.ItemVO>();

                    if (itemList.Count == 0)
                    {
                        return new ItemInsertResult
                        {
                            InvoiceItems = request.InvoiceItems,
                            InsertItemSerialNumber = insertItemSerialNumber
                        };
                    }
                }
                else
                {
                    // When the code is one of the item's unit barcodes, compared ignoring case,
                    // that unit becomes the line's unit and carries the scanned text as BarCode.
                    // No match leaves secondaryUnit null, and the main unit is used later.
                    secondaryUnit = item.Units.FirstOrDefault(o => string.Equals(o.BarCode, code, StringComparison.OrdinalIgnoreCase))?.Unit;
                    if (secondaryUnit != null)
                        secondaryUnit.BarCode = code;
                }
            }

            // itemList holds either the picker's choices or nothing, so a directly resolved item
            // makes it a one-item list.
            if (item != null)
                itemList.Add(item);

            if (itemList.Count > 0)
            {
                // The main store is refreshed once per call, and only when there is something to
                // insert.
                mainStore = await new InvoiceBE().UpdateMainStoreAsync(request.Invoice, mainStore);
            }

            if (request.Invoice.InvoiceProperty.OrderImportType == Data.VO.Store.InvoicePropertiesVO.OrderImportTypes.Automatically &&
                request.Invoice.Orders != null)
            {
                // Order lines from all attached orders, keyed by item Id. When an item appears in
                // several lines the first one wins, and lines without an Item are left out.
                orderItemsByItemId = request.Invoice.Orders
                    .SelectMany(o => o.OrderItems)
                    .Where(o => o?.Item != null)
                    .GroupBy(o => o.Item.Id)
                    .ToDictionary(o => o.Key, o => o.First());
            }

            // Each selected item goes into the row at the current RowHandle. Inserted rows advance
            // it, while skipped or merged items leave it in place for the next item.
            foreach (var itemCurrent in itemList)
            {
                if (itemCurrent == null) continue;

                var currentInvoiceItem = request.InvoiceItems[request.RowHandle];

                // An explicit order source from the request is linked to the row and added to the
                // row's source list only once.
                if (request.OrderItemSource != null)
                {
                    currentInvoiceItem.OrderItemSource = request.OrderItemSource;
                    if (!currentInvoiceItem.OrderItemSourceList.Contains(request.OrderItemSource))
                        currentInvoiceItem.OrderItemSourceList.Add(request.OrderItemSource);
                }

                // Add-on service items need a parent line. When the current row is still empty the
                // caller picks one, and a null pick skips this item. The parent's Item and
                // ItemSequence become the row's offer parent and gift parent row.
                if (itemCurrent.ItemGroup?.ServiceOption == Data.VO.Store.StoreVO.ServiceOptions.Add && request.AddOnsType == ItemInsertAddOnsTypes.Add)
                {
                    if ((request.SelectParentInvoiceItemAsync != null) && currentInvoiceItem.Item == null)
                    {
                        var selectedParentInvoiceItem = await request.SelectParentInvoiceItemAsync(new ItemInsertSelectionRequest
                        {
                            Invoice = request.Invoice,
                            InvoiceItems = request.InvoiceItems,
                            CurrentItem = itemCurrent,
                            Code = code,
                            Filter = request.Filter
                        });

                        if (selectedParentInvoiceItem == null)
                            continue;

                        currentInvoiceItem.itemSpecialOfferParent = selectedParentInvoiceItem.Item;
                        currentInvoiceItem.ItemGiftParentRow = selectedParentInvoiceItem.ItemSequence;
                    }
                }

                // With automatic order import, an item absent from every attached order is
                // reported through NotifyAsync, when set, and skipped. A matching order line
                // becomes the row's source if none was set, and its price replaces the requested
                // price.
                if (orderItemsByItemId != null)
                {
                    orderItemsByItemId.TryGetValue(itemCurrent.Id, out var orderItem);

                    if (orderItem == null)
                    {
                        if (request.NotifyAsync != null)
                            await request.NotifyAsync("item Code: " + itemCurrent.Code + " is NOT part of the selected order");
                        continue;
                    }

                    if (currentInvoiceItem.OrderItemSource == null)
                        currentInvoiceItem.OrderItemSource = orderItem;
                    if (!currentInvoiceItem.OrderItemSourceList.Contains(orderItem))
                        currentInvoiceItem.OrderItemSourceList.Add(orderItem);
                    request.ItemPrice = orderItem.ItemPrice;
                }

                // ItemSequence records the zero-based row position at which this line was
                // inserted.
                currentInvoiceItem.ItemSequence = request.RowHandle;
                currentInvoiceItem.Item = itemCurrent;
                currentInvoiceItem.RowRefKind = request.RowRefKind;
                currentInvoiceItem.Invoice ??= request.Invoice;

                // Price, quantity and expiry are read from the digits of the code only for a
                // single resolved item whose code matched no unit barcode. Local copies are used
                // because request properties cannot be passed by ref; the parsed values are
                // written back afterwards.
                if (itemCurrent.EnableBarcodeFormat && itemList.Count == 1 && !string.IsNullOrWhiteSpace(code) && secondaryUnit == null)
                {
                    var workingItemPrice = request.ItemPrice;
                    var workingItemQuantity = request.ItemQuantity;

                    ApplyBarcodeFormat(itemCurrent, code, currentInvoiceItem, ref workingItemPrice, ref workingItemQuantity);

                    request.ItemPrice = workingItemPrice;
                    request.ItemQuantity = workingItemQuantity;
                }

                currentInvoiceItem.Quantity = request.ItemQuantity;
                // Rounding happens right after the quantity is set, so the merge check and the
                // stock check below see the rounded value.
                QuantityRound(currentInvoiceItem, request.Invoice);

                // Invoice-level quantity collecting merges a repeated scan into the existing line
                // of the same item. Other rows that have an Item and are not gift rows are grouped
                // by item Id. The first row of each group is the merge target, and the group's
                // quantities are totalled.
                if (request.Invoice.InvoiceProperty.IsQuantityCollect && !itemCurrent.IsSpecialOfferEnable)
                {
                    var matchingItemsByGuid = request.InvoiceItems
                        .Where((invoiceItem, index) =>
                            index != request.RowHandle &&
                            invoiceItem?.Item != null &&
                            invoiceItem.itemSpecialOfferParent == null)
                        .GroupBy(invoiceItem => invoiceItem.Item.Id)
                        .ToDictionary(
                            group => group.Key,
                            group => (Item: group.First(), TotalQuantity: group.Sum(invoiceItem => invoiceItem.Quantity)));

                    matchingItemsByGuid.TryGetValue(itemCurrent.Id, out var matchingItem);
                    var totalQuantity = matchingItem.TotalQuantity + currentInvoiceItem.Quantity;

                    // Example: an earlier line of the item holds 2 and the new row 1, total 3, so
                    // the earlier line becomes 3 and the new row is removed. The earlier line
                    // grows by one whatever quantity the new row had, and its order sources take
                    // in those of the new row. RowHandle does not move, so the next item reuses
                    // the same position.
                    if (totalQuantity > decimal.One && matchingItem.Item != null)
                    {
                        matchingItem.Item.Quantity += decimal.One;
                        if (currentInvoiceItem.OrderItemSource != null &&
                            !matchingItem.Item.OrderItemSourceList.Contains(currentInvoiceItem.OrderItemSource))
                        {
                            matchingItem.Item.OrderItemSourceList.Add(currentInvoiceItem.OrderItemSource);
                        }

                        foreach (var orderItem in currentInvoiceItem.OrderItemSourceList)
                        {
                            if (!matchingItem.Item.OrderItemSourceList.Contains(orderItem))
                                matchingItem.Item.OrderItemSourceList.Add(orderItem);
                        }

                        matchingItemsByGuid[itemCurrent.Id] = (matchingItem.Item, totalQuantity);
                        request.InvoiceItems.RemoveAt(request.RowHandle);
                        continue;
                    }

                    matchingItemsByGuid[itemCurrent.Id] = (currentInvoiceItem, totalQuantity);
                }

                // The invoice's own store wins; the main store is used only when the invoice has
                // none.
                currentInvoiceItem.Store = request.Invoice.Store ?? mainStore;

                if (secondaryUnit != null)
                {
                    currentInvoiceItem.Unit = secondaryUnit;
                }
                else
                {
                    if (!mainUnitCache.TryGetValue(itemCurrent.Id, out var mainUnit))
                    {
                        mainUnit = await new Data.DAO.Store.ItemUnitDAO().GetMainUnit(itemCurrent);
                        mainUnitCache[itemCurrent.Id] = mainUnit;
                    }

                    currentInvoiceItem.Unit = mainUnit;
                }

                // A failing stock check leaves the row filled but uncounted. RowHandle does not
                // advance and the row is not in the returned list, so the next item writes over
                // it.
                if (await CheckItemBalanceAsync(currentInvoiceItem))
                {
                    await SetItemPriceAsync(
                        currentInvoiceItem,
                        request.Invoice,
                        itemCurrent,
                        request.ItemPrice,
                        request.ItemQuantity,
                        secondaryUnit,
                        request.AddOnsType,
                        invoiceBE);

                    ItemPriceRound(currentInvoiceItem, request.Invoice);

                    // With EnforceInsertSalePriceMoreCost on a sale, a price below the item's cost
                    // removes the row and the item is skipped; equal prices pass.
                    if (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale &&
                        request.Invoice.InvoiceProperty.EnforceInsertSalePriceMoreCost &&
                        currentInvoiceItem.ItemPrice != itemCurrent.CostPrice &&
                        currentInvoiceItem.ItemPrice < itemCurrent.CostPrice)
                    {
                        request.InvoiceItems.RemoveAt(request.RowHandle);
                        continue;
                    }
                    else
                    {
                        // Color and size are copied from the item only on purchase invoices, and
                        // only for items that use them.
                        if (itemCurrent.UseColor == true && request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase)
                            currentInvoiceItem.ItemColor = itemCurrent.Color;

                        if (itemCurrent.UseSize == true && request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase)
                            currentInvoiceItem.ItemSize = itemCurrent.Size;

                        // InsertTaxForItem works on the list and index and returns the row to
                        // store there. currentInvoiceItem is read again afterwards because the
                        // returned object may differ from the one held before.
                        request.InvoiceItems[request.RowHandle] = invoiceBE.InsertTaxForItem(
                            request.InvoiceItems,
                            itemCurrent,
                            request.RowHandle,
                            request.TaxDefault,
                            request.IsTaxable);
                        currentInvoiceItem = request.InvoiceItems[request.RowHandle];

                        SubscriptionAdd(currentInvoiceItem, request.Invoice.CustomerSupplier);

                        currentInvoiceItem.CostCenter = request.Invoice.CostCenter;
                        currentInvoiceItem.Project = request.Invoice.Project;

                        // Links a shelf transaction when the sale can be taken from the item's
                        // shelves; HandleShelfTransactionAsync decides the cases.
                        await HandleShelfTransactionAsync(request.Invoice, currentInvoiceItem);

                        insertedInvoiceItems.Add(currentInvoiceItem);
                        // RowHandle now points one past the inserted row. invoiceItem below is
                        // therefore that row, and AddSpecialItems receives the row's one-based
                        // number, as it expects.
                        request.RowHandle++;

                        var invoiceItem = request.InvoiceItems[request.RowHandle - 1];

                        // Special offers run only when the request asks for them, on sales and
                        // sales returns, with offers enabled both in the invoice settings and on
                        // the item.
                        if (request.IncludeSpecialItems)
                        {
                            if (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale || request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.ReturnSale)
                            {
                                if ((request.InvoiceSettings?.IsSpecialOfferEnable == true) && invoiceItem.Item != null && invoiceItem.Item.IsSpecialOfferEnable)
                                {
                                    await AddSpecialItems(invoiceItem.Item, request.InvoiceItems, request.RowHandle, mainStore, request.Invoice.InvoiceProperty.IsQuantityCollect, request.TaxDefault, request.IsTaxable);
                                }
                            }
                        }

                        if (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale || request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.ReturnSale)
                        {
                            // Mix-and-match policies are loaded for the invoice date after each
                            // inserted row and applied to the whole list, so earlier lines can
                            // change as new ones arrive. The loaded policies are also left on the
                            // request.
                            if (request.Invoice.InvoiceProperty.IsMixMatchEnable)
                            {
                                request.MixMatchPolicies = await mixMatchBE.GetActivePolicies(request.Invoice.InvoiceDate);
                                mixMatchBE.ApplyMixMatch(request.InvoiceItems, request.MixMatchPolicies);
                            }
                        }

                        // The requested price applies only to the first inserted item; later items
                        // look up their own price. A blank row is appended whenever RowHandle
                        // reaches the end, so the next insert has a row to fill.
                        request.ItemPrice = 0;
                        if (request.RowHandle >= request.InvoiceItems.Count)
                            request.InvoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = request.Invoice });
                    }
                }
            }

            // The invoice ends up holding the working list, including rows added for offers and
            // padding.
            request.Invoice.InvoiceItems = request.InvoiceItems;
            return new ItemInsertResult
            {
                InvoiceItems = insertedInvoiceItems.Count > 0 ? insertedInvoiceItems : request.InvoiceItems,
                InsertItemSerialNumber = insertItemSerialNumber,
                NextRowHandle = request.RowHandle,
                Item = item,
                SecondaryUnit = secondaryUnit,
                MainStore = mainStore
            };
        }

        /// <summary>
        /// Resolves request.Code to an item for an inventory document and writes the result to
        /// request.Item. It tries the item code first, then the unit barcode, then the barcode
        /// format, and a serial number only for the Entry and Start kinds. An empty code returns
        /// without a lookup, and request.Item stays null when nothing matches.
        /// </summary>
        public async Task RequestItem(Data.Services.Inventory.InventoryRequestItem request)
        {
            ArgumentNullException.ThrowIfNull(request);

            if (string.IsNullOrEmpty(request.Code))
                return;

            var code = request.Code;

            if (!string.IsNullOrWhiteSpace(code) && request.Item == null)
            {
                request.Item = await GetItemByCode_Select(code, request.Filter);
            }

            if (request.Item == null)
            {
                request.Item = await new Data.DAO.Store.ItemUnitDAO().GetByItemUnitBarCode(code);

                if (request.Item == null && !string.IsNullOrWhiteSpace(code))
                {
                    request.Item = await new Data.DAO.Store.ItemDAO().GetItemBybarcodeFormat(code);
                }

                if (request.Item == null && !string.IsNullOrWhiteSpace(code) &&
                    (request.Kind == Data.VO.Store.InventoryVO.Kinds.Entry || request.Kind == Data.VO.Store.InventoryVO.Kinds.Start))
                {
                    request.Item = await new Data.DAO.Store.ItemSerialNumberDAO().GetItemSerialNumberBySerailNumber(code);
                }
            }
        }

        /// <summary>
        /// Same resolution and row filling as InsertItemAsync, with differences a caller will
        /// notice. It adds no special offers and applies no mix-and-match, and it refreshes the
        /// main store for each item. It also searches order lines one by one without a null check,
        /// and its quantity-collect test counts the current row too. Its results have the same
        /// shape and use the same zero-based RowHandle.
        /// </summary>
        public async Task<ItemInsertResult> InsertItemAsync2(ItemInsertRequest request)
        {
            ArgumentNullException.ThrowIfNull(request);
            ArgumentNullException.ThrowIfNull(request.Invoice);

            request.InvoiceItems ??= request.Invoice.InvoiceItems ??= new List<Data.VO.Store.InvoiceItemVO>();
            while (request.InvoiceItems.Count <= request.RowHandle)
                request.InvoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = request.Invoice });

            var code = request.Code ?? string.Empty;
            var item = request.Item;
            var secondaryUnit = request.SecondaryUnit;
            var mainStore = request.MainStore;
            var insertItemSerialNumber = false;
            IList<Data.VO.Store.ItemVO> itemList = new List<Data.VO.Store.ItemVO>();
            var insertedInvoiceItems = new List<Data.VO.Store.InvoiceItemVO>();

            request.InvoiceItems[request.RowHandle].InputCode = code;

            if (!string.IsNullOrWhiteSpace(code) && item == null)
            {
                var parsedInvoiceItem = await ParseQRCodeDataAsync(
                    code,
                    request.Invoice,
                    request.RowHandle,
                    request.ItemPrice,
                    request.ItemQuantity,
                    secondaryUnit,
                    mainStore);

                if (parsedInvoiceItem != null)
                {
                    item = parsedInvoiceItem.Item;
                    request.ItemPrice = parsedInvoiceItem.ItemPrice;
                    request.ItemQuantity = parsedInvoiceItem.Quantity;
                    secondaryUnit = parsedInvoiceItem.Unit;
                    mainStore = parsedInvoiceItem.Store;
                    request.InvoiceItems[request.RowHandle] = parsedInvoiceItem;
                }
            }

            if (!string.IsNullOrWhiteSpace(code) && item == null)
            {
                item = await GetItemByCode_Select(code, request.Filter);
            }

            if (item == null && secondaryUnit == null)
            {
                item = await new Data.DAO.Store.ItemUnitDAO().GetByItemUnitBarCode(code);
                if (item == null && !string.IsNullOrWhiteSpace(code))
                {
                    item = await new Data.DAO.Store.ItemDAO().GetItemBybarcodeFormat(code);
                }

                if (item == null && !string.IsNullOrWhiteSpace(code) &&
                    (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale || request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.DeliveryNote))
                {
                    item = await new Data.DAO.Store.ItemSerialNumberDAO().GetItemSerialNumberBySerailNumber(code);
                    if (item != null)
                        insertItemSerialNumber = true;
                }

                if (item == null)
                {
                    if (request.SelectItemsAsync == null)
                    {
                        return new ItemInsertResult
                        {
                            InvoiceItems = request.InvoiceItems,
                            InsertItemSerialNumber = insertItemSerialNumber,
                            Warning = "Item selection is not available."
                        };
                    }

                    itemList = await request.SelectItemsAsync(new ItemInsertSelectionRequest
                    {
                        Invoice = request.Invoice,
                        InvoiceItems = request.InvoiceItems,
                        CurrentItem = null,
                        Code = code,
                        Filter = request.Filter
                    }) ?? new List<Data.VO.Store.ItemVO>();

                    if (itemList.Count == 0)
                    {
                        return new ItemInsertResult
                        {
                            InvoiceItems = request.InvoiceItems,
                            InsertItemSerialNumber = insertItemSerialNumber
                        };
                    }
                }
                else
                {
                    secondaryUnit = item.Units.FirstOrDefault(o => string.Equals(o.BarCode, code, StringComparison.OrdinalIgnoreCase))?.Unit;
                    if (secondaryUnit != null)
                        secondaryUnit.BarCode = code;
                }
            }

            if (item != null)
                itemList.Add(item);

            foreach (var itemCurrent in itemList)
            {
                if (itemCurrent == null) continue;

                if (itemCurrent.ItemGroup?.ServiceOption == Data.VO.Store.StoreVO.ServiceOptions.Add && request.AddOnsType == ItemInsertAddOnsTypes.Add)
                {
                    if ((request.SelectParentInvoiceItemAsync != null) && request.InvoiceItems[request.RowHandle].Item == null)
                    {
                        var selectedParentInvoiceItem = await request.SelectParentInvoiceItemAsync(new ItemInsertSelectionRequest
                        {
                            Invoice = request.Invoice,
                            InvoiceItems = request.InvoiceItems,
                            CurrentItem = itemCurrent,
                            Code = code,
                            Filter = request.Filter
                        });

                        if (selectedParentInvoiceItem == null)
                            continue;

                        request.InvoiceItems[request.RowHandle].itemSpecialOfferParent = selectedParentInvoiceItem.Item;
                        request.InvoiceItems[request.RowHandle].ItemGiftParentRow = selectedParentInvoiceItem.ItemSequence;
                    }
                }

                if (request.Invoice.InvoiceProperty.OrderImportType == Data.VO.Store.InvoicePropertiesVO.OrderImportTypes.Automatically && request.Invoice.Orders != null)
                {
                    // Takes the first order line of any attached order whose item has this Id;
                    // every order line needs an Item here, since its Id is read directly.
                    var deletedOrderItem = request.Invoice.Orders.SelectMany(o => o.OrderItems)
                        .FirstOrDefault(orderItem => orderItem.Item.Id == itemCurrent.Id);

                    if (deletedOrderItem == null)
                    {
                        if (request.NotifyAsync != null)
                            await request.NotifyAsync("item Code: " + itemCurrent.Code + " is NOT part of the selected order");
                        continue;
                    }

                    request.InvoiceItems[request.RowHandle].OrderItemSource = deletedOrderItem;
                    if (!request.InvoiceItems[request.RowHandle].OrderItemSourceList.Contains(deletedOrderItem))
                        request.InvoiceItems[request.RowHandle].OrderItemSourceList.Add(deletedOrderItem);

                    request.ItemPrice = deletedOrderItem.ItemPrice;
                }

                request.InvoiceItems[request.RowHandle].ItemSequence = request.RowHandle;
                request.InvoiceItems[request.RowHandle].Item = itemCurrent;
                request.InvoiceItems[request.RowHandle].RowRefKind = request.RowRefKind;
                request.InvoiceItems[request.RowHandle].Invoice ??= request.Invoice;

                if (itemCurrent.EnableBarcodeFormat && itemList.Count == 1 && !string.IsNullOrWhiteSpace(code) && secondaryUnit == null)
                {
                    var workingItemPrice = request.ItemPrice;
                    var workingItemQuantity = request.ItemQuantity;

                    ApplyBarcodeFormat(itemCurrent, code, request.InvoiceItems[request.RowHandle], ref workingItemPrice, ref workingItemQuantity);

                    request.ItemPrice = workingItemPrice;
                    request.ItemQuantity = workingItemQuantity;
                }

                request.InvoiceItems[request.RowHandle].Quantity = request.ItemQuantity;
                QuantityRound(request.InvoiceItems[request.RowHandle], request.Invoice);

                // Sum of quantities over all non-gift rows of this item, including the row just
                // filled. A new row of 1 next to an earlier line of 1 gives 2, so the first such
                // line grows by one and the new row is removed.
                var itemNumber = request.InvoiceItems.Where(o => o.Item != null && o.Item.Id == itemCurrent.Id && o.itemSpecialOfferParent == null).Sum(o => o.Quantity);

                if (request.Invoice.InvoiceProperty.IsQuantityCollect && itemNumber > 1 && !itemCurrent.IsSpecialOfferEnable)
                {
                    request.InvoiceItems.First(o => o.Item != null && o.Item.Id == itemCurrent.Id && o.itemSpecialOfferParent == null).Quantity += 1;
                    if (itemNumber > 1)
                        request.InvoiceItems.RemoveAt(request.RowHandle);
                }
                else
                {
                    // Unlike InsertItemAsync, the main store is refreshed for every item that is
                    // not merged.
                    mainStore = await new InvoiceBE().UpdateMainStoreAsync(request.Invoice, mainStore);
                    request.InvoiceItems[request.RowHandle].Store = request.Invoice.Store ?? mainStore;
                    // No unit cache here: the main unit is read from the DAO for each item that
                    // has no matched unit barcode.
                    request.InvoiceItems[request.RowHandle].Unit = secondaryUnit ?? await new Data.DAO.Store.ItemUnitDAO().GetMainUnit(itemCurrent);

                    if (await CheckItemBalanceAsync(request.InvoiceItems[request.RowHandle]))
                    {
                        await SetItemPriceAsync(
                            request.InvoiceItems[request.RowHandle],
                            request.Invoice,
                            itemCurrent,
                            request.ItemPrice,
                            request.ItemQuantity,
                            secondaryUnit,
                            request.AddOnsType);

                        ItemPriceRound(request.InvoiceItems[request.RowHandle], request.Invoice);

                        if (request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Sale &&
                            request.Invoice.InvoiceProperty.EnforceInsertSalePriceMoreCost &&
                            request.InvoiceItems[request.RowHandle].ItemPrice != itemCurrent.CostPrice &&
                            request.InvoiceItems[request.RowHandle].ItemPrice < itemCurrent.CostPrice)
                        {
                            request.InvoiceItems.RemoveAt(request.RowHandle);
                            continue;
                        }
                        else
                        {
                            if (itemCurrent.UseColor == true && request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase)
                                request.InvoiceItems[request.RowHandle].ItemColor = itemCurrent.Color;

                            if (itemCurrent.UseSize == true && request.Invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Purchase)
                                request.InvoiceItems[request.RowHandle].ItemSize = itemCurrent.Size;

                            request.InvoiceItems[request.RowHandle] = new InvoiceBE().InsertTaxForItem(request.InvoiceItems, itemCurrent, request.RowHandle, request.TaxDefault, request.IsTaxable);

                            SubscriptionAdd(request.InvoiceItems[request.RowHandle], request.Invoice.CustomerSupplier);

                            request.InvoiceItems[request.RowHandle].CostCenter = request.Invoice.CostCenter;
                            request.InvoiceItems[request.RowHandle].Project = request.Invoice.Project;

                            await HandleShelfTransactionAsync(request.Invoice, request.InvoiceItems[request.RowHandle]);

                            insertedInvoiceItems.Add(request.InvoiceItems[request.RowHandle]);

                            request.RowHandle++;
                            request.ItemPrice = 0;
                            if (request.RowHandle >= request.InvoiceItems.Count)
                                request.InvoiceItems.Add(new Data.VO.Store.InvoiceItemVO { Invoice = request.Invoice });
                        }
                    }
                }
            }

            request.Invoice.InvoiceItems = request.InvoiceItems;
            return new ItemInsertResult
            {
                InvoiceItems = insertedInvoiceItems.Count > 0 ? insertedInvoiceItems : request.InvoiceItems,
                InsertItemSerialNumber = insertItemSerialNumber,
                NextRowHandle = request.RowHandle,
                Item = item,
                SecondaryUnit = secondaryUnit,
                MainStore = mainStore
            };
        }

        /// <summary>
        /// Builds an invoice row from a code made of parts separated by '|', using the QR field
        /// layout that GetItemQRListBy finds for that code. Each layout entry's SequenceOrder is a
        /// zero-based index into the parts, and entries that point outside the parts are ignored.
        /// Returns null for an empty code or when no layout is found, so the caller falls back to
        /// the other lookups.
        /// </summary>
        private static async Task<Data.VO.Store.InvoiceItemVO> ParseQRCodeDataAsync(
            string code,
            Data.VO.Store.InvoiceVO invoice,
            int rowHandle,
            decimal initialItemPrice,
            decimal initialItemQuantity,
            Data.VO.Store.ItemAttributeVO initialSecondaryUnit,
            Data.VO.Store.StoreVO initialMainStore)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            // Starts from the caller's current values, so fields the layout does not carry keep
            // them.
            var invoiceItem = new Data.VO.Store.InvoiceItemVO
            {
                Invoice = invoice,
                ItemPrice = initialItemPrice,
                Quantity = initialItemQuantity,
                Unit = initialSecondaryUnit,
                Store = initialMainStore
            };

            var itemQRList = await new Data.DAO.Store.ItemDAO().GetItemQRListBy(code);
            if (itemQRList == null || itemQRList.Count == 0)
                return null;

            var scanQR = code.Split('|');
            // The Code field is resolved before the loop because the Unit field needs the item's
            // code; without an item, a Unit part is ignored.
            var codeItem = itemQRList.FirstOrDefault(o => o.FieldId == "Code");

            if (codeItem != null &&
                codeItem.SequenceOrder >= 0 &&
                codeItem.SequenceOrder < scanQR.Length)
            {
                invoiceItem.Item = await new ItemBE().GetItemByCode_Select(scanQR[codeItem.SequenceOrder]);
            }

            foreach (var itemQr in itemQRList)
            {
                if (itemQr.SequenceOrder < 0 || itemQr.SequenceOrder >= scanQR.Length)
                    continue;

                var value = scanQR[itemQr.SequenceOrder];

                // Example: with Code at 0, Quantity at 1 and ItemPrice at 2, the text "A100|5|2.5"
                // gives item A100, quantity 5 and price 2.5. Numbers go through decimal.TryParse
                // with the current culture, so a part that does not parse keeps the initial value.
                // FieldIds not listed here, such as Discount or ExpiryDate, are ignored.
                switch (itemQr.FieldId)
                {
                    case "SerialNumber":
                        invoiceItem.InputCode = value;
                        break;

                    case "Quantity":
                        if (decimal.TryParse(value, out decimal quantity))
                            invoiceItem.Quantity = quantity;
                        break;

                    case "Unit":
                        if (invoiceItem.Item != null)
                            invoiceItem.Unit = await new Data.DAO.Store.ItemUnitDAO().GetUnitBy(invoiceItem.Item.Code, value);
                        break;

                    case "ItemPrice":
                        if (decimal.TryParse(value, out decimal itemPrice))
                            invoiceItem.ItemPrice = itemPrice;
                        break;

                    case "Store":
                        invoiceItem.Store = await new Data.DAO.Store.StoreDAO().GetByCode(Data.VO.Store.StoreVO.Kinds.Store, value);
                        break;

                    case "CostCenter":
                        invoiceItem.CostCenter = await new Data.DAO.Accounts.CostCenterDAO().GetCostCenterByCode(value);
                        break;

                    case "ItemColor":
                        invoiceItem.ItemColor = await new Data.DAO.Store.ItemAttributeDAO().GetByCode(value, Data.VO.Store.ItemAttributeVO.Kinds.Color);
                        break;

                    case "ItemSize":
                        invoiceItem.ItemSize = await new Data.DAO.Store.ItemAttributeDAO().GetByCode(value, Data.VO.Store.ItemAttributeVO.Kinds.Size);
                        break;

                    case "Note":
                        invoiceItem.Note = value;
                        break;

                    case "Reference":
                        invoiceItem.Reference = value;
                        break;
                }
            }

            return invoiceItem;
        }

        /// <summary>
        /// Same layout-driven parsing for inventory lines, returning an InventoryItemVO without an
        /// invoice link. Its field cases and its null returns match the invoice version.
        /// </summary>
        private static async Task<Data.VO.Store.InventoryItemVO> ParseQRCodeDataAsync(
            string code,
            decimal initialItemPrice,
            decimal initialItemQuantity,
            Data.VO.Store.ItemAttributeVO initialSecondaryUnit,
            Data.VO.Store.StoreVO initialMainStore)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;

            var invoiceItem = new Data.VO.Store.InventoryItemVO
            {
                ItemPrice = initialItemPrice,
                Quantity = initialItemQuantity,
                Unit = initialSecondaryUnit,
                Store = initialMainStore
            };

            IList<Data.VO.Store.ItemQRVO> itemQRList = await new Data.DAO.Store.ItemDAO().GetItemQRListBy(code);
            if (itemQRList == null || itemQRList.Count == 0)
                return null;

            var scanQR = code.Split('|');
            var codeItem = itemQRList.FirstOrDefault(o => o.FieldId == "Code");

            if (codeItem != null &&
                codeItem.SequenceOrder >= 0 &&
                codeItem.SequenceOrder < scanQR.Length)
            {
                var itemCodeValue = scanQR[codeItem.SequenceOrder];
                if (!string.IsNullOrWhiteSpace(itemCodeValue))
                    await new ItemBE().GetItemByCode_Select(itemCodeValue);
            }

            foreach (var itemQr in itemQRList)
            {
                if (itemQr.SequenceOrder < 0 || itemQr.SequenceOrder >= scanQR.Length)
                    continue;

                var value = scanQR[itemQr.SequenceOrder];

                switch (itemQr.FieldId)
                {
                    case "SerialNumber":
                        invoiceItem.InputCode = value;
                        break;

                    case "Quantity":
                        if (decimal.TryParse(value, out decimal quantity))
                            invoiceItem.Quantity = quantity;
                        break;

                    case "Unit":
                        if (invoiceItem.Item != null)
                            invoiceItem.Unit = await new Data.DAO.Store.ItemUnitDAO().GetUnitBy(invoiceItem.Item.Code, value);
                        break;

                    case "ItemPrice":
                        if (decimal.TryParse(value, out decimal itemPrice))
                            invoiceItem.ItemPrice = itemPrice;
                        break;

                    case "Store":
                        invoiceItem.Store = await new Data.DAO.Store.StoreDAO().GetByCode(Data.VO.Store.StoreVO.Kinds.Store, value);
                        break;

                    case "CostCenter":
                        invoiceItem.CostCenter = await new Data.DAO.Accounts.CostCenterDAO().GetCostCenterByCode(value);
                        break;

                    case "ItemColor":
                        invoiceItem.ItemColor = await new Data.DAO.Store.ItemAttributeDAO().GetByCode(value, Data.VO.Store.ItemAttributeVO.Kinds.Color);
                        break;

                    case "ItemSize":
                        invoiceItem.ItemSize = await new Data.DAO.Store.ItemAttributeDAO().GetByCode(value, Data.VO.Store.ItemAttributeVO.Kinds.Size);
                        break;

                    case "Note":
                        invoiceItem.Note = value;
                        break;

                    case "Reference":
                        invoiceItem.Reference = value;
                        break;
                }
            }

            return invoiceItem;
        }

        /// <summary>
        /// Reads price, quantity and expiry date from fixed positions of a formatted barcode, as
        /// configured on the item; start positions are one-based, hence the minus one. Example:
        /// PriceDigitStart 8, PriceDigits 5 and PriceDecimal 2 on "2012345001504" take "00150",
        /// insert the point to get "001.50" and yield 1.50. A nonzero PriceDivision then divides
        /// the value and a nonzero PriceMultiplication multiplies it.
        /// </summary>
        private static void ApplyBarcodeFormat(
            Data.VO.Store.ItemVO itemCurrent,
            string code,
            Data.VO.Store.InvoiceItemVO invoiceItem,
            ref decimal itemPrice,
            ref decimal itemQuantity)
        {
            // Any failure is caught and dropped, such as a code too short for Substring,
            // non-digits or an impossible date. Values assigned before the failure stay, so the
            // price may be set while quantity and expiry keep their earlier values.
            try
            {
                if (itemCurrent.PriceDigits > 0)
                {
                    var barcodePrice = code.Substring(itemCurrent.PriceDigitStart - 1, itemCurrent.PriceDigits);
                    barcodePrice = barcodePrice.Insert(barcodePrice.Length - itemCurrent.PriceDecimal, ".");
                    itemPrice = Convert.ToDecimal(barcodePrice, System.Globalization.CultureInfo.InvariantCulture);
                    itemPrice = itemCurrent.PriceDivision != 0 ? itemPrice / itemCurrent.PriceDivision : itemPrice;
                    itemPrice = itemCurrent.PriceMultiplication != 0 ? itemPrice * itemCurrent.PriceMultiplication : itemPrice;
                }

                // Quantity follows the same scheme with its own start, length, decimals, divisor
                // and multiplier.
                if (itemCurrent.QuantityDigits > 0)
                {
                    var barcodeQuantity = code.Substring(itemCurrent.QuantityDigitStart - 1, itemCurrent.QuantityDigits);
                    barcodeQuantity = barcodeQuantity.Insert(barcodeQuantity.Length - itemCurrent.QuantityDecimal, ".");
                    itemQuantity = Convert.ToDecimal(barcodeQuantity, System.Globalization.CultureInfo.InvariantCulture);
                    itemQuantity = itemCurrent.QuantityDivision != 0 ? itemQuantity / itemCurrent.QuantityDivision : itemQuantity;
                    itemQuantity = itemCurrent.QuantityMultiplication != 0 ? itemQuantity * itemCurrent.QuantityMultiplication : itemQuantity;
                }

                // The expiry field's first two digits are the day and its last two the month, and
                // the year is the current one: "1503" gives 15 March of this year.
                if (itemCurrent.UseExpiryDate)
                {
                    var rawExpiryDate = code.Substring(itemCurrent.ExpiryDateDigitStart - 1, itemCurrent.ExpiryDateDigits);
                    var barcodeExpiryDateMonth = Convert.ToInt16(rawExpiryDate.Substring(rawExpiryDate.Length - 2, 2));
                    var barcodeExpiryDateDay = Convert.ToInt16(rawExpiryDate.Substring(0, 2));

                    invoiceItem.ExpiryDate = new DateTime(DateTime.Now.Year, barcodeExpiryDateMonth, barcodeExpiryDateDay);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Decides whether a row may be kept. Stock transfers, rows without an item or store, and
        /// items that allow sale at zero balance pass at once. Otherwise the row passes only when
        /// GetItemBalanceNotification returns no message. Any exception counts as a failure,
        /// including one from its validation or from a row with no Invoice.
        /// </summary>
        private async Task<bool> CheckItemBalanceAsync(Data.VO.Store.InvoiceItemVO invoiceItem)
        {
            if (invoiceItem?.Invoice != null && invoiceItem.Invoice.Type == Data.VO.Store.InvoiceVO.InvoiceTypes.StockTransfer)
                return true;

            if (invoiceItem?.Item == null || invoiceItem.Store == null)
                return true;

            if (!invoiceItem.Item.NoSaleZeroBalance)
                return true;

            try
            {
                var notification = await GetItemBalanceNotification(invoiceItem, invoiceItem.Invoice.Kind);
                return string.IsNullOrEmpty(notification);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Convenience overload for callers without an InvoiceBE at hand; it creates one per call.
        /// </summary>
        private Task SetItemPriceAsync(
            Data.VO.Store.InvoiceItemVO invoiceItem,
            Data.VO.Store.InvoiceVO invoice,
            Data.VO.Store.ItemVO itemCurrent,
            decimal itemPrice,
            decimal itemQuantity,
            Data.VO.Store.ItemAttributeVO secondaryUnit,
            ItemInsertAddOnsTypes itemInsertAddOnsTypes)
        {
            return SetItemPriceAsync(
                invoiceItem,
                invoice,
                itemCurrent,
                itemPrice,
                itemQuantity,
                secondaryUnit,
                itemInsertAddOnsTypes,
                new InvoiceBE());
        }

        /// <summary>
        /// Chooses the line price in a fixed order. Add-on items inserted as add-ons take the given
        /// price unchanged, even 0. Percentage-priced items use SalePricePercentageCalculate when
        /// PricePercentage is above 0, else the given price. A given price of 0 triggers the
        /// invoice price lookup for the unit, and any other given price is used as it is. The row's
        /// Item and its ItemGroup must be set.
        /// </summary>
        private async Task SetItemPriceAsync(
            Data.VO.Store.InvoiceItemVO invoiceItem,
            Data.VO.Store.InvoiceVO invoice,
            Data.VO.Store.ItemVO itemCurrent,
            decimal itemPrice,
            decimal itemQuantity,
            Data.VO.Store.ItemAttributeVO secondaryUnit,
            ItemInsertAddOnsTypes itemInsertAddOnsTypes,
            InvoiceBE invoiceBE)
        {
            if (invoiceItem.Item.ItemGroup.ServiceOption == Data.VO.Store.StoreVO.ServiceOptions.Add && itemInsertAddOnsTypes == ItemInsertAddOnsTypes.Add)
            {
                invoiceItem.ItemPrice = itemPrice;
            }
            else if (invoiceItem.Item.IsPricePercentage)
            {
                invoiceItem.ItemPrice = itemCurrent.PricePercentage > 0 ? invoiceBE.SalePricePercentageCalculate(invoiceItem.Item, invoice) : itemPrice;
            }
            else if (itemPrice == 0)
            {
                invoiceItem.ItemPrice = await invoiceBE.GetItemPrice(invoice, itemCurrent, secondaryUnit);
            }
            else
            {
                invoiceItem.ItemPrice = itemPrice;
            }           
        }

        /// <summary>
        /// Attaches a shelf transaction to a sale line. It returns early unless the invoice is a
        /// sale, the line has an item, a store and a nonzero quantity, and shelves are enabled on
        /// both the invoice property and the item.
        /// </summary>
        private async Task HandleShelfTransactionAsync(Data.VO.Store.InvoiceVO invoice, Data.VO.Store.InvoiceItemVO invoiceItem)
        {
            if (invoice.Kind != Data.VO.Store.InvoiceVO.Kinds.Sale ||
                invoiceItem.Item == null ||
                invoiceItem.Store == null ||
                !invoice.InvoiceProperty.EnableShelf ||
                !invoiceItem.Item.EnableShelf ||
                invoiceItem.Quantity == 0)
            {
                return;
            }

            var beShelf = new ShelfBE();
            // The three shelf queries are started together and awaited with Task.WhenAll; the
            // separate awaits afterwards only read their finished results.
            var balanceTask = beShelf.GetItemShelfQuantityBalanceBy(invoiceItem.Item, invoiceItem.Store);
            var totalShelfQuantityTask = beShelf.GetTotalShelfQuantityBy(invoiceItem.Item, invoiceItem.Store);
            var shelfCountTask = beShelf.GetShelfCountBy(invoiceItem.Item, invoiceItem.Store);

            await Task.WhenAll(balanceTask, totalShelfQuantityTask, shelfCountTask);

            var balance = await balanceTask;
            if (balance == 0)
                return;

            var totalShelfQuantity = await totalShelfQuantityTask;
            var shelfCount = await shelfCountTask;

            // A transaction is built when the line takes the whole shelf quantity or the whole
            // balance, or when the item sits on exactly one shelf, e.g. 5 units sold with 5 on the
            // shelves. In other cases the line's ShelfTransaction is left as it was.
            if (totalShelfQuantity == invoiceItem.Quantity || balance == invoiceItem.Quantity || shelfCount == 1)
            {
                invoiceItem.ShelfTransaction = await beShelf.InitializeShelfTransaction(invoiceItem.Item, invoiceItem.Store, invoiceItem.Quantity);
            }
        }

        /// <summary>
        /// Subscription items get a subscription running from now for the item class's
        /// SubscriptionDays, e.g. 30 days. An existing subscription keeps its dates, while its
        /// subscriber and back reference are set again on each call.
        /// </summary>
        private static void SubscriptionAdd(Data.VO.Store.InvoiceItemVO invoiceItem, Data.VO.Accounts.CustomerSupplierVO customerSupplier)
        {
            if (invoiceItem?.Item?.ItemClass == null || !invoiceItem.Item.ItemClass.Subscription)
                return;

            invoiceItem.InvoiceItemSubscription ??= new Data.VO.Store.InvoiceItemSubscriptionVO
            {
                SubscriptionFromDate = DateTime.Now,
                SubscriptionToDate = DateTime.Now.AddDays(invoiceItem.Item.ItemClass.SubscriptionDays)
            };

            invoiceItem.InvoiceItemSubscription.Subscriber = customerSupplier;
            invoiceItem.InvoiceItemSubscription.InvoiceItem = invoiceItem;
        }

        /// <summary>
        /// Math.Round on decimals rounds halves to even: with QuantityFraction 2, 2.345 becomes
        /// 2.34 and 2.355 becomes 2.36.
        /// </summary>
        private static void QuantityRound(Data.VO.Store.InvoiceItemVO invoiceItem, Data.VO.Store.InvoiceVO invoice)
        {
            if (invoice?.InvoiceProperty?.QuantityRound == true)
                invoiceItem.Quantity = Math.Round(invoiceItem.Quantity, invoice.InvoiceProperty.QuantityFraction);
        }

        /// <summary>
        /// A positive ItemPriceFraction sets the number of decimals; 0 falls back to the currency's
        /// Fraction, so Currency must be set in that case. With 2 decimals, 1.005 becomes 1.00,
        /// since halves round to even.
        /// </summary>
        private static void ItemPriceRound(Data.VO.Store.InvoiceItemVO invoiceItem, Data.VO.Store.InvoiceVO invoice)
        {
            if (invoice?.InvoiceProperty?.ItemPriceRound == true)
            {
                invoiceItem.ItemPrice = invoice.InvoiceProperty.ItemPriceFraction > 0
                    ? Math.Round(invoiceItem.ItemPrice, invoice.InvoiceProperty.ItemPriceFraction)
                    : Math.Round(invoiceItem.ItemPrice, invoice.Currency.Fraction);
            }
        }




        /// <summary>
        /// Builds an unsaved item for the given group with generated codes, a balance per store, a
        /// single main unit, and a default class and settings. The first item of a group gets the
        /// group code plus "0001" as both Number and Code, e.g. group "12" gives "120001". Later
        /// items continue from the group's last values.
        /// </summary>
        public async Task<ItemVO> GetNewItem(Guid groupId)
        {
            var daoItemAttribute = new ItemAttributeDAO();
            var itemSetting = await new Data.DAO.Settings.ItemSettingDAO().GetItemSetting();

            ItemVO item = new ItemVO { ItemGroup = await new Data.DAO.Store.StoreDAO().GetBy(groupId) };

            if (await _dao.isFirstItemInGroup(item.ItemGroup.Id))
                item.Number = item.Code = item.ItemGroup.Code + "0001";
            else
                await this.getLastItemCode(item);

            item.ItemBalances = await this.createItemBalance(item);
            item.Units = new List<ItemUnitVO>();

            var firstUnit = await daoItemAttribute.getFirstUnit(ItemAttributeVO.Kinds.Unit);
            // The main unit has conversion rate 1, which itemValidation requires of exactly one
            // unit, and it uses the item code as its barcode.
            item.Units.Add(new ItemUnitVO
            {
                Unit = firstUnit
                ,
                Item = item
                ,
                ConversionRate = 1,
                BarCode = item.Code,
            });
            // getFirstUnit is called with the ItemClass kind, so it yields the first item class
            // rather than a unit.
            item.ItemClass = await daoItemAttribute.getFirstUnit(ItemAttributeVO.Kinds.ItemClass);

            item.NoSaleZeroBalance = itemSetting.NoSaleZeroBalance;

            item.LinkedBarcodeList = new List<LinkedBarcodeVO>();
            item.ItemAddOnList = new List<AddOnsVO>();

            return item;
        }

        /// <summary>
        /// Takes the group's last Number and Code and passes each through StringLib.GetLastDigit.
        /// Each value is passed again while IsCodeExist reports it as taken, so the loops end only
        /// on values not stored for another item. Code and Number are checked separately, the
        /// Number check using the "Number" column.
        /// </summary>
        private async Task getLastItemCode(ItemVO item)
        {
            item.Number = await _dao.GetLastNumberByGroup(item.ItemGroup.Id);

            item.Number = StringLib.GetLastDigit(item.Number);
            item.Code = await _dao.GetLastItemNumberByGroup(item.ItemGroup);
            item.Code = StringLib.GetLastDigit(item.Code);

            while (await _dao.IsCodeExist(item.GetType(), item.Id, item.Code))
                item.Code = StringLib.GetLastDigit(item.Code);
            while (await _dao.IsCodeExist(item.GetType(), item.Id, item.Number, "Number"))
                item.Number = StringLib.GetLastDigit(item.Number);
        }

        /////-------------------itemQR------------
        public async Task<IList<ItemQRVO>> GetItemQR()
        {
            // Returns the stored QR field layout, or the default layout when none is stored.
            IList<ItemQRVO> itemQRList = new List<ItemQRVO>();

            itemQRList = await _dao.GetItemQR();
            getDefaultItemQRVOList(itemQRList);

            return itemQRList;
        }

        /////-------------------itemQR------------
        public async Task<IList<ItemQRVO>> GetItemQRList(string itemCode)
        {
            // Same as GetItemQR, for the layout found for the given item code.
            IList<ItemQRVO> itemQRList = new List<ItemQRVO>();

            itemQRList = await _dao.GetItemQRListBy(itemCode);
            getDefaultItemQRVOList(itemQRList);

            return itemQRList;
        }

        /// <summary>
        /// Fills an empty list with the default QR layout: 16 fields numbered 1 to 16 in the order
        /// listed. A list that already has entries is left untouched. ExpiryDate, the two
        /// subscription dates, Subscriber and Count are present but hidden through IsShow false.
        /// </summary>
        private void getDefaultItemQRVOList(IList<ItemQRVO> itemQRVOList)
        {
            if (itemQRVOList.Count == 0)
            {
                int sq = 1;
                ItemQRVO itemQRVO = new ItemQRVO();
                itemQRVO = new ItemQRVO { LocalName = "الرقم التسلسلي", EnglishName = "SerialNumber", FieldId = "SerialNumber", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "الكمية", EnglishName = "Quantity", FieldId = "Quantity", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "الوحده", EnglishName = "Unit", FieldId = "Unit", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "السعر", EnglishName = "Item Price", FieldId = "ItemPrice", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "الخصم", EnglishName = "Discount", FieldId = "Discount", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "المخزن", EnglishName = "Store", FieldId = "Store", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "مركز الكلفة", EnglishName = "Cost Center", FieldId = "CostCenter", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "اللون", EnglishName = "Color", FieldId = "ItemColor", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "الحجم", EnglishName = "Size", FieldId = "ItemSize", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "تاريخ الصلاحية", EnglishName = "ExpiryDate", FieldId = "ExpiryDate", IsShow = false, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "البيان", EnglishName = "Note", FieldId = "Note", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "المرجعية", EnglishName = "Reference", FieldId = "Reference", IsShow = true, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "من تاريخ", EnglishName = "From Date", FieldId = "SubscriptionFromDate", IsShow = false, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "إلى تاريخ", EnglishName = "To Date", FieldId = "SubscriptionToDate", IsShow = false, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "المشترك", EnglishName = "subscriber", FieldId = "Subscriber", IsShow = false, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
                itemQRVO = new ItemQRVO { LocalName = "العدد", EnglishName = "Count", FieldId = "Count", IsShow = false, SequenceOrder = sq++ };
                itemQRVOList.Add(itemQRVO);
            }
        }

        /// <summary>
        /// Gets a proposed barcode from the DAO based on how many units the item has. The barcode
        /// is passed through StringLib.GetLastDigit until no unit uses it, then written to the unit
        /// and returned.
        /// </summary>
        public async Task<string> GetNextBarCode(ItemUnitVO itemUnit, IList<ItemUnitVO> units)
        {
            var daoItemUnit = new ItemUnitDAO();
            itemUnit.BarCode = await daoItemUnit.GetNextBarCode(itemUnit, units.Count);
            while (await daoItemUnit.isCodeExist(itemUnit))
                itemUnit.BarCode = StringLib.GetLastDigit(itemUnit.BarCode);
            return itemUnit.BarCode;
        }

        /// <summary>
        /// Renumbers SequenceOrder 1, 2, 3 and so on in list order before saving, so the stored
        /// order follows the list and any earlier numbers are replaced.
        /// </summary>
        public async Task<string> Persist(IList<ItemQRVO> itemQAList)
        {
            int sq = 1;
            foreach (ItemQRVO itemQR in itemQAList)
                itemQR.SequenceOrder = sq++;
            return await _dao.PersistList(itemQAList);
        }

        private async Task<IList<ItemBalanceVO>> createItemBalance(ItemVO item)
        {
            return await GetBalances(item);
        }

        /// <summary>
        /// Returns balance records only for stores the item has none for yet. Existing balances are
        /// not included, so callers append the result. The item's ItemBalances must not be null.
        /// </summary>
        public virtual async Task<IList<ItemBalanceVO>> GetBalances(ItemVO item)
        {
            IList<ItemBalanceVO> itemBalanceList = new List<ItemBalanceVO>();
            var daoItemBalance = new ItemBalanceDAO();

            foreach (var store in await new StoreBE().GetStoreBy())
            {
                if (item.ItemBalances.Count(o => o.Store != null && o.Store.Id == store.Id) <= 0)
                {
                    var itemStoreBalance = await daoItemBalance.GetItemBalanceByStoreSelect(store, item, false);
                    itemBalanceList.Add(itemStoreBalance);
                }
            }

            return itemBalanceList;
        }

        /// <summary>
        /// Saves an item after validation, then books its opening balances. The special period is
        /// widened to whole days: the start moves to midnight and the end to the last second of its
        /// day, so an end of 14:30 becomes 23:59:59 on the same day.
        /// </summary>
        public async Task<string> Persist(ItemVO item)
        {
            string msg = "";
            item.SpecialFromDate = item.SpecialFromDate == null ? null : ((DateTime)item.SpecialFromDate).Date;
            item.SpecialToDate = item.SpecialToDate == null ? null : ((DateTime)item.SpecialToDate).Date.AddDays(1).AddSeconds(-1);
            var daoItemUnit = new ItemUnitDAO();

            // itemValidation throws a BEException at the first failed rule. It also normalizes
            // lists and unit prices, so the merge below sees the adjusted item.
            item = await itemValidation(item);

            bool isNew = false;
            if (item.Id == Guid.Empty) isNew = true;

            // ItemGroupRoot is set to the top of the group tree before saving.
            item = await itemGroupRootSave(item);
            msg = await _dao.MergeAsync(item);

            msg = await ItemOpeningBalance(item, msg, isNew);

            return msg;
        }

        /// <summary>
        /// Detail rows without an Item are dropped before validation so blank grid rows do not fail
        /// it; the local dao hides the class field here.
        /// </summary>
        public async Task<string> Persist(ItemPriceChangeVO itemPriceChange)
        {
            var _dao = new ItemPriceChangeDAO();
            itemPriceChange.ItemPriceChangeDetails = itemPriceChange.ItemPriceChangeDetails.Where(item => item.Item != null).ToList();
            ItemPriceChangeValidation(ref itemPriceChange);
            return await _dao.PersistAsync(itemPriceChange);
        }

        /// <summary>
        /// Checks run in this order and the first failure throws: at least one detail, a name, a
        /// code, a Number of 1 or more, an EffectDate not earlier than now, and then the details.
        /// </summary>
        public void ItemPriceChangeValidation(ref ItemPriceChangeVO itemPriceChange)
        {
            if (itemPriceChange.ItemPriceChangeDetails.Count < 1)
                throw new BEException("items ", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(itemPriceChange.LocalName))
                throw new BEException("Name ", BEException.MessageNumber.FieldIsNull);
            if (string.IsNullOrEmpty(itemPriceChange.Code))
                throw new BEException("Code ", BEException.MessageNumber.FieldIsNull);
            if (itemPriceChange.Number < 1)
                throw new BEException("Number " + itemPriceChange.Number, BEException.MessageNumber.MustBeGreaterThanZero);
            if (itemPriceChange.EffectDate < DateTime.Now)
                throw new BEException("Date is " + itemPriceChange.EffectDate, BEException.MessageNumber.DateLessThan);
            ItemPriceChangeDetailsValidation(ref itemPriceChange);
        }

        /// <summary>
        /// Each detail needs an Item and a new price different from the old one, and no item may
        /// appear twice. Valid rows are numbered 1, 2, 3 in list order through ItemSequence, so the
        /// numbering is complete only when no row throws.
        /// </summary>
        public void ItemPriceChangeDetailsValidation(ref ItemPriceChangeVO itemPriceChange)
        {
            int index = 1;
            foreach (ItemPriceChangeDetailVO itemPrChDetail in itemPriceChange.ItemPriceChangeDetails)
            {
                if (itemPrChDetail.Item == null)
                    throw new BEException("Row : " + index + " - Item", BEException.MessageNumber.FieldIsNull);
                if (itemPrChDetail.OldSalePrice == itemPrChDetail.NewSalePrice)
                    throw new BEException("Row : " + index + " - New Price = "+itemPrChDetail.NewSalePrice, BEException.MessageNumber.NewPriceIsEqualTheCurrentPrice);
                if (itemPriceChange.ItemPriceChangeDetails.Count(x => x.Item != null && x.Item.Id == itemPrChDetail.Item.Id) > 1)
                    throw new BEException("Row : " + index + " \nCode = " + itemPrChDetail.Item.Code, BEException.MessageNumber.CodeExist);
                itemPrChDetail.ItemSequence = index;
                index++;
            }
        }

        private async Task<ItemVO> itemGroupRootSave(ItemVO item)
        {
            item.ItemGroupRoot = await GetItemGroupRoot(item.ItemGroup);
            return item;
        }

        /// <summary>
        /// Walks Parent links up to the group that has no parent and returns it; a group without a
        /// parent is its own root.
        /// </summary>
        public async Task<StoreVO> GetItemGroupRoot(StoreVO storeVO)
        {
            if (storeVO.Parent == null) return storeVO;
            return await GetItemGroupRoot(storeVO.Parent);
        }

        /// <summary>
        /// Books the item's opening stock as lines of opening-balance invoices, one invoice per
        /// purchase date, and then saves the balance records. If the Id is still empty after the
        /// merge, it is taken from NHListener.AuditableListener.entityId.
        /// </summary>
        private async Task<string> ItemOpeningBalance(ItemVO item, string msg, bool isNew)
        {
            if (item.Id == Guid.Empty) item.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
            InvoiceBE beInvoice = new InvoiceBE();
            foreach (var itemBalance in item.ItemBalances)
            {
                // Balances with a positive first balance, or with neither a minimum nor a maximum
                // above 0, get an invoice line; the others are only saved below.
                if (itemBalance.FirstBalance > 0 || (itemBalance.QuantityMinimum <= 0 && itemBalance.QuantityMaximum <= 0))
                {
                    var invoice = await getInvoiceByDate(itemBalance.PurchaseDate);

                    if (itemBalance.Invoice == null)
                    {
                        // The unit price is total price over quantity: 10 units with TotalPrice 25
                        // give 2.5, and zero quantity gives 0 instead of dividing by zero. Single
                        // requires exactly one unit with conversion rate 1, which itemValidation
                        // ensures.
                        var invoiceItem = new Data.VO.Store.InvoiceItemVO
                        {
                            Quantity = itemBalance.FirstBalance,
                            ItemPrice = itemBalance.FirstBalance > 0 ? itemBalance.TotalPrice / itemBalance.FirstBalance : 0,
                            Item = item,
                            Store = itemBalance.Store,
                            Unit = item.Units.Single(o => o.ConversionRate == 1).Unit,
                            MainUnit = item.Units.Single(o => o.ConversionRate == 1).Unit,
                            ItemBalance = itemBalance,
                            Invoice = invoice
                        };

                        invoice.InvoiceItems.Add(invoiceItem);
                    }
                    else
                    {
                        // A balance already linked to an invoice updates its existing line instead
                        // of adding one; when no line matches, the invoice lines stay as they are.
                        var invoiceItem = invoice.InvoiceItems.FirstOrDefault(o => o.ItemBalance.Id == itemBalance.Id);
                        if (invoiceItem != null)
                        {
                            invoiceItem.Quantity = itemBalance.FirstBalance;
                            invoiceItem.ItemPrice = itemBalance.FirstBalance > 0 ? itemBalance.TotalPrice / itemBalance.FirstBalance : 0;
                        }
                    }

                    // The invoice is posted after each balance and linked back, so the balance
                    // record keeps the invoice it was booked on.
                    invoice = await beInvoice.InvoiceItemPost(invoice);
                    invoice.IsPost = true;
                    itemBalance.Invoice = invoice;
                }

            }

            // Only balances with a nonzero first balance, or a positive minimum or maximum, are
            // saved; the rest are dropped from the item.
            item.ItemBalances = item.ItemBalances.Where(o => o.FirstBalance != 0 || o.QuantityMinimum > 0 || o.QuantityMaximum > 0).ToList();
            if (item.ItemBalances.Count > 0)
            {
                msg = await _dao.MergeList(item.ItemBalances);
            }
            return msg;
        }

        /// <summary>
        /// Finds the opening-balance invoice for a date, first creating the default
        /// ItemOpeningBalance invoice property if none exists. Without an invoice for that date and
        /// property, a new one is prepared with that date, the Opening_Balance type and no lines.
        /// </summary>
        private async Task<InvoiceVO> getInvoiceByDate(DateTime invoiceDate)
        {
            InvoiceDAO dao = new InvoiceDAO();
            InvoicePropertiesDAO daoInvoiceProperty = new InvoicePropertiesDAO();
            var invoiceProperty = new Data.VO.Store.InvoicePropertiesVO();
            InvoiceBE beInvoice = new InvoiceBE();

            invoiceProperty = await daoInvoiceProperty.GetInvoicePropertyDefault(InvoiceVO.Kinds.ItemOpeningBalance);
            if (invoiceProperty == null)
            {
                InvoicePropertiesBE bEInvoiceProperties = new InvoicePropertiesBE();
                await bEInvoiceProperties.CreateItemOpeningBalanceProperty();
                invoiceProperty = await daoInvoiceProperty.GetInvoicePropertyDefault(InvoiceVO.Kinds.ItemOpeningBalance);
            }
            var invoice = await dao.GetInvoiceBy(invoiceDate, invoiceProperty);

            if (invoice == null)
            {
                invoice = await beInvoice.GetNewInvoice(invoiceProperty);
                invoice.InvoiceDate = invoiceDate;
                invoice.Type = InvoiceVO.InvoiceTypes.Opening_Balance;
                invoice.InvoiceItems.Clear();
            }
            return invoice;
        }

        /// <summary>
        /// Applies the item save rules in order and throws BEException at the first failure.
        /// Besides checking, it normalizes the item. It assigns ItemSequence when it is 0 and
        /// copies changed item prices to the main unit. It trims empty raw materials, linked
        /// barcodes and add-ons, and it links QR and add-on rows to the item.
        /// </summary>
        private async Task<ItemVO> itemValidation(ItemVO item)
        {
            var daoItemUnit = new ItemUnitDAO();
            var itemSetting = await new Data.DAO.Settings.ItemSettingDAO().GetItemSetting();

            // With a barcode format, the item code itself must have exactly BarcodeDigits
            // characters.
            if (item.EnableBarcodeFormat && item.Code.Length != item.BarcodeDigits)
                throw new BEException(item.Code, BEException.MessageNumber.BarCodeLength);

            // Every offers divide the line quantity by SpecialQuantity in AddSpecialItems, so 0 is
            // refused here.
            if (item.SpecialQuantityKind == SpecialQuantityKinds.Every && item.SpecialQuantity == 0)
                throw new BEException(item.Code, BEException.MessageNumber.MustBeGreaterThanZero);

            // Serial-numbered items need all six accounts.
            if (item.IsSerialNumberActive)
            {
                if (item.CostAccount == null || item.PurchaseAccount == null ||
                    item.PurchaseReturnAccount == null ||
                    item.SaleAccount == null ||
                    item.SaleReturnAccount == null ||
                    item.StockAccount == null)
                    throw new BEException(item.Code, BEException.MessageNumber.NullAccountIsNotAllowedSerialNumbers);
            }

            if (item.UseColor == true && item.Color == null)
                throw new BEException(item.Code, BEException.MessageNumber.ColorIsNull);
            if (item.UseSize == true && item.Size == null)
                throw new BEException(item.Code, BEException.MessageNumber.SizeIsNull);

            if (string.IsNullOrEmpty(item.LocalName) || string.IsNullOrEmpty(item.EnglishName))
                throw new BEException(item.Code, BEException.MessageNumber.NameIsEmpty);
            if (itemSetting.NoDuplicateItemName == true)
            {
                if (await _dao.IsNameExist(item))
                    throw new BEException(item.NameDisplay ?? "", BEException.MessageNumber.NameIsExist);
            }

            // The item code may not equal any other item's unit barcode; passing Guid.Empty as the
            // unit Id and the item's own Id keeps its own units out of the check.
            if (await daoItemUnit.IsBarCodeExist(item.Code, Guid.Empty, item.Id))
                throw new BEException(item.Name, BEException.MessageNumber.CodeExist);

            if (await _dao.CheckNumber(item.Id, item.Number))
                throw new BEException(item.Name, BEException.MessageNumber.NumerExist);

            if (item.ItemClass == null)
                throw new BEException(item.Name, BEException.MessageNumber.ClassNotSelected);

            if (item.ItemGroup == null)
                throw new BEException(item.Name, BEException.MessageNumber.GroupNotExist);

            if (item.PerpetualItemAccount == true)
            {
                if (item.CostAccount == null || item.StockAccount == null)
                    throw new BEException(item.Name, BEException.MessageNumber.CostOrStockAccountISNOTSelected);
            }

            // Items without a sequence get the DAO's last sequence value.
            if (item.ItemSequence == 0)
                item.ItemSequence = await _dao.GetLastItemSequence();

            // Exactly one unit must have conversion rate 1: having none fails, and so does having
            // two or more.
            if (item.Units.Where(o => o.ConversionRate == 1).ToList().Count > 1)
                throw new BEException(item.Name, BEException.MessageNumber.MustBeOneUnitWithConversionRate);
            if (item.Units.Where(o => o.ConversionRate == 1).ToList().Count < 1)
                throw new BEException(item.Name, BEException.MessageNumber.MustBeOneUnitWithConversionRate);

            if (item.Units.Where(o => o.ConversionRate == 1).ToList().Count > 0)
            {
                // Item-level prices are copied to the main unit only when they changed from their
                // Previous values, so a price edited on the unit alone is kept.
                if (item.PreviousSalePrice != item.SalePrice)
                    item.Units.First(o => o.ConversionRate == 1).SalePrice = item.SalePrice;

                if (item.PreviousPurchasePrice != item.PurchasePrice)
                    item.Units.First(o => o.ConversionRate == 1).PurchasePrice = item.PurchasePrice;
            }

            // Collects every unit barcode; linked barcodes are later checked against the same set,
            // so no linked barcode can repeat a unit barcode.
            var seenBarCodeList = new HashSet<string>();
            foreach (ItemUnitVO unit in item.Units)
            {
                // A barcode repeated among the item's own units fails here. Otherwise the DAO
                // checks it against other items, leaving out this unit and this item.
                if (item.Units.Count(o => o.BarCode.Equals(unit.BarCode)) > 1)
                    throw new BEException(" Unit " + unit.Name + ", BarCode :" + unit.BarCode, BEException.MessageNumber.CodeExist);

                var isDuplicateBarCode = !seenBarCodeList.Add(unit.BarCode);

                if (!isDuplicateBarCode)
                    isDuplicateBarCode = await daoItemUnit.IsBarCodeExist(unit.BarCode, unit.Id, item.Id);

                if (isDuplicateBarCode)
                    throw new BEException(" Unit " + unit.Name + ", BarCode :" + unit.BarCode, BEException.MessageNumber.CodeExist);

                // Conversion rates must be positive, e.g. 12 for a box of twelve.
                if (unit.ConversionRate <= 0)
                    throw new BEException(unit.BarCode + " : " + unit.Name, BEException.MessageNumber.MustBeGreaterThanZero);
            }

            // With EnforceSalePriceMoreCost set, a sale price below cost fails; equal prices pass.
            if (itemSetting.EnforceSalePriceMoreCost == true)
            {
                if (item.SalePrice != item.CostPrice && item.SalePrice < item.CostPrice)
                    throw new BEException("Sale Price " + item.SalePrice, BEException.MessageNumber.TheAmountMustBeGreaterThan);
            }

            if (item.ItemRaws != null) {
                item.ItemRaws = item.ItemRaws.Where(o => o.Item != null).ToList();
                foreach (var itemRaw in item.ItemRaws) { 
            
                    // A stage with an empty Id stands for none and is replaced with null.
                    if(itemRaw.Stage != null && itemRaw.Stage.Id == Guid.Empty) itemRaw.Stage = null;
                }
            }
            // The start must be before the end. A comparison with a null side is false, so this
            // check passes when either date is missing and the next check takes over.
            if (item.SpecialFromDate >= item.SpecialToDate)
                throw new BEException("Special FromDate", BEException.MessageNumber.DateLessThan);
            // Exclusive or: setting exactly one of the two dates fails, while both set or both
            // missing pass.
            if ((item.SpecialFromDate == null) ^ (item.SpecialToDate == null))
                throw new BEException("Special FromDate or ToDate", BEException.MessageNumber.FieldIsNull);

            if (!string.IsNullOrEmpty(item.Markup))
            {
                // Markup must be a number, optionally followed by a percent sign at its end:
                // "10.5" and "15.9%" pass, "1%0" fails.
                if (!decimal.TryParse(item.Markup.TrimEnd('%'), out decimal d) || (item.Markup.Contains('%') && !item.Markup.EndsWith('%')))
                    throw new BEException(item.Markup + " - ex: 10.5 , 15.9%", BEException.MessageNumber.InvalidFormat);
            }

            // Incomplete linked barcode rows are dropped, so index counts only the rows kept.
            item.LinkedBarcodeList = item.LinkedBarcodeList.Where(x => x.Item != null && x.ItemUnit != null && !string.IsNullOrEmpty(x.BarCode)).ToList();
            int index = 0;
            foreach (var linkedBarcode in item.LinkedBarcodeList)
            {
                index++;
                if (string.IsNullOrEmpty(linkedBarcode.BarCode))
                    throw new BEException("Row " + index + " \nLinked BarCode", BEException.MessageNumber.FieldIsNull);

                // A linked barcode may not equal the item code, any unit barcode or another linked
                // barcode. Nor may it match a barcode stored elsewhere, apart from this linked row
                // itself.
                var isDuplicateBarCode = item.Code.Equals(linkedBarcode.BarCode) || !seenBarCodeList.Add(linkedBarcode.BarCode);

                if (!isDuplicateBarCode)
                    isDuplicateBarCode = await daoItemUnit.IsBarCodeExist(linkedBarcode.BarCode, linkedBarcode.Id);

                if (isDuplicateBarCode)
                    throw new BEException("Row " + index + " \nLinked Barcode " + linkedBarcode.ItemUnit.Unit.Name + ", BarCode :" + linkedBarcode.BarCode, BEException.MessageNumber.CodeExist);
            }
            // A null QR list becomes empty; otherwise each row is linked to this item.
            if (item.ItemQRList != null)
            {
                foreach (ItemQRVO itemQR in item.ItemQRList)
                    itemQR.ItemParent = item;
            }
            else
                item.ItemQRList = new List<ItemQRVO>();

            // Add-ons without an item are dropped and the rest are numbered 1, 2, 3 in list order.
            if (item.ItemAddOnList != null)
            {
                item.ItemAddOnList = item.ItemAddOnList.Where(x => x.Item != null).ToList();
                int sq = 1;
                foreach (AddOnsVO addOns in item.ItemAddOnList)
                {
                    addOns.ItemParent = item;
                    addOns.ItemSequence = sq++;
                }
            }
            else
                item.ItemAddOnList = new List<AddOnsVO>();

            if (item.IsConsignment && item.Supplier == null)
                throw new BEException("Supplier", BEException.MessageNumber.FieldIsRequired);

            return item;
        }

        /// <summary>
        /// Deletes an item that has no movements, together with its balance records. The balance
        /// list is taken off the item before DeleteAsync and deleted afterwards, with each record's
        /// Item cleared.
        /// </summary>
        public async Task<string> DeleteById(Guid itemId)
        {
            if (await _dao.ItemHasMovement(itemId))
                throw new BEException("", BEException.MessageNumber.ItemHasMovement);
            ItemVO itemVO = new ItemVO();
            var daoItemBalance = new ItemBalanceDAO();
            itemVO = await _dao.GetBy(itemId);
            var itemBalances = itemVO.ItemBalances;
            itemVO.ItemBalances = null;
            await _dao.DeleteAsync(itemVO);
            foreach (var itemBalance in itemBalances)
                itemBalance.Item = null;
            return await daoItemBalance.DeleteListAsync(itemBalances);
        }

        /////-----------------------------------unit-----------------------------------------------
        public async Task<string> ItemUnitPersist(IList<ItemUnitVO> itemUnits)
        {
            // Exceptions are turned into their message and returned, so a caller sees a failure
            // only by inspecting the text.
            try {
                return await _dao.PersistList(itemUnits);
            }
            catch (Exception e)
            {
                return e.Message;
            }
            
        }

        /// <summary>
        /// Returns a stock warning for the line, or an empty string; the store is required, and
        /// InvoiceBE.noSaleZeroBalanceValidation runs first. On sales and purchase returns, the
        /// warning appears when the movement balance is at or below the store's QuantityMinimum,
        /// e.g. balance 3 with minimum 5. On purchases it appears whenever a store balance record
        /// is found. Other kinds get no warning.
        /// </summary>
        public async Task<string> GetItemBalanceNotification(Data.VO.Store.InvoiceItemVO invoiceItem, Data.VO.Store.InvoiceVO.Kinds invoiceKind)
        {
            var msg = string.Empty;

            if (invoiceItem.Store == null)
                throw new BEException("", BEException.MessageNumber.FieldIsRequired);

            var dao = new Data.DAO.Store.InvoiceItemMovementDAO();
            await new InvoiceBE().noSaleZeroBalanceValidation(invoiceItem.Invoice, invoiceItem, dao);

            Data.VO.Store.ItemBalanceVO itemStoreBalance = null;
            var itemBalance = await dao.GetItemBalanceBy(invoiceItem.Item, invoiceItem.Store);
            try
            {
                // When the store balance lookup throws, all of the item's balances are loaded onto
                // the item instead. itemStoreBalance then stays null, so no warning is produced.
                itemStoreBalance = await new Data.DAO.Store.ItemBalanceDAO().GetItemBalanceByStore(invoiceItem.Store, invoiceItem.Item, true);
            }
            catch (Exception)
            {
                invoiceItem.Item.ItemBalances = await new Data.DAO.Store.ItemBalanceDAO().GetItemBalancesByItemId(invoiceItem.Item.Id);
            }

            if ((invoiceKind == Data.VO.Store.InvoiceVO.Kinds.Sale || invoiceKind == Data.VO.Store.InvoiceVO.Kinds.ReturnPurchase) && itemStoreBalance != null)
            {
                if (itemBalance <= itemStoreBalance?.QuantityMinimum)
                    msg = "The Quantity of the " + invoiceItem.Item.Name + " is less than :" + itemBalance;
            }
            else if (invoiceKind == Data.VO.Store.InvoiceVO.Kinds.Purchase && itemStoreBalance != null)
            {
                msg = "The Quantity of the " + invoiceItem.Item.Name + " is more than :" + itemBalance;
            }

            return msg;
        }

        /////-------------------------------------- ExcelFile -------------------------------------------

        public async Task<string> AsyncItemsImport(DataTable dataTable)
        {
            // Imports one item per row of the sheet. Groups, units, item classes and suppliers are
            // loaded once before the loop, and rows whose code is already taken are skipped. Each
            // row is saved through Persist on its own, so a later failing row leaves the earlier
            // rows saved.
            var daoStore = new Data.DAO.Store.StoreDAO();
            var daoUnit = new ItemAttributeDAO();
            var daoItemBalance = new ItemBalanceDAO();

            var itemList = new List<ItemVO>();

            IList<StoreVO> groupList = new List<StoreVO>();
            groupList = await daoStore.GetBy(StoreVO.Kinds.Group);

            IList<ItemAttributeVO> UnitList = new List<ItemAttributeVO>();
            UnitList = await daoUnit.GetBy(ItemAttributeVO.Kinds.Unit);

            IList<ItemAttributeVO> itemClassList = await daoUnit.GetBy(ItemAttributeVO.Kinds.ItemClass);

            var customerSupplierList = await getSuppliersByCode(dataTable);

            foreach (DataRow dr in dataTable.Rows)
            {
                var item = new ItemVO();
                item.Number = Convert.ToString(dr["Number"]);
                item.Code = Convert.ToString(dr["Code"]);
                if (await _dao.checkCode(item.Id, item.Code)) continue;

                item.LocalName = Convert.ToString(dr["LocalName"]);
                item.EnglishName = Convert.ToString(dr["EnglishName"]);
                item.CostPrice = Convert.ToDecimal(dr["CostPrice"]);
                item.SalePrice = Convert.ToDecimal(dr["SalePrice"]);
                item.Note = Convert.ToString(dr["Note"]);

                if (dr["SupplierCode"] != DBNull.Value)
                    item.Supplier = customerSupplierList.FirstOrDefault(o => o.Code == Convert.ToString(dr["SupplierCode"]));

                // Only the exact text "True" turns on NoSaleZeroBalance, and any TaxKind other
                // than "Taxable" means non-taxable.
                if (Convert.ToString(dr["NoSaleZeroBalance"]).Equals("True")) item.NoSaleZeroBalance = true;

                if (Convert.ToString(dr["TaxKind"]) == "Taxable")
                    item.TaxKind = ItemVO.TaxKinds.Taxable;
                else
                    item.TaxKind = ItemVO.TaxKinds.NonTaxable;

                // An unknown group code throws and stops the import. Class and unit use First,
                // which also throws when their number is not found.
                if (!groupList.Any(o => o.Code == Convert.ToString(dr["GroupCode"]) && o.Kind == StoreVO.Kinds.Group))
                    throw new BEException(item.Code, BEException.MessageNumber.GroupNotExist);
                else
                    item.ItemGroup = groupList.First(o => o.Code == Convert.ToString(dr["GroupCode"]) && o.Kind == StoreVO.Kinds.Group);

                item.ItemClass = itemClassList.First(o => o.Code == Convert.ToInt16(dr["ClassNumber"]) && o.Kind == ItemAttributeVO.Kinds.ItemClass);

                var unit = new ItemUnitVO();
                unit.Unit = UnitList.First(o => o.Code == Convert.ToInt32(dr["UnitNumber"]) && o.Kind == ItemAttributeVO.Kinds.Unit);
                unit.BarCode = Convert.ToString(dr["UnitBarCode"]);
                unit.ConversionRate = 1;
                unit.Item = item;
                item.Units = new List<ItemUnitVO>();
                item.Units.Add(unit);

                // The row's opening quantity, total price and purchase date go to the first
                // balance GetBalances returns, that is, the first store it lists. Persist then
                // books them as opening stock.
                item.ItemBalances = await this.GetBalances(item);

                item.ItemBalances[0].FirstBalance = Convert.ToDecimal(dr["FirstBalance"]);
                item.ItemBalances[0].TotalPrice = Convert.ToDecimal(dr["TotalPrice"]);
                item.ItemBalances[0].PurchaseDate = Convert.ToDateTime(dr["PurchaseDate"]);

                await this.Persist(item);
            }
            return "Done";
        }

        /// <summary>
        /// Collects the distinct values of the column and fetches the matching suppliers in one DAO
        /// call; DBNull cells become an empty code.
        /// </summary>
        private async Task<IList<Data.VO.Accounts.CustomerSupplierVO>> getSuppliersByCode(DataTable dataTable, string columnName = "SupplierCode")
        {
            var uniqueRecords = from r in dataTable.AsEnumerable() group r by new { Col1 = r[columnName] } into g select g;
            List<string> codeList = new List<string>();
            foreach (var v in uniqueRecords.ToList())
                codeList.Add(Convert.ToString(v.Key.Col1));

            return await new Data.DAO.Accounts.CustomerSupplierDAO().GetCustomerSuppliersBy(codeList, true, Data.VO.Accounts.CustomerSupplierVO.Kinds.Supplier);
        }

        /// <summary>
        /// Loads an item and appends balance records for stores it has none in yet. Manufacturing
        /// items also get a blank raw-material row at the end for a new entry; ItemClass must be
        /// set.
        /// </summary>
        public async Task<ItemVO> GetItemById(Guid ItemId)
        {
            var item = new ItemVO();

            item = await _dao.GetBy(ItemId);

            var list = item.ItemBalances;
            list.AddListBE(await createItemBalance(item));
            if (item.ItemClass.IsManufacturing && item.ItemRaws != null)
                item.ItemRaws.Add(new ItemRawVO());
            return item;
        }

        /// <summary>
        /// Adds secondary units from a sheet, returning the number merged as text. Rows whose
        /// barcode already exists are skipped and not counted. An unknown unit number, an unknown
        /// item code, or a conversion rate of 1, which belongs to the main unit, throws and stops
        /// the import, leaving earlier rows merged.
        /// </summary>
        public async Task<string> ImportItemUnit_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            var daoAttribute = new ItemAttributeDAO();
            var daoItemUnit = new ItemUnitDAO();
            var itemUnitList = new List<ItemUnitVO>();

            IList<ItemAttributeVO> UnitList = new List<ItemAttributeVO>();
            UnitList = await daoAttribute.GetBy(ItemAttributeVO.Kinds.Unit);

            IList<ItemVO> itemList = await getItemsByCode(dataTable);

            int counter = 0;

            string itemCode = string.Empty;
            foreach (DataRow dr in dataTable.Rows)
            {
                excelRecordMessages.CurrentRow++;
                var itemUnit = new ItemUnitVO();
                itemUnit.BarCode = Convert.ToString(dr["BarCode"]);

                if (await daoItemUnit.isCodeExist(itemUnit)) continue;
                itemUnit.Unit = UnitList.First(o => o.Code.Equals(Convert.ToInt32(dr["UnitNumber"])) && o.Kind == ItemAttributeVO.Kinds.Unit);
                itemCode = Convert.ToString(dr["ItemCode"]);
                if (!itemList.Any(o => o.Code.Equals(itemCode)))
                    throw new Exception("Item Code " + itemCode + " not exist");
                itemUnit.Item = itemList.First(o => o.Code.Equals(Convert.ToString(dr["ItemCode"])));
                itemUnit.ConversionRate = Convert.ToDecimal(dr["ConversionRate"]);
                if (itemUnit.ConversionRate == 1)
                    throw new Exception(itemUnit.Item.Code + ": Conversion Rate must be greater than one 1");
                itemUnit.SalePrice = Convert.ToDecimal(dr["SalePrice"]);
                itemUnit.PurchasePrice = Convert.ToDecimal(dr["PurchasePrice"]);

                await daoItemUnit.MergeAsync(itemUnit);
                counter++;
            }
            return $"{counter}";
        }

        /// <summary>
        /// Fetches the items for the distinct codes in the given column in one DAO call, with
        /// cluseWhere passed on as an extra condition.
        /// </summary>
        public async Task<IList<ItemVO>> getItemsByCode(DataTable dataTable, string columnName = "ItemCode", string cluseWhere = "")
        {
            var uniqueRecords = from r in dataTable.AsEnumerable() group r by new { Col1 = r[columnName] } into g select g;
            List<string> codeList = new List<string>();
            foreach (var v in uniqueRecords.ToList())
                codeList.Add(Convert.ToString(v.Key.Col1));

            return await new ItemDAO().GetItemsBy(codeList, cluseWhere);
        }

        /// <summary>
        /// Fetches items in batches of at most 2000 ids per DAO call: 4500 ids make calls of 2000,
        /// 2000 and 500, and an empty list makes no call.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemsBy(List<Guid> itemIds)
        {
            IList<ItemVO> items = new List<ItemVO>();
            List<Guid> ids = new List<Guid>();
            int count = 0;
            int maxCount = 2000;
            while (count < itemIds.Count)
            {
                // Determine the number of items to take in this batch
                int itemsToTake = maxCount;
                if (count + maxCount > itemIds.Count)
                    itemsToTake = itemIds.Count - count;

                ids = itemIds.Skip(count).Take(itemsToTake).ToList();

                items.AddListBE(await _dao.GetItemsBy(ids));
                count += maxCount;
            }

            return items;
        }

        /// <summary>
        /// Updates unit prices by barcode. All units are loaded first and saved together after the
        /// loop, so an unknown barcode throws before anything is saved. The PurchasePrice column is
        /// optional while SalePrice must be present, and empty cells leave a price unchanged. The
        /// result is the row count followed directly by the merge message.
        /// </summary>
        public async Task<string> ImportUnitsPrice_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            var msg = new StringBuilder();
            int counter = 0;

            var uniqueRecords = from r in dataTable.AsEnumerable() group r by new { Col1 = r["BarCode"] } into g select g;
            List<string> codeList = new List<string>();
            foreach (var v in uniqueRecords.ToList())
                codeList.Add(Convert.ToString(v.Key.Col1));

            var itemUnitList = await new ItemUnitDAO().GetItemUnitsBy(codeList);
            foreach (DataRow dr in dataTable.Rows)
            {
                excelRecordMessages.CurrentRow++;
                var barCode = Convert.ToString(dr["BarCode"]);
                if (!itemUnitList.Any(o => o.BarCode.Equals(barCode)))
                    throw new Exception("BarCode " + barCode + " not exist");

                if (dataTable.Columns.Contains("PurchasePrice") && !string.IsNullOrEmpty(Convert.ToString(dr["PurchasePrice"])))
                    itemUnitList.First(o => o.BarCode.Equals(barCode)).PurchasePrice = Convert.ToDecimal(dr["PurchasePrice"]);

                if (!string.IsNullOrEmpty(Convert.ToString(dr["SalePrice"])))
                    itemUnitList.First(o => o.BarCode.Equals(barCode)).SalePrice = Convert.ToDecimal(dr["SalePrice"]);

                counter++;
            }
            msg.Append(counter);
            msg.Append(await _dao.MergeList(itemUnitList));
            return msg.ToString();
        }

        /// <summary>
        /// Computes SalePrice from SalePriceFormula, in which names in square brackets are item
        /// properties. Each name is read once by reflection and replaced by its value, and names
        /// that are not properties become 0. Example: "[CostPrice]*1.2" with CostPrice 10 becomes
        /// "10*1.2". ExtensionMethods.EvaluateExpression then evaluates that text and also receives
        /// the current SalePrice.
        /// </summary>
        public void SalePriceFormulaCalculate(ref ItemVO item)
        {
            if (string.IsNullOrEmpty(item.SalePriceFormula))
                return;

            IList<string> result = ExtensionMethods.GetSubStrings(item.SalePriceFormula, "[", "]");

            Dictionary<string, decimal> keyValuePairs = new Dictionary<string, decimal>();
            foreach (string propertyName in result)
            {
                if (!keyValuePairs.ContainsKey(propertyName))
                {
                    PropertyInfo classPropertyInfo = item.GetType().GetProperty(propertyName);
                    if (classPropertyInfo != null)
                    {
                        // The property value must convert to decimal, or Convert.ToDecimal throws.
                        decimal value = Convert.ToDecimal(classPropertyInfo.GetValue(item));
                        keyValuePairs.Add(propertyName, value);
                    }
                }
            }
            var resultString = item.SalePriceFormula;
            foreach (var kvp in keyValuePairs)
            {
                resultString = resultString.Replace(Convert.ToString("[" + kvp.Key + "]"), Convert.ToString(kvp.Value));
            }

            string pattern = @"\[[^\]]+\]";
            resultString = Regex.Replace(resultString, pattern, "0");

            item.SalePrice = ExtensionMethods.EvaluateExpression(item.SalePrice, resultString);
        }

        /// <summary>
        /// Maps the DAO's projection rows in fixed column order: Id, Code, Number, English name,
        /// local name, effect date, changed date, status and item count. Changing the column order
        /// of the DAO query requires the same change here.
        /// </summary>
        public async Task<IList<ItemPriceChangeVO>> GetItemPriceChangesByEffectDate(DateTime fromDate, DateTime toDate, ItemVO itemVO)
        {
            var Data = await new ItemPriceChangeDAO().GetItemPriceChangesByEffectDate(fromDate, toDate, itemVO);
            IList<ItemPriceChangeVO> itemPriceChangeList = new List<ItemPriceChangeVO>();
            int index;
            foreach (object[] raw in Data)
            {
                index = 0;
                ItemPriceChangeVO itemPriceChangeVO = new ItemPriceChangeVO();
                itemPriceChangeVO.Id = (Guid)raw[index++];
                itemPriceChangeVO.Code = raw[index++].ToString();
                itemPriceChangeVO.Number = Convert.ToInt32(raw[index++]);
                itemPriceChangeVO.EnglishName = raw[index++].ToString();
                itemPriceChangeVO.LocalName = raw[index++].ToString();
                itemPriceChangeVO.EffectDate = Convert.ToDateTime(raw[index++]);
                // The index moves past ChangedDate whether or not it is null, keeping later
                // columns aligned; raw[index - 1] reads the same cell again.
                if (raw[index++] != null)
                {
                    itemPriceChangeVO.ChangedDate = Convert.ToDateTime(raw[index - 1]);
                }
                itemPriceChangeVO.Status = (ItemPriceChangeVO.Statuses)raw[index++];
                itemPriceChangeVO.ItemsCount = Convert.ToInt32(raw[index++]);
                itemPriceChangeList.Add(itemPriceChangeVO);
            }
            return itemPriceChangeList;
        }

        /// <summary>
        /// Same fixed-order mapping for detail rows: Id, old and new price, sequence, then the
        /// item's code and names on a new ItemVO that carries only these fields.
        /// </summary>
        public async Task<IList<ItemPriceChangeDetailVO>> GetItemsPriceChangeDetailByEffectDate(Guid id)
        {
            var Data = await new ItemPriceChangeDAO().GetItemsPriceChangeDetailByEffectDate(id);
            IList<ItemPriceChangeDetailVO> itemPriceChangeList = new List<ItemPriceChangeDetailVO>();
            int index = 0;

            foreach (object[] raw in Data)
            {
                index = 0;
                ItemPriceChangeDetailVO itemPriceChangeVO = new ItemPriceChangeDetailVO();

                itemPriceChangeVO.Id = (Guid)raw[index++];
                itemPriceChangeVO.OldSalePrice = Convert.ToDecimal(raw[index++]);
                itemPriceChangeVO.NewSalePrice = Convert.ToDecimal(raw[index++]);
                itemPriceChangeVO.ItemSequence = Convert.ToInt32(raw[index++]);
                itemPriceChangeVO.Item = new ItemVO();
                itemPriceChangeVO.Item.Code = Convert.ToString(raw[index++]);
                itemPriceChangeVO.Item.EnglishName = Convert.ToString(raw[index++]);
                itemPriceChangeVO.Item.LocalName = Convert.ToString(raw[index++]);

                itemPriceChangeList.Add(itemPriceChangeVO);
            }
            return itemPriceChangeList;
        }

        public async Task<ItemPriceChangeVO> GetItemPriceChangeVOByID(Guid itemPriceChangeId)
        {
            return await new ItemPriceChangeDAO().GetItemPriceChangeByID(itemPriceChangeId);
        }

        /// <summary>
        /// Prepares an unsaved price change: scheduled, effective now, with one blank detail row
        /// and a free code.
        /// </summary>
        public async Task<ItemPriceChangeVO> GetNewItemPriceChangeVO()
        {
            var dao = new ItemPriceChangeDAO();
            int ItemsCount = 1;

            ItemPriceChangeVO itemPriceChange = new ItemPriceChangeVO
            {
                Number = new Random(999999).Next(),
                Status = ItemPriceChangeVO.Statuses.Scheduled,
                EffectDate = DateTime.Now,
                ItemPriceChangeDetails = new List<ItemPriceChangeDetailVO>()
            };

            // Subtracting the current Second sets the seconds to 0; milliseconds are not touched.
            itemPriceChange.EffectDate = itemPriceChange.EffectDate.AddSeconds(-itemPriceChange.EffectDate.Second);   // Second = 0

            // Taken while the detail list is still empty, so ItemsCount starts at 0.
            itemPriceChange.ItemsCount = itemPriceChange.ItemPriceChangeDetails.Count;

            // With no previous code, a new Guid string is the starting point. The value then goes
            // through StringLib.GetLastDigit until isCodeExist reports it free.
            itemPriceChange.Code = await dao.GetLastItemPriceChangeCode();
            if (string.IsNullOrEmpty(itemPriceChange.Code))
                itemPriceChange.Code = Guid.NewGuid().ToString();
            itemPriceChange.Code = StringLib.GetLastDigit(itemPriceChange.Code);

            while (await dao.isCodeExist(itemPriceChange))
                itemPriceChange.Code = StringLib.GetLastDigit(itemPriceChange.Code);

            itemPriceChange.ItemPriceChangeDetails = new List<ItemPriceChangeDetailVO>();

            for (int index = 0; index < ItemsCount; index++)
                itemPriceChange.ItemPriceChangeDetails.Add(new ItemPriceChangeDetailVO());

            return itemPriceChange;
        }

        /// <summary>
        /// Loads the price change by Id and deletes the loaded object.
        /// </summary>
        public async Task<string> DeleteItemPriceChangeById(Guid itemPriceChangeID)
        {
            var dao = new ItemPriceChangeDAO();

            ItemPriceChangeVO itemPriceChangeVO = new ItemPriceChangeVO();

            itemPriceChangeVO = await dao.GetItemPriceChangeByID(itemPriceChangeID);

            return await dao.DeleteAsync(itemPriceChangeVO);
        }

        public async Task<string> DeleteItemPriceChangeDetail(ItemPriceChangeDetailVO itemPriceChangeDetail)
        {
            return await new ItemPriceChangeDAO().DeleteAsync(itemPriceChangeDetail);
        }

        public async Task<string> DeleteItemPriceChange(ItemPriceChangeVO itemPriceChange)
        {
            return await new ItemPriceChangeDAO().DeleteAsync(itemPriceChange);
        }

        public async Task<string> CalculateAveragePrice()
        {
            return await _dao.CalculateAveragePrice();
        }

        /// <summary>
        /// Updates item prices by code, one merge per row. Codes are looked up together first, and
        /// an unknown code throws, leaving earlier rows merged. Each price column is optional, and
        /// an empty cell keeps the current value. A code repeated in the sheet updates the same
        /// item object twice, and the later row wins.
        /// </summary>
        public async Task<string> ImportItemPrices_FromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            var uniqueRecords = from r in dataTable.AsEnumerable() group r by new { Col1 = r["Code"] } into g select g;
            List<string> codeList = new List<string>();
            foreach (var v in uniqueRecords.ToList())
                codeList.Add(Convert.ToString(v.Key.Col1));

            var items = await new ItemDAO().GetItemsBy(codeList);

            ItemVO item = null;
            int counter = 0;
            foreach (DataRow dr in dataTable.Rows)
            {
                excelRecordMessages.CurrentRow++;
                var code = Convert.ToString(dr["Code"]);
                if (!items.Any(o => o.Code.Equals(code))) throw new Exception("Code " + code + " not exist");
                item = items.First(o => o.Code.Equals(code));

                if (dataTable.Columns.Contains("SalePrice") && !string.IsNullOrEmpty(Convert.ToString(dr["SalePrice"])))
                    item.SalePrice = Convert.ToDecimal(dr["SalePrice"]);

                if (dataTable.Columns.Contains("CostPrice") && !string.IsNullOrEmpty(Convert.ToString(dr["CostPrice"])))
                    item.CostPrice = Convert.ToDecimal(dr["CostPrice"]);

                if (dataTable.Columns.Contains("PurchasePrice") && !string.IsNullOrEmpty(Convert.ToString(dr["PurchasePrice"])))
                    item.PurchasePrice = Convert.ToDecimal(dr["PurchasePrice"]);

                if (dataTable.Columns.Contains("SpecialPrice") && !string.IsNullOrEmpty(Convert.ToString(dr["SpecialPrice"])))
                    item.SpecialPrice = Convert.ToDecimal(dr["SpecialPrice"]);

                if (dataTable.Columns.Contains("WholesalePrice") && !string.IsNullOrEmpty(Convert.ToString(dr["WholesalePrice"])))
                    item.WholesalePrice = Convert.ToDecimal(dr["WholesalePrice"]);

                if (dataTable.Columns.Contains("WholesalePriceHalf") && !string.IsNullOrEmpty(Convert.ToString(dr["WholesalePriceHalf"])))
                    item.WholesalePriceHalf = Convert.ToDecimal(dr["WholesalePriceHalf"]);

                if (dataTable.Columns.Contains("ExportPrice") && !string.IsNullOrEmpty(Convert.ToString(dr["ExportPrice"])))
                    item.ExportPrice = Convert.ToDecimal(dr["ExportPrice"]);

                if (dataTable.Columns.Contains("CommissionPrice") && !string.IsNullOrEmpty(Convert.ToString(dr["CommissionPrice"])))
                    item.CommissionPrice = Convert.ToDecimal(dr["CommissionPrice"]);

                if (dataTable.Columns.Contains("ManufacturingPrice") && !string.IsNullOrEmpty(Convert.ToString(dr["ManufacturingPrice"])))
                    item.ManufacturingPrice = Convert.ToDecimal(dr["ManufacturingPrice"]);

                // IsPricePercentage must be text Convert.ToBoolean accepts, such as "True" or
                // "False".
                if (dataTable.Columns.Contains("IsPricePercentage") && !string.IsNullOrEmpty(Convert.ToString(dr["IsPricePercentage"])))
                    item.IsPricePercentage = Convert.ToBoolean(dr["IsPricePercentage"]);

                if (dataTable.Columns.Contains("PricePercentage") && !string.IsNullOrEmpty(Convert.ToString(dr["PricePercentage"])))
                    item.PricePercentage = Convert.ToDecimal(dr["PricePercentage"]);

                await _dao.MergeAsync(item);
                counter++;
            }
            return $"{counter} item prices have been changed";
        }

        /// <summary>
        /// Lists items with prices, balance and group for a lookup grid, mapping rows in fixed
        /// column order. The permission check applies when group ids are given and the first is not
        /// empty. A user with a restricted group list must then be allowed at least one of them, or
        /// a BEException reports missing permission.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemListBy(IList<Guid> ids, string unitBarCode, string groupName)
        {
            if (ids?.Count > 0 && ids[0] != Guid.Empty)
            {
                var AllowedItemGroupFormulaAll = await new ItemDAO().GetUserItemGroupIdList();
                if (AllowedItemGroupFormulaAll.Count > 0 && !AllowedItemGroupFormulaAll.Any(x => ids.Contains(x)))
                    throw new BEException(groupName, BEException.MessageNumber.UserHasNoPermission);
            }

            var rowData = await new ItemDAO().GetItemListBy(ids, unitBarCode);
            IList<ItemVO> itemList = new List<ItemVO>();

            int index = 0;
            for (int i = 0; i < rowData.Count; i++)
            {
                index = 0;
                object[] raw = (object[])rowData[i];
                var item = new ItemVO();
                item.Id = (Guid)raw[index++];
                item.Code = Convert.ToString(raw[index++]);
                item.Number = Convert.ToString(raw[index++]);
                item.LocalName = Convert.ToString(raw[index++]);
                item.EnglishName = Convert.ToString(raw[index++]);
                item.ItemClass = new ItemAttributeVO();
                item.ItemClass.LocalName = Convert.ToString(raw[index++]);
                item.ItemClass.EnglishName = Convert.ToString(raw[index++]);
                item.TotalBalance = Convert.ToDecimal(raw[index++]);
                item.PurchasePrice = Convert.ToDecimal(raw[index++]);
                item.SalePrice = Convert.ToDecimal(raw[index++]);
                item.CostPrice = Convert.ToDecimal(raw[index++]);
                item.LastEntryPrice = Convert.ToDecimal(raw[index++]);
                item.AveragePrice = Convert.ToDecimal(raw[index++]);
                item.SpecialPrice = Convert.ToDecimal(raw[index++]);
                item.WholesalePrice = Convert.ToDecimal(raw[index++]);
                item.WholesalePriceHalf = Convert.ToDecimal(raw[index++]);
                item.CommissionPrice = Convert.ToDecimal(raw[index++]);
                item.SalePricePolicy = (ItemVO.SalePricePolicies)raw[index++];
                item.EnableBarcodeFormat = Convert.ToBoolean(raw[index++]);
                item.SaleTax = new Data.VO.Accounts.TaxVO();
                item.SaleTax.PercentageTax = Convert.ToDecimal(raw[index++]); // SaleTaxPercentage
                item.UnitsCount = Convert.ToInt32(raw[index++]);
                // Called after SaleTax and SalePrice are set from the row, and with the Id set
                // from the row. For a stored item it therefore fills SalePriceIncludeTax rather
                // than loading a default tax: price 100 at 15 percent gives 115.
                await this.CalacPriceIncludedTax(item, false);
                item.ItemGroup = new StoreVO();
                item.ItemGroup.Code = Convert.ToString(raw[index++]);
                item.ItemGroup.LocalName = Convert.ToString(raw[index++]);
                item.ItemGroup.EnglishName = Convert.ToString(raw[index++]);
                item.ItemGroup.Type = (StoreVO.NodeTypes)raw[index++];
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>
        /// Fills tax defaults for new items and the tax-inclusive sale price. A new item (empty Id)
        /// without a sale tax gets the default sale tax and no inclusive price in this call. With a
        /// sale tax, a positive price and the inclusive field not being edited, the inclusive price
        /// is price plus price times PercentageTax over 100, e.g. 100 at 15 gives 115. New items
        /// also get the default purchase tax when it is missing.
        /// </summary>
        public async Task CalacPriceIncludedTax(ItemVO item, bool isSalePriceIncludeTaxFocused)
        {
            if (item == null) throw new Exception("the model is null");

            if (item.SaleTax == null && item.Id == Guid.Empty)
                item.SaleTax = await new Data.DAO.Accounts.TaxDAO().GetDefaultTax(Data.VO.Accounts.TaxVO.TaxKinds.SaleTax);
            else if (item.SaleTax != null && item.SalePrice > 0 && !isSalePriceIncludeTaxFocused)
                item.SalePriceIncludeTax = ((item.SaleTax.PercentageTax * item.SalePrice) / 100) + item.SalePrice;
            else if (item.SalePrice > 0 && !isSalePriceIncludeTaxFocused && item.SaleTax != null)
            {
                if (item.Id == Guid.Empty)
                    item.SaleTax = await new Data.DAO.Accounts.TaxDAO().GetDefaultTax(Data.VO.Accounts.TaxVO.TaxKinds.SaleTax);
                item.SalePriceIncludeTax = ((item.SaleTax.PercentageTax * item.SalePrice) / 100) + item.SalePrice;
            }

            if (item.PurchaseTax == null && item.Id == Guid.Empty)
                item.PurchaseTax = await new Data.DAO.Accounts.TaxDAO().GetDefaultTax(Data.VO.Accounts.TaxVO.TaxKinds.PurchaseTax);
        }

        /// <summary>
        /// Recomputes each item's balance total from movements. Balances by store are summed per
        /// item over MainQuantityBalance, e.g. 4 in one store and 6 in another give 10, and each
        /// total is written through the DAO. Returns how many items were updated.
        /// </summary>
        public async Task<string> ItemCardBalanceRecalculation()
        {
            var dao = new Data.DAO.Store.InvoiceItemMovementDAO();
            var itemBalanceByStore = await dao.GetItemBalanceByStore(new DateTime(1973, 1, 1), DateTime.Now.AddYears(10), new List<Guid>(), null, new List<Guid>(), null, null, null, new List<string> { "CostPrice", "CostPrice", "CostPrice" });
            int count = 0;
            var itemGroup = from v in itemBalanceByStore
                            group v by v.Item.Id into g
                            select new
                            {
                                itemId = g.Key,
                                total = g.Sum(i => i.MainQuantityBalance)
                            };
            foreach (var item in itemGroup)
            {
                await _dao.ItemCardBalanceRecalculation(item.itemId, item.total);
                count++;
            }
            return $"{count} records have been updated successfully.";
        }
        /// <summary>
        /// Looks up one item by code with a new ItemDAO, passing the filter through.
        /// </summary>
        public async Task<ItemVO> GetItemByCode_Select(string code, ItemVO.Filters filter = ItemVO.Filters.None)
        {
            return await new ItemDAO().GetItemByCode(code, filter);
        }

        /// <summary>
        /// Maps the search projection rows into light ItemVO objects in fixed column order.
        /// </summary>
        public async Task<IList<ItemVO>> GetBy(Guid groupId, string code, bool getAll = false, ItemVO.Filters filter = ItemVO.Filters.None, IList<InvoiceItemGroupVO> invoiceItemGroups = null, IList<OrderItemGroupVO> orderItemGroups = null, StoreVO.ServiceOptions? serviceOption = null, bool? enableShelf = null, IList<Guid> excludeIds = null)
        {
            var Data = await _dao.GetBy(groupId, code, getAll, filter, invoiceItemGroups, orderItemGroups, serviceOption, enableShelf, excludeIds);
            IList<ItemVO> itemList = new List<ItemVO>();
            int index = 0;
            foreach (object[] raw in Data)
            {
                index = 0;
                ItemVO item = new ItemVO();
                item.Id = (Guid)raw[index++];
                item.Code = Convert.ToString(raw[index++]);
                item.LocalName = Convert.ToString(raw[index++]);
                item.EnglishName = Convert.ToString(raw[index++]);
                item.CostPrice = Convert.ToDecimal(raw[index++]);
                item.AveragePrice = Convert.ToDecimal(raw[index++]);
                item.LastEntryPrice = Convert.ToDecimal(raw[index++]);
                item.SalePrice = Convert.ToDecimal(raw[index++]);
                item.SpecialPrice = Convert.ToDecimal(raw[index++]);
                item.PurchasePrice = Convert.ToDecimal(raw[index++]);
                item.WholesalePrice = Convert.ToDecimal(raw[index++]);
                item.WholesalePriceHalf = Convert.ToDecimal(raw[index++]);
                item.ExportPrice = Convert.ToDecimal(raw[index++]);
                item.CommissionPrice = Convert.ToDecimal(raw[index++]);
                item.ManufacturingPrice = Convert.ToDecimal(raw[index++]);
                item.ItemGroup = new StoreVO();
                item.ItemGroup.Id = (Guid)raw[index++];
                item.ItemGroup.Code = Convert.ToString(raw[index++]);
                // ServiceOption and Photo can be null; the index moves on either way so the
                // columns that follow stay aligned.
                if (raw[index] != null)
                {
                    item.ItemGroup.ServiceOption = (StoreVO.ServiceOptions)raw[index++];
                }
                else
                {
                    index++;
                }
                if (raw[index] != null)
                {
                    item.Photo = (byte[])raw[index++];
                }
                else
                {
                    index++;
                }
                item.ItemGroupArgbColor = Convert.ToInt32(raw[index++]);
                item.TotalBalance = Convert.ToDecimal(raw[index++]);
                item.TaxKind = (TaxKinds)raw[index++];
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>
        /// Writes the add-ons to a new workbook with the headers ItemCode, UnitCode, Quantity,
        /// ItemPrice and ItemPriceIncludeTax, one add-on per row from row 2. It saves the file in
        /// the folder as ItemAddOns_ plus the day in ddMMyyyy form, then opens the folder through
        /// the shell. An empty or null list throws before any file is created.
        /// </summary>
        public string ExportaddOnsListToExcel(string selectedFolderPath, IList<Data.VO.Store.AddOnsVO> addOnsList)
        {
            if (addOnsList == null || addOnsList.Count <= 0)
                throw new BEException("addOnsList", BEException.MessageNumber.GridIsEmpty);

            using (var wb = new XLWorkbook())
            {
                var ws = wb.Worksheets.Add("Item addOns List");

                // Create header row
                ws.Cell("A1").Value = "ItemCode";
                ws.Cell("B1").Value = "UnitCode";
                ws.Cell("C1").Value = "Quantity";
                ws.Cell("D1").Value = "ItemPrice";
                ws.Cell("E1").Value = "ItemPriceIncludeTax";

                int row = 2;
                for (int i = 0; i < addOnsList.Count; i++)
                {
                    ws.Cell($"A{row}").Value = addOnsList[i].Item.Code;
                    // The unit column is left empty when an add-on has no unit, while every add-on
                    // must have an Item.
                    ws.Cell($"B{row}").Value = addOnsList[i].ItemUnit?.Code;
                    ws.Cell($"C{row}").Value = addOnsList[i].Quantity;
                    ws.Cell($"D{row}").Value = addOnsList[i].ItemPrice;
                    ws.Cell($"E{row}").Value = addOnsList[i].ItemPriceIncludeTax;

                    row++;
                }

                // The folder and file name are joined with a backslash, so the path is in Windows
                // form.
                var fullPath = selectedFolderPath + @"\" + @"ItemAddOns_" + DateTime.Now.ToString("ddMMyyyy") + ".xlsx";
                wb.SaveAs(fullPath);
            }
            Process.Start(new ProcessStartInfo(selectedFolderPath) { UseShellExecute = true });
            return "the file saved successfuly at " + selectedFolderPath;
        }

        /// <summary>
        /// Reads add-ons from a sheet into excelRecordMessages.List without saving them. Bad rows
        /// are recorded with a reason in UnProcessRecords and skipped, and any exception on a row
        /// is caught there too, so one row does not stop the import. Unprocessed rows are written
        /// to a time-stamped workbook, and the count of accepted rows is returned.
        /// </summary>
        public async Task<string> ImportItemAddOnsFromExcel(DataTable dataTable, ExcelRecordMessages excelRecordMessages)
        {
            if (dataTable == null || dataTable.Rows.Count == 0)
                throw new Exception("No records to import.");

            //Removes all empty records
            dataTable = dataTable.Rows.Cast<DataRow>().Where(row => !row.ItemArray.All(field => field is System.DBNull || string.IsNullOrWhiteSpace(field as string))).CopyToDataTable();

            var itemCodes = dataTable.AsEnumerable()
                                          .Where(row => !string.IsNullOrEmpty(row["ItemCode"].ToString())) // Filter out empty records
                                          .Select(row => row["ItemCode"].ToString())                       // Select "ItemCode"
                                          .Distinct()
                                          .ToList();

            // All item codes are looked up in one DAO call, and rows are then matched to items by
            // exact code.
            var itemList = await new ItemDAO().GetItemsBy(itemCodes);

            var emptyRecords = dataTable.AsEnumerable().Where(row => string.IsNullOrEmpty(row["ItemCode"].ToString())).ToList();
            if (emptyRecords.Count > 0)
                excelRecordMessages.AddToNewRecordToExcel(emptyRecords, "The 'ItemCode' field for this record is empty.");

            //Process the records
            IList<AddOnsVO> addOnsList = new List<AddOnsVO>();

            foreach (DataRow dr in dataTable.Rows)
            {
                try
                {
                    excelRecordMessages.CurrentRow++;
                    AddOnsVO addOnsVO = new AddOnsVO();

                    var ItemCode = Convert.ToString(dr["ItemCode"]);

                    if (string.IsNullOrEmpty(ItemCode))
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(dr, "The 'ItemCode' field is required.");
                        continue;
                    }

                    addOnsVO.Item = itemList.FirstOrDefault(x => x.Code.Equals(ItemCode));

                    if (addOnsVO.Item == null)
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(dr, "The 'ItemCode' does not exist in the database.");
                        continue;
                    }

                    var UnitCode = Convert.ToString(dr["UnitCode"]);

                    // UnitCode must be numeric, as it is compared with the unit's code through
                    // Convert.ToUInt32; a non-numeric code throws and lands the row in
                    // UnProcessRecords. No match leaves ItemUnit null.
                    if (!string.IsNullOrEmpty(UnitCode))
                    {
                        addOnsVO.Item.Units.UnproxyList();
                        addOnsVO.ItemUnit = addOnsVO.Item.Units.FirstOrDefault(x => x.Unit.Code == Convert.ToUInt32(UnitCode))?.Unit;
                    }

                    var strQuantity = Convert.ToString(dr["Quantity"]);
                    // An empty quantity is allowed and becomes 0; only non-empty text that is not
                    // a number rejects the row.
                    if (!decimal.TryParse(strQuantity, out decimal Quantity) && !string.IsNullOrEmpty(strQuantity))
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(dr, "The 'Quantity' field must be a number.");
                        continue;
                    }
                    addOnsVO.Quantity = Quantity;

                    var strItemPrice = Convert.ToString(dr["ItemPrice"]);
                    decimal ItemPrice = 0;
                    if (!string.IsNullOrEmpty(strItemPrice) && !decimal.TryParse(strItemPrice, out ItemPrice))
                    {
                        excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(dr, "The 'ItemPrice' field must be a number.");
                        continue;
                    }
                    addOnsVO.ItemPrice = ItemPrice;

                    // The tax-inclusive price is computed only for a positive price; a price of 0
                    // keeps it at 0.
                    if (addOnsVO.ItemPrice > 0)
                        SetItemPriceIncludeTaxForAddOns(addOnsVO);
                    else
                        addOnsVO.ItemPriceIncludeTax = 0;

                    addOnsList.Add(addOnsVO);
                }
                catch (Exception ex)
                {
                    excelRecordMessages.UnProcessRecords.addToNewRecordToExcel(dr, "An error occurred while processing this record: " + ex.Message);
                }
            }

            excelRecordMessages.List = addOnsList;

            if (excelRecordMessages.UnProcessRecords.Rows.Count > 0)
            {
                excelRecordMessages.UnProcessRecordsExcelFileName = $"UnSaved_ItemAddOns_{DateTime.Now.Day}{DateTime.Now.Month}{DateTime.Now.Year}_{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}.xlsx";
                excelRecordMessages.UnProcessRecords.SaveDataTableToExcel(excelRecordMessages.UnProcessRecordsExcelFileName);
            }

            // The accepted count is the number of rows left after dropping empty ones, minus the
            // rows in UnProcessRecords.
            return $"A total of {dataTable.Rows.Count - excelRecordMessages.UnProcessRecords.Rows.Count} records were imported successfully.";
        }

        /// <summary>
        /// Sets the tax-inclusive price of an add-on from its price. Only taxable items carry tax,
        /// using the item's sale tax or the default sale tax percentage: 50 at 10 percent gives 55.
        /// Non-taxable items and a missing Item get 0, and a percentage of 0 copies the price.
        /// </summary>
        public void SetItemPriceIncludeTaxForAddOns(AddOnsVO addOns)
        {
            if (addOns == null)
                return;

            var amount = addOns.ItemPrice;
            decimal percentageTax = 0;

            if (addOns.Item != null && addOns.Item.TaxKind == ItemVO.TaxKinds.Taxable)
            {
                if (addOns.Item.SaleTax != null)
                    percentageTax = addOns.Item.SaleTax.PercentageTax;
                else
                    percentageTax = new Data.DAO.Accounts.TaxDAO().GetDefaultTaxPercentage(Data.VO.Accounts.TaxVO.TaxKinds.SaleTax);
            }
            else
            {
                addOns.ItemPriceIncludeTax = 0;
                return;
            }

            if (percentageTax > 0)
                addOns.ItemPriceIncludeTax = ((percentageTax * amount) / 100) + amount;
            else
                addOns.ItemPriceIncludeTax = amount;
        }

        /// <summary>
        /// Reverse of SetItemPriceIncludeTaxForAddOns. For taxable items with a positive
        /// percentage, it derives the price from the tax-inclusive amount through
        /// Calculations.GetOrginalAmount. For non-taxable items the inclusive value moves to
        /// ItemPrice and ItemPriceIncludeTax is cleared, matching the 0 that the forward method
        /// stores for them.
        /// </summary>
        public void SetItemPriceForAddOns(AddOnsVO addOns)
        {
            if (addOns == null)
                return;

            var amount = addOns.ItemPriceIncludeTax;
            decimal percentageTax = 0;

            if (addOns.Item != null && addOns.Item.TaxKind == ItemVO.TaxKinds.Taxable)
            {
                if (addOns.Item.SaleTax != null)
                    percentageTax = addOns.Item.SaleTax.PercentageTax;
                else
                    percentageTax = new Data.DAO.Accounts.TaxDAO().GetDefaultTaxPercentage(Data.VO.Accounts.TaxVO.TaxKinds.SaleTax);
            }
            else
            {
                addOns.ItemPrice = addOns.ItemPriceIncludeTax;
                addOns.ItemPriceIncludeTax = 0;
                return;
            }

            if (percentageTax > 0)
                addOns.ItemPrice = new Calculations().GetOrginalAmount(percentageTax, amount);
            else
                addOns.ItemPrice = amount;
        }

        /// <summary>
        /// Items whose code, name or barcode contains the text, of the group given by parentId (all with
        /// none), of the filter, less the excluded ids: the lookup's list through GetBy.
        /// </summary>
        public async Task<IList<ItemVO>> GetItemBy(string searchText, IList<Guid> excludedIds = null, ItemVO.Filters filter = ItemVO.Filters.None, Guid? parentId = null)
            => await GetBy(parentId ?? Guid.Empty, searchText ?? string.Empty, filter: filter, excludeIds: excludedIds);

        /// <summary>The items of the filter (services, labour, serial items), as GetItemBy lists them.</summary>
        public Task<IList<ItemVO>> GetItemByFilter(string searchText, IList<Guid> excludedIds = null, ItemVO.Filters filter = ItemVO.Filters.None, Guid? parentId = null)
            => GetItemBy(searchText, excludedIds, filter, parentId);
    }
}
