/*
 * Runs OCR on an invoice or order document and merges what it extracts into an existing InvoiceVO
 * or OrderVO. Each public overload takes raw bytes, a file path or an OCRService whose Model holds
 * the target. It passes that input through the shared OCRBE to GetMistralOCRResult, typed to the
 * matching DTO. It then hands the result to a private Bind method. Bind copies the header date and
 * note, then inserts one new row per extracted line, starting right after the count of rows that
 * already have an item. The OCRService overloads also report progress through its Message.
 */
using Business.AI;
using Business.Store;
using Data;
using Data.VO.Store;

namespace Business.AI.OCR.OCRInventory
{
    public class OCRInventoryBE
    {
        /// <summary>
        /// Shared OCR client used by every public overload of this instance.
        /// </summary>
        OCRBE ocr = new OCRBE();

        public async Task OCRInvocie(InvoiceVO invoice, byte[] file)
        {
            var ocrInvoiceDTO = await ocr.GetMistralOCRResult<OCRInvoiceDTO>(file);
            await BindInvoice(ocrInvoiceDTO, invoice);
        }

        public async Task OCRInvocie(InvoiceVO invoice, string filePath)
        {
            var ocrInvoiceDTO = await ocr.GetMistralOCRResult<OCRInvoiceDTO>(filePath);
            await BindInvoice(ocrInvoiceDTO, invoice);
        }

        /// <summary>
        /// Model must hold an InvoiceVO; the as-cast gives null for any other type.
        /// </summary>
        public async Task OCRInvocie(Data.Services.AI.OCRService ocrService)
        {
            var ocrInvoiceDTO = await ocr.GetMistralOCRResult<OCRInvoiceDTO>(ocrService);
            
            // Message is set once OCR has returned and again after binding, so it tracks the two
            // stages.
            ocrService.Message = "Binding OCR result...";
            await BindInvoice(ocrInvoiceDTO, ocrService.Model as InvoiceVO);
            ocrService.Message = "OCR processing completed.";
        }

        private async Task BindInvoice(OCRInvoiceDTO ocrInvoiceDTO, InvoiceVO invoice)
        {
            // The date is replaced only when OCR found one; the note keeps its old value only when
            // OCR returns null, not when it returns an empty string.
            if (ocrInvoiceDTO.InvoiceDate.HasValue)
            {
                invoice.InvoiceDate = ocrInvoiceDTO.InvoiceDate.Value;
            }
            invoice.Note = ocrInvoiceDTO.InvoiceNote ?? invoice.Note;

            ItemBE objBE = new ItemBE();
            // New rows start after the count of rows with an item. For example, rows [A, B, blank]
            // give rowIndex 2, so extracted lines go in at 2, 3, … and the blank row moves to the
            // end.
            int rowIndex = invoice.InvoiceItems.Count(x => x.Item != null);

            foreach (var ocrInvoiceItemDTO in ocrInvoiceDTO.InvoiceItemList)
            {
                var invoiceItem = new InvoiceItemVO();
                var itemBE = new ItemBE();

                ItemVO item = null;
                // An item is looked up only when OCR read a code; otherwise the row stays
                // unlinked, with the raw line text as its note.
                if (!string.IsNullOrEmpty(ocrInvoiceItemDTO.Code))
                {
                    item = await objBE.GetItemByCode_Select(ocrInvoiceItemDTO.Code);
                }

                // A missing quantity becomes 1 and a missing price becomes 0.
                invoiceItem.Quantity = ocrInvoiceItemDTO.Quantity.GetValueOrDefault(1);
                invoiceItem.ItemPrice = ocrInvoiceItemDTO.ItemPrice.GetValueOrDefault();
                invoiceItem.Note = ocrInvoiceItemDTO.RawLineText;

                // The row is inserted first, so QuickInsertItem is given the index where it now
                // sits, along with the looked-up item and the invoice's store.
                invoice.InvoiceItems.Insert(rowIndex, invoiceItem);
                if (item != null)
                {
                    await new InvoiceBE().QuickInsertItem(invoice, rowIndex, item, invoice.Store);
                }

                // Advancing the index keeps the inserted rows in document order.
                rowIndex++;
            }
        }

        public async Task OCROrder(OrderVO order, byte[] file)
        {
            var ocrOrderDTO = await ocr.GetMistralOCRResult<OCROrderDTO>(file);
            await BindOrder(ocrOrderDTO, order);
        }

        public async Task OCROrder(OrderVO order, string filePath)
        {
            var ocrOrderDTO = await ocr.GetMistralOCRResult<OCROrderDTO>(filePath);
            await BindOrder(ocrOrderDTO, order);
        }

        /// <summary>
        /// Model must hold an OrderVO; the as-cast gives null for any other type.
        /// </summary>
        public async Task OCROrder(Data.Services.AI.OCRService ocrService)
        {
            var ocrOrderDTO = await ocr.GetMistralOCRResult<OCROrderDTO>(ocrService);

            ocrService.Message = "Binding OCR result...";
            await BindOrder(ocrOrderDTO, ocrService.Model as OrderVO);
            ocrService.Message = "OCR processing completed.";
        }

        private async Task BindOrder(OCROrderDTO ocrOrderDTO, OrderVO order)
        {
            if (ocrOrderDTO.OrderDate.HasValue)
            {
                order.OrderDate = ocrOrderDTO.OrderDate.Value;
            }
            // Unlike the invoice binding, the note is replaced outright, so a null OrderNote
            // clears it.
            order.Note = ocrOrderDTO.OrderNote;

            ItemBE objBE = new ItemBE();
            int rowIndex = order.OrderItems.Count(x => x.Item != null);

            foreach (var ocrOrderItemDTO in ocrOrderDTO.OrderItemList)
            {
                var orderItem = new OrderItemVO();
                var itemBE = new ItemBE();

                ItemVO item = null;
                if (!string.IsNullOrEmpty(ocrOrderItemDTO.Code))
                {
                    item = await objBE.GetItemByCode_Select(ocrOrderItemDTO.Code);
                }

                orderItem.Quantity = ocrOrderItemDTO.Quantity.GetValueOrDefault(1);
                orderItem.ItemPrice = ocrOrderItemDTO.ItemPrice.GetValueOrDefault();
                orderItem.Note = ocrOrderItemDTO.RawLineText;

                // Order rows are linked to the looked-up stock item, in its main unit, when one is found.
                if (item != null)
                {
                    orderItem.Item = item;
                    orderItem.Unit = await new Data.DAO.Store.ItemUnitDAO().GetMainUnit(item);
                }
                // The item and unit are set before insertion here, so the finished row is what
                // lands at rowIndex.
                order.OrderItems.Insert(rowIndex, orderItem);

                rowIndex++;
            }
        }
    }
}
