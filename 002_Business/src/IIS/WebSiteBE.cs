/*
 * Provisions a new IIS website from start to finish and can also update the connection of the
 * running application. CreateNewWebSite runs in a fixed order: create the folder, download the web
 * package over FTP, extract it, write the settings file, then register with IIS. The site is
 * therefore registered only once its files and settings are in place. Progress runs from 0 to 100,
 * with the download mapped onto 20 to 80.
 */
using Business.Commons;
using Data;
using Data.VO.IIS;
using System.IO.Compression;

namespace Business.IIS;

public class WebSiteBE
{

    public async Task CreateNewWebSite(
        WebSiteVO webSite,
        Action<double, string>? progressCallback)
    {

        const string webZipFileName = "Web.zip";
        progressCallback?.Invoke(0, "Starting...");
        // Checked before any folder is created, because CreateFolder and the IIS site both use
        // this name.
        if (string.IsNullOrWhiteSpace(webSite.SiteName))
            throw new ArgumentException("Site name cannot be null or empty.", nameof(webSite.SiteName));

        IISServerBE iISServerBE = new();
        progressCallback?.Invoke(10, "Creating directory...");
        webSite.SiteDirectoryPath
            = iISServerBE.CreateFolder(webSite.SiteName);
        progressCallback?.Invoke(20, "Downloading files from FTP...");
        string serverFileName = Path.Combine("/Web", webZipFileName);
        string localFilePath = Path.Combine(webSite.SiteDirectoryPath, webZipFileName);


        await new FTPServerBE().DownloadFileWithProgress(
            localFilePath,
            serverFileName,
            (double ftpProgress) =>
            {
                // Scales the download's 0 to 100 onto 20 to 80; halfway through, 50 gives 20 + 30
                // = 50.
                double overallProgress = 20 + ftpProgress * 0.6;
                progressCallback?.Invoke(overallProgress, $"Downloading... {ftpProgress:F2}%");
            });
        progressCallback?.Invoke(80, "Extracting files...");
        System.IO.Compression.ZipFile.ExtractToDirectory(localFilePath, webSite.SiteDirectoryPath, true);
        // Delete File
        if (File.Exists(localFilePath))
        {
            // Only the extracted files stay in the site folder, which becomes the site's physical
            // path.
            File.Delete(localFilePath);
        }


        progressCallback?.Invoke(85, "Creating appsettings.json...");
        DataBaseBE dataBaseBE = new DataBaseBE();
        var conn = dataBaseBE.CreateConnection(webSite.DataBase);
        var appSettings = new AppSettingsVO()
        {
            ConnectionStrings = conn,
        };
        await new AppSettingsBE(webSite.RuntimePlatform, webSite.SiteDirectoryPath)
            .CreateAppSettings(appSettings);
        progressCallback?.Invoke(90, "Creating IIS website...");
        string result = iISServerBE.CreateIISWebsite(webSite);
        progressCallback?.Invoke(100, result);
    }

    public async Task<Connection> SetIISConnection(
        string server,
        string dbName,
        string user,
        string password, // encrypted password (if appSettings)
        bool IsAudited,
        Connection.DataBaseKinds dataBaseKind
        )
    {
        DataBaseBE DataBaseBE = new();
        var connection = DataBaseBE.CreateConnection(
            server,
            dbName,
            user,
            password,
            IsAudited,
            dataBaseKind);
        // The session's runtime platform picks the settings file. The session is reinitialized
        // with the same connection only after the file is saved.
        AppSettingsBE appSettings = new();
        appSettings.UpdateConnectionString(connection);

        await DataBaseBE.ReinitializeDatabaseSession(connection);
        return connection;
    }

}
