using System.Text.Json;

namespace IISSiteUpdater.Helper
{
    /// <summary>
    /// What the site updater program needs to replace one IIS site: the site, its kind, where the new
    /// files were extracted and where they go. UpdateBE writes it next to the program for the updater to read.
    /// </summary>
    public class IISSiteConfiguration
    {
        public enum IISSiteType { API, Web }

        /// <summary>Numbered as WebMenuVO.ProjectModules, which UpdateBE casts into it.</summary>
        public enum WebProjectModules { Main }

        public const string FileName = "IISSiteConfiguration.json";

        public string SiteName { get; set; }
        public IISSiteType SiteType { get; set; }
        public WebProjectModules? WebProjectModule { get; set; }
        public string DestinationDirectory { get; set; }
        public string SourceDirectory { get; set; }

        public void SaveToJsonFile(string directory)
        {
            File.WriteAllText(Path.Combine(directory, FileName), JsonSerializer.Serialize(this));
        }
    }
}
