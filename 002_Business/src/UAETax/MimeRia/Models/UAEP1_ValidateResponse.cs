/*
 * Plain data holders for UAE tax invoice validation: one carries the outcome (an error text, a
 * pass flag, error messages and the XML) and one the invoice fields to be checked.
 */
using Business.UAETax.Interfaces;
using System;
using System.Collections.Generic;

namespace Business.UAETax.MimeRia.Models {
    internal class UAEP1_ValidateResponse : IUAEValidateResponse {
        public string Error { get; set; }
        public bool Validated { get; set; }
        public List<string> ValidationErrors { get; set; }
        public string Xml { get; set; }
    }

	class UAEValidationRequest
	{
        public string InvoiceId { get; set; }
        public string TaxpayerId { get; set; }
        public string BuyerTaxId { get; set; }
        public DateTime IssueDate { get; set; }
        public decimal TotalAmount { get; set; }
        public string Currency { get; set; }
    }
}
