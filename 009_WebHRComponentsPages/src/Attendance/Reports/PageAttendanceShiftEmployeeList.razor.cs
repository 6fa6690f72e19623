/*
 * Shows a grid of employees' attendance shifts for a date range and opens the focused record for
 * editing. Initialization sets the filters by user kind, then runs a search right away. The
 * toolbar's Search button and a shift change run the same search, which replaces the list and
 * recomputes the widest shift count used for columns. The toolbar is bound to the grid after the
 * first render, and the formatting helpers turn times and durations into cell text.
 */
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using DevExpress.Blazor;
using FDM.HR.Attendance;
using Microsoft.AspNetCore.Components;
using System.Linq;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;

namespace WebHR.Components.Pages.Attendance.Reports
{
    [PageInfo(PageRoutes.AttendanceShiftEmployee)]
    [Route("/HR/TimeSheet/AttendanceShiftEmployee")]
    public partial class PageAttendanceShiftEmployeeList : PageBase
    {
        #region Properties

        /// <summary>
        /// Assigned from the page's markup; it is first used after the first render, when component
        /// references exist.
        /// </summary>
        DevExpress.Blazor.DxGrid Grid;

        /// <summary>
        /// Set to true only for management users and stays false for employee users.
        /// </summary>
        bool EnableComponents = false;
        bool Use24HourFormat = false;

        /// <summary>
        /// Set only for employee users; when it is not null, every search is limited to this one
        /// employee.
        /// </summary>
        EmployeeVO? Employee { get; set; }

        IList<AttendanceShiftEmployeeVO> AttendanceShiftEmployeeList = new List<AttendanceShiftEmployeeVO>();
        AttendanceEmployeeFDM.Search Search = new AttendanceEmployeeFDM.Search();

        AttendanceEmployeeFDM _fdm = new AttendanceEmployeeFDM();

        // For dynamic column generation
        private int MaxShiftCount = 0;

        #endregion

        #region Initialization

        public PageAttendanceShiftEmployeeList()
        {
            FormID = "frmAttendanceShiftEmployee";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // InitializeFilters must run before dgSearch because it sets Employee and the date
                // range that the search reads; if it throws for an unauthorized user kind, the
                // catch shows the error and no search runs.
                InitializeFilters();
                await dgSearch();
            }
            catch (Exception e)
            {
                ShowException(e, "Error");
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Done only on the first render because Grid is not assigned before then.
                ToolStripFilters.SetDataView(this, Grid);
                ToolStripFilters[ToolStrip.ToolStripButtonType.Save].SetVisible(false);
            }
        }

        void InitializeFilters()
        {
            // Management users get the filter components enabled and no employee restriction,
            // employee users are tied to their own record, and any other kind throws.
            switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
            {
                case OnlineUserVO.OnlineUserKind.Management:
                    EnableComponents = true;
                    break;

                case OnlineUserVO.OnlineUserKind.Employee:
                    Employee = OnlineUserSessionManager.CurrentOnlineUser.Employee;
                    break;

                default:
                    throw new UnauthorizedAccessException($"User kind '{OnlineUserSessionManager.CurrentOnlineUser.UserKind}' is not authorized to access this page.");
            }

            // The default range runs from midnight one month before today through the end of
            // today, as computed by ToEndOfDay.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();
            Search.ShowAbsentDays = CommonVO.ToggleOption.Yes;
        }

        #endregion

        #region Grid Methods

