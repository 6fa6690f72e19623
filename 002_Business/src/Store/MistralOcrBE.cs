using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Business;
using Business.Store;
using Data.VO.Store;
using Newtonsoft.Json;

namespace Business.Store
{
    // ==================== API Response Models ====================

    internal class MistralOcrApiResponse
    {
        [JsonProperty("pages")]
        public List<MistralOcrPage> Pages { get; set; }
    }

    internal class MistralOcrPage
    {
        [JsonProperty("index")]
        public int Index { get; set; }
        [JsonProperty("markdown")]
        public string Markdown { get; set; }
    }

    internal class MistralChatResponse
    {
        [JsonProperty("choices")]
        public List<MistralChatChoice> Choices { get; set; }
    }

    internal class MistralChatChoice
    {
        [JsonProperty("message")]
        public MistralChatMessage Message { get; set; }
    }

    internal class MistralChatMessage
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }

    // ==================== Typed result model ====================

    /// <summary>
    /// Root result object satisfying the strict OCR JSON schema.
    /// </summary>
    public class MistralOcrResult
    {
        [JsonProperty("Header")]
        public OcrHeader Header { get; set; } = new OcrHeader();

        [JsonProperty("Lines")]
        public List<OcrLine> Lines { get; set; } = new List<OcrLine>();

        [JsonProperty("Diagnostics")]
        public OcrDiagnostics Diagnostics { get; set; } = new OcrDiagnostics();
    }

    public class OcrHeader
    {
        [JsonProperty("InvoiceNumber")]
        public string InvoiceNumber { get; set; }

        [JsonProperty("InvoiceDate")]
        public string InvoiceDate { get; set; }

        [JsonProperty("SupplierName")]
        public string SupplierName { get; set; }

        [JsonProperty("SupplierTaxId")]
        public string SupplierTaxId { get; set; }

        [JsonProperty("Currency")]
        public string Currency { get; set; }

        [JsonProperty("Total")]
        public decimal? Total { get; set; }

        [JsonProperty("Subtotal")]
        public decimal? Subtotal { get; set; }

        [JsonProperty("TaxTotal")]
        public decimal? TaxTotal { get; set; }

        [JsonProperty("InvoiceNotes")]
        public string InvoiceNotes { get; set; }
    }

    public class OcrLine
    {
        [JsonProperty("RawLineText")]
        public string RawLineText { get; set; }

        [JsonProperty("Code")]
        public string Code { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        [JsonProperty("Quantity")]
        public decimal? Quantity { get; set; }

        [JsonProperty("UnitPrice")]
        public decimal? UnitPrice { get; set; }

        [JsonProperty("LineTotal")]
        public decimal? LineTotal { get; set; }

        [JsonProperty("LineTax")]
        public decimal? LineTax { get; set; }

        [JsonProperty("Confidence")]
        public double? Confidence { get; set; }
    }

    public class OcrDiagnostics
    {
        [JsonProperty("PageCount")]
        public int PageCount { get; set; }

        [JsonProperty("OcrEngine")]
        public string OcrEngine { get; set; } = "mistral-ocr-latest";

        [JsonProperty("Warnings")]
        public List<string> Warnings { get; set; } = new List<string>();
    }

    // ==================== Business logic ====================

    public class MistralOcrBE
    {
        /// <summary>
        /// One shared client for all calls, so connections are reused; per-request auth goes on
        /// each message, not on the client's default headers.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();
        private const string OcrEndpoint = "https://api.mistral.ai/v1/ocr";
        private const string ChatEndpoint = "https://api.mistral.ai/v1/chat/completions";
        private const string OcrModel = "mistral-ocr-latest";
        private const string ChatModel = "mistral-large-latest";

        /// <summary>
        /// Scores from ComputeMatchScore at or above this value are meant for automatic assignment;
        /// with the weights there it needs an exact code match.
        /// </summary>
        public const double AutoAssignThreshold = 0.85;

        /// <summary>
        /// The property names in this schema must match the JsonProperty names on MistralOcrResult
        /// and its parts, or fields deserialize as null.
        /// </summary>
        private static readonly string ExtractionSystemPrompt = @"You are a document-understanding agent. Input: OCR text extracted from a PDF invoice (multi-page possible).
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
            byte[] pdfBytes = File.ReadAllBytes(pdfPath);

            // Step 1: OCR
            int pageCount = 0;
            string ocrMarkdown;
            // Each step failure returns an empty result whose Diagnostics warning carries the
            // exception message, so callers must check Warnings rather than expect an exception.
            try
            {
                (ocrMarkdown, pageCount) = await GetOcrMarkdown(pdfBytes, apiKey);
            }
            catch (Exception ex)
            {
                // Surface the HTTP error clearly to the caller as a failed result
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = 0,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"OCR step failed: {ex.Message}" }
                    }
                };
            }

            // Step 2: Structured extraction via chat
            string jsonResult;
            try
            {
                jsonResult = await ParseMarkdownToJson(ocrMarkdown, pageCount, apiKey);
            }
            catch (Exception ex)
            {
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = pageCount,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"JSON extraction step failed: {ex.Message}" }
                    }
                };
            }

            // Step 3: Deserialize into typed model
            try
            {
                // The model output is untrusted text; null or missing sections are replaced so
                // callers can read Header, Lines and Diagnostics without null checks.
                var result = JsonConvert.DeserializeObject<MistralOcrResult>(jsonResult);
                if (result == null)
                {
                    result = new MistralOcrResult();
                }
                if (result.Header == null)
                    result.Header = new OcrHeader();
                if (result.Lines == null)
                    result.Lines = new List<OcrLine>();
                // When the model omits Diagnostics, the page count comes from the OCR step; when
                // it supplies them, its own PageCount and OcrEngine values are kept.
                if (result.Diagnostics == null)
                    result.Diagnostics = new OcrDiagnostics { PageCount = pageCount, OcrEngine = OcrModel, Warnings = new List<string>() };

                return result;
            }
            catch (Exception ex)
            {
                // The raw model reply is kept in the warnings so a malformed response can be
                // inspected.
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = pageCount,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"JSON parse error: {ex.Message}", $"Raw response: {jsonResult}" }
                    }
                };
            }
        }

        /// <summary>
        /// Calls the Mistral OCR API (<c>mistral-ocr-latest</c>) and merges all page markdown.
        /// Returns <c>(ocrMarkdown, pageCount)</c>.
        /// </summary>
        private async Task<(string ocrMarkdown, int pageCount)> GetOcrMarkdown(byte[] pdfBytes, string apiKey)
        {
            // The whole PDF is sent inline as a base64 data URL, so the request size grows by
            // about a third over the file size.
            string base64Pdf = Convert.ToBase64String(pdfBytes);

            var requestBody = new
            {
                model = OcrModel,
                document = new
                {
                    type = "document_url",
                    document_url = $"data:application/pdf;base64,{base64Pdf}"
                }
            };

            var request = new HttpRequestMessage(HttpMethod.Post, OcrEndpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            request.Content = new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json");

            var response = await _httpClient.SendAsync(request);
            // Non-success status throws here; OcrInvoice turns that into a warning-only result
            // instead of propagating it.
            response.EnsureSuccessStatusCode();

            string responseBody = await response.Content.ReadAsStringAsync();
            var apiResponse = JsonConvert.DeserializeObject<MistralOcrApiResponse>(responseBody);

            var combined = new StringBuilder();
            // A null or page-less response yields empty markdown and a page count of 0, which
            // still goes on to the chat step.
            int pageCount = apiResponse?.Pages?.Count ?? 0;

            if (apiResponse?.Pages != null)
            {
                foreach (var page in apiResponse.Pages)
                {
                    // Page indexes from the API are zero-based, so headers are shown one-based to
                    // match the "PageCount hint" sent to the chat model.
                    combined.AppendLine($"--- Page {page.Index + 1} ---");
                    combined.AppendLine(page.Markdown);
                }
            }

            return (combined.ToString(), pageCount);
        }

        /// <summary>
        /// Calls the Mistral Chat Completions API (<c>mistral-large-latest</c>) with
        /// <c>response_format = json_object</c> to extract structured fields from OCR markdown.
        /// </summary>
        private async Task<string> ParseMarkdownToJson(string ocrMarkdown, int pageCount, string apiKey)
        {
            var requestObject = new
            {
                model = ChatModel,
                messages = new[]
                {
                    new { role = "system", content = ExtractionSystemPrompt },
                    new { role = "user", content = $"PageCount hint: {pageCount}\n\n{ocrMarkdown}" }
                },
                response_format = new { type = "json_object" }
            };

            var request = new HttpRequestMessage(HttpMethod.Post, ChatEndpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            request.Content = new StringContent(JsonConvert.SerializeObject(requestObject), Encoding.UTF8, "application/json");

            var response = await _httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();

            string responseBody = await response.Content.ReadAsStringAsync();
            var chatResponse = JsonConvert.DeserializeObject<MistralChatResponse>(responseBody);
            // An empty choices list makes the [0] index throw rather than yield null; the caller
            // catches that as an extraction failure. A missing message falls back to an empty JSON
            // object.
            return chatResponse?.Choices?[0]?.Message?.Content ?? "{}";
        }

        /// <summary>
        /// Computes a combined match score between a parsed OCR line and a catalog item.
        /// Weighted: exact code 0.6, token similarity 0.3, price proximity 0.07, quantity 0.03.
        /// </summary>
        public static double ComputeMatchScore(
            bool exactCodeMatch,
            string parsedDescription,
            string catalogName,
            decimal? parsedPrice,
            decimal catalogPrice,
            decimal? parsedQuantity)
        {
            double codeScore = exactCodeMatch ? 1.0 : 0.0;

            double tokenSimilarity = ComputeTokenSimilarity(parsedDescription ?? "", catalogName ?? "");

            double priceScore = 0.0;
            if (parsedPrice.HasValue && parsedPrice.Value > 0 && catalogPrice > 0)
            {
                // Relative price gap against the larger price, capped at 1. Example: parsed 90 vs
                // catalogue 100 gives ratio 0.1 and priceScore 0.9; a zero or missing price scores
                // 0.
                double ratio = (double)Math.Abs(parsedPrice.Value - catalogPrice) / (double)Math.Max(parsedPrice.Value, catalogPrice);
                priceScore = 1.0 - Math.Min(ratio, 1.0);
            }

            // Only the presence of a quantity counts, never its value, so this term adds at most
            // 0.015.
            double quantityScore = parsedQuantity.HasValue ? 0.5 : 0.0;

            // Maximum total is 0.6 + 0.3 + 0.07 + 0.015 = 0.985. Without an exact code match the
            // ceiling is 0.385, below AutoAssignThreshold, so only code matches can reach it.
            return (0.6 * codeScore) + (0.3 * tokenSimilarity) + (0.07 * priceScore) + (0.03 * quantityScore);
        }

        private static double ComputeTokenSimilarity(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a) || string.IsNullOrWhiteSpace(b))
                return 0.0;

            var tokensA = new HashSet<string>(a.ToLowerInvariant().Split(new[] { ' ', '\t', ',', '-' }, StringSplitOptions.RemoveEmptyEntries));
            var tokensB = new HashSet<string>(b.ToLowerInvariant().Split(new[] { ' ', '\t', ',', '-' }, StringSplitOptions.RemoveEmptyEntries));

            if (tokensA.Count == 0 || tokensB.Count == 0)
                return 0.0;

            int intersection = 0;
            foreach (var t in tokensA)
                if (tokensB.Contains(t)) intersection++;

            return (double)intersection / Math.Max(tokensA.Count, tokensB.Count);
        }
    }
}
