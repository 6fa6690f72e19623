/*
 * Holds the observable state of an update run: a progress figure, an FTP service reference, the
 * current step, and two read-only texts derived on each read.
 */
using System;

namespace Data.VO.IIS
{
    public class UpdateDownloadVO
    {
        public double Progress { get; set; }

        public Services.Common.FTPServerService FTPServerService { get; set; }

        public UpdateStatus Status { get; set; }

        public string StatusDescription
        {
            get
            {
                // Matched by member name, so reordering the enum keeps each text; any value
                // outside the named members, such as a cast integer like 99, falls to the default.
                return Status switch
                {
                    UpdateStatus.Started => "Update process started.",
                    UpdateStatus.DownloadProcessing => "Downloading update files...",
                    UpdateStatus.DownloadCompleted => "Download completed successfully.",
                    UpdateStatus.DownloadUpdater => "Downloading updater files...",
                    UpdateStatus.ExtractingZIPFile => "Extracting update files...",
                    UpdateStatus.ReplacingFiles => "Replacing application files...",
                    UpdateStatus.SetIISSettings => "Setting IIS configurations...",
                    UpdateStatus.Finished => "Update process finished successfully.",
                    _ => "Unknown status."
                };
            }
        }

        public string Timestamp
        {
            // Read from the local clock on every access, giving 24-hour time with no date, so two
            // reads can differ.
            get { return DateTime.Now.TimeOfDay.ToString(@"hh\:mm\:ss"); }
        }

        /// <summary>
        /// Underlying values follow declaration order, from Started at 0 to Finished at 7.
        /// </summary>
        public enum UpdateStatus
        {
            Started,
            DownloadProcessing,
            DownloadCompleted,
            ExtractingZIPFile,
            SetIISSettings,
            DownloadUpdater,
            ReplacingFiles,
            Finished
        }
    }
}
