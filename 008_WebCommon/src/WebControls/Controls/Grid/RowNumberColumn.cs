using DevExpress.Blazor;

namespace WebControls.Controls.Grid
{
    /// <summary>A grid column that numbers the rows shown, from 1 (an edited row keeps its number).</summary>
    public class RowNumberColumn : DxGridDataColumn
    {
        public RowNumberColumn()
        {
            Width = "40px";
            AllowSort = false;
            DataRowEditorVisible = false;
            CellDisplayTemplate = context => b => b.AddContent(0, context.VisibleIndex + 1);
        }
    }
}
