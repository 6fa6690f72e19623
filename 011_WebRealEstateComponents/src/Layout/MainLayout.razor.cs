/*
 * Builds the main page layout by hand with a RenderTreeBuilder. A Drawer component receives four
 * fragments: a header with the logo and a sidebar toggle, a body holding NavMenu, a footer with
 * login and language links, and a target area with navigation buttons above the routed page Body.
 * Each fragment reads the current path from NavigationManager and the toggledSidebar query value
 * when it renders, so its links follow the page being shown. OnInitializedAsync fills ComponeyLogo
 * and btnLoginText, which the fragments display, and sets User from the session keys.
 */
using Data.CommonMethods;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Http;
using System;
using System.Globalization;
using System.Threading.Tasks;
using WebCommon.Components.Layout;
using WebCommon.Extinctions;
using WebControls;

namespace WebRealEstate.Components.Layout;

public class MainLayout : LayoutComponentBase
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// Bound from the query string on each navigation. When toggledSidebar is absent it is false.
    /// </summary>
    [SupplyParameterFromQuery(Name = "toggledSidebar")]
    public bool ToggledSidebar { get; set; }
    /// <summary>
    /// Starts as "Log In" and becomes "Log out" only when both session keys hold non-empty Guids in
    /// OnInitializedAsync.
    /// </summary>
    public string btnLoginText { get; set; } = "Log In";
    /// <summary>
    /// Holds either a base64 image source built from the company icon bytes or the fallback image
    /// path. It is filled once, while it is still blank.
    /// </summary>
    public string ComponeyLogo { get; set; }
    public string User { get; set; }
    /// <summary>
    /// Read only in OnInitializedAsync to reach the Session. If it is not supplied, the access
    /// throws and the catch there leaves the defaults in place.
    /// </summary>
    [CascadingParameter] public HttpContext HttpContext { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diffing can match nodes between renders.
    /// Numbers inside each nested RenderFragment form their own sequence.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Lays the target-area buttons out in a flex row. margin-left:auto on the last button-link
        // pushes that link to the far right.
        builder.AddMarkupContent(0, "<style>\r\n    .nav-buttons-container {\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 10px; /* Optional: adds space between buttons */\r\n    }\r\n\r\n        .nav-buttons-container .button-link:last-child {\r\n            margin-left: auto;\r\n        }    \r\n</style>\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "page");
        builder.OpenComponent<Drawer>(3);
        builder.AddComponentParameter(4, "DrawerHeader", drawerHeader);
        builder.AddComponentParameter(5, "DrawerFooter", drawerFooter);
        builder.AddComponentParameter(6, "DrawerBody", (RenderFragment)(body =>
        {
            body.OpenElement(7, "div");
            body.AddAttribute(8, "class", "w-100");
            body.OpenComponent<NavMenu>(9);
            body.CloseComponent();
            body.CloseElement();
        }));
        builder.AddComponentParameter(10, "DrawerTarget", (RenderFragment)(target =>
        {
            string localPath = new Uri(NavigationManager.Uri).LocalPath;

            target.OpenElement(11, "div");
            target.AddAttribute(12, "class", "nav-buttons-container");

            target.OpenComponent<NavLink>(13);
            // Passes the negated flag so that clicking the button reloads the same path with the
            // sidebar state flipped.
            target.AddComponentParameter(14, "href", UrlGenerator.GetUrl(localPath, !ToggledSidebar));
            target.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DxButton>(16);
                content.AddComponentParameter(17, "RenderStyle", ButtonRenderStyle.Info);
                content.AddComponentParameter(18, "RenderStyleMode", ButtonRenderStyleMode.Text);
                content.AddComponentParameter(19, "CssClass", "menu-button");
                content.AddComponentParameter(20, "IconCssClass", "icon icon-menu");
                content.CloseComponent();
            }));
            target.CloseComponent();

            // Shown everywhere except the root and the login page. It passes the current
            // ToggledSidebar unchanged, so the sidebar state carries over to the home page.
            if (localPath != "/" && localPath != "/login")
            {
                target.OpenComponent<NavLink>(21);
                target.AddComponentParameter(22, "href", UrlGenerator.GetUrl("/", ToggledSidebar));
                target.AddComponentParameter(23, "class", "button-link hidden");
                target.AddComponentParameter(24, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<DxButton>(25);
                    content.AddComponentParameter(26, "RenderStyle", ButtonRenderStyle.Dark);
                    content.AddComponentParameter(27, "Text", "Back to Home");
                    content.AddComponentParameter(28, "RenderStyleMode", ButtonRenderStyleMode.Text);
                    content.AddComponentParameter(29, "CssClass", "menu-button-nav");
                    content.AddComponentParameter(30, "IconCssClass", "icon icon-back");
                    content.CloseComponent();
                }));
                target.CloseComponent();
            }

            // The user image link is left out on the login page only. This link is given no href.
            if (localPath != "/login")
            {
                target.OpenComponent<NavLink>(31);
                target.AddComponentParameter(32, "class", "button-link hidden");
                target.AddComponentParameter(33, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenComponent<WebCommon.Components.Layout.UserImage>(34);
                    content.CloseComponent();
                }));
                target.CloseComponent();
            }

            target.CloseElement();
            // The routed page content follows the button row inside a padded div. The page
            // therefore sits within the DrawerTarget fragment.
            target.AddMarkupContent(35, "\r\n            ");
            target.OpenElement(36, "div");
            target.AddAttribute(37, "class", "p-4");
            target.AddContent(38, Body);
            target.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Built anew on each read, so ComponeyLogo and ToggledSidebar are read at render time rather
    /// than captured once.
    /// </summary>
    RenderFragment drawerHeader => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "navigation-drawer-header");
        builder.OpenElement(2, "img");
        builder.AddAttribute(3, "class", "logo");
        builder.AddAttribute(4, "src", ComponeyLogo);
        builder.AddAttribute(5, "alt", "DevExpress logo");
        builder.AddAttribute(6, "style", "height:100px; width:150px;");
        builder.CloseElement();
        builder.AddMarkupContent(7, "\r\n        ");
        builder.OpenComponent<NavLink>(8);
        // Has the same toggle link as the target-area menu button. The icon below shows close
        // while the sidebar is toggled and menu otherwise.
        builder.AddComponentParameter(9, "href", UrlGenerator.GetUrl(new Uri(NavigationManager.Uri).LocalPath, !ToggledSidebar));
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<DxButton>(11);
            content.AddComponentParameter(12, "RenderStyle", ButtonRenderStyle.Light);
            content.AddComponentParameter(13, "RenderStyleMode", ButtonRenderStyleMode.Text);
            content.AddComponentParameter(14, "CssClass", "menu-button-nav");
            content.AddComponentParameter(15, "IconCssClass", ToggledSidebar ? "icon icon-close" : "icon icon-menu");
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Holds the login link and the language switch. The login link is left out on the login page.
    /// </summary>
    RenderFragment drawerFooter => builder =>
    {
        string localPath = new Uri(NavigationManager.Uri).LocalPath;
        // This is an exact match on the culture name, so any other culture, including another
        // English one, counts as non-English and offers a switch to en-US.
        bool isEnglish = CultureInfo.CurrentCulture.Name == "en-US";

        builder.OpenElement(0, "div");
        if (localPath != "/login")
        {
            builder.OpenComponent<NavLink>(1);
            builder.AddComponentParameter(2, "href", "/Login");
            builder.AddComponentParameter(3, "class", "button-link");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DxButton>(5);
                content.AddComponentParameter(6, "Text", btnLoginText);
                content.AddComponentParameter(7, "RenderStyleMode", ButtonRenderStyleMode.Text);
                content.AddComponentParameter(8, "CssClass", "footer-button");
                content.AddComponentParameter(9, "RenderStyle", ButtonRenderStyle.Light);
                content.AddComponentParameter(10, "IconCssClass", "icon demos-icon");
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.OpenComponent<NavLink>(11);
        // The current path is escaped into one segment. For example, under en-US on /leaseList the
        // link is /CultureController/ar-SA/%2FleaseList.
        builder.AddComponentParameter(12, "href", "/CultureController/" + (isEnglish ? "ar-SA" : "en-US") + "/" + Uri.EscapeDataString(localPath));
        builder.AddComponentParameter(13, "class", "button-link");
        builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<DxButton>(15);
            content.AddComponentParameter(16, "Text", isEnglish ? "Arabic" : "English");
            content.AddComponentParameter(17, "RenderStyleMode", ButtonRenderStyleMode.Text);
            content.AddComponentParameter(18, "CssClass", "footer-button");
            content.AddComponentParameter(19, "RenderStyle", ButtonRenderStyle.Light);
            content.AddComponentParameter(20, "IconCssClass", "icon demos-icon");
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n");
    };

    protected override async Task OnInitializedAsync()
    {
        // Loads the logo only while it is blank. Empty or null bytes fall back to the static image
        // path.
        if (string.IsNullOrWhiteSpace(ComponeyLogo))
        {
            byte[] Logo = await new UserFDM().GetCompanyImageIco();
            if (Logo is not null && Logo.Length > 0)
                ComponeyLogo = WebControls.Extinctions.CommonExtinctions.ToBase64ImageSource(Logo, "image/png", "");
            else
                ComponeyLogo = "images/BrilliantLogo.png";
        }
        try
        {
            // Both keys must be present and non-empty before the online user is restored.
            // Otherwise both are cleared together, so a half-set session never survives.
            var onlineUserSessionKey = HttpContext.Session.GetObject<Guid?>("OnlineUserSessionKey");
            if (onlineUserSessionKey.HasValue && onlineUserSessionKey.Value != Guid.Empty)
            {
                var userSessionKey = HttpContext.Session.GetObject<Guid?>("UserSessionKey");
                if (userSessionKey.HasValue && userSessionKey.Value != Guid.Empty)
                {
                    OnlineUserSessionManager.SetOnlineUserSessionKey(onlineUserSessionKey.Value, userSessionKey.Value);
                    btnLoginText = "Log out";
                    // The name comes from the sub-object that matches the user kind. A missing
                    // sub-object gives null through ?., and any other kind leaves User unset.
                    switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
                    {
                        case OnlineUserVO.OnlineUserKind.Tenant:
                            User = OnlineUserSessionManager.CurrentOnlineUser.Tenant?.Name;
                            break;
                        case OnlineUserVO.OnlineUserKind.Landlord:
                            User = OnlineUserSessionManager.CurrentOnlineUser.Landlord?.Name;
                            break;
                        case OnlineUserVO.OnlineUserKind.Management:
                            User = OnlineUserSessionManager.CurrentOnlineUser.Management?.Name;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Here OnlineUserSessionKey was valid but UserSessionKey was null or
                    // Guid.Empty. Both are reset and the button keeps "Log In".
                    HttpContext.Session.SetObject<object>("OnlineUserSessionKey", null);
                    HttpContext.Session.SetObject<object>("UserSessionKey", null);
                }
            }
            else
            {
                HttpContext.Session.SetObject<object>("OnlineUserSessionKey", null);
                HttpContext.Session.SetObject<object>("UserSessionKey", null);
            }
        }
        catch
        {
        }
        // Any exception thrown above is swallowed, so the layout still renders with the logo and
        // the default login text.
        await base.OnInitializedAsync();
    }

}
