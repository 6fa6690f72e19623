// Stand-in for the Saudi tax authority's e-invoice SDK: what a submission returns, and the
// authority's answer as its server sends it.
namespace Zatca.EInvoice.SDK.Contracts;

public class ComplianceResult
{
    public string Pih { get; internal set; }
    public string QR { get; internal set; }
    public string ICV { get; internal set; }
    public string ErrorMsg { get; internal set; }
    public ClearanceResponse clearanceResponse { get; internal set; }
}

public class ClearanceResponse
{
    public string reportingStatus { get; set; }
    public ValidationResults validationResults { get; set; }
}

public class ValidationResults
{
    public string status { get; set; }
}
