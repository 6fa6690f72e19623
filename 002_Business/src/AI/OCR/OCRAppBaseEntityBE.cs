/*
 * Dispatches OCR on the runtime type of OCRService.Model. An InvoiceVO goes to
 * OCRInventoryBE.OCRInvocie and an OrderVO to OCRInventoryBE.OCROrder, each on a new
 * OCRInventoryBE. Any other model, including null, throws NotSupportedException.
 */
using Business.AI.OCR.OCRInventory;
using Data.Services.AI;
using System;

namespace Business.AI.OCR
{
    public class OCRAppBaseEntityBE
    {
        public async System.Threading.Tasks.Task OCR(OCRService ocrService)
        {
            switch (ocrService.Model)
            {
                case Data.VO.Store.InvoiceVO i:
                    await new OCRInventoryBE().OCRInvocie(ocrService);
                    break;

                case Data.VO.Store.OrderVO o:
                    await new OCRInventoryBE().OCROrder(ocrService);
                    break;

                default:
                    throw new NotSupportedException($"OCR is not implemented for the '{ocrService.Model}' model yet.");
            }
        }
    }
}
