/*
 * Gates a routed page on a session check: when route parameters arrive it runs the pre-route
 * steps, then renders a progress placeholder, the requested page through RouteView, or an
 * access-denied notice. The flags isAuthorizing and isAuthorized carry the result from the async
 * check to BuildRenderTree, and StateHasChanged in the finally block triggers the re-render. A
 * user counts as signed in when the session holds both non-empty GUID keys. Otherwise the Username
 * cookie and the protected Password cookie are used to log in again and refill those keys.
 */
using Data;
using Data.CommonMethods;
using FDM.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using System.Security;
using System.Web;
using WebCommon.Extinctions;

namespace WebRealEstate.Components
{
    public partial class AuthorizedRouteView
    {
        /// <summary>
        /// Starts true so the first render shows the placeholder. It is set false after the
        /// pre-route steps whatever their outcome and is never set back, so later navigations do
        /// not show the placeholder again.
        /// </summary>
        private bool isAuthorizing = true;
        private bool isAuthorized = false;

        [Parameter] public Microsoft.AspNetCore.Components.RouteData RouteData { get; set; }
        [Parameter] public Type DefaultLayout { get; set; }
        [Parameter] public RenderFragment<AuthenticationState> NotAuthorized { get; set; }

        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private ILogger<AuthorizedRouteView> Logger { get; set; }
        [Inject] private IDataProtectionProvider DataProtection { get; set; }

        /// <summary>
        /// Runs on every parameter update, so the check repeats for each new RouteData; with null
        /// RouteData nothing runs and the flags keep their values.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (RouteData != null)
            {
                await ExecutePreRouteLogic();
            }
        }


        /// <summary>
        /// If this is null, the first session access throws inside the try block and the user is
        /// sent to /error.
        /// </summary>
        [CascadingParameter]
        public HttpContext HttpContext { get; set; }

        private async Task ExecutePreRouteLogic()
        {
            try
            {
                HttpContext.Session.SetString("A", "a");
                Logger?.LogInformation("Executing pre-route authorization logic for: {Route}",
                    RouteData.PageType.Name);

                // The steps run in this order and a throw skips the rest. isAuthorized becomes
                // true only when all of them return, which also covers the exempt paths where
                // CheckAuthentication returns early.
                await CheckAuthentication();
                await ValidatePermissions();
                await LoadUserContext();

                isAuthorized = true;
            }
            catch (UnauthorizedAccessException)
            {
                Logger?.LogWarning("Unauthorized access attempt to: {Route}",
                    RouteData.PageType.Name);
                await Task.Delay(1000); // Security delay
                Navigation.NavigateTo("/login");
            }
            catch (Exception ex)
            {
                Logger?.LogError(ex, "Error during pre-route logic");
                Navigation.NavigateTo("/error");
            }
            finally
            {
                // Runs on both failure paths too, so the placeholder is always replaced;
                // StateHasChanged is needed because the flags change after an await.
                isAuthorizing = false;
                StateHasChanged();
            }
        }



        private async Task CheckAuthentication()
        {
            string fullUri = Navigation.Uri;
            string relativePath = Navigation.ToBaseRelativePath(fullUri); // Returns "login"

            // Define pages that don't require authentication
            bool isAuthExempt = relativePath.Equals("login", StringComparison.OrdinalIgnoreCase) ||
                          relativePath.Split('?', '#')[0].Contains("CultureController", System.StringComparison.OrdinalIgnoreCase);


            // Only the exact path "login", ignoring case, is exempt, so "login?returnUrl=x" is
            // not. The culture test strips the query and fragment first, so
            // "CultureController/Set?culture=ar" becomes "CultureController/Set" and is exempt.
            if (isAuthExempt)
            {
                // Skip authentication checkk for login routes
                isAuthorizing = false;
                return;
            }

            // Both keys must be present and non-empty; a single missing key sends the request to
            // the cookie login below.
            Guid? OnlineUserSessionKey = HttpContext.Session.GetObject<Guid?>("OnlineUserSessionKey");
            Guid? UserSessionKey = HttpContext.Session.GetObject<Guid?>("UserSessionKey");
            if (OnlineUserSessionKey is not null && OnlineUserSessionKey != Guid.Empty &&
                UserSessionKey is not null && UserSessionKey != Guid.Empty)
            {
                isAuthorizing = false;
                isAuthorized = true;
                // Passes both keys to OnlineUserSessionManager and copies the current UI culture's
                // text direction to the user session and AppBaseEntity, so a right-to-left culture
                // such as Arabic sets RightToLeft to true.
                OnlineUserSessionManager.SetOnlineUserSessionKey(OnlineUserSessionKey.Value, UserSessionKey.Value);
                UserSessionManager.CurrentUserSession.RightToLeft = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
                AppBaseEntity.RightToLeft = System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
            }
            else
            {
                // Any failure in this block leaves as UnauthorizedAccessException, which the
                // caller turns into a redirect to /login. This covers a missing cookie, a cookie
                // that cannot be unprotected, a null login result and an exception from LogIn.
                try
                {
                    string Username = HttpContext.Request.Cookies["Username"];
                    // The login page keeps the remembered password protected by the server's keys.
                    string Password = DataProtection.CreateProtector(WebCommon.Components.Pages.PageLogIn.RememberedPasswordPurpose).Unprotect(HttpContext.Request.Cookies["Password"]);
                    if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                        throw new UnauthorizedAccessException();
                    var WOnlineUser = await (new OnlineUserFDM()).LogIn(Username, Password);
                    if (WOnlineUser == null)
                    {
                        throw new UnauthorizedAccessException();
                    }
                    // Storing the user Id and UserSessionManager.CurrentKey lets the next check
                    // take the session branch without reading the cookies.
                    HttpContext.Session.SetObject("OnlineUserSessionKey", WOnlineUser.Id);
                    HttpContext.Session.SetObject("UserSessionKey", UserSessionManager.CurrentKey);
                    isAuthorizing = false;
                    isAuthorized = true;
                }
                catch (Exception)
                {
                    throw new UnauthorizedAccessException();
                }
            }
        }

        private async Task ValidatePermissions()
        {
        }

        private async Task LoadUserContext()
        {
        }

        /// <summary>
        /// Each branch closes every element it opened and returns, so exactly one of the three
        /// states is rendered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (isAuthorizing)
            {
                builder.OpenElement(0, "MudContainer");
                builder.AddAttribute(1, "Class", "d-flex justify-center align-center");
                builder.AddAttribute(2, "Style", "min-height: 100vh;");
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "text-center");
                builder.OpenElement(5, "MudProgressCircular");
                builder.AddAttribute(6, "Indeterminate", "true");
                builder.AddAttribute(7, "Size", "Size.Large");
                builder.CloseElement();
                builder.OpenElement(9, "MudText");
                builder.AddAttribute(10, "Typo", "Typo.h6");
                builder.AddAttribute(11, "Class", "mt-4");
                builder.AddContent(12, "Authorizing...");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            if (isAuthorized)
            {
                builder.OpenComponent<RouteView>(13);
                builder.AddAttribute(14, "RouteData", RouteData);
                builder.AddAttribute(15, "DefaultLayout", DefaultLayout);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(16, "MudContainer");
            builder.AddAttribute(17, "Class", "d-flex justify-center align-center");
            builder.AddAttribute(18, "Style", "min-height: 100vh;");
            builder.OpenElement(19, "MudAlert");
            builder.AddAttribute(20, "Severity", "Severity.Error");
            builder.OpenElement(21, "MudText");
            builder.AddContent(22, "Access Denied. Redirecting to login...");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
