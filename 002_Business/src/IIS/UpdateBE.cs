/*
 * Downloads the current package for this application from the FTP server, unpacks it into a temp
 * folder and hands the file replacement to a separate updater executable launched with elevation.
 * IISSiteUpdateDownload drives the whole flow and reports each stage by changing one progress
 * object and passing it to the callback again. The helper methods map the site type, plus the
 * project module for Web, to the remote path, local zip name and extraction folder, so the
 * downloaded zip and the extracted zip are the same file. A configuration naming the site, its
 * type and the source and destination folders is saved to the application's base directory before
 * the updater is started from that same folder.
 */
using Business.Commons;
using Data;
using Data.CommonMethods;
using Data.Services.Common;
using Data.VO.IIS;
using Data.VO.Online;
using IISSiteUpdater.Helper;
using System.Diagnostics;
using static IISSiteUpdater.Helper.IISSiteConfiguration;
using static Data.VO.Online.WebMenuVO;

namespace Business.IIS;

public class UpdateBE
{

    /// <summary>
    /// Every downloaded zip and extracted folder lives under this fixed directory, which is created
    /// on demand.
    /// </summary>
    const string _downloadedTempDirectory = @"C:\temp\DownloadedERPSoftwares";



    public async Task IISSiteUpdateDownload(
        string? siteName,
        Action<UpdateDownloadVO> progressCallback)
    {

        // The same instance goes to every callback, so a receiver that keeps the reference will
        // see later changes.
        var updateDownload = new UpdateDownloadVO();

        progressCallback(updateDownload);

        IISSiteType? siteType = null;
        ProjectModules? webProjectModule = null;

        // Web sites are supported only for the Main project module; any other module or platform
        // stops the update before anything is downloaded or deleted.
        switch (UserSessionManager.RuntimePlatform)
        {
            case RuntimePlatforms.API:
                siteType = IISSiteType.API;
                break;
            case RuntimePlatforms.Web:
                siteType = IISSiteType.Web;
                // get project
                webProjectModule = GetCurrentWebProject();
                if (
                    !(webProjectModule == ProjectModules.Main))
                {
                    throw new NotSupportedException(
                        $"Web Project Module '{webProjectModule}' is not supported.");
                }
                break;
            default:
                throw new NotSupportedException($"Runtime platform '{UserSessionManager.RuntimePlatform}' is not supported.");
        }

        if (siteType == null)
        {
            throw new InvalidOperationException("IIS site type could not be determined.");
        }

        // For API these give a local ...\API.zip and a remote /APIUpdate/APIUpdate.zip; for Web
        // Main they give ...\WebMain.zip and /Web/WebMain.zip.
        string downloadFilePath = GetDownloadFilePath(siteType.Value, webProjectModule);
        string remoteFilePath = GetRemoteFilePath(siteType.Value, webProjectModule);

        // Create the temp folder if it does not exist
        if (!Directory.Exists(_downloadedTempDirectory))
        {
            Directory.CreateDirectory(_downloadedTempDirectory);
        }

        // Delete the file before downloading
        if (File.Exists(downloadFilePath))
        {
            File.Delete(downloadFilePath);
        }

        updateDownload.Status = UpdateDownloadVO.UpdateStatus.DownloadProcessing;
        progressCallback(updateDownload);

        var ftbBE = new FTPServerBE();
        // Each FTP progress report copies the percentage and the service object into the progress
        // object and forwards it to the caller.
        await ftbBE.DownloadFileWithProgress(
                        downloadFilePath,
                        remoteFilePath,
                        (ftbService) =>
                        {
                            updateDownload.Progress = ftbService.Progress;
                            updateDownload.FTPServerService = ftbService;
                            progressCallback(updateDownload);
                        });



        updateDownload.Status = UpdateDownloadVO.UpdateStatus.DownloadCompleted;
        progressCallback(updateDownload);
        updateDownload.Status = UpdateDownloadVO.UpdateStatus.ExtractingZIPFile;
        progressCallback(updateDownload);


        string fileName = GetDownloadFileName(siteType.Value, webProjectModule);
        // Built the same way as downloadFilePath, so this is the zip just downloaded; extraction
        // goes to a sibling folder with the same name minus the extension.
        string zipFilePath = Path.Combine(_downloadedTempDirectory, fileName + ".zip");
        string extractPath = Path.Combine(_downloadedTempDirectory, fileName);

        // Remove the previous extraction directory
        if (Directory.Exists(extractPath))
            Directory.Delete(extractPath, true);

        // Deleting the folder beforehand keeps files from an earlier package out of the extracted
        // tree.
        System.IO.Compression.ZipFile.ExtractToDirectory(zipFilePath, extractPath, true); // Overwrite files
        updateDownload.Status = UpdateDownloadVO.UpdateStatus.SetIISSettings;
        progressCallback(updateDownload);

        // add the site data to the IISServerSoftware
        string destenDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // WebProjectModule is converted through its integer value, so the two enums must keep
        // matching numbers; the destination is the running application's own folder.
        IISSiteConfiguration iISSiteConfiguration = new()
        {
            SiteName = siteName,
            SiteType = siteType.Value,
            WebProjectModule =
                webProjectModule is null 
                ? null 
                : (WebProjectModules)(int)webProjectModule,
            DestinationDirectory = AppDomain.CurrentDomain.BaseDirectory,
            SourceDirectory = extractPath
        };
        // Written to the base directory, the same folder the updater executable is downloaded into
        // and started from.
        iISSiteConfiguration.SaveToJsonFile(destenDirectory);
        updateDownload.Status = UpdateDownloadVO.UpdateStatus.DownloadUpdater;
        progressCallback(updateDownload);

        // updating software is IISSiteUpdater.exe
        // download updating software from FTP
        const string exeFileName = "IISSiteUpdater.exe";
        // The updater is fetched on every run into the base directory.
        string serverFileName = "/IIS/" + exeFileName;
        string localFile = Path.Combine(destenDirectory, exeFileName);
        await ftbBE.DownloadFileWithProgress(
                        localFile,
                        serverFileName,
                        (ftbService) =>
                        {
                            updateDownload.Progress = ftbService.Progress;
                            updateDownload.FTPServerService = ftbService;
                            progressCallback(updateDownload);
                        });


        updateDownload.Status = UpdateDownloadVO.UpdateStatus.ReplacingFiles;
        progressCallback(updateDownload);
        // run IISSiteUpdater.exe
        OpenFileAsAdministrator(localFile);
        // Launching does not wait for the updater to exit, so Finished marks a replacement that
        // has started, not one that has completed.
        updateDownload.Status = UpdateDownloadVO.UpdateStatus.Finished;

    }