        async Task dgSearch()
        {
            try
            {
                // Handle employee filter
                if (Employee == null)
                {
                    // The ids are cleared on every search so that ids from an earlier search never
                    // carry over.
                    Search.EmployeeIds.Clear();
                }
                else
                {
                    Search.EmployeeIds.Clear();
                    Search.EmployeeIds.Add(Employee.Id);
                }

                // The list is replaced, then MaxShiftCount becomes the largest ShiftList count,
                // with a null list counted as 0: rows with 2, null and 3 shifts give 3. The Count
                // check is needed because Max throws on an empty sequence.
                AttendanceShiftEmployeeList = await _fdm.GetAttendanceShiftEmployeeBy(Search)
                    .ShowLoading(JS);

                // Calculate max shift count for dynamic column generation
                MaxShiftCount = AttendanceShiftEmployeeList.Count > 0
                    ? AttendanceShiftEmployeeList.Max(x => x.ShiftList?.Count ?? 0)
                    : 0;

                // Re-renders so that the grid and the shift columns reflect the new list and
                // count.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(PageRoutes.AttendanceShiftEmployee);
                        break;

                    case ToolStrip.ToolStripButtonType.Edit:
                        await Edit();
                        break;

                    case ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.Print:
                        // For Print, the current list goes back to the toolbar through the event
                        // args as the data to print.
                        e.DataSource = AttendanceShiftEmployeeList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        async Task Edit()
        {
            // A negative index means no row is focused, so there is nothing to open.
            if (Grid.GetFocusedRowIndex() < 0)
                return;

            var d = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as AttendanceShiftEmployeeVO;
            if (d == null)
                return;

            NavigateTo(PageRoutes.AttendanceShiftEmployee, d.Id);
        }

        async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // A double-click goes through the toolbar's Edit button, so it takes the same path as
            // clicking Edit.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }

        void Grid_CustomizeCellDisplayText(GridCustomizeCellDisplayTextEventArgs e)
        {
        }

        void Grid_CustomizeElement(GridCustomizeElementEventArgs e)
        {
            // Check if this is a data row
            if (e.ElementType == GridElementType.DataRow)
            {
                // Rows whose ShiftList is null or empty get both a CSS class and an inline pink
                // background.
                var item = e.Grid.GetDataItem(e.VisibleIndex) as AttendanceShiftEmployeeVO;
                if (item != null)
                {
                    // Check if ShiftList is empty or null
                    if (item.ShiftList == null || item.ShiftList.Count == 0)
                    {
                        e.CssClass = "attendance-absent-row";
                        e.Style = "background-color: #FFB6C1;"; // Light pink
                    }
                }
            }
        }

        #endregion

        #region Event Handlers

        async Task OnShiftChanged()
        {
            // Only a selected shift triggers a new search; clearing the shift leaves the current
            // list in place.
            if (Search.shift != null)
            {
                await dgSearch();
            }
        }

        #endregion

        #region TimeSpan Formatting Methods for Grid

        string FormatTimeSpan(TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
                return string.Empty;

            // TotalHours keeps durations longer than a day from wrapping, and the sign is dropped:
            // 1 day 2:05 gives "26:05", and -1:30 gives "01:30".
            var totalHours = (int)timeSpan.Value.TotalHours;
            var minutes = Math.Abs(timeSpan.Value.Minutes);
            return $"{Math.Abs(totalHours):00}:{minutes:00}";
        }

        string FormatLostHours(TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
                return string.Empty;

            var totalHours = timeSpan.Value.TotalMinutes;
            // The sign is inverted for display: a positive value gets a "-" prefix, and zero or a
            // negative value gets none. The hh:mm format shows neither days nor sign, so 2:15
            // gives "-02:15" and -0:45 gives "00:45".
            var isNegative = totalHours <= 0;
            var formatted = timeSpan.Value.ToString(@"hh\:mm");
            return isNegative ? formatted : "-" + formatted;
        }

        string FormatDateTime(DateTime? dateTime, bool use24HourFormat = false)
        {
            if (!dateTime.HasValue)
                return string.Empty;

            if (use24HourFormat)
            {
                // The 12-hour branch's "tt" designator comes from the current culture.
                return dateTime.Value.ToString("HH:mm");
            }
            else
            {
                return dateTime.Value.ToString("hh:mm tt");
            }
        }


        // هذه الدالة مخصصة لعرض وقت اليوم (قادم من قاعدة البيانات كـ TimeSpan) وتحويله إلى نص مناسب
        string FormatTimeOfDay(TimeSpan? timeSpan, bool use24HourFormat = false)
        {
            if (!timeSpan.HasValue)
                return string.Empty;

            if (use24HourFormat)
            {
                // Format as HH:mm (e.g., "08:00", "09:45")
                return $"{Math.Abs((int)timeSpan.Value.TotalHours):00}:{Math.Abs(timeSpan.Value.Minutes):00}";
            }
            else
            {
                // Format as hh:mm tt (e.g., "08:00 AM", "09:45 PM")
                var hours = Math.Abs((int)timeSpan.Value.TotalHours);
                var minutes = Math.Abs(timeSpan.Value.Minutes);
                // Hour 0 and hour 12 both show as 12: 13:05 gives "01:05 PM", 0:30 gives "12:30
                // AM", and 12:00 gives "12:00 PM".
                var hour12 = hours % 12 == 0 ? 12 : hours % 12;
                var period = hours >= 12 ? "PM" : "AM";
                return $"{hour12:00}:{minutes:00} {period}";
            }
        }

        #endregion
    }
}
