namespace BrilliantAPI.Endpoints.Base;

public static class PathExtensions
{
    /// <summary>
    /// The enum member named by one segment of a request path, e.g. segment 2 of
    /// "/api/Invoice/Sale/New" gives Kinds.Sale; any case is accepted.
    /// </summary>
    public static T GetEnumFromPathSegment<T>(this string path, int index) where T : struct, Enum
    {
        return Enum.Parse<T>(path.Split('/', StringSplitOptions.RemoveEmptyEntries)[index], true);
    }
}
