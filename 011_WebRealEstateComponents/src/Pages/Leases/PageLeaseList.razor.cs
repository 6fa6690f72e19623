/*
 * Loads leases into a grid for two routes, the lease list and the lease report, and lets the user
 * open, create, delete, reclassify or raise a maintenance request for the focused lease. On start
 * the route sets the report flags, the search gets default dates and a user-kind filter, and
 * dgSearch runs. dgSearch fetches the leases and then merges per-lease payment totals into them
 * through fetchLeasePayments. The Search object and leaseList are shared state: later searches
 * reuse Search, and the report button hands leaseList to the toolbar.
 */
using Data;
using Data.CommonMethods;
using Data.Localization;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Online;
using Data.VO.RealEstate;
using DevExpress.Blazor;
using FDM.RealEstate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.WebUtilities;
using WebCommon.Base;
using WebCommon.Controls;
using WebCommon.Extinctions;
using WebCommon.Services.Page;
using WebControls.Base;
using WebControls.Controls.Card;
using WebControls.Controls.Grid;
using WebControls.Controls.ToolStrip;
using PageRoutes = Data.VO.Online.WebMenuVO.PageRoutes;
using ToolStripModes = WebControls.Controls.ToolStrip.WebToolStripFilters.ToolStripModes;

namespace WebRealEstate.Components.Pages.Leases
{
    [PageInfo(PageRoutes.Lease)]
    [Route("/RealEstate/Leases/Lease")]
    [PageInfo(PageRoutes.LeaseReport)]
    [Route("/RealEstate/Reports/LeaseReport")]
    public partial class PageLeaseList : PageBase
    {
        /// <summary>
        /// Holds the last search result after payment totals have been merged in; the Report button
        /// passes this list as its data source.
        /// </summary>
        public IList<LeaseVO> leaseList;

        #region Properties
        private DxGrid Grid { get; set; }
        #endregion

        #region Members
        private readonly LeaseFDM _fdm = new LeaseFDM();
        /// <summary>
        /// Filter shared by InitializeSearch and dgSearch; its dates and tenant persist between
        /// searches.
        /// </summary>
        private readonly LeaseFDM.Search Search = new LeaseFDM.Search();

        private bool IsReport;
        private ToolStripModes ToolStripMode;

        private string PageTitle = Resources.LeaseList; 
        private string Code;
        private WebLeaseClassificationDialog LeaseClassificationDialog { get; set; }
        /// <summary>
        /// Buildings chosen for filtering; each dgSearch copies this list into the search,
        /// replacing any earlier RealEstateIds.
        /// </summary>
        public IList<Guid> RealEstateIdList { get; set; } = new List<Guid>();
        #endregion

        #region Functions

