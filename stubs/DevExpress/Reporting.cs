/*
 * Imitates DevExpress reporting for Blazor with far less than the real library. A report here is
 * only a title, a list of field names and a data source, and its layout XML holds only those
 * rather than a full report layout. The viewer draws one HTML table of the data source's rows
 * instead of a paged document. The designer edits just the title and the shown fields, then Save
 * writes them through the registered ReportStorageWebExtension.
 */
using System.Reflection;
using System.Xml.Linq;
using DevExpress.Blazor;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace DevExpress.XtraReports.UI
{
    /// <summary>A report: a title, the data fields it shows (all simple properties of its rows when
    /// none are chosen) and its DataSource. Its layout is saved and loaded as XML:
    /// &lt;XtraReport Name=".." DisplayName=".."&gt;&lt;Field Name=".."/&gt;...&lt;/XtraReport&gt;.</summary>
    public class XtraReport
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public object DataSource { get; set; }
        public string PrinterName { get; set; }
        public PrintingSystem PrintingSystem { get; } = new();
        internal List<string> Fields { get; set; } = new();

        public void SaveLayoutToXml(Stream stream) =>
            new XElement("XtraReport", new XAttribute("Name", Name ?? ""), new XAttribute("DisplayName", DisplayName ?? ""),
                Fields.Select(f => new XElement("Field", new XAttribute("Name", f)))).Save(stream);

        public void LoadLayout(Stream stream) => LoadLayoutFromXml(stream);

        /// <summary>
        /// throwOnInvalid is ignored in this stub, and unlike the real loader, which reads complete
        /// report layouts, this one keeps only the Name, DisplayName and Field names; a missing
        /// attribute leaves the current value.
        /// </summary>
        public void LoadLayoutFromXml(Stream stream, bool throwOnInvalid = false)
        {
            var root = XDocument.Load(stream).Root!;
            Name = (string)root.Attribute("Name") ?? Name;
            DisplayName = (string)root.Attribute("DisplayName") ?? DisplayName;
            Fields = root.Elements("Field").Select(e => (string)e.Attribute("Name")).Where(n => !string.IsNullOrEmpty(n)).ToList();
        }

        /// <summary>Hands the print job to StartPrint's handlers. No printer is driven from this
        /// stand-in; printing is the browser's or the device's work.</summary>
        public void Print(string printerName = "") =>
            PrintingSystem.OnStartPrint(this, new PrintDocumentEventArgs(new PrintJob { PrinterSettings = { PrinterName = string.IsNullOrEmpty(printerName) ? PrinterName : printerName } }));

        internal List<object> Rows => DataSource is System.Collections.IEnumerable and not string ? DxData.Items(DataSource) : DataSource == null ? new() : new() { DataSource };

        static bool Simple(Type t) => (Nullable.GetUnderlyingType(t) ?? t) is var u && (u.IsPrimitive || u.IsEnum || u == typeof(string) || u == typeof(decimal) || u == typeof(DateTime) || u == typeof(Guid));

        /// <summary>The simple properties of the row type, for the designer to choose from.</summary>
        internal List<string> AvailableFields(object source)
        {
            var type = DxData.NewItem(source)?.GetType() ?? (source is System.Collections.IEnumerable and not string ? DxData.Items(source).FirstOrDefault()?.GetType() : source?.GetType());
            return type?.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0 && Simple(p.PropertyType)).Select(p => p.Name).ToList() ?? new();
        }

        internal List<string> ShownFields => Fields.Count > 0 ? Fields : AvailableFields(DataSource);
    }
}

namespace DevExpress.XtraPrinting
{
    public class PrintingSystem
    {
        public event EventHandler<PrintDocumentEventArgs> StartPrint;
        internal void OnStartPrint(object sender, PrintDocumentEventArgs e) => StartPrint?.Invoke(sender, e);
    }

    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintJob printDocument) => PrintDocument = printDocument;
        public PrintJob PrintDocument { get; }
    }

    public class PrintJob
    {
        public PrintJobSettings PrinterSettings { get; } = new();
    }

    public class PrintJobSettings
    {
        public string PrinterName { get; set; }
        public short Copies { get; set; } = 1;
    }
}

namespace DevExpress.XtraReports.Web.Extensions
{
    /// <summary>Where the report designer loads and saves layouts by URL; the application registers
    /// its subclass as a ReportStorageWebExtension service.</summary>
    public abstract class ReportStorageWebExtension
    {
        public virtual bool CanSetData(string url) => false;
        public virtual bool IsValidUrl(string url) => false;
        public virtual byte[] GetData(string url) => null;
        public virtual Task<byte[]> GetDataAsync(string url) => Task.FromResult(GetData(url));
        public virtual Task AfterGetDataAsync(string url, XtraReport report) => Task.CompletedTask;
        public virtual Dictionary<string, string> GetUrls() => new();
        public virtual void SetData(XtraReport report, string url) { }
        public virtual string SetNewData(XtraReport report, string defaultUrl) { SetData(report, defaultUrl); return defaultUrl; }
    }
}

