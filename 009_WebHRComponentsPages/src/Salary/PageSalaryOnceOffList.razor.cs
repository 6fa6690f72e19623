/*
 * Lists once-off salary records for one kind taken from the route, in a grid driven by a toolbar.
 * The PageMode setter parses the kind and sets a kind-specific form id before initialization reads
 * them. Initialization then sets a date window of the last month, loads users and runs the first
 * query. Toolbar buttons dispatch to add, edit, delete, refresh and view; grid double-clicks and
 * card details reuse the edit path, and a delete re-runs the query.
 */
using Data;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.DAO.HR.Salary;
using Data.VO.Commons;
using Data.VO.HR.Salary;
using DevExpress.Blazor;
using FDM;
using FDM.HR.Salaray;
using Microsoft.AspNetCore.Components;
using System.Runtime;
using WebCommon.Base;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Controls.ToolStrip;
using WebControls.Services;
using static Data.VO.Online.WebMenuVO;

namespace WebHR.Components.Pages.Salary
{
    [PageInfo(PageRoutes.SalaryOnceOff)]
    [Route("/HR/Salary/SalaryOnceOff/{PageMode}")]
    public partial class PageSalaryOnceOffList : PageBase
    {
        /// <summary>
        /// Blazor sets this route parameter before OnInitializedAsync runs, so Kind and FormID are
        /// ready when the first search is built.
        /// </summary>
        [Parameter]
        public new string PageMode
        {
            get { return base.PageMode; }
            set
            {
                base.PageMode = value;

                // Parsing ignores case; if it fails, Kind keeps its previous value and the page
                // navigates to the error page instead.
                if (Enum.TryParse(value, true, out SalaryOnceOffVO.Kinds parsed))
                {
                    Kind = parsed;
                    // Builds the form id from the base name and the kind, so each kind gets its
                    // own form id, such as "frmSalaryOnceOffIndex_" followed by the enum name.
                    FormID = $"frmSalaryOnceOffIndex_{Kind}";
                }
                else
                {
                    NavigateToErroPage($"Invalid PageMode: {value}");
                }
            }
        }

        /// <summary>
        /// Declared with new to hide the base member; it stays null until a PageMode value parses.
        /// </summary>
        public new SalaryOnceOffVO.Kinds? Kind { get; set; }



        /// <summary>
        /// Gives empty text until a kind is parsed, otherwise the resource description of that enum
        /// value.
        /// </summary>
        string KindDescription
        {
            get
            {
                if(!Kind.HasValue) { return ""; }
                return DataHelper.GetDescriptionResource(Kind.Value);
            }
        }



        DxGrid? Grid { get; set; }
        /// <summary>
        /// Starts empty so the grid has a list to bind before the first query returns.
        /// </summary>
        IList<SalaryOnceOffVO> SalaryOnceOffList = new List<SalaryOnceOffVO>();

        /// <summary>
        /// Shared criteria: InitializeSearch fills it once and every later refresh reuses it
        /// unchanged.
        /// </summary>
        SalaryOnceOffFDM.Search Search = new SalaryOnceOffFDM.Search();
        SalaryOnceOffFDM _fdm = new SalaryOnceOffFDM();

        IList<UserVO> UserList;


        
        public PageSalaryOnceOffList()
        {
            // Default id only; a valid PageMode replaces it with the kind-specific one.
            FormID = "frmSalaryOnceOffIndex";
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Order matters: criteria and the user list are set up before the first query uses
                // them.
                await InitializeSearch();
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
                // The Grid reference is only available after the first render, so the toolbar is
                // bound to it once here.
                ToolStripFilters.SetDataView(this, Grid);
            }
        }

        private async Task InitializeSearch()
        {
            // AddMonths clamps the day, so on 31 March the window starts at midnight on 28 or 29
            // February.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();
            // With no parsed kind, Search.Kind keeps whatever the new Search object started with.
            if (Kind is not null)     
                Search.Kind = Kind;

            UserList = await _fdm.GetAllUsersForSearch();
        }          

        private async Task dgSearch()
        {
            try
            {
                // Replaces the whole list with the query result, showing a processing message
                // while the call runs.
                SalaryOnceOffList = await _fdm.GetSalaryOnceOffListBy(Search)
                                .ShowProcessing(this, "Processing", "Please wait...");
                
                // Columns are fitted to the new rows, then StateHasChanged re-renders the page
                // with them.
                await Grid.AutoFitColumnWithRefresh(this);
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
                // View does not navigate; it hands the current list back to the toolbar through
                // e.DataSource.
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.Add:
                        // A new record opens under the same kind as this list.
                        NavigateToNew(PageRoutes.SalaryOnceOff, Kind.Value, false);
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
                    case ToolStrip.ToolStripButtonType.View:
                        e.DataSource = SalaryOnceOffList;
                        break;
                    default:
                        // Any other button type is ignored.
                        return;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async Task EditSelected()
        {
            // Yields -1 when there is no grid or no focused row, and the method then does nothing.
            var focusedRowIndex = Grid?.GetFocusedRowIndex() ?? -1;
            if (focusedRowIndex < 0) return;

            var SalaryOnceOff = Grid.GetDataItem(focusedRowIndex) as SalaryOnceOffVO;
            if (SalaryOnceOff is null) return;

            NavigateTo(PageRoutes.SalaryOnceOff, SalaryOnceOff.Id, Kind.Value, false);
        }

        private async Task DeleteSelected()
        {
            var focusedRowIndex = Grid?.GetFocusedRowIndex() ?? -1;
            if (focusedRowIndex < 0) return;

            var SalaryOnceOff = Grid.GetDataItem(focusedRowIndex) as SalaryOnceOffVO;
            if (SalaryOnceOff is null) return;

            // The record is reloaded by Id, so Delete receives the stored version rather than the
            // grid row object.
            SalaryOnceOffVO oldMasterObject = await _fdm.GetById(SalaryOnceOff.Id);

            string? message = await _fdm.Delete(oldMasterObject);
            // The text returned by Delete is shown as is, then the list is re-queried so the grid
            // reflects the deletion.
            ShowMessage(message, "Confirmation");

            await dgSearch();
        }

        private async Task AddMultipleDeductionsAllowances()
        {
            ShowMessage("Add Multiple functionality to be implemented", "Confirmation");
            await Task.CompletedTask;
        }

        private async Task EditMultipleDeductionsAllowances()
        {
            var focusedRowIndex = Grid!.GetFocusedRowIndex();
            if (focusedRowIndex < 0) return;

            var salaryOnceOff = Grid.GetDataItem(focusedRowIndex) as SalaryOnceOffVO;
            if (salaryOnceOff is null) return;

            if (string.IsNullOrEmpty(salaryOnceOff.MultiEntryCode))
            {
                ShowException(new Exception("This record doesn't have Multi Entry Code"));
                return;
            }

            ShowMessage("Edit Multiple functionality to be implemented", "Confirmation");
            await Task.CompletedTask;
        }

        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // Double-click raises the toolbar Edit button, so it follows the same path as clicking
            // Edit.
            await ToolStripFilters![ToolStrip.ToolStripButtonType.Edit]?.PerformClick();
        }


        private void CardView_DetailsClick(SalaryOnceOffVO salaryOnceOff)
        {
            if (salaryOnceOff is null)
                return;

            // Details opens the record only when the Edit button exists and reports permission.
            var editButton = ToolStripFilters![ToolStrip.ToolStripButtonType.Edit];
            if (editButton != null && editButton.HasPermission)
                NavigateTo(PageRoutes.SalaryOnceOff, salaryOnceOff.Id, Kind.Value, false);   
        }

    }
}
