/*
 * Runs OCR for typed documents. BuildAIPrompt turns a target DTO type into a system prompt that
 * contains its schema. The file, loaded from a path or passed as bytes, goes through
 * MistralOcrBE.GetOCR using the key and address from the stored AI setting, which is read again on
 * each call. The JSON text that comes back is deserialized with Newtonsoft straight into the
 * requested OCRDTOBase subtype. The OCRService overload also writes progress text to
 * ocrService.Message between the steps.
 */
using Data.DAO.Settings;
using Data.Services;
using Data.Services.AI;
using Data.VO.Store;
using Newtonsoft.Json;
using NHibernate;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using static Business.AI.OCR.OCRBE;

namespace Business.AI.OCR
{
    public class OCRBE
    {
        /// <summary>
        /// Overwritten by the stored setting's OCRAPIKey whenever that key is non-blank, and the
        /// new value stays on this instance for later calls.
        /// </summary>
        private string apiKey = "YOUR_MISTRAL_API_KEY";

        #region Import result

        /// <summary>
        /// A nested result type that nothing in this class creates or fills.
        /// </summary>
        public class MistralOcrImportResult
        {
            /// <summary>The user closed the supplier/customer picker for this file.</summary>
            public bool IsCancelled { get; set; }

            /// <summary>Soft warning (e.g. no lines found).</summary>
            public string WarningMessage { get; set; }

            public string InvoiceNumber { get; set; }
            public DateTime? InvoiceDate { get; set; }
            public string InvoiceNotes { get; set; }

            public bool HasImportedLines { get; set; }
            public string NoLinesMessage { get; set; }

            public string ScannedFilePath { get; set; }
        }

        #endregion Import result
        /// <summary>
        /// Progress text is set on the shared OCRService before each step, so whatever reads
        /// Message sees the current stage. If an exception is thrown, the last message set stays in
        /// place.
        /// </summary>
        internal async Task<T> GetMistralOCRResult<T>(OCRService ocrService) where T : OCRDTOBase
        {
            ocrService.Message = "Processing OCR with AI...";
            string aiPrompt = BuildAIPrompt<T>();

            ocrService.Message = "Sending data to AI for OCR processing...";
            var r = await GetMistralOCRResult(ocrService.File, aiPrompt);
            ocrService.Message = "Processing AI response...";
            // The reply is deserialized without the null-filling that OcrInvoice applies, so
            // Warnings and other members stay null unless the reply provides them. A reply of JSON
            // null returns null.
            var result = JsonConvert.DeserializeObject<T>(r);
            ocrService.Message = "OCR processing complete.";
            return result;
        }

        public async Task<T> GetMistralOCRResult<T>(string filePath) where T : OCRDTOBase
        {
            string aiPrompt = BuildAIPrompt<T>();
            return JsonConvert.DeserializeObject<T>(await GetMistralOCRResult(filePath, aiPrompt));
        }

        /// <summary>
        /// GetFileFromPath checks and reads the file before any setting lookup or HTTP call.
        /// </summary>
        private async Task<string> GetMistralOCRResult(string filePath, string aiPrompt)
        {      
            var file = GetFileFromPath(filePath);
            return await GetMistralOCRResult(file, aiPrompt);
        }

        public async Task<T> GetMistralOCRResult<T>(byte[] file) where T : OCRDTOBase
        {
            string aiPrompt = BuildAIPrompt<T>();

            return JsonConvert.DeserializeObject<T>(await GetMistralOCRResult(file, aiPrompt));
        }

        private async Task<string> GetMistralOCRResult(byte[] file, string aiPrompt)
        {
            // An empty file is rejected before the setting lookup, so it triggers no further work.
            if (file == null || file.Length <= 0)
            {
                throw new ArgumentException("The provided file is null or empty.", nameof(file));
            }

            // A null setting, or one with a blank key, leaves apiKey unchanged. A null setting or
            // address also leaves ServiceAddress null, so MistralOcrBE uses its default host.
            var s = await new AISettingDAO().GetAISetting();

            if (s != null && !string.IsNullOrWhiteSpace(s.OCRAPIKey))
            {
                apiKey = s.OCRAPIKey;
            }

            MistralOcrBE MistralOcrBE = new MistralOcrBE(aiPrompt) { ServiceAddress = s?.OCRAddress };

            // GetOCR throws on failure instead of returning diagnostics, so every overload passes
            // exceptions up to its caller.
            return await MistralOcrBE.GetOCR(file, apiKey);
        }
        #region Helper Methods

