/*
 * Renders the application's page shell: a Drawer whose header, body, target and footer slots hold
 * the logo with a sidebar toggle, the NavMenu, a toolbar above the routed page wrapped in an
 * ErrorBoundary, and DrawerFooterNav, with CommonComponents after it. The sidebar's open state
 * lives only in the toggledSidebar query parameter, so each toggle link points back at the current
 * path with the flag inverted, and the new value arrives as a parameter on the next render. On
 * initialization the layout loads the shared company logo once and restores the online user from
 * two session keys, taking the display name from whichever kind of user is current. The captured
 * ErrorBoundary lets Try Again and each parameter update call Recover, while Go to Home and Reload
 * Page force a full browser load.
 */
namespace WebCommon.Components.Layout
{
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Data;
using WebCommon.Extinctions;
using WebCommon.Services;
using WebControls;
using WebControls.Extinctions;
using CommonMethods = Data.CommonMethods;

    /// <summary>
    /// As a layout it receives the routed page as Body, and renders it only inside the
    /// ErrorBoundary, so a failing page never takes down the drawer or toolbar.
    /// </summary>
    public class MainLayout : Microsoft.AspNetCore.Components.LayoutComponentBase
    {
        /// <summary>
        /// Assigned by the component reference capture when the ErrorBoundary first renders, so it
        /// is null until then; Restore and OnParametersSet use a null-conditional call for that
        /// reason.
        /// </summary>
        private Microsoft.AspNetCore.Components.Web.ErrorBoundary _errorBoundary;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Evaluated from the current culture on every render; when true the root div gets
            // rtl-layout and the back-to-home arrow points right instead of left, matching a
            // right-to-left reading direction.
            bool IsRTL = System.Globalization.CultureInfo.CurrentCulture.TextInfo.IsRightToLeft;

