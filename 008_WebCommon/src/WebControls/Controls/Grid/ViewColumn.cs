using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using WebControls.Services;

namespace WebControls.Controls.Grid
{
    /// <summary>A grid column with a view button on each row: it focuses the row and presses the Edit
    /// button of the page's list tool strip, which opens the focused row.</summary>
    public class ViewColumn : DxGridDataColumn
    {
        [Inject] ControlsUIComponentsService Controls { get; set; }

        public ViewColumn()
        {
            Width = "40px";
            AllowSort = false;
            CellDisplayTemplate = context => b =>
            {
                b.OpenComponent<DxButton>(0);
                b.AddComponentParameter(1, "IconCssClass", "fa-solid fa-eye");
                b.AddComponentParameter(2, "RenderStyle", ButtonRenderStyle.Link);
                b.AddComponentParameter(3, "Click", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    context.Grid.SetFocusedRowIndex(context.VisibleIndex);
                    return Controls.ToolStripFilters?[ToolStrip.ToolStrip.ToolStripButtonType.Edit]?.PerformClick() ?? Task.CompletedTask;
                }));
                b.CloseComponent();
            };
        }
    }
}
