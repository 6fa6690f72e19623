/*
 * Saves and reads typed values in the ASP.NET Core session as JSON strings under a key; a missing
 * key reads back as default(T).
 */
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace WebCommon.Extinctions;

public static class SessionExtensions
{
    public static void SetObject<T>(this ISession session, string key, T value)
    {
        var jsonSettings = new JsonSerializerOptions
        {
            ReferenceHandler=null,
        };
        session.SetString(key, JsonSerializer.Serialize(value,jsonSettings));
    }

    public static T GetObject<T>(this ISession session, string key)
    {
        var value = session.GetString(key);
        return value == null ? default : JsonSerializer.Deserialize<T>(value);
    }
}
