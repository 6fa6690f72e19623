/*
 * Hands an IIS site update download to UpdateBE and returns its Task unawaited. Progress reaches
 * the caller's callback.
 */
using Business.IIS;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace FDM.IIS
{
    public class UpdateFDM
    {
        public Task IISSiteUpdateDownload(string siteName, Action<Data.VO.IIS.UpdateDownloadVO> progressCallback)
        {
            return new UpdateBE().IISSiteUpdateDownload(siteName, progressCallback);
        }
    }
}
