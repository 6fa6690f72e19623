/*
 * Keeps a process-wide table of per-user session data keyed by Guid and finds the caller's entry
 * through a "UserSessionKey" item on the current HttpContext. LogIn writes that key into the
 * context items, adds the table entry under a lock if it is missing, then fills in the user and
 * settings; the properties read the key back and index the table with it. ServiceLogIn gives
 * callers outside a request a fresh context keyed by the empty Guid.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Data.CommonMethods
{
    public class UserSessionManager
    {
        /// <summary>
        /// Entries are added by CreateNewUserSession and removed by LogOut, both under
        /// _userSessionListLock.
        /// </summary>
        public static Dictionary<System.Guid, UserSession> UserSessionList { get; set; } =
            new Dictionary<System.Guid, UserSession>();

        private static readonly object _userSessionListLock = new object();

        /// <summary>
        /// Replaced by SetHttpContextAccessor; a null argument there keeps the current accessor.
        /// </summary>
        private static IHttpContextAccessor? _httpContext =
    new HttpContextAccessor();

        private static RuntimePlatforms? _currentPlatform;
        public static void SetHttpContextAccessor(IHttpContextAccessor accessor)
        {
            if (accessor != null)
                _httpContext = accessor;
        }

        public static bool IskeyExist
        {
            get
            {
                // If HttpContext is null (e.g. in a typed service run from ConsoleRunner)
                if (_httpContext!.HttpContext == null)
                    return false;

                return _httpContext.HttpContext.Items.ContainsKey("UserSessionKey");
            }
        }

        /// <summary>
        /// Gives Guid.Empty when there is no context or its Items is empty, but throws when Items
        /// has entries and no Guid under "UserSessionKey".
        /// </summary>
        public static Guid CurrentKey
        {
            get
            {
                if (_httpContext!.HttpContext == null || _httpContext.HttpContext.Items.Count == 0)
                {
                    return Guid.Empty;
                }
                Guid? _CurrentKey =
                    _httpContext.HttpContext.Items["UserSessionKey"] as Guid?;
                if (_CurrentKey == null)
                {
                    throw new Exception("Current Key Cann't Be Found");
                }
                else
                {
                    return (Guid)_CurrentKey;
                }
            }
        }
        /// <summary>
        /// Indexes the table directly, so it throws KeyNotFoundException until CreateNewUserSession
        /// has run for the key.
        /// </summary>
        public static UserSession CurrentUserSession
        {
            get
            {
                var currentKey = CurrentKey;
                return UserSessionList[currentKey];
            }
        }

        /// <summary>
        /// The empty key yields null, so a ServiceLogIn session, keyed by Guid.Empty, reports no
        /// current user even though its entry exists.
        /// </summary>
        public static UserVO? CurrentUser
        {
            get
            {
                var currentKey = CurrentKey;
                if (currentKey != Guid.Empty)
                {
                    return UserSessionList[currentKey]!.CurrentUser;
                }
                return null;
            }
            set
            {
                UserSessionList[CurrentKey]!.CurrentUser = value;
            }
        }

        /// <summary>
        /// Reading before the first set throws, and so does a second set, fixing the platform once
        /// assigned.
        /// </summary>
        public static RuntimePlatforms RuntimePlatform
        {
            get => _currentPlatform ?? throw new InvalidOperationException("Platform not initialized");
            set
            {
                if (_currentPlatform.HasValue)
                    throw new InvalidOperationException("Platform can only be set once");
                _currentPlatform = value;
            }
        }
        public static void CreateNewUserSession()
        {
            var currentKey = CurrentKey;
            lock (_userSessionListLock)
            {
                if (!UserSessionList.ContainsKey(currentKey))
                {
                    UserSessionList.Add(currentKey, new UserSession());
                }
            }
        }
        public static void SetUserSessionKey(Guid userSessionKey)
        {
            if (_httpContext!.HttpContext == null)
                throw new InvalidOperationException("HttpContext has not been initialized. Ensure SetHttpContextAccessor is called before login.");

            _httpContext.HttpContext.Items["UserSessionKey"] = userSessionKey;
        }
        /// <summary>
        /// The user's Id is the key, so logging the same user in again reuses the existing entry
        /// and overwrites its user, auto-translate flag and Fraction. The key must be set before
        /// the entry is created and before CurrentUser can find it.
        /// </summary>
        public static void LogIn(UserVO user, bool isAutoTranslater, int Fraction)
        {
            SetUserSessionKey(user.Id);
            CreateNewUserSession();
            CurrentUser = user;
            CurrentUserSession.IsAutoTranslater = isAutoTranslater;
            CurrentUserSession.Fraction = Fraction;
        }

        public static void LogOut()
        {
            if (_httpContext!.HttpContext != null && _httpContext.HttpContext.Items != null && IskeyExist)
            {
                var currentKey = CurrentKey;
                lock (_userSessionListLock)
                {
                    UserSessionList.Remove(currentKey);
                }
                _httpContext.HttpContext.Items.Remove("UserSessionKey");
            }
        }
        public static void ServiceLogIn()
        {
            _httpContext!.HttpContext = new DefaultHttpContext();

            SetUserSessionKey(Guid.Empty);
            CreateNewUserSession();
        }


    }
    public class UserSession
    {
        public UserVO? CurrentUser { get; set; }

        public bool RightToLeft { get; set; } = false;
        public bool IsAutoTranslater { get; set; } = false;
        public bool IsAutoPost { get; set; } = false;
        public int Fraction { get; set; }
    }
}
