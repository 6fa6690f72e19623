using System.Security.Cryptography;

namespace Zatca.Entity
{
    /// <summary>
    /// The e-invoice as ZATCAInvoiceMap fills it from a stored invoice and its company, and
    /// GeneralCreateXmlAndSend hands it to the authority's SDK.
    /// </summary>
    public class InvoiceTemplate
    {
        public string Code { get; set; }
        /// <summary>Simplified tax invoice (reported, not cleared).</summary>
        public string InvoiceType { get; set; } = "0200000";
        /// <summary>388 tax invoice; 381 credit note.</summary>
        public int TransactionType { get; set; } = 388;
        /// <summary>The chain start: the hash of "0", for a company's first invoice.</summary>
        public string LastInvoicePIH { get; set; } = Convert.ToBase64String(SHA256.HashData("0"u8));
        public string Icv { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string CertificateContent { get; set; }
        public string PrivateKey { get; set; }
        public string ZatcaLink { get; set; }
        public string binarySecurityToken { get; set; }
        public string secret { get; set; }
        public string EInvoicePath { get; set; }
        public decimal InvoiceTaxTotal { get; set; }
        public decimal InvoiceTotalNet { get; set; }
        public string CustomerCode { get; set; }
        public string CustomerIdNumber { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerBuildingNo { get; set; }
        public string CustomerCity { get; set; }
        public string CustomerVAT_Id { get; set; }
        public string custName { get; set; }
        public string CustomerPostalCode { get; set; }
        public string SupplierAddress { get; set; }
        public string SupplierBuildingNo { get; set; }
        public string SupplierCity { get; set; }
        public string SupplierName { get; set; }
        public string SupplierPostalCode { get; set; }
        public string SupplierVat_no { get; set; }
        public List<InvoiceD> customClassList { get; set; }
    }
}
