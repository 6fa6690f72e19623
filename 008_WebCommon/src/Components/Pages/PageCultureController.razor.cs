/*
 * Switches the user's culture from the route and then redirects. OnInitialized picks the first
 * supported culture whose name starts with Len, stores it in the standard request-culture cookie
 * for one year, and forces a full page load. That load goes to ReturnUrl when it decodes to an
 * address on this site, and otherwise to the base address. The full load lets the next request
 * carry the new cookie.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using System.Globalization;
using System.Web;
using WebCommon.Services;
using WebCommon.Services.Page;

using Data.VO.Online;

namespace WebCommon.Components.Pages;

[PageInfo(WebMenuVO.PageRoutes.Culture, true)]
[Route("/Culture/{Len}")]
[Route("/Culture/{Len}/{returnUrl}")]
public class PageCultureController : ComponentBase
{
    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    private IHttpContextAccessor HttpContextAccessor { get; set; }

    [Parameter]
    public string Len { get; set; }

    [Parameter]
    public string? ReturnUrl { get; set; }

    protected override void OnInitialized()
    {
        if (!string.IsNullOrEmpty(Len))
        {
            // Matching is a case-insensitive prefix test, so "en" takes the first listed culture
            // whose name begins with "en", and list order decides. With no match, the cookie is
            // left alone but the redirect still happens.
            CultureInfo? currentCulture = SupportedCultures.Cultures
              .FirstOrDefault(c => c.Name.StartsWith(Len, StringComparison.OrdinalIgnoreCase));

            if (currentCulture != null)
            {
                // The same name is used for both culture and UI culture, so formatting and
                // resource lookup switch together.
                string cookieValue = CookieRequestCultureProvider.MakeCookieValue(
                    new RequestCulture(currentCulture.Name, currentCulture.Name));

                HttpContextAccessor.HttpContext.Response.Cookies.Append(
                  CookieRequestCultureProvider.DefaultCookieName,
                  cookieValue, new CookieOptions()
                  {
                      Expires = DateTimeOffset.UtcNow.AddYears(1)
                  });
            }
        }

        var redirectUrl = NavigationManager.BaseUri;
        if (!string.IsNullOrEmpty(ReturnUrl))
        {
            // Lets a return address arrive encoded in one route segment. For example, %2Fweather
            // becomes /weather.
            string decodedUrl = HttpUtility.UrlDecode(ReturnUrl);
            if (IsLocalUrl(decodedUrl))
                redirectUrl = decodedUrl;
        }

        StateHasChanged();
        // The true argument forces a full browser load rather than client-side navigation.
        NavigationManager.NavigateTo(redirectUrl, true);
        StateHasChanged();
    }

    private bool IsLocalUrl(string url)
    {
        // A relative address such as "/weather" resolves against the base and passes. An absolute
        // address on another scheme or host fails, and an address that cannot be parsed returns
        // false.
        var baseUri = new Uri(NavigationManager.BaseUri);
        if (!Uri.TryCreate(baseUri, url, out Uri? target))
            return false;

        return Uri.Compare(target, baseUri, UriComponents.SchemeAndServer,
            UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
    }
}
