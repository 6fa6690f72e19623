/*
 * Shows an error page with a message and a source address taken from the query string, plus a
 * request identifier when one exists. OnInitializedAsync fills the identifier, and BuildRenderTree
 * renders the page along with a script that defines window.getCurrentRoute. After the first
 * render, OnAfterRenderAsync reads the browser's full address through that function. It navigates
 * to that address again when the query names ErrorMessage or SourceUrl but the matching parameter
 * is still null. The page runs interactively on the server without prerendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using System.Diagnostics;

using WebCommon.Base;
using WebCommon.Services.Page;

using Data.VO.Online;
using Microsoft.AspNetCore.Http;

namespace WebCommon.Components.Pages;

[PageInfo(WebMenuVO.PageRoutes.Error, true)]
[Route("/Error")]
[Error.ServerRenderMode]
public class Error : PageBase
{
    /// <summary>
    /// Null when no HTTP context is cascaded, in which case the trace fallback in
    /// OnInitializedAsync also gives null.
    /// </summary>
    [CascadingParameter] private HttpContext? HttpContext { get; set; }

    [SupplyParameterFromQuery]
    public string? ErrorMessage { get; set; }

    [SupplyParameterFromQuery]
    public string? SourceUrl { get; set; }

    private string RequestId { get; set; }
    /// <summary>
    /// False for a null or empty RequestId, which hides the whole Request ID paragraph.
    /// </summary>
    private bool ShowRequestId => !string.IsNullOrEmpty(RequestId);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Error")));
        builder.CloseComponent();

        builder.AddMarkupContent(4, "<h1 class=\"text-danger\">Error.</h1>");
        builder.AddMarkupContent(5, "<h2 class=\"text-danger\">An error occurred while processing your request.</h2>");

        builder.OpenElement(6, "h3");
        builder.AddAttribute(7, "class", "text-danger");
        // AddContent encodes the string, so a query message containing tags appears as text, not
        // markup; a null message leaves the heading empty.
        builder.AddContent(8, ErrorMessage);
        builder.CloseElement();

        builder.OpenElement(10, "h4");
        builder.AddAttribute(11, "class", "text-info");
        builder.AddContent(12, SourceUrl);
        builder.CloseElement();

        if (ShowRequestId)
        {
            builder.OpenElement(13, "p");
            builder.AddMarkupContent(14, "<strong>Request ID:</strong> ");
            builder.OpenElement(15, "code");
            builder.AddContent(16, RequestId);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.AddMarkupContent(17, "<h3>Development Mode</h3>");
        builder.AddMarkupContent(18, "<p>Swapping to <strong>Development</strong> environment will display more detailed information about the error that occurred.</p>");
        builder.AddMarkupContent(19, "<p><strong>The Development environment shouldn't be enabled for deployed applications.</strong> It can result in displaying sensitive information from exceptions to end users. For local debugging, enable the <strong>Development</strong> environment by setting the <strong>ASPNETCORE_ENVIRONMENT</strong> environment variable to <strong>Development</strong> and restarting the app.</p>");
        // Defines the function that OnAfterRenderAsync calls through JS interop. It exists in the
        // page only after rendering, which is why the call waits for the first render.
        builder.AddMarkupContent(20, "<script>window.getCurrentRoute = () => { return window.location.href; };</script>");
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The running Activity's Id wins when there is one; only without an Activity is the
            // HTTP trace identifier used.
            RequestId = Activity.Current?.Id ?? HttpContext?.TraceIdentifier;
            StateHasChanged();
        }
        catch (Exception ee)
        {
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Returns the whole browser address, query included.
            string Url = await JSRuntime.InvokeAsync<string>("getCurrentRoute");

            // Because && binds tighter than ||, this reads as (ErrorMessage null and the address
            // contains "ErrorMessage") or (SourceUrl null and the address contains "SourceUrl").
            // For example, /Error?SourceUrl=x with SourceUrl still null navigates to the same
            // address without a full reload. The Contains checks are case-sensitive.
            if (ErrorMessage == null && Url.Contains("ErrorMessage") || SourceUrl == null && Url.Contains("SourceUrl"))
                NavigationManager.NavigateTo(Url, forceLoad: false, replace: false);
        }
    }

    [Inject]
    private IJSRuntime JSRuntime { get; set; }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// The false argument turns off prerendering, so the lifecycle runs only in the interactive
        /// circuit, where JS interop calls can succeed.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
