/*
 * Keeps report layouts in two places: report records saved through ReportDAO, and .repx files on
 * an FTP server under /Reports/{formID}, each named {formID}_{name}. Listing renames server files
 * into that pattern, and uploading picks a free name unless overwriting. Downloading either writes
 * a local copy or reads the file into memory, then adds a new report record to the caller's list
 * and saves the whole list. The FTP methods use the host, user and password read from
 * ServiceAddresses when the instance is created, and each call opens its own connection.
 */
using Data.DAO.Commons;
using Data.VO.Commons;
using FluentFTP;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class ReportBE
    {
        private string host = ServiceAddresses.FtpHost;
        private string username = ServiceAddresses.FtpUser;
        private string password = ServiceAddresses.FtpPassword;

        public async Task<string> Persist(ReportVO report)
        {
            ReportDAO dao = new ReportDAO();

            return await dao.PersistAsync(report);
        }

        public async Task<string> Persist(IList<ReportVO> reports)
        {
            ReportDAO dao = new ReportDAO();
            // Rows without a LocalName are dropped and not saved by this call. Every remaining row
            // must have a ReportPath, or a FieldIsNull error is thrown before anything is written.
            reports = reports.Where(o => o.LocalName != null).ToList();
            if (reports.Any(o => o.ReportPath == null))
                throw new BEException(string.Empty, BEException.MessageNumber.FieldIsNull);

            // New rows get consecutive numbers following the last number, e.g. last number 7
            // gives three new rows 8, 9 and 10.
            int i = await dao.getLastNumber();
            foreach (ReportVO o in reports)
            {
                // Only rows with an empty Id take a number. i++ hands out the current value and
                // then advances, so numbers are consecutive within one call.
                if (o.Id == Guid.Empty)
                {
                    o.Number = i++;
                }
            }

            // Saved in batches of 50.
            // MergeList gives each new row the Id it was stored under.
            string result = await dao.MergeList(reports , 50);

            return result;
        }

        public async Task<string> Delete(ReportVO report)
        {
            ReportDAO dao = new ReportDAO();
            return await dao.DeleteAsync(report);
        }





        #region FTP Reports

        /// <summary>
        /// Lists the server folder for formID; GetListOfFileFromFTPServer renames files on the way.
        /// </summary>
        public async Task<IList<OnlineReportVO>> GetOnlineReportBy(string formID, string mode, Guid? propertyId)
        {
            return await GetListOfFileFromFTPServer(formID, mode);
        }


        private async Task<IList<OnlineReportVO>> GetListOfFileFromFTPServer(string formID, string mode)
        {
            IList<OnlineReportVO> onlineReports = new List<OnlineReportVO>();
            string reportsDirectory = $@"/Reports/{formID}";

            using (FtpClient ftpClient = new FtpClient(host, username, password))
            {
                try
                {
                    ftpClient.Connect();
                    foreach (FtpListItem item in ftpClient.GetListing(reportsDirectory))
                    {
                        // Entries that are not files, such as directories, are skipped.
                        if (item.Type == FtpObjectType.File)
                        {

                            // A file without the formID_ prefix is renamed on the server itself,
                            // so later calls see it already prefixed. With formID F1,
                            // old_Sales.repx becomes F1_Sales.repx, because everything before the
                            // first underscore is replaced, and Sales.repx also becomes
                            // F1_Sales.repx.
                            if (!item.Name.StartsWith(formID + "_"))
                            {
                                string newFileName = item.Name.Contains("_") ? formID + item.Name.Substring(item.Name.IndexOf('_')) : formID + "_" + item.Name;
                                string oldFilePath = reportsDirectory + "/" + item.Name;
                                string newFilePath = reportsDirectory + "/" + newFileName;
                                ftpClient.Rename(oldFilePath, newFilePath);
                                item.Name = newFileName;
                            }

                            // Name drops the formID_ text but keeps the extension, e.g.
                            // F1_Sales.repx lists as Sales.repx. Replace removes every occurrence
                            // of that text, not only the prefix.
                            OnlineReportVO onlineReport = new OnlineReportVO
                            {
                                Name = item.Name.Replace(formID + "_", ""),
                                Size = item.Size,
                                Modified = item.Modified,
                                FormID = formID,
                            };

                            onlineReports.Add(onlineReport);
                        }
                    }
                    ftpClient.Disconnect();
                    return onlineReports;
                }
                catch (Exception ex)
                {
                    ftpClient.Disconnect();
                    throw ex;
                }
            }
        }

        public async Task<string> UploadReport(ReportVO report, Stream streamReport, bool isReportOverwrite = false)
        {
            return await UploadReportToFTPServer(report.ReportPath,report.FormID, report.LocalName, streamReport, isReportOverwrite);
        }

        private async Task<string> UploadReportToFTPServer(string reportPath, string formID, string reportName, Stream fileStream = null, bool isReportOverwrite = false,Action<string , double> OnUploadProgress = null)
        {
            // Either an existing local file or a stream is required, and when both are present the
            // stream is the one uploaded.
            if (!File.Exists(reportPath) && fileStream == null)
            {
                throw new Exception($"Report file '{reportPath}' not found.");
            }

            FtpClient ftpClient = new FtpClient(host);
            string reportsDirectory = $@"/Reports/{formID}";
            // The .repx extension is added here, so reportName is passed without it.
            string remoteReportFilePath = $@"{reportsDirectory}/{formID}_{reportName}.repx";

            try
            {
                // Overwrite replaces a remote file of the same name. When overwriting is off, the
                // loop below first moves to an unused name.
                FtpRemoteExists replaceRemotePolicy = isReportOverwrite ? FtpRemoteExists.Overwrite : FtpRemoteExists.AddToEnd;

                ftpClient.Credentials = new NetworkCredential(username, password);
                ftpClient.Connect();

                if (!ftpClient.DirectoryExists(reportsDirectory))
                {
                    ftpClient.CreateDirectory(reportsDirectory);
                }

                int i = 1;
                // Without overwrite, numbered names are tried until one is free, each built again
                // from reportName: if F1_Sales.repx is taken this gives F1_Sales(1).repx, and if
                // that is taken too, F1_Sales(2).repx.
                while (ftpClient.FileExists(remoteReportFilePath) && !isReportOverwrite)
                {
                    string directoryPath = remoteReportFilePath.Substring(0, remoteReportFilePath.LastIndexOf(@"/"));
                    remoteReportFilePath = $@"{directoryPath}/{formID}_{reportName}({i++}).repx";
                }

                if (fileStream == null)
                {
                    ftpClient.UploadFile(reportPath, remoteReportFilePath, replaceRemotePolicy);
                    ftpClient.Disconnect();
                    return $"Report '{reportName}' uploaded successfully from the local path '{reportPath}'.";
                }
                else
                {
                    ftpClient.UploadStream(fileStream, remoteReportFilePath, replaceRemotePolicy);
                    ftpClient.Disconnect();
                    return $"Report '{reportName}' uploaded successfully. The report layout, retrieved as a binary stream from the database, has been transferred to the server.";
                }

            }
            catch (Exception ex)
            {
                ftpClient.Disconnect();
                throw ex;
            }
        }

        public async Task<Stream> GetReportPreview(OnlineReportVO onlineReport, Action<double> onPreviewProgressUpdate)
        {
            return await GetFileStream(onlineReport.FormID, onlineReport.Name, onPreviewProgressUpdate);
        }

        public async Task<Stream> GetFileStream(string formID, string reportName, Action<double> onPreviewProgressUpdate)
        {
            // No extension is added here, so reportName must include it, as the Name values from
            // GetOnlineReportBy do.
            string remoteReportFilePath = $@"/Reports/{formID}/{formID}_{reportName}";
            FtpClient ftpClient = new FtpClient(host, username, password);
            ftpClient.Connect();
            if (!ftpClient.FileExists(remoteReportFilePath))
            {
                throw new Exception("Failed to download file from FTP. The specified file does not exist on the server.");
            }

            MemoryStream memoryStream = new MemoryStream();
            // Progress values from FluentFTP are forwarded to the callback as they arrive.
            if (ftpClient.DownloadStream(memoryStream, remoteReportFilePath, progress: (FtpProgress ftpProgress) =>
            {
                onPreviewProgressUpdate(ftpProgress.Progress);
            }
            ))
            {
                // Set the position of the MemoryStream to the beginning before returning
                memoryStream.Position = 0;
                // The caller receives the open MemoryStream and disposes of it.
                return memoryStream;
            }

            ftpClient.Disconnect();
            // Reached when DownloadStream reports failure, after the connection is closed.
            throw new Exception("Failed to download file from FTP.");
        }

        public async Task<string> DownloadOnlineReport(OnlineReportVO onlineReport, IList<ReportVO> reportList, string mode, Action<double> onDownloadProgressUpdate,bool IsWeb = false)
        {
            string reportsDirectory = $@"/Reports/{onlineReport.FormID}";
            string remoteReportFilePath = $@"{reportsDirectory}/{onlineReport.FormID}_{onlineReport.Name}";
            bool downloaded = false;
            string localFilePath = string.Empty;
            Stream streamReport = null;
            // Web mode keeps the layout in memory and stores its bytes on the record. Otherwise
            // the file is saved under the application's Reports folder and the record points at
            // that path.
            if (IsWeb)
            {
                streamReport = await GetFileStream(onlineReport.FormID, onlineReport.Name, onDownloadProgressUpdate);
                downloaded = streamReport != null;
            }
            else
            {
                localFilePath = $@"{AppDomain.CurrentDomain.BaseDirectory}/Reports/{onlineReport.FormID}_{onlineReport.Name}";
                int i = 1;
                // If the local name is taken, a counter is appended to the current name, so
                // suffixes build up: F1_Sales.repx gives F1_Sales(1).repx, then
                // F1_Sales(1)(2).repx.
                while (File.Exists(localFilePath))
                {
                    localFilePath = $@"{Path.GetDirectoryName(localFilePath)}/{Path.GetFileNameWithoutExtension(localFilePath)}({i}){Path.GetExtension(localFilePath)}";
                    i++;
                }
                downloaded = await DownloadFileWithProgress(localFilePath, remoteReportFilePath, onDownloadProgressUpdate: onDownloadProgressUpdate);
            }


            // If the file was downloaded successfully, save the information in the database.
            if (downloaded)
            {
                // In web mode ReportPath stays string.Empty rather than null, so the record passes
                // the ReportPath check in Persist.
                ReportVO report = new ReportVO
                {
                    FormID = onlineReport.FormID,
                    LocalName = onlineReport.NameWithoutExtension,
                    ReportPath = localFilePath,
                    ShowDialog = true,
                    Mode = mode,
                    CopiesNumber = 1,
                };

                if (streamReport != null)
                {
                    // The stream is copied into a byte array that ReportFile holds, and
                    // SaveReportServer is set only in this web case.
                    report.SaveReportServer = streamReport != null;
                    using (var ms = new MemoryStream())
                    {
                        await streamReport.CopyToAsync(ms);
                        report.ReportFile = ms.ToArray();
                    }
                }

                int i = 1;
                // LocalName is made unique within reportList, rebuilt from the base name each
                // time: Sales, then Sales(1), then Sales(2).
                while (reportList.Any(o => o.LocalName == report.LocalName))
                {
                    report.LocalName = $"{onlineReport.NameWithoutExtension}({i})";
                    i++;
                }
                reportList.Add(report);
                // The whole list is saved, not only the new record, so Persist numbers the new
                // record and applies its checks to every row in reportList.
                return await Persist(reportList);
            }

            throw new Exception("Failed to download the specified file from the FTP server.");

        }

        /// <summary>
        /// Connects, checks that the remote file exists and downloads it over any local file at
        /// that path, forwarding progress values to the callback.
        /// </summary>
        public async Task<bool> DownloadFileWithProgress(string localFilePath, string remotePath, Action<double> onDownloadProgressUpdate)
        {
            using (FtpClient ftpClient = new FtpClient(host, username, password))
            {
                ftpClient.Connect();

                // Check if the file exists
                if (!ftpClient.FileExists(remotePath))
                {
                    ftpClient.Disconnect();
                    throw new Exception($"The specified file does not exist on the FTP server.");
                }

                // Download the file with progress tracking
                ftpClient.DownloadFile(
                    localFilePath,
                    remotePath,
                    FtpLocalExists.Overwrite,
                    progress: (FtpProgress ftpProgress) =>
                    {
                        onDownloadProgressUpdate(ftpProgress.Progress);
                    }
                );

                ftpClient.Disconnect();
            }
            // Returns true once the download call has returned; a missing remote file is reported
            // by the exception above rather than by false.
            return true;
        }

        #endregion
    }
}
