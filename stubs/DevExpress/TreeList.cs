/*
 * Imitates DevExpress's Blazor tree list on top of the shared DxDataView grid. BuildRows walks the
 * parent-key lookup depth first from the root rows and records each row's level and whether it has
 * children. RenderCellPrefix uses that record to indent a row and draw its expand button, and the
 * button flips the row's key in the toggled set and refreshes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    public interface ITreeList
    {
        object GetDataItem(int visibleIndex);
        int GetFocusedRowIndex();
        void SetFocusedRowIndex(int visibleIndex);
        int GetVisibleRowCount();
    }

    /// <summary>A grid of a flat Data list shown as a tree: a row's parent is the row whose
    /// KeyFieldName value equals its ParentKeyFieldName value; rows with no such parent are roots.
    /// Rows expand and collapse (all expanded with ShowAllRows); the filter row lists the matching
    /// rows flat. Inline edit mode edits the clicked row in place.</summary>
    public class DxTreeList : DxDataView, ITreeList
    {
        [Parameter] public string ParentKeyFieldName { get; set; }
        [Parameter] public bool ShowAllRows { get; set; }
        [Parameter] public TreeListSelectionMode SelectionMode { get; set; } = TreeListSelectionMode.Multiple;
        [Parameter] public TreeListEditMode EditMode { get; set; }
        [Parameter] public EventCallback<TreeListRowClickEventArgs> RowClick { get; set; }
        [Parameter] public EventCallback<TreeListRowClickEventArgs> RowDoubleClick { get; set; }
        [Parameter] public EventCallback<TreeListFocusedRowChangedEventArgs> FocusedRowChanged { get; set; }
        [Parameter] public EventCallback<TreeListCustomizeEditModelEventArgs> CustomizeEditModel { get; set; }
        [Parameter] public EventCallback<TreeListEditModelSavingEventArgs> EditModelSaving { get; set; }

        readonly HashSet<object> toggled = new();
        readonly Dictionary<object, (int Level, bool HasChildren)> shape = new(ReferenceEqualityComparer.Instance);

        protected override bool MultipleSelection => SelectionMode == TreeListSelectionMode.Multiple;
        protected override bool InlineEdit => EditMode == TreeListEditMode.Inline;
        protected override bool EditOnClick => InlineEdit;

        protected override DataItemEventArgs CreateArgs(EditStep step) => step switch
        {
            EditStep.Customize => new TreeListCustomizeEditModelEventArgs(),
            EditStep.Saving => new TreeListEditModelSavingEventArgs(),
            _ => new DataItemEventArgs(),
        };

        protected override Task Raise(DataItemEventArgs e) => e switch
        {
            TreeListCustomizeEditModelEventArgs a => CustomizeEditModel.InvokeAsync(a),
            TreeListEditModelSavingEventArgs a => EditModelSaving.InvokeAsync(a),
            _ => Task.CompletedTask,
        };

        protected override Task RaiseRowClick(int visibleIndex, bool twice) =>
            (twice ? RowDoubleClick : RowClick).InvokeAsync(new TreeListRowClickEventArgs { TreeList = this, VisibleIndex = visibleIndex, DataItem = GetDataItem(visibleIndex) });

        protected override Task RaiseFocusedRowChanged(int visibleIndex) =>
            FocusedRowChanged.InvokeAsync(new TreeListFocusedRowChangedEventArgs { TreeList = this, VisibleIndex = visibleIndex, DataItem = GetDataItem(visibleIndex) });

        object KeyOf(object item) => string.IsNullOrEmpty(KeyFieldName) ? item : DxData.Get(item, KeyFieldName) ?? item;
        bool Expanded(object item) => ShowAllRows != toggled.Contains(KeyOf(item));

        protected override List<object> BuildRows()
        {
            shape.Clear();
            if (filters.Values.Any(v => !string.IsNullOrEmpty(v))) return base.BuildRows();
            var items = Order(DxData.Items(Data), SortKeys()).ToList();
            var keys = items.Select(KeyOf).ToHashSet();
            var root = new object();
            var children = items.ToLookup(i => DxData.Get(i, ParentKeyFieldName) is { } p && keys.Contains(p) && !Equals(p, KeyOf(i)) ? p : root);
            var list = new List<object>();
            void Walk(object parent, int level)
            {
                foreach (var item in children[parent])
                {
                    if (shape.ContainsKey(item)) continue;
                    var hasChildren = children[KeyOf(item)].Any();
                    shape[item] = (level, hasChildren);
                    list.Add(item);
                    if (hasChildren && Expanded(item)) Walk(KeyOf(item), level + 1);
                }
            }
            Walk(root, 0);
            return list;
        }

        protected internal override void RenderCellPrefix(RenderTreeBuilder b, object item)
        {
            if (!shape.TryGetValue(item, out var s)) return;
            b.OpenElement(0, "span");
            b.AddAttribute(1, "style", $"display:inline-block;width:{s.Level * 1.25 + 1.25}em");
            if (s.HasChildren)
            {
                b.OpenElement(2, "button");
                b.AddAttribute(3, "type", "button");
                b.AddAttribute(4, "class", "btn btn-sm btn-link p-0");
                b.AddEventStopPropagationAttribute(5, "onclick", true);
                b.AddAttribute(6, "onclick", EventCallback.Factory.Create(this, () => { var k = KeyOf(item); if (!toggled.Remove(k)) toggled.Add(k); Refresh(); }));
                b.AddContent(7, Expanded(item) ? "▾" : "▸");
                b.CloseElement();
            }
            b.CloseElement();
        }

        /// <summary>
        /// Footer cells show only each column's FooterTemplate; the real tree list can also show
        /// total summaries, which this stub lacks.
        /// </summary>
        protected override void RenderFooter(RenderTreeBuilder b, List<DxGridColumn> cols)
        {
            if (!cols.Any(c => c.HasFooter)) return;
            b.OpenElement(0, "tfoot");
            b.OpenElement(1, "tr");
            foreach (var c in cols)
            {
                b.OpenElement(2, "td");
                c.RenderFooter(b);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class DxTreeListDataColumn : DxDataColumnBase
    {
        [Parameter] public RenderFragment<TreeListColumnFooterTemplateContext> FooterTemplate { get; set; }
        internal override bool HasFooter => FooterTemplate != null;
        protected internal override void RenderFooter(RenderTreeBuilder b) => b.AddContent(0, FooterTemplate?.Invoke(new TreeListColumnFooterTemplateContext { TreeList = Owner as ITreeList }));
    }

    public class DxTreeListSelectionColumn : DxGridSelectionColumn { }

    public class TreeListRowContext
    {
        public ITreeList TreeList { get; internal set; }
        public object DataItem { get; internal set; }
        public int VisibleIndex { get; internal set; }
    }

    public class TreeListRowClickEventArgs : TreeListRowContext { }
    public class TreeListFocusedRowChangedEventArgs : TreeListRowContext { }
    public class TreeListColumnFooterTemplateContext : TreeListRowContext { }
    public class TreeListCustomizeEditModelEventArgs : DataItemEventArgs { }
    public class TreeListEditModelSavingEventArgs : DataItemEventArgs { }
}
