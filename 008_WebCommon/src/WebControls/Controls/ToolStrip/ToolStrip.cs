using System.Text;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebControls.Services;

namespace WebControls.Controls.ToolStrip
{
    /// <summary>Base of the tool strips: a row of buttons (ItemList, then ExtraButton and ChildContent)
    /// that raise OnButtonClick with the button's type. Unless the handler cancels, the strip then
    /// does its own part: Print opens the report dialog over the DataSource the handler gave, Export
    /// offers that DataSource as a CSV file, Back goes BackSteps levels up the address.</summary>
    public abstract class ToolStrip : ComponentBase
    {
        /// <summary>The buttons. Names that the pages use for the same button share its value.</summary>
        public enum ToolStripButtonType
        {
            New, Add = New, Edit, Delete, Save, Cancel,
            Search, Query = Search, LoadSearchedData = Search, Refresh, DataRefresh = Refresh,
            Print, PrintReport = Print, Preview, Report, PageSetup,
            Export, Excel = Export, ExportToExcel = Export, Export_Excel = Export, Import,
            Back, Close = Back,
            First, FirstRec = First, FirstRow = First, FormFirst = First, NavigateFirst = First, GoTop = First,
            Previous, Prev = Previous, PreviousRec = Previous, PrevRow = Previous, FormPrevious = Previous, NavigatePrevious = Previous, GoPrevious = Previous,
            Next, NextRec = Next, NextRow = Next, FormNext = Next, NavigateNext = Next, GoNext = Next,
            Last, LastRec = Last, LastRow = Last, FormLast = Last, NavigateLast = Last, End = Last,
            View, List, Select, SelectAllAndCheck, Copy, Restore, Remove, Undo, History, Logs, Load, GetData, Bind,
            Filter, Filtering, FilterSettingChanged, AdvancedSearch, ReferralSearch, OpenSearchCard,
            Ledger, OpenLedger, ActionSelectedFromList, BasketDelete, SaveDocument, PM,
            Modify, EditableMode, DisableEdition, CancelCreation, ShowInfo,
        }

        static readonly Dictionary<ToolStripButtonType, (string Text, string Icon)> looks = new()
        {
            [ToolStripButtonType.New] = ("New", "fa-solid fa-plus"),
            [ToolStripButtonType.Edit] = ("Edit", "fa-solid fa-pen"),
            [ToolStripButtonType.Delete] = ("Delete", "fa-solid fa-trash"),
            [ToolStripButtonType.Save] = ("Save", "fa-solid fa-floppy-disk"),
            [ToolStripButtonType.Search] = ("Search", "fa-solid fa-magnifying-glass"),
            [ToolStripButtonType.Refresh] = ("Refresh", "fa-solid fa-rotate"),
            [ToolStripButtonType.Print] = ("Print", "fa-solid fa-print"),
            [ToolStripButtonType.Export] = ("Excel", "fa-solid fa-file-excel"),
            [ToolStripButtonType.Back] = ("Back", "fa-solid fa-arrow-left"),
            [ToolStripButtonType.First] = ("", "fa-solid fa-backward-fast"),
            [ToolStripButtonType.Previous] = ("", "fa-solid fa-backward-step"),
            [ToolStripButtonType.Next] = ("", "fa-solid fa-forward-step"),
            [ToolStripButtonType.Last] = ("", "fa-solid fa-forward-fast"),
        };

        internal static (string Text, string Icon) Look(ToolStripButtonType type) => looks.GetValueOrDefault(type, (type.ToString(), null));

