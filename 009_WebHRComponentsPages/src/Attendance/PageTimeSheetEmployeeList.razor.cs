/*
 * Lists employee time-sheet records for a date range and an optional single employee, and runs
 * new, edit, delete, search and view actions from a toolbar. On startup the search is set to the
 * first of the current month through the end of today, and the list is loaded through the FDM
 * object. Each search replaces the whole list and triggers a rerender. The grid is handed to the
 * toolbar filters after the first render, and edit and delete act on the grid's focused row.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Attendance;
using Data.VO.Online;
using static Data.VO.Online.WebMenuVO;
using DevExpress.Blazor;
using DevExpress.Data;
using FDM;
using FDM.HR.Attendance;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using WebControls.Services;

namespace WebHR.Components.Pages.Attendance
{

    [PageInfo(PageRoutes.TimeSheetEmployee)]
    [Route("/HR/TimeSheet/TimeSheetEmployee")]
    public partial class PageTimeSheetEmployeeList : PageBase
    {
        /// <summary>
        /// Read only after the first render, when it is passed to the toolbar filters and queried
        /// for the focused row.
        /// </summary>
        private DxGrid Grid;

        private IList<TimeSheetEmployeeVO> TimeSheetEmployeeList = new List<TimeSheetEmployeeVO>();

        TimeSheetEmployeeFDM.Search Search = new TimeSheetEmployeeFDM.Search();

        TimeSheetEmployeeFDM _fdm = new TimeSheetEmployeeFDM();

        public PageTimeSheetEmployeeList()
        {
            this.FormID = "frmTimeSheetEmployeeList";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                InitializeSearch();
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        private void InitializeSearch()
        {
            // For example, on the 15th of a month at 10:00, From becomes the 1st at 00:00 and To
            // becomes the end of the 15th.
            Search.From = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            Search.To = DateTime.Now.ToEndOfDay();
        }

        private async Task dgSearch()
        {
            try
            {
                // The id list is rebuilt on every search, so an employee cleared from the filter
                // no longer narrows the results.
                Search.EmployeeIds.Clear();
                if (Search.Employee != null)
                {
                    Search.EmployeeIds.Add(Search.Employee.Id);
                }

                TimeSheetEmployeeList = await _fdm.GetTimeSheetEmployeeList(Search).ShowLoading(JS);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(PageRoutes.TimeSheetEmployee);
                        break;
                    case ToolStrip.ToolStripButtonType.Edit:
                        await EditSelected();
                        break;
                    case ToolStrip.ToolStripButtonType.Delete:
                        await DeleteSelected();
                        break;
                    case ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;
                    case ToolStrip.ToolStripButtonType.View:
                        // View passes the loaded list back through the event args instead of
                        // querying again.
                        e.DataSource = TimeSheetEmployeeList;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task EditSelected()
        {
            // A negative index means no row is focused, so there is nothing to edit.
            if (Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            var item = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as TimeSheetEmployeeVO;

            if (item == null)
            {
                return;
            }

            // Rows with an empty id are not opened.
            if (item.Id != Guid.Empty)
            {
                NavigateTo(PageRoutes.TimeSheetEmployee, item.Id);
            }
        }

        private async Task DeleteSelected()
        {
            if (Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            var item = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as TimeSheetEmployeeVO;

            if (item == null)
            {
                return;
            }

            string message;
            message = await _fdm.Delete(item);
            ShowMessage(message, "Confirmation");
            // The list is reloaded after the delete message, so the grid reflects whatever the
            // delete did.
            await dgSearch();
        }

        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // The double-click is routed through the Edit toolbar button, so it takes the same
            // path as a toolbar click.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }

        private void Grid_CustomizeCellDisplayText(GridCustomizeCellDisplayTextEventArgs e)
        {
        }

        private string FormatTimeSpan(TimeSpan? timeSpan)
        {
            if (!timeSpan.HasValue)
                return string.Empty;

            // Hours come from the truncated TotalHours, so days roll into hours, and both parts
            // drop their sign. For example, 1 day 2 h 5 min gives "26:05", and minus 1.5 hours
            // gives "01:30".
            return $"{Math.Abs((int)timeSpan.Value.TotalHours):00}:{Math.Abs(timeSpan.Value.Minutes):00}";
        }
    }
}
