/*
 * Helpers for invoice editing pages. They fill invoice rows from scanned QR codes, insert items
 * through the business layer, round quantities and prices, derive new sales prices from markups,
 * spread row and invoice discounts over rows, cancel or delete rows, and lay out grid columns from
 * per-invoice property settings. Every method is static and changes the invoice and row objects it
 * is given in place; most lookups go through the InvoiceFDM the caller passes. A scan enters
 * through ParseQRCodeDataAsync, which picks a positional or a pipe-split path and hands each field
 * to one of two appliers, both routing expiry dates through ApplyExpiryDate.
 */
using Business.Store;
using DevExpress.Blazor;
using FDM.Store;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Extinctions;
using WebControls.Services;
using Data.VO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.RealEstate;
using System.Text.RegularExpressions;
using static Data.VO.Store.InvoiceVO;
using static Data.VO.Store.InvoiceItemVO;
using ITM = Data.VO.Store.ItemVO;
using MNF = Data.VO.Store.Manufacturing.ManufacturingInvoiceVO;

namespace WebCommon.Helper;

public class WebInvoiceHelper
{
    /// <summary>
    /// Number of decimal places used when rounding each row's share of an invoice discount in
    /// InvoiceDiscountAsync, so 3.3333 is stored as 3.33.
    /// </summary>
    private const int AppFraction = 2;
    private static FDM.Store.InvoiceFDM _fdm = new InvoiceFDM();

    /// <summary>
    /// A single pipe anywhere in the scan is enough to switch ParseQRCodeDataAsync from reading
    /// fields at offsets in a flat string to reading them by position in a pipe-split list.
    /// </summary>
    private static bool IsPipeSeparatedQr(string code) =>
        !string.IsNullOrEmpty(code) && code.Contains('|');

    /// <summary>
    /// Cuts one field out of a flat scan using a definition's start and length. StartReadingFrom is
    /// either a 1-based position or marker text, with the field beginning right after the marker.
    /// For "AB12X0005" with marker "X" and DigitsCount 4, the marker sits at index 4, so reading
    /// starts at 5 and returns "0005"; with StartReadingFrom "3" reading starts at index 2 and
    /// returns "12X0". Empty input, a non-positive count, a missing marker or a start past the end
    /// all give an empty string.
    /// </summary>
    private static string ExtractQrFieldValue(string qrCode, Data.VO.Store.ItemQRVO definition)
    {
        if (string.IsNullOrEmpty(qrCode) || definition == null || definition.DigitsCount <= 0)
        {
            return string.Empty;
        }

        var startIndex = 0;
        if (!string.IsNullOrWhiteSpace(definition.StartReadingFrom))
        {
            if (int.TryParse(definition.StartReadingFrom, out var explicitIndex))
            {
                // A number is read as 1-based, and zero or negative values clamp to the first
                // character.
                startIndex = Math.Max(0, explicitIndex - 1);
            }
            else
            {
                // Ordinal search, so the marker must match exactly, including case, and only its
                // first occurrence counts.
                var markerIndex = qrCode.IndexOf(definition.StartReadingFrom, StringComparison.Ordinal);
                if (markerIndex < 0)
                {
                    return string.Empty;
                }

                startIndex = markerIndex + definition.StartReadingFrom.Length;
            }
        }

        if (startIndex < 0 || startIndex >= qrCode.Length)
        {
            return string.Empty;
        }

        // A field that runs past the end is shortened rather than rejected: with 3 characters left
        // and DigitsCount 5, the result has 3 characters.
        var length = Math.Min(definition.DigitsCount, qrCode.Length - startIndex);
        if (length <= 0)
        {
            return string.Empty;
        }

        return qrCode.Substring(startIndex, length);
    }

    /// <summary>
    /// Fills invoiceItem from a scanned code and returns it, or returns null when a flat scan's
    /// item has no code. Items without QR enabled leave the row untouched. A flat scan uses the
    /// item's own definitions, or those fetched by item code, strips the item code and applies each
    /// definition's slice. A pipe scan is split on '|' and each definition's SequenceOrder picks
    /// its segment. rowHandle and invoiceItems only decide whether some fields may be set, and for
    /// a pipe discount which row receives it.
    /// </summary>
    public static async Task<Data.VO.Store.InvoiceItemVO> ParseQRCodeDataAsync(Data.VO.Store.ItemVO item, string qrCode, FDM.Store.InvoiceFDM fdm, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.InvoiceItemVO invoiceItem)
    {
        if (string.IsNullOrEmpty(qrCode) || item == null || !item.EnableQRCode)
        {
            return invoiceItem;
        }

        IList<Data.VO.Store.ItemQRVO> itemQRList = item.ItemQRList;
        // A pipe scan for an item with no definitions of its own ends here, and the row comes back
        // without any field applied.
        if (IsPipeSeparatedQr(qrCode) && (itemQRList == null || itemQRList.Count == 0))
        {
            itemQRList = await fdm.GetItemQRBy(isDefaultOnly: true);
            return invoiceItem;
        }

        if (!IsPipeSeparatedQr(qrCode))
        {
            string itemCode = item.Code;
            if (string.IsNullOrEmpty(itemCode))
            {
                // Callers get null, not the row, when the item has no code to match the scan
                // against.
                return null;
            }

            if (itemQRList == null || itemQRList.Count == 0)
            {
                itemQRList = await fdm.GetItemQRBy(itemCode);
            }

            // Every occurrence of the item code is removed before slicing, so positions and
            // markers count within the remaining text: item "A1" scanned as "A1Q0005" becomes
            // "Q0005".
            qrCode = qrCode.Replace(itemCode, "");
            if (itemQRList != null && itemQRList.Count > 0)
            {
                // The item is loaded by code only when the row has none yet; the Unit field needs
                // it to resolve the unit.
                if (invoiceItem.Item == null)
                {
                    invoiceItem.Item = await fdm.GetItemByCode(itemCode, ITM.Filters.None);
                }

                // Definitions are applied in list order, so a later definition for the same field
                // overwrites an earlier one, and empty slices are skipped.
                foreach (Data.VO.Store.ItemQRVO itemQR in itemQRList)
                {
                    string value = ExtractQrFieldValue(qrCode, itemQR);
                    if (!string.IsNullOrEmpty(value))
                    {
                        await ApplyQrFieldToInvoiceItem(itemQR.FieldId, value, invoiceItem, invoiceItems, rowHandle, fdm);
                    }
                }

                // When no definitions are found for a flat scan, execution continues into the
                // split below, where the whole scan is a single segment.
                return invoiceItem;
            }
        }

        string[] scanQR = qrCode.Split('|');
        // After sorting, a smallest order of 1 means the settings are 1-based, so every order is
        // decremented to index the split array: "C1|5|PCS" with orders 1, 2, 3 becomes 0, 1, 2 and
        // maps to "C1", "5" and "PCS". The decrement is written into the definition objects
        // themselves, so a later scan over the same objects sees a minimum of 0 and is not shifted
        // again.
        itemQRList = [.. itemQRList.OrderBy(o => o.SequenceOrder)];
        if (itemQRList.Count > 0 && itemQRList.Min(o => o.SequenceOrder) == 1)
        {
            foreach (Data.VO.Store.ItemQRVO itemQR in itemQRList)
            {
                itemQR.SequenceOrder--;
            }
        }

        foreach (Data.VO.Store.ItemQRVO itemQR in itemQRList)
        {
            // Definitions that point past the last segment are skipped, so a shorter scan fills
            // only the fields it carries.
            if (itemQR.SequenceOrder >= 0 && itemQR.SequenceOrder < scanQR.Length)
            {
                await ApplyQrPipeFieldToInvoiceItem(itemQR.FieldId, scanQR[itemQR.SequenceOrder], invoiceItem, invoiceItems, rowHandle, fdm);
            }
        }

        return invoiceItem;
    }

