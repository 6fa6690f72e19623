/*
 * Turns a photographed item into a shopping-list entry: the OCR result fills a ShoppingListItemVO,
 * and a non-blank barcode triggers an item search whose first hit is linked. Search, linking and
 * invoice conversion go through the shared ShoppingListBE.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Business.AI.OCR;
using Business.AI.OCR.OCRInventory;
using Business.Store;
using Data.VO.Store;

namespace FDM.Store;

public class ShoppingListFDM
{
    private readonly ShoppingListBE _shoppingListBe = new();

    /// <summary>
    /// Returns null when OCR yields nothing or any exception is thrown. A missing price becomes 0
    /// and a missing quantity becomes 1, so a scan with neither gives UnitPrice 0 and Quantity 1.
    /// </summary>
    public async Task<ShoppingListItemVO?> ScanAndAddItem(byte[] photoBytes)
    {
        try
        {
            var ocr = new OCRInventoryBE();
            var dto = await new OCRBE().GetMistralOCRResult<OCRShoppingListDTO>(photoBytes);
            if (dto == null) return null;

            var itemVo = new ShoppingListItemVO
            {
                ScannedBarcode = dto.Barcode,
                ItemName = dto.ItemName,
                UnitPrice = dto.Price ?? 0,
                Quantity = dto.Quantity ?? 1,
            };

            // Try to match existing item by barcode (only if a barcode was issued)
            if (!string.IsNullOrWhiteSpace(itemVo.ScannedBarcode))
            {
                var matchedItems = await _shoppingListBe.SearchItemByCodeOrName(itemVo.ScannedBarcode);
                // Only the first match is linked; when there are no matches the entry stays
                // unlinked.
                if (matchedItems is { Count: > 0 })
                    _shoppingListBe.LinkItem(itemVo, matchedItems[0]);
            }

            return itemVo;
        }
        catch
        {
            return null;
        }
    }

    public async Task<IList<ItemVO>> SearchItems(string query)
    {
        return await _shoppingListBe.SearchItemByCodeOrName(query);
    }

    public void LinkItem(ShoppingListItemVO listItem, ItemVO item)
    {
        _shoppingListBe.LinkItem(listItem, item);
    }

    public InvoiceVO ConvertToInvoice(ShoppingListVO shoppingList, InvoiceVO.Kinds kind)
    {
        return _shoppingListBe.ConvertToInvoice(shoppingList, kind);
    }
}
