/*
 * Blazor component logic that loads, for the signed-in user's employee record, this week's total
 * hours and the 20 latest time sheet log rows, and stores them in public properties. LoadData runs
 * the two loaders in order and passes any exception to the host page's ShowException. Both loaders
 * return early, leaving their previous values, when the user has no employee. PageBase must be set
 * before LoadData is called.
 */
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using FDM.HR.Attendance;
using Data.VO.HR.Attendance;
using Data.VO.Online;
using WebCommon.Base;
using static Data.VO.Online.WebMenuVO;

namespace WebCommon.Components.Pages.DashboardWidgets;

public partial class EmployeeDashboard : ComponentBase
{
    #region Parameters

    [Parameter]
    public PageBase PageBase { get; set; }

    #endregion

    #region Properties

    public double EmployeeHoursWorked { get; set; }
    public IList<TimeSheetRow> TimeSheetEntries { get; set; } = new List<TimeSheetRow>();

    #endregion

    #region Methods

    public async Task LoadData()
    {
        try
        {
            await LoadTimeTracking();
            await LoadTimeSheetEntries();
        }
        catch (Exception ex)
        {
            PageBase.ShowException(ex, "Error");
        }
    }

    private async Task LoadTimeTracking()
    {
        var currentEmployee = PageBase.CurrentOnlineUser?.Employee;
        if (currentEmployee is null) return;

        // Current week (Monday to Sunday)
        var today = DateTime.Now.Date;
        // DayOfWeek counts Sunday as 0, so adding 6 and taking mod 7 makes Monday 0. Sunday gives
        // (0+6)%7 = 6, which steps back to the previous Monday.
        var daysSinceMonday = ((int)DateTime.Now.DayOfWeek + 6) % 7;
        var weekStart = today.AddDays(-daysSinceMonday);

        var fdm = new TimeSheetEmployeeFDM();
        var weeklyEntries = await fdm.GetTimeSheetEmployeeList(new TimeSheetEmployeeFDM.Search
        {
            EmployeeIds = new List<Guid> { currentEmployee.Id },
            From = weekStart,
            To = DateTime.Now
        });

        // Summing TimeSpan values and then reading TotalHours keeps fractions, so 7h30m plus 1h
        // gives 8.5.
        var totalHours = TimeSpan.Zero;
        foreach (var entry in weeklyEntries)
        {
            totalHours += entry.Hours;
        }

        EmployeeHoursWorked = totalHours.TotalHours;
    }

    private async Task LoadTimeSheetEntries()
    {
        var currentEmployee = PageBase.CurrentOnlineUser?.Employee;
        if (currentEmployee is null) return;

        var fdm = new TimeSheetEmployeeFDM();
        // Uses a rolling seven-day window, not the Monday-based week used for the total.
        var entries = await fdm.GetTimeSheetEmployeeLogList(new TimeSheetEmployeeFDM.Search
        {
            EmployeeIds = new List<Guid> { currentEmployee.Id },
            From = DateTime.Now.AddDays(-7),
            To = DateTime.Now
        });

        // Null LogIn values sort lowest, so they fall to the end and may be cut by Take(20). Such
        // rows show the current time as their Date.
        TimeSheetEntries = entries
            .OrderByDescending(l => l.LogIn)
            .Take(20)
            .Select(l => new TimeSheetRow
            {
                Date = l.LogIn ?? DateTime.Now,
                StartTime = l.LogIn,
                EndTime = l.LogOut,
                Hours = l.HoursTotal,
                Note = l.Note
            })
            .ToList();
    }

    private void NavigateTo(PageRoutes pageRoute)
    {
        PageBase.NavigateTo(pageRoute);
    }

    #endregion

    #region Row DTO

    public class TimeSheetRow
    {
        public DateTime Date { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string Hours { get; set; } = string.Empty;
        public string Note { get; set; } = string.Empty;
    }

    #endregion
}
