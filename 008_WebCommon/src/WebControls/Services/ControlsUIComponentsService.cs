using WebControls.Controls;
using WebControls.Controls.ToolStrip;

namespace WebControls.Services
{
    /// <summary>What a tool strip hands the report dialog to print: the form's layouts of the mode, over the data.</summary>
    public record ReportArgs(string FormId, string Mode, object DataSource);

    /// <summary>The shared controls of a user's circuit (register it scoped): the message box, the file
    /// selector, the report dialog the tool strips print through, and the list tool strip of the page.</summary>
    public class ControlsUIComponentsService
    {
        Action<ReportArgs> showReport;
        public WebDxMessageBox MessageBox { get; internal set; }
        public WebFileSelect FileSelect { get; internal set; }
        internal WebToolStripFilters ToolStripFilters { get; set; }

        /// <summary>Keeps the given controls; a control not yet rendered (null) keeps the one that registered itself.</summary>
        public void Register(WebDxMessageBox messageBox, WebFileSelect fileSelect, Action<ReportArgs> showReportDialog)
        {
            MessageBox = messageBox ?? MessageBox;
            FileSelect = fileSelect ?? FileSelect;
            showReport = showReportDialog;
        }

        public void ShowReport(ReportArgs args) => showReport?.Invoke(args);
    }
}
