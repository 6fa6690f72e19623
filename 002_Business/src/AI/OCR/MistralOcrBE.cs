/*
 * Runs a two-call pipeline against the Mistral HTTP API. First the PDF is base64-encoded and
 * posted to the OCR endpoint, and the per-page markdown that comes back is joined with page
 * markers. That text, plus a page-count hint, is then posted to the chat endpoint with the
 * caller-supplied system prompt and a JSON response format. OcrInvoice runs both calls and
 * deserializes the reply into MistralOcrResult, turning a failure at any stage into an empty
 * result that carries a warning. GetOCR returns the raw reply text instead and rethrows failures
 * with the stage named. Every instance shares one static HttpClient, and both endpoints are
 * rebuilt from ServiceAddress on each access.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Business.AI.OCR
{
    public partial class MistralOcrBE
    {
        #region Fields

        /// <summary>
        /// The address of the OCR service (the AI setting's OCRAddress); without one, the vendor's.
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// The URL is rebuilt on every access, so changing ServiceAddress between requests
        /// redirects later requests. A trailing slash is trimmed so that "host/" and "host" produce
        /// the same path.
        /// </summary>
        private string OcrEndpoint => (string.IsNullOrWhiteSpace(ServiceAddress) ? "https://api.mistral.ai" : ServiceAddress.TrimEnd('/')) + "/v1/ocr";
        private string ChatEndpoint => (string.IsNullOrWhiteSpace(ServiceAddress) ? "https://api.mistral.ai" : ServiceAddress.TrimEnd('/')) + "/v1/chat/completions";
        /// <summary>
        /// The model names are sent in the request bodies, and OcrModel is also written into every
        /// Diagnostics block that OcrInvoice builds itself.
        /// </summary>
        private const string OcrModel = "mistral-ocr-latest";
        private const string ChatModel = "mistral-large-latest";

        /// <summary>
        /// Re-usable HttpClient instance (thread-safe, lives for the application lifetime).
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Sent unchanged as the system message of the chat request; it is set only by the
        /// constructor.
        /// </summary>
        private readonly string ExtractionSystemPrompt;

        /// <summary>
        /// Confidence threshold above which a line is automatically assigned (no user prompt needed).
        /// </summary>
        public const double AutoAssignThreshold = 0.85;

        #endregion Fields

        #region Constructors

        public MistralOcrBE(string aiPrompt)
        {
            ExtractionSystemPrompt = aiPrompt;
        }

        #endregion Constructors

        #region Functions

        /// <summary>
        /// Sends the invoice PDF to the Mistral OCR API and returns structured data.
        /// </summary>
        /// <param name="file">Raw PDF bytes.</param>
        /// <param name="apiKey">Mistral API key.</param>
        public async Task<MistralOcrResult> OcrInvoice(byte[] file, string apiKey)
        {
            // These argument checks throw before any network call. Later failures are not thrown
            // but reported through Diagnostics.Warnings.
            if (string.IsNullOrWhiteSpace(apiKey))
                throw new ArgumentException("Mistral API key must not be empty.", nameof(apiKey));

            if (file == null || file.Length == 0)
                throw new ArgumentException("PDF file must not be empty.", nameof(file));

            // Starts at 0 so that the failure result of the OCR step reports no pages.
            int pageCount = 0;
            string ocrOutputJson;
            string stringResult;
            // ── Step 1: OCR (convert file to markdown) ────────────────────────
            try
            {
                (string markdown, int pages) = await GetOcrMarkdown(file, apiKey);
                ocrOutputJson = markdown;
                pageCount = pages;
            }
            catch (Exception ocrEx)
            {
                // An OCR failure (a non-success status, a network error or a deserialization
                // error) ends the run here with PageCount 0 and a single warning, and the chat
                // step is never attempted.
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = 0,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"OCR step failed: {ocrEx.Message}" }
                    }
                };
            }

            // ── Step 2: Extract structured data (convert markdown to JSON) ────
            try
            {
                // The reply is the model's message text, or "{}" when the response carries no
                // content.
                stringResult = await ParseMarkdownToJson(ocrOutputJson, pageCount, apiKey);
            }
            catch (Exception dsEx)
            {
                // PageCount keeps the OCR count here, because step 1 succeeded.
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = pageCount,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"JSON extraction step failed: {dsEx.Message}" }
                    }
                };
            }

            // ── Step 3: Parse JSON into MistralOcrResult ──────────────────────
            try
            {
                // Reply properties must use the JsonProperty names of MistralOcrResult. Under
                // Newtonsoft's default settings, properties with no matching member are ignored.
                MistralOcrResult result = JsonConvert.DeserializeObject<MistralOcrResult>(stringResult);

                // A reply of JSON null deserializes to null, and an explicit null overrides a
                // member's initializer, so each member is refilled; no return path of this method
                // yields a null Header, Lines or Diagnostics. A reply of "{}" keeps the
                // initializer's Diagnostics with PageCount 0, so the pageCount fallback below
                // applies only when Diagnostics is explicitly null.
                if (result == null)
                    result = new MistralOcrResult();
                if (result.Header == null)
                    result.Header = new OcrHeader();
                if (result.Lines == null)
                    result.Lines = new List<OcrLine>();
                if (result.Diagnostics == null)
                    result.Diagnostics = new OcrDiagnostics { PageCount = pageCount, OcrEngine = OcrModel, Warnings = new List<string>() };

                return result;
            }
            catch (Exception parseEx)
            {
                // Malformed JSON or mismatched value types end up here. The raw reply is kept as a
                // second warning so it can be inspected.
                return new MistralOcrResult
                {
                    Header = new OcrHeader(),
                    Lines = new List<OcrLine>(),
                    Diagnostics = new OcrDiagnostics
                    {
                        PageCount = pageCount,
                        OcrEngine = OcrModel,
                        Warnings = new List<string> { $"JSON parse error: {parseEx.Message}", $"Raw response: {stringResult}" }
                    }
                };
            }
        }

        /// <summary>
        /// Makes the same two calls as OcrInvoice but returns the chat reply unparsed, so callers
        /// can deserialize it into their own type. Failures are rethrown as plain Exception with
        /// the stage prefixed, and only the original exception's message is kept.
        /// </summary>
        public async Task<string> GetOCR(byte[] file, string apiKey)
        {
            if (string.IsNullOrWhiteSpace(apiKey))
                throw new ArgumentException("Mistral API key must not be empty.", nameof(apiKey));

            if (file == null || file.Length == 0)
                throw new ArgumentException("PDF file must not be empty.", nameof(file));

            int pageCount = 0;
            string markdown;

            // ── Step 1: OCR (convert file to markdown) ────────────────────────
            try
            {
                (markdown, pageCount) = await GetOcrMarkdown(file, apiKey);
            }
            catch (Exception ocrEx)
            {
                throw new Exception($"OCR step failed: {ocrEx.Message}");
            }

            // ── Step 2: Extract (convert markdown to JSON) ────
            try
            {
                return await ParseMarkdownToJson(markdown, pageCount, apiKey);
            }
            catch (Exception dsEx)
            {
                throw new Exception($"JSON extraction step failed: {dsEx.Message}");
            }
        }

        #region Step 1 – OCR via mistral-ocr-latest

        /// <summary>
        /// The whole PDF is embedded as a base64 data URL, which grows it by four thirds: for
        /// example, a 3,000,000-byte file becomes a 4,000,000-character string inside the JSON
        /// body.
        /// </summary>
        private async Task<(string markdown, int pageCount)> GetOcrMarkdown(byte[] file, string apiKey)
        {
            string base64Pdf = Convert.ToBase64String(file);

            var body = new
            {
                model = OcrModel,
                document = new
                {
                    type = "document_url",
                    document_url = $"data:application/pdf;base64,{base64Pdf}"
                }
            };

            using var request = new HttpRequestMessage(HttpMethod.Post, OcrEndpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");


            HttpResponseMessage response = await _httpClient.SendAsync(request);

            // A non-success status throws HttpRequestException, which both public callers catch as
            // an OCR-step failure.
            response.EnsureSuccessStatusCode();

            string responseJson = await response.Content.ReadAsStringAsync();

            MistralOcrApiResponse ocrApiResponse = JsonConvert.DeserializeObject<MistralOcrApiResponse>(responseJson);

            var sb = new StringBuilder();
            // A missing pages array gives empty markdown and a pageCount of 0; neither is treated
            // as an error.
            int pageCount = ocrApiResponse?.Pages?.Count ?? 0;

            if (ocrApiResponse?.Pages != null)
            {
                foreach (var page in ocrApiResponse.Pages)
                {
                    // The marker adds one to Index, so index 0 prints as "--- Page 1 ---". Pages
                    // are appended in the order the API returns them.
                    sb.AppendLine($"--- Page {page.Index + 1} ---");
                    sb.AppendLine(page.Markdown);
                }
            }

            return (sb.ToString(), pageCount);
        }

        #endregion Step 1 – OCR

        #region Step 2 – Data extraction via mistral-large-latest

        /// <summary>
        /// The page count travels as a text prefix in the user message. Setting response_format to
        /// json_object asks the endpoint for a reply that is a single JSON object.
        /// </summary>
        private async Task<string> ParseMarkdownToJson(string ocrMarkdown, int pageCount, string apiKey)
        {
            var requestBody = new
            {
                model = ChatModel,
                messages = new[]
                {
                    new { role = "system", content = ExtractionSystemPrompt },
                    new { role = "user",   content = $"PageCount hint: {pageCount}\n\n{ocrMarkdown}" }
                },
                response_format = new { type = "json_object" }
            };

            using var request = new HttpRequestMessage(HttpMethod.Post, ChatEndpoint);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            request.Content = new StringContent(JsonConvert.SerializeObject(requestBody), Encoding.UTF8, "application/json");

            HttpResponseMessage response = await _httpClient.SendAsync(request);

            response.EnsureSuccessStatusCode();

            string responseJson = await response.Content.ReadAsStringAsync();

            var apiResponse = JsonConvert.DeserializeObject<MistralChatResponse>(responseJson);

            // A null Choices, Message or Content falls back to "{}". An empty Choices list instead
            // throws at index 0, and the caller reports that as an extraction failure.
            return apiResponse?.Choices?[0]?.Message?.Content ?? "{}";
        }

        #endregion Step 2 – Data extraction

        #region Matching helpers

        /// <summary>
        /// Computes a 0–1 confidence score that a parsed line matches a catalog item.
        /// Weights: 60% exact code match, 30% token similarity, 7% price proximity, 3% quantity presence.
        /// </summary>
        public static double ComputeMatchScore(
            bool exactCodeMatch, // +0.60
            string parsedDescription,
            string catalogName,
            decimal? parsedPrice,
            decimal catalogPrice,
            decimal? parsedQuantity)
        {
            // Exact code match: 60%
            double codeExact = exactCodeMatch ? 1.0 : 0.0;

            // Token similarity (normalized): 30%
            double nameSimilarity = ComputeTokenSimilarity(parsedDescription ?? "", catalogName ?? "");

            // Price proximity: 7%
            double priceScore = 0.0;
            // The price score is measured relative to the larger price and clamped at 0. A missing
            // or non-positive price on either side scores 0 rather than failing. For example, 8
            // against 10 gives a difference of 2 over a maximum of 10, which is 0.2, so the score
            // is 0.8.
            if (parsedPrice.HasValue && parsedPrice.Value > 0 && catalogPrice > 0)
            {
                double diff = (double)Math.Abs(parsedPrice.Value - catalogPrice);
                double maxPrice = (double)Math.Max(parsedPrice.Value, catalogPrice);
                priceScore = 1.0 - Math.Min(diff / maxPrice, 1.0);
            }

            // Quantity sanity: 3% — always scores 0.5 when quantity is present (invoice lines always have one)
            double quantityScore = parsedQuantity.HasValue ? 0.5 : 0.0;

            // Worked example: the code matches, 2 of 3 tokens are shared (0.667), the price is 9
            // against 10 (0.9) and a quantity is present. That gives 0.6 + 0.2 + 0.063 + 0.015 =
            // 0.878, just above AutoAssignThreshold at 0.85. Without a code match the score can
            // reach at most 0.385, and with one it tops out at 0.985.
            return 0.6 * codeExact + 0.3 * nameSimilarity + 0.07 * priceScore + 0.03 * quantityScore;
        }

        /// <summary>
        /// Simple word-overlap similarity ratio (0–1) between two normalized strings.
        /// </summary>
        private static double ComputeTokenSimilarity(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a) || string.IsNullOrWhiteSpace(b))
                return 0.0;

            // Strings are lower-cased and split on space, tab, comma and hyphen, and the sets
            // collapse repeated words. For example, "Red steel bolt" against "steel bolt, M8"
            // shares 2 tokens; divided by the larger set size of 3, that gives 0.667.
            var tokensA = new HashSet<string>(a.ToLowerInvariant().Split(new[] { ' ', '\t', ',', '-' }, StringSplitOptions.RemoveEmptyEntries));
            var tokensB = new HashSet<string>(b.ToLowerInvariant().Split(new[] { ' ', '\t', ',', '-' }, StringSplitOptions.RemoveEmptyEntries));

            // A string made only of separators, such as "--,", passes the blank check but yields
            // no tokens; this guard keeps the division below from being by zero.
            if (tokensA.Count == 0 || tokensB.Count == 0)
                return 0.0;

            int common = 0;
            foreach (var t in tokensA)
                if (tokensB.Contains(t)) common++;

            return (double)common / Math.Max(tokensA.Count, tokensB.Count);
        }

        #endregion Matching helpers

        #endregion Functions
    }
}
