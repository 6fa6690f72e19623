/*
 * Shows the list of online users in a grid. The list is loaded once at page initialization and
 * again on the toolbar Load button. The toolbar Edit button or a row double-click opens the detail
 * page for the focused row. The grid reference and the list field are shared by the handlers.
 */
using Data.Search.Online;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.Online;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebSettings.Components.Pages;

[PageInfo(WebMenuVO.PageRoutes.OnlineUser)]
public partial class PageOnlineUserList : PageBase
{
    public PageOnlineUserList()
    {
        FormID = "frmOnlineUserList";
    }

    private string Code;
    private DxGrid Grid;
    private IList<OnlineUserVO> OnlineUserList = new List<OnlineUserVO>();
    private readonly OnlineUserFDM FDM = new();
    private OnlineUserSH Search = new();

    protected override async Task OnInitializedAsync()
    {
        try
        {
            await dgSearch();
            // Re-renders after the await so the grid shows the freshly assigned list.
            StateHasChanged();
        }
        catch (Exception ex)
        {
            ShowException(ex, "Error");
        }
    }

    protected override void OnAfterRender(bool firstRender)
    {
        if (firstRender)
        {
            // Runs only on the first render, once the grid exists, so the filters are attached a
            // single time.
            ToolStripFilters.SetDataView(this, Grid);
        }
    }

    private async Task dgSearch()
    {
        // Replaces the list reference rather than filling it. The Search field is not passed here.
        OnlineUserList = await FDM.GetOnlineUserListBy();
    }

    private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
    {
        switch (e.ButtonType)
        {
            case ToolStripButtonType.Load:
                await dgSearch();
                break;

            case ToolStripButtonType.Edit:
                EditSelected();
                break;

            case ToolStripButtonType.Export:
                // Export gets the list as it stands, without reloading it.
                e.DataSource = OnlineUserList;
                break;
        }
    }

    private void Grid_RowDoubleClick(GridRowClickEventArgs e)
    {
        EditSelected();
    }

    private void EditSelected()
    {
        // A focused index below zero means no row is focused, so there is nothing to edit.
        if (Grid == null || Grid.GetFocusedRowIndex() < 0)
        {
            return;
        }

        var Item = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as OnlineUserVO;

        // Skips rows that are not OnlineUserVO or whose Id is Guid.Empty, since there is no record
        // to route to.
        if (Item == null || Item.Id == Guid.Empty)
        {
            return;
        }

        NavigationManager.NavigateTo($"/Settings/OnlineUser/{Item.Id}");
    }
}
