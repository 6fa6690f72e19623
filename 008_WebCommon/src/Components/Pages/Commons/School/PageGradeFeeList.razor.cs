/*
 * Lists grade fees of one of two kinds, chosen by the route the page was opened from: the
 * grade-fee route shows Group fees and the price-plan route shows Individual fees. On
 * initialization the route sets Kind, Kind is copied into the search object, and the list is
 * fetched through the FDM manager into GradeFeeList, which the grid shows. Toolstrip buttons and
 * grid double-clicks then open new or edit pages of the same kind, delete the focused row and
 * reload, refresh, or export. Kind has to be set before any search or navigation, so the route
 * check runs first.
 */
using Data;
using Data.Localization;
using Data.VO.Online;
using Data.VO.School;
using DevExpress.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using static WebControls.Controls.ToolStrip.ToolStrip;

namespace WebCommon.Components.Pages.Commons.School
{
    [PageInfo(WebMenuVO.PageRoutes.GradeFee)]
    [PageInfo(WebMenuVO.PageRoutes.PricePlan)]
    [Route("/School/GradeFee/SchoolGradeFee")]
    [Route("/Inventory/General/PricePlan")]
    public partial class PageGradeFeeList : PageBase
    {
        #region Tools
        GradeFeeVO.Kinds? Kind { get; set; } = null;
        /// <summary>
        /// Title text for the current kind; it stays empty until the route check sets Kind.
        /// </summary>
        string KindDescription
        {
            get
            {
                return Kind switch
                {
                    GradeFeeVO.Kinds.Individual => Resources.PricePlan,
                    GradeFeeVO.Kinds.Group => Resources.GradeFeesList,
                    null => "",
                };
            }
        }
        /// <summary>
        /// The Grid that lists the grade fees
        /// </summary>
        DevExpress.Blazor.DxGrid Grid;

        #endregion

        #region Data Collections
        /// <summary>
        /// List of grade fees
        /// </summary>
        IList<GradeFeeVO> GradeFeeList = new List<GradeFeeVO>();
        #endregion

        #region filter
        /// <summary>
        /// filter predicates
        /// </summary>
        FDM.School.GradeFeeFDM.Search Search = new();

        #endregion

        #region FDM Data Managment
        /// <summary>
        /// FDM Data Managment
        /// </summary>
        FDM.School.GradeFeeFDM _fdm = new();
        #endregion

        #region Constructor
        public PageGradeFeeList() : base()
        {
            FormID = "frmGradeFeeList";
        }
        #endregion

        #region Page Events

        /// <summary>
        /// Initializes the component and validates page route
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                #region validate page route
                // Must run first: it sets Kind, which InitializeSearch reads with .Value and
                // dgSearch needs. For an unsupported route it goes to the error page and throws,
                // so the catch below shows the exception and no search runs.
                ValidateMultipleRoutes();
                #endregion

                #region Initialize Search Object
                InitializeSearch();
                #endregion

