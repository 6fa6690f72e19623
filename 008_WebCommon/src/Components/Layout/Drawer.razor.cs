/*
 * Configures a navigation drawer layout with a fixed 240px width and CSS class, a sidebar toggle
 * read from the page's query string, and four caller-supplied content fragments for its target,
 * header, body and footer.
 */
using Microsoft.AspNetCore.Components;

namespace WebCommon.Components.Layout;

public partial class Drawer : LayoutComponentBase
{
    private string Width => "240px";
    private string CssClass => "navigation-drawer";

    /// <summary>
    /// Bound from the "toggledSidebar" query value; when the URL lacks it, the flag keeps its
    /// default of false.
    /// </summary>
    [SupplyParameterFromQuery(Name = "toggledSidebar")]
    public bool ToggledSidebar { get; set; }

    [Parameter] public RenderFragment DrawerTarget { get; set; }
    [Parameter] public RenderFragment DrawerBody { get; set; }
    [Parameter] public RenderFragment DrawerHeader { get; set; }
    [Parameter] public RenderFragment DrawerFooter { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }
}
