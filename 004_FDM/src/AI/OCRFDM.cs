/*
 * Hands an OCR request to a new OCRAppBaseEntityBE with the caller's OCRService and awaits it.
 */
using Data.Services.AI;
using Business.AI.OCR;
using Data.DAO.Commons;
using System;
using System.Threading.Tasks;

namespace FDM.AI
{
    public class OCRFDM
    {
        public async Task OCR(OCRService ocrService)
        {
            await new OCRAppBaseEntityBE().OCR(ocrService);
        }
    }
}
