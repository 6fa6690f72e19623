/*
 * Builds a test page with a report viewer above a report designer. On first render the viewer area
 * shows a loading message. OnInitializedAsync then registers the Data and System.Data assemblies
 * as trusted for DevExpress deserialization, reads a .repx layout from a fixed disk path into a
 * new XtraReport, and stores it in TestReportInstance. StateHasChanged then swaps the message for
 * a DxReportViewer sized to 700px high. Any exception during registration or loading is caught and
 * discarded, so TestReportInstance stays null and the loading message remains.
 */
using Data;
using DevExpress.Blazor.Reporting;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WebCommon.ReportBase
{
    [Report.ServerRenderMode]
    public class Report: Microsoft.AspNetCore.Components.ComponentBase
    {
        private DxReportViewer reportViewer;
        private XtraReport TestReportInstance;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-12");
            builder.AddMarkupContent(4, "<h4>Report Viewer</h4>");
            // The viewer is rendered only once OnInitializedAsync has assigned a loaded report.
            if (TestReportInstance != null)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "style", "height:700px; width:100%;");
                builder.OpenComponent<DxReportViewer>(7);
                builder.AddComponentParameter(8, "Report", TestReportInstance);
                builder.AddComponentParameter(9, "RootCssClasses", "w-100 h-100");
                // Keeps the viewer instance in reportViewer after each render.
                builder.AddComponentReferenceCapture(10, value => { reportViewer = (DxReportViewer)value; });
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(11, "<p>Loading report...</p>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n");
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "row mt-4");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "col-12");
            builder.AddMarkupContent(17, "<h4>Report Designer</h4>\r\n        ");
            builder.OpenComponent<DxReportDesigner>(18);
            // The designer is always opened with the fixed report name HelloWorld.
            builder.AddComponentParameter(19, "ReportName", "HelloWorld");
            builder.AddComponentParameter(20, "Height", "1000px");
            builder.AddComponentParameter(21, "Width", "100%");
            // With AllowMDI false the designer works on a single report at a time.
            builder.AddComponentParameter(22, "AllowMDI", false);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DxReportDesignerWizardSettings>(24);
                // Shows the report wizard inside the designer instead of in fullscreen.
                content.AddComponentParameter(25, "UseFullscreenWizard", false);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Each assembly is registered twice, once by display name and once through a type
                // it contains.
                DevExpress.Utils.DeserializationSettings.RegisterTrustedAssembly("Data, Version=x.x.x.x, Culture=neutral, PublicKeyToken=xxxxxxxxxxxxxxxx");
                DevExpress.Utils.DeserializationSettings.RegisterTrustedAssembly(typeof(EntityBase).Assembly);

                DevExpress.Utils.DeserializationSettings.RegisterTrustedAssembly("System.Data.Common, Version=x.x.x.x, Culture=neutral, PublicKeyToken=xxxxxxxxxxxxxxxx");
                DevExpress.Utils.DeserializationSettings.RegisterTrustedAssembly(typeof(System.Data.DataTable).Assembly);

                // Read file from your computer
                string _pathPath = @"C:\temp\frmDocumentReport_تقرير الوثائق ..repx";

                // LoadLayoutFromXml reads the .repx XML layout into this empty report instance.
                XtraReport _rptReport = new XtraReport();

                // Reading file from the disk
                await using (var stream = File.OpenRead(_pathPath))
                {
                    _rptReport.LoadLayoutFromXml(stream);
                    // The report is assigned only after the layout has loaded, so a failed load
                    // never reaches the render tree.
                    TestReportInstance = _rptReport;
                    // Requests a render so the viewer replaces the loading message without waiting
                    // for the method to finish.
                    StateHasChanged();
                }

            }
            catch (Exception)
            {

            }
        }

        private sealed class ServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
