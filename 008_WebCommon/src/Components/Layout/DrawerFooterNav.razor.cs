/*
 * Drives a navigation drawer footer that expands and collapses, shows a log in or log out label,
 * and switches culture. After the first render it hands its element and a .NET reference to
 * JavaScript, which calls CollapseFromOutsideClick when a click lands outside the element.
 * DisposeAsync unregisters that handler and releases the reference.
 */
using Data.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using System.Globalization;
using WebCommon.Services;
using WebControls.Base;

namespace WebCommon.Components.Layout;

public partial class DrawerFooterNav : IAsyncDisposable
{
    [Inject]
    private IJSRuntime JS { get; set; } = null!;

    [Inject]
    private SessionService SessionService { get; set; } = null!;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = null!;

    private bool _isFooterExpanded;

    private ElementReference _navElement;
    private DotNetObjectReference<DrawerFooterNav>? _dotNetRef;

    protected string FooterActionsCss =>
        $"drawer-footer-actions {(_isFooterExpanded ? "expanded" : "collapsed")}";

    protected string FooterBrandCss =>
        $"drawer-footer-brand {(_isFooterExpanded ? "expanded" : "collapsed")}";

    void ToggleFooter() => _isFooterExpanded = !_isFooterExpanded;

    private string CurrentPath => new Uri(NavigationManager.Uri).LocalPath;

    private bool IsLoginPage => CurrentPath.Equals("/login", StringComparison.OrdinalIgnoreCase);
    private string btnLoginText
    {
        get
        {
            return SessionService.IsPrivateUser
                ? Resources.LogOut
                : Resources.LogIn;
        }
    }

    /// <summary>
    /// Removes every "Web" from the entry assembly name, so "ShopWeb" becomes "Shop". It is empty
    /// when there is no entry assembly or name.
    /// </summary>
    private string? ProjectName
        => System.Reflection
            .Assembly
            .GetEntryAssembly()
            ?.GetName()
            .Name?
            .Replace("Web", "") ?? String.Empty;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Registration happens only on the first render, because _navElement is bound only
            // once the element has rendered.
            _dotNetRef = DotNetObjectReference.Create(this);

            await JS.InvokeVoidAsync(
                "drawerFooterNav.registerOutsideClick",
                _navElement,
                _dotNetRef);
        }
    }

    [JSInvokable]
    public async Task CollapseFromOutsideClick()
    {
        // An already collapsed footer returns early, which avoids a needless re-render.
        if (!_isFooterExpanded)
            return;

        _isFooterExpanded = false;
        // InvokeAsync marshals StateHasChanged onto the renderer's context, since this method is
        // called from JavaScript.
        await InvokeAsync(StateHasChanged);
    }

    public async ValueTask DisposeAsync()
    {
        try
        {
            await JS.InvokeVoidAsync("drawerFooterNav.unregisterOutsideClick");
        }
        catch (JSDisconnectedException)
        {
            // Circuit/connection already gone
        }
        catch (ObjectDisposedException)
        {
            // JSRuntime already disposed
        }

        _dotNetRef?.Dispose();
        _dotNetRef = null;
    }

    void OnCultureChanged()
    {
        // Any culture other than EN switches to EN, and EN switches to AR.
        string newCulture = CultureInfo.CurrentCulture.Name == SupportedCultures.EN
            ? SupportedCultures.AR
            : SupportedCultures.EN;

        string returnUrl = CurrentPath;
        string target = $"/Culture/{newCulture}?returnUrl={Uri.EscapeDataString(returnUrl)}";

        // forceLoad sends a full request to the /Culture route instead of routing on the client.
        NavigationManager.NavigateTo(target, forceLoad: true);
    }
}
