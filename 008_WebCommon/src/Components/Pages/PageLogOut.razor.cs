/*
 * Renders a logout page that runs interactively on the server without prerendering and signs the
 * user out in the browser. Initialization loads the website settings. After the first render, the
 * page clears the session keys and calls a JavaScript function to expire the Username and Password
 * cookies. It then reads both cookies back: if either remains, the page reloads; otherwise it
 * waits briefly and force-loads the public page or the home route. The rendered markup includes
 * the script that defines deleteCookie, so the JavaScript calls depend on that render having
 * happened.
 */
using Data.VO.Online;
using DevExpress.DataProcessing.InMemoryDataProcessor.WhatIfAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using WebCommon.Base;
using WebCommon.Services.Page;

namespace WebCommon.Components.Pages;


[PageInfo(true)]
[Route("/Logout")]
[PageLogOut.ServerRenderModeWithoutPrerender]
public class PageLogOut : PageBase, IDisposable
{
    /// <summary>
    /// Expires a cookie by giving it a past expiry date with path=/. It is emitted as markup at the
    /// end of the render tree, so deleteCookie exists in the browser only after the first render.
    /// </summary>
    private const string DeleteCookieScript =
        "<script>\r\n    function deleteCookie(name) {\r\n        document.cookie = name + \"=; expires=Thu, 01 Jan 1970 00:00:00 UTC; path=/;\";\r\n    }\r\n</script>";

    /// <summary>
    /// Set only by Dispose; checked before starting logout and before every JavaScript call.
    /// </summary>
    private bool _disposed;
    [Inject] ILogger<PageLogOut> Logger {  get; set; } = null!;
    [Inject] NavigationManager NavigationManager {  get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    private WebsiteSettingsVO? _websiteSettings;
    private readonly FDM.Online.WebsiteFDM _websiteFdm = new();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _websiteSettings = _websiteFdm.GetWebsiteSettings();
        }
        catch (Exception ex)
        {
            // On failure _websiteSettings stays null, so the redirect later falls back to the home
            // route.
            ShowException(ex, "Error");
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Running only on the first render keeps logout to a single pass per page load.
        if (firstRender && !_disposed)
        {
            try { await PerformLogout(); }
            catch (Exception ex) { ShowException(ex, "Error"); }
        }
    }

    private async Task PerformLogout()
    {
        try
        {
            await SessionService.LogOutUserSessionKeys();
            await SafeJSInvoke("deleteCookie", "Username");
            await SafeJSInvoke("deleteCookie", "Password");
            StateHasChanged();

            string remainingUsername = SessionService.GetCookie("Username");
            string remainingPassword = SessionService.GetCookie("Password");

            // If either cookie still reads non-empty, a forced reload loads /Logout again, so the
            // whole logout pass repeats.
            if (!string.IsNullOrEmpty(remainingUsername) || !string.IsNullOrEmpty(remainingPassword))
            {
                NavigationManager.Refresh(true);
                return;
            }

            Logger.LogInformation("User logged out successfully");

            await Task.Delay(500);

            // Both branches force a full page load and then refresh, rather than navigating within
            // the current circuit.
            if (_websiteSettings?.PublicPage is not null)
            {
                NavigateTo(_websiteSettings.PublicPage, forceLoad: true);
                NavigationManager.Refresh(true);
            }
            else
            {
                NavigateTo(Data.VO.Online.WebMenuVO.PageRoutes.Home, forceLoad: true);
                NavigationManager.Refresh(true);
            }

        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Error during logout");
            // Any failure in the sequence above, including the session-key logout, ends on the
            // error page with the exception message.
            NavigateToErroPage(ex.Message);
        }
    }

    /// <summary>
    /// Swallows the exceptions raised when the circuit is gone, the call is cancelled or the
    /// component is disposed, so a missing browser connection does not abort the logout.
    /// </summary>
    private async Task SafeJSInvoke(string method, params object[] args)
    {
        try
        {
            if (!_disposed && JS != null)
                await JS.InvokeVoidAsync(method, args);
        }
        catch (JSDisconnectedException) { }
        catch (TaskCanceledException) { }
        catch (ObjectDisposedException) { }
    }

    public void Dispose()
    {
        _disposed = true;
    }

    /// <summary>
    /// Sequence numbers are fixed literals. Each OpenElementWithClass call uses two of them, so
    /// numbering goes 0, 2, 4, 6. The ten opened elements are matched by ten CloseElement calls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        OpenElementWithClass(builder, 0, "div", "container mt-5");
        OpenElementWithClass(builder, 2, "div", "row justify-content-center");
        OpenElementWithClass(builder, 4, "div", "col-md-6");
        OpenElementWithClass(builder, 6, "div", "card");

        OpenElementWithClass(builder, 8, "div", "card-header bg-warning text-dark");
        OpenElementWithClass(builder, 10, "h3", "mb-0");
        builder.AddContent(12, Data.Localization.Resources.LoggingOut);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\r\n                ");

        OpenElementWithClass(builder, 14, "div", "card-body text-center");
        builder.OpenElement(16, "p");
        builder.AddContent(17, Data.Localization.Resources.PleaseWait);
        builder.CloseElement();
        builder.AddMarkupContent(18, "\r\n                    ");

        OpenElementWithClass(builder, 19, "div", "spinner-border text-primary");
        builder.AddAttribute(21, "role", "status");
        OpenElementWithClass(builder, 22, "span", "visually-hidden");
        builder.AddContent(24, Data.Localization.Resources.Loading);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(25, "\r\n\r\n");
        builder.AddMarkupContent(26, DeleteCookieScript);
    }

    /// <summary>
    /// Uses sequence for the element and sequence + 1 for the class attribute, so callers must skip
    /// the next number.
    /// </summary>
    private static void OpenElementWithClass(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
    {
        builder.OpenElement(sequence, elementName);
        builder.AddAttribute(sequence + 1, "class", cssClass);
    }

    private sealed class ServerRenderModeWithoutPrerenderAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns off prerendering, so interop with the browser is available when the
        /// first render completes.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
