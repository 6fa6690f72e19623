/*
 * Imitates the DevExpress Blazor data view that DxGrid and DxTreeList build on, drawing a plain
 * HTML table, so it proves nothing about how the library renders or behaves. Columns register
 * through AddColumn as the Columns fragment renders. Refresh drops the cached Rows, so the next
 * read rebuilds them from Data through filters, search and sort. BuildRenderTree then draws the
 * current page. Edit, delete, focus and click steps go through the abstract Raise methods that
 * each derived view defines.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>Base of DxGrid and DxTreeList: a table of the rows of Data under the columns declared in
    /// Columns, with paging, a filter row, sorting by header click, a focused row, selection and the
    /// edit cycle (start, customize the edit model, save or cancel, delete with confirmation).
    /// Visible indexes count the rows in display order over all pages.</summary>
    public abstract class DxDataView : DxComponent, IDisposable
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public RenderFragment Columns { get; set; }
        [Parameter] public string KeyFieldName { get; set; }
        [Parameter] public int PageSize { get; set; } = 20;
        [Parameter] public bool PagerVisible { get; set; } = true;
        /// <summary>
        /// Here this only stops paging and renders every row at once; DevExpress renders just the
        /// rows scrolled into view.
        /// </summary>
        [Parameter] public bool VirtualScrollingEnabled { get; set; }
        [Parameter] public bool ShowFilterRow { get; set; }
        [Parameter] public bool FocusedRowEnabled { get; set; }
        [Parameter] public bool AllowSelectRowByClick { get; set; }
        /// <summary>
        /// Ignored here, so no column can be resized; in DevExpress this mode lets the user drag
        /// column borders to resize them.
        /// </summary>
        [Parameter] public GridColumnResizeMode ColumnResizeMode { get; set; }
        [Parameter] public IReadOnlyList<object> SelectedDataItems { get; set; } = Array.Empty<object>();
        [Parameter] public EventCallback<IReadOnlyList<object>> SelectedDataItemsChanged { get; set; }
        [Parameter] public object SelectedDataItem { get; set; }
        [Parameter] public EventCallback<object> SelectedDataItemChanged { get; set; }

        internal readonly List<DxGridColumn> columns = new();
        readonly Dictionary<DxGridColumn, string> signatures = new();
        internal readonly Dictionary<DxDataColumnBase, string> filters = new();
        protected List<object> rows;
        protected string search;
        protected int focused = -1, page, updates;
        DxDataColumnBase sortColumn;
        bool sortDescending, disposed;
        protected object editItem, editModel, deleteItem;
        protected bool editing, editNew;

        protected abstract bool MultipleSelection { get; }
        /// <summary>Rows are edited in place (not in a form).</summary>
        protected abstract bool InlineEdit { get; }
        /// <summary>A click on a row starts editing it.</summary>
        protected abstract bool EditOnClick { get; }
        /// <summary>Only the clicked cell of the edited row shows its editor (cell editing).</summary>
        protected virtual bool EditOneCell => false;
        DxGridColumn editColumn, clickedColumn;
        /// <summary>A blank args object of the view's own type for the step; Raise invokes its event.</summary>
        protected abstract DataItemEventArgs CreateArgs(EditStep step);
        protected abstract Task Raise(DataItemEventArgs e);
        protected abstract Task RaiseRowClick(int visibleIndex, bool twice);
        protected abstract Task RaiseFocusedRowChanged(int visibleIndex);

        protected enum EditStep { Start, Customize, Saving, Deleting }

        // Columns (and summary items) register here as they render inside the hidden Columns area.
        internal void AddColumn(DxGridColumn c) { columns.Add(c); Refresh(); }
        internal void RemoveColumn(DxGridColumn c) { columns.Remove(c); signatures.Remove(c); if (!disposed) Refresh(); }
        internal void ColumnChanged(DxGridColumn c)
        {
            var s = c.Signature;
            if (signatures.TryGetValue(c, out var old) && old == s) return;
            signatures[c] = s;
            Refresh();
        }

        protected void Refresh()
        {
            rows = null;
            if (updates == 0 && !disposed) StateHasChanged();
        }

        public void Dispose() => disposed = true;
        protected override bool ShouldRender() => updates == 0;
        protected override void OnParametersSet() { rows = null; SelectedDataItems ??= Array.Empty<object>(); }

        internal IEnumerable<DxGridColumn> VisibleColumns =>
            columns.Where(c => c.Visible).Select((c, i) => (c, i)).OrderBy(x => x.c.VisibleIndex >= 0 ? x.c.VisibleIndex : x.i).Select(x => x.c);

        internal IEnumerable<DxDataColumnBase> DataColumns => VisibleColumns.OfType<DxDataColumnBase>();

        protected List<object> Rows => rows ??= BuildRows();

        protected virtual List<object> BuildRows()
        {
            IEnumerable<object> q = DxData.Items(Data);
            foreach (var (c, text) in filters.Where(f => !string.IsNullOrEmpty(f.Value)).ToList())
                q = q.Where(r => c.Text(r).Contains(text, StringComparison.CurrentCultureIgnoreCase));
            if (!string.IsNullOrEmpty(search))
                q = q.Where(r => DataColumns.Any(c => c.Text(r).Contains(search, StringComparison.CurrentCultureIgnoreCase)));
            return Order(q, SortKeys()).ToList();
        }

        /// <summary>
        /// At most one column sorts at a time here, while DxGrid can also sort by several columns
        /// together.
        /// </summary>
        protected virtual List<(DxDataColumnBase, bool)> SortKeys() => sortColumn == null ? new() : new() { (sortColumn, sortDescending) };

        internal static IEnumerable<object> Order(IEnumerable<object> q, List<(DxDataColumnBase c, bool desc)> keys)
        {
            IOrderedEnumerable<object> o = null;
            foreach (var (c, desc) in keys)
            {
                Func<object, object> key = r => DxData.Get(r, c.FieldName);
                o = o == null ? (desc ? q.OrderByDescending(key, ValueComparer.Instance) : q.OrderBy(key, ValueComparer.Instance))
                              : (desc ? o.ThenByDescending(key, ValueComparer.Instance) : o.ThenBy(key, ValueComparer.Instance));
            }
            return o ?? q;
        }

        internal sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new();
            public int Compare(object a, object b) =>
                a == null ? (b == null ? 0 : -1) : b == null ? 1 :
                a is IComparable x && a.GetType() == b.GetType() ? x.CompareTo(b) : string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }

        object Key(object item) => string.IsNullOrEmpty(KeyFieldName) ? item : DxData.Get(item, KeyFieldName);
        protected bool SameRow(object a, object b) => ReferenceEquals(a, b) || a != null && b != null && Equals(Key(a), Key(b));

        // ---- methods the pages call ----
        public object GetDataItem(int visibleIndex) => visibleIndex >= 0 && visibleIndex < Rows.Count ? Rows[visibleIndex] : null;
        public int GetVisibleRowCount() => Rows.Count;
        public int GetFocusedRowIndex() => FocusedRowEnabled && focused < Rows.Count ? focused : -1;

        public void SetFocusedRowIndex(int visibleIndex)
        {
            if (visibleIndex < 0 || visibleIndex >= Rows.Count || visibleIndex == focused) return;
            focused = visibleIndex;
            ShowRow(visibleIndex);
            _ = InvokeAsync(() => RaiseFocusedRowChanged(visibleIndex));
            Refresh();
        }

        public void Reload() => Refresh();
        public void BeginUpdate() => updates++;
        public void EndUpdate() { if (updates > 0 && --updates == 0) Refresh(); }
        public IReadOnlyList<DxGridColumn> GetColumns() => columns.ToList();
        /// <summary>
        /// Only re-renders here; in DevExpress this fits each column's width to its content.
        /// </summary>
        public void AutoFitColumnWidths() => Refresh();

        public void SelectRow(int visibleIndex, bool selected = true)
        {
            var item = GetDataItem(visibleIndex);
            if (item == null) return;
            var list = MultipleSelection ? SelectedDataItems.Where(s => !SameRow(s, item)).ToList() : new List<object>();
            if (selected) list.Add(item);
            _ = InvokeAsync(() => SetSelection(list));
        }

        public void ClearSelection() => _ = InvokeAsync(() => SetSelection(new List<object>()));

        protected async Task SetSelection(List<object> list)
        {
            SelectedDataItems = list;
            SelectedDataItem = list.LastOrDefault();
            await SelectedDataItemsChanged.InvokeAsync(list);
            await SelectedDataItemChanged.InvokeAsync(SelectedDataItem);
            Refresh();
        }

        internal bool Multiple => MultipleSelection;
        internal bool AllSelected => Rows.Count > 0 && Rows.All(IsSelected);
        internal Task SelectAll(bool on) => SetSelection(on ? Rows.ToList() : new List<object>());
        internal bool IsSelected(object item) => SelectedDataItems?.Any(s => SameRow(s, item)) == true;
        internal Task ToggleSelection(object item) =>
            SetSelection(IsSelected(item) ? SelectedDataItems.Where(s => !SameRow(s, item)).ToList()
                                          : (MultipleSelection ? SelectedDataItems : Array.Empty<object>()).Append(item).ToList());

        public Task StartEditRowAsync(int visibleIndex, string fieldName = null)
        {
            var item = GetDataItem(visibleIndex);
            if (fieldName != null) editColumn = columns.OfType<DxDataColumnBase>().FirstOrDefault(c => c.FieldName == fieldName);
            return item == null ? Task.CompletedTask : BeginEdit(item, false);
        }

        public Task StartEditNewRowAsync() => BeginEdit(null, true);

        async Task BeginEdit(object item, bool isNew)
        {
            if (editing) await SaveChangesAsync();
            if (editing) return;
            var start = Args(EditStep.Start, item, null, isNew);
            await Raise(start);
            if (start.Cancel) return;
            var e = Args(EditStep.Customize, item, isNew ? DxData.NewItem(Data) : DxData.Clone(item), isNew);
            await Raise(e);
            (editItem, editModel, editNew, editing) = (item, e.EditModel, isNew, true);
            Refresh();
        }

        /// <summary>Raises the saving event with the edit model; unless the handler cancels, editing ends.
        /// The handler writes the changes (CopyChangesToDataItem, or adds a new row to the data).</summary>
        public async Task SaveChangesAsync()
        {
            if (!editing) return;
            var e = Args(EditStep.Saving, editItem, editModel, editNew);
            await Raise(e);
            if (e.Cancel) return;
            CancelEdit();
        }

        DataItemEventArgs Args(EditStep step, object item, object model, bool isNew)
        {
            var e = CreateArgs(step);
            (e.DataItem, e.EditModel, e.IsNew) = (item, model, isNew);
            return e;
        }

        public Task CancelEditAsync() { CancelEdit(); return Task.CompletedTask; }
        void CancelEdit() { editing = false; editItem = editModel = null; Refresh(); }

        /// <summary>
        /// Here the confirmation is a Yes/No alert bar drawn after the table, not the library's
        /// confirmation dialog. Yes raises the Deleting step, and No only clears the pending row.
        /// </summary>
        public void ShowRowDeleteConfirmation(int visibleIndex) { deleteItem = GetDataItem(visibleIndex); Refresh(); }

        async Task ConfirmDelete(bool yes)
        {
            var item = deleteItem;
            deleteItem = null;
            if (yes) await Raise(Args(EditStep.Deleting, item, null, false));
            Refresh();
        }

        void ShowRow(int visibleIndex) { if (Paged) page = visibleIndex / PageSize; }
        bool Paged => !VirtualScrollingEnabled && PageSize > 0;

        async Task OnRowClick(object item, MouseEventArgs m)
        {
            var i = Rows.IndexOf(item);
            if (i < 0) return;
            if (EditOneCell) editColumn = clickedColumn;
            if (editing && InlineEdit && !SameRow(editItem, item)) await SaveChangesAsync();
            if (FocusedRowEnabled && focused != i) { focused = i; await RaiseFocusedRowChanged(i); }
            if (AllowSelectRowByClick)
                await SetSelection(MultipleSelection && m.CtrlKey ? (IsSelected(item) ? SelectedDataItems.Where(s => !SameRow(s, item)) : SelectedDataItems.Append(item)).ToList()
                                                                  : new List<object> { item });
            await RaiseRowClick(i, false);
            if (EditOnClick && !(editing && SameRow(editItem, item))) await StartEditRowAsync(i);
            Refresh();
        }

        internal void Sort(DxDataColumnBase c)
        {
            (sortColumn, sortDescending) = sortColumn != c ? (c, false) : sortDescending ? (null, false) : (c, true);
            Refresh();
        }

        internal string SortMark(DxDataColumnBase c) => sortColumn != c ? "" : sortDescending ? " ▼" : " ▲";

        // ---- rendering ----
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Open(b, "div", GetType().Name.ToLowerInvariant());
            DxData.Cascade<DxDataView>(b, this, RenderDeclarations);
            RenderTop(b);
            if (focused >= Rows.Count) focused = Rows.Count - 1;
            if (FocusedRowEnabled && focused < 0 && Rows.Count > 0) focused = 0;
            var cols = VisibleColumns.ToList();
            bool buttonsCell = editing && InlineEdit && !cols.OfType<DxGridCommandColumn>().Any();
            var span = cols.Count + (buttonsCell ? 1 : 0);

            b.OpenElement(10, "table");
            b.AddAttribute(11, "class", "table table-sm table-bordered mb-1");
            b.OpenElement(12, "thead");
            b.OpenElement(13, "tr");
            foreach (var c in cols)
            {
                b.OpenElement(14, "th");
                if (c.Width != null) b.AddAttribute(15, "style", $"width:{c.Width}");
                if (c is DxDataColumnBase dc && dc.AllowSort && AllowSorting) b.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => Sort(dc)));
                c.RenderHeader(b);
                b.CloseElement();
            }
            if (buttonsCell) b.AddMarkupContent(17, "<th></th>");
            b.CloseElement();
            if (ShowFilterRow)
            {
                b.OpenElement(18, "tr");
                foreach (var c in cols)
                {
                    b.OpenElement(19, "td");
                    if (c is DxDataColumnBase dc)
                    {
                        b.OpenElement(20, "input");
                        b.AddAttribute(21, "class", "form-control form-control-sm");
                        b.AddAttribute(22, "value", filters.GetValueOrDefault(dc));
                        b.AddAttribute(23, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { filters[dc] = e.Value as string; page = 0; Refresh(); }));
                        b.CloseElement();
                    }
                    b.CloseElement();
                }
                if (buttonsCell) b.AddMarkupContent(24, "<td></td>");
                b.CloseElement();
            }
            b.CloseElement();

            b.OpenElement(30, "tbody");
            if (editing && editNew && !PopupForm) RenderEditing(b, null, -1, cols, buttonsCell, span);
            int first = Paged ? Math.Min(page, Math.Max(0, (Rows.Count - 1) / PageSize)) * PageSize : 0;
            int last = Paged ? Math.Min(Rows.Count, first + PageSize) : Rows.Count;
            for (int i = first; i < last; i++)
            {
                var item = Rows[i];
                RenderBeforeRow(b, i, span);
                if (editing && !editNew && SameRow(editItem, item) && !PopupForm) RenderEditing(b, item, i, cols, buttonsCell, span);
                else RenderRow(b, item, i, cols, span);
                RenderAfterRow(b, item, i, span);
            }
            if (Rows.Count == 0 && !(editing && editNew))
                b.AddMarkupContent(31, $"<tr><td colspan=\"{Math.Max(1, span)}\" class=\"text-muted\">No data to display</td></tr>");
            b.CloseElement();
            RenderFooter(b, cols);
            b.CloseElement();

            // The pager here has just previous and next buttons with a current / total label, not
            // the page number buttons of the DevExpress pager. It is hidden when all rows fit on
            // one page.
            if (Paged && PagerVisible && Rows.Count > PageSize)
            {
                int pages = (Rows.Count + PageSize - 1) / PageSize, current = first / PageSize;
                b.OpenElement(40, "div");
                b.AddAttribute(41, "class", "d-flex gap-1 align-items-center mb-2");
                Button(b, "‹", EventCallback.Factory.Create(this, () => { page = Math.Max(0, current - 1); }));
                b.AddContent(42, $"{current + 1} / {pages}");
                Button(b, "›", EventCallback.Factory.Create(this, () => { page = Math.Min(pages - 1, current + 1); }));
                b.CloseElement();
            }
            if (editing && PopupForm)
            {
                b.OpenElement(50, "div");
                b.AddAttribute(51, "class", "dx-popup-overlay");
                b.AddAttribute(52, "style", "position:fixed;inset:0;background:rgba(0,0,0,.3);z-index:1050;display:flex;align-items:center;justify-content:center");
                b.OpenElement(53, "div");
                b.AddAttribute(54, "class", "bg-white p-3 rounded");
                RenderEditForm(b, editItem, editItem == null ? -1 : Rows.IndexOf(editItem), cols);
                b.CloseElement();
                b.CloseElement();
            }
            if (deleteItem != null)
            {
                b.OpenElement(60, "div");
                b.AddAttribute(61, "class", "alert alert-warning d-flex gap-2 align-items-center");
                b.AddContent(62, "Delete this row?");
                Button(b, "Yes", EventCallback.Factory.Create(this, () => ConfirmDelete(true)), "btn btn-sm btn-danger");
                Button(b, "No", EventCallback.Factory.Create(this, () => ConfirmDelete(false)));
                b.CloseElement();
            }
            b.CloseElement();
        }

        protected virtual void RenderDeclarations(RenderTreeBuilder b) => b.AddContent(0, Columns);
        protected virtual void RenderTop(RenderTreeBuilder b) { }
        protected virtual bool AllowSorting => true;
        protected virtual bool PopupForm => false;
        protected virtual void RenderBeforeRow(RenderTreeBuilder b, int visibleIndex, int span) { }
        protected virtual void RenderAfterRow(RenderTreeBuilder b, object item, int visibleIndex, int span) { }
        protected virtual void RenderFooter(RenderTreeBuilder b, List<DxGridColumn> cols) { }
        protected virtual (string CssClass, string Style) CustomizeRow(int visibleIndex) => default;
        /// <summary>Content put before the first cell's value (tree list: indent and expand button).</summary>
        protected internal virtual void RenderCellPrefix(RenderTreeBuilder b, object item) { }
        protected internal virtual string CustomizeText(DxDataColumnBase c, object item, object value, string text) => text;

        void RenderRow(RenderTreeBuilder b, object item, int i, List<DxGridColumn> cols, int span)
        {
            var (css, style) = CustomizeRow(i);
            b.OpenElement(70, "tr");
            b.AddAttribute(71, "class", string.Join(" ", new[] { i == GetFocusedRowIndex() ? "table-active" : null, IsSelected(item) ? "table-primary" : null, css }.Where(s => s != null)));
            if (style != null) b.AddAttribute(72, "style", style);
            b.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, m => OnRowClick(item, m)));
            b.AddAttribute(74, "ondblclick", EventCallback.Factory.Create(this, () => RaiseRowClick(Rows.IndexOf(item), true)));
            for (int k = 0; k < cols.Count; k++)
            {
                b.OpenElement(75, "td");
                b.AddAttribute(76, "style", cols[k].CellStyle);
                var column = cols[k];
                // A plain delegate (its target is not the view), so the row's own click follows with no render between.
                if (EditOneCell) b.AddAttribute(78, "onclick", (Action)(() => clickedColumn = column));
                if (k == 0) RenderCellPrefix(b, item);
                cols[k].RenderCell(b, item, i);
                b.CloseElement();
            }
            if (span > cols.Count) b.AddMarkupContent(77, "<td></td>");
            b.CloseElement();
        }

        void RenderEditing(RenderTreeBuilder b, object item, int i, List<DxGridColumn> cols, bool buttonsCell, int span)
        {
            if (!InlineEdit)
            {
                if (item != null) RenderRow(b, item, i, cols, span);
                b.OpenElement(80, "tr");
                b.OpenElement(81, "td");
                b.AddAttribute(82, "colspan", span);
                RenderEditForm(b, item, i, cols);
                b.CloseElement();
                b.CloseElement();
                return;
            }
            b.OpenElement(83, "tr");
            b.AddAttribute(84, "class", "table-warning");
            foreach (var c in cols)
            {
                b.OpenElement(85, "td");
                var column = c;
                if (EditOneCell) b.AddAttribute(87, "onclick", EventCallback.Factory.Create(this, () => editColumn = column));
                // Cell editing: a cell with an edit template of its own shows it only when it is the clicked cell.
                if (EditOneCell && editColumn != null && c != editColumn && item != null && c is DxGridDataColumn { CellEditTemplate: not null }) c.RenderCell(b, item, i);
                else c.RenderEditCell(b, item, editModel, i);
                b.CloseElement();
            }
            if (buttonsCell)
            {
                b.OpenElement(86, "td");
                RenderEditButtons(b);
                b.CloseElement();
            }
            b.CloseElement();
        }

        internal void RenderEditButtons(RenderTreeBuilder b)
        {
            Button(b, "Save", EventCallback.Factory.Create(this, SaveChangesAsync), "btn btn-sm btn-primary me-1");
            Button(b, "Cancel", EventCallback.Factory.Create(this, CancelEditAsync));
        }

        /// <summary>The edit form: the grid's EditFormTemplate, or a labelled editor per data column.</summary>
        protected virtual void RenderEditForm(RenderTreeBuilder b, object item, int i, List<DxGridColumn> cols)
        {
            b.OpenElement(90, "div");
            b.AddAttribute(91, "class", "dx-edit-form");
            foreach (var c in cols.OfType<DxDataColumnBase>().Where(c => c.DataRowEditorVisible && !c.ReadOnly))
            {
                b.OpenElement(92, "div");
                b.AddAttribute(93, "class", "mb-2");
                b.OpenElement(94, "label");
                b.AddAttribute(95, "class", "form-label");
                b.AddContent(96, c.Caption ?? c.FieldName);
                b.CloseElement();
                c.RenderEditCell(b, item, editModel, i);
                b.CloseElement();
            }
            b.CloseElement();
            RenderEditButtons(b);
        }

        internal async Task InvokeNew() => await StartEditNewRowAsync();
        internal Task InvokeEdit(object item) => StartEditRowAsync(Rows.IndexOf(item));
    }

    /// <summary>Base of the edit event args: the row, its edit model, whether it is new, and Cancel.</summary>
    public class DataItemEventArgs
    {
        public object DataItem { get; internal set; }
        public object EditModel { get; set; }
        public bool IsNew { get; internal set; }
        public bool Cancel { get; set; }
        /// <summary>Writes the edit model's property values into the row.</summary>
        public void CopyChangesToDataItem() => DxData.CopyTo(EditModel, DataItem);
    }
}