        public PageLeaseList()
        {
            FormID = "frmLeaseList";
        }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The route must be resolved first so the report title, mode and FormID are set
                // before anything loads.
                ValidateMultipleRoutes();
                await InitializeSearch();
                await dgSearch();
                StateHasChanged();
            }
            catch (Exception ex)
            {
                // On failure (for example an unsupported route) the error is shown after a short
                // delay instead of straight away.
                await Task.Delay(50);
                ShowException(ex);
            }
        }
        protected override void OnAfterRender(bool firstRender)
        {
            // Runs only on the first render because the grid reference is assigned by rendering;
            // the toolbar is bound to it once.
            if (firstRender)
            {
                ToolStripFilters.SetDataView(this, Grid);
                ToolStripFilters.FormID = "frmLeaseList";
                switch (CurrentOnlineUser.UserKind)
                {
                    case OnlineUserVO.OnlineUserKind.Tenant:
                        // Tenants get the Edit button shown regardless of its normal visibility.
                        ToolStripFilters[ToolStrip.ToolStripButtonType.Edit]?.ForceShow();
                        break;
                }
            }
        }

        private void ValidateMultipleRoutes()
        {
            var pageInfo = this.GetPageInfo();

            switch (pageInfo.PageRoute)
            {
                case PageRoutes.LeaseReport:
                    
                    // The report route reuses this page: FormID becomes "frmLeaseListReport" and
                    // the toolbar switches to report mode.
                    IsReport = true;
                    PageTitle = Resources.LeaseReport;
                    ToolStripMode = ToolStripModes.Report;
                    FormID += "Report";
                    break;

                case PageRoutes.Lease:
                    
                    break;

                default:
                    // Any route other than the two handled sends the user to the error page and
                    // throws, which OnInitializedAsync catches.
                    NavigateToErroPage( $"Unsupported page route: {pageInfo.PageRoute}");
                    throw new InvalidOperationException($"Unsupported page route: {pageInfo.PageRoute}");
            }
        }

        
        private async Task InitializeSearch()
        {
            // Default window runs from midnight one month back to the end of today; called on 15
            // March it starts on 15 February at 00:00.
            Search.From = DateTime.Now.Date.AddMonths(-1);
            Search.To = DateTime.Now.ToEndOfDay();

            switch (OnlineUserSessionManager.CurrentOnlineUser.UserKind)
            {
                case OnlineUserVO.OnlineUserKind.Tenant:
                    // Tenants see a twenty-year window limited to their own leases.
                    Search.From = DateTime.Now.AddYears(-20);
                    Search.Tenant = OnlineUserSessionManager.CurrentOnlineUser.Tenant;
                    break;

                case OnlineUserVO.OnlineUserKind.Landlord:
                    Search.RealEstateIds.Add( OnlineUserSessionManager.CurrentOnlineUser.Landlord.Id );
                    break;
            }
        }
        private async Task dgSearch()
        {
            try
            {
                // Copies the list so that the removals below leave RealEstateIdList unchanged.
                Search.RealEstateIds = RealEstateIdList.ToList();
                if (OnlineUserSessionManager.CurrentOnlineUser.UserKind == OnlineUserVO.OnlineUserKind.Landlord)
                {
                    // Of the picked buildings, a landlord keeps only the landlord's own.
                    var own = (await new RealEstateUnitFDM().GetLandlordRealEstateList(OnlineUserSessionManager.CurrentOnlineUser.Landlord)).Select(x => x.RealEstate.Id).ToList();
                    // Keeps only ids found among the landlord's real estate, then adds the
                    // landlord's own Id to the filter.
                    Search.RealEstateIds.RemoveAll(id => !own.Contains(id));
                    Search.RealEstateIds.Add( OnlineUserSessionManager.CurrentOnlineUser.Landlord.Id );
                }
                IList<LeaseVO> leases = new List<LeaseVO>();
                leaseList = await _fdm.GetMainLeaseReportBy(Search).ShowProcessing( this,"Processing", "Please wait...");

                // Columns are fitted twice: once for the bare lease rows and again after the
                // payment columns are filled.
                await Grid.AutoFitColumnWithRefresh(this);

                leaseList = await fetchLeasePayments(leaseList).ShowLoading(this);

                await Grid.AutoFitColumnWithRefresh(this);

            }
            catch (Exception ex )
            {
                ShowException(ex);
            }
        }

        private async Task<IList<LeaseVO>> fetchLeasePayments(IList<LeaseVO> leases)
        {
            // A null result is passed through unchanged, so the grid receives null.
            if (leases == null)
            {
                return leases;
            }

            List<Guid> leaseIdsList = leases.Select(o => o.Id).ToList();

            Guid leaseId = Guid.Empty;
            // Each row of the result is an object array whose first field is a lease Id, followed
            // by ten payment values in a fixed order.
            System.Collections.IList result = await _fdm.getLeasePayment(leaseIdsList);
            if (result != null)
            {

                var index = 0;
                var resultIndex = 0;
                LeaseVO leaseVO = null;
                foreach (object[] fields in result)
                {
                    // The field cursor restarts at zero for each row; the assignments below rely
                    // on reading the fields in this exact order.
                    index = 0;     
                    leaseId = (Guid)fields[index++];
                    // Single throws if no lease, or more than one lease, has this Id; dgSearch
                    // catches and shows that exception.
                    leaseVO = leases.Single(o => o.Id == leaseId);
                    resultIndex = leases.IndexOf(leaseVO);

                    // Example row [id, 2, 1500, 3, 4500, …] gives PaymentCashCount 2, CashTotal
                    // 1500, PaymentChequeCount 3 and ChequeTotal 4500.
                    leases[resultIndex].PaymentCashCount = Convert.ToInt32(fields[index++]);

                    leases[resultIndex].CashTotal = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].PaymentChequeCount = Convert.ToInt32(fields[index++]);

                    leases[resultIndex].ChequeTotal = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].ReturnedChequeCount = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].ReturnedChequeAmount = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].PDCCount = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].PDCAmountLeft = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].CollectdChequeCount = Convert.ToDecimal(fields[index++]);

                    leases[resultIndex].CollectdChequeAmountPaid = Convert.ToDecimal(fields[index++]);
                }
            }

            // Leases without a payment row keep the values they were loaded with.
            return leases;
        }
        private async Task Grid_RowDoubleClick(GridRowClickEventArgs e)
        {
            // In report mode a double click opens the lease directly; otherwise it goes through
            // the toolbar's Edit button, and nothing happens if that button is absent.
            if (ToolStripMode == ToolStripModes.Report)
            {
                await Edit();
            }
            else
            {
                var editButton = ToolStripFilters[ToolStrip.ToolStripButtonType.Edit];
                if (editButton != null)
                {
                    await editButton.PerformClick();
                }
            }
        }
        private void CardView_DetailsClick(LeaseVO lease)
        {

            if (lease == null)
            {
                return;
            }
            
            var editButton = ToolStripFilters[ToolStrip.ToolStripButtonType.Edit];

            // Opening a card's details needs an Edit button that has permission.
            if ( editButton != null  && editButton.HasPermission)
            {
                NavigateTo(PageRoutes.Lease, lease.Id);
            }


        }
        private async Task ToolStripButton_Click(ToolStripButtonClickEventArgs e)
        {
            try
            {
                switch (e.ButtonType)
                {
                    case ToolStrip.ToolStripButtonType.New:
                        NavigateToNew(PageRoutes.Lease);
                        break;

                    case ToolStrip.ToolStripButtonType.Edit:
                        
                        await Edit();
                        break;

                    case ToolStrip.ToolStripButtonType.Search:
                        await dgSearch();
                        break;

                    case ToolStrip.ToolStripButtonType.Delete:
                        await Delete();
                        break;

                    case ToolStrip.ToolStripButtonType.Report:
                        // The report is built from the current leaseList, so it reflects the last
                        // search including the payment totals.
                        e.DataSource = leaseList;
                        break;
                }
            }
            catch (Exception ex)
            {
                ShowException(ex,"Error");
            }
        }
        private async Task Delete()
        {
            if (Grid is null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            LeaseVO lease = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as LeaseVO;

            if (lease == null)
            {
                return;
            }
            // The lease is reloaded by Id so that its Vouchers are present for the check below.
            lease = await _fdm.GetLeaseBy(lease.Id);
            var deleteResult = await IsToBeDeleted(lease);

            if ( deleteResult )
            {
                string result = await _fdm.Delete(lease);
                 
                // The text returned by Delete is shown as the confirmation, and the list is
                // searched again to drop the removed row.
                ShowMessage(result, "Confirmation");

                await dgSearch();
            }
        }
        public async Task<bool> IsToBeDeleted(LeaseVO lease)
        {
            // A lease with no vouchers is deleted without asking; otherwise the user must confirm
            // a warning built by LeaseFDM.
            if (lease.Vouchers.Count == 0)
            {
                return true;
            }

            var message = new LeaseFDM().IsToBeDeleted(lease);
            
            var confirmationResult = await ShowWarningConfirmationAsync(message, "Confirm");

            return confirmationResult;
        }
        private void Grid_FocusedRowChanged(GridFocusedRowChangedEventArgs args)
        {
            if (Grid is null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            var lease = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as LeaseVO;

            if (lease == null)
            {
                return;
            }
            // Records the focused lease's Code each time the grid focus moves to a lease row.
            Code = lease.Code;
        }
        private async Task Edit()
        {
            if (Grid is null || Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            LeaseVO lease = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as LeaseVO;

            if (lease == null)
            {
                return;
            }
            // Editing opens the lease page for the focused row's lease Id.
            NavigateTo(PageRoutes.Lease, lease.Id);
        }
        private async Task btnStatusChange_Click()
        {
            try
            {
                if (Grid is null || Grid.GetFocusedRowIndex() < 0)
                {
                    return;
                }
                LeaseVO lease = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as LeaseVO;

                if (lease == null)
                {
                    return;
                }

                await LeaseClassificationDialog.ShowPopUp(lease.Id);
                // After the classification dialog finishes, the list is searched again to pick up
                // the new status.
                await dgSearch();
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        private async void AddNewMaintenanceRequest()
        {
            try
            {
            if (Grid.GetFocusedRowIndex() < 0)
            {
                return;
            }
            LeaseVO lease = Grid.GetDataItem(Grid.GetFocusedRowIndex()) as LeaseVO;

            if (lease == null || lease.Id == Guid.Empty)
            {
                return;
            }

            // The maintenance request page is opened under a default property Id obtained from the
            // lease data.
            var MaintenanceRequestPropertyId = await _fdm.GetDefaultMaintenanceRequestPropertyId();


            // The new request is pre-filled through the query string with the lease, its unit and
            // the tenant as customer.
            string url = QueryHelpers.AddQueryString(
                RouteManager.GetRouteNew(PageRoutes.MaintenanceRequest,MaintenanceRequestPropertyId),
                new Dictionary<string, string>
                {
                    { "Lease", lease.Id.ToString() },
                    { "Unit", lease.RealEstateUnit.Id.ToString() },
                    { "Customer", lease.Tenant.Id.ToString() }
                });

            // Navigates within the app without forcing a page reload and adds a new history entry
            // instead of replacing the current one.
            NavigationManager.NavigateTo(url, false, false);
            }
            catch (Exception ex)
            {
                ShowException(ex);
            }
        }

        #endregion
    }
}