namespace DevExpress.Utils
{
    /// <summary>The assemblies whose types report layouts may name.</summary>
    public static class DeserializationSettings
    {
        internal static readonly HashSet<string> Trusted = new();
        public static void RegisterTrustedAssembly(string assemblyName) => Trusted.Add(assemblyName);
        public static void RegisterTrustedAssembly(Assembly assembly) => Trusted.Add(assembly.FullName!);
    }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>A named data source the designer offers: its DataSource's rows.</summary>
    public class ObjectDataSource
    {
        public string Name { get; set; }
        public object DataSource { get; set; }
    }
}

namespace DevExpress.Blazor.Reporting
{
    /// <summary>Shows a report: its title and a table of its data source's rows and fields.</summary>
    public class DxReportViewer : DxComponent
    {
        [Parameter] public XtraReport Report { get; set; }
        [Parameter] public string ReportName { get; set; }
        [Parameter] public string RootCssClasses { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool AllowMDI { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-report-viewer " + RootCssClasses, $"width:{Width ?? "100%"};height:{Height ?? "auto"};overflow:auto");
            if (Report != null)
            {
                var fields = Report.ShownFields;
                b.OpenElement(10, "h5");
                b.AddContent(11, string.IsNullOrEmpty(Report.DisplayName) ? Report.Name ?? ReportName : Report.DisplayName);
                b.CloseElement();
                b.OpenElement(12, "table");
                b.AddAttribute(13, "class", "table table-sm table-bordered");
                b.OpenElement(14, "tr");
                foreach (var f in fields) { b.OpenElement(15, "th"); b.AddContent(16, f); b.CloseElement(); }
                b.CloseElement();
                foreach (var row in Report.Rows)
                {
                    b.OpenElement(17, "tr");
                    foreach (var f in fields) { b.OpenElement(18, "td"); b.AddContent(19, DxData.Format(DxData.Get(row, f), null)); b.CloseElement(); }
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Edits the layout stored under ReportName in the registered ReportStorageWebExtension:
    /// its title and which fields of its data source it shows; Save writes it back to the storage.</summary>
    public class DxReportDesigner : DxComponent
    {
        [Inject] IServiceProvider Services { get; set; }
        [Parameter] public string ReportName { get; set; }
        [Parameter] public Dictionary<string, object> DataSources { get; set; }
        /// <summary>
        /// Height and AllowMDI are accepted but never read in this stub, whereas the real designer
        /// sizes itself by Height.
        /// </summary>
        [Parameter] public string Height { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool AllowMDI { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        ReportStorageWebExtension storage;
        XtraReport report;
        string loaded;

        protected override async Task OnParametersSetAsync()
        {
            storage ??= Services.GetService<ReportStorageWebExtension>();
            if (storage == null || ReportName == null || loaded == ReportName) return;
            loaded = ReportName;
            report = new XtraReport { Name = ReportName };
            var layout = await storage.GetDataAsync(ReportName) ?? storage.GetData(ReportName);
            if (layout != null) report.LoadLayout(new MemoryStream(layout));
            await storage.AfterGetDataAsync(ReportName, report);
        }

        object Source => DataSources?.Values.Select(v => v is DataAccess.ObjectBinding.ObjectDataSource o ? o.DataSource : v).FirstOrDefault() ?? report?.DataSource;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", "dx-report-designer", $"width:{Width ?? "100%"}");
            b.AddContent(4, ChildContent);
            if (report == null) b.AddContent(5, "No report storage is registered.");
            else
            {
                var shown = report.ShownFields;
                b.OpenElement(10, "input");
                b.AddAttribute(11, "class", "form-control mb-2");
                b.AddAttribute(12, "value", report.DisplayName);
                b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => report.DisplayName = e.Value as string));
                b.CloseElement();
                foreach (var f in report.AvailableFields(Source))
                {
                    b.OpenElement(14, "label");
                    b.AddAttribute(15, "class", "me-3");
                    b.OpenElement(16, "input");
                    b.AddAttribute(17, "type", "checkbox");
                    b.AddAttribute(18, "checked", shown.Contains(f));
                    b.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    {
                        report.Fields = report.ShownFields.Where(x => x != f).ToList();
                        if (e.Value is true) report.Fields.Add(f);
                    }));
                    b.CloseElement();
                    b.AddContent(20, f);
                    b.CloseElement();
                }
                Button(b, "Save", EventCallback.Factory.Create(this, () => storage.SetData(report, ReportName)), "btn btn-sm btn-primary ms-2");
            }
            b.CloseElement();
        }
    }

    /// <summary>
    /// Both flags are only stored here; this stub's designer offers no report wizard, unlike the
    /// real one.
    /// </summary>
    public class DxReportDesignerWizardSettings : ComponentBase
    {
        [Parameter] public bool UseFullscreenWizard { get; set; }
        [Parameter] public bool EnableObjectDataSource { get; set; }
    }
}
