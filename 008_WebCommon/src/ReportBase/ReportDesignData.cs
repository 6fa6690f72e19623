namespace WebCommon.ReportBase;

/// <summary>A report layout and its data source kept while the designer edits it, under the report's address.</summary>
public class ReportDesignData
{
    public byte[] Layout { get; set; }
    public object DataSource { get; set; }
}
