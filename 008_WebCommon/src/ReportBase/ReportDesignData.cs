namespace WebCommon.ReportBase;

/// <summary>A report layout kept while the designer edits it, under the report's address.</summary>
public class ReportDesignData
{
    public byte[] Layout { get; set; }
}
