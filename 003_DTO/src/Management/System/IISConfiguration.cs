using System.Text.Json;

namespace APIUpdateAPP
{
    /// <summary>
    /// What the site updater needs to replace a site's files: written as JSON beside the updater.
    /// </summary>
    public class IISConfiguration
    {
        public enum IISType { Normal }
        public string SiteName { get; set; }
        public IISType Type { get; set; }
        public string DestinationDirectory { get; set; }
        public string SourceDirectory { get; set; }

        public void SaveToJsonFile(string directory)
        {
            Directory.CreateDirectory(directory);
            File.WriteAllText(Path.Combine(directory, nameof(IISConfiguration) + ".json"), JsonSerializer.Serialize(this));
        }
    }
}
