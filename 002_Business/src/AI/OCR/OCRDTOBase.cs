/*
 * Base for OCR target types; Warnings stays null unless assigned.
 */
using System.Collections.Generic;

namespace Business.AI.OCR
{
    public class OCRDTOBase
    {
        public IList<string> Warnings { get; set; }
    }
}
