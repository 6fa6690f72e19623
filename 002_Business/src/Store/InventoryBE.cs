/*
 * Builds inventory item lines from an item, store, quantity and price. When the item has barcode
 * formatting enabled and a code was scanned without a secondary unit, price, quantity and expiry
 * date are read from fixed positions in the code and override the values passed in. The unit falls
 * back to the item's main unit, and color and size are copied only for GRN documents.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;

using Data;
using NHibernate;
using Data.VO;
using Data.VO.Store;
using Data.DAO.Store;
using Data.CommonMethods;

namespace Business.Store
{
    public class InventoryBE
    {
        public async Task InsertItem(ItemInsertRequest request)
        {
            var items = new List<ItemVO> ();
            var inventoryItemInvoice = new InventoryItemVO();
            var temp = request.Code ?? String.Empty;
            var tempDocNumber = request.SecondaryUnit;
            var docNumber = request.MainStore;
        }
        public async Task<InventoryItemVO> CreateInventoryItemBy(InventoryItemVO inventoryItem, ItemVO item, InventoryVO.Kinds kind, StoreVO store, decimal quantity, decimal price, ItemAttributeVO secondaryUnit = null, string code = null)
        {
            if (inventoryItem == null)
                inventoryItem = new InventoryItemVO();
            inventoryItem.Item = item;
            inventoryItem.InputCode = code;           

            inventoryItem.ItemSequence = 0;
            // Example for the price: PriceDigitStart 8, PriceDigits 5, PriceDecimal 2 and code
            // "ABCDEFG01250X" take "01250". A point goes before the last two digits to give
            // "012.50", which parses as 12.50 in the invariant culture. That value is then divided
            // by PriceDivision and multiplied by PriceMultiplication wherever each is non-zero.
            // Quantity is read the same way.
            if (item.EnableBarcodeFormat && !string.IsNullOrEmpty(code) && secondaryUnit == null)
            {
                try
                {
                    if (item.PriceDigits > 0)
                    {
                        var itemCode = code.Substring(item.PriceDigitStart - 1, item.PriceDigits);
                        itemCode = itemCode.Insert(itemCode.Length - item.PriceDecimal, ".");
                        price = Convert.ToDecimal(itemCode, CultureInfo.InvariantCulture);
                        price = item.PriceDivision != 0 ? price / item.PriceDivision : price;
                        price = item.PriceMultiplication != 0 ? price * item.PriceMultiplication : price;
                    }
                    if (item.QuantityDigits > 0)
                    {
                        var itemCode = code.Substring(item.QuantityDigitStart - 1, item.QuantityDigits);
                        itemCode = itemCode.Insert(itemCode.Length - item.QuantityDecimal, ".");
                        quantity = Convert.ToDecimal(itemCode, CultureInfo.InvariantCulture);
                        quantity = item.QuantityDivision != 0 ? quantity / item.QuantityDivision : quantity;
                        quantity = item.QuantityMultiplication != 0 ? quantity * item.QuantityMultiplication : quantity;
                    }
                    if (item.UseExpiryDate)
                    {
                        // The first two digits of the slice are the day and the last two the
                        // month, and the year is always the current one, so "1503" gives 15 March
                        // of this year.
                        var itemCodeTemp = code.Substring(item.ExpiryDateDigitStart - 1, item.ExpiryDateDigits);
                        var mounth = Convert.ToInt16(itemCodeTemp.Substring(itemCodeTemp.Length - 2, 2));
                        var day = Convert.ToInt16(itemCodeTemp.Substring(0, 2));
                        inventoryItem.ExpiryDate = new DateTime(DateTime.Now.Year, mounth, day);
                    }
                }
                catch (Exception)
                {
                }
            }
            inventoryItem.Quantity = quantity;
            inventoryItem.ItemPrice = price;
            inventoryItem.Store = store;
            inventoryItem.Unit = secondaryUnit ?? await new ItemUnitDAO().GetMainUnit(item);
            if (item.UseColor && kind == InventoryVO.Kinds.GRN)
            {
                inventoryItem.ItemColor = item.Color;
            }
            if (item.UseSize && kind == InventoryVO.Kinds.GRN)
            {
                inventoryItem.ItemSize = item.Size;
            }
            return inventoryItem;

        }
    }
}
