/*
 * Links each web request to an in-memory OnlineUserSession through a Guid placed in the request's
 * Items under NameKeys.OnlineUserSessionKey. LogIn sets that Guid, and the desktop user key,
 * before creating the dictionary entry, because CurrentKey reads the Guid back from Items. The
 * Current* properties then resolve through CurrentKey. LogOut removes both the entry and the Items
 * value.
 */
using Data.VO.Online;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;

namespace Data.CommonMethods
{
    /// <summary>
    /// Keeps web user sessions in one static dictionary keyed by the Guid stored in the current
    /// request's Items. The dictionary is a plain Dictionary shared across all requests, guarded
    /// by a static lock.
    /// </summary>
    public class OnlineUserSessionManager
    {
        private static readonly object _sessionLock = new object();
        /// <summary>
        /// Replaceable through SetHttpContextAccessor. Null arguments are ignored, so the accessor
        /// is never set to null.
        /// </summary>
        private static IHttpContextAccessor _httpContext = new HttpContextAccessor();
        public static Dictionary<Guid, OnlineUserSession> OnlineUserSessionList { get; set; } = new Dictionary<Guid, OnlineUserSession>();

        public static void SetHttpContextAccessor(IHttpContextAccessor accessor)
        {
            if (accessor != null)
            {
                _httpContext = accessor;
            }
        }

        public static bool CheckDictionaryKey(Guid key)
        {
            lock (_sessionLock)
            {
                return OnlineUserSessionList.ContainsKey(key);
            }
        }

        public static Guid PublicKey
        {
            get
            {
                // Parsed again on every read, and always the same fixed Guid.
                return Guid.Parse("11111111-1111-1111-1111-111111111111");
            }
        }

        /// <summary>
        /// Reads HttpContext without a null check, which is why LogOut tests the context first.
        /// </summary>
        public static bool IskeyExist
        {
            get
            {
                return _httpContext.HttpContext.Items.ContainsKey(NameKeys.OnlineUserSessionKey);
            }
        }

        public static Guid CurrentKey
        {
            get
            {
                // No context or empty Items yields Guid.Empty. Items that are present but lack a
                // Guid under the key throw instead.
                if (_httpContext.HttpContext == null || _httpContext.HttpContext.Items.Count == 0)
                    return Guid.Empty;

                Guid? key = _httpContext.HttpContext.Items[NameKeys.OnlineUserSessionKey] as Guid?;

                if (key == null)
                {
                    throw new Exception("Current Online User Key Can't Be Found");
                }

                return key.Value;
            }
        }

        public static OnlineUserSession CurrentOnlineUserSession
        {
            get
            {
                Guid key = CurrentKey;

                lock (_sessionLock)
                {
                    // Throws KeyNotFoundException if no session was created for this key.
                    return OnlineUserSessionList[key];
                }
            }
        }

        public static OnlineUserVO CurrentOnlineUser
        {
            get
            {
                // Guid.Empty returns null here, but the setter still indexes with whatever key
                // CurrentKey gives.
                Guid key = CurrentKey;
                if (key != Guid.Empty)
                {
                    lock (_sessionLock)
                    {
                        return OnlineUserSessionList[key].CurrentOnlineUser;
                    }
                }
                else
                    return null;
            }
            set
            {
                Guid key = CurrentKey;
                lock (_sessionLock)
                {
                    OnlineUserSessionList[key].CurrentOnlineUser = value;
                }
            }
        }

        public static void CreateNewOnlineUserSession()
        {
            Guid key = CurrentKey;
            lock (_sessionLock)
            {
                // Calling this again for the same key keeps the existing session and its values.
                if (OnlineUserSessionList.ContainsKey(key) == false)
                {
                    OnlineUserSessionList.Add(key, new OnlineUserSession());
                }
            }
        }

        public static void SetOnlineUserSessionKey(Guid onlineUserSessionKey, Guid userSessionKey)
        {
            _httpContext.HttpContext.Items[NameKeys.OnlineUserSessionKey] = onlineUserSessionKey;
            UserSessionManager.SetUserSessionKey(userSessionKey);
        }

        public static void LogIn(OnlineUserVO onlineUser, UserVO user, bool isAutoTranslater, int fraction)
        {
            SetOnlineUserSessionKey(onlineUser.Id, user.Id);
            CreateNewOnlineUserSession();
            CurrentOnlineUser = onlineUser;
            CurrentOnlineUserSession.IsAutoTranslater = isAutoTranslater;
            CurrentOnlineUserSession.Fraction = fraction;
            CurrentOnlineUserSession.RightToLeft = AppBaseEntity.RightToLeft;
        }

        public static void LogOut()
        {
            if (_httpContext.HttpContext != null && _httpContext.HttpContext.Items != null && IskeyExist)
            {
                Guid key = CurrentKey;
                lock (_sessionLock)
                {
                    OnlineUserSessionList.Remove(key);
                }
                _httpContext.HttpContext.Items.Remove(NameKeys.OnlineUserSessionKey);
            }
        }
    }

    public class OnlineUserSession
    {
        public OnlineUserVO CurrentOnlineUser { get; set; }
        public bool RightToLeft { get; set; }
        public bool IsAutoTranslater { get; set; }
        public bool IsAutoPost { get; set; }
        public int Fraction { get; set; }
    }
}