    /// <summary>
    /// Opens a file with administrator privileges using the file's default application.
    /// </summary>
    /// <param name="filePath">The path to the file to open.</param>
    /// <exception cref="ArgumentException">Thrown when the file path is null, empty, or whitespace.</exception>
    /// <exception cref="FileNotFoundException">Thrown when the specified file does not exist.</exception>
    static void OpenFileAsAdministrator(string filePath)
    {
        // Validate input parameters
        if (string.IsNullOrWhiteSpace(filePath))
        {
            throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));
        }

        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"The file '{filePath}' was not found.", filePath);
        }

        var startInfo = new ProcessStartInfo
        {
            FileName = filePath,
            UseShellExecute = true,     // Required for elevation with "runas"
            Verb = "runas",             // Triggers UAC prompt for elevated privileges
            WorkingDirectory = Path.GetDirectoryName(filePath) // Sets working directory
        };

        // Declining the elevation prompt makes Process.Start throw, which leaves the progress
        // object at ReplacingFiles.
        Process.Start(startInfo);
    }

    /// <returns>FilePath</returns>
    string GetRemoteFilePath(
        IISSiteType siteType,
        ProjectModules? webProjectModule)
    {
        switch (siteType)
        {
            case IISSiteType.API:
                return "/APIUpdate/APIUpdate.zip";
            case IISSiteType.Web:
                return "/Web/"
                    + GetWebModelFileName(webProjectModule) + ".zip";
            default:
                throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Gives the stem shared by the local zip and the extraction folder: API for API sites, and the
    /// web module name for Web sites.
    /// </summary>
    string GetDownloadFileName(
        IISSiteType siteType,
        ProjectModules? webProjectModule)
    {
        switch (siteType)
        {
            case IISSiteType.API:
                return "API";
            case IISSiteType.Web:
                return GetWebModelFileName(webProjectModule);
            default:
                throw new NotImplementedException();
        }
    }
    string GetDownloadFilePath(
        IISSiteType siteType,
        ProjectModules? webProjectModule)
    {
        string folderName = GetDownloadFileName(siteType, webProjectModule);
        return Path.Combine(_downloadedTempDirectory, folderName + ".zip");
    }
    /// <summary>
    /// Turns a module into the file stem Web plus the module name, so Main gives WebMain; null is
    /// rejected and any other module is unsupported.
    /// </summary>
    string GetWebModelFileName(ProjectModules? webProjectModule)
    {
        if (webProjectModule == null)
            throw new ArgumentNullException(nameof(webProjectModule));
        string folderName;
        if (webProjectModule == ProjectModules.Main)
        {
            folderName = "Main";
        }
        else
        {
            throw new NotImplementedException();
        }
        return "Web"
            + folderName;
    }
    string GetDestinationFolderName(IISSiteType iisType)
    {
        switch (iisType)
        {
            case IISSiteType.API:
                return "APIUpdate";
            case IISSiteType.Web:
                return "Web";
            default:
                throw new NotImplementedException();
        }
    }
}
