using System;
using System.IO;
using System.Threading.Tasks;

namespace Business.AI.OCR
{
    public partial class MistralOcrBE
    {
        /// <summary>
        /// The fixed prompt of an invoice read into MistralOcrResult. The property names in this schema
        /// must match the JsonProperty names on MistralOcrResult and its parts, or fields deserialize as null.
        /// </summary>
        public const string InvoiceExtractionPrompt = @"You are a document-understanding agent. Input: OCR text extracted from a PDF invoice (multi-page possible).
Produce a single strict JSON object (no extra text, no explanation).

Output JSON schema (must be valid JSON, only this object):
{
  ""Header"": {
    ""InvoiceNumber"": ""string|null"",
    ""InvoiceDate"": ""yyyy-MM-dd|null"",
    ""SupplierName"": ""string|null"",
    ""SupplierTaxId"": ""string|null"",
    ""Currency"": ""string|null"",
    ""Total"": ""number|null"",
    ""Subtotal"": ""number|null"",
    ""TaxTotal"": ""number|null"",
    ""InvoiceNotes"": ""string|null""
  },
  ""Lines"": [
    {
      ""RawLineText"": ""string"",
      ""Code"": ""string|null"",
      ""Description"": ""string|null"",
      ""Quantity"": ""number|null"",
      ""UnitPrice"": ""number|null"",
      ""LineTotal"": ""number|null"",
      ""LineTax"": ""number|null"",
      ""Confidence"": ""number|null""
    }
  ],
  ""Diagnostics"": {
    ""PageCount"": ""integer"",
    ""OcrEngine"": ""string"",
    ""Warnings"": [""string""]
  }
}

Extraction rules for header: prefer clearly labeled fields (Invoice No, Inv#, Tax ID, Date, Total, Subtotal, Tax). Normalize dates to ISO yyyy-MM-dd. Numbers must be numeric JSON values (no currency symbols). If ambiguous return null and add a warning.

Extraction rules for line items: if a table exists extract each row; otherwise use heuristics for quantity+price patterns. Set null for fields that cannot be reliably parsed.

Return ONLY the JSON object described above. No extra text, explanation, or markdown.";

        /// <summary>Reads invoices with the fixed invoice prompt.</summary>
        public MistralOcrBE() : this(InvoiceExtractionPrompt) { }

        /// <summary>
        /// Runs the full OCR pipeline (OCR → parse → JSON) against the given PDF file.
        /// </summary>
        /// <param name="pdfPath">Absolute path to the PDF file on disk.</param>
        /// <param name="apiKey">Mistral API key.</param>
        /// <returns>Fully populated <see cref="MistralOcrResult"/>.</returns>
        public async Task<MistralOcrResult> OcrInvoice(string pdfPath, string apiKey)
        {
            if (string.IsNullOrWhiteSpace(apiKey))
                throw new ArgumentException("Mistral API key must not be empty.", nameof(apiKey));

            if (!File.Exists(pdfPath))
                throw new FileNotFoundException("PDF file not found.", pdfPath);

            // The full file is loaded into memory before upload; there is no size limit here.
            return await OcrInvoice(File.ReadAllBytes(pdfPath), apiKey);
        }
    }
}
