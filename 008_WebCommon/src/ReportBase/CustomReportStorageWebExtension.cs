using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using Microsoft.AspNetCore.Http;

namespace WebCommon.ReportBase;

public class CustomReportStorageWebExtension : ReportStorageWebExtension
{
    /// <summary>
    /// These static fields are shared by every instance and request, so no report is served from
    /// them: each report's layout and data source are kept under its URL in ReportDesignData.
    /// </summary>
    public static byte[]? layout;
    public static object? DataSource;

    /// <summary>
    /// This is a plain Dictionary and is not synchronized, while the instance layouts use a
    /// ConcurrentDictionary.
    /// </summary>
    public static Dictionary<string, ReportDesignData> ReportDesignData = new();

    private readonly ConcurrentDictionary<string, byte[]> reportLayouts = new();


    public CustomReportStorageWebExtension()
    {
    }

    /// <summary>
    ///     Serializes the report and saves the report’s layout to a byte array, and adds this array to the concurrent
    ///     dictionary.
    /// </summary>
    /// <param name="reportName">The report's name.</param>
    /// <param name="report">The report to serialize.</param>
    void RegisterReport(string reportName, XtraReport report)
    {
        using var ms = new MemoryStream();
        report.SaveLayoutToXml(ms);
        // TryAdd keeps the first layout registered under a name; later registrations under the
        // same name are ignored.
        reportLayouts.TryAdd(reportName, ms.ToArray());
    }

    /// <summary>
    ///     Determines whether the report can be stored.
    /// </summary>
    /// <param name="url">The report's URL.</param>
    public override bool CanSetData(string url)
    {
        return true;
    }

    /// <summary>
    ///     Checks whether the URL corresponds to a report layout held in the design data.
    /// </summary>
    /// <param name="url">The report's URL.</param>
    public override bool IsValidUrl(string url)
    {
        // Only URLs stored through SetLayout count as valid; URLs that exist only in reportLayouts
        // do not.
        return ReportDesignData.ContainsKey(url);
    }

    /// <summary>
    ///     Returns the stored layout for the URL, or the layout of an empty report when none is stored.
    /// </summary>
    /// <param name="url">The report's URL.</param>
    public override byte[] GetData(string url)
    {
        // The base result is not used; the lookup below decides what is returned.
        var url2 = base.GetData(url);
        if (ReportDesignData.TryGetValue(url, out var reportDesignData))
        {
            return reportDesignData.Layout;
        }

        // An unknown URL yields the serialized layout of an empty report instead of an error.
        var report = new XtraReport();

        using var ms = new MemoryStream();
        report.SaveLayoutToXml(ms);
        return ms.ToArray();
    }

    /// <summary>
    ///     Returns the stored layout for the URL, as GetData does.
    /// </summary>
    /// <param name="url">The report's URL.</param>
    public override async Task<byte[]> GetDataAsync(string url)
    {
        // The lookup is the same as the synchronous GetData for this URL.
        return await Task.FromResult(GetData(url));
    }

    /// <summary>
    ///     Assigns the data source kept for the report's URL to the loaded report.
    /// </summary>
    /// <param name="url">The report's URL.</param>
    /// <param name="report">The loaded report.</param>
    public override async Task AfterGetDataAsync(string url, XtraReport report)
    {
        if (ReportDesignData.TryGetValue(url, out var reportDesignData))
            report.DataSource = reportDesignData.DataSource;
    }

    /// <summary>
    ///     Provides access to existing reports. It is used by the following report designer functionality: a report list in
    ///     the “Open Report” dialog and end-users’ report designer sessions where if the application restarts ReportStorageWebExtension should provide a list with report URLs.
    /// </summary>
    public override Dictionary<string, string> GetUrls()
    {
        return reportLayouts.Keys.ToDictionary(x => x, x => x);
    }

    /// <summary>
    ///     Serializes the report layout and stores it under the specified URL.
    /// </summary>
    /// <param name="report">The report to store.</param>
    /// <param name="url">The report's URL.</param>
    public override void SetData(XtraReport report, string url)
    {
        using var ms = new MemoryStream();
        report.SaveLayoutToXml(ms);
        // Each save is written both to the static design data and to the instance dictionary that
        // GetUrls lists.
        SetLayout(url, ms.ToArray());
        reportLayouts.AddOrUpdate(url, ms.ToArray(), (key, oldValue) => ms.ToArray());
    }

    /// <summary>
    ///     Stores a new report under the default URL and returns that URL.
    /// </summary>
    /// <param name="report">The report to store.</param>
    /// <param name="defaultUrl">The URL to store the report under.</param>
    public override string SetNewData(XtraReport report, string defaultUrl)
    {
        SetData(report, defaultUrl);
        return defaultUrl;
    }

    /// <summary>
    /// Returns true when a new entry is created and false when an existing entry's layout is
    /// replaced.
    /// </summary>
    public static bool SetLayout(string url, byte[] layout)
    {
        if (string.IsNullOrEmpty(url))
        {
            throw new ArgumentNullException(nameof(url));
        }

        if (ReportDesignData.TryGetValue(url, out var reportDesignData))
        {
            reportDesignData.Layout = layout;
            return false;
        }

        ReportDesignData.Add(url, new ReportDesignData
        {
            Layout = layout
        });
        return true;
    }

    public static byte[] GetLayout(string url)
    {
        if (ReportDesignData.TryGetValue(url, out var reportDesignData))
        {
            return reportDesignData.Layout;
        }

        throw new KeyNotFoundException("Report layout with URL '" + url + "' was not found in ReportDesignData.");
    }

    /// <summary>
    /// Removing an unknown URL throws instead of being ignored.
    /// </summary>
    public static void RemoveLayout(string url)
    {
        if (ReportDesignData.TryGetValue(url, out var reportDesignData))
        {
            ReportDesignData.Remove(url);
            return;
        }

        throw new KeyNotFoundException("Report layout with URL '" + url + "' was not found in ReportDesignData.");
    }
}
