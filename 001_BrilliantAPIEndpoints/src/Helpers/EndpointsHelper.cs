namespace BrilliantAPI.Helpers;

public static class EndpointsHelper
{
    /// <summary>Route prefixes shared by endpoints that serve several routes.</summary>
    public static class EPRoutes
    {
        public const string ServerSelect = "ServerSelect";
    }
}
