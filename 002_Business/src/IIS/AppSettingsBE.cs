/*
 * Reads and writes the JSON settings file for the API or Web runtime platform. The file name comes
 * from the platform. The folder is either an explicit directory that must exist or, with the
 * parameterless constructor, the current working directory, because the name is then a relative
 * path. CreateAppSettings writes a whole settings object, while UpdateConnectionString edits only
 * the connection section of an existing file.
 */
using Data;
using Data.CommonMethods;
using Data.VO.IIS;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Business.IIS;


public class AppSettingsBE
{

    /// <summary>
    /// Target file, fixed at construction; both constructors throw for any platform other than API
    /// and Web.
    /// </summary>
    private readonly string _filePath;

    public AppSettingsBE()
    {
        _filePath = GetFileName();
    }
    public AppSettingsBE(
        RuntimePlatforms runtimePlatform,
        string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            throw new DirectoryNotFoundException("The specified directory does not exist: " + directoryPath);
        }
        string fileName = GetFileName(runtimePlatform);
        _filePath = Path.Combine(directoryPath, fileName);

    }

    static string GetFileName()
    {
        return GetFileName(UserSessionManager.RuntimePlatform);
    }
    static string GetFileName(
        RuntimePlatforms runtimePlatform)
    {
        return runtimePlatform switch
        {
            RuntimePlatforms.API => "appsettings.json",
            RuntimePlatforms.Web => "appsettings.WebCommon.json",
            _ => throw new InvalidOperationException("Unsupported environment for AppSettingsBE")
        };
    }
    public async Task CreateAppSettings(AppSettingsVO appSettings)
    {
        try
        {

            var options = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            string jsonString = JsonSerializer.Serialize(appSettings, options);

            await File.WriteAllTextAsync(_filePath, jsonString);

        }
        catch (Exception ex)
        {
            Console.WriteLine("Error writing settings: " + ex.Message);
            throw;
        }
    }
    /// <summary>
    /// Replaces only the ConnectionStrings property and leaves every other key in the file as it
    /// was, so the file must already exist and hold JSON.
    /// </summary>
    public void UpdateConnectionString(
        Connection connection
        )
    {
        var jsonString = File.ReadAllText(_filePath);
        JsonNode? jsonNode = JsonNode.Parse(jsonString);

        if (jsonNode == null)
        {
            throw new InvalidOperationException("Failed to parse JSON. File might be empty or corrupted.");
        }
        jsonNode["ConnectionStrings"] = JsonSerializer.SerializeToNode(connection);

        File.WriteAllText(_filePath, jsonNode.ToJsonString(
            new JsonSerializerOptions
            {
                WriteIndented = true
            }));

    }
}