            __builder.AddMarkupContent(0, "<style b-pydm8xxgl6>\r\n    .nav-buttons-container {\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 10px; /* Optional: adds space between buttons */\r\n    }\r\n\r\n        /* .nav-buttons-container .button-link:last-child {\r\n                                margin-left: auto;\r\n                            }  */\r\n\r\n        .nav-buttons-container .UserImage {\r\n            margin-inline-start: auto; /* pushes it to the end in both LTR and RTL */\r\n        }\r\n</style>");
            __builder.OpenElement(1, "div");
            __builder.AddAttribute(2, "class", "page " + (IsRTL ? "rtl-layout" : ""));
            __builder.AddAttribute(3, "b-pydm8xxgl6");
            // The Drawer gets four slots: the header from the drawerHeader property below, and
            // inline fragments for the body (the NavMenu), the target (toolbar plus page content)
            // and the footer.
            __builder.OpenComponent<WebCommon.Components.Layout.Drawer>(4);
            __builder.AddComponentParameter(5, "DrawerHeader", drawerHeader);
            __builder.AddAttribute(6, "DrawerBody", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(7, "div");
                __builder2.AddAttribute(8, "class", "w-100");
                __builder2.AddAttribute(9, "b-pydm8xxgl6");
                __builder2.OpenComponent<WebCommon.Components.Layout.NavMenu>(10);
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            __builder.AddAttribute(11, "DrawerTarget", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "nav-buttons-container");
                __builder2.AddAttribute(14, "b-pydm8xxgl6");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(15);
                // LocalPath drops the query string, so on /reports?toggledSidebar=true the link is
                // built from /reports with false, and clicking it re-renders the layout with the
                // sidebar flag flipped.
                __builder2.AddComponentParameter(16, "href", UrlGenerator.GetUrl(new Uri(NavigationManager.Uri).LocalPath, !ToggledSidebar));
                __builder2.AddAttribute(17, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<DevExpress.Blazor.DxButton>(18);
                    __builder3.AddComponentParameter(19, "RenderStyle", DevExpress.Blazor.ButtonRenderStyle.Primary);
                    __builder3.AddComponentParameter(20, "RenderStyleMode", DevExpress.Blazor.ButtonRenderStyleMode.Contained);
                    __builder3.AddComponentParameter(21, "CssClass", "menu-button");
                    __builder3.AddComponentParameter(22, "IconCssClass", "icon icon-menu");
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
                // The back link is left out on the home page and on /login; its href keeps the
                // current ToggledSidebar value instead of inverting it, so the drawer keeps its
                // open or closed state when going home.
                if (new Uri(NavigationManager.Uri).LocalPath != "/" && new Uri(NavigationManager.Uri).LocalPath != "/login")
                {
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(23);
                    __builder2.AddComponentParameter(24, "href", UrlGenerator.GetUrl("/", ToggledSidebar));
                    __builder2.AddComponentParameter(25, "class", "button-link hidden");
                    __builder2.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<DevExpress.Blazor.DxButton>(27);
                        __builder3.AddComponentParameter(28, "RenderStyle", DevExpress.Blazor.ButtonRenderStyle.Link);
                        __builder3.AddComponentParameter(29, "Text", Data.Localization.Resources.BacktoHomePage);
                        __builder3.AddComponentParameter(30, "RenderStyleMode", DevExpress.Blazor.ButtonRenderStyleMode.Contained);
                        __builder3.AddComponentParameter(31, "CssClass", "menu-button-nav");
                        __builder3.AddComponentParameter(32, "IconCssClass", IsRTL? "fa fa-arrow-right" : "fa fa-arrow-left");
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                // The user image is hidden only on /login, so unlike the back link it still
                // appears on the home page.
                if (new Uri(NavigationManager.Uri).LocalPath != "/login")
                {
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(33);
                    __builder2.AddComponentParameter(34, "class", "button-link hidden UserImage");
                    __builder2.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<WebCommon.Components.Layout.UserImage>(36);
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(37, "\r\n            ");
                __builder2.OpenElement(38, "div");
                __builder2.AddAttribute(39, "class", "p-4 pt-1");
                __builder2.AddAttribute(40, "b-pydm8xxgl6");
                // Only Body sits inside the boundary, so an exception thrown while rendering the
                // page swaps just this area for ErrorContent while the rest of the layout keeps
                // working.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Web.ErrorBoundary>(41);
                __builder2.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(43, Body);
                }
                ));
                // ErrorContent is a template over the caught exception; the message, type name and
                // stack trace are used only inside the details block below.
                __builder2.AddAttribute(44, "ErrorContent", (Microsoft.AspNetCore.Components.RenderFragment<System.Exception>)((ex) => (__builder3) => {
                    __builder3.OpenElement(45, "div");
                    __builder3.AddAttribute(46, "class", "alert alert-danger");
                    __builder3.AddAttribute(47, "b-pydm8xxgl6");
                    __builder3.AddMarkupContent(48, "<h3 b-pydm8xxgl6>⚠\uFE0F Oops! Something went wrong.</h3>\r\n                            ");
                    __builder3.AddMarkupContent(49, "<p b-pydm8xxgl6>The page encountered an error, but the application is still running.</p>");
                        // ShowErrorDetails returns false, so the details block is not rendered and
                        // the page shows only the generic text and the buttons.
                        if (ShowErrorDetails)
                        {
                        __builder3.OpenElement(50, "details");
                        __builder3.AddAttribute(51, "class", "mt-3");
                        __builder3.AddAttribute(52, "b-pydm8xxgl6");
                        __builder3.AddMarkupContent(53, "<summary class=\"btn btn-outline-secondary btn-sm\" b-pydm8xxgl6>Show Error Details</summary>\r\n                                    ");
                        __builder3.OpenElement(54, "div");
                        __builder3.AddAttribute(55, "class", "mt-2 p-2 bg-light border rounded");
                        __builder3.AddAttribute(56, "b-pydm8xxgl6");
                        __builder3.OpenElement(57, "small");
                        __builder3.AddAttribute(58, "class", "text-muted");
                        __builder3.AddAttribute(59, "b-pydm8xxgl6");
                        __builder3.AddMarkupContent(60, "<strong b-pydm8xxgl6>Error:</strong> ");
                        __builder3.AddContent(61, ex.Message);
                        __builder3.AddMarkupContent(62, "<br b-pydm8xxgl6>\r\n                                            ");
                        __builder3.AddMarkupContent(63, "<strong b-pydm8xxgl6>Type:</strong> ");
                        __builder3.AddContent(64, ex.GetType().Name);
                        __builder3.AddMarkupContent(65, "<br b-pydm8xxgl6>");
                                            // The stack trace heading and pre block appear only
                                            // when the exception carries a non-empty trace, which
                                            // is not the case for an exception that was created
                                            // but never thrown.
                                            if (!string.IsNullOrEmpty(ex.StackTrace))
                                            {
                        __builder3.AddMarkupContent(66, "<strong b-pydm8xxgl6>Stack Trace:</strong>");
                        __builder3.AddMarkupContent(67, "<br b-pydm8xxgl6>\r\n                                                ");
                        __builder3.OpenElement(68, "pre");
                        __builder3.AddAttribute(69, "style", "font-size: 0.8em; max-height: 300px; overflow-y: auto;");
                        __builder3.AddAttribute(70, "b-pydm8xxgl6");
                        __builder3.AddContent(71, ex.StackTrace);
                        __builder3.CloseElement();
                                            }
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        }
                        // The three recovery buttons always render; each callback is created with
                        // this layout as its receiver, so the layout re-renders after the handler
                        // returns.
                        __builder3.OpenElement(72, "div");
                        __builder3.AddAttribute(73, "class", "mt-3");
                        __builder3.AddAttribute(74, "b-pydm8xxgl6");
                        __builder3.OpenElement(75, "button");
                        __builder3.AddAttribute(76, "class", "btn btn-primary me-2");
                        __builder3.AddAttribute(77, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Restore));
                        __builder3.AddAttribute(78, "b-pydm8xxgl6");
                        __builder3.AddMarkupContent(79, "\r\n                                    🔄 Try Again\r\n                                ");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(80, "\r\n                                ");
                        __builder3.OpenElement(81, "button");
                        __builder3.AddAttribute(82, "class", "btn btn-secondary me-2");
                        __builder3.AddAttribute(83, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, NavigateToHome));
                        __builder3.AddAttribute(84, "b-pydm8xxgl6");
                        __builder3.AddMarkupContent(85, "\r\n                                    🏠 Go to Home\r\n                                ");
                        __builder3.CloseElement();
                        __builder3.AddMarkupContent(86, "\r\n                                ");
                        __builder3.OpenElement(87, "button");
                        __builder3.AddAttribute(88, "class", "btn btn-warning");
                        __builder3.AddAttribute(89, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ReloadPage));
                        __builder3.AddAttribute(90, "b-pydm8xxgl6");
                        __builder3.AddMarkupContent(91, "\r\n                                    ↻ Reload Page\r\n                                ");
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                        __builder3.CloseElement();
                    }));
                // Stores the rendered ErrorBoundary instance so Restore and OnParametersSet can
                // call Recover on it.
                __builder2.AddComponentReferenceCapture(92, (__value) => {
                                                  _errorBoundary = (Microsoft.AspNetCore.Components.Web.ErrorBoundary)__value;
                }
                );
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }
            ));
            // The footer slot holds only DrawerFooterNav, which takes no parameters here.
            __builder.AddAttribute(93, "DrawerFooter", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<WebCommon.Components.Layout.DrawerFooterNav>(94);
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(95, "\r\n");
            // CommonComponents is rendered after the page div and outside the Drawer, so it is
            // present on every page that uses this layout.
            __builder.OpenComponent<WebCommon.Components.Layout.CommonComponents>(96);
            __builder.CloseComponent();
        }

    /// <summary>
    /// Bound from the toggledSidebar query parameter; when the parameter is absent it stays false,
    /// which is the state both toggle links invert.
    /// </summary>
    [SupplyParameterFromQuery (Name = "toggledSidebar")]
    public bool ToggledSidebar { get; set; }
    /// <summary>
    /// Static, so the value is shared by every MainLayout instance in the process: once any
    /// instance loads the logo, later instances skip the load in OnInitializedAsync.
    /// </summary>
    public static string ComponeyLogo { get; set; }
    /// <summary>
    /// Set from the current online user's name during initialization; stays null when the session
    /// keys are missing, the user kind has no case, or the matching Tenant, Landlord or Management
    /// is null.
    /// </summary>
    public string User { get; set; }

    /// <summary>
    /// Supplies the Session used in OnInitializedAsync; if it is null or has no session, the
    /// resulting exception lands in the empty catch there and User stays null.
    /// </summary>
    [CascadingParameter]
    public HttpContext HttpContext { get; set; }

    [Inject] 
    protected SessionService SessionService { get; set; }

    /// <summary>
    /// Header slot for the Drawer: the logo links to the root path, and the second link toggles the
    /// sidebar the same way as the toolbar's menu button.
    /// </summary>
    RenderFragment drawerHeader => (__builder2) =>
    {
        __builder2.OpenElement(97, "div");
        __builder2.AddAttribute(98, "class", "navigation-drawer-header");
        __builder2.AddAttribute(99, "b-pydm8xxgl6");
        __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(100);
        __builder2.AddComponentParameter(101, "href", "/");
        __builder2.AddComponentParameter(102, "class", "drawer-logo");
        __builder2.AddAttribute(103, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
            __builder3.OpenElement(104, "img");
            __builder3.AddAttribute(105, "class", "logo");
            // Either a base64 data source built from the stored company image or the default image
            // path, both set in OnInitializedAsync.
            __builder3.AddAttribute(106, "src", ComponeyLogo);
            __builder3.AddAttribute(107, "alt", "Company logo");
            __builder3.AddAttribute(108, "b-pydm8xxgl6");
            __builder3.CloseElement();
        }
        ));
        __builder2.CloseComponent();
        __builder2.AddMarkupContent(109, "\r\n            ");
        __builder2.OpenComponent<Microsoft.AspNetCore.Components.Routing.NavLink>(110);
        // Same inverted-flag href as the toolbar toggle, so either button opens or closes the
        // drawer.
        __builder2.AddComponentParameter(111, "href", UrlGenerator.GetUrl(new Uri(NavigationManager.Uri).LocalPath, !ToggledSidebar));
        __builder2.AddAttribute(112, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
            __builder3.OpenComponent<DevExpress.Blazor.DxButton>(113);
            __builder3.AddComponentParameter(114, "RenderStyle", DevExpress.Blazor.ButtonRenderStyle.Light);
            __builder3.AddComponentParameter(115, "RenderStyleMode", DevExpress.Blazor.ButtonRenderStyleMode.Contained);
            __builder3.AddComponentParameter(116, "CssClass", "menu-button-nav");
            // Shows a close icon while the sidebar flag is true and a menu icon while it is false.
            __builder3.AddComponentParameter(117, "IconCssClass", ToggledSidebar? "icon icon-close" : "icon icon-menu");
            __builder3.CloseComponent();
        }
        ));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(118, "\r\n");
    };

    /// <summary>
    /// Loads the logo first, then restores the online user; base.OnInitializedAsync is awaited
    /// exactly once on every path, either before the early return or at the end.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Skipped once the static logo is set, so the image is fetched at most once per process
        // unless the value is cleared.
        if (string.IsNullOrWhiteSpace(ComponeyLogo))
        {
            var imageBytes = await new FDM.UserFDM().GetCompanyImageIco();
            // A null or zero-length result falls back to the default logo path instead of
            // producing an empty data source.
            if (imageBytes is not null && imageBytes.Length > 0)
            {
                ComponeyLogo = imageBytes.ToBase64ImageSource("image/png", "");
            }
            else
            {
                ComponeyLogo = "images/DefaultLogo.png";
            }
        }

        try
        {
            // Both stored keys must be present and non-empty GUIDs; if either is missing or
            // Guid.Empty, control falls through to the code that clears both keys.
            var onlineUserSessionKey = HttpContext.Session.GetObject<Guid?>("OnlineUserSessionKey");
            if (onlineUserSessionKey.HasValue && onlineUserSessionKey.Value != Guid.Empty)
            {
                var userSessionKey = HttpContext.Session.GetObject<Guid?>("UserSessionKey");
                if (userSessionKey.HasValue && userSessionKey.Value != Guid.Empty)
                {
                    // Must run before the switch, because CurrentOnlineUser is read from the
                    // online user session manager after the keys are set on it.
                    CommonMethods.OnlineUserSessionManager.SetOnlineUserSessionKey(onlineUserSessionKey.Value, userSessionKey.Value);

                    // User kinds without a case leave User null; each case uses a null-conditional
                    // read, so a kind whose related record is null also gives null.
                    switch (CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.UserKind)
                    {
                        case Data.VO.Online.OnlineUserVO.OnlineUserKind.Tenant:
                            User = CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Tenant?.Name;
                            break;
                        case Data.VO.Online.OnlineUserVO.OnlineUserKind.Landlord:
                            User = CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Landlord?.Name;
                            break;
                        case Data.VO.Online.OnlineUserVO.OnlineUserKind.Management:
                            User = CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Management?.Name;
                            break;
                    }
                    // Returning here skips the key-clearing code below, which must only run when
                    // the session did not yield a valid pair of keys.
                    await base.OnInitializedAsync();
                    return;
                }
            }

            // If we reach here, session is invalid or missing. Clear it to prevent re-attempts.
            HttpContext.Session.SetObject<object>("OnlineUserSessionKey", null);
            HttpContext.Session.SetObject<object>("UserSessionKey", null);
        }
        catch
        {
            // Invalid key or no session
        }

        // Reached after the keys are cleared or after any exception from the session lookup.
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Constant false, so the ErrorContent template never shows the exception's message, type or
    /// stack trace.
    /// </summary>
    private bool ShowErrorDetails 
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Recover clears the boundary's error and renders Body again; if the page throws again the
    /// error content simply returns, and only an exception from Recover itself leads to the error
    /// page with its message.
    /// </summary>
    private void Restore()
    {
        try
        {
            Logger.LogInformation("User clicked 'Try Again' - attempting to recover error boundary.");
            
            // Recover the error boundary to clear the error and reset the component tree
            _errorBoundary?.Recover();
        }
        catch (Exception restoreEx)
        {
            Logger.LogError(restoreEx, "Failed to recover from error via ErrorBoundary");
            
            // If even recovery fails, navigate to error page
            NavigationManager.NavigateToErroPage($"Failed to recover from error: {restoreEx.Message}");
        }
    }

    /// <summary>
    /// forceLoad makes the browser load the root path as a new request instead of client-side
    /// routing; if NavigateTo throws, ReloadPage is tried next.
    /// </summary>
    private void NavigateToHome()
    {
        try
        {
            Logger.LogInformation("User clicked 'Go to Home' - navigating to home page with full reload.");
            
            // Use full page reload to ensure circuit reset
            NavigationManager.NavigateTo("/", forceLoad: true);
        }
        catch (Exception navEx)
        {
            Logger.LogError(navEx, "Failed to navigate to home, attempting page reload");
            
            // Final fallback - full page reload
            ReloadPage();
        }
    }

    /// <summary>
    /// Returns void, so callers such as the button callback and NavigateToHome continue at its
    /// first await without waiting for the reload.
    /// </summary>
    private async void ReloadPage()
    {
        try
        {
            Logger.LogWarning("User clicked 'Reload Page' - forcing complete page reload to reset circuit.");
            
            // Ensure this runs on the correct synchronization context
            await InvokeAsync(async () =>
            {
                // Small delay to ensure any pending operations complete
                await Task.Delay(100);
                // Reloads the current absolute URI, including its query string, so the sidebar
                // flag survives the reload.
                NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true);
            });
        }
        catch (Exception reloadEx)
        {
            Logger.LogError(reloadEx, "Failed to reload page via navigation, attempting final fallback");
            
            // Final fallback - delayed forced reload that replaces the history entry
            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(500);
                    // Runs after a 500 ms delay; replace: true swaps the current history entry
                    // instead of adding one, so Back does not return to the failed page.
                    NavigationManager.NavigateTo(NavigationManager.Uri, forceLoad: true, replace: true);
                }
                catch (Exception finalEx)
                {
                    Logger.LogError(finalEx, "Final page reload attempt failed");
                }
            });
        }
    }

    /// <summary>
    /// Runs on each parameter update, including the new Body after a navigation; on the first call
    /// _errorBoundary is still null, so nothing is recovered before the first render.
    /// </summary>
    protected override void OnParametersSet()
    {
        try
        {
            // Reset error boundary when component parameters change (e.g., navigation completed)
            // This prevents stale errors from persisting across navigations
            _errorBoundary?.Recover();
        }
        catch (Exception ex)
        {
            // Failure here is only logged, so a recovery problem does not stop the layout from
            // rendering with its new parameters.
            Logger.LogWarning(ex, "Non-critical: Error boundary recovery failed during parameter set");
        }
    }

        /// <summary>
        /// Used by the recovery handlers to record each button click and any failure of the
        /// recovery steps.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::Microsoft.Extensions.Logging.ILogger<MainLayout> Logger { get; set; }
        /// <summary>
        /// Its Uri is absolute, which is why it can be passed straight to new Uri to get LocalPath,
        /// and it performs all home, reload and error-page navigations.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private global::Microsoft.AspNetCore.Components.NavigationManager NavigationManager { get; set; }
    }
}
