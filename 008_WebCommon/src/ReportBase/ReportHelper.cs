/*
 * Builds DevExpress XtraReport objects from stored layouts or from scratch, binds them to caller
 * data, and prints or shows them. Every layout load first registers assemblies with the DevExpress
 * deserialization settings, reads the layout from a byte array, a file or a stream, and only then
 * calls PrepareDataSource. PrepareDataSource stamps the current user's company onto entity lists
 * or wraps a single entity in a list. PrintDefaultReport runs LoadReport for each default report
 * and sends it to a named printer or a popup viewer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using Data.CommonMethods;
using Data.VO.Commons;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;

namespace WebCommon.ReportBase
{
    public class ReportHelper
    {
        /// <summary>The server's printers; none where there is no Windows print spooler, which the
        /// printer list of System.Drawing reads.</summary>
        public static IList<string> InstalledPrinters() =>
            OperatingSystem.IsWindows() ? System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList() : [];

        /// <summary>
        /// Called before each layout read and before a blank report is made, so types from these
        /// assemblies, such as the entity base and DataTable, can be deserialized from report
        /// layouts.
        /// </summary>
        private static void RegisterTrustedAssemblies()
        {
            DeserializationSettings.RegisterTrustedAssembly("Data, Version=x.x.x.x, Culture=neutral, PublicKeyToken=xxxxxxxxxxxxxxxx");
            DeserializationSettings.RegisterTrustedAssembly(typeof(EntityBase).Assembly);
            DeserializationSettings.RegisterTrustedAssembly("System.Data.Common, Version=x.x.x.x, Culture=neutral, PublicKeyToken=xxxxxxxxxxxxxxxx");
            DeserializationSettings.RegisterTrustedAssembly(typeof(System.Data.DataTable).Assembly);

        }
        public static XtraReport LoadDesignerReport(ReportVO reportVO, dynamic dataSource)
        {
            // A saved report (non-empty Id) or one with a stored file is loaded. A blank report is
            // made only when Id is Guid.Empty and ReportFile is null, as for a new record that has
            // no layout yet.
            XtraReport report = !reportVO.Id.Equals(Guid.Empty) || reportVO.ReportFile != null
                    ? LoadReport(reportVO, dataSource)
                    : createNewReport(dataSource);
            report.DataSource = dataSource;
            return report;
        }

        private static XtraReport createNewReport(dynamic dataSource)
        {
            RegisterTrustedAssemblies();
            var xtraReport = new XtraReport();
            PrepareDataSource(xtraReport, dataSource);

            return xtraReport;
        }

        public static XtraReport LoadReport(ReportVO reportVO, dynamic dataSource)
        {
            XtraReport xtraReport;
            // The stored bytes are used only when SaveReportServer is set; otherwise the path is
            // read even if ReportFile holds data.
            if (reportVO.SaveReportServer && reportVO.ReportFile != null)
            {
                xtraReport = LoadReportFromByteArray(reportVO.ReportFile);
            }
            else
            {
                xtraReport = LoadReportFromPath(reportVO.ReportPath);
            }

            PrepareDataSource(xtraReport, dataSource);
            return xtraReport;

        }

        private static XtraReport LoadReportFromByteArray(byte[] reportFile)
        {
            RegisterTrustedAssemblies();
            using var stream = new MemoryStream(reportFile);
            var report = new XtraReport();
            report.LoadLayout(stream);
            return report;
        }

        private static XtraReport LoadReportFromPath(string reportPath)
        {
            // Checked before anything is registered or created, so a missing file fails at once
            // with FileNotFoundException.
            if (!File.Exists(reportPath))
            {
                throw new FileNotFoundException("The report file was not found. The report is not saved on the server.");
            }
            RegisterTrustedAssemblies();
            var report = new XtraReport();
            using (var stream = File.OpenRead(reportPath))
            {
                report.LoadLayoutFromXml(stream, false);
            }
            return report;
        }

        public static XtraReport LoadReportFromStream(Stream reportStream, dynamic dataSource)
        {
            RegisterTrustedAssemblies();
            var xtraReport = new XtraReport();
            // The data source is attached after the layout is read, as in LoadReport, so the
            // layout's own properties do not replace it.
            xtraReport.LoadLayoutFromXml(reportStream, false);
            PrepareDataSource(xtraReport, dataSource);

            return xtraReport;

        }

        public static void PrintDefaultReport(IList<ReportVO> reportList, dynamic DataSource, PopupReportViewer reportViewer)
        {
            // Only reports flagged IsDefault are handled; an empty result prints nothing.
            reportList = reportList.Where(x => x.IsDefault).ToList();
            foreach (ReportVO reportVO in reportList)
            {
                XtraReport report = ReportHelper.LoadReport(reportVO, DataSource);
                if (reportVO.CopiesNumber > 1)
                {
                    // Copies are set on the print document as printing starts; for one copy or
                    // fewer the printer's default is left.
                    report.PrintingSystem.StartPrint += (s, e) =>
                        {
                            e.PrintDocument.PrinterSettings.Copies = reportVO.CopiesNumber;
                        };
                }

                // With a printer name the report goes straight to that printer; without one the
                // user sees it in the popup viewer instead.
                if (!string.IsNullOrEmpty(reportVO.PrinterName))
                {
                    report.PrinterName = reportVO.PrinterName;
                    report.Print("");
                }
                else
                {
                    reportViewer.ShowPopUp(reportVO, DataSource);
                }
            }
        }

        public static void PrepareDataSource(XtraReport xtraReport, dynamic dataSource)
        {
            // List items are changed in place, so the caller's entities keep the current user's
            // company after the report is built.
            if (dataSource is System.Collections.IList list)
            {
                foreach (var item in list)
                {
                    if (item is EntityBase entityBase)
                    {
                        entityBase.Company = UserSessionManager.CurrentUser.Company;
                    }
                }
                xtraReport.DataSource = list;
            }
            else if (dataSource is AppBaseEntity x)
            {
                // A single entity is wrapped in a one-item list so the report binds to it as one
                // row.
                xtraReport.DataSource = new List<object>() { x };
            }
            else
            {
                // Anything else, including null, is assigned unchanged.
                xtraReport.DataSource = dataSource;
            }

        }


    }
}
