/*
 * Newtonsoft-mapped data classes. The internal wrappers read only the fields MistralOcrBE uses
 * from the OCR and chat API responses. The public result types describe the invoice JSON that the
 * chat model is asked to return, and they use PascalCase property names that the reply must match.
 * The result types initialize their nested objects and lists, so a reply that omits them still
 * yields non-null members.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Business.AI.OCR
{
    #region Private response wrappers (internal use only)

    internal class MistralOcrApiResponse
    {
        [JsonProperty("pages")]
        public List<MistralOcrPage> Pages { get; set; }
    }

    /// <summary>
    /// Index is used only to number the page markers. Markdown is appended unchanged, and a null
    /// Markdown adds just an empty line.
    /// </summary>
    internal class MistralOcrPage
    {
        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("markdown")]
        public string Markdown { get; set; }
    }

    /// <summary>
    /// Only the message content of the first choice is ever read.
    /// </summary>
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

    #endregion Private response wrappers

    #region Public result types

    /// <summary>
    /// Top-level result returned by <see cref="MistralOcrBE.OcrInvoice"/>.
    /// </summary>
    public class MistralOcrResult
    {
        /// <summary>
        /// An initializer is replaced whenever the JSON supplies the property, and that includes an
        /// explicit null, which is why OcrInvoice checks each member again.
        /// </summary>
        [JsonProperty("Header")]
        public OcrHeader Header { get; set; } = new OcrHeader();

        [JsonProperty("Lines")]
        public List<OcrLine> Lines { get; set; } = new List<OcrLine>();

        [JsonProperty("Diagnostics")]
        public OcrDiagnostics Diagnostics { get; set; } = new OcrDiagnostics();
    }

    /// <summary>
    /// Invoice-level fields extracted from the document header.
    /// </summary>
    public class OcrHeader
    {
        [JsonProperty("InvoiceNumber")]
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Kept as text, so the date format is whatever the reply contains.
        /// </summary>
        [JsonProperty("InvoiceDate")]
        public string InvoiceDate { get; set; }

        [JsonProperty("SupplierName")]
        public string SupplierName { get; set; }

        [JsonProperty("SupplierTaxId")]
        public string SupplierTaxId { get; set; }

        [JsonProperty("Currency")]
        public string Currency { get; set; }

        /// <summary>
        /// The amounts are nullable so that unreadable values can come back as JSON null. A string
        /// that cannot be converted to a number makes deserialization fail.
        /// </summary>
        [JsonProperty("Total")]
        public decimal? Total { get; set; }

        [JsonProperty("Subtotal")]
        public decimal? Subtotal { get; set; }

        [JsonProperty("TaxTotal")]
        public decimal? TaxTotal { get; set; }

        [JsonProperty("InvoiceNotes")]
        public string InvoiceNotes { get; set; }
    }

    /// <summary>
    /// A single invoice line item extracted from the document.
    /// </summary>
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

    /// <summary>
    /// Diagnostic metadata about the OCR run.
    /// </summary>
    public class OcrDiagnostics
    {
        [JsonProperty("PageCount")]
        public int PageCount { get; set; }

        /// <summary>
        /// This default is the engine name whenever a Diagnostics object is created by its
        /// initializer, for example when the reply has no Diagnostics property.
        /// </summary>
        [JsonProperty("OcrEngine")]
        public string OcrEngine { get; set; } = "mistral-ocr-latest";

        [JsonProperty("Warnings")]
        public List<string> Warnings { get; set; } = new List<string>();
    }

    #endregion Public result types
}
