namespace Business.UAETax.MimeRia.Models;


/// <summary>
/// Document type codes are sent as strings, not numbers.
/// </summary>
public static class DocumentTypeCodes
{
    public const string CommercialInvoice = "380";        // Standard invoice
    public const string InvoiceOutOfScope = "480";        // Out of scope invoice
    public const string CreditNote = "381";              // جديد - ضمن النطاق
    public const string CreditNoteGoodsServices = "81";  // جديد - خارج النطاق
}