    /// <summary>
    /// Applies one flat-scan field, chosen by InvoiceItemVO property name or "ExpiryDate". Numbers
    /// and dates go through TryParse, so text that does not parse is ignored without error, and
    /// unknown field ids do nothing. Quantity, Unit, ItemPrice and Store are always applied; the
    /// remaining fields only when rowHandle points inside invoiceItems. Unit also needs the row's
    /// Item.
    /// </summary>
    private static async Task ApplyQrFieldToInvoiceItem(string fieldId, string value, Data.VO.Store.InvoiceItemVO invoiceItem, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, FDM.Store.InvoiceFDM fdm)
    {
        // A rowHandle of -1, or one equal to Count, is outside the list and turns the guarded
        // fields off.
        bool hasRowHandle = rowHandle >= 0 && rowHandle < invoiceItems.Count;
        switch (fieldId)
        {
            case nameof(Data.VO.Store.InvoiceItemVO.Quantity):
                if (decimal.TryParse(value, out decimal quantity))
                {
                    invoiceItem.Quantity = quantity;
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.Unit):
                if (invoiceItem.Item != null)
                {
                    invoiceItem.Unit = await fdm.GetUnitBy(invoiceItem.Item.Code, value);
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.ItemPrice):
                if (decimal.TryParse(value, out decimal itemPrice))
                {
                    invoiceItem.ItemPrice = itemPrice;
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.Discount):
                if (hasRowHandle && decimal.TryParse(value, out decimal discountValue))
                {
                    // The scanned discount is a plain amount, stored both as money and as the
                    // discount text; formula text such as "10%" fails to parse and is ignored.
                    invoiceItem.DiscountedMoney = discountValue;
                    invoiceItem.Discount = discountValue.ToString();
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.Store):
                invoiceItem.Store = await fdm.GetStoreBy(value);
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.CostCenter):
                if (hasRowHandle)
                {
                    invoiceItem.CostCenter = await fdm.GetCostCenterBy(Data.VO.Accounts.CostCenterVO.ObjectKinds.CostCenter, value);
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.ItemColor):
                if (hasRowHandle)
                {
                    invoiceItem.ItemColor = await fdm.GetItemAttributeBy(value, Data.VO.Store.ItemAttributeVO.Kinds.Color);
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.ItemSize):
                if (hasRowHandle)
                {
                    invoiceItem.ItemSize = await fdm.GetItemAttributeBy(value, Data.VO.Store.ItemAttributeVO.Kinds.Size);
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.Note):
                if (hasRowHandle)
                {
                    invoiceItem.Note = value;
                }
                break;
            case nameof(Data.VO.Store.InvoiceItemVO.Reference):
                if (hasRowHandle)
                {
                    invoiceItem.Reference = value;
                }
                break;
            case "ExpiryDate":
                // The date is parsed with the current culture's formats.
                if (hasRowHandle && DateTime.TryParse(value, out DateTime expiryDate))
                {
                    await ApplyExpiryDate(expiryDate, invoiceItem, fdm);
                }
                break;
        }
    }

    /// <summary>
    /// Applies one pipe-scan field by literal field id. "Code" can replace the row's item. Empty
    /// segments leave most fields unchanged, while Note and Reference are overwritten even with
    /// empty text. Convert and Parse throw on bad text, and the catch-all below swallows it, so a
    /// malformed segment leaves only its own field unchanged; each field is a separate call, so
    /// later fields still apply.
    /// </summary>
    private static async Task ApplyQrPipeFieldToInvoiceItem(string fieldId, string value, Data.VO.Store.InvoiceItemVO invoiceItem, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, FDM.Store.InvoiceFDM fdm)
    {
        try
        {
            switch (fieldId)
            {
                // Segments are applied in SequenceOrder, so a Code segment placed before Unit lets
                // the unit resolve against the newly loaded item.
                case "Code":
                    invoiceItem.Item = await fdm.GetItemByCode(value, ITM.Filters.None);
                    break;
                case "Quantity":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.Quantity = Convert.ToDecimal(value);
                    }
                    break;
                case "Unit":
                    if (!string.IsNullOrEmpty(value) && invoiceItem.Item != null)
                    {
                        invoiceItem.Unit = await fdm.GetUnitBy(invoiceItem.Item.Code, value);
                    }
                    break;
                case "ItemPrice":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.ItemPrice = Convert.ToDecimal(value);
                    }
                    break;
                case "Discount":
                    if (rowHandle >= 0 && rowHandle < invoiceItems.Count)
                    {
                        // This field writes to the row at rowHandle, not to invoiceItem, and sets
                        // only DiscountedMoney; an empty segment sets it to 0 and the Discount
                        // text is left as it was.
                        invoiceItems[rowHandle].DiscountedMoney = string.IsNullOrEmpty(value) ? 0 : decimal.Parse(value);
                    }
                    break;
                case "Store":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.Store = await fdm.GetStoreBy(value);
                    }
                    break;
                case "CostCenter":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.CostCenter = await fdm.GetCostCenterBy(Data.VO.Accounts.CostCenterVO.ObjectKinds.CostCenter, value);
                    }
                    break;
                case "ItemColor":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.ItemColor = await fdm.GetItemAttributeBy(value, Data.VO.Store.ItemAttributeVO.Kinds.Color);
                    }
                    break;
                case "ItemSize":
                    if (!string.IsNullOrEmpty(value))
                    {
                        invoiceItem.ItemSize = await fdm.GetItemAttributeBy(value, Data.VO.Store.ItemAttributeVO.Kinds.Size);
                    }
                    break;
                case "Note":
                    invoiceItem.Note = value;
                    break;
                case "Reference":
                    invoiceItem.Reference = value;
                    break;
                case "ExpiryDate":
                    // Empty or malformed date text throws here and is absorbed by the catch below.
                    await ApplyExpiryDate(Convert.ToDateTime(value), invoiceItem, fdm);
                    break;
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Sets a row's expiry date in one of three ways. A row with an outgoing expiry record has that
    /// record's date overwritten. Otherwise, for a row with an item, an existing incoming batch for
    /// that date and item is looked up: a match links the row to the batch id and takes the batch's
    /// date, no match stores the date as ExpiryDateIn. A row with neither an outgoing record nor an
    /// item is left unchanged.
    /// </summary>
    private static async Task ApplyExpiryDate(DateTime expiryDate, Data.VO.Store.InvoiceItemVO invoiceItem, FDM.Store.InvoiceFDM fdm)
    {
        if (invoiceItem.ItemExpiryDateOut != null)
        {
            invoiceItem.ItemExpiryDateOut.ExpiryDateOut = expiryDate;
        }
        else if (invoiceItem.Item != null)
        {
            Data.VO.Store.ItemExpiryDateInVO itemExpDateIn = await fdm.GetItemExpiryDateBy(expiryDate, invoiceItem.Item.Id);
            // A returned record whose id is Guid.Empty counts the same as no record.
            if (itemExpDateIn == null || itemExpDateIn.Id == Guid.Empty)
            {
                invoiceItem.ExpiryDateIn = expiryDate;
            }
            else
            {
                // Any earlier list of linked batch ids is replaced by the single match.
                invoiceItem.ItemExpiryDateInIds = [itemExpDateIn.Id];
                invoiceItem.ItemExpiryDateOut ??= new Data.VO.Store.ItemExpiryDateOutVO();
                invoiceItem.ItemExpiryDateOut.ExpiryDateOut = itemExpDateIn.ExpiryDate;
            }
        }
    }

    /// <summary>
    /// Inserts an item through ItemBE.InsertItemAsync2 and returns the updated row list and the
    /// serial-number flag from its result. The request's callbacks come from the page: item choice
    /// opens a multi-selection dialog and yields an empty list when it returns null, parent choice
    /// offers rows whose item group is not a service center, and notifications appear as message
    /// boxes. A warning in the result is shown the same way.
    /// </summary>
    public static async Task<(IList<Data.VO.Store.InvoiceItemVO>, bool)> InsertItemAsync(PageBase page, DevExpress.Blazor.DxGrid Grid, Data.VO.Store.InvoiceVO invoice, bool insertItemSerialNumber, int rowHandle, decimal itemPrice, decimal itemQuantity, Data.VO.Store.ItemAttributeVO secondaryUnit, Data.VO.Store.StoreVO mainStore, Data.VO.Accounts.TaxVO taxDefault, bool isTaxable, Data.VO.Settings.InvoiceSettingsVO invoiceSettings, string code, bool isConvertFromOrder = false, bool includeSpecialItems = true, Data.VO.Store.ItemVO itemParam = null, RowRefKinds rowRefKind = RowRefKinds.None, Data.VO.Store.ItemVO.Filters filter = Data.VO.Store.ItemVO.Filters.None, Business.Store.ItemInsertAddOnsTypes addOnsType = Business.Store.ItemInsertAddOnsTypes.New, Func<Business.Store.ItemInsertSelectionRequest, Task<IList<Data.VO.Store.ItemVO>>> selectItemsAsync = null, Func<Business.Store.ItemInsertSelectionRequest, Task<Data.VO.Store.InvoiceItemVO>> selectParentInvoiceItemAsync = null, Func<string, Task> notifyAsync = null)
    {
        ItemBE itemBE = new();
        // Use GetFocusedRowIndex() to ensure we're working with the actual current row
        rowHandle = Grid.GetFocusedRowIndex();
        Business.Store.ItemInsertResult itemInsertResult = await itemBE.InsertItemAsync2(new Business.Store.ItemInsertRequest()
        {
            Invoice = invoice,
            InvoiceItems = invoice.InvoiceItems,
            RowHandle = rowHandle,
            Code = code,
            ItemPrice = itemPrice,
            ItemQuantity = itemQuantity,
            SecondaryUnit = secondaryUnit,
            MainStore = mainStore,
            TaxDefault = taxDefault,
            IsTaxable = isTaxable,
            InvoiceSettings = invoiceSettings,
            IsConvertFromOrder = isConvertFromOrder,
            IncludeSpecialItems = includeSpecialItems,
            Item = itemParam,
            RowRefKind = rowRefKind,
            Filter = filter,
            AddOnsType = addOnsType,
            SelectItemsAsync = async _ => await page.SelectionDialog.OpenMultiSelectionAsync<Data.VO.Store.ItemVO>(SearchKinds.Item) ?? [],
            SelectParentInvoiceItemAsync = async _ => await ChooseItemAsync(page, invoice.InvoiceItems?.Where(x => x.Item != null && x.Item.ItemGroup?.ServiceOption != Data.VO.Store.StoreVO.ServiceOptions.ServiceCenter).ToList() ?? []),
            NotifyAsync = async message =>
            {
                page.ShowMessage(message, "Confirmation");
                await Task.CompletedTask;
            }
        });

        if (!string.IsNullOrWhiteSpace(itemInsertResult.Warning))
        {
            page.ShowMessage(itemInsertResult.Warning, "Confirmation");
        }

        // A negative next row clamps to the first row, so -1 focuses row 0.
        Grid.SetFocusedRowIndex(Math.Max(0, itemInsertResult.NextRowHandle));
        return (itemInsertResult.InvoiceItems, itemInsertResult.InsertItemSerialNumber);
    }

    /// <summary>
    /// Offers the invoice's rows as candidates for a parent row and returns the one picked. Rows
    /// are grouped by item in order of each item's first appearance, so rows A, B, A are listed as
    /// A, A, B. Rows without an item are left out, and null comes back when no row has an item.
    /// </summary>
    private static async Task<Data.VO.Store.InvoiceItemVO> ChooseItemAsync(PageBase page, IList<Data.VO.Store.InvoiceItemVO> invoiceItems)
    {
        // 1- get new Items IDs from invoice items
        IList<Data.VO.Store.ItemVO> itemVOs = invoiceItems
            .Select(item => item.Item)
            .Where(i => i != null)
            .DistinctBy(i => i.Id)
            .ToList();

        if (itemVOs == null || itemVOs.Count == 0)
        {
            return await Task.FromResult<Data.VO.Store.InvoiceItemVO>(null);
        }

        // 2- convert itemVOs to InvoiceItems
        IList<Data.VO.Store.InvoiceItemVO> itemVOToInvoiceItemVO = [];

        foreach (Data.VO.Store.ItemVO itemVO in itemVOs)
        {
            foreach (Data.VO.Store.InvoiceItemVO invoiceItem in invoiceItems)
            {
                if (invoiceItem.Item != null)
                {
                    if (invoiceItem.Item?.Id == itemVO.Id)
                    {
                        itemVOToInvoiceItemVO.Add(invoiceItem);
                    }
                }
            }
        }

        //3- select parent from itemVOtoInvoiceItemVO
        Data.VO.Store.InvoiceItemVO itemParent = await page.SelectionDialog.OpenSingleSelectionAsync(itemVOToInvoiceItemVO);
        return await Task.FromResult(itemParent);
    }

    /// <summary>
    /// Returns true without checking when the invoice is an unloading report, when the row lacks an
    /// item or store, or when the item allows sale at zero balance. Otherwise any exception from
    /// the balance notification call gives false, and a normal return gives true.
    /// </summary>
    public static async Task<bool> CheckItemBalanceAsync(Data.VO.Store.InvoiceItemVO invoiceItem)
    {
        // Exclude Unloading Report Invoice
        if (invoiceItem.Invoice != null && invoiceItem.Invoice.Type == InvoiceTypes.UnloadingReport)
        {
            return true;
        }

        if (invoiceItem.Item == null || invoiceItem.Store == null)
        {
            return true;
        }

        if (!invoiceItem.Item.NoSaleZeroBalance)
        {
            return true;
        }
        try
        {
            ItemBE itemBE = new();
            await itemBE.GetItemBalanceNotification(invoiceItem, invoiceItem.Invoice.Kind);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Reads the balance straight from the movement DAO for the row's item and store, not through
    /// the fdm.
    /// </summary>
    public static async Task<decimal> GetItemBalanceByAsync(Data.VO.Store.InvoiceItemVO invoiceItem)
    {
        return await new Data.DAO.Store.InvoiceItemMovementDAO().GetItemBalanceBy(invoiceItem.Item, invoiceItem.Store);
    }

    /// <summary>
    /// Rounds one row's quantity to QuantityFraction when the invoice asks for it. Decimal.Round
    /// rounds midpoints to even, so 2.345 at two places gives 2.34; rowHandle must be a valid
    /// index.
    /// </summary>
    public static void QuantityRound(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.InvoiceVO invoice)
    {
        if (invoice.InvoiceProperty.QuantityRound)
        {
            invoiceItems[rowHandle].Quantity = Decimal.Round(invoiceItems[rowHandle].Quantity, invoice.InvoiceProperty.QuantityFraction);
        }
    }

    /// <summary>
    /// Rounds the price to ItemPriceFraction when that is positive, otherwise to the currency's
    /// fraction, so with fraction 0 and a 3-place currency 12.34567 becomes 12.346. The new sales
    /// price is recomputed afterwards even when rounding is off.
    /// </summary>
    public static void ItemPriceRound(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.InvoiceVO invoice)
    {
        if (invoice.InvoiceProperty.ItemPriceRound)
        {
            invoiceItems[rowHandle].ItemPrice = invoice.InvoiceProperty.ItemPriceFraction > 0 ? Decimal.Round(invoiceItems[rowHandle].ItemPrice, invoice.InvoiceProperty.ItemPriceFraction) : Decimal.Round(invoiceItems[rowHandle].ItemPrice, invoice.Currency.Fraction);
        }
        CalcNewSalesPrice(invoiceItems, rowHandle, invoice);
    }

    /// <summary>
    /// Derives NewSalesPrice from the row's markup text, leaving it unchanged when the option is
    /// disabled or the markup is empty or not a number. The base is ItemCost or ItemPrice depending
    /// on MarkupCalcOf. A "%" makes the markup a percentage, otherwise it is an amount. With tax
    /// before markup, base 100, tax 10 and markup "20%" give (100 + 10) × 1.2 = 132, and markup "5"
    /// gives 100 + 5 + 10 = 115; otherwise "20%" gives 120.
    /// </summary>
    public static void CalcNewSalesPrice(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.InvoiceVO invoice)
    {
        if (invoice.InvoiceProperty.UpdateSalesPrice == CommonVO.ToggleOption.Disabled) return;

        var invoiceItem = invoiceItems[rowHandle];
        string markup = invoiceItem.Markup;
        if (string.IsNullOrEmpty(markup)) return;

        decimal baseValue = invoice.InvoiceProperty.MarkupCalcOf == Data.VO.Store.InvoicePropertiesVO.MarkupCalcsOf.CostPrice
            ? invoiceItem.ItemCost
            : invoiceItem.ItemPrice;
        // Check if markup contains percentage
        bool isPercentage = markup.Contains('%');
        // Every percent sign is removed, so "20%" parses as 20.
        if (isPercentage) markup = markup.Replace("%", "");

        // Validate markup value is decimal
        if (!decimal.TryParse(markup, out decimal markupValue)) return;
        if (invoice.InvoiceProperty.TaxKind == RealEstateTemplateVO.TaxKinds.Before)
        {
            decimal tax = baseValue * (invoiceItem.PercentageTax / 100);
            baseValue = isPercentage ? (baseValue + tax) * (1 + markupValue / 100) : baseValue + markupValue + tax;
        }
        else
        {
            baseValue = isPercentage ? baseValue * (1 + markupValue / 100) : baseValue + markupValue;
        }


        invoiceItem.NewSalesPrice = baseValue;

    }

    /// <summary>
    /// Returns the error text when the new price is below the current one and null otherwise, so an
    /// equal price passes.
    /// </summary>
    public static string CheckNewSalesPrice(Data.VO.Store.InvoiceItemVO invoiceItem)
    {
        //Validation New sales price
        if (invoiceItem.NewSalesPrice < invoiceItem.CurrentSalesPrice)
        {
            return "New sales price cannot be less than the current sales price";
        }

        return null;
    }

    /// <summary>
    /// Evaluates the row's Discount formula against a base that is Total when the discount includes
    /// tax and TotalGross otherwise, then stores the amount, its text and its percentage. When the
    /// base is TotalGross the scale factor is 1, so the amount stays as evaluated. rowHandle must
    /// be a valid index.
    /// </summary>
    public static void ApplyItemDiscount(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, FDM.Store.InvoiceFDM fdm)
    {
        var discount = invoiceItems[rowHandle].Discount;
        var invoice = invoiceItems[rowHandle].Invoice;

        var invoiceTotal = invoice != null ? invoice.InvoiceProperty.IsDiscountInclusiveTax ? invoiceItems[rowHandle].Total : invoiceItems[rowHandle].TotalGross : default(decimal);
        decimal itemDiscount = (decimal)fdm.FormulaCalculation(discount, invoiceTotal);

        var totalGross = invoiceItems[rowHandle].TotalGross;

        // The result is scaled by TotalGross / base, so the stored amount is a share of the gross.
        // For example, with Total 114 and TotalGross 100, 11.4 becomes 10. A base of zero (no
        // invoice, or no total yet) gives no discount.
        invoiceItems[rowHandle].DiscountedMoney = invoiceTotal == decimal.Zero ? decimal.Zero : itemDiscount * (totalGross / (invoiceTotal));
        // The Discount text is replaced by the computed amount, so a formula such as "10%" is not
        // kept; the percentage is then recomputed from that amount against the same base.
        invoiceItems[rowHandle].Discount = invoiceItems[rowHandle].DiscountedMoney.ToString();
        invoiceItems[rowHandle].DiscountPercentage = fdm.ConvertNumberToPercentage(invoiceItems[rowHandle].DiscountedMoney, invoiceTotal).ToString();
    }

    /// <summary>
    /// Only rows with an item count, so placeholder rows add nothing to the totals; a null invoice
    /// or row list leaves the totals unchanged.
    /// </summary>
    public static void FooterCalculation(Data.VO.Store.InvoiceVO invoice)
    {
        if (invoice?.InvoiceItems == null) return;

        invoice.InvoiceTotal = invoice.InvoiceItems.Where(o => o.Item != null).Sum(o => o.Total);
        invoice.DiscountedMoney = invoice.InvoiceItems.Where(o => o.Item != null).Sum(o => o.DiscountedMoney);
    }

    /// <summary>
    /// Works out an invoice-level discount and spreads it over rows in proportion to TotalGross.
    /// When discountCalc is set the discount text is first evaluated. A discount item can then
    /// restrict the discount to item groups or replace it with a fixed amount, and is attached to
    /// the invoice. Each row's share is rounded to AppFraction. For example, 30 over rows with
    /// gross 100 and 200 and totalGross 300 gives 10 and 20. The returned total is the discount
    /// used for the spread.
    /// </summary>
    public static async Task<(decimal totalDiscount, bool isStillCalculating)> InvoiceDiscountAsync(bool isDiscountInclusiveTax, FDM.Store.InvoiceFDM fdm, IList<Data.VO.Store.InvoiceItemVO> invoiceItems, decimal totalDiscount, bool isStillCalculating, string invoiceDiscount, decimal totalGross, decimal invoiceTotal, bool discountCalc = true, DiscountVO discountItem = null, string invoiceDiscountOriginal = null, decimal maxDiscount = 0)
    {
        if (discountCalc)
        {
            if (isDiscountInclusiveTax)
            {
                if (!string.IsNullOrEmpty(invoiceDiscountOriginal))
                {
                    // Only the tax-inclusive branch prefers the original discount text when one is
                    // supplied.
                    invoiceDiscount = invoiceDiscountOriginal;
                }
                totalDiscount = (decimal)fdm.FormulaCalculation(invoiceDiscount, invoiceTotal);
                // Including tax, "10%" on an invoice total of 114 gives 11.4, and scaling by 100 /
                // 114 leaves 10 as the gross share.
                totalDiscount *= (totalGross / invoiceTotal);
            }
            else
            {
                totalDiscount = (decimal)fdm.FormulaCalculation(invoiceDiscount, totalGross);
            }
        }

        IList<Data.VO.Store.StoreVO> itemGroups = null;
        decimal itemDiscount = 0;
        if (discountItem != null)
        {
            // Item groups are fetched whenever a discount item is given; a non-empty list limits
            // the spread to rows in those groups.
            itemGroups = await fdm.GetItemGroupsBy(discountItem);
            if (discountItem.DiscountType == DiscountVO.DiscountTypes.ForCategories)
            {

                //  find total cost
                if (itemGroups.Count == 0)
                {
                    // With no groups the base is every item row's TotalGross when the discount
                    // includes tax and Total otherwise, and the running discount is re-evaluated
                    // as a percentage of it.
                    invoiceTotal = isDiscountInclusiveTax ? invoiceItems.Where(o => o.Item != null).Sum(o => o.TotalGross) : invoiceItems.Where(o => o.Item != null).Sum(o => o.Total);
                    totalDiscount = fdm.GetDiscount($"{totalDiscount}%", invoiceTotal, invoiceTotal);
                }
                else
                {
                    invoiceTotal = isDiscountInclusiveTax ? invoiceItems.Where(o => o.Item != null && itemGroups.Any(x => x.Id == o.Item.ItemGroup.Id)).Sum(o => o.TotalGross) : invoiceItems.Where(o => o.Item != null && itemGroups.Any(x => x.Id == o.Item.ItemGroup.Id)).Sum(o => o.Total);
                }
                // cost params formula 
                totalDiscount = discountItem.Percentage == 0 ? fdm.GetDiscount(invoiceDiscountOriginal ?? "", invoiceTotal, Convert.ToDecimal(maxDiscount)) : fdm.GetDiscount($"{discountItem.Percentage}%", invoiceTotal, Convert.ToDecimal(maxDiscount));
                // A zero or negative result returns early, before any row is touched or the
                // discount item is attached, passing the incoming flag back.
                if (totalDiscount <= 0) return (totalDiscount, isStillCalculating);
            }
            else if (discountItem.DiscountType == DiscountVO.DiscountTypes.Invoice && !isDiscountInclusiveTax)
            {
                // A fixed invoice discount replaces the computed amount only when the discount
                // excludes tax.
                totalDiscount = discountItem.Amount;
            }

            // check if the discount is for selected categories 
            if (itemGroups.Count > 0)
            {
                invoiceTotal = invoiceItems.Where(o => o.Item != null && itemGroups.Any(x => x.Id == o.Item.ItemGroup.Id)).Sum(o => o.TotalGross);
            }

            // The discount item is attached through the first row's invoice reference, so an empty
            // list or a first row without an invoice skips it.
            if (invoiceItems.Count > 0 && invoiceItems[0].Invoice != null)
            {
                //set Discount Item In Invoice
                invoiceItems[0].Invoice.DiscountItem = discountItem;
            }
        }

        // rowHandleIndex counts positions in the filtered list and always matches the loop's
        // current item.
        var filteredItems = invoiceItems.Where(o => o.Item != null).ToList();
        int rowHandleIndex = 0;
        foreach (Data.VO.Store.InvoiceItemVO item in filteredItems)
        {
            // if there are groups for item discount
            if (itemGroups != null && itemGroups.Count > 0)
            {
                if (itemGroups.Any(o => o.Id == item.Item.ItemGroup.Id))
                {
                    // Only grouped rows get a share, against the grouped base, and other rows keep
                    // their earlier discount: discount 12 over grouped rows with gross 40 and 80
                    // gives 4 and 8.
                    itemDiscount = totalDiscount * filteredItems[rowHandleIndex].TotalGross / invoiceTotal;
                    filteredItems[rowHandleIndex].Discount = Math.Round(itemDiscount, AppFraction).ToString();
                    filteredItems[rowHandleIndex].DiscountedMoney = Math.Round(itemDiscount, AppFraction);
                }
                rowHandleIndex++;
            }
            else
            {
                isStillCalculating = true;
                // Without groups every row's share is taken against the totalGross argument.
                // Shares are rounded separately, so they need not add up exactly: 10 over three
                // equal rows gives 3.33 each, 9.99 in all.
                itemDiscount = totalDiscount * filteredItems[rowHandleIndex].TotalGross / totalGross;
                filteredItems[rowHandleIndex].Discount = Math.Round(itemDiscount, AppFraction).ToString();
                filteredItems[rowHandleIndex].DiscountedMoney = Math.Round(itemDiscount, AppFraction);
                rowHandleIndex++;
            }
        }
        // The flag is always false once the spread has run.
        isStillCalculating = false;
        return (totalDiscount, isStillCalculating);
    }

    /// <summary>
    /// RemoveRowKind decides the outcome. Avoid keeps the row but zeroes its quantity and marks it
    /// canceled. Delete removes a row that has an item, together with the first row found for each
    /// of that item's special-offer items. Other kinds, and Delete on a row without an item, change
    /// nothing.
    /// </summary>
    public static void DeleteInvoiceItem(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, int rowHandle, Data.VO.Store.InvoiceVO invoice)
    {
        if (invoice.InvoiceProperty.RemoveRowKind == Data.VO.Store.InvoicePropertiesVO.RemoveRowKinds.Avoid)
        {
            invoiceItems[rowHandle].Quantity = 0;
            invoiceItems[rowHandle].RowStatus = Data.VO.Store.InvoiceItemVO.RowStatuses.Canceled;
        }
        else if (invoice.InvoiceProperty.RemoveRowKind == Data.VO.Store.InvoicePropertiesVO.RemoveRowKinds.Delete)
        {
            if (invoiceItems[rowHandle].Item != null)
            {
                if (invoiceItems[rowHandle].Item.ItemSpecialOffers?.Count > 0)
                {
                    IList<Data.VO.Store.InvoiceItemVO> specialOffersInvoiceItems = [.. invoiceItems[rowHandle].Item.ItemSpecialOffers.Select(offer => invoiceItems.FirstOrDefault(o => o.Item != null && o.Item.Id == offer.ItemSpecial.Id)).Where(o => o != null)];
                    foreach (Data.VO.Store.InvoiceItemVO offer in specialOffersInvoiceItems)
                    {
                        invoiceItems.Remove(offer);
                    }
                }
                invoiceItems.RemoveAt(rowHandle);

            }
        }
    }

    /// <summary>
    /// Every row with an item gets the store; rows without one are skipped, and a null store or
    /// list changes nothing.
    /// </summary>
    public static void ApplyStoreOnInvoiceItems(IList<Data.VO.Store.InvoiceItemVO> invoiceItems, Data.VO.Store.StoreVO store)
    {
        if (store == null || invoiceItems == null) return;

        foreach (Data.VO.Store.InvoiceItemVO invoiceItem in invoiceItems)
        {
            if (invoiceItem.Item != null)
            {
                invoiceItem.Store = store;
            }
        }
    }

    /// <summary>
    /// Copies the invoice's customer onto the subscription record of each row whose item class is a
    /// subscription. Transfer invoices, invoices without a customer and rows without a subscription
    /// record are skipped.
    /// </summary>
    public static void InsertSubscriberToInvoiceItems(Data.VO.Store.InvoiceVO invoice, IList<Data.VO.Store.InvoiceItemVO> invoiceItems)
    {
        if (invoice.Kind == Data.VO.Store.InvoiceVO.Kinds.Transfer || invoice.CustomerSupplier == null)
        {
            return;
        }

        var subscriptionItems = invoiceItems.Where(o => o.Item != null && (o.Item.ItemClass?.Subscription ?? false));
        foreach (var item in subscriptionItems)
        {
            if (item.InvoiceItemSubscription != null)
            {
                item.InvoiceItemSubscription.Subscriber = invoice.CustomerSupplier;
            }
        }
    }

    /// <summary>
    /// Moves rows flagged to hide their special offer to the end of the list. Rows are collected
    /// from the last one back to index 1, so they are appended in reverse order: P, H1, X, H2
    /// becomes P, X, H2, H1. Nothing changes when no row is flagged.
    /// </summary>
    public static void MoveHiddenInvoiceItemsToBottom(IList<Data.VO.Store.InvoiceItemVO> invoiceItems)
    {
        if (invoiceItems == null || !invoiceItems.Any(o => o.HideSpecialOfferInInvoice)) return;

        IList<Data.VO.Store.InvoiceItemVO> specialOfferItems = [];

        for (int i = invoiceItems.Count - 1; i > 0; i--)// 0 is the parent of Special Offer Items
        {
            if (invoiceItems[i].HideSpecialOfferInInvoice && !specialOfferItems.Contains(invoiceItems[i]))
            {
                specialOfferItems.Add(invoiceItems[i]);
                invoiceItems.RemoveAt(i);
            }
        }

        foreach (Data.VO.Store.InvoiceItemVO item in specialOfferItems)
        {
            invoiceItems.Add(item);
        }
    }

    /// <summary>
    /// Builds a return row from a sold row and links both through the InvoiceItemReturn record. The
    /// quantity is what is still returnable: 10 sold with 3 already returned gives 7. Price, store,
    /// unit, tax, discount and the gift and offer parents are carried over, and the note names the
    /// source invoice's code.
    /// </summary>
    public static Data.VO.Store.InvoiceItemVO CreateReturnInvoiceItem(Data.VO.Store.InvoiceItemVO sourceItem)
    {
        Data.VO.Store.InvoiceItemVO invoiceItem = new Data.VO.Store.InvoiceItemVO();
        invoiceItem.InvoiceItemReturn = new Data.VO.Store.InvoiceItemReturnVO()
        {
            InvoiceItemSource = sourceItem,
            InvoiceItem = invoiceItem
        };
        invoiceItem.Item = sourceItem.Item;
        invoiceItem.ItemPrice = sourceItem.ItemPrice;
        invoiceItem.Quantity = sourceItem.Quantity - sourceItem.QuantityReturned;
        invoiceItem.Count = sourceItem.Count;
        invoiceItem.Store = sourceItem.Store;
        invoiceItem.CostCenter = sourceItem.CostCenter;
        invoiceItem.Unit = sourceItem.Unit;
        invoiceItem.ItemAccount = sourceItem.ItemAccount;
        invoiceItem.ItemColor = sourceItem.ItemColor;
        invoiceItem.ItemSize = sourceItem.ItemSize;
        invoiceItem.Tax = sourceItem.Tax;
        invoiceItem.TaxAmount = sourceItem.TaxAmount;
        invoiceItem.ItemPriceIncludingTax = sourceItem.ItemPriceIncludingTax;
        invoiceItem.PercentageTax = sourceItem.PercentageTax;
        invoiceItem.Note = "Return from invoice code : " + sourceItem.Invoice?.Code;
        invoiceItem.Discount = sourceItem.Discount;
        invoiceItem.DiscountedMoney = sourceItem.DiscountedMoney;
        invoiceItem.ItemGiftParentRow = sourceItem.ItemGiftParentRow;
        invoiceItem.itemSpecialOfferParent = sourceItem.itemSpecialOfferParent;

        return invoiceItem;
    }

    /// <summary>
    /// Copies header fields from the first order only; Representative and CostCenter are copied
    /// only when the order has them, and an empty order note becomes "Order Code : " plus the
    /// order's code.
    /// </summary>
    public static void ApplyOrderHeaderToInvoice(Data.VO.Store.InvoiceVO invoice, IList<Data.VO.Store.OrderVO> orders)
    {
        if (orders == null || orders.Count == 0) return;
        var order = orders[0]; // assuming for single selection
        invoice.Category = order.Category;
        invoice.Currency = order.Currency;
        invoice.Branch = order.Branch;
        invoice.SpecialNumber = order.SpecialNumber;
        invoice.Document = order.Document;
        invoice.ShippingAddress = order.ShippingAddress;
        if (order.Representative != null)
        {
            invoice.Representative = order.Representative;
        }
        if (order.CostCenter != null)
        {
            invoice.CostCenter = order.CostCenter;
        }
        invoice.Note = string.IsNullOrEmpty(order.Note) ? "Order Code : " + order.Code : order.Note;
        invoice.ClientPhone = order.ClientPhone;
    }

    /// <summary>
    /// True when at least one delivery note or goods receipt note is linked.
    /// </summary>
    public static bool IsImportedFromDeliveryNoteOrGoodsReceiptNote(Data.VO.Store.InvoiceVO invoice)
    {
        return (invoice.DeliveryNotes != null && invoice.DeliveryNotes.Count > 0) || (invoice.GoodsReceiptNote != null && invoice.GoodsReceiptNote.Count > 0);
    }

    /// <summary>
    /// Resolves the account in order: the customer's own account; otherwise, for a customer, the
    /// parent reloaded by id, which is also stored back on the customer, and its account;
    /// otherwise, with no customer, AccountDebit for purchases, AccountCredit for sales and null
    /// for other kinds. A customer without an account must have a Parent set.
    /// </summary>
    public static async Task<AccountVO> GetCustomerSupplierAccountAsync(Data.VO.Store.InvoiceVO invoice, FDM.Store.InvoiceFDM fdm)
    {
        if (invoice.CustomerSupplier?.Account != null)
        {
            return invoice.CustomerSupplier.Account;
        }

        if (invoice.CustomerSupplier != null)
        {
            invoice.CustomerSupplier.Parent = await fdm.GetCustomerSupplierBy(invoice.CustomerSupplier.Parent.Id);
            return invoice.CustomerSupplier.Parent.Account;
        }

        return invoice.Kind switch
        {
            Data.VO.Store.InvoiceVO.Kinds.Purchase => invoice.AccountDebit,
            Data.VO.Store.InvoiceVO.Kinds.Sale => invoice.AccountCredit,
            _ => null
        };
    }

    /// <summary>
    /// Same resolution without the invoice fallback, so a null customer gives null.
    /// </summary>
    public static async Task<AccountVO> GetCustomerSupplierAccountAsync(Data.VO.Accounts.CustomerSupplierVO customerSupplier, FDM.Store.InvoiceFDM fdm)
    {
        if (customerSupplier?.Account != null)
        {
            return customerSupplier.Account;
        }

        if (customerSupplier != null)
        {
            customerSupplier.Parent = await fdm.GetCustomerSupplierBy(customerSupplier.Parent.Id);
            return customerSupplier.Parent.Account;
        }
        return null;
    }

    #region QuickInsertItem

    /// <summary>
    /// Removes every character other than ASCII 0 to 9, so "A-12 3" becomes "123"; null is returned
    /// as null.
    /// </summary>
    public static string RemoveNonDigits(string input)
    {
        if (input == null) return input;

        return Regex.Replace(input, @"[^0-9]", "");
    }

    #endregion

    #region private

    /// <summary>
    /// Lays out the grid from the invoice's column settings. Without settings, columns get the
    /// default width, except quantity, price and net total. With settings, each shown column gets
    /// twice its FieldWidth in pixels unless excluded (60 gives "120px"), a position from its
    /// order, an editor only when not read-only, and the setting's name as caption.
    /// </summary>
    public static void SetInvoiceGridConfigurations(DxGrid grid, InvoicePropertiesVO invoiceProperty)
    {
        string[] ignoreWidthColumns = [
            nameof(Data.VO.Store.InvoiceItemVO.Quantity),
            nameof(Data.VO.Store.InvoiceItemVO.ItemPrice),
            nameof(Data.VO.Store.InvoiceItemVO.TotalNet),
        ];

        if (invoiceProperty.InvoicePropertyGrid == null || !invoiceProperty.InvoicePropertyGrid.Any())
        {
            SetDefaultColumnValues(grid, ignoreWidthColumns);
            return;
        }

        SetInvoiceGridConfigurations(grid, invoiceProperty, (propertyGrid, column) =>
        {
            if (!ignoreWidthColumns.Contains(propertyGrid.FieldId))
            {
                column.Width = $"{propertyGrid.FieldWidth * 2}px";
            }
            // SequenceOrder is 1-based while VisibleIndex is 0-based, so order 1 becomes index 0.
            column.VisibleIndex = propertyGrid.SequenceOrder - 1;
            column.DataRowEditorVisible = !propertyGrid.IsReadOnly;
            column.Caption = propertyGrid.Name;
        }, true);
    }

    /// <summary>
    /// Resets widths for all data columns except the excluded ones. Errors are swallowed, and
    /// EndUpdate in finally always closes the update bracket.
    /// </summary>
    private static void SetDefaultColumnValues(DxGrid grid, string[] ignoreWidthColumns)
    {
        try
        {
            grid.BeginUpdate();
            var columns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
            columns.ForEach(x =>
            {
                if (!ignoreWidthColumns.Contains(x.Name))
                {
                    x.Width = $"{WebHelper.DefaultGridColumnWidth}px";
                }
            });
        }
        catch (Exception)
        { }
        finally
        {
            grid.EndUpdate();
        }
    }

    /// <summary>
    /// Runs action on each column matched by a shown setting, taken in SequenceOrder; settings not
    /// shown leave their columns as they are. A setting is matched by column Name equal to FieldId,
    /// and "ExpiryDate" falls back to the columns for the outgoing or incoming expiry date. Errors
    /// are swallowed, and EndUpdate always runs.
    /// </summary>
    public static void SetInvoiceGridConfigurations(DxGrid grid, Data.VO.Store.InvoicePropertiesVO invoiceProperty, Action<Data.VO.Store.InvoicePropertyGridVO, DxGridDataColumn> action, bool IsGrid = false)
    {
        grid.BeginUpdate();
        try
        {
            var columns = grid.GetColumns().OfType<DxGridDataColumn>().ToList();
            var invoicePropertiesGrid = invoiceProperty.InvoicePropertyGrid.Where(o => o.IsShow).OrderBy(o => o.SequenceOrder).ToList();
            for (int i = 0; i < invoicePropertiesGrid.Count; i++)
            {
                var propertyGrid = invoicePropertiesGrid[i];
                var column = columns.FirstOrDefault(x => x.Name == propertyGrid.FieldId);
                if (column == null && propertyGrid.FieldId.Equals("ExpiryDate"))
                {
                    column = columns.FirstOrDefault(x => x.Name?.Equals(nameof(InvoiceItemVO.ItemExpiryDateOut)) == true
                                                      || x.Name?.Equals("ItemExpiryDateIn.ExpiryDate") == true);
                }
                // The second test lets the expiry fallback columns through even though their names
                // are not setting field ids.
                if (column != null && (column.Name.Contains("ExpiryDate") || invoicePropertiesGrid.Any(o => o.FieldId.Equals(column.Name))))
                {
                    action.Invoke(propertyGrid, column);
                }
            }
        }
        catch (Exception)
        { }
        finally
        {
            grid.EndUpdate();
        }
    }

    /// <summary>
    /// Only Discount and TotalNet edits are handled, for the focused row; other columns are
    /// ignored. editingValue is passed as dynamic, so the handler overload is picked at run time
    /// from the value's actual type.
    /// </summary>
    public static async Task Grid_CellValueChanged(string columnName, object editingValue, Data.VO.Store.InvoiceVO invoice, IGrid grid, Data.VO.Settings.InvoiceSettingsVO invoiceSettings, TaxVO taxDefualt, bool isTaxable, StoreVO mainStore, ItemVO itemSubscription, MNF manufacturingInvoice = null)
    {
        switch (columnName)
        {
            case "Discount":
            case "TotalNet":
                new InvoiceHelperBE().HandleCellValueChanged(columnName, invoice.InvoiceItems, grid.GetFocusedRowIndex(), invoice, (dynamic)editingValue);
                break;
        }
    }

    /// <summary>
    /// Lock flags disable and hide flags hide each of the three account pickers independently.
    /// </summary>
    public static void SetInvoiceAccountsConfigurations(Data.VO.Store.InvoiceVO invoice, WebDxButtonSelect<Data.VO.Accounts.AccountVO> stbAccountDebit, WebDxButtonSelect<Data.VO.Accounts.AccountVO> stbAccountCredit, WebDxButtonSelect<Data.VO.Accounts.AccountVO> stbDiscountAcc)
    {
        stbAccountCredit.Enabled = !invoice.InvoiceProperty.AccountCreditLock;
        stbAccountDebit.Enabled = !invoice.InvoiceProperty.AccountDebitLock;
        stbDiscountAcc.Enabled = !invoice.InvoiceProperty.AccountDiscountLock;

        stbAccountCredit.Visible = !invoice.InvoiceProperty.AccountCreditHide;
        stbAccountDebit.Visible = !invoice.InvoiceProperty.AccountDebitHide;
        stbDiscountAcc.Visible = !invoice.InvoiceProperty.AccountDiscountHide;
    }

    /// <summary>
    /// An extra-small screen always hides the column. Without settings or a name, the column is
    /// shown on larger screens; a name missing from the settings is hidden, and otherwise IsShow
    /// decides. "ExpiryDate" falls back to the expiry date settings.
    /// </summary>
    public static bool GetColumnVisibility(string name, InvoicePropertiesVO invoiceProperty, bool isXSmallScreen)
    {
        if (invoiceProperty == null || invoiceProperty.InvoicePropertyGrid == null || invoiceProperty.InvoicePropertyGrid.Count <= 0 || string.IsNullOrEmpty(name))
        {
            return !isXSmallScreen;
        }

        var settings = invoiceProperty.InvoicePropertyGrid.FirstOrDefault(o => o.FieldId.Equals(name));
        if (settings == null && name.Equals("ExpiryDate"))
        {
            settings = invoiceProperty.InvoicePropertyGrid.FirstOrDefault(x => x.FieldId?.Equals(nameof(InvoiceItemVO.ItemExpiryDateOut)) == true
                                                                            || x.FieldId?.Equals("ItemExpiryDateIn.ExpiryDate") == true);
        }
        if (settings == null)
        {
            return false;
        }

        return !isXSmallScreen && settings.IsShow;
    }

    /// <summary>
    /// Without settings or a name, the default width applies; a name missing from the settings, or
    /// ignoreWidth, gives empty text. Otherwise FieldWidth is used in pixels as it stands, 60
    /// giving "60px", not doubled as in SetInvoiceGridConfigurations.
    /// </summary>
    public static string GetColumnWidth(string name, InvoicePropertiesVO invoiceProperty, bool ignoreWidth)
    {
        if (invoiceProperty == null || invoiceProperty.InvoicePropertyGrid == null || invoiceProperty.InvoicePropertyGrid.Count <= 0 || string.IsNullOrEmpty(name))
        {
            return $"{WebControls.Services.WebHelper.DefaultGridColumnWidth}px";
        }

        var settings = invoiceProperty.InvoicePropertyGrid.FirstOrDefault(o => o.FieldId.Equals(name));
        if (settings == null && name.Equals("ExpiryDate"))
        {
            settings = invoiceProperty.InvoicePropertyGrid.FirstOrDefault(x => x.FieldId?.Equals(nameof(InvoiceItemVO.ItemExpiryDateOut)) == true
                                                                            || x.FieldId?.Equals("ItemExpiryDateIn.ExpiryDate") == true);
        }
        if (settings == null)
        {
            return "";
        }

        return !ignoreWidth ? $"{settings.FieldWidth}px" : "";
    }

    #endregion
}
