/*
 * Builds the signed-in user's badge and drop-down menu. After the first render it fills the name,
 * email, branch and photo fields from the current online user, chosen by user kind. Each kind has
 * its own generated SVG fallback avatar, and a generic one covers guests and users left without a
 * photo. It registers itself with JavaScript so the browser can close the menu from outside. The
 * menu actions each hide the menu before they navigate, open the translation dialog, or clear
 * browser storage and reload.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using WebCommon.Services;
using WebCommon.Services.Components;
using WebControls.Base;
using WebControls.Controls;
using WebControls.Extinctions;

namespace WebCommon.Components.Layout;

public partial class UserImage : ComponentBase
{
    #region Properties

    /// <summary>
    /// Set to true only for private users during the first render; guests keep false.
    /// </summary>
    private bool IsUserLoggedIn;

    private string UserPhoto { get; set; }
    private string Name { get; set; }

    private string Email { get; set; }

    private string Branch { get; set; }
    /// <summary>
    /// Holds the user-kind enum's name as text, or an empty string when there is no kind.
    /// </summary>
    public string UserKind { get; set; }

    /// <summary>
    /// Empty until the first render picks the log-in or log-out resource text.
    /// </summary>
    private string LogInOrOutText { get; set; } = string.Empty;

    /// <summary>
    /// Read from the session service on every access rather than cached.
    /// </summary>
    private bool IsAdmin => SessionService.IsAdmin;

    #endregion

    #region Injects

    [Inject] private IJSRuntime JS { get; set; }

    [Inject] protected SessionService SessionService { get; set; }

    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private CommonUIComponentsService CommonUIComponentsService { get; set; }


    #endregion

    #region Methods

    /// <summary>
    /// The fields are filled here rather than during initialization, so the first render shows
    /// empty values and the StateHasChanged call at the end draws the real ones.
    /// </summary>
    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // The reference lets the registered JavaScript handler call back into CloseUserMenu on
            // this component.
            var dotNetObj = DotNetObjectReference.Create(this);
            JS.InvokeVoidAsync("registerUserMenuCloseHandler", dotNetObj);
            if (SessionService.IsPrivateUser)
            {
                // Sends the online user key to the back end only when the session manager reports
                // no key yet.
                if (!OnlineUserSessionManager.IskeyExist)
                {
                    SessionService.SendOnlineUserKeyToBackEnd();
                }

                IsUserLoggedIn = true;
                if (OnlineUserSessionManager.CurrentOnlineUser.UserKind != null)
                {
                    if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Tenant)
                    {
                        Name = OnlineUserSessionManager.CurrentOnlineUser.Tenant.Name;
                        Email = OnlineUserSessionManager.CurrentOnlineUser.Tenant.Email;
                        // A tenant without a branch leaves Branch null, not an error.
                        Branch = OnlineUserSessionManager.CurrentOnlineUser.Tenant.Branch?.Name;
                        UserPhoto = OnlineUserSessionManager.CurrentOnlineUser.Tenant.Photo
                            .ToBase64ImageSource("image/jpeg", GetTenantAvatarUrl());
                    }
                    else if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Landlord)
                    {
                        // Landlords get no Email value, so Email stays null for them.
                        Name = OnlineUserSessionManager.CurrentOnlineUser.Landlord.Name;
                        Branch = OnlineUserSessionManager.CurrentOnlineUser.Landlord.Branch?.Name;
                        UserPhoto = OnlineUserSessionManager.CurrentOnlineUser.Landlord.Photo
                            .ToBase64ImageSource("image/jpeg", GetLandlordAvatarUrl());
                    }
                    else if (OnlineUserSessionManager.CurrentOnlineUser.UserKind ==
                             OnlineUserVO.OnlineUserKind.Management)
                    {
                        Name = OnlineUserSessionManager.CurrentOnlineUser.Management.Name;
                        Email = OnlineUserSessionManager.CurrentOnlineUser.Management.Email;
                        Branch = OnlineUserSessionManager.CurrentOnlineUser.Management.Branch?.Name;
                        // Management users always get the generated hexagon avatar; no stored
                        // photo is used.
                        UserPhoto = GetManagementAvatarUrl();
                    }
                    else if (OnlineUserSessionManager.CurrentOnlineUser.UserKind ==
                             OnlineUserVO.OnlineUserKind.Employee)
                    {
                        Name = OnlineUserSessionManager.CurrentOnlineUser.Employee.Name;
                        Branch = OnlineUserSessionManager.CurrentOnlineUser.Employee.Branch?.Name;
                        // If the employee has no Contact, the null-conditional makes the whole
                        // expression null, and the fallback below supplies the generic avatar.
                        UserPhoto = OnlineUserSessionManager.CurrentOnlineUser.Employee.Contact
                            ?.Photo.ToBase64ImageSource("image/jpeg", GetEmployeeAvatarUrl());
                    }
                }

                LogInOrOutText = Resources.LogOut;
                // The null-conditionals give "" when there is no current user or no kind.
                UserKind = OnlineUserSessionManager.CurrentOnlineUser?.UserKind?.ToString() ?? "";
            }
            else
            {
                LogInOrOutText = Resources.LogIn;
            }

            // Catches every path that left no photo: guests, users with a null kind, employees
            // without a contact, or an empty conversion result.
            if (string.IsNullOrEmpty(UserPhoto))
            {
                UserPhoto = GetUserAvatarUrl();
            }

            // Needed because changes made in OnAfterRender do not trigger another render by
            // themselves.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Purple rotated square with a person figure and a faded case shape, encoded by ToBase64.
    /// </summary>
    private string GetEmployeeAvatarUrl()
    {
        var svg = @"<svg width='32' height='32' viewBox='0 0 32 32' xmlns='http://www.w3.org/2000/svg'>
                          <rect x='16' y='0' width='16' height='16' transform='rotate(45 16 16)' fill='#9C27B0'/>
                          <svg x='8' y='8' width='16' height='16' viewBox='0 0 24 24' fill='white'>
                              <path d='M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm0 2c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z'/>
                              <path d='M20 6h-3V4c0-.55-.45-1-1-1H8c-.55 0-1 .45-1 1v2H4c-.55 0-1 .45-1 1v11c0 .55.45 1 1 1h16c.55 0 1-.45 1-1V7c0-.55-.45-1-1-1z' opacity='0.3'/>
                          </svg>
                       </svg>";
        return ToBase64(svg);
    }

    protected override async Task OnInitializedAsync()
    {
    }

    /// <summary>
    /// Every menu action resets this to false before acting, so the menu is closed on the next
    /// render.
    /// </summary>
    private bool showUserMenu = false;

    private void ToggleUserMenu()
    {
        showUserMenu = !showUserMenu;
        StateHasChanged();
    }

    /// <summary>
    /// Generic fallback avatar, stored already encoded as a data URI.
    /// </summary>
    private string GetUserAvatarUrl() =>
        "data:image/svg+xml;base64,PHN2ZyB3aWR0aD0iMzIiIGhlaWdodD0iMzIiIHZpZXdCb3g9IjAgMCAzMiAzMiIgZmlsbD0ibm9uZSIgeG1sbnM9Imh0dHA6Ly93d3cudzMub3JnLzIwMDAvc3ZnIj4KPGNpcmNsZSBjeD0iMTYiIGN5PSIxNiIgcj0iMTYiIGZpbGw9IiM0Mjg1RjQiLz4KPHN2ZyB4PSI4IiB5PSI4IiB3aWR0aD0iMTYiIGhlaWdodD0iMTYiIHZpZXdCb3g9IjAgMCAyNCAyNCIgZmlsbD0id2hpdGUiPgo8cGF0aCBkPSJNMTIgMTJjMi4yMSAwIDQtMS43OSA0LTRzLTEuNzktNC00LTQtNCAxLjc5LTQgNCAxLjc5IDQgNCA0em0wIDJjLTIuNjcgMC04IDEuMzQtOCA0djJoMTZ2LTJjMC0yLjY2LTUuMzMtNC04LTR6Ii8+Cjwvc3ZnPgo8L3N2Zz4K";


    /// <summary>
    /// Encodes the markup as UTF-8, then Base64, and prefixes the SVG data-URI header. For example,
    /// "A" becomes "data:image/svg+xml;base64,QQ==".
    /// </summary>
    private static string ToBase64(string svg)
    {
        return "data:image/svg+xml;base64," +
               Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(svg));
    }


    /// <summary>
    /// Green circle with a person figure. Public and static, so it can be called without a
    /// component instance.
    /// </summary>
    public static string GetTenantAvatarUrl()
    {
        var svg = @"<svg width='32' height='32' viewBox='0 0 32 32' xmlns='http://www.w3.org/2000/svg'>
                          <circle cx='16' cy='16' r='16' fill='#4CAF50'/>
                          <svg x='8' y='8' width='16' height='16' viewBox='0 0 24 24' fill='white'>
                              <path d='M12 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 
                                       1.79-4 4 1.79 4 4 4zm0 2c-2.67 
                                       0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z'/>
                          </svg>
                       </svg>";
        return ToBase64(svg);
    }

    /// <summary>
    /// Blue rounded square with a house outline.
    /// </summary>
    public static string GetLandlordAvatarUrl()
    {
        var svg = @"<svg width='32' height='32' viewBox='0 0 32 32' xmlns='http://www.w3.org/2000/svg'>
                          <rect x='0' y='0' width='32' height='32' rx='4' fill='#2196F3'/>
                          <svg x='4' y='4' width='24' height='24' viewBox='0 0 24 24' fill='white'>
                              <path d='M12 3l9 8h-3v9h-12v-9h-3l9-8z'/>
                          </svg>
                       </svg>";
        return ToBase64(svg);
    }

    /// <summary>
    /// Orange hexagon with a gear shape.
    /// </summary>
    public static string GetManagementAvatarUrl()
    {
        var svg = @"<svg width='32' height='32' viewBox='0 0 32 32' xmlns='http://www.w3.org/2000/svg'>
                          <polygon points='16,2 28,9 28,23 16,30 4,23 4,9' fill='#FF9800'/>
                          <svg x='4' y='4' width='24' height='24' viewBox='0 0 24 24' fill='white'>
                              <path d='M19.14,12.94c0.04-0.31,0.06-0.63,0.06-0.94
                                       s-0.02-0.63-0.06-0.94l2.03-1.58
                                       c0.18-0.14,0.23-0.41,0.12-0.62
                                       l-1.92-3.32c-0.11-0.21-0.36-0.3-0.58-0.22
                                       l-2.39,0.96c-0.5-0.38-1.03-0.7-1.62-0.94
                                       l-0.36-2.54c-0.03-0.23-0.23-0.4-0.47-0.4
                                       h-3.84c-0.24,0-0.44,0.17-0.47,0.4
                                       l-0.36,2.54c-0.59,0.24-1.12,0.56-1.62,0.94
                                       l-2.39-0.96c-0.22-0.09-0.47,0.01-0.58,0.22
                                       l-1.92,3.32c-0.12,0.21-0.07,0.48,0.12,0.62
                                       l2.03,1.58c-0.04,0.31-0.06,0.63-0.06,0.94
                                       s0.02,0.63,0.06,0.94l-2.03,1.58
                                       c-0.18,0.14-0.23,0.41-0.12,0.62
                                       l1.92,3.32c0.11,0.21,0.36,0.3,0.58,0.22
                                       l2.39-0.96c0.5,0.38,1.03,0.7,1.62,0.94
                                       l0.36,2.54c0.03,0.23,0.23,0.4,0.47,0.4
                                       h3.84c0.24,0,0.44-0.17,0.47-0.4
                                       l0.36-2.54c0.59-0.24,1.12-0.56,1.62-0.94
                                       l2.39,0.96c0.22,0.09,0.47-0.01,0.58-0.22
                                       l1.92-3.32c0.12-0.21,0.07-0.48-0.12-0.62
                                       L19.14,12.94zM12,15.6
                                       c-1.99,0-3.6-1.61-3.6-3.6
                                       s1.61-3.6,3.6-3.6
                                       s3.6,1.61,3.6,3.6
                                       S13.99,15.6,12,15.6z'/>
                          </svg>
                       </svg>";
        return ToBase64(svg);
    }

    private void NavigateToProfile()
    {
        showUserMenu = false;
    }

    private void NavigateToSettings()
    {
        showUserMenu = false;
        // The target route comes from RouteManager's lookup for the website-settings page, not
        // from a hard-coded path.
        NavigationManager.NavigateTo(RouteManager.GetRoute(PageRoutes.WebsiteSettings));
    }

    private void OpenTranslationDialog()
    {
        showUserMenu = false;
        // Calls the delegate held by the shared UI service, so the service must have it assigned
        // before this runs.
        CommonUIComponentsService.OpenTranslateDialog.Invoke();
    }

    /// <summary>
    /// Returns null when the UI service is missing, thanks to the null-conditional.
    /// </summary>
    public WebDxMessageBox MessageBox => CommonUIComponentsService?.MessageBox;

    /// <summary>
    /// Hides the menu and re-renders first, so the menu is gone before the message box appears over
    /// the page.
    /// </summary>
    private async Task ClearBrowserCacheAndReloadAsync()
    {
        showUserMenu = false;
        StateHasChanged();
        MessageBox.ShowMessage("Clearing temporary application data and refreshing your session. Please wait...",
            "Confirmation");
        // Empties local and session storage, deletes every Cache Storage entry and unregisters
        // every service worker. The feature checks skip cache and worker cleanup in browsers that
        // lack those APIs.
        string script = @"
        (async () => {
            localStorage.clear();
            sessionStorage.clear();
            if ('caches' in window) {
                const keys = await caches.keys();
                await Promise.all(keys.map(key => caches.delete(key)));
            }
            if ('serviceWorker' in navigator) {
                const registrations = await navigator.serviceWorker.getRegistrations();
                for (let r of registrations) await r.unregister();
            }
        })();
    ";
        // Runs the script through the browser's global eval, since the script is passed as a
        // string and no named JavaScript function is called.
        await JS.InvokeVoidAsync("eval", script);
        // Passes 3000 to the reload helper, so the reload comes after the message and the cleanup
        // have had time to run.
        await NavigationManager.ReloadCurrentPageAfterDelay(3000);
    }

    private void LogInOrOut()
    {
        showUserMenu = false;
        // Closes the menu before leaving so it is not left open if the component is rendered
        // again.
        NavigationManager.NavigateTo("/Logout");
    }



    /// <summary>
    /// Called from JavaScript through the reference registered on first render. StateHasChanged is
    /// required because a call from outside Blazor's event handling does not re-render on its own.
    /// </summary>
    [JSInvokable]
    public void CloseUserMenu()
    {
        showUserMenu = false;
        StateHasChanged();
    }

    #endregion

    #region Navigation asincA

    /// <summary>
    /// Unlike the menu actions, this does not change showUserMenu.
    /// </summary>
    private void NavigateToLogin()
    {
        NavigationManager.NavigateTo("/login");
    }

    #endregion
}
