/*
 * Moves report files between the local disk and the configured FTP server through FluentFTP. The
 * private upload method takes a local path or a stream, makes sure the remote directory exists,
 * settles a name clash through a callback or the overwrite flag, and returns a status message.
 * Both public download overloads check the local folder and the remote file, then download with
 * resume and verification; they differ only in what they pass to the progress callback. No state
 * is kept between calls besides the credentials read from the settings.
 */
using Data.Services.Common;
using FluentFTP;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;


namespace Business.Commons
{
    /// <summary>
    /// Uploads and downloads report files against the FTP host of the settings (ServiceAddresses), opening a new connection for
    /// each call and disconnecting before it returns or throws.
    /// </summary>
    public class FTPServerBE
    {
        /// <summary>
        /// Expression-bodied, so the settings are read anew on every access and a changed value
        /// takes effect on the next connection.
        /// </summary>
        private static string host => ServiceAddresses.FtpHost;
        private static string username => ServiceAddresses.FtpUser;
        private static string password => ServiceAddresses.FtpPassword;

        /// <summary>
        /// Either filePath must name an existing local file or fileStream must be given; when both
        /// are given the stream is uploaded and filePath only names the file in the message.
        /// remotePath is the full target path, file name included, and OnFileExist may replace it.
        /// </summary>
        private async Task<string> UploadReportToFTPServer(string filePath, string remotePath, Stream? fileStream = null, bool isReportOverwrite = false, Action<string, double> OnUploadProgress = null,Func<string> OnFileExist = null)
        {
            if (!File.Exists(filePath) && fileStream == null)
            {
                throw new Exception($"Report file '{filePath}' not found.");
            }
            using (FtpClient ftpClient = new FtpClient(host))
            {
                try
                {
                    // Set FTP Credentials
                    ftpClient.Credentials = new NetworkCredential(username, password);
                   
                    // Connect to the FTP server
                    ftpClient.Connect();

                  
                    
                    // Check if the directory exists on the FTP server
                    string directoryPath = Path.GetDirectoryName(remotePath)?.Replace('\\', '/');

                    // Create the directory and its subdirectories if they do not exist
                    if (!ftpClient.DirectoryExists(directoryPath))
                    {
                        // For remotePath 'reports/daily/a.pdf' the directory is 'reports/daily';
                        // on Windows GetDirectoryName returns backslashes, which the Replace above
                        // turns back into '/' for the FTP server.
                        ftpClient.CreateDirectory(directoryPath);
                    }

                    // Upload the File to the FTP server

                    // Without overwrite, OnFileExist names another path; with no callback the
                    // existing file is kept and the upload stops with a message.
                    while (ftpClient.FileExists(remotePath) && !isReportOverwrite)
                        remotePath = OnFileExist?.Invoke() ?? throw new Exception($"File '{remotePath}' already exists on the FTP server.");

                    // When overwrite is off, the loop above has already moved to a free path, so
                    // AddToEnd normally meets no file; it appends only to a file created on the
                    // server after that check.
                    var fileExist = isReportOverwrite ? FtpRemoteExists.Overwrite : FtpRemoteExists.AddToEnd;

                    if (fileStream == null)
                    {
                        string fileName = Path.GetFileName(filePath);

                        // The remote directory is not created here (false) because it was ensured
                        // above; FtpVerify.Retry checks the transfer and uploads again when the
                        // check fails.
                        ftpClient.UploadFile(filePath, remotePath, fileExist, false, FtpVerify.Retry);
                        ftpClient.Disconnect();
                        return $"File '{fileName}' uploaded successfully from the local path '{filePath}'.";
                    }
                    else
                    {
                        string fileName = string.IsNullOrEmpty(filePath) ? "" : Path.GetFileName(filePath);
                        // The stream is not disposed here, so the caller keeps ownership of it.
                        ftpClient.UploadStream(fileStream, remotePath, fileExist);
                        ftpClient.Disconnect();
                        return string.IsNullOrEmpty(fileName) ? "File uploaded successfully from stream." : $"File '{fileName}' uploaded successfully from stream.";
                    }

                    

                  
                }
                catch (Exception ex)
                {
                    // Disconnects before rethrowing so the failure leaves no open session; the
                    // using block still disposes the client.
                    ftpClient.Disconnect();
                    throw ex;
                }
            }

        }
        /// <summary>
        /// Returns true on success and never false, since a missing local directory or remote file
        /// throws; onDownloadProgressUpdate receives the percentage reported by FluentFTP.
        /// </summary>
        public async Task<bool> DownloadFileWithProgress(string localFilePath, string remotePath, Action<double> onDownloadProgressUpdate)
        {
            // validation of path
            if (!Directory.Exists(Path.GetDirectoryName(localFilePath)))
            {
                // A bare file name such as 'report.pdf' has an empty directory name, which
                // Directory.Exists rejects, so callers must pass a path with a folder.
                throw new DirectoryNotFoundException($"The directory '{Path.GetDirectoryName(localFilePath)}' does not exist. Please provide a valid file path.");
            }

            using (FtpClient client = new FtpClient(host, username, password))
            {
                client.Connect();

                // Check if the file exists
                if (client.FileExists(remotePath))
                {
                    // FtpLocalExists.Resume continues from the length of an existing local file
                    // instead of starting over, and FtpVerify.Retry downloads again if
                    // verification fails.
                    client.DownloadFile(localFilePath, remotePath, FtpLocalExists.Resume, FtpVerify.Retry, (ftpProgress) =>
                    {
                        onDownloadProgressUpdate(ftpProgress.Progress);
                    });

                    client.Disconnect();
                    return true;
                }
                else
                {
                    client.Disconnect();
                    throw new Exception("The specified file does not exist on the FTP server.");
                }
            }
        }


        /// <summary>
        /// Same steps as the overload above, but each progress event is handed on as a new
        /// FTPServerService holding the transfer figures and both paths copied from FluentFTP's
        /// progress object.
        /// </summary>
        public async Task<bool> DownloadFileWithProgress(string localFilePath, string remotePath, Action<FTPServerService> onProgress)
        {
            // validation of path
            if (!Directory.Exists(Path.GetDirectoryName(localFilePath)))
            {
                throw new DirectoryNotFoundException($"The directory '{Path.GetDirectoryName(localFilePath)}' does not exist. Please provide a valid file path.");
            }

            using (FtpClient client = new FtpClient(host, username, password))
            {
                client.Connect();

                // Check if the file exists
                if (client.FileExists(remotePath))
                {
                    client.DownloadFile(localFilePath, remotePath, FtpLocalExists.Resume, FtpVerify.Retry, (ftpProgress) =>
                    {
                        onProgress(new FTPServerService
                        {
                            Progress = ftpProgress.Progress,
                            TransferredBytes = ftpProgress.TransferredBytes,
                            TransferSpeed = ftpProgress.TransferSpeed,
                            ETA = ftpProgress.ETA,
                            RemotePath = ftpProgress.RemotePath,
                            LocalPath = ftpProgress.LocalPath,
                        });
                    });

                    client.Disconnect();
                    return true;
                }
                else
                {
                    client.Disconnect();
                    throw new Exception("The specified file does not exist on the FTP server.");
                }
            }
        }
    }
}
