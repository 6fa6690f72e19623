/*
 * Maps an InvoiceVO through ZATCAInvoiceMap.Map, which posts it to the branch's ZatcaLink, here
 * the local AuthorityStandIn. Map then writes the reply's status, the invoice hash and a QR back
 * onto the invoice. The tests decode the posted XML and the QR to check what was sent.
 */
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Data.VO.Commons;
using Data.VO.Store;
using Zatca;

namespace Tests.Zatca;

public class ZATCAInvoiceMapTests
{
    static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2",
        Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

    /// <summary>
    /// Tax and total follow from quantity times price at 15 percent. For example, Pen at 2 x 25
    /// gives 7.50 tax and a 57.50 total.
    /// </summary>
    static InvoiceItemVO Row(string name, decimal quantity, decimal price) => new()
    {
        Item = new ItemVO { LocalName = name, EnglishName = name }, Quantity = quantity, ItemPrice = price, PercentageTax = 15,
        TaxAmount = quantity * price * 0.15m, TotalNet = quantity * price * 1.15m
    };

    [Fact]
    public void Map_sends_the_invoice_with_its_two_items_and_writes_back_the_status_hash_and_QR()
    {
        using var authority = new AuthorityStandIn("""{"reportingStatus":"REPORTED","validationResults":{"status":"PASS"}}""");
        var invoice = new InvoiceVO
        {
            Code = "S-12", ICV = 12, Kind = InvoiceVO.Kinds.Sale, InvoiceDate = new DateTime(2024, 5, 1), InvoiceTotal = 115,
            Company = new BranchVO { LocalName = "Seller", EnglishName = "Seller", VatRegNo = "300000000000003", ZatcaLink = authority.Url },
            InvoiceItems = new List<InvoiceItemVO> { Row("Pen", 2, 25), Row("Book", 1, 50) }
        };

        // The results are read from the same variable after the call.
        new ZATCAInvoiceMap().Map(ref invoice);

        Assert.Equal("REPORTED", invoice.ReportingStatusZATCA);
        Assert.Equal("PASS", invoice.ValidationResultsStatusZATCA);
        Assert.Null(invoice.ErrorMessageZATCA);
        Assert.Equal(12, invoice.ICV);
        Assert.Equal(authority.Received.GetProperty("invoiceHash").GetString(), invoice.PihZATCA);
        var xml = XElement.Parse(authority.InvoiceXml);
        Assert.Equal(new[] { "Pen", "Book" }, xml.Elements(Cac + "InvoiceLine").Select(line => line.Element(Cac + "Item").Element(Cbc + "Name").Value));
        var qr = Convert.FromBase64String(invoice.TaxQR);
        // TaxQR is a run of tag, length and value entries with one-byte lengths. Tag skips index -
        // 1 entries of 2 + length bytes each. For index 2 it skips "Seller": i = 2 + 6 = 8, so the
        // length sits at 9 and the value starts at 10.
        string Tag(int index)
        {
            int i = 0;
            for (int tag = 1; tag < index; tag++) i += 2 + qr[i + 1];
            return Encoding.UTF8.GetString(qr, i + 2, qr[i + 1]);
        }
        // Entries 1 to 6 are the seller name, the VAT number, the invoice date, the total 115.00,
        // the tax 15.00 (7.5 + 7.5) and the hash kept as PihZATCA.
        Assert.Equal(new[] { "Seller", "300000000000003", "2024-05-01", "115.00", "15.00", invoice.PihZATCA }, Enumerable.Range(1, 6).Select(Tag));
    }

    [Fact]
    public void Map_sends_a_fractional_quantity_written_in_the_Arabic_culture()
    {
        using var authority = new AuthorityStandIn("""{"reportingStatus":"REPORTED","validationResults":{"status":"PASS"}}""");
        var invoice = new InvoiceVO
        {
            Code = "S-13", ICV = 13, Kind = InvoiceVO.Kinds.Sale, InvoiceDate = new DateTime(2024, 5, 1), InvoiceTotal = 34.5m,
            Company = new BranchVO { LocalName = "Seller", EnglishName = "Seller", VatRegNo = "300000000000003", ZatcaLink = authority.Url },
            InvoiceItems = new List<InvoiceItemVO> { Row("Cable", 1.5m, 20) }
        };
        // The culture is restored in finally, so later code on this thread keeps its own.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ar");
        try { new ZATCAInvoiceMap().Map(ref invoice); }
        finally { CultureInfo.CurrentCulture = culture; }

        Assert.Null(invoice.ErrorMessageZATCA);
        var line = XElement.Parse(authority.InvoiceXml).Element(Cac + "InvoiceLine");
        // 1.5 x 20 = 30. The XML keeps a period and two decimals whatever the current culture.
        Assert.Equal(("1.5", "30.00"), (line.Element(Cbc + "InvoicedQuantity").Value, line.Element(Cbc + "LineExtensionAmount").Value));
    }
}
