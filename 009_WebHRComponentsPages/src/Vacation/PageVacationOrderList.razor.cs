/*
 * Lists vacation orders in a grid and handles its toolbar actions. On start it sets a default date
 * window, loads the users offered in the search filter and runs the first search. Toolbar clicks
 * and row double-clicks lead to new, edit, delete, search or export. The shared Search object
 * carries the filter into each query, and VacationOrderList holds the rows for both the grid and
 * export.
 */
using DevExpress.Blazor;
using FDM;
using FDM.HR.Vacation;
using Data;
using Data.Localization;
using Data.CommonMethods;
using Data.VO.Commons;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using Data.VO.Online;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using Microsoft.AspNetCore.Components;
using static Data.VO.HR.Vacation.VacationOrderVO;
using static Data.VO.Online.WebMenuVO;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using WebControls.Services;
using static WebControls.Controls.ToolStrip.WebToolStripFilters;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebHR.Components.Pages.Vacation;

[PageInfo(PageRoutes.VacationOrder)]
public partial class PageVacationOrderList
{
    public PageVacationOrderList()
    {
        FormID = "frmVacationOrderList";
    }
    private DevExpress.Blazor.DxGrid Grid = default!;
    private IList<Data.UserVO> UserList = default!;
    private IList<VacationOrderVO> VacationOrderList = [];
    private VacationOrderFDM.Search Search = new();

    private VacationOrderFDM _fdm = new();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Filters are set first because the search that follows reads the date window and type
            // from Search.
            await InitializeFilters();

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
            // Only on the first render, because the Grid reference is filled in by rendering and
            // stays default before that.
            ToolStripFilters.SetDataView(this, Grid);
        }
    }

    private async Task InitializeFilters()
    {
        // The window runs from one month before the current moment to the end of today moved six
        // months ahead.
        Search.From = DateTime.Now.AddMonths(-1);
        Search.To = DateTime.Now
            .ToEndOfDay()
            .AddMonths(6);
        Search.DateTypes = VacationDateTypes.OrderDate;

        UserList = await _fdm.GetAllUsersForSearch();
    }

    private async Task dgSearch()
    {
        try
        {
            // EmployeeIds is rebuilt from the single Employee choice on every search, so clearing
            // it keeps ids from earlier searches out; with no employee chosen the list stays
            // empty.
            Search.EmployeeIds.Clear();

            if (Search.Employee != null)
            {
                Search.EmployeeIds.Add(Search.Employee.Id);
            }

            VacationOrderList = await _fdm
                .GetVacationOrderListBy(Search)
                .ShowLoading(JS);

            // The first refresh renders the new rows and the short delay lets that finish, so
            // AutoFitColumnWidths measures the loaded data; the second refresh shows the new
            // widths.
            StateHasChanged();
            await Task.Delay(50);

            Grid?.AutoFitColumnWidths();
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
                case ToolStripButtonType.New:
                    NavigateToNew(PageRoutes.VacationOrder);
                    break;
                case ToolStripButtonType.Edit:
                    await EditSelected();
                    break;
                case ToolStripButtonType.Delete:
                    await DeleteSelected();
                    break;
                case ToolStripButtonType.Search:
                    await dgSearch();
                    break;
                case ToolStripButtonType.Export:
                    // Export runs no new query: it uses the rows from the last search.
                    e.DataSource = VacationOrderList;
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
        // A negative focused index means no row is focused, so nothing happens.
        if (Grid.GetFocusedRowIndex() < 0)
        {
            return;
        }

        if (Grid.GetDataItem(
            Grid.GetFocusedRowIndex()) is not VacationOrderVO vo)
        {
            return;
        }

        if (vo.VacationType == VacationTypes.Order)
        {
            NavigateTo(PageRoutes.VacationOrder, vo.Id);
        }
        else
        {
            NavigateTo(PageRoutes.VacationOrder, vo.Id);
        }
    }

    private async Task DeleteSelected()
    {
        if (Grid.GetFocusedRowIndex() < 0)
        {
            return;
        }

        if (Grid.GetDataItem(
            Grid.GetFocusedRowIndex()) is not VacationOrderVO vo)
        {
            return;
        }

        try
        {
            string result;
            // Order rows are reloaded by id through the order FDM before deletion; any other type
            // is reloaded and deleted through VacationRedemptionFDM.
            if (vo.VacationType == VacationTypes.Order)
            {
                result = await _fdm.Delete(await _fdm.GetById(vo.Id));
            }
            else
            {
                VacationRedemptionFDM redemptionFdm = new();
                result = await redemptionFdm.Delete(
                    await redemptionFdm.GetBy(vo.Id));
            }

            ShowMessage(result);
            // The search runs again so the grid no longer shows the deleted row.
            await dgSearch();
        }
        catch (Exception ex)
        {
            ShowException(ex);
        }
    }

    private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        // A double-click goes through the Edit button's click, so it follows the same path as the
        // toolbar.
        await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick()!;
    }

    private void Grid_CustomizeCellDisplayText(GridCustomizeCellDisplayTextEventArgs e)
    {
    }
}
