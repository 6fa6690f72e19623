/*
 * A test page that wraps its content in a WebNavPanel, with two-way bindings for the panel's
 * collapsed state and a text box value. Each binding passes a value plus a Changed callback that
 * writes the field back, and the callback is bound to this component, so the page re-renders with
 * the new value. The route can supply PageMode, and the body prints PageMode and Kind. It runs
 * interactively on the server without prerendering.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Dynamic;
using System.Linq.Expressions;
using WebControls.Controls;

using Data.VO.Online;
using WebCommon.Services.Page;
using WebCommon.Base;

namespace WebCommon.Components.Pages;

[PageInfo(WebMenuVO.PageRoutes.Test, true)]
[Route("/Test")]
[Route("/Test/{PageMode}")]
[PageTest.ServerRenderMode]
public class PageTest : PageBase
{
    /// <summary>
    /// Written by the IsCollapsedChanged callback and passed back to the panel as IsCollapsed on
    /// the next render.
    /// </summary>
    public bool isNavPanelCollapsed { get; set; } = false;
    /// <summary>
    /// Receives the text typed into the tbCode box through its ValueChanged callback.
    /// </summary>
    public string? testLabel;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WebNavPanel>(0);
        builder.AddComponentParameter(1, "IsCollapsed", isNavPanelCollapsed);
        builder.AddComponentParameter(2, "IsCollapsedChanged",
            EventCallback.Factory.Create<bool>(this, value => isNavPanelCollapsed = value));
        builder.AddAttribute(3, "HeaderTemplate", (RenderFragment)(header =>
        {
            header.AddMarkupContent(4, "<h2>Test Page</h2>");
            header.OpenComponent<WebDxTextBox<string>>(5);
            // The caption is the literal text "testLabel", not the field's value.
            header.AddComponentParameter(6, "Caption", "testLabel");
            header.AddComponentParameter(7, "Name", "tbCode");
            header.AddComponentParameter(8, "ReadOnly", false);
            header.AddComponentParameter(9, "ColSpan", 6);
            header.AddComponentParameter(10, "Value", testLabel);
            header.AddComponentParameter(11, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => testLabel = value));
            header.CloseComponent();
        }));
        builder.AddAttribute(12, "BodyTemplate", (RenderFragment)(body =>
        {
            body.AddMarkupContent(13, "<h3>Page Test Component</h3>");
            body.OpenElement(14, "p");
            body.AddContent(15, "PageMode: ");
            // Comes from the second route segment. For /Test/edit this prints "edit"; for plain
            // /Test it prints nothing.
            body.AddContent(16, PageMode);
            body.CloseElement();
            body.OpenElement(18, "p");
            body.AddContent(19, "Kind: ");
            // A set Kind prints its enum member name; an unset one prints the word "null".
            body.AddContent(20, Kind.HasValue ? Kind.ToString() : "null");
            body.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            string _PageMode = PageMode;
        }
        catch (Exception ex)
        {
            // Passes any exception to ShowException, inherited from PageBase, together with the
            // text "Error".
            ShowException(ex, "Error");
        }
    }

    async Task clickbtn(Microsoft.AspNetCore.Components.Web.MouseEventArgs args)
    {
        StateHasChanged();
    }

    /// <summary>
    /// Neither route template has a Kind segment, so reaching the page by address alone leaves it
    /// null.
    /// </summary>
    [Parameter]
    public Data.VO.HR.Salary.SalaryOnceOffVO.Kinds? Kind { get; set; }

    [Parameter]
    public string? PageMode { get; set; }

    /// <summary>
    /// The false argument turns off prerendering, so the page renders only once the interactive
    /// circuit is running.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