                await dgSearch();
            }
            catch (Exception exp)
            {
                ShowException(exp);
            }
        }

        /// <summary>
        /// After the Component is first rendered, the grid is set as the data view of the ToolStrip
        /// </summary>
        /// <param name="firstRender"></param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The Grid field is only assigned after the component has rendered, so the toolstrip
            // is bound to it on the first render and not again on later renders.
            if (firstRender)
                ToolStripFilters.SetDataView(this, Grid);
        }
        /// <summary>
        /// Initializes the Search object with default values
        /// </summary>
        private void InitializeSearch()
        { 
            #region Type
            // Kind.Value succeeds here because ValidateMultipleRoutes has either set Kind or
            // thrown before this call.
            Search.Kind = Kind.Value;
            #endregion
        }
        /// <summary>
        /// Validates the current page route and sets the appropriate kind
        /// </summary>
        private void ValidateMultipleRoutes()
        {
            var pageInfo = this.GetPageInfo();
            // Each matching case returns early, so a null route or any other route falls out of
            // the switch and reaches the error path below.
            if (pageInfo.PageRoute is not null)
                switch (pageInfo.PageRoute)
                {
                    case WebMenuVO.PageRoutes.GradeFee:
                        Kind = GradeFeeVO.Kinds.Group;
                        return;
                    case WebMenuVO.PageRoutes.PricePlan:
                        Kind = GradeFeeVO.Kinds.Individual;
                        return;
                    default: break;
                }
            NavigateToErroPage($"Unsupported page route: {pageInfo.PageRoute}");
            throw new InvalidOperationException($"Unsupported page route: {pageInfo.PageRoute}");
        }
        #endregion

        #region DevExpress Grid ,ToolStrip Events

        /// <summary>
        /// Retrieves a list of grade fees from the database
        /// </summary>
        private async Task dgSearch()
        {
            try
            {
                // Guards the Kind.Value below, so nothing is fetched without a kind taken from the
                // route.
                if (Kind == null)
                    return;
                // A null search code is sent as an empty string, and the call is wrapped by the
                // ShowLoading extension with the JS runtime while it runs.
                var searchResult = await _fdm.GetGradeFeeBy(Search.Code ?? "", Kind.Value).ShowLoading(JS);
                GradeFeeList = searchResult;
                // The list is replaced rather than changed in place, and the re-render request
                // makes the grid show it, since this method also runs from button handlers and
                // after a delete.
                StateHasChanged();

            }
            catch (Exception exp)
            {
                ShowException(exp);
            }
        }
        /// <summary>
        /// Handle Toolstrip controls
        /// </summary>
        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStripButtonType.New:
                        // New opens the editor of the same kind as this list, and any kind other
                        // than Individual goes to the grade-fee route.
                        if (Kind is GradeFeeVO.Kinds.Individual)
                            NavigateToNew(WebMenuVO.PageRoutes.PricePlan);
                        else
                            NavigateToNew(WebMenuVO.PageRoutes.GradeFee);
                        break;
                    case ToolStripButtonType.Edit:
                        await Edit();
                        break;
                    case ToolStripButtonType.Delete:
                        await Delete();
                        break;
                    case ToolStripButtonType.Refresh:
                        await dgSearch();
                        break;
                    case ToolStripButtonType.Export:
                        // Export takes its rows from the event args, so the current list is handed
                        // back through DataSource.
                        e.DataSource = GradeFeeList;
                        break;
                }
            }
            catch (Exception exp)
            {
                ShowException(exp);
            }
        }
        #endregion 
        #region CRUD Data
        /// <summary>
        /// Edit the selected row in the grid
        /// </summary>
        async Task Edit()
        {
            // A negative focused index means no row is focused, so nothing is opened.
            if (Grid.GetFocusedRowIndex() < 0)
                return;
            var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as GradeFeeVO;
            if (model is null)
                return;

            // Passes the row's Id with the route that matches the list's kind, so Group rows go to
            // the grade-fee route and Individual rows go to the price-plan route.
            if (Kind == GradeFeeVO.Kinds.Individual)
                NavigateTo(WebMenuVO.PageRoutes.PricePlan, model.Id);
            else
                NavigateTo(WebMenuVO.PageRoutes.GradeFee, model.Id);
        }
        /// <summary>
        /// Delete the selected row from the grid
        /// </summary>
        async Task Delete()
        {
            if (Grid.GetFocusedRowIndex() < 0)
                return;
            var model = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as GradeFeeVO;
            if (model is null)
                return;
            // Deletes the focused row through the FDM manager, shows the returned result under the
            // title "Confirmation", then reloads the list so the grid no longer shows the row.
            var result = await _fdm.Delete(model);
            ShowMessage(result, "Confirmation");
            await dgSearch();
        }
        #endregion   
        async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // Double-clicking a row clicks the toolstrip's Edit button, so the toolstrip's Edit
            // handling runs just as it does for a real button click.
            await ToolStripFilters[ToolStripButtonType.Edit]?.PerformClick();
        }
    }
}
