/*
 * Eight-character flag strings. Standard is all zeros, and each other constant sets exactly one
 * position to 1, for example Exports the last and FreeTradeZone the first.
 */
namespace Business.UAETax.MimeRia.Models;


public static class TransactionTypes
{
    public const string Standard = "00000000";
    public const string FreeTradeZone = "10000000";      // جديد - للمناطق الحرة
    public const string DeemedSupply = "01000000";
    public const string ProfitMarginScheme = "00100000";
    public const string SummaryInvoice = "00010000";
    public const string ContinuousSupply = "00001000";
    public const string AgentBilling = "00000100";
    public const string SupplyThroughEcommerce = "00000010";
    public const string Exports = "00000001";
}
