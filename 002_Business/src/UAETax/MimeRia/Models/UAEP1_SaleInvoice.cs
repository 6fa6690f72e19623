/*
 * Defines the JSON body posted for sale-invoice validation and submission, together with two
 * converters for dates and prices. BuildSaleInvoiceRequest fills UAEP1_SaleInvoice and its
 * InvoiceLine list. The DataAnnotations [Required] markers are not enforced by System.Text.Json,
 * so they matter only where something runs validation. Properties without JsonPropertyName are
 * named by whatever policy the serializer options set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Business.UAETax.MimeRia.Models
{
    internal class UAEP1_SaleInvoice
    {
        [JsonPropertyName("invoiceNo")]
        [Required]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// The builder also sets "380" explicitly, so this default matters only for instances built
        /// elsewhere.
        /// </summary>
        [JsonPropertyName("documentType")]
        [Required]
        public string DocumentType { get; set; } = "380";


        [JsonPropertyName("transactionType")]
        [Required]
        public string TransactionType { get; set; } = "00000000";


        /// <summary>
        /// The converter writes month, day and four-digit year separated by slashes in the
        /// invariant culture, and reading any other text throws.
        /// </summary>
        [JsonPropertyName("documentDate")]
        [JsonConverter(typeof(CustomDateFormatConverter))]
        [Required]
        public DateTime DocumentDate { get; set; }

        /// <summary>
        /// These strings are formatted by the builder, and there is no converter for them.
        /// </summary>
        public string InvoiceStartDate { get; set; }
        public string InvoiceEndDate { get; set; }

        /// <summary>
        /// Computed from PaymentTypeEnum's integer value as text, so a member with value 2 is sent
        /// as "2". It has no setter, so it is serialized but never read back.
        /// </summary>
        [JsonPropertyName("paymentType")]
        [Required]
        public string PaymentType => ((int)PaymentTypeEnum).ToString();

        /// <summary>
        /// Ignored so that only the numeric string form is sent.
        /// </summary>
        [JsonIgnore]
        public PaymentTypes PaymentTypeEnum { get; set; }

        [JsonPropertyName("paymentDueDate")]
        [Required]
        public string PaymentDueDate { get; set; }

        [JsonPropertyName("currency")]
        [Required]
        public string Currency { get; set; }

        [JsonPropertyName("currencyExchangeRate")]
        [Required]
        public decimal CurrencyExchangeRate { get; set; }

        [JsonPropertyName("customerName")]
        public string CustomerName { get; set; }

        [JsonPropertyName("customerCountry")]
        public string CustomerCountry { get; set; }

        [JsonPropertyName("customerCity")]
        public string CustomerCity { get; set; }

        [JsonPropertyName("customerTRN")]
        public string CustomerTRN { get; set; }

        [JsonPropertyName("taxScheme")]
        public string TaxScheme { get; set; } = "VAT";

        [JsonPropertyName("registrationNo")]
        [Required]
        public string RegistrationNo { get; set; }

        [JsonPropertyName("registrationType")]
        [Required]
        public RegistrationType RegistrationType { get; set; }

        [JsonPropertyName("electronicId")]
        public string ElectronicId { get; set; }

        [JsonPropertyName("customerState")]
        public string CustomerState { get; set; }

        [JsonPropertyName("customerAddress")]
        public string CustomerAddress { get; set; }

        [JsonPropertyName("invoiceNote")]
        public string InvoiceNote { get; set; }


        /// <summary>
        /// Holds only items with a non-null Item; see BuildSaleInvoiceRequest.
        /// </summary>
        [JsonPropertyName("invoiceLines")]
        public IList<InvoiceLine> InvoiceLines { get; set; }

        /// <summary>
        /// The builder sets none of these delivery fields, so they stay null unless something else
        /// fills them.
        /// </summary>
        public string DeliveryAddress1 { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryState { get; set; }
        public string DeliveryCountry { get; set; }
        public string DeliveryPostCode { get; set; }
        public string DeliveryCity { get; set; }

        [JsonPropertyName("paymentAccountNo")]
        public string PaymentAccountNo { get; set; }

        [JsonPropertyName("paymentAccountName")]
        public string PaymentAccountName { get; set; }

        [JsonPropertyName("paymentServiceProvider")]
        public string PaymentServiceProvider { get; set; }

        [JsonPropertyName("paymentCardNo")]
        public string PaymentCardNo { get; set; }

        public string ReasonForReturn { get; set; }
        public string OriginalReferenceNumber { get; set; }
        public string OriginalReferenceIssueDate { get; set; }
        public IList<InvoiceAttachment> Attachments { get; set; }
    }


    public class InvoiceLine
    {
        [JsonPropertyName("itemName")]
        public string ItemName { get; set; }

        [JsonPropertyName("itemType")]
        public string ItemType { get; set; }

        [JsonPropertyName("vatCategory")]
        public string VatCategory { get; set; }
        public string VatExemptCode { get; set; }
        public string TypeOfGoodsOrServices { get; set; }

        /// <summary>
        /// Written with exactly two decimals: 12.5 becomes 12.50, 3 becomes 3.00, and 12.347
        /// becomes 12.35.
        /// </summary>
        [JsonPropertyName("unitPrice")]
        [JsonConverter(typeof(TwoDecimalPlacesConverter))]
        public decimal UnitPrice { get; set; }

        [JsonPropertyName("unitOfMeasure")]
        public string UnitOfMeasure { get; set; }

        /// <summary>
        /// No converter, so the decimal keeps its own scale; 2.500m is written as 2.500.
        /// </summary>
        [JsonPropertyName("quantity")]
        public decimal Quantity { get; set; }
        /// <summary>
        /// Nullable, and the builder fills it from the item's DiscountedMoney.
        /// </summary>
        public decimal? LineDiscount { get; set; }

        public string ItemClassificationIdentifier { get; set; }

    }

    /// <summary>
    /// Base64 carries the file content encoded as text.
    /// </summary>
    internal class InvoiceAttachment
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Base64 { get; set; }
    }

    // Helper converters in same namespace

    internal class CustomDateFormatConverter : JsonConverter<DateTime>
    {
        private const string DateFormat = "MM/dd/yyyy";
        public override DateTime Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Only exact two-digit month, two-digit day and four-digit year are accepted. A JSON
            // null gives a null string, which also fails and throws.
            if (DateTime.TryParseExact(reader.GetString(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
                return result;
            throw new JsonException("Invalid date format. Expected 'MM/dd/yyyy'.");
        }
        public override void Write(System.Text.Json.Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value.ToString(DateFormat, CultureInfo.InvariantCulture));
        }
    }

    internal sealed class TwoDecimalPlacesConverter : JsonConverter<decimal>
    {
        /// <summary>
        /// Any JSON number is accepted as is, with no rounding on read.
        /// </summary>
        public override decimal Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => reader.GetDecimal();

        /// <summary>
        /// Writes the formatted text as a raw JSON number rather than a quoted string. Because
        /// skipInputValidation is false, the text is checked as valid JSON before writing.
        /// </summary>
        public override void Write(System.Text.Json.Utf8JsonWriter writer, decimal value, JsonSerializerOptions options)
            => writer.WriteRawValue(value.ToString("0.00", CultureInfo.InvariantCulture), skipInputValidation: false);
    }

}
