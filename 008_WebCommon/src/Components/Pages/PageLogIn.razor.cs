/*
 * Signs a user in through OnlineUserFDM, stores the returned user in the session and redirects
 * with a full page load. On first render it either resumes a private session that already exists,
 * or refills the form from the Username and Password cookies and submits it automatically when
 * both are present. The form submit and the auto-login both go through btnLoginClick, which writes
 * or deletes the remember-me cookies over JS interop, calls LogIn, and passes the result to
 * HandleLoginResponse. The redirect target is taken from a local ReturnUrl, then the user's
 * LoginAction, then the default private or public page from the website settings, then Home. A
 * _disposed flag set by Dispose stops later JS calls and button updates.
 */
using Data.VO.Online;
using DevExpress.Blazor;
using FDM;
using FDM.Online;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.ComponentModel.DataAnnotations;
using WebCommon.Base;
using WebCommon.Helper.Settings;
using WebCommon.Services.Page;

namespace WebCommon.Components.Pages
{
    [PageInfo(WebMenuVO.PageRoutes.Login, true)]
    public partial class PageLogIn : PageBase
    {
        [Inject] private ILogger<PageLogIn> Logger { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IJSRuntime JS { get; set; }
        [Inject] private IDataProtectionProvider DataProtection { get; set; }
        /// <summary>The remembered password's cookie holds it protected by the server's keys, never as typed.</summary>
        public const string RememberedPasswordPurpose = "PageLogIn.RememberMe";
        /// <summary>
        /// A new protector is built on each access, and the purpose string means Unprotect only
        /// accepts payloads protected under this same purpose.
        /// </summary>
        private IDataProtector PasswordProtector => DataProtection.CreateProtector(RememberedPasswordPurpose);

        /// <summary>
        /// Bound from the query string, but GetLoginRedirectUrl only uses it after IsLocalUrl
        /// accepts it.
        /// </summary>
        [SupplyParameterFromQuery]
        public string? ReturnUrl { get; set; }

        private bool _disposed;
        private DxTextBox tbUsername;
        private DxTextBox tbPassword;
        /// <summary>
        /// Its Enabled flag also serves as the guard that keeps btnLoginClick from running twice at
        /// once.
        /// </summary>
        private DxButton btnLogin;
        FDM.Online.OnlineUserFDM _fdm = new FDM.Online.OnlineUserFDM();
        /// <summary>
        /// Stays at defaults if loading fails in OnInitializedAsync, and GetLoginRedirectUrl then
        /// reads these defaults.
        /// </summary>
        private WebsiteSettingsVO _websiteSettings = new WebsiteSettingsVO();

        /// <summary>
        /// RememberMe decides whether btnLoginClick writes the cookies or deletes them.
        /// </summary>
        public class LoginModel
        {
            [Required(ErrorMessage = "Username is required")]
            public string Username { get; set; }

            [Required(ErrorMessage = "Password is required")]
            public string Password { get; set; }

            public bool RememberMe { get; set; }
        }

        public LoginModel loginModel = new LoginModel();
        private string errorMessage = string.Empty;


        protected override async Task OnInitializedAsync()
        {
            try
            {
            _websiteSettings =  new WebsiteFDM().GetWebsiteSettings();

            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Checking firstRender means the auto-login runs at most once per component instance.
            if (firstRender && !_disposed)
            {
                try
                {
                    // A user already signed in as private is reloaded by Id and redirected, so the
                    // form is skipped.
                    if (SessionService.IsPrivateUser)
                    {
                        OnlineUserVO onlineUserVO = await _fdm.GetOnlineUserById(Data.CommonMethods.OnlineUserSessionManager.CurrentOnlineUser.Id);
                        await HandleLoginResponse(onlineUserVO);
                        return; // لاگین نرود دیگر
                    }

                    var savedUsername = SessionService.GetCookie("Username");
                    // A missing or unreadable cookie comes back as "", so only the username branch
                    // below runs.
                    var savedPassword = UnprotectPassword(SessionService.GetCookie("Password"));

                    if (!string.IsNullOrEmpty(savedUsername) && !string.IsNullOrEmpty(savedPassword))
                    {
                        loginModel.RememberMe = true;
                        loginModel.Username = savedUsername;
                        loginModel.Password = savedPassword;
                        // Returns at once if the button is already disabled.
                        await btnLoginClick();
                    }
                    else if (!string.IsNullOrEmpty(savedUsername))
                    {
                        loginModel.RememberMe = true;
                        loginModel.Username = savedUsername;
                    }

                    try
                    {
                        await tbUsername.FocusAsync();
                    }
                    catch { }

                    // The model changed after the render, so the form needs another render to show
                    // the refilled values.
                    StateHasChanged();
                }
                catch (Exception ex)
                {
                    ShowException(ex, "Error");
                }
            }
        }

        private async Task HandleValidSubmit()
        {
            await btnLoginClick();
        }

        private async Task btnLoginClick()
        {
            // A second call while one is still in flight finds Enabled false and returns.
            if (!btnLogin.Enabled || _disposed) return;

            try
            {
                // Disabled before the first await: the button's click and its form's submit both come here.
                btnLogin.Enabled = false;
                if (!_disposed)
                {
                    if (loginModel.RememberMe)
                    {
                        await SafeJSInvoke("setCookie", "Username", loginModel.Username, 1);
                        // A null password is protected as "", and only the protected form reaches
                        // the browser.
                        await SafeJSInvoke("setCookie", "Password", PasswordProtector.Protect(loginModel.Password ?? ""), 1);
                    }
                    else
                    {
                        // استفاده از تابع deleteCookie جایگزین
                        await SafeJSInvoke("deleteCookie", "Username");
                        await SafeJSInvoke("deleteCookie", "Password");
                        await SafeJSInvoke("deleteCookie", "TestCookie"); // حذف کوکی تستی
                    }
                }

                // A null result means the credentials were rejected, and HandleLoginResponse turns
                // that into the error message.
                var onlineUser = await _fdm.LogIn(loginModel.Username, loginModel.Password);
                await HandleLoginResponse(onlineUser);
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
                errorMessage = "An error occurred during login. Please try again.";
            }
            finally
            {
                // Runs on success too, but forceLoad navigation then reloads the page anyway.
                if (!_disposed)
                    btnLogin.Enabled = true;
            }
        }

        private async Task HandleLoginResponse(OnlineUserVO onlineUser)
        {
            if (onlineUser == null)
            {
                errorMessage = "Please check your username and password.";
                return;
            }

            await SessionService.SetOnlineUserSessionAsync(onlineUser);
            Logger.LogInformation($"User {loginModel.Username} logged in successfully");

            var redirectUrl = GetLoginRedirectUrl(onlineUser);
            // forceLoad bypasses client-side routing and loads the target from the server.
            NavigationManager.NavigateTo(redirectUrl, forceLoad: true);
        }

        /// <summary>
        /// Returns the first target that applies, and skips any candidate equal to the login route
        /// so the user does not land back on this page.
        /// </summary>
        private string GetLoginRedirectUrl(OnlineUserVO onlineUser)
        {
            Guid id;
            // استفاده از ReturnUrl از query string
            if (!string.IsNullOrEmpty(ReturnUrl) && IsLocalUrl(ReturnUrl))
            {
                return ReturnUrl;
            }

            // صفحه پیش‌فرض کاربر
            if (onlineUser.LoginAction.HasValue &&
                onlineUser.LoginAction.Value != WebMenuVO.PageRoutes.Login)
            {
                return WebControls.Base.RouteManager.GetRoute(onlineUser.LoginAction.Value);
            }
            
            if (SessionService.IsPrivateUser)
            {   
                    var defaultRoute2 = WebMenuHelper.GetDefaultPrivatePageRoute(_websiteSettings, SessionService);
                    if (defaultRoute2!= null && defaultRoute2.Value.Item1 != WebMenuVO.PageRoutes.Login)
                    {
                        // The third argument tells whether Item2 parses as a Guid.
                        return WebControls.Base.RouteManager.GetRoute(defaultRoute2.Value.Item1, defaultRoute2.Value.Item2?.ToString(), Guid.TryParse(defaultRoute2.Value.Item2?.ToString(), out id));
                    }
            }
            else if (SessionService.IsPublicUser && _websiteSettings.PublicPage != WebMenuVO.PageRoutes.Login)
            {
                return WebControls.Base.RouteManager.GetRoute(_websiteSettings.PublicPage, _websiteSettings.PagePublicMode);
            }

            return WebControls.Base.RouteManager.GetRoute(WebMenuVO.PageRoutes.Home);
        }

        private bool IsLocalUrl(string url)
        {
            var baseUri = NavigationManager.BaseUri;
            if (!Uri.TryCreate(new Uri(baseUri), url, out var target))
                return false;
            return target.AbsoluteUri.StartsWith(baseUri, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A cookie these keys did not protect (or none) remembers no password.</summary>
        private string UnprotectPassword(string cookie)
        {
            // Unprotect throws on null, on tampered input or on a payload from other keys, and
            // each of these is treated as no saved password.
            try { return PasswordProtector.Unprotect(cookie); }
            catch { return ""; }
        }

        // متد حفظ امن فراخوانی JS
        private async Task SafeJSInvoke(string method, params object[] args)
        {
            // Only disconnect, cancellation and disposal errors are swallowed, and any other error
            // reaches the caller's catch.
            try
            {
                if (!_disposed && JS != null)
                {
                    await JS.InvokeVoidAsync(method, args);
                }
            }
            catch (JSDisconnectedException) { }
            catch (TaskCanceledException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            // Only sets the flag, which later interop and button code checks.
            _disposed = true;
        }
    }
}
