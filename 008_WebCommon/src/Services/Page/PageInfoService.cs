using System;
using System.Linq;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.VO.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using WebCommon.Extinctions;
using WebControls.Extinctions;
using static Data.VO.Online.WebMenuVO;

namespace WebCommon.Services.Page;

/// <summary>
/// Defines the metadata of a page: its route, public access and project attribute.
/// </summary>
public interface IPageInfo
{
    /// <summary>
    /// Gets or sets the route associated with the current page.
    /// </summary>
    PageRoutes? PageRoute { get; set; }

    /// <summary>
    /// Gets ot Sets page is for public user
    /// </summary>
    bool IsPublic { get; set; }

    /// <summary>
    /// Gets or sets the page project attribute.
    /// </summary>
    PageProjectAttribute? PageProjectAttribute { get; set; }

    /// <summary>
    /// Gets get, returns type related to current page
    /// </summary>
    Type? ParameterType => PageProjectAttribute?.ModeType;
}

/// <summary>
/// Represents attributes that provide information about a page, including access permissions.
/// This class can be used by both Blazor and MVC controllers via reflection.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class PageInfo : Attribute , IPageInfo
{
    
    /// <summary>
    /// Gets or sets the route associated with the current page.
    /// </summary>
    public PageRoutes? PageRoute { get; set; }

    /// <summary>
    /// Gets ot Sets page is for public user
    /// </summary>
    public bool IsPublic { get; set; }

    /// <summary>
    /// Gets or sets the page project attribute.
    /// </summary>
    public PageProjectAttribute? PageProjectAttribute { get; set; }

    /// <summary>
    /// Gets get, returns type related to current page
    /// </summary>
    public Type? ParameterType => PageProjectAttribute?.ModeType;


    /// <summary>
    /// The parameter type comes from the project attribute looked up for the route; a route with no
    /// such attribute leaves PageProjectAttribute null.
    /// </summary>
    public PageInfo(PageRoutes pageRoute)
    {
        PageRoute = pageRoute;
        // Automatically set parameter type from attribute
        SetParameterTypeFromAttribute(pageRoute);
    }

    /// <summary>
    /// This form sets no route and no project attribute, so ParameterType stays null.
    /// </summary>
    public PageInfo(bool isPublic)
    {
        IsPublic = isPublic;
    }

    public PageInfo(PageRoutes pageRoute, bool isPublic)
    {
        PageRoute = pageRoute;
        IsPublic = isPublic;
        // Automatically set parameter type from attribute
        SetParameterTypeFromAttribute(pageRoute);
    }

    private void SetParameterTypeFromAttribute(PageRoutes pageRoute)
    {
        var pageProjectAttribute = WebMenuVO.GetPageProject(pageRoute);
        if (pageProjectAttribute != null)
        {
            PageProjectAttribute = pageProjectAttribute;
        }
    }
}


/// <summary>
/// Provides information about the current page based on its route and metadata.
/// </summary>
/// <remarks>The PageInfoService class is used to retrieve metadata about the page that is currently being
/// accessed, such as its route, authentication requirements, and user permissions. It leverages the NavigationManager
/// and IHttpContextAccessor to determine the current route and endpoint metadata. This service is typically used in
/// applications that require dynamic page behavior based on navigation context.</remarks>
public class PageInfoService
{
    private readonly NavigationManager _navigationManager;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public PageInfoService(NavigationManager navigationManager, IHttpContextAccessor httpContextAccessor)
    {
        _navigationManager = navigationManager;
        _httpContextAccessor = httpContextAccessor;
    }


    /// <summary>
    /// Despite the name this runs synchronously. It always returns a non-null value or throws after
    /// redirecting to the error page.
    /// </summary>
    public IPageInfo GetCurrentPageAttributesAsync(string path)
    {
        IPageInfo? pageMetadata = null;
        var endpoint = _httpContextAccessor.HttpContext?.GetEndpoint();
        if (endpoint != null)
        {
            // A page may carry several PageInfo attributes; when more than one is present, the one
            // whose route name appears in the path is chosen, matched case-insensitively.
            var page = endpoint.Metadata.GetOrderedMetadata<PageInfo>();
            if (page != null && page.Count > 0 && !string.IsNullOrEmpty(path))
            {
                if (page.Count > 1)
                {
                    // Among attributes whose route name is a substring of the path, the longest name
                    // wins, so a short route name does not shadow a longer one containing it.
                    pageMetadata = page.LongestRouteIn(path);
                }
                else
                {
                    pageMetadata = page[0];
                }
            }

            // No match, an empty path, or no attributes at all all end here: redirect, then throw
            // so the caller never continues without metadata.
            if (pageMetadata == null)
            {
                _navigationManager.NavigateToErroPage("Unable to retrieve page metadata. The current page is missing required PageInfo attributes. Please ensure the page is properly configured with PageInfo metadata.");
                throw new InvalidOperationException("Unable to retrieve page metadata. The current page is missing required PageInfo attributes. Please ensure the page is properly configured with PageInfo metadata.");
            }

            return pageMetadata;
        }
        else
        {
            _navigationManager.NavigateToErroPage("msg=Navigation context unavailable. The HTTP endpoint could not be accessed. This may indicate a routing configuration issue or the page was accessed outside of a valid request context.");
            throw new InvalidOperationException("Navigation context unavailable. The HTTP endpoint could not be accessed. This may indicate a routing configuration issue or the page was accessed outside of a valid request context.");
        }
    }

    /// <summary>
    /// The route data read below is not used; the menu depends only on the route and the page mode.
    /// </summary>
    public async Task<OnlineUserWebMenuVO?> GetOnlineUserWebMenu(string? pageMode, IPageInfo? pageInfo)
    {
        // Obtiene los RouteData de la página actual
        var routeData = _httpContextAccessor.HttpContext?.GetRouteData();

        // Obtiene el menú correspondiente a la ruta de la página
        var menu = await new FDM.Online.WebMenuFDM().GetOnlineUserWebMenuBy(pageInfo?.PageRoute, pageMode);
        return menu;
    }

    /// <summary>
    /// Asynchronously retrieves the web menu information for a specified page, optionally filtered by page mode.
    /// </summary>
    /// <param name="pageInfo">The page information object containing the page route and related metadata used to determine which menu to retrieve.</param>
    /// <param name="pageMode">An optional value indicating the mode in which the page is displayed.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the web menu information if found; otherwise, null.</returns>
    public async Task<WebMenuVO?> GetMenu(IPageInfo pageInfo, string? pageMode = null)
    {
        // A page without a route has no menu entry, so null is returned without querying.
        if (pageInfo == null || !pageInfo.PageRoute.HasValue)
        {
            return null;
        }

        return await new FDM.Online.WebMenuFDM().GetMenuBy(pageInfo.PageRoute, pageMode);
    }
}
