/*
 * Models the JSON that GetInvoiceStatusAsync deserializes for an invoice status query. The
 * top-level response carries Success and Data, and Data holds a header with totals, customer,
 * payment and delivery fields, plus lists of lines and attachments. The header reports a numeric
 * Status with description text, and two further nullable status groups, C3 and C5, each with a
 * code, description and message.
 */
using System;
using System.Collections.Generic;
using Business.UAETax.Interfaces;

namespace Business.UAETax.MimeRia.Models
{
    /// <summary>
    /// When the provider catches an exception, it builds this with Success false and Data null.
    /// After deserialization, Success is whatever the JSON holds, or false when the key is absent.
    /// </summary>
    public class UAEP1_InvoiceStatusResponse : IUAEInvoiceStatusResponse
    {
        public bool Success { get; set; }
        public InvoiceData Data { get; set; }
       
    }
    public class InvoiceData
    {
        public InvoiceHeader Header { get; set; }
        public List<StatusInvoiceLine> Lines { get; set; }
        public List<StatusInvoiceAttachment> Attachments { get; set; }
    }

    public class InvoiceHeader
    {
        public string Id { get; set; }
        public string InvoiceNo { get; set; }
        public DateTime DocumentDate { get; set; }
        public DateTime PaymentDueDate { get; set; }

        /// <summary>
        /// Numeric code; StatusDesc carries its text.
        /// </summary>
        public int Status { get; set; }
        public string StatusDesc { get; set; }

        public bool IntegratedFromERP { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value stays null instead of becoming 0.
        /// </summary>
        public int? C3Status { get; set; }
        public string C3StatusDesc { get; set; }
        public string C3StatusMsg { get; set; }

        public int? C5Status { get; set; }
        public string C5StatusDesc { get; set; }
        public string C5StatusMsg { get; set; }

        public string CustomerName { get; set; }
        public string CustomerTRN { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerAddress2 { get; set; }
        public string CustomerReference { get; set; }

        public string DeliveryAddress1 { get; set; }
        public string DeliveryAddress2 { get; set; }
        public string DeliveryCity { get; set; }
        public string DeliveryPostCode { get; set; }

        public string PaymentAccountNo { get; set; }
        public string PaymentAccountName { get; set; }
        public string PaymentTerms { get; set; }
        public string PaymentReference { get; set; }

        public decimal TotalExclVAT { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalInclTax { get; set; }
        public decimal VatRate { get; set; }
        public decimal DocumentDiscount { get; set; }
        public decimal CurrencyExchangeRate { get; set; }

        public string OriginalReferenceNumber { get; set; }
        public DateTime? OriginalReferenceIssueDate { get; set; }

        public string InvoiceNote { get; set; }
        /// <summary>
        /// These DateTime fields are non-nullable, so an absent value leaves DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

    public class StatusInvoiceLine
    {
        public string Id { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// An integer here, while the outgoing InvoiceLine sends ItemType as a string such as
        /// "Goods".
        /// </summary>
        public int ItemType { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Quantity { get; set; }
        public decimal VatRate { get; set; }
        public decimal LineDiscount { get; set; }
        public decimal NetAmount { get; set; }
        public decimal AmountExclVAT { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    public class StatusInvoiceAttachment
    {
        public string Id { get; set; }
        public string FileName { get; set; }
        public string ContentType { get; set; }
    }
}
