/*
 * Downloads a remote file to a local path through FTPServerBE. It reports progress through the
 * callback and returns the boolean that the business layer gives.
 */
using Business.Commons;
using System;
using System.Threading.Tasks;

namespace FDM.Commons
{
    public class FTPServerFDM
    {
        public async Task<bool> DownloadFileWithProgress(string localFilePath, string remotePath, Action<double> onDownloadProgressUpdate)
        {
            return await new FTPServerBE().DownloadFileWithProgress(localFilePath, remotePath,onDownloadProgressUpdate);
        }
    }
}
