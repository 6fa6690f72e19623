using TaxService.SaudiTax;

namespace DataCommon.TaxService;

/// <summary>Builds an invoice's Saudi tax QR text with the TaxService part's SaudiQR.</summary>
public class GenerateSaudiQR
{
    public string GetSaudiQR(string sellerName, string vatNumber, DateTime invoiceDate, decimal invoiceTotal, decimal vatTotal, DateTime? invoiceTime = null)
    {
        return new SaudiQR().ConvertToQR(sellerName, vatNumber, invoiceDate, invoiceTotal, vatTotal, invoiceTime);
    }
}
