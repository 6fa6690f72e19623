using Data.CommonMethods;
using Data.VO.Commons;

namespace Data.VO.IIS
{
    /// <summary>A web site to create on the local web server: its name, folder, port and database.</summary>
    public class WebSiteVO
    {
        public string SiteName { get; set; }
        public string SiteDirectoryPath { get; set; }
        public int Port { get; set; }
        public string URL { get; set; }
        public RuntimePlatforms RuntimePlatform { get; set; }
        public DataBaseVO DataBase { get; set; }
    }

    /// <summary>The settings file written into a new web site's folder.</summary>
    public class AppSettingsVO
    {
        public Connection ConnectionStrings { get; set; }
    }
}
