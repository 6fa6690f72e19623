/*
 * Lists vacation employee detail records in a DevExpress grid, filtered by a date range and an
 * optional single employee. Initialization sets a default one-month range and then loads rows
 * through the FDM object, which the toolbar handlers reuse for refresh and delete. Toolbar buttons
 * open a new record, edit or delete the focused row, reload the list, or supply the list for Excel
 * export. A row double-click triggers the toolbar's Edit button.
 */
using DevExpress.Blazor;
using FDM;
using FDM.HR.Vacation;
using Microsoft.AspNetCore.Components;
using Data.CommonMethods;
using Data.VO.HR.Vacation;
using Data.VO.Online;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;

namespace WebHR.Components.Pages.Vacation;

[PageInfo(WebMenuVO.PageRoutes.VacationCalculation)]
[Route($"/HR/Vacation/{nameof(WebMenuVO.PageRoutes.VacationCalculation)}")]
public partial class PageVacationCalculationList : PageBase
{
    DxGrid Grid;
    IList<VacationEmployeeDetailVO> VacationEmployeeDetailList = new List<VacationEmployeeDetailVO>();

    VacationEmployeeFDM.Search Search = new VacationEmployeeFDM.Search();

    VacationEmployeeFDM _fdm = new VacationEmployeeFDM();

    public PageVacationCalculationList() : base()
    {
        FormID = "frmVacationEmployeeIndex";
    }

    protected async override Task OnInitializedAsync()
    {
        try
        {
            await InitializeSearch();

            await dgSearch();
        }
        catch (Exception er) { ShowException(er); }
    }

    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender) 
        {
            // The grid reference is only assigned once the page has rendered, so the toolbar is
            // bound to it on the first render rather than during initialization.
            ToolStripFilters.SetDataView(this, Grid); 
        }
    }
    async Task InitializeSearch() 
    {
        // The default range starts at midnight one month before today and ends at the end of
        // today.
        Search.From = DateTime.Now.Date.AddMonths(-1);
        Search.To = DateTime.Now.ToEndOfDay();
    }
    
    async Task dgSearch()
    {
        try
        {
            // The ID list is rebuilt on every search so a previously chosen employee does not
            // carry over; with no employee selected it stays empty.
            Search.EmployeeIds.Clear();

            if (Search.Employee is not null)
                Search.EmployeeIds.Add(Search.Employee.Id);

            VacationEmployeeDetailList = await _fdm.GetVacationEmployeeDetailListBy(Search);

            // Forces a re-render so the grid shows the newly loaded list.
            StateHasChanged();
        }
        catch (Exception er) { ShowException(er); }
    }
    async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        try
        {
            switch (e.ButtonType)
            {
                case ToolStrip.ToolStripButtonType.New:
                    NavigateToNew(WebMenuVO.PageRoutes.VacationCalculation, null);
                    break;

                case ToolStrip.ToolStripButtonType.Edit:
                    await EditSelected();
                    break;

                case ToolStrip.ToolStripButtonType.Delete:
                    await DeleteSelected();
                    break;
                case ToolStrip.ToolStripButtonType.Refresh:
                    await dgSearch();
                    break;
                case ToolStrip.ToolStripButtonType.Excel:
                    // The Excel case only hands the current rows to the event arguments for the
                    // toolbar to export.
                    e.DataSource = VacationEmployeeDetailList;
                    break;
            }
        }
        catch (Exception er) { ShowException(er); }
    }

    async Task EditSelected()
    {
        // A negative index means no row is focused, so nothing is opened.
        if (Grid.GetFocusedRowIndex() < 0)
            return;

        var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as VacationEmployeeDetailVO;

        if (model is null)
            return;

        NavigateTo(WebMenuVO.PageRoutes.VacationCalculation, model.VacationEmployee.Id, null);
    }

    async Task DeleteSelected()
    {
        if (Grid.GetFocusedRowIndex() < 0)
            return;

        var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as VacationEmployeeDetailVO;

        if (model is null || model.VacationEmployee is null)
            return;

        var msg = await _fdm.Delete(model.VacationEmployee);
        ShowMessage(msg);
        // Reloads after deleting so the grid reflects the current data.
        await dgSearch();
    }

    async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
    }

    void Grid_CustomizeCellDisplayText(GridCustomizeCellDisplayTextEventArgs e)
    {

    }
}
