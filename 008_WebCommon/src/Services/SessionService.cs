/*
 * Wraps the current request's ASP.NET Core session and cookies for the web layer. Two Guids are
 * stored as JSON in the session under "OnlineUserSessionKey" and "UserSessionKey", and the role
 * checks are built on them. A user counts as private when the online key is set, non-empty and not
 * the manager's public key; the role flags then read the kind of the manager's current online
 * user. LoginAsPublicUser gets a user from OnlineUserFDM and stores its keys through
 * SetOnlineUserSessionAsync.
 */
using System.Text.Json;
using Data.CommonMethods;
using Data.VO.Online;
using FDM.Online;
using Microsoft.AspNetCore.Http;

namespace WebCommon.Services;

public class SessionService(IHttpContextAccessor httpContextAccessor)
{
    private readonly IHttpContextAccessor _httpContextAccessor = httpContextAccessor;
    /// <summary>
    /// Null whenever there is no current HttpContext.
    /// </summary>
    public ISession Session => _httpContextAccessor?.HttpContext?.Session;
    public bool HasValidSessionKeys
    {
        get
        {

            // Without a session both keys are unreadable, so the keys count as invalid.
            if (_httpContextAccessor?.HttpContext?.Session == null)
            {
                return false;
            }

            return
                OnlineUserSessionKey != null && OnlineUserSessionKey != Guid.Empty &&
                UserSessionKey != null && UserSessionKey != Guid.Empty;
        }
    }
    /// <summary>
    /// Each read fetches and deserializes the session value again; a missing key gives null.
    /// </summary>
    public Guid? OnlineUserSessionKey => GetObject<Guid?>("OnlineUserSessionKey");
    public Guid? UserSessionKey => GetObject<Guid?>("UserSessionKey");
    /// <summary>
    /// UserSessionKey is compared with Guid.Empty but not with null, and a null Guid? is unequal to
    /// Guid.Empty.
    /// </summary>
    public bool IsPrivateUser => OnlineUserSessionKey != null &&
                                 OnlineUserSessionKey != Guid.Empty &&
                                 UserSessionKey != Guid.Empty &&
                                 OnlineUserSessionKey != OnlineUserSessionManager.PublicKey;
    public bool IsPublicUser => OnlineUserSessionKey != null &&
                                OnlineUserSessionKey == OnlineUserSessionManager.PublicKey;
    /// <summary>
    /// These flags compare the manager's static current user, not session data; a null current user
    /// makes each of them false.
    /// </summary>
    public bool IsManagement => IsPrivateUser &&
                                OnlineUserSessionManager.CurrentOnlineUser?.UserKind ==
                                OnlineUserVO.OnlineUserKind.Management;

    public bool IsEmployee => IsPrivateUser &&
                              OnlineUserSessionManager.CurrentOnlineUser?.UserKind ==
                              OnlineUserVO.OnlineUserKind.Employee;


    public bool IsLandlord => IsPrivateUser &&
                              OnlineUserSessionManager.CurrentOnlineUser?.UserKind ==
                              OnlineUserVO.OnlineUserKind.Landlord;


    public bool IsTenant => IsPrivateUser &&
                            OnlineUserSessionManager.CurrentOnlineUser?.UserKind ==
                            OnlineUserVO.OnlineUserKind.Tenant;

    public bool IsAdmin => IsManagement &&
                           OnlineUserSessionManager.CurrentOnlineUser?.Management.UserType == Data.UserVO.UserTypes.Admin;


    public void SendOnlineUserKeyToBackEnd()
    {
        // With either key missing or empty, nothing is sent and the manager state is left as it
        // is.
        if (OnlineUserSessionKey != null && OnlineUserSessionKey != Guid.Empty &&
            UserSessionKey != null && UserSessionKey != Guid.Empty)
        {

            OnlineUserSessionManager.SetOnlineUserSessionKey((Guid)OnlineUserSessionKey, (Guid)UserSessionKey);


            // Copies the current UI culture's text direction to both the user session and the
            // shared entity base flag.
            UserSessionManager.CurrentUserSession.RightToLeft = global::System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
            Data.AppBaseEntity.RightToLeft = global::System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft;
        }
    }


    /// <summary>
    /// Loading before the write and committing after it means the value is stored by the time the
    /// task completes.
    /// </summary>
    public async Task SetObject<T>(string key, T value)
    {
        // Load the session asynchronously
        await Session.LoadAsync();
        // Serialize the object to JSON and set it in the session
        Session.SetString(key, JsonSerializer.Serialize(value));
        await Session.CommitAsync();
    }


    /// <summary>
    /// Returns default for a missing session or key, which is null for Guid?.
    /// </summary>
    public T GetObject<T>(string key)
    {
        if (Session == null)
        {
            return default;
        }
        var value = Session.GetString(key);
        if (value != null)
        {


            // Deserialize the JSON string back to an object
            return JsonSerializer.Deserialize<T>(value);
        }
        return default;
    }

    public void Remove(string key)
    {
        Session.Remove(key);
    }


    public void SetCookie()
    {
        // Writes a fixed name and value that last seven days, HTTP-only, secure and same-site
        // strict.
        if (_httpContextAccessor.HttpContext != null)
            _httpContextAccessor.HttpContext.Response.Cookies.Append("MyCookie", "Hello Blazor!",
                new CookieOptions
                {
                    Expires = DateTimeOffset.UtcNow.AddDays(7),
                    HttpOnly = true,
                    Secure = true,
                    SameSite = SameSiteMode.Strict
                });
    }

    /// <summary>
    /// expireTime is in minutes, so 30 gives an expiry 30 minutes after the local now.
    /// </summary>
    public void SetCookie(string key, string value, int? expireTime = null)
    {
        var options = new CookieOptions();
        // With no expiry given, the cookie has no expiry date, so it lives for the browser
        // session.
        if (expireTime.HasValue)
            options.Expires = DateTime.Now.AddMinutes((double)expireTime);
        else
            options.Expires = null;
        _httpContextAccessor.HttpContext?.Response.Cookies.Append(key, value, options);
    }
    public string GetCookie(string key)
    {
        // A missing cookie yields an empty string, not null.
        return _httpContextAccessor.HttpContext.Request.Cookies[key] ?? "";
    }

    public void DeleteCookie(string key)
    {
        _httpContextAccessor.HttpContext.Response.Cookies.Delete(key);
    }

    public async Task SetOnlineUserSessionAsync(OnlineUserVO onlineUser)
    {
        await SetObject("OnlineUserSessionKey", onlineUser.Id);
        // The second key comes from the user session manager, not from onlineUser.
        await SetObject("UserSessionKey", UserSessionManager.CurrentKey);
    }


    public async Task LoginAsPublicUser()
    {
        
        if (IsPublicUser) // Skip if already public
        {
            return;
        }

        var currentSessionKey = GetObject<Guid?>("UserSessionKey");
        var onlineUser = await new OnlineUserFDM().LogInPublic(currentSessionKey);
        await SetOnlineUserSessionAsync(onlineUser);

    }

    public async Task LogOutUserSessionKeys()
    {
        // Logging out just switches to the public user and does nothing if the user is already
        // public.
        await LoginAsPublicUser();
    }
}
