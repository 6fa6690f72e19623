/*
 * Shows a number that grows by one on each button click, served at /counter in interactive server
 * mode so the click handler runs on the server. BuildRenderTree writes the title, the count and a
 * button whose Click callback calls IncrementCount. Blazor then re-renders the component, and the
 * new count appears.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace WebCommon.Components.Pages;

[Route("/counter")]
[Counter.ServerRenderMode]
public class Counter : ComponentBase
{
    /// <summary>
    /// Lives on the component instance, so each new instance of the page starts again at zero.
    /// </summary>
    private int currentCount = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Counter")));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<h1>Web Common Counter</h1>");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "counter-block");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "counter-content");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "counter-count");
        builder.AddContent(14, currentCount);
        builder.CloseElement();
        builder.AddMarkupContent(16, "<div class=\"counter-text\">current count</div><div class=\"counter-block-back\"></div>");
        builder.CloseElement();

        builder.OpenComponent<DxButton>(18);
        // Creating the callback with this component as receiver makes Blazor re-render it after
        // IncrementCount returns. Without that, the number on screen would not change.
        builder.AddComponentParameter(19, "Click",
            EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IncrementCount));
        builder.AddAttribute(20, "ChildContent",
            (RenderFragment<RenderFragment>)(context => content => content.AddContent(21, "Click me")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void IncrementCount()
    {

        currentCount++;
    }

    /// <summary>
    /// Nested so the class can carry its render mode as [Counter.ServerRenderMode]; the default
    /// prerendering of RenderMode.InteractiveServer is kept here.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
