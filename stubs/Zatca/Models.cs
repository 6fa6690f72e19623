// Stand-in for the Saudi tax authority's e-invoice SDK: the objects an invoice is built from, each
// writing its own part of the UBL 2.1 invoice.
using System.Xml.Linq;
using static Zatca.Core.Ubl;

namespace Zatca.EInvoice.SDK.Contracts.Models;

public class MainBillObject(string code, string invoiceType, int transactionType, string lastInvoicePIH, string icv)
{
    public string IssueDate { get; set; }
    public string CertificateContent { get; set; }
    public string PrivateKeyContent { get; set; }
    public Uri ZatcaUrl { get; set; }
    public string BinarySecurityToken { get; set; }
    public string Secret { get; set; }
    public string UUid { get; set; }
    public string EInvoicePath { get; set; }
    public InvoiceTaxTotal TaxTotal { get; set; }
    public Supplier Customer { get; set; }
    public Supplier Supplier { get; set; }
    public string InstructionNote { get; set; }
    public List<InvoiceLineData> InvoiceLines { get; set; }
    internal string Code => code;
    internal string Icv => icv;

    // The invoice without signature and QR: the part the hash covers.
    internal XElement ToXml() => new(Inv + "Invoice", new XAttribute(XNamespace.Xmlns + "cac", CacNs),
        new XAttribute(XNamespace.Xmlns + "cbc", CbcNs), new XAttribute(XNamespace.Xmlns + "ext", ExtNs),
        Cbc("ProfileID", "reporting:1.0"), Cbc("ID", code), Cbc("UUID", UUid), Cbc("IssueDate", IssueDate),
        new XElement(CbcNs + "InvoiceTypeCode", new XAttribute("name", invoiceType), transactionType),
        Cbc("DocumentCurrencyCode", "SAR"), Cbc("TaxCurrencyCode", "SAR"),
        Reference("ICV", Cbc("UUID", icv)), Reference("PIH", Attachment(lastInvoicePIH)),
        Supplier?.ToXml("AccountingSupplierParty"), Customer?.ToXml("AccountingCustomerParty"),
        InstructionNote == null ? null : Cac("PaymentMeans", Cbc("PaymentMeansCode", "10"), Cbc("InstructionNote", InstructionNote)),
        TaxTotal.ToXml(), InvoiceLines?.Select(line => line.ToXml()));
}

public class InvoiceTaxTotal(decimal taxAmount, decimal taxableAmount, decimal allowanceTotalAmount, decimal prepaidAmount)
{
    public List<InvoiceTaxSubtotal> TaxSubtotal { get; set; }
    internal decimal TaxAmount => taxAmount;
    internal decimal TaxInclusiveAmount => taxableAmount + taxAmount;

    internal XElement[] ToXml() => [
        Cac("TaxTotal", Amount("TaxAmount", taxAmount), TaxSubtotal?.Select(subtotal => subtotal.ToXml())),
        Cac("LegalMonetaryTotal", Amount("LineExtensionAmount", taxableAmount + allowanceTotalAmount),
            Amount("TaxExclusiveAmount", taxableAmount), Amount("TaxInclusiveAmount", TaxInclusiveAmount),
            Amount("AllowanceTotalAmount", allowanceTotalAmount), Amount("PrepaidAmount", prepaidAmount),
            Amount("PayableAmount", TaxInclusiveAmount - prepaidAmount))];
}

public class InvoiceTaxSubtotal(decimal taxAmount, decimal taxableAmount, decimal vatPercent, string taxCategoryId,
    string taxExemptionReasonCode, string taxExemptionReason)
{
    internal XElement ToXml() => Cac("TaxSubtotal", Amount("TaxableAmount", taxableAmount), Amount("TaxAmount", taxAmount),
        TaxCategory("TaxCategory", taxCategoryId, vatPercent, taxExemptionReasonCode, taxExemptionReason));
}

public class Supplier(string schemeID, string id, string streetName, string buildingNumber, string citySubdivisionName,
    string vatNumber, string registrationName, string postalZone, string plotIdentification, string cityName)
{
    public string SchemeID { get; set; } = schemeID;
    internal string Name => registrationName;
    internal string VatNumber => vatNumber;

    internal XElement ToXml(string role) => Cac(role, Cac("Party",
        Cac("PartyIdentification", new XElement(CbcNs + "ID", new XAttribute("schemeID", SchemeID), id)),
        Cac("PostalAddress", Cbc("StreetName", streetName), Cbc("BuildingNumber", buildingNumber),
            Cbc("PlotIdentification", plotIdentification), Cbc("CitySubdivisionName", citySubdivisionName),
            Cbc("CityName", cityName), Cbc("PostalZone", postalZone), Cac("Country", Cbc("IdentificationCode", "SA"))),
        Cac("PartyTaxScheme", Cbc("CompanyID", vatNumber), Cac("TaxScheme", Cbc("ID", "VAT"))),
        Cac("PartyLegalEntity", Cbc("RegistrationName", registrationName))));
}

public class InvoiceLineData(string id, decimal quantity, decimal amount, decimal taxAmount, decimal roundingAmount,
    string itemName, decimal price, decimal vatPercent, string taxCategory, decimal discount)
{
    internal XElement ToXml() => Cac("InvoiceLine", Cbc("ID", id),
        new XElement(CbcNs + "InvoicedQuantity", new XAttribute("unitCode", "PCE"), quantity),
        Amount("LineExtensionAmount", amount - discount),
        discount == 0 ? null : Cac("AllowanceCharge", Cbc("ChargeIndicator", "false"), Cbc("AllowanceChargeReason", "discount"), Amount("Amount", discount)),
        Cac("TaxTotal", Amount("TaxAmount", taxAmount), Amount("RoundingAmount", roundingAmount)),
        Cac("Item", Cbc("Name", itemName), TaxCategory("ClassifiedTaxCategory", taxCategory, vatPercent, null, null)),
        Cac("Price", Amount("PriceAmount", price)));
}