        [Inject] protected NavigationManager Navigation { get; set; }
        [Inject] protected ControlsUIComponentsService Controls { get; set; }
        [Parameter] public EventCallback<ToolStripButtonClickEventArgs> OnButtonClick { get; set; }
        /// <summary>The shown record's code.</summary>
        [Parameter] public string Code { get; set; }
        /// <summary>The form whose report layouts Print offers.</summary>
        [Parameter] public string FormID { get; set; }
        [Parameter] public RenderFragment ExtraButton { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string CssClass { get; set; }
        /// <summary>How many levels up the address Back goes.</summary>
        public byte BackSteps { get; set; } = 1;
        public List<ToolStripItem> ItemList { get; } = new();
        /// <summary>The button of the type; one the strip lacks is added at its end, so a page may show or hide it.</summary>
        public ToolStripItem this[ToolStripButtonType type] => ItemList.FirstOrDefault(i => i.Type == type) ?? Added(type);
        ToolStripItem Added(ToolStripButtonType type)
        {
            var item = new ToolStripItem { Type = type, Owner = this };
            ItemList.Add(item);
            return item;
        }
        /// <summary>The rows the export writes; a grid's data columns name their columns.</summary>
        public object DataView { get; set; }
        (string Name, string Url) export;

        protected abstract IEnumerable<ToolStripButtonType> Buttons { get; }

        /// <summary>The strip's own tools, before the extra buttons.</summary>
        protected virtual RenderFragment Tools => null;

        protected override void OnInitialized() => ItemList.AddRange(Buttons.Select(t => new ToolStripItem { Type = t, Owner = this }));

        internal void Rerender() => _ = InvokeAsync(StateHasChanged);

        internal Task Click(ToolStripButtonType type, EventCallback<ToolStripButtonClickEventArgs>? handler = null) => InvokeAsync(async () =>
        {
            var e = new ToolStripButtonClickEventArgs { ButtonType = type };
            await (handler ?? OnButtonClick).InvokeAsync(e);
            if (e.Cancel) return;
            if (type == ToolStripButtonType.Print && e.DataSource != null) Controls.ShowReport(new ReportArgs(FormID, e.Mode, e.DataSource));
            else if (type == ToolStripButtonType.Export && e.DataSource != null) export = ((FormID ?? "export") + ".csv", "data:text/csv;charset=utf-8;base64," + Convert.ToBase64String(Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(Csv(e.DataSource))).ToArray()));
            else if (type == ToolStripButtonType.Back) Navigation.NavigateTo("/" + string.Join("/", Navigation.ToBaseRelativePath(Navigation.Uri).Split('?')[0].Split('/', StringSplitOptions.RemoveEmptyEntries).SkipLast(BackSteps)));
            StateHasChanged();
        });

