/*
 * Provides string key names for connection and user values, plus helpers that store any object in
 * an ASP.NET Core session as a JSON string and read it back.
 */
using System.Text.Json;

namespace BrilliantAPI.Commons
{
    public class APIHelperName 
    {
        public APIHelperName()
        {

        }
        public static string ConnectionIsConnected = "Connection_IsConnected";
        public static string ConnectionDBID = "Connection_DBID";
        public static string ConnectionServer = "Connection_Server";
        public static string ConnectionDBNmae = "Connection_DBName";
        public static string ConnectionUser = "Connection_User";
        public static string ConnectionPassword = "Connection_Password";
        public static readonly string UserID = "UserID";
        public static readonly string UserSessionKey = "UserSessionKey";

    }
    public static class SessionExtensions
    {
        public static void SetObject<T>(this ISession session, string key, T value)
        {
            session.SetString(key, JsonSerializer.Serialize(value));
        }
        public static T GetObject<T>(this ISession session, string key)
        {
            var json = session.GetString(key);
            // GetString gives null for a missing key, so the result is default(T): null for
            // reference types, zero or false for value types, with no exception.
            return json == null ? default : JsonSerializer.Deserialize<T>(json);
        }
    }
}
