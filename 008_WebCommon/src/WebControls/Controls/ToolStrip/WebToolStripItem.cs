using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using static WebControls.Controls.ToolStrip.ToolStrip.ToolStripButtonType;

namespace WebControls.Controls.ToolStrip
{
    /// <summary>The tool strip of a record's page: New, Save, Delete, Print, Back and, with
    /// ShowNavigation, the buttons to the first, previous, next and last record.</summary>
    public class WebToolStripItem : ToolStrip
    {
        [Parameter] public bool ShowNavigation { get; set; } = true;

        protected override IEnumerable<ToolStripButtonType> Buttons =>
            new[] { New, Save, Delete, Print, Back }.Concat(ShowNavigation ? new[] { First, Previous, Next, Last } : []);

        protected override void BuildRenderTree(RenderTreeBuilder b) => BuildButtons(b);
    }
}
