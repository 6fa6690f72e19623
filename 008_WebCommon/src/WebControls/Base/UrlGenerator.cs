namespace WebControls
{
    /// <summary>Addresses that carry the drawer's open or closed state (the layouts' toggledSidebar query value).</summary>
    public static class UrlGenerator
    {
        public static string GetUrl(string path, bool toggledSidebar) =>
            $"{path}?toggledSidebar={toggledSidebar.ToString().ToLowerInvariant()}";
    }
}
