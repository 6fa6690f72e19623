// PageAttendanceEmployeeReport.razor.cs (TimeSheetEmployeeLogList)
using Data.CommonMethods;
using Data.Localization;
using DevExpress.Blazor.PivotTable;
using FDM.HR.Attendance;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

namespace WebHR.Components.Pages.Attendance.Reports
{
    [PageInfo(Data.VO.Online.WebMenuVO.PageRoutes.AttendanceEmployeeReport)]
    public partial class PageAttendanceEmployeeReport : PageBase
    {
        /// <summary>
        /// Holds the rows loaded by dgSearch and is handed to export; it starts empty so the page
        /// can render before the first search completes.
        /// </summary>
        private IList<Data.VO.HR.Attendance.TimeSheetEmployeeLogVO> TimeSheetEmployeeLogList { get; set; } = [];

        TimeSheetEmployeeFDM _fdm = new();
        /// <summary>
        /// Search criteria shared by InitializeSearch, dgSearch and the toolbar, so a toolbar
        /// search reuses whatever dates and employee are currently set.
        /// </summary>
        TimeSheetEmployeeFDM.Search Search = new();
        DxPivotTable Pivot;
        bool MainSearchCardVisible;

        public PageAttendanceEmployeeReport()
        {
            FormID = "frmAttendanceEmployeeReport";
        }

        #region OnInit
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Dates must be set before the first search runs, or the query would use the unset
                // defaults of Search.
                await InitializeSearch();
                await dgSearch();

                StateHasChanged();
            }
            catch (Exception ex) { ShowException(ex, "Error"); }
        }
        private async Task InitializeSearch()
        {
            // On 15 March this gives From as 15 February at midnight and To as the end of 15
            // March.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Filters are bound to the pivot only once, on the first render, after Pivot has been
            // used in rendering.
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Pivot);
            }
        }
        #endregion OnInit

        #region Search
        async Task dgSearch()
        {
            try
            {
                // EmployeeIds is rebuilt on every search from the single Employee selection, so an
                // earlier choice never lingers; with no employee selected, the list stays empty.
                Search.EmployeeIds.Clear();
                if (Search.Employee != null) Search.EmployeeIds.Add(Search.Employee.Id);

                TimeSheetEmployeeLogList = await _fdm.GetTimeSheetEmployeeLogList(Search).ShowLoading(JS);
                StateHasChanged();
            }
            catch (Exception ex) { ShowException(ex, "Error"); }
        }

        #endregion Search

        protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            switch (e.ButtonType)
            {
                case ToolStrip.ToolStripButtonType.OpenSearchCard:  //OpenSearchCard
                    await dgSearch();
                    break;
                case ToolStrip.ToolStripButtonType.Export:
                    // Export reuses the rows already loaded rather than querying again.
                    e.DataSource = TimeSheetEmployeeLogList;
                    break;
                default:
                    break;
            }
        }
    }
}
