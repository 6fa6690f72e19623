// Stand-in for the Saudi tax authority's e-invoice SDK: signs the invoice and submits it to the
// authority's server at the address the caller gives (the company's ZatcaLink setting).
using System.Globalization;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using Zatca.EInvoice.SDK.Contracts;
using Zatca.EInvoice.SDK.Contracts.Models;
using static Zatca.Core.Ubl;

namespace Zatca.EInvoice.SDK;

public static class SaudiElectronicBillController
{
    static readonly HttpClient Http = new();

    // Pih is this invoice's hash, which the next invoice chains onto.
    public static ComplianceResult calldeveloperportalcompliance(MainBillObject bill)
    {
        var invoice = bill.ToXml();
        var hash = Hash(invoice);
        string hashText = Convert.ToBase64String(hash), signature = null;
        byte[] publicKey = null;
        if (!string.IsNullOrEmpty(bill.PrivateKeyContent))
            signature = Convert.ToBase64String(Sign(hash, bill.PrivateKeyContent));
        if (!string.IsNullOrEmpty(bill.CertificateContent))
            publicKey = X509CertificateLoader.LoadCertificate(Convert.FromBase64String(bill.CertificateContent.Trim())).PublicKey.ExportSubjectPublicKeyInfo();
        string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
        var result = new ComplianceResult { Pih = hashText, ICV = bill.Icv, QR = Qr(bill.Supplier?.Name, bill.Supplier?.VatNumber,
            bill.IssueDate, Money(bill.TaxTotal.TaxInclusiveAmount), Money(bill.TaxTotal.TaxAmount), hashText, signature, publicKey) };

        invoice.Elements(CacNs + "AdditionalDocumentReference").Last().AddAfterSelf(Reference("QR", Attachment(result.QR)));
        // The signature block holds only the digest, the signature value and the certificate; the
        // authority's SDK writes a XAdES signature with signed properties, transforms and the
        // certificate's digest, which this stub leaves out.
        if (signature != null)
            invoice.AddFirst(new XElement(ExtNs + "UBLExtensions", new XElement(ExtNs + "UBLExtension", new XElement(ExtNs + "ExtensionContent",
                new XElement(DsNs + "Signature", new XElement(DsNs + "SignedInfo", new XElement(DsNs + "Reference", new XElement(DsNs + "DigestValue", hashText))),
                    new XElement(DsNs + "SignatureValue", signature),
                    publicKey == null ? null : new XElement(DsNs + "KeyInfo", new XElement(DsNs + "X509Data", new XElement(DsNs + "X509Certificate", bill.CertificateContent))))))));
        var text = invoice.ToString(SaveOptions.DisableFormatting);
        if (!string.IsNullOrEmpty(bill.EInvoicePath))
        {
            Directory.CreateDirectory(bill.EInvoicePath);
            File.WriteAllText(Path.Combine(bill.EInvoicePath, bill.Code + ".xml"), text);
        }

        if (bill.ZatcaUrl == null)
        {
            result.ErrorMsg = "The authority's address (ZatcaLink) is not set.";
            return result;
        }
        var request = new HttpRequestMessage(HttpMethod.Post, bill.ZatcaUrl)
        {
            Content = new StringContent(JsonSerializer.Serialize(new { invoiceHash = hashText, uuid = bill.UUid,
                invoice = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) }), Encoding.UTF8, "application/json")
        };
        if (!string.IsNullOrEmpty(bill.BinarySecurityToken))
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(bill.BinarySecurityToken + ":" + bill.Secret)));
        try
        {
            using var response = Http.Send(request);
            var body = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
            try { result.clearanceResponse = JsonSerializer.Deserialize<ClearanceResponse>(body); }
            catch (JsonException) { }
            if (!response.IsSuccessStatusCode) result.ErrorMsg = $"{(int)response.StatusCode} {body}";
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException)
        {
            result.ErrorMsg = ex.Message;
        }
        return result;
    }
}
