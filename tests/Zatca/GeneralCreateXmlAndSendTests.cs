/*
 * Drives CreateXmlInvoiceAndSend against AuthorityStandIn, a local listener that answers one
 * request with a fixed JSON reply and keeps the request it got. The first test decodes the posted
 * invoice XML and checks its lines and totals. It also checks that the result repeats the reply,
 * the ICV and the hash that was sent. The second test checks what comes back for a missing
 * template and for a failing step.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using Zatca;
using Zatca.Entity;

namespace Tests.Zatca;

public class GeneralCreateXmlAndSendTests
{
    static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

    /// <summary>
    /// Builds a line whose figures are all strings, at 15 percent tax with no discount.
    /// </summary>
    static InvoiceD Line(string name, string quantity, string price, string tax, string total) =>
        new() { ItemName = name, Quantity = quantity, ItemPrice = price, TaxAmount = tax, TotalNet = total, PercentageTax = "15", DiscountedMoney = "0" };

    [Fact]
    public void CreateXmlInvoiceAndSend_submits_the_lines_and_totals_and_returns_the_answer()
    {
        using var authority = new AuthorityStandIn("""{"reportingStatus":"REPORTED","validationResults":{"status":"WARNING","warningMessages":[{"message":"no buyer address"}]}}""");
        // A fresh secp256k1 key and a one-day self-signed certificate are both exported as base64.
        // This gives the signing step its inputs in memory.
        using var key = ECDsa.Create(ECCurve.CreateFromFriendlyName("secp256k1"));
        var certificate = new CertificateRequest("CN=Seller", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
        // Pen is 2 x 25 = 50 and Book is 1 x 50 = 50, each with 7.5 tax. That makes 100 before
        // tax, 15 tax and 115 in all.
        var template = new InvoiceTemplate
        {
            Code = "INV-7", Icv = "7", InvoiceDate = new DateTime(2024, 5, 1), ZatcaLink = authority.Url,
            PrivateKey = Convert.ToBase64String(key.ExportECPrivateKey()), CertificateContent = Convert.ToBase64String(certificate.RawData),
            InvoiceTaxTotal = 15m, InvoiceTotalNet = 115m, SupplierName = "Seller", SupplierVat_no = "300000000000003", custName = "Buyer",
            customClassList = [Line("Pen", "2", "25", "7.5", "57.5"), Line("Book", "1", "50", "7.5", "57.5")]
        };

        var result = GeneralCreateXmlAndSend.CreateXmlInvoiceAndSend(template);

        Assert.Equal("REPORTED", (string)result.clearanceResponse.reportingStatus);
        Assert.Equal("WARNING", (string)result.clearanceResponse.validationResults.status);
        Assert.Null((string)result.ErrorMsg);
        Assert.Equal("7", (string)result.ICV);
        // The result's Pih is the invoiceHash that was posted to the server.
        Assert.Equal(authority.Received.GetProperty("invoiceHash").GetString(), (string)result.Pih);
        var invoice = XElement.Parse(authority.InvoiceXml);
        // Line IDs count from 1 in list order. LineExtensionAmount is quantity times price
        // (50.00), not the line's TotalNet of 57.5.
        Assert.Equal(new[] { "1 2 Pen 50.00", "2 1 Book 50.00" }, invoice.Elements(Cac + "InvoiceLine").Select(line =>
            $"{line.Element(Cbc + "ID").Value} {line.Element(Cbc + "InvoicedQuantity").Value} {line.Element(Cac + "Item").Element(Cbc + "Name").Value} {line.Element(Cbc + "LineExtensionAmount").Value}"));
        var totals = invoice.Element(Cac + "LegalMonetaryTotal");
        Assert.Equal("100.00", totals.Element(Cbc + "TaxExclusiveAmount").Value);
        Assert.Equal("115.00", totals.Element(Cbc + "TaxInclusiveAmount").Value);
        Assert.Equal("15.00", invoice.Element(Cac + "TaxTotal").Element(Cbc + "TaxAmount").Value);
    }

    [Fact]
    public void CreateXmlInvoiceAndSend_answers_null_without_a_template_and_the_error_text_when_a_step_throws()
    {
        Assert.Null(GeneralCreateXmlAndSend.CreateXmlInvoiceAndSend(null));
        var bad = new InvoiceTemplate { customClassList = [Line("Pen", "two", "25", "7.5", "57.5")] };
        // A quantity of "two" fails to parse, and the method returns the error text instead of
        // throwing.
        Assert.Contains("FormatException", (string)GeneralCreateXmlAndSend.CreateXmlInvoiceAndSend(bad));
    }
}
