/*
 * Attaches a DevExpress grid, pivot table or tree list to a WebToolStripFilters toolbar as its
 * data view, then restores that component's saved layout through the page's JS runtime, keyed by
 * FormID. A combo box helper fills its Data from a server search once. These methods are async
 * void, so callers cannot await the layout work.
 */
using Data;
using DevExpress.Blazor;
using DevExpress.Blazor.PivotTable;
using Microsoft.AspNetCore.Components;
using Data.VO.Commons;
using FDM.Commons;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls;
using WebControls.Controls.ToolStrip;
using WebControls.Extinctions;

namespace WebCommon.Extinctions;

public static class ComponentsExtensions
{
    public static async void SetDataView(
        this WebToolStripFilters ToolStripFilters,
        PageBase pageBase,
        DxGrid grid)
    {
       
        ToolStripFilters.CardView = pageBase.CardView;
        // The grid is skipped only on extra-small screens when a card view exists; the toolbar
        // then works with the card view alone.
        if (!pageBase.IsXSmallScreen || pageBase.CardView == null)
        {
            ToolStripFilters.DataView = grid;
            await grid.SaveAndLoadLayout(pageBase.JS, pageBase.FormID);
            await grid.SetPageSizeByWindowHeightAsync(pageBase.JS, 139, 5);
            grid.ReportSettings();
        }
    }
    public static async void SetDataView(
        this WebToolStripFilters ToolStripFilters,
        PageBase pageBase,
        DxPivotTable pivot)
    {
        ToolStripFilters.DataView = pivot;
        await pivot.SaveAndLoadLayout(pageBase.JS, pageBase.FormID);
    }
    public static async void SetDataView(
        this WebToolStripFilters ToolStripFilters,
        PageBase pageBase,
        DxTreeList treeList)
    {
        ToolStripFilters.DataView = treeList;
        await treeList.SaveAndLoadLayout(pageBase.JS, pageBase.FormID);
    }

    public static async void LoadData<T>(
        this WebDxComboBox<T> webDxComboBox,
        SearchKinds kinds) where T : AppBaseEntity,new()

    {
        // Data counts as loaded once it is non-null, so repeated calls do not query again.
        if (webDxComboBox.Data == null)
        {
            webDxComboBox.Data =
                await new ServerSelectFDM().SelectServer<T>(kinds, string.Empty, null);
        }
    }
}