        /// <summary>The rows as CSV: the data columns of the DataView grid, or the rows' own properties.</summary>
        string Csv(object data)
        {
            var rows = data is System.Collections.IEnumerable list and not string ? list.Cast<object>().ToList() : new List<object> { data };
            var columns = (DataView as DxDataView)?.GetColumns().OfType<DxDataColumnBase>().Where(c => c.Visible && !string.IsNullOrEmpty(c.FieldName))
                .Select(c => (c.Caption ?? c.FieldName, c.FieldName, c.DisplayFormat)).ToList();
            if (columns is not { Count: > 0 })
                columns = rows.FirstOrDefault()?.GetType().GetProperties().Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string))
                    .Select(p => (p.Name, p.Name, (string)null)).ToList() ?? new();
            static string Cell(string s) => "\"" + (s ?? "").Replace("\"", "\"\"") + "\"";
            var csv = new StringBuilder().AppendLine(string.Join(",", columns.Select(c => Cell(c.Item1))));
            foreach (var row in rows) csv.AppendLine(string.Join(",", columns.Select(c => Cell(WebHelper.Text(WebHelper.Field(row, c.Item2), c.Item3)))));
            return csv.ToString();
        }

        protected void BuildButtons(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "web-toolstrip d-flex flex-wrap align-items-center gap-1 mb-2 " + CssClass);
            foreach (var item in ItemList)
            {
                item.Owner = this;
                if (!item.Shown) continue;
                var (text, icon) = Look(item.Type);
                b.OpenComponent<DxButton>(2);
                b.SetKey(item);
                b.AddComponentParameter(3, "Text", text);
                b.AddComponentParameter(4, "IconCssClass", icon);
                b.AddComponentParameter(5, "Enabled", item.Enabled);
                b.AddComponentParameter(6, "RenderStyleMode", ButtonRenderStyleMode.Outline);
                b.AddComponentParameter(7, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () => item.PerformClick()));
                b.CloseComponent();
            }
            b.AddContent(8, Tools);
            b.OpenComponent<CascadingValue<ToolStrip>>(8);
            b.AddComponentParameter(9, "Value", this);
            b.AddComponentParameter(10, "IsFixed", true);
            b.AddComponentParameter(11, "ChildContent", (RenderFragment)(c => { c.AddContent(0, ExtraButton); c.AddContent(1, ChildContent); }));
            b.CloseComponent();
            if (!string.IsNullOrEmpty(Code)) b.AddMarkupContent(12, $"<span class=\"ms-auto fw-bold\">{System.Net.WebUtility.HtmlEncode(Code)}</span>");
            if (export.Url != null)
            {
                b.OpenElement(13, "a");
                b.AddAttribute(14, "href", export.Url);
                b.AddAttribute(15, "download", export.Name);
                b.AddAttribute(16, "class", "btn btn-sm btn-link");
                b.AddContent(17, "Download " + export.Name);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>A button of a tool strip: its type, its state and the page's ways to press, show and hide it.</summary>
    public class ToolStripItem
    {
        bool visible = true, forced;
        public ToolStrip.ToolStripButtonType Type { get; set; }
        public bool HasPermission { get; set { field = value; Owner?.Rerender(); } } = true;
        public bool Enabled { get; set { field = value; Owner?.Rerender(); } } = true;
        internal ToolStrip Owner { get; set; }
        /// <summary>Shown while visible and permitted, or when forced.</summary>
        internal bool Shown => forced || visible && HasPermission;

        public void SetVisible(bool value) { visible = value; forced = false; Owner?.Rerender(); }
        public void Show() => SetVisible(true);
        public void Hide() => SetVisible(false);
        /// <summary>Shows the button even without permission.</summary>
        public void ForceShow() { SetVisible(true); forced = true; }
        public Task PerformClick() => Owner?.Click(Type) ?? Task.CompletedTask;
        /// <summary>Pressed for a card of the card view (which keeps the clicked item).</summary>
        public Task CardClick() => PerformClick();
    }

    public class ToolStripButtonClickEventArgs : EventArgs
    {
        public ToolStrip.ToolStripButtonType ButtonType { get; set; }
        /// <summary>Set by the handler: what Print reports on or Export writes.</summary>
        public object DataSource { get; set; }
        /// <summary>Set by the handler: the report mode Print offers layouts of.</summary>
        public string Mode { get; set; }
        /// <summary>Set by the handler to skip the strip's own part.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>An extra button of the tool strip it is in; its click goes to its own OnButtonClick or the strip's.</summary>
    public class WebToolStripButton : ComponentBase
    {
        [CascadingParameter] ToolStrip Owner { get; set; }
        [Parameter] public ToolStrip.ToolStripButtonType Type { get; set; }
        [Parameter] public EventCallback<ToolStripButtonClickEventArgs> OnButtonClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var (text, icon) = ToolStrip.Look(Type);
            b.OpenComponent<DxButton>(0);
            b.AddComponentParameter(1, "Text", text);
            b.AddComponentParameter(2, "IconCssClass", icon);
            b.AddComponentParameter(3, "RenderStyleMode", ButtonRenderStyleMode.Outline);
            b.AddComponentParameter(4, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                Owner?.Click(Type, OnButtonClick.HasDelegate ? OnButtonClick : null) ?? OnButtonClick.InvokeAsync(new ToolStripButtonClickEventArgs { ButtonType = Type })));
            b.CloseComponent();
        }
    }
}
