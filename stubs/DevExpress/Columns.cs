/*
 * Grid and tree list columns that register with their enclosing view when initialized, report each
 * parameter change through it and leave it when disposed. The view then asks each column to render
 * its header, cells, edit cells and footer. Data columns read and write row fields by property
 * path and choose an editor by the field's type. Command columns call the view's new, edit and
 * delete actions, and selection columns bind check boxes to the view's selection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DevExpress.Blazor
{
    /// <summary>Base of every grid and tree list column. A column renders nothing itself: it registers
    /// with its view, which asks it for its header, cells, editors and footer.</summary>
    public abstract class DxGridColumn : DxComponent, IDisposable
    {
        [CascadingParameter] internal DxDataView Owner { get; set; }
        [Parameter] public string Caption { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public int MinWidth { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public int VisibleIndex { get; set; } = -1;

        protected override void OnInitialized() => Owner?.AddColumn(this);
        protected override void OnParametersSet() => Owner?.ColumnChanged(this);
        public void Dispose() => Owner?.RemoveColumn(this);
        protected override void BuildRenderTree(RenderTreeBuilder b) { }

        /// <summary>The settings the view shows; a change makes the view render again.</summary>
        internal virtual string Signature => $"{Caption}|{Width}|{Visible}|{VisibleIndex}";
        internal virtual string CellStyle => null;
        internal IGrid Grid => Owner as IGrid;
        protected internal virtual void RenderHeader(RenderTreeBuilder b) => b.AddContent(0, Caption);
        protected internal abstract void RenderCell(RenderTreeBuilder b, object item, int visibleIndex);
        protected internal virtual void RenderEditCell(RenderTreeBuilder b, object item, object editModel, int visibleIndex) { }
        protected internal virtual void RenderFooter(RenderTreeBuilder b) { }
        internal virtual bool HasFooter => false;
    }

    /// <summary>Base of the data columns: shows the FieldName value of each row formatted with
    /// DisplayFormat ("N2" or "{0:N2}"), and edits it with an editor of the field's type (a select for
    /// enums or EditSettings' combo box data, a check box for bools, a text box otherwise).</summary>
    public abstract class DxDataColumnBase : DxGridColumn
    {
        string name;
        [Parameter] public string FieldName { get; set; }
        /// <summary>The column's name; FieldName unless set.</summary>
        [Parameter] public string Name { get => name ?? FieldName; set => name = value; }
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public bool DataRowEditorVisible { get; set; } = true;
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public bool AllowSort { get; set; } = true;
        [Parameter] public GridTextAlignment TextAlignment { get; set; }
        [Parameter] public RenderFragment EditSettings { get; set; }
        internal DxComboBoxSettings ComboBoxSettings { get; set; }

        internal override string Signature => base.Signature + $"|{FieldName}|{DisplayFormat}|{DataRowEditorVisible}|{ReadOnly}|{TextAlignment}";
        internal override string CellStyle => TextAlignment == GridTextAlignment.Auto ? null : "text-align:" + TextAlignment.ToString().ToLowerInvariant();
        internal string Text(object item) => DxData.Format(DxData.Get(item, FieldName), DisplayFormat);

        internal string DisplayText(object item)
        {
            var value = DxData.Get(item, FieldName);
            var text = DxData.Format(value, DisplayFormat);
            return Owner == null ? text : Owner.CustomizeText(this, item, value, text);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            DxData.Cascade<DxDataColumnBase>(b, this, EditSettings);
        }

        protected internal override void RenderHeader(RenderTreeBuilder b) => b.AddContent(0, (Caption ?? FieldName) + Owner?.SortMark(this));

        protected internal override void RenderCell(RenderTreeBuilder b, object item, int visibleIndex)
        {
            if (DxData.Get(item, FieldName) is bool flag) CheckBox(b, flag, null);
            else b.AddContent(0, DisplayText(item));
        }

        protected internal override void RenderEditCell(RenderTreeBuilder b, object item, object editModel, int visibleIndex)
        {
            if (!DataRowEditorVisible || ReadOnly) RenderCell(b, editModel, visibleIndex);
            else RenderEditor(b, item, editModel, visibleIndex);
        }

        /// <summary>
        /// In this stub the editor is a plain HTML select, check box or text or date input, unlike
        /// DevExpress, which uses its own combo box, check box, date and spin editors.
        /// </summary>
        protected virtual void RenderEditor(RenderTreeBuilder b, object item, object editModel, int visibleIndex)
        {
            var type = DxData.TypeOf(editModel, FieldName) ?? typeof(string);
            var t = Nullable.GetUnderlyingType(type) ?? type;
            var value = DxData.Get(editModel, FieldName);
            var combo = ComboBoxSettings;
            if (combo != null || t.IsEnum)
            {
                var options = combo != null ? DxData.Items(combo.Data) : Enum.GetValues(t).Cast<object>().ToList();
                b.OpenElement(10, "select");
                b.AddAttribute(11, "class", "form-select form-select-sm");
                b.AddAttribute(12, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    var k = int.Parse((string)e.Value!);
                    Set(editModel, k < 0 ? null : combo != null ? combo.ValueOf(options[k]) : options[k]);
                }));
                b.AddMarkupContent(13, "<option value=\"-1\"></option>");
                for (int k = 0; k < options.Count; k++)
                {
                    var v = combo != null ? combo.ValueOf(options[k]) : options[k];
                    b.OpenElement(14, "option");
                    b.AddAttribute(15, "value", k);
                    b.AddAttribute(16, "selected", Equals(v, value));
                    b.AddContent(17, combo != null ? combo.TextOf(options[k]) : options[k].ToString());
                    b.CloseElement();
                }
                b.CloseElement();
            }
            else if (t == typeof(bool)) CheckBox(b, value is true, EventCallback.Factory.Create<ChangeEventArgs>(this, e => Set(editModel, e.Value)));
            else
            {
                b.OpenElement(20, "input");
                b.AddAttribute(21, "class", "form-control form-control-sm");
                b.AddAttribute(22, "type", t == typeof(DateTime) || t == typeof(DateOnly) ? "date" : "text");
                b.AddAttribute(23, "value", value is DateTime d ? d.ToString("yyyy-MM-dd") : value is DateOnly o ? o.ToString("yyyy-MM-dd") : System.Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture));
                b.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Set(editModel, e.Value)));
                b.CloseElement();
            }
        }

        void Set(object model, object value)
        {
            // In this stub, text that does not parse is dropped and leaves the field unchanged,
            // with no message shown to the user.
            try { DxData.Set(model, FieldName, value); }
            catch (FormatException) { }
        }

        static void CheckBox(RenderTreeBuilder b, bool value, EventCallback<ChangeEventArgs>? onchange)
        {
            b.OpenElement(30, "input");
            b.AddAttribute(31, "type", "checkbox");
            b.AddAttribute(32, "checked", value);
            if (onchange == null) b.AddAttribute(33, "disabled", true);
            else b.AddAttribute(34, "onchange", onchange.Value);
            b.CloseElement();
        }
    }

    public class DxGridDataColumn : DxDataColumnBase
    {
        [Parameter] public int GroupIndex { get; set; } = -1;
        [Parameter] public RenderFragment<GridDataColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }
        [Parameter] public RenderFragment<GridDataColumnCellEditTemplateContext> CellEditTemplate { get; set; }
        [Parameter] public RenderFragment<GridColumnFooterTemplateContext> FooterTemplate { get; set; }
        [Parameter] public RenderFragment<GridDataColumnGroupRowTemplateContext> GroupRowTemplate { get; set; }

        internal override string Signature => base.Signature + "|" + GroupIndex;
        internal override bool HasFooter => FooterTemplate != null;

        protected internal override void RenderCell(RenderTreeBuilder b, object item, int visibleIndex)
        {
            if (CellDisplayTemplate == null) { base.RenderCell(b, item, visibleIndex); return; }
            b.AddContent(40, CellDisplayTemplate(new GridDataColumnCellDisplayTemplateContext
            { Grid = Grid, DataItem = item, VisibleIndex = visibleIndex, Value = DxData.Get(item, FieldName), DisplayText = DisplayText(item) }));
        }

        protected override void RenderEditor(RenderTreeBuilder b, object item, object editModel, int visibleIndex)
        {
            if (CellEditTemplate == null) { base.RenderEditor(b, item, editModel, visibleIndex); return; }
            b.AddContent(41, CellEditTemplate(new GridDataColumnCellEditTemplateContext
            { Grid = Grid, DataItem = item ?? editModel, EditModel = editModel, VisibleIndex = visibleIndex }));
        }

        protected internal override void RenderFooter(RenderTreeBuilder b) => b.AddContent(42, FooterTemplate?.Invoke(new GridColumnFooterTemplateContext { Grid = Grid }));
    }

    /// <summary>New / Edit / Delete buttons (or the given templates); Save / Cancel on the edited row.</summary>
    public class DxGridCommandColumn : DxGridColumn
    {
        [Parameter] public RenderFragment<GridCommandColumnHeaderTemplateContext> HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<GridCommandColumnCellDisplayTemplateContext> CellDisplayTemplate { get; set; }
        [Parameter] public RenderFragment<GridCommandColumnCellEditTemplateContext> CellEditTemplate { get; set; }

        protected internal override void RenderHeader(RenderTreeBuilder b)
        {
            if (HeaderTemplate != null) b.AddContent(0, HeaderTemplate(new GridCommandColumnHeaderTemplateContext { Grid = Grid }));
            else Button(b, "New", EventCallback.Factory.Create(this, Owner.InvokeNew));
        }

        protected internal override void RenderCell(RenderTreeBuilder b, object item, int visibleIndex)
        {
            if (CellDisplayTemplate != null)
            {
                b.AddContent(0, CellDisplayTemplate(new GridCommandColumnCellDisplayTemplateContext { Grid = Grid, DataItem = item, VisibleIndex = visibleIndex }));
                return;
            }
            Button(b, "Edit", EventCallback.Factory.Create(this, () => Owner.InvokeEdit(item)), "btn btn-sm btn-link");
            Button(b, "Delete", EventCallback.Factory.Create(this, () => Owner.ShowRowDeleteConfirmation(visibleIndex)), "btn btn-sm btn-link");
        }

        protected internal override void RenderEditCell(RenderTreeBuilder b, object item, object editModel, int visibleIndex)
        {
            if (CellEditTemplate != null)
                b.AddContent(0, CellEditTemplate(new GridCommandColumnCellEditTemplateContext { Grid = Grid, DataItem = item ?? editModel, EditModel = editModel, VisibleIndex = visibleIndex }));
            else Owner.RenderEditButtons(b);
        }
    }

    /// <summary>A check box per row bound to its selection; the header one selects all rows.</summary>
    public class DxGridSelectionColumn : DxGridColumn
    {
        protected internal override void RenderHeader(RenderTreeBuilder b)
        {
            if (!Owner.Multiple) return;
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "checked", Owner.AllSelected);
            b.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Owner.SelectAll(e.Value is true)));
            b.CloseElement();
        }

        protected internal override void RenderCell(RenderTreeBuilder b, object item, int visibleIndex)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "checked", Owner.IsSelected(item));
            b.AddEventStopPropagationAttribute(3, "onclick", true);
            b.AddAttribute(4, "onchange", EventCallback.Factory.Create(this, () => Owner.ToggleSelection(item)));
            b.CloseElement();
        }

        protected internal override void RenderEditCell(RenderTreeBuilder b, object item, object editModel, int visibleIndex) => RenderCell(b, item, visibleIndex);
    }

    /// <summary>Edit settings of a data column: its editor is a select of Data's items.</summary>
    public class DxComboBoxSettings : ComponentBase
    {
        [CascadingParameter] internal DxDataColumnBase Column { get; set; }
        [Parameter] public object Data { get; set; }
        [Parameter] public string TextFieldName { get; set; }
        [Parameter] public string ValueFieldName { get; set; }

        protected override void OnParametersSet() { if (Column != null) Column.ComboBoxSettings = this; }
        internal string TextOf(object item) => TextFieldName == null ? item?.ToString() : DxData.Format(DxData.Get(item, TextFieldName), null);
        internal object ValueOf(object item) => ValueFieldName == null ? item : DxData.Get(item, ValueFieldName);
    }

    /// <summary>A total shown in the grid's footer under the column of FieldName.</summary>
    public class DxGridSummaryItem : ComponentBase, IDisposable
    {
        [CascadingParameter] internal DxDataView Owner { get; set; }
        [Parameter] public string FieldName { get; set; }
        [Parameter] public GridSummaryItemType SummaryType { get; set; }

        protected override void OnInitialized() => (Owner as DxGrid)?.AddSummary(this, true);
        public void Dispose() => (Owner as DxGrid)?.AddSummary(this, false);
    }
}
