/*
 * Imitates a pivot table by grouping Data's items on the Row and Column fields and rendering each
 * group's summaries as plain table cells, with a total column per Data field and a grand total
 * row.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace DevExpress.Blazor.PivotTable
{
    public enum PivotTableArea { Row, Column, Data, Filter }
    public enum PivotTableSummaryType { Sum, Count, Avg, Min, Max }
    public enum PivotTableSortOrder { Ascending, Descending }
    public enum PivotTableVirtualScrollingMode { VirtualScrollingAll }

    /// <summary>A pivot table of Data: one row per distinct combination of the Row fields' values,
    /// one column per combination of the Column fields' values and Data field, each cell the Data
    /// field's summary over the items of its row and column, with totals.</summary>
    public class DxPivotTable : DxComponent
    {
        [Parameter] public object Data { get; set; }
        [Parameter] public RenderFragment Fields { get; set; }
        /// <summary>
        /// VirtualScrollingEnabled and VirtualScrollingMode are never read in this stub, so every
        /// row is rendered at once, unlike the DevExpress pivot table, which renders only the rows
        /// in view when virtual scrolling is on.
        /// </summary>
        [Parameter] public bool VirtualScrollingEnabled { get; set; }
        [Parameter] public PivotTableVirtualScrollingMode VirtualScrollingMode { get; set; }
        internal readonly List<DxPivotTableField> fields = new();

        internal void Add(DxPivotTableField f, bool add)
        {
            if (add) fields.Add(f); else fields.Remove(f);
            StateHasChanged();
        }

        List<DxPivotTableField> In(PivotTableArea area) =>
            fields.Where(f => f.Visible && f.Area == area).Select((f, i) => (f, i)).OrderBy(x => x.f.AreaIndex >= 0 ? x.f.AreaIndex : x.i).Select(x => x.f).ToList();

        static string Key(object item, List<DxPivotTableField> by) => string.Join("\u001f", by.Select(f => f.Text(item)));

        /// <summary>The groups of items by the fields' values, ordered by each field's value and SortOrder.</summary>
        static List<IGrouping<string, object>> Groups(List<object> items, List<DxPivotTableField> by)
        {
            IEnumerable<IGrouping<string, object>> g = items.GroupBy(i => Key(i, by));
            IOrderedEnumerable<IGrouping<string, object>> o = null;
            foreach (var f in by)
            {
                Func<IGrouping<string, object>, object> key = x => DxData.Get(x.First(), f.Field);
                var desc = f.SortOrder == PivotTableSortOrder.Descending;
                var c = DxDataView.ValueComparer.Instance;
                o = o == null ? (desc ? g.OrderByDescending(key, c) : g.OrderBy(key, c)) : (desc ? o.ThenByDescending(key, c) : o.ThenBy(key, c));
            }
            return (o ?? g).ToList();
        }

        internal static string Summary(IEnumerable<object> items, DxPivotTableField f)
        {
            var values = items.Select(i => DxData.Get(i, f.Field)).Where(v => v != null).ToList();
            if (f.SummaryType == PivotTableSummaryType.Count) return values.Count.ToString();
            if (values.Count == 0) return "";
            object v = f.SummaryType switch
            {
                PivotTableSummaryType.Sum => values.Sum(DxData.ToDecimal),
                PivotTableSummaryType.Avg => values.Average(DxData.ToDecimal),
                PivotTableSummaryType.Min => values.Min(DxDataView.ValueComparer.Instance),
                _ => values.Max(DxDataView.ValueComparer.Instance),
            };
            return DxData.Format(v, f.ValueFormat);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxPivotTable>(b, this, Fields);
            var items = DxData.Items(Data);
            var (rows, cols, data) = (In(PivotTableArea.Row), In(PivotTableArea.Column), In(PivotTableArea.Data));
            var colGroups = cols.Count == 0 ? new List<IGrouping<string, object>>() : Groups(items, cols);
            Open(b, "table", "table table-sm table-bordered");
            b.OpenElement(10, "thead");
            b.OpenElement(11, "tr");
            foreach (var f in rows) Cell(b, "th", f.Caption ?? f.Field);
            foreach (var g in colGroups)
                foreach (var f in data) Cell(b, "th", string.Join(" / ", cols.Select(c => c.Text(g.First()))) + (data.Count > 1 ? " - " + f.Caption : ""));
            foreach (var f in data) Cell(b, "th", cols.Count > 0 ? "Total " + f.Caption : f.Caption ?? f.Field);
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(12, "tbody");
            foreach (var g in Groups(items, rows))
            {
                b.OpenElement(13, "tr");
                foreach (var f in rows) Cell(b, "td", f.Text(g.First()));
                foreach (var cg in colGroups)
                    foreach (var f in data) Cell(b, "td", Summary(g.Where(i => Key(i, cols) == cg.Key), f));
                foreach (var f in data) Cell(b, "td", Summary(g, f));
                b.CloseElement();
            }
            b.OpenElement(14, "tr");
            b.AddAttribute(15, "class", "fw-bold");
            if (rows.Count > 0) { Cell(b, "td", "Grand Total"); foreach (var _ in rows.Skip(1)) Cell(b, "td", ""); }
            foreach (var cg in colGroups)
                foreach (var f in data) Cell(b, "td", Summary(cg, f));
            foreach (var f in data) Cell(b, "td", Summary(items, f));
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        static void Cell(RenderTreeBuilder b, string tag, string text)
        {
            b.OpenElement(20, tag);
            b.AddContent(21, text);
            b.CloseElement();
        }
    }

    public class DxPivotTableField : ComponentBase, IDisposable
    {
        [CascadingParameter] internal DxPivotTable Pivot { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public PivotTableArea Area { get; set; }
        [Parameter] public int AreaIndex { get; set; } = -1;
        [Parameter] public PivotTableSortOrder SortOrder { get; set; }
        [Parameter] public PivotTableSummaryType SummaryType { get; set; }
        /// <summary>Format of the field's values ("d", "{0:N2}").</summary>
        [Parameter] public string ValueFormat { get; set; }
        [Parameter] public bool Visible { get; set; } = true;

        internal string Text(object item) => DxData.Format(DxData.Get(item, Field), ValueFormat);
        protected override void OnInitialized() => Pivot?.Add(this, true);
        public void Dispose() => Pivot?.Add(this, false);
    }
}