        /// <summary>
        /// A blank path throws ArgumentNullException just as a null one does. A file that
        /// disappears after the existence check is reported through the IOException branch, because
        /// FileNotFoundException derives from IOException. Each branch rethrows with the path in
        /// its message.
        /// </summary>
        public byte[] GetFileFromPath(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath), "File path cannot be null or empty.");
            }

            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException($"The file '{filePath}' does not exist.", filePath);
            }

            try
            {
                return File.ReadAllBytes(filePath);
            }
            catch (UnauthorizedAccessException)
            {
                throw new UnauthorizedAccessException($"Access to the file '{filePath}' is denied. Check file permissions.");
            }
            catch (IOException ioEx)
            {
                throw new IOException($"An I/O error occurred while reading the file '{filePath}': {ioEx.Message}", ioEx);
            }
            catch (Exception ex)
            {
                throw new Exception($"An unexpected error occurred while reading the file '{filePath}': {ex.Message}", ex);
            }
        }

        /// <summary>
        /// OCRHelperBE maps each public property of T to a placeholder such as "string|null",
        /// "Decimal|null" or a one-element array for collections. The name of T appears twice in
        /// the prompt so the model knows which .NET type it must match. The verbatim string keeps
        /// its indentation, so every line after the first is sent with leading spaces.
        /// </summary>
        public string BuildAIPrompt<T>() where T : OCRDTOBase
        {
            OCRHelperBE oCRHelperBE = new OCRHelperBE();
            string oCRJson = oCRHelperBE.BuildTypeDefaultJsonWithCollectionsAsArray<T>();

            string aiPrompt = $@"You are a document-understanding agent.

                Input
                - OCR text extracted from a PDF invoice (multi-page possible).
                - A target JSON schema that exactly matches the .NET model type {typeof(T).Name}.

                Your task
                - Infer structured invoice data from the OCR text.
                - Return a single JSON object that:
                  - Is valid JSON.
                  - Uses exactly the same property names, nesting, and array structure as the schema below.
                  - Uses the same value types (string/number/boolean/null/array/object) as indicated by the schema placeholders.

                Output schema (MUST match exactly)
                - The only allowed output is ONE JSON object with this exact structure and properties (no extra fields, no missing fields, no reordering issues that break JSON validity):

                {oCRJson}

                JSON rules
                - Do NOT add, remove, rename, or reorder properties compared to the schema above.
                - All properties in the schema MUST exist in the output JSON.
                - Use null only where the schema allows null (e.g. ""string|null"", ""number|null"").
                - Arrays must always be arrays, even if there is only one element or no elements.
                - The root of the response MUST be this single JSON object, not wrapped in a list.

                Value rules
                - Normalize dates to ISO yyyy-MM-dd.
                - Numbers must be numeric JSON values (no currency symbols, no thousands separators, no text).
                - If you cannot reliably determine a value, set it to null (if allowed by the schema) and add a warning to the Diagnostics.Warnings array.

                Invoice-specific extraction rules
                - Header: prefer clearly labeled fields (Invoice No, Inv#, Tax ID, Date, Total, Subtotal, Tax).
                - Line items: if a table exists, extract each row; otherwise, use quantity + price patterns.
                - Set null for any field that cannot be reliably parsed from the OCR text.

                Critical constraints
                - Return ONLY the JSON object described above.
                - No explanations, no comments, no markdown, no extra text before or after the JSON.
                - The output MUST be valid JSON that deserializes directly into the .NET model type {typeof(T).Name}.";

            return aiPrompt;
        }

        #endregion Helper Methods
    }
}
