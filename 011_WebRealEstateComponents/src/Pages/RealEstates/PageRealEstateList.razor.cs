/*
 * Lists real estate records in a grid for a routed page. On initialization it loads the records
 * through the FDM using the Search criteria. Toolstrip buttons then create, edit, delete, reload
 * or export records. Edit, delete and row double-clicks all act on the grid's focused row, and
 * every reload replaces RealEstateList.
 */
using Microsoft.AspNetCore.Components;
using WebCommon.Base;
using DevExpress.Blazor;
using DevExpress.Data;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using WebCommon.Extinctions;
using Data.Localization;
using Data.VO.Online;
using WebCommon.Services.Page;
using Data.VO.RealEstate;
using FDM.RealEstate;

namespace WebRealEstate.Components.Pages.RealEstates
{
    [PageInfo(WebMenuVO.PageRoutes.RealEstate)]
    [Route("/RealEstate/RealEstate")]
    public partial class PageRealEstateList : PageBase
    {
        #region Attributes & Properties

        /// <summary>
        /// Null until the page has rendered, so the toolstrip is bound to it in the first-render
        /// handler, not during initialization.
        /// </summary>
        private DxGrid? Grid;
        /// <summary>
        /// Replaced as a whole on each dgSearch call, and Export passes this same list on, so an
        /// export holds the last loaded result.
        /// </summary>
        private IList<RealEstateVO> RealEstateList = new List<RealEstateVO>();
        /// <summary>
        /// Passed as is on every load; InitializeFilters sets nothing, so searches run with its
        /// default values.
        /// </summary>
        private RealEstateFDM.Search Search = new RealEstateFDM.Search();
        private RealEstateFDM _fdm = new RealEstateFDM();

        #endregion

        #region Constructor

        public PageRealEstateList()
        {
            FormID = "frmRealEstateList";
        }

        #endregion

        #region Page Events

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Filters are set up before the first load so that the search sees them.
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
                // Binding happens once, on the first render, when the Grid reference can first be
                // set.
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        #endregion

        #region FILTERS

        private async Task InitializeFilters()
        {
        }

        private async Task dgSearch()
        {
            try
            {
                RealEstateList = await _fdm.GetRealEstateListBy(Search).ShowLoading(JS);
                // Needed because dgSearch also runs from button handlers and after a delete, and
                // the grid must redraw with the new list.
                StateHasChanged();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        #endregion

        #region TOOLSTRIP

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(WebMenuVO.PageRoutes.RealEstate);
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

                    case ToolStrip.ToolStripButtonType.Export:
                        // Export loads nothing itself; it only hands the current list to the
                        // toolstrip through the event args.
                        e.DataSource = RealEstateList;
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
            // A negative focused index means no row is focused, so nothing happens; otherwise it
            // opens the record's page by its Id.
            if (Grid.GetFocusedRowIndex() < 0) return; var selected = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as RealEstateVO; if (selected == null) return; NavigateTo(WebMenuVO.PageRoutes.RealEstate, selected.Id);
        }

        private async Task DeleteSelected()
        {
            if (Grid.GetFocusedRowIndex() < 0) return;
            var selected = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as RealEstateVO;
            if (selected == null) return;

            string result;

            result = await _fdm.Delete(selected);

            // Whatever text Delete returns is shown; the list is then reloaded so the grid
            // reflects the deletion.
            ShowMessage(result);

            await dgSearch();
        }

        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // Runs through the Edit button's click, so a double-click takes the same path as
            // pressing Edit.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }

        #endregion

        #region Helper Methods

        private string? GetPhotoDisplay(byte[]? photo)
        {
            // Null or empty photos give null; otherwise the bytes become a JPEG data URI, e.g.
            // {1,2,3} gives "data:image/jpeg;base64,AQID".
            if (photo == null || photo.Length == 0) return null;
            var base64 = Convert.ToBase64String(photo);
            return $"data:image/jpeg;base64,{base64}";
        }

        #endregion
    }
}
