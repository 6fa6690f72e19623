/*
 * Models the reply to a sale-invoice submission. It has a header carrying the created document's
 * Guid, plus tallies and details for lines and for attachments. SubmitSaleInvoice either
 * deserializes into UAEP1_SaleInvoiceResponce or builds one with Success false and the exception
 * message.
 */
using System;
using System.Collections.Generic;

namespace Business.UAETax.MimeRia.Models
{
    using Business.UAETax.Interfaces;
    using System;
    using System.Collections.Generic;
    internal class UAEP1_SaleInvoiceResponce : IUAESaleInvoiceResponce
    {
        /// <summary>
        /// Reads through to Header.Id and gives Guid.Empty when Header is null. The empty setter
        /// discards any value, so a top-level "id" in the JSON has no effect.
        /// </summary>
        public Guid Id { get => Header?.Id ?? Guid.Empty; set { } }
        public bool Success { get; set; }
        public string Message { get; set; }
        public Header Header { get; set; }
        public Attachments Attachments { get; set; }
        public Lines Lines { get; set; }
    }
    public class Header
    {
        public Guid Id { get; set; }
        public bool Success { get; set; }
    }

    public class Attachments
    {
        /// <summary>
        /// Counts reported by the service for the submitted attachments, with Details as free text.
        /// </summary>
        public int Total { get; set; }
        public int Successful { get; set; }
        public int Failed { get; set; }
        public List<string> Details { get; set; }
    }

    public class Lines
    {
        /// <summary>
        /// Counts reported for the submitted lines. Details gives one entry per line, keyed by
        /// LineSequence.
        /// </summary>
        public int Total { get; set; }
        public int Successful { get; set; }
        public int Failed { get; set; }
        public List<LineDetail> Details { get; set; }
    }

    public class LineDetail
    {
        public bool Success { get; set; }
        /// <summary>
        /// Position of the line in the submitted list, so each outcome can be matched to its
        /// InvoiceLine.
        /// </summary>
        public int LineSequence { get; set; }
        public Guid Id { get; set; }
        public LineData Data { get; set; }
    }

    public class LineData
    {
        public string ItemName { get; set; }
        public string ItemType { get; set; }
        public string VatCategory { get; set; }
        public string VatExemptCode { get; set; }
        public string TypeOfGoodsOrServices { get; set; }
        public decimal UnitPrice { get; set; }
        public string UnitOfMeasure { get; set; }
        public decimal Quantity { get; set; }
        public decimal LineDiscount { get; set; }
        public string ItemClassificationIdentifier { get; set; }
        public decimal VatRate { get; set; }
        public decimal TotalNetAmount { get; set; }
        public decimal AmountExclVAT { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal NetAmount { get; set; }
        public decimal LineDiscountDuplicate { get; set; }
    }
}
