/*
 * Lists salary elements in a grid and lets the user add, edit, delete, reload or export them. On
 * initialization it sets a default search window from one month back to the end of today, with the
 * employee status set to employed. It then loads users for the search and queries the salary
 * element list through the FDM object. Toolbar clicks either navigate, delete the focused row and
 * reload, reload, or hand the loaded list to the Excel export. A grid double-click and a card's
 * details click both lead to the same edit page for the chosen element.
 */
using DevExpress.Blazor;
using WebControls.Controls.Card;
using Data;
using Data.CommonMethods;
using FDM;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.Online;
using WebCommon.Base;
using WebCommon.Services.Page;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using WebCommon.Extinctions;

namespace WebHR.Components.Pages.Salary
{
    [PageInfo(WebMenuVO.PageRoutes.SalaryElement)]
    [Route("/HR/Salary/SalaryElement")]
    public partial class PageSalaryElementList : PageBase
    {
        #region Declaration

        /// <summary>
        /// Assigned from the markup, so it is null until the first render; Edit and Delete check
        /// for that before reading the focused row.
        /// </summary>
        private DxGrid Grid;

        private IList<SalaryElementVO> SalaryElementList = new List<SalaryElementVO>();

        /// <summary>
        /// Filter passed to every list query; InitializeSearch fills its defaults before the first
        /// query runs.
        /// </summary>
        private FDM.HR.Salaray.SalaryElementFDM.Search Search = new();

        private IList<UserVO> UserList;

        private FDM.HR.Salaray.SalaryElementFDM _fdm = new();

        #endregion

        #region Constructor

        public PageSalaryElementList() : base()
        {
            FormID = "frmSalaryElementIndex";
        }

        #endregion

        #region Overrides

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Defaults must be set before dgSearch reads Search, so these two calls cannot
                // swap.
                await InitializeSearch();
                await dgSearch();
            }
            catch (Exception e)
            {
                ShowException(e);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Binds the toolbar filters to the grid once, after the first render, when the
                // Grid reference exists.
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        #endregion

        #region Manage Data

        private async Task InitializeSearch()
        {
            // Example: on 15 March the range runs from 15 February at midnight to the end of 15
            // March.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();
            Search.EmployeeStatus = EmployeeVO.EmployeeStatuses.Employed;
            UserList = await _fdm.GetAllUsersForSearch();
        }

        private async Task dgSearch()
        {
            try
            {
                // Replaces the whole list, then refits the grid columns and asks the page to
                // re-render so the new rows show.
                SalaryElementList = await _fdm.GetSalaryElementListBy(Search).ShowProcessing(this);

                await Grid.AutoFitColumnWithRefresh(this);
                base.StateHasChanged();
            }
            catch (Exception e)
            {
                ShowException(e);
            }
        }

        #endregion

        #region ToolStrip

        private async Task ToolStrip_ButtonClick(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Add:
                        NavigateToNew(WebMenuVO.PageRoutes.SalaryElement);
                        break;

                    case ToolStrip.ToolStripButtonType.Edit:
                        await Edit();
                        break;

                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;

                    case ToolStrip.ToolStripButtonType.Refresh:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.Export_Excel:
                        // This case only sets the event's data source to the list loaded by the
                        // last search.
                        e.DataSource = SalaryElementList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task Edit()
        {
            // A negative focused index means no row is focused, so the method does nothing.
            if (Grid == null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            var row = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as SalaryElementVO;
            if (row == null)
            {
                return;
            }

            NavigateTo(WebMenuVO.PageRoutes.SalaryElement, row.Id);
        }

        private async Task Delete()
        {
            if (Grid == null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }

            var row = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as SalaryElementVO;
            if (row == null)
            {
                return;
            }

            // Shows the delete result as a message, then reruns the search so the grid reflects
            // the current data.
            this.ShowMessage(await _fdm.Delete(row), "Confirmation");
            await dgSearch();
        }

        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // Goes through the toolbar's Edit button, so a double-click is handled exactly like
            // clicking Edit.
            await ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }

        private void CardView_DetailsClick(SalaryElementVO salaryElement)
        {
            if (salaryElement == null) return;

            var editButton = ToolStripFilters[ToolStrip.ToolStripButtonType.Edit];

            // Navigates only when the toolbar has an Edit button with permission, applying the
            // same permission rule as the toolbar edit action.
            if (editButton != null && editButton.HasPermission)
            {
                NavigateTo(WebMenuVO.PageRoutes.SalaryElement, salaryElement.Id);
            }
        }

        #endregion
    }
}
