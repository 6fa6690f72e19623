/*
 * Stored reports are saved, deleted and uploaded through ReportBE and read through ReportDAO.
 * Online reports are listed, previewed and downloaded through ReportBE, with progress callbacks.
 * ReportingBE turns a report and its data into a ReminderVO. Each call makes its own business or
 * data object, so nothing is shared between calls.
 */
using Business.Commons;
using Data;
using Data.DAO.Commons;
using Data.VO.Commons;
using Data.VO.Commons.Reminder;
using System.IO;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using static Data.VO.Commons.InstallmentVO;


namespace FDM.Commons
{
    public class ReportFDM:FDMBase
    {
        public async Task<string> Delete(ReportVO report)
        {
            return await new ReportBE().Delete(report);
        }

        public async Task<string> Persist(ReportVO report)
        {
            return await new ReportBE().Persist(report);
        }
        /// <summary>
        /// propertyId defaults to null, so callers may list by form and mode alone.
        /// </summary>
        public async Task<IList<ReportVO>> GetReportsBy(string FormID, string mode, Guid? propertyId = null)
        {
            ReportDAO _Dao=new ReportDAO();
            return await _Dao.GetReportsBy(FormID, mode,propertyId);
        }

        public async Task<ReportVO> GetReportBy(Guid id)
        {
            return await new ReportDAO().GetReportBy(id);
        }

        /// <summary>
        /// Overload that persists a whole list of reports in one business-layer call.
        /// </summary>
        public async Task<string> Persist(IList<ReportVO> reports)
        {
            return await new ReportBE().Persist(reports);
        }

        public async Task<IList<OnlineReportVO>> GetOnlineReportBy(string formID, string mode , Guid? propertyId = null)
        {
            return await new ReportBE().GetOnlineReportBy(formID, mode, propertyId);
        }

        /// <summary>
        /// isReportOverwrite stays false unless the caller asks for it, and is passed to ReportBE
        /// together with the stream.
        /// </summary>
        public async Task<string> UploadReport(ReportVO report, Stream streamReport, bool isReportOverwrite = false)
        {
            return await new ReportBE().UploadReport(report, streamReport, isReportOverwrite);
        }

        /// <summary>
        /// The returned stream is whatever ReportBE produces for the preview, and the callback
        /// receives progress as a double.
        /// </summary>
        public async Task<Stream> GetReportPreview(OnlineReportVO onlineReport, Action<double> onPreviewProgressUpdate)
                    {
            return await new ReportBE().GetReportPreview(onlineReport, onPreviewProgressUpdate);
        }

        /// <summary>
        /// Both the stored report list and the mode go to ReportBE with the online report; IsWeb
        /// defaults to false.
        /// </summary>
        public async Task<string> DownloadOnlineReport(OnlineReportVO onlineReport, IList<ReportVO> reportList, string mode, Action<double> onDownloadProgressUpdate, bool IsWeb = false)
        {
            return await new ReportBE().DownloadOnlineReport(onlineReport, reportList, mode, onDownloadProgressUpdate,IsWeb);
        }

        /// <summary>
        /// Synchronous, and data is dynamic, so its members are resolved at run time inside
        /// ReportingBE.
        /// </summary>
        public ReminderVO GanarateReporting(ReportVO report, dynamic data, string mode)
        {
            return new ReportingBE().GanarateReporting(report, data, mode);
        }

     }
}
