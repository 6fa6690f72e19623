/*
 * Shows employee end-of-service records in a grid and lets the user open, add, delete or reload
 * them from a toolbar. Records load at initialization for a default date window, through the same
 * `_fdm` search that Refresh and delete reuse. The toolbar filters are tied to the grid only after
 * the first render, and the grid's focused row picks the record for edit or delete. Errors while
 * loading or handling actions go to `ShowException` instead of propagating.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Data.VO.Online;
using WebCommon.Base;
using WebCommon.Services.Page;
using DevExpress.Blazor;
using WebControls.Controls.Grid;
using Data;
using Data.CommonMethods;
using Data.VO.HR.HRCommon;
using Data.VO.Commons;
using FDM.HR.HRCommon;
using Data.Localization;
using static Data.VO.Online.WebMenuVO;
using WebCommon.Extinctions;
using WebControls.Controls.ToolStrip;
using static FDM.HR.HRCommon.EmployeeServiceEndFDM;
using WebControls.Services;
using WebCommon.Controls;

namespace WebHR.Components.Pages.Common;

[PageInfo(PageRoutes.EndOfService)]
[Route("/HR/Vacation/EndOfService")]
public partial class PageEndOfServiceList : PageBase
{
    /// <summary>
    /// Assigned by rendering, so it is still null during `OnInitializedAsync`; anything that needs
    /// it must run after the first render.
    /// </summary>
    private DxGrid Grid;
    private IList<EmployeeServiceEndVO> EmployeeServiceEndList = new List<EmployeeServiceEndVO>();
    Search Search = new Search();
    private EmployeeServiceEndFDM _fdm = new EmployeeServiceEndFDM();

    public PageEndOfServiceList():base()
    {
        FormID = "frmEmployeeServiceEndList";
    }

    protected async override Task OnInitializedAsync()
    {
        try 
        {
            await InitializeSearch();
            // The search dates must be set before this call, because `dgSearch` passes `Search` as
            // the filter.
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender) 
        {
            // Runs only on the first render, when `Grid` has first been bound, so the filters are
            // attached once.
            ToolStripFilters.SetDataView(this, Grid);
        }
    }

    private async Task InitializeSearch()
    {
        // The window starts one month back at the current time and ends at the end of today
        // shifted six months ahead.
        Search.FromDate = DateTime.Now.AddMonths(-1);
		Search.ToDate = DateTime.Now.ToEndOfDay().AddMonths(6);
    }

    private async Task dgSearch()
    {
        try
        {
            this.EmployeeServiceEndList = await _fdm.GetEmployeeServiceEndListBy(Search);
            // The list is replaced after an await, so the grid is told to redraw.
            this.StateHasChanged();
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
                    NavigateToNew(PageRoutes.EndOfService);
                    break;
                case ToolStrip.ToolStripButtonType.Select:
                    await EditSelected();
                    break;
                case ToolStrip.ToolStripButtonType.Delete:
                    await DeleteSelected();
                    break;
                case ToolStrip.ToolStripButtonType.Refresh:
                    await dgSearch();
                    break;
                case ToolStrip.ToolStripButtonType.FilterSettingChanged:
                    // Hands the currently loaded list back to the toolbar as the data its filter
                    // works on.
                    e.DataSource = EmployeeServiceEndList;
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
        // A negative index means no row is focused, so nothing happens.
        if (Grid.GetFocusedRowIndex() < 0) return;

        EmployeeServiceEndVO Model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as EmployeeServiceEndVO;
        if (Model == null) return;

        NavigateTo(PageRoutes.EndOfService, Model.Id);
    }

    private async Task DeleteSelected()
    {
        if (Grid.GetFocusedRowIndex() < 0) return;

		EmployeeServiceEndVO Model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as EmployeeServiceEndVO;
		if (Model == null) return;

        try
        {
            string msg = await _fdm.Delete(Model);
            ShowMessage(msg);
            // Reloads so the deleted record leaves the grid; this is skipped if `Delete` throws.
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        // Double-clicking a row takes the same path as the Select button, which opens the focused
        // record.
        await ToolStripFilters[ToolStrip.ToolStripButtonType.Select]?.PerformClick();
    }

    private void Grid_CustomizeCellDisplayText(GridCustomizeCellDisplayTextEventArgs e)
    {
    }
}
