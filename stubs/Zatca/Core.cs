// Stand-in for the Saudi tax authority's e-invoice SDK: UBL 2.1 writing, canonical hash, ECDSA
// signature and the tag-length-value QR.
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Zatca.Core;

internal static class Ubl
{
    internal static readonly XNamespace Inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2",
        CacNs = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        CbcNs = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2",
        ExtNs = "urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2",
        DsNs = "http://www.w3.org/2000/09/xmldsig#";

    // Empty values are left out, as UBL wants no empty elements.
    internal static XElement Cbc(string name, object value) => value is null or "" ? null : new XElement(CbcNs + name, value);
    internal static XElement Cac(string name, params object[] content) => new(CacNs + name, content);
    internal static XElement Amount(string name, decimal value) =>
        new(CbcNs + name, new XAttribute("currencyID", "SAR"), value.ToString("0.00", CultureInfo.InvariantCulture));
    internal static XElement Reference(string id, params object[] content) => Cac("AdditionalDocumentReference", Cbc("ID", id), content);
    internal static XElement Attachment(string base64) =>
        Cac("Attachment", new XElement(CbcNs + "EmbeddedDocumentBinaryObject", new XAttribute("mimeCode", "text/plain"), base64));
    internal static XElement TaxCategory(string name, string id, decimal percent, string exemptionCode, string exemptionReason) =>
        Cac(name, Cbc("ID", id), Cbc("Percent", percent.ToString("0.00", CultureInfo.InvariantCulture)),
            Cbc("TaxExemptionReasonCode", exemptionCode), Cbc("TaxExemptionReason", exemptionReason), Cac("TaxScheme", Cbc("ID", "VAT")));

    // SHA-256 of the invoice in canonical XML (C14N).
    internal static byte[] Hash(XElement invoice)
    {
        var document = new XmlDocument { PreserveWhitespace = true };
        document.Load(invoice.CreateReader());
        // This is C14N 1.0, while the authority's rules canonicalize the invoice with C14N 1.1.
        var transform = new XmlDsigC14NTransform();
        transform.LoadInput(document);
        return SHA256.HashData((Stream)transform.GetOutput(typeof(Stream)));
    }

    // The key is PEM, or base64 DER (SEC1 or PKCS#8).
    internal static byte[] Sign(byte[] hash, string privateKey)
    {
        using var key = ECDsa.Create();
        if (privateKey.Contains("-----")) key.ImportFromPem(privateKey);
        else
        {
            var der = Convert.FromBase64String(privateKey.Trim());
            try { key.ImportECPrivateKey(der, out _); }
            catch (CryptographicException) { key.ImportPkcs8PrivateKey(der, out _); }
        }
        return key.SignHash(hash, DSASignatureFormat.Rfc3279DerSequence);
    }

    // Base64 of tag, one length byte, value; tags without a value are left out.
    internal static string Qr(params object[] values)
    {
        var qr = new MemoryStream();
        for (int tag = 1; tag <= values.Length; tag++)
        {
            if (values[tag - 1] is null) continue;
            var bytes = values[tag - 1] as byte[] ?? Encoding.UTF8.GetBytes(values[tag - 1].ToString());
            qr.WriteByte((byte)tag);
            qr.WriteByte((byte)bytes.Length);
            qr.Write(bytes);
        }
        return Convert.ToBase64String(qr.ToArray());
    }
}
