/*
 * Keeps values in the ASP.NET Core session as JSON strings, with a fixed key for a UserProfile
 * holding a user name and email. The session is captured from the current request when the service
 * is built. SetUserProfile, GetObject and GetUserProfile use that captured session, while
 * SetObject reads it through the accessor each time, loading it before the write and committing it
 * after.
 */
using Data;
using Data.CommonMethods;
using FDM;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using System.Text.Json;
using WebCommon.Extinctions;

namespace WebRealEstate.Services
{
    public class SessionUserProfileService
    {
        private const string UserProfileKey = "_UserProfile";
        public ISession _session;
        private IHttpContextAccessor _httpContextAccessor;
        public SessionUserProfileService(IHttpContextAccessor httpContextAccessor)
        {
            // Needs a current HttpContext at construction; if none exists, reading Session throws.
            _session = httpContextAccessor.HttpContext.Session;
            _httpContextAccessor = httpContextAccessor;
        }

        public void SetUserProfile(UserProfile userProfile)
        {
            _session.SetString(UserProfileKey, JsonSerializer.Serialize(userProfile));
        }

        public async Task SetObject<T>(string key, T value)
        {
            if (_httpContextAccessor.HttpContext?.Session == null)
            {
                throw new InvalidOperationException("Session is not available.");
            }

            await _httpContextAccessor.HttpContext.Session.LoadAsync();
            _httpContextAccessor.HttpContext.Session.SetString(key, JsonSerializer.Serialize(value));
            await _httpContextAccessor.HttpContext.Session.CommitAsync();
        }

        public T GetObject<T>(string key)
        {
            // A missing key returns default(T), which is null for reference types and 0 for int.
            var jsonString = _session.GetString(key);
            if (jsonString != null)
            {
                return JsonSerializer.Deserialize<T>(jsonString);
            }
            return default;
        }

        public UserProfile GetUserProfile()
        {
            var json = _session.GetString(UserProfileKey);
            // An empty stored string is treated like a missing one and yields null.
            if (!string.IsNullOrEmpty(json))
            {
                return JsonSerializer.Deserialize<UserProfile>(json);
            }
            return null;
        }
    }

    public class UserProfile
    {
        public string UserName { get; set; }
        public string Email { get; set; }
    }
}
