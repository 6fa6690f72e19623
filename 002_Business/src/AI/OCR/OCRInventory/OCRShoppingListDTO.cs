/*
 * Holds one shopping-list line from OCR: barcode, name, and optional price and quantity.
 */
namespace Business.AI.OCR.OCRInventory
{
    public class OCRShoppingListDTO : OCRDTOBase
    {
        public string Barcode { get; set; }
        public string ItemName { get; set; }
        public decimal? Price { get; set; }
        public decimal? Quantity { get; set; }
    }
}
