/*
 * Imitates the DevExpress Blazor data grid on top of DxDataView, which it feeds through overrides.
 * EditMode picks inline, single-cell or popup-form editing. CreateArgs and Raise map each edit
 * step to its own event. The render hooks add a search box, group rows, expandable detail rows and
 * a footer of column footers and summaries. Grouped columns come first in the sort keys, in
 * GroupIndex order, so equal group values sit together. A new group row is started wherever a
 * row's group values differ from the row above.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>What the pages call on a grid through @ref fields and event args.</summary>
    public interface IGrid
    {
        object GetDataItem(int visibleIndex);
        int GetFocusedRowIndex();
        void SetFocusedRowIndex(int visibleIndex);
        int GetVisibleRowCount();
        void Reload();
        void BeginUpdate();
        void EndUpdate();
        IReadOnlyList<DxGridColumn> GetColumns();
        void AutoFitColumnWidths();
        void SelectRow(int visibleIndex, bool selected = true);
        void ClearSelection();
        Task StartEditRowAsync(int visibleIndex, string fieldName = null);
        Task StartEditNewRowAsync();
        Task SaveChangesAsync();
        Task CancelEditAsync();
        void ShowRowDeleteConfirmation(int visibleIndex);
    }

    /// <summary>The data grid: rows of Data under its Columns, with a search box, grouping by the
    /// columns' GroupIndex, detail rows, total summaries, and editing in a form, a popup form or in
    /// the row (EditCell edits the clicked cell of the clicked row and saves the row when another row is clicked).</summary>
    public class DxGrid : DxDataView, IGrid
    {
        [Parameter] public RenderFragment TotalSummary { get; set; }
        [Parameter] public RenderFragment<GridDetailRowTemplateContext> DetailRowTemplate { get; set; }
        [Parameter] public GridDetailRowDisplayMode DetailRowDisplayMode { get; set; }
        [Parameter] public RenderFragment<GridEditFormTemplateContext> EditFormTemplate { get; set; }
        [Parameter] public GridEditMode EditMode { get; set; }
        [Parameter] public GridSelectionMode SelectionMode { get; set; } = GridSelectionMode.Multiple;
        [Parameter] public bool ShowSearchBox { get; set; }
        [Parameter] public bool AllowSort { get; set; } = true;
        // Accepted; layout and keyboard options with no effect in this stand-in.
        [Parameter] public bool ShowGroupPanel { get; set; }
        [Parameter] public bool AutoExpandAllGroupRows { get; set; }
        [Parameter] public bool HighlightRowOnHover { get; set; }
        [Parameter] public bool TextWrapEnabled { get; set; }
        [Parameter] public bool AllowColumnReorder { get; set; }
        [Parameter] public bool ValidationEnabled { get; set; }
        [Parameter] public bool EditOnKeyPress { get; set; }
        [Parameter] public GridEditNewRowPosition EditNewRowPosition { get; set; }
        [Parameter] public GridEnterKeyDirection EnterKeyDirection { get; set; }

        [Parameter] public EventCallback<GridRowClickEventArgs> RowClick { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> RowDoubleClick { get; set; }
        [Parameter] public EventCallback<GridFocusedRowChangedEventArgs> FocusedRowChanged { get; set; }
        [Parameter] public EventCallback<GridEditStartEventArgs> EditStart { get; set; }
        [Parameter] public EventCallback<GridCustomizeEditModelEventArgs> CustomizeEditModel { get; set; }
        [Parameter] public EventCallback<GridEditModelSavingEventArgs> EditModelSaving { get; set; }
        [Parameter] public EventCallback<GridDataItemDeletingEventArgs> DataItemDeleting { get; set; }
        [Parameter] public Action<GridCustomizeElementEventArgs> CustomizeElement { get; set; }
        [Parameter] public Action<GridCustomizeCellDisplayTextEventArgs> CustomizeCellDisplayText { get; set; }

        readonly List<DxGridSummaryItem> summaries = new();
        readonly HashSet<object> openDetails = new();

        internal void AddSummary(DxGridSummaryItem s, bool add)
        {
            if (add) summaries.Add(s); else summaries.Remove(s);
            Refresh();
        }

        protected override bool MultipleSelection => SelectionMode == GridSelectionMode.Multiple;
        protected override bool InlineEdit => EditMode is GridEditMode.EditRow or GridEditMode.EditCell;
        protected override bool EditOnClick => EditMode == GridEditMode.EditCell;
        protected override bool EditOneCell => EditMode == GridEditMode.EditCell;
        protected override bool PopupForm => EditMode == GridEditMode.PopupEditForm;
        protected override bool AllowSorting => AllowSort;

        protected override DataItemEventArgs CreateArgs(EditStep step) => step switch
        {
            EditStep.Start => new GridEditStartEventArgs { Grid = this },
            EditStep.Customize => new GridCustomizeEditModelEventArgs { Grid = this },
            EditStep.Saving => new GridEditModelSavingEventArgs { Grid = this },
            _ => new GridDataItemDeletingEventArgs { Grid = this },
        };

        protected override Task Raise(DataItemEventArgs e) => e switch
        {
            GridEditStartEventArgs a => EditStart.InvokeAsync(a),
            GridCustomizeEditModelEventArgs a => CustomizeEditModel.InvokeAsync(a),
            GridEditModelSavingEventArgs a => EditModelSaving.InvokeAsync(a),
            GridDataItemDeletingEventArgs a => DataItemDeleting.InvokeAsync(a),
            _ => Task.CompletedTask,
        };

        protected override Task RaiseRowClick(int visibleIndex, bool twice) =>
            (twice ? RowDoubleClick : RowClick).InvokeAsync(new GridRowClickEventArgs { Grid = this, VisibleIndex = visibleIndex, DataItem = GetDataItem(visibleIndex) });

        protected override Task RaiseFocusedRowChanged(int visibleIndex) =>
            FocusedRowChanged.InvokeAsync(new GridFocusedRowChangedEventArgs { Grid = this, VisibleIndex = visibleIndex, DataItem = GetDataItem(visibleIndex) });

        List<DxGridDataColumn> GroupColumns => columns.OfType<DxGridDataColumn>().Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
        protected override List<(DxDataColumnBase, bool)> SortKeys() => GroupColumns.Select(c => ((DxDataColumnBase)c, false)).Concat(base.SortKeys()).ToList();

        protected internal override string CustomizeText(DxDataColumnBase c, object item, object value, string text)
        {
            if (CustomizeCellDisplayText == null) return text;
            var e = new GridCustomizeCellDisplayTextEventArgs { Grid = this, DataItem = item, VisibleIndex = Rows.IndexOf(item), FieldName = c.FieldName, Value = value, DisplayText = text };
            CustomizeCellDisplayText(e);
            return e.DisplayText;
        }

        protected override (string CssClass, string Style) CustomizeRow(int visibleIndex)
        {
            // In this stub CustomizeElement is raised only for data rows, with ElementType
            // DataRow. DevExpress also raises it for other grid elements, such as header cells,
            // group rows and footers.
            if (CustomizeElement == null) return default;
            var e = new GridCustomizeElementEventArgs { Grid = this, ElementType = GridElementType.DataRow, VisibleIndex = visibleIndex, DataItem = GetDataItem(visibleIndex) };
            CustomizeElement(e);
            return (e.CssClass, e.Style);
        }

        protected override void RenderDeclarations(RenderTreeBuilder b)
        {
            b.AddContent(0, Columns);
            b.AddContent(1, TotalSummary);
        }

        protected override void RenderTop(RenderTreeBuilder b)
        {
            if (!ShowSearchBox) return;
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "search");
            b.AddAttribute(2, "class", "form-control form-control-sm mb-1");
            b.AddAttribute(3, "placeholder", "Search");
            b.AddAttribute(4, "value", search);
            b.AddAttribute(5, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { search = e.Value as string; page = 0; Refresh(); }));
            b.CloseElement();
        }

        /// <summary>A group row before each row whose group values differ from the row above it.</summary>
        protected override void RenderBeforeRow(RenderTreeBuilder b, int visibleIndex, int span)
        {
            // Group rows here are always expanded and have no button to collapse them. In
            // DevExpress, users can collapse and expand each group row.
            var groups = GroupColumns;
            for (int level = 0; level < groups.Count; level++)
            {
                var c = groups[level];
                if (visibleIndex > 0 && groups.Take(level + 1).All(g => Equals(DxData.Get(Rows[visibleIndex], g.FieldName), DxData.Get(Rows[visibleIndex - 1], g.FieldName)))) continue;
                b.OpenElement(0, "tr");
                b.AddAttribute(1, "class", "table-secondary");
                b.OpenElement(2, "td");
                b.AddAttribute(3, "colspan", span);
                b.AddAttribute(4, "style", $"padding-left:{level + 1}em");
                if (c.GroupRowTemplate != null)
                    b.AddContent(5, c.GroupRowTemplate(new GridDataColumnGroupRowTemplateContext { Grid = this, VisibleIndex = visibleIndex, DataItem = Rows[visibleIndex] }));
                else b.AddContent(6, $"{c.Caption ?? c.FieldName}: {c.DisplayText(Rows[visibleIndex])}");
                b.CloseElement();
                b.CloseElement();
            }
        }

        protected internal override void RenderCellPrefix(RenderTreeBuilder b, object item)
        {
            if (DetailRowTemplate == null || DetailRowDisplayMode != GridDetailRowDisplayMode.Auto) return;
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", "btn btn-sm btn-link p-0 me-1");
            b.AddEventStopPropagationAttribute(3, "onclick", true);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create(this, () => { if (!openDetails.Remove(item)) openDetails.Add(item); }));
            b.AddContent(5, openDetails.Contains(item) ? "▾" : "▸");
            b.CloseElement();
        }

        protected override void RenderAfterRow(RenderTreeBuilder b, object item, int visibleIndex, int span)
        {
            if (DetailRowTemplate == null || DetailRowDisplayMode == GridDetailRowDisplayMode.Never
                || DetailRowDisplayMode == GridDetailRowDisplayMode.Auto && !openDetails.Contains(item)) return;
            b.OpenElement(0, "tr");
            b.OpenElement(1, "td");
            b.AddAttribute(2, "colspan", span);
            b.AddContent(3, DetailRowTemplate(new GridDetailRowTemplateContext { Grid = this, DataItem = item, VisibleIndex = visibleIndex }));
            b.CloseElement();
            b.CloseElement();
        }

        protected override void RenderEditForm(RenderTreeBuilder b, object item, int visibleIndex, List<DxGridColumn> cols)
        {
            if (EditFormTemplate == null) { base.RenderEditForm(b, item, visibleIndex, cols); return; }
            b.AddContent(0, EditFormTemplate(new GridEditFormTemplateContext { Grid = this, DataItem = item, EditModel = editModel, VisibleIndex = visibleIndex }));
            RenderEditButtons(b);
        }

        /// <summary>Footer cells: each column's FooterTemplate and the summaries of its field (the
        /// summaries of fields with no visible column go under the first column).</summary>
        protected override void RenderFooter(RenderTreeBuilder b, List<DxGridColumn> cols)
        {
            if (cols.Count == 0 || summaries.Count == 0 && !cols.Any(c => c.HasFooter)) return;
            var fields = cols.OfType<DxDataColumnBase>().Select(c => c.FieldName).ToHashSet();
            b.OpenElement(0, "tfoot");
            b.OpenElement(1, "tr");
            for (int k = 0; k < cols.Count; k++)
            {
                var c = cols[k];
                b.OpenElement(2, "td");
                b.AddAttribute(3, "style", c.CellStyle);
                c.RenderFooter(b);
                foreach (var s in summaries.Where(s => c is DxDataColumnBase d && d.FieldName == s.FieldName || k == 0 && !fields.Contains(s.FieldName)))
                {
                    b.OpenElement(4, "div");
                    b.AddContent(5, SummaryText(s));
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>"Sum: 1,234.50": the summary over the rows left by the filters, formatted with
        /// its column's DisplayFormat.</summary>
        internal string SummaryText(DxGridSummaryItem s)
        {
            if (s.SummaryType == GridSummaryItemType.Count) return $"Count: {Rows.Count}";
            var values = Rows.Select(r => DxData.Get(r, s.FieldName)).Where(v => v != null).ToList();
            if (s.SummaryType == GridSummaryItemType.None || values.Count == 0) return "";
            object value = s.SummaryType switch
            {
                GridSummaryItemType.Sum => values.Sum(DxData.ToDecimal),
                GridSummaryItemType.Avg => values.Average(DxData.ToDecimal),
                GridSummaryItemType.Min => values.Min(ValueComparer.Instance),
                _ => values.Max(ValueComparer.Instance),
            };
            var format = columns.OfType<DxDataColumnBase>().FirstOrDefault(c => c.FieldName == s.FieldName)?.DisplayFormat;
            return $"{s.SummaryType}: {DxData.Format(value, format)}";
        }
    }

    /// <summary>Row, visible index and grid of the grid's event args and template contexts.</summary>
    public class GridRowContext
    {
        public IGrid Grid { get; internal set; }
        public object DataItem { get; internal set; }
        public int VisibleIndex { get; internal set; }
    }

    public class GridRowClickEventArgs : GridRowContext { }
    public class GridFocusedRowChangedEventArgs : GridRowContext { }
    public class GridDataColumnGroupRowTemplateContext : GridRowContext { }
    public class GridColumnFooterTemplateContext : GridRowContext { }
    public class GridCommandColumnHeaderTemplateContext : GridRowContext { }
    public class GridCommandColumnCellDisplayTemplateContext : GridRowContext { }
    public class GridCommandColumnCellEditTemplateContext : GridRowContext { public object EditModel { get; internal set; } }
    public class GridDataColumnCellEditTemplateContext : GridRowContext { public object EditModel { get; internal set; } }
    public class GridEditFormTemplateContext : GridRowContext { public object EditModel { get; internal set; } }
    public class GridDetailRowTemplateContext : GridRowContext { public int MasterRowVisibleIndex => VisibleIndex; }

    public class GridDataColumnCellDisplayTemplateContext : GridRowContext
    {
        public object Value { get; internal set; }
        public string DisplayText { get; internal set; }
    }

    /// <summary>Raised for each data row as it renders; CssClass and Style go on the row.</summary>
    public class GridCustomizeElementEventArgs : GridRowContext
    {
        public GridElementType ElementType { get; internal set; }
        public string CssClass { get; set; }
        public string Style { get; set; }
    }

    public class GridCustomizeCellDisplayTextEventArgs : GridRowContext
    {
        public string FieldName { get; internal set; }
        public object Value { get; internal set; }
        public string DisplayText { get; set; }
    }

    public class GridEditStartEventArgs : DataItemEventArgs { public IGrid Grid { get; internal set; } }
    public class GridCustomizeEditModelEventArgs : DataItemEventArgs { public IGrid Grid { get; internal set; } }
    public class GridEditModelSavingEventArgs : DataItemEventArgs
    {
        public IGrid Grid { get; internal set; }
        /// <summary>The grid reads its data again after the save (it always does).</summary>
        public bool Reload { get; set; } = true;
    }
    public class GridDataItemDeletingEventArgs : DataItemEventArgs { public IGrid Grid { get; internal set; } }
}
