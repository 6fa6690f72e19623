/*
 * Shows audit records of user actions for a date range in a grid with grouping, a filter row and a
 * row count. On initialization the search defaults to a window from one month ago to the end of
 * today, and the first query runs at once. The toolbar's date editors write straight into the
 * shared Search object, so pressing Filter queries again with whatever dates the user picked.
 * After the first render the toolbar is linked to the grid, because the grid reference exists only
 * once the grid has been rendered. Double-clicking a row shows a message naming the entity type
 * and its name or code.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Online;
using DevExpress.Blazor;
using FDM.Accounts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;

namespace WebCommon.Components.Pages.Admin
{
    [PageInfo(WebMenuVO.PageRoutes.UserTracker)]
    [Route("/Accounting/Reports/UserTracker")]
    [InteractiveServerMode]
    public class PageUserTracker : PageBase
    {
        public PageUserTracker()
        {
            // The form identifier and display name are inherited members, and they are assigned
            // here before any lifecycle method runs.
            FormID = "frmUserTracker";
            PageName = "User Tracker";
        }

        private DxGrid Grid;
        private bool MainSearchCardVisible = false;
        /// <summary>
        /// Holds the results of the last query. It starts empty, so the grid renders with no rows
        /// until the first search completes. Each search replaces the list rather than adding to
        /// it.
        /// </summary>
        private IList<UserTrackerVO> UserTrackerList { get; set; } = [];
        private IList<UserVO> UserList { get; set; } = new List<UserVO>();

        private readonly UserTrackerFDM _fdm = new();

        /// <summary>
        /// Shared search criteria: the toolbar's FromDate and ToDate callbacks write into it and
        /// dgSearch reads from it, so both work on the same range.
        /// </summary>
        private UserTrackerFDM.Search Search = new UserTrackerFDM.Search();

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The dates must be set before dgSearch runs; otherwise the first query would run
                // without the intended range.
                await InitializeSearch();
                await LoadUsers();
                await dgSearch();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task InitializeSearch()
        {
            // From is midnight one month back. On 31 March, for example, it becomes 28 or 29
            // February at 00:00, because AddMonths clamps to the last valid day of the month.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();
        }

        private async Task LoadUsers()
        {
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // This runs only on the first render. The Grid field is filled by the reference
            // capture during rendering, so an earlier lifecycle step would pass null.
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        private async Task dgSearch()
        {
            try
            {
                // Each call replaces the whole list with the result for the current Search range,
                // and StateHasChanged then pushes the new rows to the grid.
                UserTrackerList = await _fdm.GetBy(Search).ShowLoading(JS);
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        protected async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Filter:
                        await dgSearch();
                        break;

                    // Hands the rows already loaded back to the toolbar through the event args,
                    // without running a new query.
                    case ToolStrip.ToolStripButtonType.LoadSearchedData:
                        e.DataSource = UserTrackerList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            try
            {
                {
                    // Finds the row by its visible index, which counts only the rows currently
                    // shown.
                    var item = (UserTrackerVO)e.Grid.GetDataItem(e.VisibleIndex);
                    if (item is not null)
                    {
                        // Falls back to Code when Name is null; a record with a null Name and Code
                        // A100 shows its class name followed by A100.
                        ShowMessage($"Navigate to {item.ClassNameDisplay}: {item.Name ?? item.Code}", "Information");
                    }
                }
            }
            catch (Exception ex)
            {
                ShowException(ex, "Error");
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, Resources.UserTracker)));
            builder.CloseComponent();

            builder.OpenElement(3, "h3");
            builder.AddContent(4, Resources.UserTracker);
            builder.CloseElement();

            builder.OpenComponent<WebToolStripFilters>(5);
            builder.AddComponentParameter(6, "ToolStripMode", WebToolStripFilters.ToolStripModes.Report);
            builder.AddComponentParameter(7, "Mode", WebToolStripFilters.SearchCardMode.DateRange);
            builder.AddComponentParameter(8, "OnButtonClick", EventCallback.Factory.Create<ToolStripButtonClickEventArgs>(this, ToolStrip_ButtonClick));
            // Visibility and both dates are bound two ways: each value goes down as a parameter,
            // and its Changed callback writes edits back into this page's state.
            builder.AddComponentParameter(9, "MainSearchCardVisible", MainSearchCardVisible);
            builder.AddComponentParameter(10, "MainSearchCardVisibleChanged", EventCallback.Factory.Create<bool>(this, value => MainSearchCardVisible = value));
            builder.AddComponentParameter(11, "FromDate", Search.From);
            builder.AddComponentParameter(12, "FromDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.From = value));
            builder.AddComponentParameter(13, "ToDate", Search.To);
            builder.AddComponentParameter(14, "ToDateChanged", EventCallback.Factory.Create<DateTime>(this, value => Search.To = value));
            // Supplies an empty full-width form layout as the toolbar's extra content.
            builder.AddAttribute(15, "ExtraComponents", (RenderFragment)(extra =>
            {
                extra.OpenComponent<DxFormLayout>(16);
                extra.AddComponentParameter(17, "CssClass", "w-100");
                extra.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(18, value => ToolStripFilters = (WebToolStripFilters)value);
            builder.CloseComponent();

            builder.OpenComponent<DxGrid>(19);
            builder.AddComponentParameter(20, "Data", UserTrackerList);
            builder.AddComponentParameter(21, "ShowGroupPanel", true);
            builder.AddComponentParameter(22, "ShowFilterRow", true);
            builder.AddComponentParameter(23, "FocusedRowEnabled", true);
            builder.AddComponentParameter(24, "ColumnResizeMode", GridColumnResizeMode.ColumnsContainer);
            builder.AddComponentParameter(25, "KeyFieldName", "Id");
            builder.AddComponentParameter(26, "RowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, Grid_RowDoubleClick));
            builder.AddAttribute(27, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<RowNumberColumn>(28);
                columns.CloseComponent();
                AddDataColumn(columns, 29, "TransationType", Resources.TransationType, "120px");
                AddDataColumn(columns, 30, "UserEdited.Name", Resources.User, "150px");
                AddDataColumn(columns, 31, "Code", Resources.Code, "100px");
                AddDataColumn(columns, 32, "Name", Resources.Reference, "150px");
                AddDataColumn(columns, 33, "ClassNameDisplay", Resources.EntityName, "150px");
                AddDataColumn(columns, 34, "Comments", Resources.Comments);
                // The standard format g shows the event time as a short date plus a short time.
                AddDataColumn(columns, 35, "EventDate", Resources.EventDate, "150px", "g");
                AddDataColumn(columns, 36, "Changes", Resources.Changes);
                AddDataColumn(columns, 37, "MachineName", Resources.MachineName, "120px");
            }));
            // The footer shows the number of rows, counted on the TransationType column.
            builder.AddAttribute(38, "TotalSummary", (RenderFragment)(summary =>
            {
                summary.OpenComponent<DxGridSummaryItem>(39);
                summary.AddComponentParameter(40, "SummaryType", GridSummaryItemType.Count);
                summary.AddComponentParameter(41, "FieldName", "TransationType");
                summary.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(42, value => Grid = (DxGrid)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps each column in its own region, so the fixed inner sequence numbers 0 to 4 don't
        /// collide across repeated calls. Width and DisplayFormat are added only when given;
        /// otherwise the grid's defaults apply.
        /// </summary>
        private static void AddDataColumn(RenderTreeBuilder builder, int sequence, string fieldName, string caption, string width = null, string displayFormat = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<DxGridDataColumn>(0);
            builder.AddComponentParameter(1, "FieldName", fieldName);
            builder.AddComponentParameter(2, "Caption", caption);
            if (width != null)
                builder.AddComponentParameter(3, "Width", width);
            if (displayFormat != null)
                builder.AddComponentParameter(4, "DisplayFormat", displayFormat);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private sealed class InteractiveServerModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
        }
    }
}
