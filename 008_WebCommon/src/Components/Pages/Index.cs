/*
 * Routes a visitor from the site root to the right start page. A session with neither a public nor
 * a private user is first logged in as public and the Home route is reloaded. A public user goes
 * to the public page from the website settings, if one is set. A private user goes to the default
 * private page route from the menu helper, or else back to Home with a full reload. The rendered
 * title and heading are seen only when no redirect happens.
 */
using FDM.Online;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using WebCommon.Base;
using WebCommon.Services.Page;

using Data.CommonMethods;
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using WebCommon.Helper.Settings;
using WebControls.Base;


namespace WebCommon.Components.Pages;

[Index.ServerRenderMode]
[Route("/")]
[Route("/Home")]
[PageInfo(PageRoutes.Home)]
public class Index : PageBase
{
    [Inject]
    private PageInfoService PageAttributeService { get; set; } = default!;

    /// <summary>
    /// Created per page instance; the settings are read from it once, during initialization.
    /// </summary>
    WebsiteFDM _fdm = new WebsiteFDM();
    private WebsiteSettingsVO? WebsiteSettings;

    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {

            if (SessionService.IsPrivateUser != true && SessionService.IsPublicUser != true)
            {
                await SessionService.LoginAsPublicUser();
                // The forced reload restarts the page under the new public session, and the return
                // skips the settings lookup for this instance.
                NavigationManager.NavigateTo(RouteManager.GetRoute(PageRoutes.Home), true);
                return;
            }
            WebsiteSettings = _fdm.GetWebsiteSettings();
            if (SessionService.IsPublicUser)
            {
                if (WebsiteSettings?.PublicPage != null)
                {
                    // A null PublicPage leaves the public user on this page with the static
                    // welcome content.
                    NavigateTo(WebsiteSettings.PublicPage, WebsiteSettings?.PagePublicMode, true);
                    return;
                }
            }
            if (SessionService.IsPrivateUser)
            {
                var defaultPageRoute = WebMenuHelper.GetDefaultPrivatePageRoute(WebsiteSettings, SessionService);
                if (defaultPageRoute != null)
                {
                    NavigateTo(defaultPageRoute.Value.PageRoute, defaultPageRoute.Value.PageMode);
                    return;
                }
                else
                {
                    // No default private route resolved, so Home is loaded again with a full
                    // reload.
                    NavigateTo(PageRoutes.Home, forceLoad: true);
                }
            }


        }
        catch (Exception ex)
        {
            // A failure is shown to the user and logged, and the page still renders its static
            // welcome content.
            ShowException(ex);
            Console.WriteLine("Index initialization/navigation detection error: " + ex.Message);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Welcome Home")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");
        builder.AddMarkupContent(4, "<h1>Welcome Home</h1>");
    }

    /// <summary>
    /// Passing false turns off prerendering, so initialization and its redirects run once, inside
    /// the interactive circuit.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }

}
